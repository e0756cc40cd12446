using System.Collections.Generic;

namespace EvdaFen.Diagnostics
{
	/// <summary>
	/// A sink for analytics events.
	/// </summary>
	public interface IEventLoggable
	{
		/// <summary>
		/// Whether LogEvent may be called from any thread.
		/// </summary>
		bool IsThreadable { get; }

		void LogEvent(string eventName, Dictionary<string, object> parameters);
	}
}
