/*
 * Turns analytics events into log lines. Each event's parameters become "key=value" pairs.
 * LogApplicationLaunched and LogIAP build their parameter sets and pass them to the same LogEvent
 * path. Because IsThreadable is true and nothing here keeps state between calls, callers may log
 * from any thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvdaFen.Diagnostics
{
	/// <summary>
	/// The application's analytics events. No analytics server is reachable here: each event goes to the log.
	/// </summary>
	public class StatisticsCollector : IEventLoggable
	{
		private readonly ApplicationDetails _Details;

		public StatisticsCollector(ApplicationDetails details)
		{
			_Details = details;
		}

		public bool IsThreadable
		{
			get { return true; }
		}

		public void LogApplicationLaunched(string url, string sourceApplication)
		{
			LogEvent("application_launched", new Dictionary<string, object>
			{
				{ "version", _Details.ApplicationVersion },
				{ "build", _Details.BuildVersion },
				{ "url", url },
				{ "source_application", sourceApplication },
			});
		}

		public void LogIAP(string sku, IapState state, IapType type, Dictionary<string, object> parameters, string orderId)
		{
			// The caller's dictionary is copied, so it is left unchanged. The four keys set next
			// overwrite any entries of the same name in it.
			var values = new Dictionary<string, object>(parameters);
			values["sku"] = sku;
			values["state"] = state;
			values["type"] = type;
			values["order_id"] = orderId;
			LogEvent("iap", values);
		}

		public void LogEvent(string eventName, Dictionary<string, object> parameters)
		{
			LogEvent(eventName, parameters, false);
		}

		public void LogEvent(string eventName, Dictionary<string, object> parameters, bool addCurrentTimestamp)
		{
			// For example, LogEvent("iap", {sku=a}, true) logs "iap {sku=a, timestamp=...}", with
			// the timestamp in UTC. The doubled braces in the format string give literal braces.
			var values = parameters.Select(x => x.Key + "=" + x.Value);
			if (addCurrentTimestamp)
			{
				values = values.Concat(new[] { "timestamp=" + DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss") });
			}
			EvdaFenDebugTrace.TaggedTrace(GetType().Name, "{0} {{{1}}}", eventName, string.Join(", ", values.ToArray()));
		}
	}
}
