/*
 * Reports which item of a tab bar was selected.
 */
namespace UIKit
{
	public interface IUITabBarDelegate
	{
		void ItemSelected(UITabBar tabbar, UITabBarItem item);
	}
}
