/*
 * Popover view that hosts a content view. InitWithContentView creates a child container named
 * "ContentView" and places the content inside it.
 */
using UnityEngine;

namespace UIKit
{
	public class UIPopoverView : UIView
	{
		private UIView _contentContainerView;
		private UIView _contentView;

		public UIView ContentView
		{
			get
			{
				return _contentView;
			}

			set
			{
				SetContentView(value, false);
			}
		}

		protected override void Awake()
		{
			base.Awake();
		}

		public static UIPopoverView Create()
		{
			var popoverViewObject = new GameObject();
			popoverViewObject.name = typeof(UIPopoverView).Name;
			popoverViewObject.layer = LayerMask.NameToLayer("UI");
			var popoverView = popoverViewObject.AddComponent<UIPopoverView>();

			return popoverView;
		}

		public UIPopoverView InitWithContentView(UIView view)
		{
			_contentView = view;
			_contentContainerView = UIView.Create();
			_contentContainerView.name = "ContentView";
			AddChildView(_contentContainerView);
			_contentContainerView.AddChildView(_contentView);

			return this;
		}

		public void SetContentView(UIView view)
		{
			SetContentView(view, false);
		}

		/// <summary>
		/// Requires InitWithContentView first, because the current content view is removed from its
		/// parent. The replacement is added directly to the popover view, not to the container.
		/// Passing the current view does nothing.
		/// </summary>
		public void SetContentView(UIView view, bool animated)
		{
			if (view != _contentView)
			{
				_contentView.RemoveFromParentView();
				_contentView = view;
				AddChildView(_contentView);
			}
		}
	}
}
