/*
 * Animates a tab being deselected when no tab takes its place. The outgoing tab's view shrinks to
 * 1% scale over the transition duration. When that ends, IsTransitioning is cleared, the
 * transition completes, the view's scale is restored and any pending tab change runs.
 */
using UnityEngine;
using UIKit;
using DG.Tweening;

public class BaseTabBarControllerDeSelectedTransitioning : UIViewControllerAnimatedTransitioning
{
	public static bool IsTransitioning;

	public override void AnimateTransition (IUIViewControllerContextTransitioning transitionContext = null)
	{
		UIViewController fromController = transitionContext.GetViewControllerForKey (UITransitionContext.From);

		IsTransitioning = true;

		Sequence mySequence = DOTween.Sequence();
		// SetUpdate(true) runs the sequence on unscaled time, so it still plays while
		// Time.timeScale is zero.
		mySequence.SetUpdate (true);
		if (fromController != null) {
			fromController.gameObject.SetActive (true);
			mySequence.Append (fromController.View.transform.DOScale (new Vector3 (0.01f, 0.01f, 1f), TransitionDuration (transitionContext)));
		}
		mySequence.OnComplete (delegate {

			IsTransitioning = false;
			transitionContext.CompleteTransition (true);
			if (fromController != null) {
				// The scale is restored after completion so the controller shows at full size the
				// next time it is selected.
				fromController.View.transform.localScale = Vector3.one;
				BaseTabBarControllerSelectedTransitioning.RunFinishAction (fromController);
			}
		});
		mySequence.Play ();
	}
}
