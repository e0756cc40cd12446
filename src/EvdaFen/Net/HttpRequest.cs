using System;

namespace EvdaFen.Net
{
	/// <summary>
	/// The HTTP layer's view of the internet connection. This machine has no network: the connection is
	/// never available, so OnInternetConnectionAvailable is never raised.
	/// </summary>
	public static class HttpRequest
	{
		public static event Action OnInternetConnectionAvailable;

		public static bool IsInternetConnectionAvailable { get; private set; }

		public static void Init()
		{
			EvdaFenDebugTrace.TaggedTrace("HttpRequest", "Init");
			TestInternetConnection();
		}

		public static void TestInternetConnection()
		{
			IsInternetConnectionAvailable = false;
			EvdaFenDebugTrace.TaggedTrace("HttpRequest", "No network on this machine: no internet connection");
		}

		public static void Reset()
		{
			OnInternetConnectionAvailable = null;
			IsInternetConnectionAvailable = false;
		}
	}
}
