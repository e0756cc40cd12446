/*
 * An animator gets the container view, the animated flag and the From and To controllers through
 * this interface, and ends the transition with CompleteTransition.
 */
namespace UIKit
{
	public interface IUIViewControllerContextTransitioning
	{
		UIView ContainerView { get; }
		bool IsAnimated { get; }
		UIViewController GetViewControllerForKey(UITransitionContext key);
		void CompleteTransition(bool didComplete);
	}
}
