namespace EvdaFen.Services.Polljoy
{
	/// <summary>
	/// Polljoy needs its server; this machine has no network, so no session starts and no poll shows.
	/// </summary>
	public class PolljoyService : IPolljoyService
	{
		public bool AutoShowPoll { get; set; }

		public void StartSession(string appId, string userId)
		{
			EvdaFenDebugTrace.TaggedTrace(GetType().Name, "Session {0} not started: no network on this machine", appId);
		}
	}
}
