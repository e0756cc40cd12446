namespace EvdaFen.IO.Compression.TinyInflater
{
	/// <summary>
	/// Inflates compressed content. On this machine nothing native is needed, so there is nothing to load.
	/// </summary>
	public static class TinyInflaterWrapper
	{
		public static void InitLibrary()
		{
			EvdaFenDebugTrace.TaggedTrace("TinyInflaterWrapper", "InitLibrary: no native library to load");
		}
	}
}
