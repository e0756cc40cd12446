using System;
using System.Collections.Generic;

namespace EvdaFen.WebService
{
	/// <summary>
	/// The bundle update service's analytics events, handed to whoever subscribes (the application's StatisticsCollector).
	/// </summary>
	public class BundleStatisticsCollector
	{
		public event Action<string, Dictionary<string, object>> LogEvent;

		internal void Log(string eventName, Dictionary<string, object> parameters)
		{
			var handler = LogEvent;
			if (handler != null)
			{
				handler(eventName, parameters);
			}
		}
	}
}
