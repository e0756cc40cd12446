namespace EvdaFen.Imaging
{
	/// <summary>
	/// Image conversions. On this machine nothing native is needed, so there is nothing to load.
	/// </summary>
	public static class ImagingWrapper
	{
		public static void InitLibrary()
		{
			EvdaFenDebugTrace.TaggedTrace("ImagingWrapper", "InitLibrary: no native library to load");
		}
	}
}
