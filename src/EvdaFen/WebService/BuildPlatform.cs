namespace EvdaFen.WebService
{
	/// <summary>
	/// The store platform a build is for; content bundles are chosen by it.
	/// </summary>
	public static class BuildPlatform
	{
		public enum Platform
		{
			ios,
			ggl,
			amz,
		}

		/// <summary>
		/// This build carries the Android settings (AppDelegate's AndroidPluginInfo, AndroidIapKey): Google Play.
		/// returnBaseAmazonPlatform matters to Amazon builds only.
		/// </summary>
		public static Platform GetCurrentPlatform(bool returnBaseAmazonPlatform)
		{
			return Platform.ggl;
		}
	}
}
