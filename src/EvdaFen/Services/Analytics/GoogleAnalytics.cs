namespace EvdaFen.Services.Analytics
{
	/// <summary>
	/// Google Analytics hits of the game. No analytics server is reachable on this machine: each hit is logged.
	/// </summary>
	public class GoogleAnalytics
	{
		public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value = 0)
		{
			EvdaFenDebugTrace.TaggedTrace(GetType().Name, "Event {0} / {1} / {2} / {3}", eventCategory, eventAction, eventLabel, value);
		}

		public void LogEvent(EventHitBuilder builder)
		{
			LogEvent(builder.GetEventCategory(), builder.GetEventAction(), builder.GetEventLabel(), builder.GetEventValue());
		}

		public void LogScreen(string title)
		{
			EvdaFenDebugTrace.TaggedTrace(GetType().Name, "Screen {0}", title);
		}
	}
}
