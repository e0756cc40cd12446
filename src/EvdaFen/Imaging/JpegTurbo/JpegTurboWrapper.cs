namespace EvdaFen.Imaging.JpegTurbo
{
	/// <summary>
	/// JPEG decoding. On this machine nothing native is needed, so there is nothing to load.
	/// </summary>
	public static class JpegTurboWrapper
	{
		public static void InitLibrary()
		{
			EvdaFenDebugTrace.TaggedTrace("JpegTurboWrapper", "InitLibrary: no native library to load");
		}
	}
}
