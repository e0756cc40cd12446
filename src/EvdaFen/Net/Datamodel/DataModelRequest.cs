namespace EvdaFen.Net.Datamodel
{
	/// <summary>
	/// A request of a data model's action to the web service. This machine has no network: it is not sent,
	/// its handler is not called, and no answers are cached.
	/// </summary>
	public class DataModelRequest
	{
		public DataModelRequest(string modelName, string action)
		{
			// Constructing only logs a warning naming the model and action; nothing else happens.
			EvdaFenDebugTrace.TaggedWarning(GetType().Name, "{0}.{1} not sent: no network on this machine", modelName, action);
		}

		public static void ResetCache()
		{
			// The reset, restart and quit paths call this; it only traces.
			EvdaFenDebugTrace.TaggedTrace("DataModelRequest", "ResetCache: nothing cached (no network on this machine)");
		}
	}
}
