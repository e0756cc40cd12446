/*
 * Serializable data for one tab: the owning tab bar, badge text, selection images, a highlight
 * flag and the view that draws it.
 */
using System;
using UnityEngine;

namespace UIKit
{
    [Serializable]
    public class UITabBarItem : UIBarButtonItem
    {
        public UITabBar TabBar;
        public string BadgeValue;
        public UISprite SelectedImage;
        public UISprite FinishedSelectedImage;
        public UISprite FinishedUnselectedImage;
        public bool Highlighted;

        private UITabBarItemView _itemView;

        public UITabBarItemView ItemView
        {
            get { return _itemView; }
            set { _itemView = value; }
        }
    }
}
