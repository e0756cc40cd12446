/*
 * Base presentation component that records a presented and a presenting view controller, plus
 * container and presented views. Create adds it to a new UI-layer object, Awake attaches it to the
 * UI camera, and Init stores the controller pair and returns this so the call can be chained after
 * Create. The style and fullscreen flags are stored public fields with no behaviour here.
 */
using System;
using UnityEngine;

namespace UIKit
{
	public class UIPresentationController : MonoBehaviour, IDisposable
	{
		private UICamera _uiCamera;

		private UIView _containerView;
		private UIView _presentedView;

		public bool ShouldPresentInFullscreen;
		public bool ShouldRemovePresentersView;
		public UIModalPresentationStyle PresentationStyle;

		public UIView ContainerView
		{
			get 
			{
				return _containerView;
			}

			set
			{
				_containerView = value;
			}
		}

		public UIView PresentedView
		{
			get 
			{
				return _presentedView;
			}

			set
			{
				_presentedView = value;
			}
		}

		private UIViewController _presentedViewController;
		public UIViewController PresentedViewController
		{
			get 
			{
				return _presentedViewController;
			}

			set
			{
				_presentedViewController = value;
			}
		}

		private UIViewController _presentingViewController;
		public UIViewController PresentingViewController
		{
			get 
			{
				return _presentingViewController;
			}

			set
			{
				_presentingViewController = value;
			}
		}

		/// <summary>
		/// Subclasses such as the popover presentation controller inherit this parenting under the
		/// camera, with zero offset and unit scale.
		/// </summary>
		protected virtual void Awake()
		{
			_uiCamera = UICamera.FindCameraForLayer(LayerMask.NameToLayer("UI"));
			
			this.transform.parent = _uiCamera.transform;
			this.transform.localPosition = Vector3.zero;
			this.transform.localScale = Vector3.one;
		}

		public static UIPresentationController Create()
		{
			var popoverPresentationControllerObject = new GameObject();
			popoverPresentationControllerObject.name = typeof(UIPresentationController).Name;
			popoverPresentationControllerObject.layer = LayerMask.NameToLayer("UI");
			var popoverPresentationController = popoverPresentationControllerObject.AddComponent<UIPresentationController>();
			
			return popoverPresentationController;
		}
		
		/// <summary>
		/// Overrides should call the base so both references get stored.
		/// </summary>
		public virtual UIPresentationController Init(UIViewController presentedViewController, UIViewController presentingViewController)
		{
			_presentedViewController = presentedViewController;
			_presentingViewController = presentingViewController;
			return this;
		}

		/// <summary>
		/// Empty hook; Dispose calls it with true and then suppresses finalization.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
		}
		
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
