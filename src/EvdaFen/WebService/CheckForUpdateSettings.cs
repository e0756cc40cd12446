namespace EvdaFen.WebService
{
	/// <summary>
	/// What a check for update asks the update service for: the bundles of this platform, qualities and bundle version.
	/// IgnoreMinorVersion asks for the bundles of the application's major version, shared by its minor versions.
	/// </summary>
	public class CheckForUpdateSettings
	{
		public BuildPlatform.Platform Platform { get; set; }

		public BundleUpdateService.TextureQuality TextureQuality { get; set; }

		public BundleUpdateService.ImageQuality ImageQuality { get; set; }

		public string VersionHash { get; set; }

		public bool IgnoreMinorVersion { get; set; }
	}
}
