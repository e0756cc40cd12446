/*
 * Holds the data for one navigation bar entry (title, an optional title view, a back-button flag
 * and left and right bar button items) and the view that displays it. Each bar-button property
 * setter forwards to its Set method with animated set to false, and each Set method just stores
 * the value. UINavigationItemView links back to its item and finds its bar by searching up the
 * object hierarchy.
 */
using System;
using UnityEngine;

namespace UIKit
{
    [Serializable()]
    public class UINavigationItem
    {
        public string Title;
        
        public UIView TitleView;

		#region Ivar
		/// <summary>
		/// Read by UINavigationBar when this item becomes or stops being the top, so it should be
		/// set before the item is shown.
		/// </summary>
		private UINavigationItemView _itemView;
        
		private bool _HidesBackButton ;
		
		private UIBarButtonItem _LeftBarButtonItem ;
		
		private UIBarButtonItem[] _LeftBarButtonItems ;
		
		private UIBarButtonItem _RightBarButtonItem ;
		
		private UIBarButtonItem[] _RightBarButtonItems ;
		#endregion

		public UINavigationItem()
		{
		}
		
		#region Properties
		public UINavigationItemView ItemView
		{
			get {
				return _itemView;
			}
			
			set {
				_itemView = value; 
			}
		}		
		
		
		public bool HidesBackButton
		{
			get {
				return _HidesBackButton;
			}
			
			set {
				_HidesBackButton = value;
			}
		} 
		
		public UIBarButtonItem LeftBarButtonItem
		{
			get {
				return _LeftBarButtonItem;
			}
			
			set {
				SetLeftBarButtonItem(value, false);
			}
		} 
		
		public UIBarButtonItem[] LeftBarButtonItems
		{
			get {
				return _LeftBarButtonItems;
			}
			
			set {
				SetLeftBarButtonItems(value, false);
			}
		} 
		
		public UIBarButtonItem RightBarButtonItem
		{
			get {
				return _RightBarButtonItem;
			}
			
			set {
				SetRightBarButtonItem(value , false);
			}
		} 
		
		public UIBarButtonItem[] RightBarButtonItems
		{
			get {
				return _RightBarButtonItems;
			}
			
			set {
				SetRightBarButtonItems(value, false);
			}
		} 
		#endregion
		#region Instance API
		
		public void SetHidesBackButton (bool hides, bool animated)
		{
			_HidesBackButton = hides;
		}

		public void SetLeftBarButtonItem (UIBarButtonItem item, bool animated)
		{
			_LeftBarButtonItem = item;
		}

		public void SetLeftBarButtonItems (UIBarButtonItem[] items, bool animated)
		{
			_LeftBarButtonItems = items;
		}

		public void SetRightBarButtonItem (UIBarButtonItem item, bool animated)
		{
			_RightBarButtonItem = item;
		}

		public void SetRightBarButtonItems (UIBarButtonItem[] items, bool animated)
		{
			_RightBarButtonItems = items;
		}
		#endregion        
    }

    public class UINavigationItemView : UIView
    {
        public UILabel TitleLabel;

        /// <summary>
        /// Starts as a fresh empty item, so NavigationItem is non-null until it is replaced.
        /// </summary>
        private UINavigationItem _navigationItem = new UINavigationItem();

		public UINavigationItemView()
		{
		}

        
        public UINavigationBar NavigationBar 
        {
            get { 
                // Searches this object and then its parents on every call, and returns null when
                // the view is not under a bar.
                return GetComponentInParent<UINavigationBar>();
            }
        }
        
        public UINavigationItem NavigationItem
        {
            get { 
                return _navigationItem;
            }
            set { 
                _navigationItem = value;
            }
        }
    }
}
