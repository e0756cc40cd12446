/*
 * Keeps an ordered stack of navigation items and shows the last one's ItemView as a child of the
 * bar. SetItems replaces the whole stack, while the push and pop methods edit it one step at a
 * time. Each of them then hands the new top item to one of the ReplaceVisible helpers, which
 * detach the previous top's view, attach the new one and update _topItem. The Items getter hands
 * out the live list, so edits made through it do not change which view is shown.
 * UINavigationBarDelegate supplies empty did-callbacks and should-methods that return true.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UIKit
{

    public class UINavigationBar : UIView
	{
        /// <summary>
        /// Stack of items with the root at index 0 and the top at the end; push and pop change this
        /// list in place.
        /// </summary>
        private List<UINavigationItem> _items = new List<UINavigationItem>();
		private UINavigationItem _backItem;
		/// <summary>
		/// Set by the ReplaceVisible helpers to the item whose view they attach; the TopItem setter
		/// changes it without touching any view.
		/// </summary>
		private UINavigationItem _topItem;

		#region Ivar
		private object _weakDelegate;
		#endregion

		public UINavigationBar()
		{
		}
		
		#region Properties
		public List<UINavigationItem> Items
		{
			get {
				return _items;
			}
			set {
				// ToArray copies the incoming list, and SetItems builds a new list from that
				// array, so the caller's list is not kept.
				SetItems(value.ToArray());
			}
		}
		
		public UINavigationItem BackItem
		{
			get {
				return _backItem;
			}
			
			set {
				_backItem = value;
			}
		}
		
		public UINavigationItem TopItem
		{
			get {
				return _topItem;
			}
			
			set {
				_topItem = value;
			}
		}
		#endregion
		
		#region Instance API
		public void SetItems(UINavigationItem[] items)
		{
			SetItems(items, false);
		}
		
		public void SetItems(UINavigationItem[] items, bool animate)
		{
			lock (_items) {
				// A new list replaces the old one, so a list returned earlier by Items keeps its
				// old contents.
				_items = new List<UINavigationItem>(items);
				
			}
			// An empty array leaves the stack empty and does not detach the item that is currently
			// shown.
			if (items.Length > 0) {
				if (animate) {
					ReplaceVisibleNavigationItemPushingFromRight(items[items.Length - 1]);
				}
				else {
					ReplaceVisibleNavigationItemWith(items[items.Length - 1]);
				}
			}
			
		}
		#endregion
		#region Delegate
		public object WeakDelegate
		{
			get {
				return _weakDelegate;
			}
			
			set {
				_weakDelegate = value;
			}
		}
		#endregion        
		
		public virtual void PushNavigationItem(UINavigationItem item, bool animated)
		{
			if (_items.Contains(item)) {
				Debug.LogError(string.Format("Cannot push navigation item {0} more than once", item));
			}
			_items.Add(item);
			if (animated) {
				ReplaceVisibleNavigationItemPushingFromRight(item);
			}
			else {
				ReplaceVisibleNavigationItemWith(item);
				return;
			}
		}
		
		public virtual void PopNavigationItem(bool animated)
		{
			// With exactly one item the root stays, and the pop does nothing.
			if (_items.Count == 1) {
				return;
			}
			_items.RemoveAt(_items.Count - 1);
			if (animated) {
				// The new last item is revealed; for example, popping [A,B,C] leaves [A,B] and
				// shows B.
				ReplaceVisibleNavigationItemPushingFromLeft(_items[_items.Count - 1]);
			}
			else {
				ReplaceVisibleNavigationItemWith(_items[_items.Count - 1]);
			}
		}
		
		public virtual void PopToNavigationItem(UINavigationItem item, bool animated)
		{
			int index = _items.IndexOf(item);
			if (index < 0) {
				Debug.LogError(string.Format("Cannot pop from navigation item {0} that isn't in stack", item));
			}
			// Drops everything above the found item; for index 1 in [A,B,C,D] this removes 2 items
			// from index 2, which leaves [A,B].
			_items.RemoveRange(index + 1, _items.Count - (index + 1));
			if (animated) {
				ReplaceVisibleNavigationItemPushingFromLeft(item);
			}
			else {
				ReplaceVisibleNavigationItemWith(item);
			}
		}
		
		public virtual void PopToRootNavigationItem(bool animated)
		{
			if (_items.Count == 1) {
				return;
			}
			// The root is read before trimming, and RemoveRange(1, Count-1) then leaves only the
			// root.
			UINavigationItem oldItem = _items[0];
			_items.RemoveRange(1, _items.Count - 1);
			if (animated) {
				ReplaceVisibleNavigationItemPushingFromLeft(oldItem);
			}
			else {
				ReplaceVisibleNavigationItemWith(oldItem);
			}
		}
		
		private void ReplaceVisibleNavigationItemWith(UINavigationItem item)
		{
			// The previous top's view is detached before the new view is attached.
			if (_topItem != null) {
				_topItem.ItemView.RemoveFromParentView();
				_topItem = null;
			}
			_topItem = item;
			// A null item just clears the bar.
			if (_topItem != null) {
				AddChildView(_topItem.ItemView);
			}
		}
		
		private void ReplaceVisibleNavigationItemPushingFromLeft(UINavigationItem newItem)
		{
			// With nothing shown there is no old view to move off, so the plain swap is used.
			if (_topItem == null) {
				ReplaceVisibleNavigationItemWith(newItem);
				return;
			}
			var newView = newItem.ItemView;
			// Unlike the plain swap, the new view is attached first and the old one removed after
			// it, so for a moment both are children of the bar.
			AddChildView(newItem.ItemView);
			var oldView = _topItem.ItemView;
			_topItem = newItem;
			oldView.RemoveFromParentView();
		}
		
		private void ReplaceVisibleNavigationItemPushingFromRight(UINavigationItem newItem)
		{
			if (_topItem == null) {
				ReplaceVisibleNavigationItemWith(newItem);
				return;
			}
			var newView = newItem.ItemView;
			AddChildView(newView);
			
			var oldView = _topItem.ItemView;
			_topItem = newItem;
			oldView.RemoveFromParentView();
		}
    }

    /// <summary>
    /// Default delegate: the did-callbacks do nothing and both should-methods approve by returning
    /// true, so a subclass overrides only what it needs.
    /// </summary>
    public class UINavigationBarDelegate : IUINavigationBarDelegate
    {

        public UINavigationBarDelegate()
        {
        }
        
        public virtual void DidPopItem(UINavigationBar navigationBar, UINavigationItem item)
        {
        }
        
        public virtual void DidPushItem(UINavigationBar navigationBar, UINavigationItem item)
        {
        }
        
        public virtual bool ShouldPopItem(UINavigationBar navigationBar, UINavigationItem item)
        {
            return true;
        }
        
        public virtual bool ShouldPushItem(UINavigationBar navigationBar, UINavigationItem item)
        {
            return true;
        }
    }
}
