/*
 * Unity component that acts as a view controller. Awake splits off a "View" transform and parks it
 * under the UI camera for its layer, so views live apart from the controller hierarchy, while
 * child controllers are parented under this controller's transform. The view is loaded on first
 * access to View through ViewWillLoad and ViewDidLoad. Presenting and dismissing build a
 * transition context with From and To controllers and an animator from the transitioning delegate
 * or the modal defaults; presentation links are recorded only in the completion callback. Child
 * containment wraps list changes in WillMove and DidMove calls.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace UIKit
{
    public class UIViewController : MonoBehaviour, IDisposable
    {
        // camera and transforms
        private UICamera _uiCamera;
        protected Transform cachedTransform;
        protected Transform cachedViewTransform;

        /// <summary>
        /// Set when a present, dismiss or tab transition starts and reset to null by that
        /// transition's completion callback, so a non-null value means a transition is running.
        /// </summary>
        protected UIViewControllerContextConcreteTransitioning _currentAnimationContext;

        public UIViewControllerContextConcreteTransitioning CurrentAnimationContext
        {
            get { return _currentAnimationContext; }
        }

        private List<UIViewController> _childViewControllers = new List<UIViewController>();

        public List<UIViewController> ChildViewControllers
        {
            get { return _childViewControllers; }
        }

        // parent/child controllers
        private UIViewController _parentViewController;

        public UIViewController ParentViewController
        {
            get { return _parentViewController; }
            set
            {
                _parentViewController = value;

                // Reparents only for a non-null parent whose transform is not already the parent,
                // and then resets local position and scale; setting null leaves the transform
                // where it is.
                if (_parentViewController != null && cachedTransform.parent != _parentViewController.transform)
                {
                    transform.parent = _parentViewController.transform;
                    transform.localPosition = Vector3.zero;
                    transform.localScale = Vector3.one;
                }
            }
        }

        [NonSerialized] public bool IsMovingFromParentViewController = false;
        [NonSerialized] public bool IsMovingToParentViewController = false;

        private UIViewController _presentingViewController;

        public UIViewController PresentingViewController
        {
            get { return _presentingViewController; }
        }

        private UIPresentationController _presentationController;

        public UIPresentationController PresentationController
        {
            // A stored controller takes priority; otherwise the nearest component of that type on
            // this object or its ancestors is returned, possibly null.
            get { return _presentationController ?? GetComponentInParent<UIPresentationController>(); }
        }

        private UIPopoverPresentationController _popoverPresentationController;

        public UIPopoverPresentationController PopoverPresentationController
        {
            get { return _popoverPresentationController ?? GetComponentInParent<UIPopoverPresentationController>(); }
        }

        private UIViewController _presentedViewController;

        public UIViewController PresentedViewController
        {
            get { return _presentedViewController; }
        }

        // UINavigationController
        public UINavigationController NavigationController
        {
            // Searches this object and its ancestors, so it only finds a container while this
            // controller's transform sits inside that container's hierarchy.
            get { return GetComponentInParent<UINavigationController>(); }
        }

        // UITabBarController
        public UITabBarController TabBarController
        {
            get { return GetComponentInParent<UITabBarController>(); }
        }

        private UITabBarItem _tabBarItem;

        public UITabBarItem TabBarItem
        {
            get
            {
                // Created on first read, including after null is assigned, so the getter never
                // returns null.
                if (_tabBarItem == null)
                {
                    _tabBarItem = new UITabBarItem();
                }
                return _tabBarItem;
            }
            set { _tabBarItem = value; }
        }

        private UIView _view;

        public UIView View
        {
            get
            {
                // First access triggers LoadView, which runs the load hooks around assigning the
                // view.
                if (_view == null)
                {
                    LoadView();
                }

                return _view;
            }
            set { SetView(value); }
        }

        /// <summary>
        /// Links the view back to this controller, renames it after the controller, and sets
        /// IsViewLoaded so LoadView's body does not run again; the view must not be null.
        /// </summary>
        private void SetView(UIView view)
        {
            _view = view;
            _view.ViewController = this;
            _view.name = string.Format("View ({0})", name);

            IsViewLoaded = true;
        }

        [NonSerialized] public bool IsBeingPresented = false;
        [NonSerialized] public bool IsBeingDismissed = false;
        [NonSerialized] public bool IsViewLoaded = false;
        public bool IsViewAppeared = false;

        protected virtual void LoadView()
        {
            // IsViewLoaded guards the hooks so they run once; the view comes from the transform
            // prepared in Awake, so Awake must run before View is read.
            if (IsViewLoaded == false)
            {
                ViewWillLoad();

                var view = cachedViewTransform.GetComponent<UIView>();

                View = view;

                ViewDidLoad();
            }
        }

        /// <summary>
        /// Static, so one shield view is created on first use and shared by every controller.
        /// </summary>
        private static UIView _shieldView;

        public UIView ShieldView
        {
            get
            {
                if (_shieldView == null)
                {
                    LoadShieldView();
                }

                return _shieldView;
            }
        }

        protected void LoadShieldView()
        {
            _shieldView = UIShieldView.Create();
        }

        // editing

        protected bool _Editing;
        public bool Editing
        {
            get { return _Editing; }
            set { SetEditing(value); }
        }

        public void SetEditing(bool editing)
        {
            SetEditing(editing, false);
        }

        /// <summary>
        /// Overrides should call base so Editing keeps returning the last value set.
        /// </summary>
        public virtual void SetEditing(bool editing, bool animated)
        {
            _Editing = editing;
        }

        // transitioning and presentation styles
        public UIModalTransitionStyle ModalTransitionStyle = UIModalTransitionStyle.UIModalTransitionStyleCoverVertical;

        // transition delegates - default part of runtime
        private object _weakTransitioningDelegate;

        public IUIViewControllerTransitioningDelegate TransitioningDelegate
        {
            get { return WeakTransitioningDelegate as IUIViewControllerTransitioningDelegate; }
            set { WeakTransitioningDelegate = value; }
        }

        public object WeakTransitioningDelegate
        {
            get { return _weakTransitioningDelegate; }
            set { _weakTransitioningDelegate = value; }
        }

        // UIViewController methods

        public static UIViewController Create()
        {
            var go = new GameObject();
            go.name = typeof(UIViewController).Name;
            go.layer = LayerMask.NameToLayer("UI");
            var vc = go.AddComponent<UIViewController>();
            return vc;
        }

        protected virtual void Awake()
        {
            cachedTransform = transform;
            // A child named "View" serves as the view when present.
            cachedViewTransform = cachedTransform.Find("View");
            if (cachedViewTransform == null)
            {
                var viewView = UIView.Create();

                // Without one, a new view object is made and every existing child is moved into
                // it. The loop always takes child 0 and counts down from the original childCount
                // because each move shifts the remaining children down; with three children it
                // runs three times, each time moving whichever child is now first.
                for (int i = cachedTransform.childCount; i > 0; i--)
                {
                    var child = cachedTransform.GetChild(0);
                    child.parent = viewView.transform;
                }

                cachedViewTransform = viewView.transform;
            }
            else
            {
                var viewView = cachedViewTransform.GetComponent<UIView>();
                if (viewView == null)
                {
                    // An existing View child without a UIView component gets one.
                    cachedViewTransform.gameObject.AddComponent<UIView>();
                }
            }

            // The view is then detached from the controller and placed under the camera for the
            // controller's layer, or at the scene root if none is found, as the last sibling with
            // zero position and unit scale.
            _uiCamera = UICamera.FindCameraForLayer(gameObject.layer);
            if (_uiCamera != null)
            {
                cachedViewTransform.parent = _uiCamera.transform;
            }
            else
            {
                cachedViewTransform.parent = null;
            }
            cachedViewTransform.SetAsLastSibling();
            cachedViewTransform.localPosition = Vector3.zero;
            cachedViewTransform.localScale = Vector3.one;
        }

        public virtual void Start()
        {
        }

        /// <summary>
        /// Overrides should call base so IsViewAppeared stays accurate; the tab and presentation
        /// transitions call these from their completion callbacks.
        /// </summary>
        public virtual void ViewDidAppear(bool animated)
        {
            IsViewAppeared = true;
        }

        public virtual void ViewDidDisappear(bool animated)
        {
            IsViewAppeared = false;
        }

        protected virtual void ViewWillLoad()
        {
        }

        protected virtual void ViewDidLoad()
        {
        }

        public virtual void ViewWillAppear(bool animated)
        {
        }

        public virtual void ViewWillDisappear(bool animated)
        {
        }

        protected virtual void OnDestroy()
        {
            // After Awake the view lives outside this object's hierarchy, so it is destroyed
            // explicitly; reading View here loads it first if it was never loaded.
            if (View != null)
            {
                Destroy(View.gameObject);
            }
            Dispose();
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public virtual void PresentViewController(UIViewController childController, bool animated, Action completionHandler = null)
        {
            // Unity's object bool conversion treats a destroyed controller as absent; only one
            // presented controller is allowed at a time.
            if (PresentedViewController)
            {
                throw new Exception(string.Format("UIViewController {0} cannot present more than one controller at once", this));
            }

            // Runs on completion: it clears the context and the in-progress flags, then records
            // the presenting and presented links and sends ViewDidAppear.
            Action finalCompletion =
                () =>
                {
                    _currentAnimationContext = null;

                    // remove the hidden flag
                    childController.IsBeingPresented = false;
                    childController.IsMovingToParentViewController = false;

                    _presentedViewController = childController;
                    childController._presentingViewController = this;

                    childController.ViewDidAppear(animated);

                    if (completionHandler != null)
                    {
                        completionHandler();
                    }
                };

            var container = this;

            // transition context with our dictionary
            var vcs = new Dictionary<UITransitionContext, UIViewController>();
            vcs.Add(UITransitionContext.From, this);
            vcs.Add(UITransitionContext.To, childController);

            // get the animation transitioning delegate
            IUIViewControllerAnimatedTransitioning animationController = AnimationControllerForPresentedController(childController, container, this);
            // The presenter's own View is the container, with From as this controller and To as
            // the child.
            _currentAnimationContext = new UIViewControllerContextConcreteTransitioning(container.View, vcs, animated, animationController, finalCompletion);

            // prepare
            childController.IsBeingPresented = true;
            // The flags are set before ViewWillAppear, so the child can tell during that callback
            // that it is being presented; they stay set until finalCompletion clears them.
            childController.IsMovingToParentViewController = true;
            childController.ViewWillAppear(animated);

            // start the transition
            animationController.AnimateTransition(_currentAnimationContext);
        }

        /// <summary>
        /// While a child's IsBeingPresented flag is set, which is only between
        /// PresentViewController and its completion, the call forwards to its presenter. Otherwise
        /// this controller must currently have a presented controller. That controller stays
        /// recorded until finalCompletion, which clears both links and sends ViewDidDisappear.
        /// </summary>
        public virtual void DismissViewController(bool animated, Action completionHandler = null)
        {
            if (IsBeingPresented)
            {
                PresentingViewController.DismissViewController(animated, completionHandler);
                return;
            }

            if (!PresentedViewController)
            {
                throw new Exception(string.Format("Attempting to dismiss modal view controller when none is presented"));
            }

            Action finalCompletion =
                () =>
                {
                    _currentAnimationContext = null;

                    _presentedViewController.IsBeingDismissed = false;
                    _presentedViewController.IsMovingFromParentViewController = false;

                    _presentedViewController._presentingViewController = null;

                    _presentedViewController.ViewDidDisappear(animated);
                    _presentedViewController = null;


                    if (completionHandler != null)
                    {
                        completionHandler();
                    }
                };

            // transition context with our dictionary
            var vcs = new Dictionary<UITransitionContext, UIViewController>();
            vcs.Add(UITransitionContext.From, PresentedViewController);
            vcs.Add(UITransitionContext.To, this);

            // get the animation transitioning delegate
            IUIViewControllerAnimatedTransitioning animationController = AnimationControllerForDismissedController(PresentedViewController);
            // The presenter's View is the container; From is the presented controller and To is
            // this one.
            _currentAnimationContext = new UIViewControllerContextConcreteTransitioning(View, vcs, animated, animationController, finalCompletion);

            // prepare
            PresentedViewController.IsBeingDismissed = true;
            PresentedViewController.IsMovingFromParentViewController = true;
            PresentedViewController.ViewWillDisappear(animated);

            // start the transition
            animationController.AnimateTransition(_currentAnimationContext);
        }

        /// <summary>
        /// WillMove runs before the child is listed and its transform moved under this controller,
        /// and DidMove runs after; adding the same controller twice lists it twice.
        /// </summary>
        public virtual void AddChildViewController(UIViewController childController)
        {
            // willMove
            childController.WillMoveToParentViewController(this);

            _childViewControllers.Add(childController);
            childController.ParentViewController = this;

            // didMove
            childController.DidMoveToParentViewController(this);
        }

        /// <summary>
        /// Works like AddChildViewController with a null parent, and a controller without a parent
        /// still receives both callbacks. The transform is not moved back, because the
        /// ParentViewController setter only reparents for non-null values.
        /// </summary>
        public virtual void RemoveFromParentViewController()
        {
            // willMove
            WillMoveToParentViewController(null);

            if (ParentViewController)
            {
                ParentViewController._childViewControllers.Remove(this);
            }

            ParentViewController = null;

            // didMove
            DidMoveToParentViewController(null);
        }

        public virtual void WillMoveToParentViewController(UIViewController parent)
        {
        }

        public virtual void DidMoveToParentViewController(UIViewController parent)
        {
        }

        public virtual UIViewControllerAnimatedTransitioning AnimationControllerForPresentedController(UIViewController presented, UIViewController presenting, UIViewController source)
        {
            // A transitioning delegate, when set, fully decides the animator; otherwise the
            // default modal animator is built with presenting as both its second and third
            // arguments.
            if (TransitioningDelegate != null)
            {
                return TransitioningDelegate.GetAnimationControllerForPresentedController(presented, presenting, source);
            }
            else
            {
                return new UIViewControllerAnimatedPresentModalTransitioning(presented, presenting, presenting);
            }
        }

        public virtual UIViewControllerAnimatedTransitioning AnimationControllerForDismissedController(UIViewController dismissed)
        {
            // The same choice applies to dismissal, falling back to the default modal dismiss
            // animator.
            if (TransitioningDelegate != null)
            {
                return TransitioningDelegate.GetAnimationControllerForDismissedController(dismissed);
            }
            else
            {
                return new UIViewControllerAnimatedDismissModalTransitioning(dismissed);
            }
        }

        // convenience

        public void PopFromNavigationController()
        {
            // Pops only when this controller is the visible one on its navigation stack, and does
            // nothing otherwise; it requires a navigation controller among this object's
            // ancestors.
            if (NavigationController.VisibleViewController == this)
            {
                NavigationController.PopViewController(true);
            }
        }
    }
}
