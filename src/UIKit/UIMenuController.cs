/*
 * Menu data holders. SetMenuVisible and SetTarget have empty bodies, so MenuVisible changes only
 * through its own setter. UIMenuItem pairs a title with an action.
 */
using System;
using UnityEngine;

namespace UIKit
{
	public class UIMenuController
	{
		public Transform MenuFrame;
		public UIMenuController() { }

		public UIMenuItem[] MenuItems { get; set; }
		public UIMenuControllerArrowDirection ArrowDirection;
		public bool MenuVisible { get; set; }

		public void SetMenuVisible (bool visible, bool animated)
		{
		}

		public void SetTarget (Transform target, Transform inView)
		{
		}
	}

	public class UIMenuItem
	{
		public UIMenuItem() { }

		public Action Action {
			get;
			set;
		}

		public string Title {
			get;
			set;
		}
	}
}
