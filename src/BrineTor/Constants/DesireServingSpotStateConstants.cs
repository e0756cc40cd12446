/*
 * Holds one string state value, "present", for desire serving spots.
 */
namespace BrineTor.Constants
{
	public static class DesireServingSpotStateConstants
	{
		public const string PRESENT = "present";
	}
}
