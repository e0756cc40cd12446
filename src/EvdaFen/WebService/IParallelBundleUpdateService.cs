/*
 * Contract of a bundle update service that offers setup, update checks and bundle downloads, with
 * progress readable for each stage.
 */
namespace EvdaFen.WebService
{
	public interface IParallelBundleUpdateService
	{
		BundleStatisticsCollector StatisticsCollector { get; }

		void SetLaunchingHandler(IParallelBundleUpdateServiceLaunchingHandler handler);

		void SetupAsync();

		void TryCheckForUpdate();

		void RetryCheckForUpdate();

		UpdateProgress GetSetupProgress();

		UpdateProgress GetCheckForUpdateProgress();

		BundleDownloadProgress GetInitialDownloadProgress();

		BundleDownloadProgress GetUpdatedBundleProgress();
	}
}
