using UnityEngine;

namespace UIKit
{
	/// <summary>
	/// The default modal dismissal: the dismissed controller is removed and destroyed at once.
	/// </summary>
	public class UIViewControllerAnimatedDismissModalTransitioning : UIViewControllerAnimatedTransitioning
	{
		private readonly UIViewController _dismissing;

		public UIViewControllerAnimatedDismissModalTransitioning(UIViewController dismissing)
		{
			_dismissing = dismissing;
		}

		public override void AnimateTransition(IUIViewControllerContextTransitioning transitionContext = null)
		{
			// Unity defers Destroy to the end of the frame, so the completion handler can still
			// call ViewDidDisappear on this controller.
			_dismissing.RemoveFromParentViewController();
			Object.Destroy(_dismissing.gameObject);
			transitionContext.CompleteTransition(true);
		}
	}
}
