/*
 * Lets a tab bar controller's delegate allow or refuse a tab's view controller, hear of the
 * selection, and supply the animator for the switch.
 */
namespace UIKit
{
	public interface IUITabBarControllerDelegate
	{
		bool ShouldSelectViewController(UITabBarController tabBarController, UIViewController viewController);
		void ViewControllerSelected(UITabBarController tabBarController, UIViewController viewController);
		IUIViewControllerAnimatedTransitioning GetAnimationControllerForTransition(UITabBarController tabBarController, UIViewController selectedViewController);
	}
}
