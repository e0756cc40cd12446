/*
 * Signature of a true-or-false check on a view controller in a tab bar controller, matching
 * ShouldSelectViewController.
 */
namespace UIKit
{
	public delegate bool UITabBarSelection(UITabBarController tabBarController, UIViewController viewController);
}
