/*
 * Base delegate whose callbacks do nothing and allow dismissal; subclasses override only what they
 * need.
 */
using UnityEngine;

namespace UIKit
{
	public class UIPopoverControllerDelegate : IUIPopoverControllerDelegate
	{
		public virtual void DidDismiss(UIPopoverController popoverController)
		{
		}

		public virtual bool ShouldDismiss(UIPopoverController popoverController)
		{
			return true;
		}
	}
}
