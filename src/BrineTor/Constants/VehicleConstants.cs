/*
 * One string constant naming the bus vehicle type.
 */
namespace BrineTor.Constants
{
	public static class VehicleConstants
	{
		public const string BUS = "bus";
	}
}
