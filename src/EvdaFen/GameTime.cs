using System;
using UnityEngine;

namespace EvdaFen
{
	/// <summary>
	/// The game clock in seconds. Calculate sets it to the saved game time plus the time the player was away;
	/// from then on it advances with the engine's time. Reset starts a new epoch at 0, uncalculated.
	/// </summary>
	public static class GameTime
	{
		private static double _EpochGameTime;
		private static float _EpochEngineTime;

		public static bool Calculated { get; private set; }

		public static float CurrentGameTime
		{
			// Example: saved 100 and away 50 s, calculated at engine time 10. At engine time 15
			// this gives 150 + 5 = 155.
			get { return (float)(_EpochGameTime + (Time.time - _EpochEngineTime)); }
		}

		public static void Calculate(float gameTime, DateTime signOut, DateTime now)
		{
			// A clock that went back, with now before signOut, counts as no time away rather than
			// negative time.
			var away = Math.Max(0d, (now - signOut).TotalSeconds);
			_EpochGameTime = gameTime + away;
			// The engine time at this moment, so CurrentGameTime adds only the time elapsed since.
			_EpochEngineTime = Time.time;
			Calculated = true;
			EvdaFenDebugTrace.TaggedTrace("GameTime", "Calculated {0} (saved {1} + away {2}s)", _EpochGameTime, gameTime, away);
		}

		public static void Reset()
		{
			_EpochGameTime = 0d;
			_EpochEngineTime = Time.time;
			Calculated = false;
		}
	}
}
