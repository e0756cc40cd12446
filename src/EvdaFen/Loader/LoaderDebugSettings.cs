namespace EvdaFen.Loader
{
	/// <summary>
	/// Which content bundles the loader asks for. A release build asks for the live ones.
	/// </summary>
	public class LoaderDebugSettings
	{
		public enum Version
		{
			Live,
		}

		private static LoaderDebugSettings _CurrentSettings;

		public Version BundleVersion = Version.Live;

		public static LoaderDebugSettings CurrentSettings
		{
			get { return _CurrentSettings ?? (_CurrentSettings = new LoaderDebugSettings()); }
		}
	}
}
