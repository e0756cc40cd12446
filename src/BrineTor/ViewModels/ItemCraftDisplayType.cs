/*
 * How a craftable item is displayed: normal, greyed out or disabled.
 */
namespace BrineTor.ViewModels
{
	public enum ItemCraftDisplayType
	{
		Normal,
		Grey,
		Disable,
	}
}
