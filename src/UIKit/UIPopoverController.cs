/*
 * Wraps a content view controller in a popover view and shows or hides it under a caller-given
 * parent view. Awake attaches the controller to the UI-layer camera, SetContentViewController
 * parents the content controller beneath it, PresentFromTransform builds the popover view on first
 * use and can scale it in, and Dismiss asks the delegate before detaching and hiding the view.
 * WeakDelegate is one slot shared by Delegate, the DidDismiss event and ShouldDismiss, so
 * assigning a delegate and using the event or condition replace each other.
 */
using System;
using DG.Tweening;
using UnityEngine;

namespace UIKit
{
	public class UIPopoverController : MonoBehaviour, IDisposable
	{
		private UIPopoverView _popoverView;
		
		private UICamera _uiCamera;

		/// <summary>
		/// Set while Dismiss consults the delegate, so a nested Dismiss from inside ShouldDismiss
		/// is ignored; it is cleared on both outcomes.
		/// </summary>
		private bool _isDismissing;

		/// <summary>
		/// Handlers live on the private adapter, so adding one replaces any delegate assigned
		/// through Delegate.
		/// </summary>
		public event EventHandler DidDismiss
		{
			add 
			{
				_UIPopoverControllerDelegate uipopoverControllerDelegate = EnsureUIPopoverControllerDelegate();
				EventHandler eventHandler = (EventHandler) System.Delegate.Combine(uipopoverControllerDelegate.didDismiss, value);
				uipopoverControllerDelegate.didDismiss = eventHandler;
			}

			remove 
			{
				_UIPopoverControllerDelegate uipopoverControllerDelegate = EnsureUIPopoverControllerDelegate();
				EventHandler eventHandler = (EventHandler) System.Delegate.Remove(uipopoverControllerDelegate.didDismiss, value);
				uipopoverControllerDelegate.didDismiss = eventHandler;
			}
		}

		public bool IsPopoverVisible
		{
			get 
			{
				return _popoverView != null && _popoverView.gameObject.activeSelf;
			}
		}

		public UIPopoverArrowDirection PopoverArrowDirection;

		public Type PopoverBackgroundViewType;

		private UIViewController _contentViewController;

		public UIViewController ContentViewController
		{
			get
			{
				return _contentViewController;
			}

			set
			{
				SetContentViewController(value, false);
			}
		}

		public IUIPopoverControllerDelegate Delegate
		{
			get
			{
				return this.WeakDelegate as IUIPopoverControllerDelegate;
			}

			set
			{
				this.WeakDelegate = value;
			}
		}

		private object _weakDelegate;

		public object WeakDelegate
		{
			get
			{
				return _weakDelegate;
			}

			set
			{
				_weakDelegate = value;
			}
		}

		public UIPopoverControllerCondition ShouldDismiss
		{
			get
			{
				return EnsureUIPopoverControllerDelegate().shouldDismiss;
			}

			set
			{
				EnsureUIPopoverControllerDelegate().shouldDismiss = value;
			}
		}

		/// <summary>
		/// Runs inside AddComponent in Create, so a new controller is already a child of the UI
		/// camera with zero offset and unit scale.
		/// </summary>
		protected virtual void Awake()
		{
			_uiCamera = UICamera.FindCameraForLayer(LayerMask.NameToLayer("UI"));
			
			this.transform.parent = _uiCamera.transform;
			this.transform.localPosition = Vector3.zero;
			this.transform.localScale = Vector3.one;

			this.PopoverArrowDirection = UIPopoverArrowDirection.Any;
		}

		public static UIPopoverController Create()
		{
			var popoverControllerObject = new GameObject();
			popoverControllerObject.name = typeof(UIPopoverController).Name;
			popoverControllerObject.layer = LayerMask.NameToLayer("UI");
			var popoverController = popoverControllerObject.AddComponent<UIPopoverController>();

			return popoverController;
		}

		public UIPopoverController InitWithContentViewController(UIViewController viewController)
		{
			SetContentViewController(viewController);
			return this;
		}

