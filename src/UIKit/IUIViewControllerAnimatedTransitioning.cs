/*
 * An animator runs a transition and gives its length; the base class gives 0 for a null context.
 */
namespace UIKit
{
	public interface IUIViewControllerAnimatedTransitioning
	{
		void AnimateTransition(IUIViewControllerContextTransitioning transitionContext = null);
		float TransitionDuration(IUIViewControllerContextTransitioning transitionContext = null);
	}
}
