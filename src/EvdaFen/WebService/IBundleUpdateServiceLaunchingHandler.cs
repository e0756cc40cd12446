namespace EvdaFen.WebService
{
	/// <summary>
	/// Called back by a bundle update service, on the main thread, as its setup and its check for update go.
	/// </summary>
	public interface IBundleUpdateServiceLaunchingHandler
	{
		void OnSetupStart();

		void OnSetupFailure();

		void OnSetupComplete();

		void OnCheckForUpdateStart();

		void OnCheckForUpdateFailure();

		void OnCheckForUpdateComplete();
	}
}
