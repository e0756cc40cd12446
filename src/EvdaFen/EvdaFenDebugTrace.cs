/*
 * Formats a tagged line and sends it to the engine's error, warning or plain log by level. The
 * Tagged helpers and the lazy overload all end in the one Trace that builds the line.
 */
using System;
using UnityEngine;

namespace EvdaFen
{
	/// <summary>
	/// The studio's log: each line is "tag: message", written to the engine's log.
	/// </summary>
	public static class EvdaFenDebugTrace
	{
		public const string DefaultTag = "EvdaFen";

		#region Tagged

		public static void TaggedTrace(string tag, string message, params object[] args)
		{
			Trace(EvdaFenDebugTraceLevel.Diagnostic, tag, message, args);
		}

		public static void TaggedWarning(string tag, string message, params object[] args)
		{
			Trace(EvdaFenDebugTraceLevel.Warning, tag, message, args);
		}

		public static void TaggedError(string tag, string message, params object[] args)
		{
			Trace(EvdaFenDebugTraceLevel.Error, tag, message, args);
		}

		#endregion

		#region Trace

		public static void Trace(EvdaFenDebugTraceLevel level, string tag, Func<string> message)
		{
			// The delegate is called here, before the level is looked at, so its text is built on
			// every call.
			Trace(level, tag, message());
		}

		public static void Trace(EvdaFenDebugTraceLevel level, string tag, string message, params object[] args)
		{
			// With no args the message is used as it stands, so braces in it are not read as
			// format items. With "GameTime" and "x", the line is "GameTime: x".
			var line = tag + ": " + (args == null || args.Length == 0 ? message : string.Format(message, args));
			switch (level)
			{
				case EvdaFenDebugTraceLevel.Error:
					Debug.LogError(line);
					break;
				case EvdaFenDebugTraceLevel.Warning:
					Debug.LogWarning(line);
					break;
				default:
					Debug.Log(line);
					break;
			}
		}

		#endregion
	}
}
