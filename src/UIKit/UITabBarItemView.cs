/*
 * View for one tab bar item holding image, title and badge widgets; Item starts as a new empty
 * UITabBarItem, and Highlighted only stores the flag.
 */
using UnityEngine;

namespace UIKit
{
    public class UITabBarItemView : UIView
    {
        public UISprite ImageView;
        public UILabel TitleLabel;
        public UILabel BadgeLabel;

        private bool _highlighted;
        private UITabBarItem _item = new UITabBarItem();

        public UITabBarItem Item
        {
            get { return _item; }
            set { _item = value; }
        }

        public bool Highlighted
        {
            get { return _highlighted; }
            set
            {
                _highlighted = value;
            }
        }
    }
}
