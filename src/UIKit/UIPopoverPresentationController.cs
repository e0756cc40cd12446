/*
 * Popover-specific presentation controller that stores passthrough views, a bar button item, a
 * source transform and view, and a delegate. The base class keeps the presented and presenting
 * controllers. These properties are plain stored values, and Init only forwards to the base, which
 * records the two controllers.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UIKit
{
	public class UIPopoverPresentationController : UIPresentationController
	{
		private List<UIView> _passthroughViews;

		public List<UIView> PassthroughViews
		{
			get
			{
				return _passthroughViews;
			}

			set
			{
				_passthroughViews = value;
			}
		}

		private UIBarButtonItem _barButtonItem;

		public UIBarButtonItem BarButtonItem
		{
			get
			{
				return _barButtonItem;
			}

			set
			{
				_barButtonItem = value;
			}
		}

		private Transform _sourceTransform;

		public Transform SourceTransform
		{
			get
			{
				return _sourceTransform;
			}

			set
			{
				_sourceTransform = value;
			}
		}

		private UIView _sourceView;

		public UIView SourceView
		{
			get
			{
				return _sourceView;
			}

			set
			{
				_sourceView = value;
			}
		}

		/// <summary>
		/// Typed view of WeakDelegate; it returns null when the stored object does not implement
		/// the interface.
		/// </summary>
		public IUIPopoverPresentationControllerDelegate Delegate
		{
			get
			{
				return this.WeakDelegate as IUIPopoverPresentationControllerDelegate;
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

		/// <summary>
		/// AddComponent runs the inherited Awake, so the returned controller is already parented
		/// under the UI-layer camera.
		/// </summary>
		public static UIPopoverPresentationController Create()
		{
			var popoverPresentationControllerObject = new GameObject();
			popoverPresentationControllerObject.name = typeof(UIPopoverPresentationController).Name;
			popoverPresentationControllerObject.layer = LayerMask.NameToLayer("UI");
			var popoverPresentationController = popoverPresentationControllerObject.AddComponent<UIPopoverPresentationController>();
			
			return popoverPresentationController;
		}

		public override UIPresentationController Init(UIViewController presentedViewController, UIViewController presentingViewController)
		{
			return base.Init(presentedViewController, presentingViewController);
		}
	}
}
