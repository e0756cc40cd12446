/*
 * Bundles one transition's container view, animated flag and From/To view controllers. Animators
 * such as the modal present and dismiss ones read these and then call CompleteTransition to hand
 * control back through the stored handler. Every value is fixed when the object is constructed.
 */
using System;
using System.Collections.Generic;

namespace UIKit
{
	/// <summary>
	/// The context a transition animates in: its container view and view controllers; completing it runs the completion handler.
	/// </summary>
	public class UIViewControllerContextConcreteTransitioning : IUIViewControllerContextTransitioning
	{
		private readonly UIView _containerView;
		/// <summary>
		/// Stored by reference, not copied, so later changes the caller makes to the dictionary
		/// show up in GetViewControllerForKey.
		/// </summary>
		private readonly Dictionary<UITransitionContext, UIViewController> _viewControllers;
		private readonly bool _isAnimated;
		private readonly Action _completionHandler;

		public UIViewControllerContextConcreteTransitioning(UIView containerView, Dictionary<UITransitionContext, UIViewController> viewControllers, bool animated, IUIViewControllerAnimatedTransitioning animator, Action completionHandler)
		{
			_containerView = containerView;
			_viewControllers = viewControllers;
			_isAnimated = animated;
			_completionHandler = completionHandler;
		}

		public UIView ContainerView
		{
			get { return _containerView; }
		}

		public bool IsAnimated
		{
			get { return _isAnimated; }
		}

		public UIViewController GetViewControllerForKey(UITransitionContext key)
		{
			UIViewController viewController;
			// A key with no entry gives null rather than throwing KeyNotFoundException.
			return _viewControllers.TryGetValue(key, out viewController) ? viewController : null;
		}

		public void CompleteTransition(bool didComplete)
		{
			// With no handler, completing does nothing; each call runs the handler again, since
			// nothing records that the transition has finished.
			if (_completionHandler != null)
			{
				_completionHandler();
			}
		}
	}
}
