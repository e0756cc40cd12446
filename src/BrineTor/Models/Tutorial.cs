/*
 * Tutorial steps, each named by its step plus a trailing number.
 */
namespace BrineTor.Models
{
	public enum Tutorial
	{
		RepairStorage1,
		BuildChickenPanel1,
		BuildServingSpotPanel1,
		OpenSellCrafted1,
		FinishCraftSpecialWine2,
	}
}
