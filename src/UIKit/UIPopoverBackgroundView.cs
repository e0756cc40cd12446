/*
 * Holds the popover arrow's direction, offset, base and height as public fields, with no
 * behaviour.
 */
using UnityEngine;

namespace UIKit
{
    public class UIPopoverBackgroundView : UIView
    {
        public UIPopoverArrowDirection ArrowDirection;
        public float ArrowOffset;
        public float ArrowBase;
        public float ArrowHeight;

		public UIPopoverBackgroundView()
		{
		}
    }
}
