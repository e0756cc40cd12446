/*
 * Lets a navigation controller's delegate hear that a view controller was shown and supply the
 * animator for a push or pop.
 */
namespace UIKit
{
	public interface IUINavigationControllerDelegate
	{
		void DidShowViewController(UINavigationController navigationController, UIViewController didShowViewController, bool animated);
		IUIViewControllerAnimatedTransitioning GetAnimationControllerForOperation(UINavigationController navigationController, UINavigationControllerOperation operation, UIViewController fromViewController, UIViewController toViewController);
	}
}
