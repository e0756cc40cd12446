/*
 * Holds a list of child view controllers, shows one of them at a time inside a content view, and
 * mirrors the list and the selection onto an optional tab bar. Setting SelectedIndex or
 * SelectedViewController leads into TransitionWithSourceController. That method prepares the
 * incoming controller, builds a transition context and hands it to an animation controller. The
 * outgoing controller's visibility, the selection fields and the tab bar highlight are changed in
 * the completion callback given to that context. The event and both callback properties store into
 * a private delegate object kept in WeakDelegate, which the transition code asks for an animator
 * and for whether to send the selection notification.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace UIKit
{
	public class UITabBarController : UIViewController
	{
		/// <summary>
		/// Subscribing or unsubscribing stores the handler on the private delegate object, which
		/// replaces any other object held in Delegate or WeakDelegate. Handlers only fire from the
		/// transition completion, and only when ShouldSelectViewController returns true.
		/// </summary>
		public event EventHandler<UITabBarSelectionEventArgs> ViewControllerSelected
		{
			add
			{
				var d = EnsureUITabBarControllerDelegate();
				var evt = (EventHandler<UITabBarSelectionEventArgs>)System.Delegate.Combine(d._viewControllerSelected, value);
				d._viewControllerSelected = evt;
			}
			remove
			{
				var d = EnsureUITabBarControllerDelegate();
				var evt = (EventHandler<UITabBarSelectionEventArgs>)System.Delegate.Remove(d._viewControllerSelected, value);
				d._viewControllerSelected = evt;
			}
		}

		/// <summary>
		/// Transform of a "ContentView" child found in Awake under the controller's view; it is
		/// null when no such child exists, and ViewDidLoad then creates a fresh content view.
		/// </summary>
		protected Transform cachedContentViewTransform;
		public UIView ContentView;
		public UITabBar TabBar;
		
		/// <summary>
		/// Assigned only through SetViewControllers and null until then;
		/// TransitionWithSourceController calls IndexOf on it, so a list must be set before any
		/// selection.
		/// </summary>
		private List<UIViewController> _viewControllers;
		public List<UIViewController> ViewControllers
		{
			get { return _viewControllers; }
			set { SetViewControllers(value); }
		}
		
		private UIViewController _selectedViewController;
		public UIViewController SelectedViewController
		{
			get { return _selectedViewController; }
			set
			{
				// Reselecting the current controller returns early, so no transition or appearance
				// callbacks run.
				if (_selectedViewController == value)
					return;

				SetSelectedViewController(value);
			}
		}
		
		/// <summary>
		/// -1 means nothing is selected; it is also reset to -1 whenever the list of view
		/// controllers is replaced.
		/// </summary>
		private int _selectedIndex = -1;
		public int SelectedIndex
		{
			get { return _selectedIndex; }
			set
			{
				if (_selectedIndex == value)
					return;
				
				SetSelectedIndex(value);
			}
		}
		
		public void SetViewControllers(List<UIViewController> viewControllers)
		{
			SetViewControllers(viewControllers, false);
		}
		
		/// <summary>
		/// Replaces the children without running a transition. The current selection's view is
		/// detached and the selection cleared with no ViewWillDisappear or ViewDidDisappear calls,
		/// every old child is detached from this controller, and each new one is attached in list
		/// order. The argument must not be null because it is enumerated directly.
		/// </summary>
		public void SetViewControllers(List<UIViewController> viewControllers, bool animated)
		{
			if (_selectedViewController != null)
			{
				_selectedViewController.View.RemoveFromParentView();
			}
			_selectedViewController = null;
			_selectedIndex = -1;

			if (_viewControllers != null)
			{
				foreach (var item in _viewControllers)
				{
					item.RemoveFromParentViewController();
				}
			}

			_viewControllers = viewControllers;
			foreach (var viewController in _viewControllers)
			{
				AddChildViewController(viewController);
			}

			if (TabBar != null)
			{
                // Items are collected in the same order as the controllers, so item i belongs to
                // ViewControllers[i]; reading TabBarItem creates an empty item for a controller
                // that has none.
                var itemsList = new List<UITabBarItem>();
                foreach (var item in _viewControllers)
                {
                    itemsList.Add(item.TabBarItem);
                }

                TabBar.SetItems(itemsList.ToArray(), animated);
			}
		}

		/// <summary>
		/// -1 deselects; any other value indexes ViewControllers directly and must be in range. For
		/// example, 2 with three controllers selects the third and starts its transition through
		/// the SelectedViewController setter. _selectedIndex is written right after the transition
		/// starts and again by the transition's completion.
		/// </summary>
		private void SetSelectedIndex(int selectedIndex)
		{
			if (selectedIndex == -1)
			{
				SelectedViewController = null;
			}
			else
			{
				SelectedViewController = ViewControllers[selectedIndex];
			}

			_selectedIndex = selectedIndex;
		}

		/// <summary>
		/// Every selection through the property requests an animated transition with no completion
		/// handler.
		/// </summary>
		private void SetSelectedViewController(UIViewController selectedViewController)
		{
			TransitionWithSourceController(selectedViewController, true, null);
		}
		
		protected override void Awake()
		{
			base.Awake();
			// Must follow base.Awake, which has already found or created the view transform this
			// lookup searches.
			this.cachedContentViewTransform = cachedViewTransform.Find("ContentView");
		}
		
		/// <summary>
		/// AddComponent runs Awake on the new component right away, so the content view lookup
		/// happens during Create and finds no child on a fresh empty object.
		/// </summary>
		public static UITabBarController Create()
		{
			var go = new GameObject();
			go.name = typeof(UITabBarController).Name;
			go.layer = LayerMask.NameToLayer("UI");
			var tabcontroller = go.AddComponent<UITabBarController>();
			
			return tabcontroller;
		}
		
		protected override void ViewDidLoad()
		{
			base.ViewDidLoad();
			
			UIView contentView;
			// Without a ContentView child a new view is created; an existing child that lacks a
			// UIView component gets one added.
			if (cachedContentViewTransform == null)
			{
				contentView = UIView.Create();
				contentView.name = "ContentView";
			}
			else
			{
				contentView = cachedContentViewTransform.GetComponent<UIView>();
				if(contentView == null)
					contentView = cachedContentViewTransform.gameObject.AddComponent<UIView>();
			}
			var view = cachedViewTransform.GetComponent<UIView>();
			
			View = view;
			ContentView = contentView;
			
			// The content view is marked as belonging to this controller and nested under the main
			// view; the views of selected children are later placed inside it.
			contentView.ViewController = this;
			
			View.AddChildView(ContentView);
		}
		
		public IUITabBarControllerDelegate Delegate
		{
			// Returns null when WeakDelegate holds an object that does not implement the
			// interface.
			get { return WeakDelegate as IUITabBarControllerDelegate; }
			set { WeakDelegate = value; }
		}
		
		private object _weakDelegate;
		public object WeakDelegate
		{
			get { return _weakDelegate; }
			set { _weakDelegate = value; }
		}
		
		public Func<UITabBarController, UIViewController, IUIViewControllerAnimatedTransitioning> GetAnimationControllerForTransition
		{
			// Both accessors go through EnsureUITabBarControllerDelegate, so even reading this
			// property installs the private delegate and drops any other delegate object.
			get { return EnsureUITabBarControllerDelegate()._getAnimationControllerForTransition; }
			set { EnsureUITabBarControllerDelegate()._getAnimationControllerForTransition = value; }
		}
		
		/// <summary>
		/// The stored callback decides whether ViewControllerSelected is raised after a selection
		/// completes; null means it is always raised.
		/// </summary>
		public UITabBarSelection ShouldSelectViewController
		{
			get { return EnsureUITabBarControllerDelegate()._shouldSelectViewController; }
			set { EnsureUITabBarControllerDelegate()._shouldSelectViewController = value; }
		}
		
		/// <summary>
		/// Switches the visible child from the current selection to selected; null deselects. The
		/// steps run in this order: validate, choose an animator, prepare the incoming controller,
		/// build the context, send ViewWillDisappear to the outgoing controller, then call
		/// AnimateTransition. The selection fields are left for finalCompletion to change.
		/// </summary>
		private void TransitionWithSourceController(UIViewController selected, bool animated, Action completionHandler)
		{
			var selectedViewController = selected;
			// IndexOf gives -1 both for null and for a controller outside the list; only the
			// second case is rejected below.
			var selectedIndex = ViewControllers.IndexOf(selectedViewController);
			
			// Sanity checks!
			if (selectedViewController != null && selectedIndex < 0)
			{
				throw new Exception(string.Format("Cannot select view controller {0} that is not a child of {1}", selected, this));
			}
			
			IUIViewControllerAnimatedTransitioning animationController = null;
			
			if (Delegate != null)
			{
				// A delegate gets the first chance to supply an animator; a null result falls
				// through to the built-in ones.
				animationController = Delegate.GetAnimationControllerForTransition(this, selectedViewController);
			}
			
			// if not assigned as a delegate or returned null
			if (animationController == null)
			{
				// The built-in animators switch visibility at once and complete the context within
				// the same call.
				if (selectedViewController == null)
				{
					animationController = new UITabBarControllerDeSelectedTransitioning();
				}
				else
				{
					animationController = new UITabBarControllerSelectedTransitioning();
				}
			}
			
			// When this runs, _selectedViewController still holds the outgoing controller. It is
			// therefore hidden, told ViewDidDisappear and detached before the fields are
			// overwritten with the new controller and index.
			Action finalCompletion = () =>
			{
				if (_selectedViewController != null)
				{
					// make sure the selected item is properly hidden
					var navController = _selectedViewController as UINavigationController;
					// For a navigation controller, the active and hidden state and the appearance
					// calls go to its VisibleViewController rather than to the container itself.
					if (navController != null)
					{
						var controller = navController.VisibleViewController;
						controller.gameObject.SetActive(false);
						controller.View.Hidden = true;
						controller.ViewDidDisappear(false);
					}
					else
					{
						_selectedViewController.gameObject.SetActive(false);
						_selectedViewController.View.Hidden = true;
						_selectedViewController.ViewDidDisappear(false);
					}

					_selectedViewController.View.RemoveFromParentView();
				}
				
				_selectedViewController = selectedViewController;
				_selectedIndex = selectedIndex;

				if (_selectedViewController != null)
				{
					// make sure the selected item is properly visible
					var navController = _selectedViewController as UINavigationController;
					if (navController != null)
					{
						var controller = navController.VisibleViewController;
						controller.gameObject.SetActive(true);
						controller.View.Hidden = false;
						controller.ViewDidAppear(false);
					}
					else
					{
						_selectedViewController.gameObject.SetActive(true);
						_selectedViewController.View.Hidden = false;
						_selectedViewController.ViewDidAppear(false);
					}
				}

				// The selection has already been applied here; the delegate's
				// ShouldSelectViewController only decides whether ViewControllerSelected is sent.
				if (Delegate != null && Delegate.ShouldSelectViewController(this, _selectedViewController))
				{
					Delegate.ViewControllerSelected(this, _selectedViewController);
				}
				
				// The tab bar highlight follows the new selection, or is cleared on deselection.
				if (TabBar != null)
				{
					if(_selectedViewController == null)
					{
						TabBar.SelectedItem = null;
					}
					else
					{
						TabBar.SelectedItem = _selectedViewController.TabBarItem;	
					}
				}

				// Clearing the context marks the transition as finished for readers of
				// CurrentAnimationContext.
				_currentAnimationContext = null;
				
				if (completionHandler != null)
				{
					completionHandler();
				}
			};
			
			// transition context with our dictionary
			var vcs = new Dictionary<UITransitionContext, UIViewController>();
			// From is the current selection and To the requested one; either may be null, for
			// instance From on the first selection and To on a deselection.
			if (selectedViewController != null)
			{
				vcs[UITransitionContext.From] = _selectedViewController;
				vcs[UITransitionContext.To] = selectedViewController;
			}
			else
			{
				vcs[UITransitionContext.From] = _selectedViewController;
				vcs[UITransitionContext.To] = selectedViewController;
			}
			
			// go ahead and nest the new selected view controller to make sure its hidden when we get a message
			if (selectedViewController != null)
			{
				// The incoming view is parented under ContentView and made active before the
				// animator runs. It receives ViewWillAppear ahead of the outgoing controller's
				// ViewWillDisappear.
				ContentView.AddChildView(selectedViewController.View);
				var navController = selectedViewController as UINavigationController;
				if (navController != null)
				{
					var controller = navController.VisibleViewController;
					controller.gameObject.SetActive(true);
					controller.View.Hidden = false;
					controller.ViewWillAppear(false);
				}
				else
				{
					selectedViewController.gameObject.SetActive(true);
					selectedViewController.View.Hidden = false;
					selectedViewController.ViewWillAppear(false);
				}
			}
			
			// The context gets ContentView as its container and is handed finalCompletion.
			_currentAnimationContext = new UIViewControllerContextConcreteTransitioning(ContentView, vcs, animated, animationController, finalCompletion);
			
			// The outgoing controller, or its visible child, gets ViewWillDisappear here, while
			// its ViewDidDisappear waits for finalCompletion.
			if (_selectedViewController != null)
			{
				var navController = _selectedViewController as UINavigationController;
				if (navController != null)
				{
					var controller = navController.VisibleViewController;
					controller.ViewWillDisappear(false);
				}
				else
				{
					_selectedViewController.ViewWillDisappear(false);
				}

				//animations might not hide the content, so force hide it
				_selectedViewController.gameObject.SetActive(false);
			}
			
			// start the transition
			animationController.AnimateTransition(_currentAnimationContext);
		}

		/// <summary>
		/// Creates a private delegate and stores it in WeakDelegate when WeakDelegate is null or
		/// holds another kind of object, which discards that object. Later calls return the same
		/// instance, so callbacks set through different properties collect on it.
		/// </summary>
		private _UITabBarControllerDelegate EnsureUITabBarControllerDelegate()
		{
			var d = WeakDelegate;
			
			if (d == null || !(d is _UITabBarControllerDelegate))
			{
				d = new _UITabBarControllerDelegate();
				WeakDelegate = d;
			}
			
			return (_UITabBarControllerDelegate)d;
		}
		
		/// <summary>
		/// Adapts the callback properties and the event to the delegate interface; each override
		/// copies its stored callback into a local and falls back to the base default when it is
		/// null.
		/// </summary>
		private sealed class _UITabBarControllerDelegate : UITabBarControllerDelegate
		{
			internal Func<UITabBarController, UIViewController, IUIViewControllerAnimatedTransitioning> _getAnimationControllerForTransition;
			internal EventHandler<UITabBarSelectionEventArgs> _viewControllerSelected;
			internal UITabBarSelection _shouldSelectViewController;
			
			public override bool ShouldSelectViewController(UITabBarController tabBarController, UIViewController viewController)
			{
				var selection = _shouldSelectViewController;
				
				if (selection != null)
				{
					return selection(tabBarController, viewController);
				}
				
				return true;
			}
			
			public override IUIViewControllerAnimatedTransitioning GetAnimationControllerForTransition(UITabBarController tabBarController, UIViewController selectedViewController)
			{
				var animationController = _getAnimationControllerForTransition;
				
				if (animationController != null)
				{
					return animationController(tabBarController, selectedViewController);
				}

				return null;
			}
			
			public override void ViewControllerSelected(UITabBarController tabBarController, UIViewController viewController)
			{
				var evt = _viewControllerSelected;
				
				if (evt == null)
					return;
				
				// Event arguments are only allocated when at least one handler is attached.
				var args = new UITabBarSelectionEventArgs(viewController);
				
				evt(tabBarController, args);
			}
		}
	}
	
	// public API to implement a delegate
	public class UITabBarControllerDelegate : IUITabBarControllerDelegate
	{
		/// <summary>
		/// With these defaults every selection is announced, nothing extra happens on selection,
		/// and the null animator makes the tab controller use its built-in transitions.
		/// </summary>
		public virtual bool ShouldSelectViewController(UITabBarController tabController, UIViewController controller)
		{
			return true;
		}
		
		public virtual void ViewControllerSelected(UITabBarController tabController, UIViewController controller)
		{
			
		}
		
		public virtual IUIViewControllerAnimatedTransitioning GetAnimationControllerForTransition(UITabBarController tabController, UIViewController selectedController)
		{
			return null;
		}
	}
	
	// private to the runtime but important for animation delegates to continue normal behavior
	internal class UITabBarControllerSelectedTransitioning : UIViewControllerAnimatedTransitioning
	{
		/// <summary>
		/// Switches without animation. The outgoing controller is deactivated and hidden, the
		/// incoming one is activated and shown, and the context is completed with true in the same
		/// call.
		/// </summary>
		public override void AnimateTransition(IUIViewControllerContextTransitioning transitionContext = null)
		{
			// pull the container view controllers
			var fromController = transitionContext.GetViewControllerForKey(UITransitionContext.From);
			var toController = transitionContext.GetViewControllerForKey(UITransitionContext.To);
			var containerView = transitionContext.ContainerView;
			
			if (fromController != null)
			{
				fromController.gameObject.SetActive(false);
				fromController.View.Hidden = true;
			}
			if (toController != null)
			{
				toController.gameObject.SetActive(true);
				toController.View.Hidden = false;
			}
			
			if (transitionContext != null)
			{
				transitionContext.CompleteTransition(true);
			}
		}
	}
	
	// private to the runtime but important for animation delegates to continue normal behavior
	internal class UITabBarControllerDeSelectedTransitioning : UIViewControllerAnimatedTransitioning
	{
		/// <summary>
		/// Used when the selection becomes null, so To is null and only the From branch runs; From
		/// is reactivated and shown, the context is completed, and the tab controller's completion
		/// then hides and detaches it.
		/// </summary>
		public override void AnimateTransition(IUIViewControllerContextTransitioning transitionContext = null)
		{
			// pull the container view controllers
			var fromController = transitionContext.GetViewControllerForKey(UITransitionContext.From);
			var toController = transitionContext.GetViewControllerForKey(UITransitionContext.To);
			var containerView = transitionContext.ContainerView;
			
			if (fromController != null)
			{
				fromController.gameObject.SetActive(true);
				fromController.View.Hidden = false;
			}
			if (toController != null)
			{
				toController.gameObject.SetActive(false);
				fromController.View.Hidden = true;
			}
			
			if (transitionContext != null)
			{
				transitionContext.CompleteTransition(true);
			}
		}
	}
}
