using System;
using System.Collections.Generic;

namespace EvdaFen.Diagnostics
{
	/// <summary>
	/// Reports an exception nothing caught: to the log, and as a "crash" event to the StatisticLogger.
	/// </summary>
	public class EvdaFenCrashReporter
	{
		private static EvdaFenCrashReporter _Instance;

		private EvdaFenCrashReporter()
		{
			AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
		}

		public static EvdaFenCrashReporter Instance
		{
			get { return _Instance ?? (_Instance = new EvdaFenCrashReporter()); }
		}

		public IEventLoggable StatisticLogger { get; set; }

		private void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			EvdaFenDebugTrace.TaggedError(GetType().Name, "Crash: {0}", e.ExceptionObject);
			if (StatisticLogger != null)
			{
				StatisticLogger.LogEvent("crash", new Dictionary<string, object> { { "exception", e.ExceptionObject.ToString() } });
			}
		}
	}
}
