/*
 * Two string states for a fetcher: sent out, and back.
 */
namespace BrineTor.Constants
{
	public static class FetcherConstants
	{
		public const string SENT = "sent";
		public const string BACK = "back";
	}
}
