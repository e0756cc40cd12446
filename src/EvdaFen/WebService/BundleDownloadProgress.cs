namespace EvdaFen.WebService
{
	/// <summary>
	/// Progress of a set of bundles downloading in parallel: the share of them finished.
	/// </summary>
	public class BundleDownloadProgress : UpdateProgress
	{
		private int _BundleCount;
		private int _FinishedCount;

		internal void Start(int bundleCount)
		{
			_BundleCount = bundleCount;
			_FinishedCount = 0;
			if (bundleCount == 0)
			{
				Complete();
			}
			else
			{
				Start();
			}
		}

		internal void BundleFinished()
		{
			_FinishedCount++;
			Progress = (float)_FinishedCount / _BundleCount;
		}
	}
}
