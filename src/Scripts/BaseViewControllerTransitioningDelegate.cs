/*
 * Supplies the transition animators for modal controllers. Every presentation gets a new present
 * animator and every dismissal gets a new dismiss animator bound to the dismissed controller.
 */
using UIKit;

public class BaseViewControllerTransitioningDelegate : UIViewControllerTransitioningDelegate
{
	#region implemented abstract members of UIViewControllerTransitioningDelegate

	public override UIViewControllerAnimatedTransitioning GetAnimationControllerForPresentedController (UIViewController presented, UIViewController presenting, UIViewController source)
	{
		return new BaseViewControllerAnimatedPresentModalTransitioning (presented, presenting, source);
	}

	public override UIViewControllerAnimatedTransitioning GetAnimationControllerForDismissedController (UIViewController dismissed)
	{
		return new BaseViewControllerAnimatedDismissModalTransitioning (dismissed);
	}

	#endregion
}
