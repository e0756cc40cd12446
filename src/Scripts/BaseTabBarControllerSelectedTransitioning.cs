/*
 * Animates a newly selected tab. The previous tab's controller is deactivated and hidden at once.
 * The new one is activated, set to 1% scale and grown to full size over the transition duration on
 * an unscaled-time DOTween sequence. On completion IsTransitioning is cleared, the transition
 * completes and any pending tab change stored on the HUDView runs.
 */
using UnityEngine;
using UIKit;
using DG.Tweening;

public class BaseTabBarControllerSelectedTransitioning : UIViewControllerAnimatedTransitioning
{
	public static bool IsTransitioning;

	public override void AnimateTransition (IUIViewControllerContextTransitioning transitionContext = null)
	{
		UIViewController fromController = transitionContext.GetViewControllerForKey (UITransitionContext.From);
		UIViewController toController = transitionContext.GetViewControllerForKey (UITransitionContext.To);

		// Set before the sequence starts and cleared only in its completion callback.
		IsTransitioning = true;

		if (fromController != null) {
			fromController.gameObject.SetActive (false);
			fromController.View.Hidden = true;
		}

		toController.gameObject.SetActive (true);
		toController.View.Hidden = false;
		toController.View.transform.localScale = new Vector3 (0.01f, 0.01f, 1f);

		Sequence mySequence = DOTween.Sequence();
		mySequence.SetUpdate (true);
		mySequence.Append (toController.View.transform.DOScale (Vector3.one, TransitionDuration (transitionContext)));
		mySequence.OnComplete (delegate {

			IsTransitioning = false;
			transitionContext.CompleteTransition (true);
			RunFinishAction (toController);
		});
		mySequence.Play ();
	}

	// A change of tab asked for during the transition runs once it is over.
	public static void RunFinishAction (UIViewController tabController)
	{
		var hudView = tabController.TabBarController as HUDView;
		// The action is cleared before it is invoked. It runs once, and an action that asks for
		// another tab change can store a new FinishAction without that being wiped.
		if (hudView != null && hudView.FinishAction != null) {
			var finishAction = hudView.FinishAction;
			hudView.FinishAction = null;
			finishAction ();
		}
	}
}
