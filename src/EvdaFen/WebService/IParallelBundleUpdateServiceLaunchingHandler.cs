namespace EvdaFen.WebService
{
	/// <summary>
	/// The launcher of a ParallelBundleUpdateService: Init applies its settings (ApplySettings), then the service calls
	/// it back, on the main thread, through setup, check for update and the initial download until the game may enter.
	/// </summary>
	public interface IParallelBundleUpdateServiceLaunchingHandler : IBundleUpdateServiceLaunchingHandler
	{
		ParallelBundleUpdateService ParallelBundleUpdateService { get; set; }

		void Init();

		void OnInitialDownloadStart();

		void OnInitialDownloadFailure();

		void OnInitialDownloadComplete();

		void OnNotEnoughContentToProceedAndNoInternetConnection();

		void OnEnterGame();
	}
}
