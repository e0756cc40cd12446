/*
 * Provides a base tab bar delegate whose ItemSelected does nothing, plus three EventArgs types
 * that carry one tab bar item, an array of items, or an array with a changed flag. Each stores the
 * references passed to its constructor; the final-items type exposes only Changed publicly.
 */
using System;

namespace UIKit
{
    public class UITabBarDelegate : IUITabBarDelegate
    {
		public virtual void ItemSelected(UITabBar tabbar, UITabBarItem item)
		{
			
		}
    }
	
	public class UITabBarItemEventArgs : EventArgs
	{
		private UITabBarItem _Item;

		public UITabBarItemEventArgs(UITabBarItem item)
		{
			_Item = item;
		}

		public UITabBarItem Item
		{
			get { return _Item; }
			set { _Item = value; }
		}
	}

	public class UITabBarItemsEventArgs : EventArgs
	{
		private UITabBarItem[] _Items;

		public UITabBarItemsEventArgs(UITabBarItem[] items)
		{
			_Items = items;
		}

		public UITabBarItem[] Items
		{
			get { return _Items; }
			set { _Items = value; }
		}
	}

	public class UITabBarFinalItemsEventArgs : EventArgs
	{
		private bool _Changed;
		private UITabBarItem[] _Items;

		public UITabBarFinalItemsEventArgs(UITabBarItem[] items, bool changed)
		{
			_Items = items;
			_Changed = changed;
		}

		public bool Changed
		{
			get { return _Changed; }
			set { _Changed = value; }
		}

		private UITabBarItem[] Items
		{
			get { return _Items; }
			set { _Items = value; }
		}
	}
}
