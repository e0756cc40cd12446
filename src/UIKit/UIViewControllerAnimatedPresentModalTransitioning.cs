namespace UIKit
{
	/// <summary>
	/// The default modal presentation: the presented view goes on top of the container at once.
	/// </summary>
	public class UIViewControllerAnimatedPresentModalTransitioning : UIViewControllerAnimatedTransitioning
	{
		private readonly UIViewController _presented;
		private readonly UIViewController _presenting;

		public UIViewControllerAnimatedPresentModalTransitioning(UIViewController presented, UIViewController presenting, UIViewController source)
		{
			_presented = presented;
			_presenting = presenting;
		}

		public override void AnimateTransition(IUIViewControllerContextTransitioning transitionContext = null)
		{
			// Adds the view first, then makes the presenter the parent controller, and completes
			// at once with no animation.
			transitionContext.ContainerView.AddChildView(_presented.View);
			_presenting.AddChildViewController(_presented);
			transitionContext.CompleteTransition(true);
		}
	}
}
