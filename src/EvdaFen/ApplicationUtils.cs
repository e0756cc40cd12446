/*
 * Quits the application through Unity after writing a trace line.
 */
using UnityEngine;

namespace EvdaFen
{
	public static class ApplicationUtils
	{
		public static void Quit()
		{
			EvdaFenDebugTrace.TaggedTrace("ApplicationUtils", "Quit");
			Application.Quit();
		}
	}
}
