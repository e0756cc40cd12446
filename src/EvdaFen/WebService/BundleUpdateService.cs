namespace EvdaFen.WebService
{
	/// <summary>
	/// What the bundle update services share: the qualities of the bundles asked for.
	/// </summary>
	public static class BundleUpdateService
	{
		public enum TextureQuality
		{
			Standard,
			hd,
			HD = hd,
		}

		public enum ImageQuality
		{
			_2x,
		}
	}
}
