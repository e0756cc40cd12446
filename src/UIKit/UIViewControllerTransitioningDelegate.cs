/*
 * Abstract base for a transitioning delegate: a subclass returns the animator used to present a
 * controller and the one used to dismiss it.
 */
namespace UIKit
{
	public abstract class UIViewControllerTransitioningDelegate : IUIViewControllerTransitioningDelegate
	{
		public abstract UIViewControllerAnimatedTransitioning GetAnimationControllerForPresentedController(UIViewController presented, UIViewController presenting, UIViewController source);
		public abstract UIViewControllerAnimatedTransitioning GetAnimationControllerForDismissedController(UIViewController dismissed);
	}
}
