namespace EvdaFen.Net
{
	/// <summary>
	/// Controls the HTTP requests in flight. With no network on this machine there are none to cancel.
	/// </summary>
	public static class HttpRequestControl
	{
		public static void Reset()
		{
			EvdaFenDebugTrace.TaggedTrace("HttpRequestControl", "Reset: no requests (no network on this machine)");
		}
	}
}
