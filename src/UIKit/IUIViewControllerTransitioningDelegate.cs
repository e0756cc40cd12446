/*
 * Supplies the animator for presenting a controller and for dismissing one, typed as the abstract
 * animator base class.
 */
namespace UIKit
{
	public interface IUIViewControllerTransitioningDelegate
	{
		UIViewControllerAnimatedTransitioning GetAnimationControllerForPresentedController(UIViewController presented, UIViewController presenting, UIViewController source);
		UIViewControllerAnimatedTransitioning GetAnimationControllerForDismissedController(UIViewController dismissed);
	}
}
