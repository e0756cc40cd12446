/*
 * Manages a stack of child view controllers shown inside a container view called ContentView, with
 * the root at index 0 and the top at the end. Each push, pop or replace edits _viewControllers and
 * calls TransitionWithSourceController with the outgoing and incoming controllers. That method
 * picks an animator (the delegate's, else a built-in push or pop one), builds a transition context
 * over ContentView, fires the will-callbacks and starts the animation, whose completion fires the
 * did-callbacks and detaches the source. InitWithNavigationBar or InitWithRootViewController must
 * run after Create, since they build the list and the content view. The animator classes slide
 * views vertically with DOTween sequences and block UI camera input while they run.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace UIKit
{
    public class UINavigationController : UIViewController
	{
        /// <summary>
        /// Hides the base member of the same name; Awake fills it from a child transform named
        /// ContentView, if there is one.
        /// </summary>
        new protected Transform cachedContentViewTransform;
        /// <summary>
        /// Container that transitions add controller views to; InitWithNavigationBar creates it,
        /// and it is passed to each transition context.
        /// </summary>
        public UIView ContentView;

        /// <summary>
        /// Controller stack, root first; it stays null until InitWithNavigationBar runs, which is
        /// why TopViewController checks for null.
        /// </summary>
        private List<UIViewController> _viewControllers;

		#region Ivar
		private object _weakDelegate;
		#endregion

		#region Properties
		public List<UIViewController> ViewControllers
		{
			get {
				return _viewControllers;
			}
			
			set {
				SetViewControllers(value.ToArray(), false);
			}
		}

		public UIViewController VisibleViewController
		{
			get {
                // A presented controller takes precedence over the stack, so transitions started
                // while one is shown use it as their source.
                if (PresentedViewController != null) {
                    return PresentedViewController;
                }
				return TopViewController;
			}
		}
		
		public UIViewController TopViewController
		{
			get {
                if (_viewControllers == null) {
					return null;
				}
                if (_viewControllers.Count == 0) {
					return null;
				}
				// The last element is the top; for [Root, List, Detail] this returns Detail.
				return _viewControllers[_viewControllers.Count - 1];
			}
		}
		
		public UIViewController RootViewController
		{
			get {
                // Unlike TopViewController, this does not check for a null list, so
                // InitWithNavigationBar must have run first.
                if (_viewControllers.Count == 0) {
					return null;
				}
                return _viewControllers[0];
			}
		}
		#endregion
		#region Instance API
		
		public void SetViewControllers(UIViewController[] viewControllers)
		{
			SetViewControllers(viewControllers, false);
		}
		#region Delegate
		public IUINavigationControllerDelegate Delegate
		{
			get {
				// When the stored object does not implement the interface, this returns null and
				// transitions ignore it.
				return WeakDelegate as IUINavigationControllerDelegate;
			}
			set {
				WeakDelegate = value;
			}
		}

		public object WeakDelegate
		{
			get {
				return _weakDelegate;
			}
			
			set {
				_weakDelegate = value;
			}
		}
		
		public Func<UINavigationController, UINavigationControllerOperation, UIViewController, UIViewController, IUIViewControllerAnimatedTransitioning> GetAnimationControllerForOperation {
            // Reading or writing this installs the private delegate class when the current
            // delegate is of another type, which discards whatever delegate was set before.
            get { return EnsureUINavigationControllerDelegate()._getAnimationControllerForOperation; }
            set {
                EnsureUINavigationControllerDelegate()._getAnimationControllerForOperation = value;
            }
		}
		
		#endregion        
		#endregion

		#region UINavigationControllerDelegate
		private _UINavigationControllerDelegate EnsureUINavigationControllerDelegate()
		{
            object obj = WeakDelegate;
            // Any delegate that is not the private adapter, including one set through Delegate, is
            // replaced by a new adapter.
            if (obj == null || !(obj is _UINavigationControllerDelegate)) {
                obj = new _UINavigationControllerDelegate();
                WeakDelegate = obj;
			}
            return obj as _UINavigationControllerDelegate;
		}
		private sealed class _UINavigationControllerDelegate : UINavigationControllerDelegate
		{	
			public override IUIViewControllerAnimatedTransitioning GetAnimationControllerForOperation(
				UINavigationController navigationController, 
			    UINavigationControllerOperation operation, 
			    UIViewController fromViewController, 
			    UIViewController toViewController)
			{
				// With no stored function this returns null, and TransitionWithSourceController
				// then falls back to its built-in animators.
				return _getAnimationControllerForOperation == null ? 
					null : 
					_getAnimationControllerForOperation(navigationController, operation, fromViewController, toViewController);
			}

			#region Lambda closure
			internal Func<UINavigationController, UINavigationControllerOperation, UIViewController, UIViewController, IUIViewControllerAnimatedTransitioning
			> _getAnimationControllerForOperation;
			#endregion

		}
		#endregion
		
		public void SetViewControllers(UIViewController[] viewControllers, bool animated)
		{
			// Read before the list is replaced, so the previous top becomes the transition's
			// source.
			var top = VisibleViewController;
            lock (_viewControllers) {
                // The whole stack is swapped. Controllers left out of the new array are not
                // destroyed here; only the old visible one is detached, when the transition
                // completes.
                _viewControllers = new List<UIViewController>(viewControllers);
				
			}
            if (viewControllers.Length > 1) {
				// Extra controllers are still kept in the stack, but only the last one is
				// transitioned to.
				Debug.Log("viewControllers.Count > 1");
			}
			UIViewController top2 = VisibleViewController;
			// Replacing the stack always runs as a Push, from the old visible controller to the
			// new last element.
			TransitionWithSourceController(top, top2, UINavigationControllerOperation.Push, animated, null);
		}
		
        public void PushViewController(UIViewController viewController, bool animated)
        {
            // The transition starts before the controller is appended, and VisibleViewController
            // is evaluated first, so the current top is the source.
            TransitionWithSourceController(VisibleViewController, viewController, UINavigationControllerOperation.Push, animated, null);
            lock (_viewControllers) {
                _viewControllers.Add(viewController);
            }
		}
		
        public void PopViewController(bool animated)
		{
            // The root is never popped.
            if(ViewControllers.Count == 1) {
				return;
			}
			UIViewController previous = null;
            lock (_viewControllers) {
                // The source is captured before the removal; after RemoveAt the getter yields the
                // new top, which becomes the destination.
                previous = VisibleViewController;
                _viewControllers.RemoveAt(_viewControllers.Count - 1);
			}
            TransitionWithSourceController(previous, VisibleViewController, UINavigationControllerOperation.Pop, animated, null);
		}
		
        public void PopToViewController(UIViewController viewController, bool animated)
		{
            // A controller that is not in the stack makes this a no-op.
            int index = ViewControllers.IndexOf(viewController);
            if (index < 0) {
				return;
			}
			
			UIViewController previous = null;
            lock (_viewControllers) {
                previous = VisibleViewController;
                // Controllers strictly between the target and the top are detached and destroyed
                // now, and the top is left for the transition, where the built-in pop animator
                // destroys it. For a target at 0 in [A,B,C,D], this destroys B and C.
                for (int i = index + 1; i < _viewControllers.Count - 1; ++i) {
                   _viewControllers[i].RemoveFromParentViewController();
                   GameObject.Destroy(_viewControllers[i].gameObject);
               }
                // The list is then trimmed to end at the target; for index 0 in [A,B,C,D],
                // RemoveRange(1, 3) leaves [A].
                _viewControllers.RemoveRange(index + 1, _viewControllers.Count - (index + 1));
			}
            TransitionWithSourceController(previous, VisibleViewController, UINavigationControllerOperation.Pop, animated, null);
		}
		
        public void PopToRootViewController(bool animated)
		{
            if (ViewControllers.Count == 1) {
				return;
			}

			UIViewController previous = null;
            lock (_viewControllers) {
                previous = VisibleViewController;
                // Same scheme as PopToViewController with the root as the target: indexes from 1
                // up to the one below the top are destroyed now, and the top goes through the pop
                // transition.
                for (int i = 1; i < _viewControllers.Count - 1; ++i) {
                   _viewControllers[i].RemoveFromParentViewController();
                   GameObject.Destroy(_viewControllers[i].gameObject);
                   
               }
                _viewControllers.RemoveRange(1, _viewControllers.Count - 1);
			}
            TransitionWithSourceController(previous, VisibleViewController, UINavigationControllerOperation.Pop, animated, null);
		}

        protected override void Awake()
		{
            base.Awake();

            // Awake runs when the component is added, so this looks up whatever child is already
            // named ContentView at that moment.
            cachedContentViewTransform = cachedViewTransform.Find("ContentView");
        }
		
		public UINavigationController InitWithRootViewController(UIViewController viewController)
		{
			InitWithNavigationBar();
			// Uses the implicit bool conversion of a Unity object, so a null or destroyed
			// controller leaves the stack empty.
			if (viewController)
			{
				// Goes through the ViewControllers setter, so the root is shown by a Push
				// transition; on a fresh stack with nothing presented there is no source, and the
				// push animator just adds the view.
				ViewControllers = new List<UIViewController>(new UIViewController[] { viewController });
			}
			return this;
		}

		public UINavigationController InitWithNavigationBar()
		{
            // Creates the list that every stack operation locks and reads, so this must come
            // first.
            _viewControllers = new List<UIViewController>();
            
            var contentView = UIView.Create();
            contentView.name = "ContentView";

            // The controller's view is the UIView component on its own transform.
            var view = this.cachedViewTransform.GetComponent<UIView>();
            
            // Links the new content view back to this controller before it is parented under the
            // view.
            contentView.ViewController = this;
            this.View = view;
			this.ContentView = contentView;
            
            view.AddChildView(contentView);
            return this;
		}

        /// <summary>
        /// Builds a new GameObject on the UI layer and adds this component to it; an Init method
        /// still has to be called before the stack is used.
        /// </summary>
        public static UINavigationController Create()
		{
            var controllerGameObject = new GameObject();

            controllerGameObject.name = typeof(UINavigationController).Name;
            controllerGameObject.layer = LayerMask.NameToLayer("UI");
            
            var view = controllerGameObject.AddComponent<UINavigationController>();
            return view;
		}
		/// <summary>
		/// Common path for every stack change: chooses an animator, builds a context that maps From
		/// and To to the controllers, fires the will-callbacks and starts the animation; the
		/// did-callbacks and cleanup run when the animator completes the context.
		/// </summary>
		void TransitionWithSourceController(UIViewController source, UIViewController destination, UINavigationControllerOperation operation, bool animated, Action completionHandler)
		{
			// Nothing is animated when both ends are null.
			if (source == null && destination == null) {
				return;
			}
			
			IUIViewControllerAnimatedTransitioning animationController = null;
			// A delegate's animator is used first; a null result falls through to the built-in
			// ones below.
			if (Delegate != null) {
				animationController = Delegate.GetAnimationControllerForOperation(this, operation, source, destination);
			}
			
            if (animationController == null) {
                switch (operation) {
                    // None is handled like Push.
                    case UINavigationControllerOperation.None:
                    case UINavigationControllerOperation.Push: {
                        animationController = new UINavigationControllerPushTransitioning();
                        break;
                    }
                    case UINavigationControllerOperation.Pop: {
                        animationController = new UINavigationControllerPopTransitioning();
                        break;
                    }

                    default: break;
                }    
            }			            

            // Runs when the animator completes the context. The did-callbacks fire only for active
            // objects, then the source is detached from this controller, the delegate is told, and
            // the stored context is cleared before the caller's handler runs.
            var transitionCompletionDelegate = new Action(() => {
				if (source != null && source.gameObject.activeInHierarchy) {
					source.ViewDidDisappear(animated);
				}
				if (destination != null && destination.gameObject.activeInHierarchy) {
					destination.ViewDidAppear(animated);
				}
				
				if (source != null) {
					source.RemoveFromParentViewController();
				}
				
				if (Delegate != null) {
					Delegate.DidShowViewController(this, destination, animated);
				}
				_currentAnimationContext = null;
				if (completionHandler != null) {
					completionHandler();
				}
			});
			
            // Only non-null ends get a key, so a first push has no From entry.
            var viewControllers = new Dictionary<UITransitionContext, UIViewController>();
			if (source != null) {
				viewControllers[UITransitionContext.From] = source;
			}
			if (destination != null) {
				viewControllers[UITransitionContext.To] = destination;
			}

            // Kept in a field until the completion closure clears it.
            _currentAnimationContext = new UIViewControllerContextConcreteTransitioning(
				ContentView, 
				viewControllers, 
			    animated,
			    animationController, 
			    transitionCompletionDelegate);            
			
			// The destination becomes a child controller before any callback or animation.
			AddChildViewController(destination);
            
			// Will-callbacks fire before the animation starts and are skipped for inactive
			// objects.
			if (source != null && source.gameObject.activeInHierarchy) {
				source.ViewWillDisappear(animated);
			}
            if (destination != null && destination.gameObject.activeInHierarchy) {
				destination.ViewWillAppear(animated);
			}
			animationController.AnimateTransition(_currentAnimationContext);
		}
		
		public override void ViewWillDisappear(bool animated)
		{
			base.ViewWillDisappear(animated);
            // Forwards to the visible child only when its own GameObject is active.
            if (VisibleViewController.gameObject.activeSelf) {
				VisibleViewController.ViewWillDisappear(animated);
			}
		}
		
		public override void ViewDidDisappear(bool animated)
		{
			base.ViewDidDisappear(animated);
            if (VisibleViewController.gameObject.activeSelf) {
				VisibleViewController.ViewDidDisappear(animated);
			}
		}
    }

    /// <summary>
    /// Default delegate with empty show callbacks; its null animator makes
    /// TransitionWithSourceController use the built-in push or pop animation.
    /// </summary>
    public class UINavigationControllerDelegate : IUINavigationControllerDelegate
    {

        public UINavigationControllerDelegate()
        {
        }

        public virtual void WillShowViewController(
			UINavigationController navigationController, 
		    UIViewController willShowViewController, 
		    bool animated)
        {
        }
        
        public virtual void DidShowViewController(
			UINavigationController navigationController, 
		    UIViewController didShowViewController, 
		    bool animated)
        {
        }
        
        public virtual IUIViewControllerAnimatedTransitioning GetAnimationControllerForOperation(
			UINavigationController  navigationController, 
		    UINavigationControllerOperation operation, 
		    UIViewController fromViewController, 
		    UIViewController toViewController)
        {
            return null;
        }
    }

	/// <summary>
	/// Push animation: the old view is hidden and the new view slides up from one screen height
	/// below to the origin.
	/// </summary>
	class UINavigationControllerPushTransitioning: UIViewControllerAnimatedTransitioning
	{
		public override void AnimateTransition(IUIViewControllerContextTransitioning transitionContext = null)
        {            
			var source = transitionContext.GetViewControllerForKey(UITransitionContext.From);
			var destination = transitionContext.GetViewControllerForKey(UITransitionContext.To);
			var containerView = transitionContext.ContainerView;

			// First controller on the stack: the view is added and the transition completes at
			// once, with no tween.
			if (source == null) {
				containerView.AddChildView(destination.View);	
				transitionContext.CompleteTransition(true);
				return;
			}

			containerView.AddChildView(destination.View);        

            var sequence = DG.Tweening.DOTween.Sequence();
			// The short lead-in interval sits before the move, which is inserted at the same 0.01
			// offset, so OnStart positions the view first.
			sequence.AppendInterval(0.01f);
			// Runs on unscaled time, so the slide still plays while Time.timeScale is 0.
			sequence.SetUpdate(true);
			
            sequence.OnStart(() => {
                // Touch and mouse input through the UI camera is blocked for the whole slide and
                // turned back on in OnComplete.
                uiCamera.useTouch = false;
                uiCamera.useMouse = false;

                source.View.Hidden = true;
				// Starts at local y = -Screen.height, so with a height of 1080 the view moves from
				// -1080 to 0.
				destination.View.transform.localPosition = new Vector3(0, -Screen.height, 0);
			});
			sequence.Insert(0.01f, destination.View.transform
                .DOLocalMove(Vector3.zero, (float)TransitionDuration(transitionContext)));
            
			sequence.OnComplete(() => {
                uiCamera.useTouch = true;
                uiCamera.useMouse = true;

                if (destination != null) {
                    destination.View.Hidden = false;
                }

                if (transitionContext != null) {
					// Completing the context runs the controller's completion closure, which sends
					// the did-callbacks and detaches the source.
					transitionContext.CompleteTransition(true);
				}
            });

            sequence.Play();
		}
        public override float TransitionDuration(IUIViewControllerContextTransitioning transitionContext = null)
		{
            // An unanimated transition gives the move a zero duration, so the tween finishes right
            // away and still reaches OnComplete.
            return transitionContext.IsAnimated ? UIAnimationDuration : 0.0f;
		}
	}
    /// <summary>
    /// Pop animation: the outgoing view slides down by two screen heights, then its GameObject is
    /// destroyed and the destination view is unhidden.
    /// </summary>
    class UINavigationControllerPopTransitioning: UIViewControllerAnimatedTransitioning
	{
		public override void AnimateTransition(IUIViewControllerContextTransitioning transitionContext = null)
        { 			
			var source = transitionContext.GetViewControllerForKey(UITransitionContext.From);
			var destination = transitionContext.GetViewControllerForKey(UITransitionContext.To);
			var containerView = transitionContext.ContainerView;

			if (source == null) {
				containerView.AddChildView(destination.View);	
				transitionContext.CompleteTransition(true);
				return;
			}

			var sequence = DG.Tweening.DOTween.Sequence();
			sequence.SetUpdate(true);
			sequence.AppendInterval(0.01f);
			sequence.OnStart(() => {
				uiCamera.useTouch = false;
				uiCamera.useMouse = false;
			});

			sequence.Insert(0.01f, source.View.transform
			                .DOLocalMove(new Vector3(0, -Screen.height * 2, 0), (float)TransitionDuration(transitionContext)));
			sequence.OnComplete(() => {
                uiCamera.useTouch = true;
                uiCamera.useMouse = true;

                if (source != null) {
                    // The popped controller's GameObject is destroyed here, not by the navigation
                    // controller.
                    GameObject.Destroy(source.gameObject);
                }
                if (destination != null) {
                    // Undoes the Hidden flag that the push animation set on this view.
                    destination.View.Hidden = false;
                }
                if (transitionContext != null) {
                    transitionContext.CompleteTransition(true);
                }
            });
            
			sequence.Play();
		}
		
		public override float TransitionDuration(IUIViewControllerContextTransitioning transitionContext = null)
		{
            return transitionContext.IsAnimated ? UIAnimationDuration : 0.0f;
		}
	}

	/// <summary>
	/// Modal push: a shield view is placed directly above the source view and faded from alpha 0 to
	/// 0.5 while the destination slides up from below, so the source stays visible behind it.
	/// </summary>
	class UINavigationControllerPushModalTransitioning: UIViewControllerAnimatedTransitioning
	{
		public override void AnimateTransition(IUIViewControllerContextTransitioning transitionContext = null)
        {            
			var source = transitionContext.GetViewControllerForKey(UITransitionContext.From);
			var destination = transitionContext.GetViewControllerForKey(UITransitionContext.To);
			var containerView = transitionContext.ContainerView;

			if (source == null) {
				containerView.AddChildView(destination.View);	
				transitionContext.CompleteTransition(true);
				return;
			}

            // The shield goes just above the source view and below the destination added next.
            containerView.InsertChildViewAbove(source.ShieldView, source.View);
			containerView.AddChildView(destination.View);        
            
            var shieldPanel = source.ShieldView.GetComponent<UIPanel>();

            var sequence = DG.Tweening.DOTween.Sequence();
			sequence.SetUpdate(true);
			sequence.AppendInterval(0.01f);

			sequence.OnStart(() => {
                uiCamera.useTouch = false;
                uiCamera.useMouse = false;

                destination.View.transform.localPosition = new Vector3(0, -Screen.height, 0);
				shieldPanel.alpha = 0.0f;
			});
			sequence.Insert(0.01f, destination.View.transform
			                .DOLocalMove(Vector3.zero, (float)TransitionDuration(transitionContext)));
			// Tweens the shield panel's alpha through getter and setter closures, reaching 0.5
			// over the same duration as the slide.
			sequence.Insert(0.01f, DG.Tweening.DOTween.To(() => {
				return shieldPanel.alpha;
			}, x => {
				shieldPanel.alpha = x;
			}, 0.5f, (float)TransitionDuration(transitionContext)));

			sequence.OnComplete(() => {
                uiCamera.useTouch = true;
                uiCamera.useMouse = true;

                if (destination != null) {
                    destination.gameObject.SetActive(true);
                }
                if (transitionContext != null) {
                    transitionContext.CompleteTransition(true);
                }
            });

            sequence.Play();
		}
        public override float TransitionDuration(IUIViewControllerContextTransitioning transitionContext = null)
		{
            return transitionContext.IsAnimated ? UIAnimationDuration : 0.0f;
		}
	}
    /// <summary>
    /// Modal pop: the destination's shield is inserted just below the destination view, then the
    /// source slides down two screen heights and is destroyed.
    /// </summary>
    class UINavigationControllerPopModalTransitioning: UIViewControllerAnimatedTransitioning
	{
		public override void AnimateTransition(IUIViewControllerContextTransitioning transitionContext = null)
        { 			
			var source = transitionContext.GetViewControllerForKey(UITransitionContext.From);
			var destination = transitionContext.GetViewControllerForKey(UITransitionContext.To);
			var containerView = transitionContext.ContainerView;

			if (source == null) {
				containerView.AddChildView(destination.View);	
				transitionContext.CompleteTransition(true);
				return;
			}
			
			containerView.InsertChildViewBelow(destination.ShieldView, destination.View);			
            var sequence = DG.Tweening.DOTween.Sequence();
			sequence.SetUpdate(true);

			sequence.OnStart(() => {
                uiCamera.useTouch = false;
                uiCamera.useMouse = false;
			});
			sequence.AppendInterval(0.01f);
			sequence.Insert(0.01f, source.View.transform
			                .DOLocalMove(new Vector3(0, -Screen.height * 2, 0), (float)TransitionDuration(transitionContext)));
			sequence.OnComplete(() => {
                uiCamera.useTouch = true;
                uiCamera.useMouse = true;

                if (source != null) {
                    GameObject.Destroy(source.gameObject);
                }
                if (transitionContext != null) {
                    transitionContext.CompleteTransition(true);
                }
            });
            
			sequence.Play();
		}
		
		public override float TransitionDuration(IUIViewControllerContextTransitioning transitionContext = null)
		{
            return transitionContext.IsAnimated ? UIAnimationDuration : 0.0f;
		}
	}
}
