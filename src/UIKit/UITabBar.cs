/*
 * Tab bar view that gathers its items from child item views in Awake, listens for clicks on each
 * item's view, highlights the selected item and reports selections to a delegate. SetItems owns
 * the click subscriptions and each item's back-reference to the bar, unhooking the old list before
 * hooking the new one. WeakDelegate holds either a caller's delegate or a private adapter carrying
 * the ItemSelected event, and setting one replaces the other. UITabBarSelectionEventArgs only
 * carries a view controller.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UIKit
{
	
	public class UITabBarSelectionEventArgs : EventArgs
	{
		private UIViewController _viewController;
		
		public UITabBarSelectionEventArgs(UIViewController viewController)
		{
			this.ViewController = viewController;
		}

		public UIViewController ViewController
		{
			get
			{
				return _viewController;
			}
			
			set
			{
				_viewController = value;
			}
		}
	}
	
	public class UITabBar : UIView
	{
		public event EventHandler<UITabBarItemEventArgs> ItemSelected
		{
			add 
			{
				_UITabBarDelegate uitabBarDelegate = this.EnsureUITabBarDelegate();
				EventHandler<UITabBarItemEventArgs> eventHandler = (EventHandler<UITabBarItemEventArgs>) System.Delegate.Combine(uitabBarDelegate.itemSelected, value);
				uitabBarDelegate.itemSelected = eventHandler;
			}

			remove 
			{
				_UITabBarDelegate uitabBarDelegate = this.EnsureUITabBarDelegate();
				EventHandler<UITabBarItemEventArgs> eventHandler = (EventHandler<UITabBarItemEventArgs>) System.Delegate.Remove(uitabBarDelegate.itemSelected, value);
				uitabBarDelegate.itemSelected = eventHandler;
			}
		}

		private List<UITabBarItem> _items;

		private UITabBarItem _selectedItem;
		
		public List<UITabBarItem> Items
		{
			get
			{
				return _items;
			}

			set
			{
				this.SetItems(value.ToArray());
			}
		}

		public UITabBarItem SelectedItem
		{
			get 
			{
				return _selectedItem;
			}

			set
			{
				this.SetSelectedItem(value);
			}
		}

		/// <summary>
		/// Selecting the current item does nothing. Otherwise the old item loses its highlight and
		/// the new one gains it; null clears the selection without highlighting anything.
		/// </summary>
		public void SetSelectedItem(UITabBarItem selectedItem)
		{
			if (selectedItem == _selectedItem) return;

			if (_selectedItem != null)
			{
				_selectedItem.Highlighted = false;
			}
			
			_selectedItem = selectedItem;

			if (_selectedItem != null)
			{
				_selectedItem.Highlighted = true;
			}
		}

		public void SetItems(UITabBarItem[] items)
		{
			this.SetItems(items, false);
		}

		/// <summary>
		/// Items are copied into a new list. Every item, old and new, ends up unhighlighted, but
		/// the selected item reference is kept.
		/// </summary>
		public void SetItems(UITabBarItem[] items, bool animate)
		{
			if (_items != null)
			{
				if (_items.ToArray() == items) return;

				// The same handler that was hooked is removed, so an item view present in both
				// lists is not subscribed twice.
				foreach(var item in _items)
				{
					if (item.ItemView != null)
					{
						UIEventListener.Get(item.ItemView.gameObject).onClick -= new UIEventListener.VoidDelegate(OnTabBarItemClick); 
					}
					
					item.TabBar = null;
					item.Highlighted = false;
				}
			}
			
			_items = new List<UITabBarItem>(items);

			foreach(var item in _items)
			{
				if (item.ItemView != null)
				{
					UIEventListener.Get(item.ItemView.gameObject).onClick += new UIEventListener.VoidDelegate(OnTabBarItemClick);
				}

				item.TabBar = this;
				item.Highlighted = false;
			}
		}

		public IUITabBarDelegate Delegate
		{
			get
			{
				return this.WeakDelegate as IUITabBarDelegate;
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

		protected override void Awake()
		{
			// Passing true includes inactive children. Each item view's Item is linked back to
			// that view before the items are installed.
			var itemViews = GetComponentsInChildren<UITabBarItemView>(true);
			var items = new List<UITabBarItem>();

			foreach (var itemView in itemViews)
			{
				itemView.Item.ItemView = itemView;
				items.Add(itemView.Item);
			}

			this.SetItems(items.ToArray());
		}

		private void OnTabBarItemClick(GameObject go)
		{
			// The clicked object or one of its children must hold a UITabBarItemView. Clicks on
			// the selected item are ignored, so the delegate hears each change once.
			var itemView = go.GetComponentInChildren<UITabBarItemView>();

			if (itemView.Item == _selectedItem) return;
        
			this.SelectedItem = itemView.Item;
			this.SelectedItem.ItemView = itemView;

			if (this.Delegate != null)
			{
				// The item's TabBar, set to this bar by SetItems, is passed as the sender.
				this.Delegate.ItemSelected(itemView.Item.TabBar, this.SelectedItem);
			}
		}

		/// <summary>
		/// Removes the click handler from every child item view, including inactive ones.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			var itemViews = GetComponentsInChildren<UITabBarItemView>(true);

			foreach (var itemView in itemViews)
			{
				if (itemView.gameObject != null)
				{
					UIEventListener.Get(itemView.gameObject).onClick -= new UIEventListener.VoidDelegate(OnTabBarItemClick);
				}
			}
		}

		/// <summary>
		/// Keeps an existing adapter; any other stored delegate, or none, is replaced by a fresh
		/// one.
		/// </summary>
		private _UITabBarDelegate EnsureUITabBarDelegate()
		{
			var _delegate = this.WeakDelegate;
			if (_delegate == null || !(_delegate is _UITabBarDelegate))
			{
				_delegate = new _UITabBarDelegate();
				this.WeakDelegate = _delegate;
			}

			return (_UITabBarDelegate)_delegate;
		}

		private sealed class _UITabBarDelegate : UITabBarDelegate
		{
			internal EventHandler<UITabBarItemsEventArgs> willBeginCustomizingItems;

			internal EventHandler<UITabBarItemsEventArgs> didBeginCustomizingItems;

			internal EventHandler<UITabBarFinalItemsEventArgs> willEndCustomizingItems;

			internal EventHandler<UITabBarFinalItemsEventArgs> didEndCustomizingItems;

			internal EventHandler<UITabBarItemEventArgs> itemSelected;
			
			/// <summary>
			/// Wraps the item in UITabBarItemEventArgs and raises the event with the tab bar as
			/// sender; it does nothing when there are no subscribers.
			/// </summary>
			public override void ItemSelected(UITabBar tabbar, UITabBarItem item)
			{
				EventHandler<UITabBarItemEventArgs> eventHandler = this.itemSelected;
				if (eventHandler == null)
				{
					return;
				}
				UITabBarItemEventArgs e = new UITabBarItemEventArgs(item);
				eventHandler(tabbar, e);
			}
		}
	}
}