		public void PresentFromTransform(Transform transform, UIPopoverArrowDirection arrowDirections, UIView view, bool animated)
		{
			if (!IsPopoverVisible)
			{
				if (_popoverView == null)
				{
					// Built once and then reused; it reads the content controller's View, so a
					// content controller must be set before the first call.
					_popoverView = UIPopoverView.Create().InitWithContentView(_contentViewController.View);
				}

				_popoverView.transform.parent = view.transform;
				_popoverView.transform.localScale = Vector3.one;
				_popoverView.transform.localPosition = Vector3.zero;

				_popoverView.transform.SetAsLastSibling();
				_popoverView.Hidden = false;
				_contentViewController.View.Hidden = false;

				_uiCamera.AdjustPanelDepths();

				if (animated)
				{
					// SetUpdate(true) makes the tween ignore Time.timeScale, so it still plays
					// while the game is paused.
					Sequence presentPopoverViewSequence = DOTween.Sequence();
					presentPopoverViewSequence.SetUpdate(true);

					// UI camera input stays off from the start of the tween until OnComplete, so
					// the popover cannot be tapped while it is scaling.
					presentPopoverViewSequence.OnStart(() => {
						_uiCamera.useTouch = false;
						_uiCamera.useMouse = false;

						_popoverView.transform.localScale = new Vector3(0.05f, 0.05f, 1f);
					});

					// Timeline: after 0.01 s the view scales from 0.05 to 1 over 0.1 s, so the
					// sequence lasts 0.11 s. Without animation the view simply appears at full
					// scale.
					presentPopoverViewSequence.AppendInterval(0.01f);
					presentPopoverViewSequence.Insert(0.01f, _popoverView.transform.DOScale(Vector3.one, 0.1f));

					presentPopoverViewSequence.OnComplete(() => {
						_uiCamera.useTouch = true;
						_uiCamera.useMouse = true;
					});
					
					presentPopoverViewSequence.Play();
				}
			}
		}

		public void Dismiss(bool animated)
		{
			if (IsPopoverVisible && !_isDismissing)
			{
				var _dismiss = true;
				_isDismissing = true;
				if (Delegate != null)
				{
					_dismiss = Delegate.ShouldDismiss(this);
				}

				if (_dismiss)
				{
					// Clearing the parent moves the popover view to the scene root; a later
					// present reparents it under that call's view.
					_popoverView.transform.parent = null;
					_popoverView.transform.SetAsLastSibling();
					_popoverView.Hidden = true;
					_isDismissing = false;

					// The delegate is told only after the view is hidden, and _isDismissing is
					// already false by then, so a Dismiss call from the handler is not blocked by
					// the guard.
					if (Delegate != null)
					{
						Delegate.DidDismiss(this);
					}
				}
				else
				{
					_isDismissing = false;
				}
			}
		}

		public void SetContentViewController(UIViewController viewController)
		{
			SetContentViewController(viewController, false);
		}

		/// <summary>
		/// viewController must not be null, because its View is read first. If a popover view is
		/// already built, the content is swapped inside it and animated only while visible;
		/// otherwise the new view stays hidden until a present shows it.
		/// </summary>
		public void SetContentViewController(UIViewController viewController, bool animated)
		{
			if (viewController != _contentViewController)
			{
				if (_popoverView != null)
				{
					_popoverView.SetContentView(viewController.View, animated && IsPopoverVisible);
				}
				else
				{
					viewController.View.Hidden = true;	
				}
				
				_contentViewController = viewController;
				_contentViewController.transform.parent = this.transform;
				_contentViewController.transform.localScale = Vector3.one;
				_contentViewController.transform.localPosition = Vector3.zero;
			}
		}

		protected virtual void OnDestroy()
		{
			Dispose();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);			
		}

		protected virtual void Dispose(bool disposing)
		{
		}

		/// <summary>
		/// Keeps an existing adapter; any other stored delegate, or none, is replaced by a fresh
		/// adapter.
		/// </summary>
		private _UIPopoverControllerDelegate EnsureUIPopoverControllerDelegate()
		{
			var _delegate = this.WeakDelegate;
			if (_delegate == null || !(_delegate is _UIPopoverControllerDelegate))
			{
				_delegate = new _UIPopoverControllerDelegate();
				this.WeakDelegate = _delegate;
			}

			return (_UIPopoverControllerDelegate)_delegate;
		}

		/// <summary>
		/// Adapts the delegate callbacks to the DidDismiss event and the ShouldDismiss condition;
		/// with neither set, it allows dismissal and notifies nobody.
		/// </summary>
		private sealed class _UIPopoverControllerDelegate : UIPopoverControllerDelegate
		{
			internal UIPopoverControllerCondition shouldDismiss;

			internal EventHandler didDismiss;

			public override void DidDismiss(UIPopoverController popoverController)
			{
				EventHandler eventHandler = didDismiss;
				if (eventHandler == null)
				{
					return;
				}

				eventHandler(popoverController, EventArgs.Empty);
			}

			public override bool ShouldDismiss(UIPopoverController popoverController)
			{
				UIPopoverControllerCondition popoverControllerCondition = shouldDismiss;
				return popoverControllerCondition == null || popoverControllerCondition(popoverController);
			}
		}
	}
}
