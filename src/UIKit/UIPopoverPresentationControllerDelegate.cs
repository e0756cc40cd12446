/*
 * No-op popover presentation delegate: preparation, repositioning and dismissal callbacks do
 * nothing, and ShouldDismissPopover always permits dismissal. The methods are not virtual, so a
 * subclass must re-implement the interface to change them.
 */
using UnityEngine;

namespace UIKit
{
	public class UIPopoverPresentationControllerDelegate : IUIPopoverPresentationControllerDelegate
	{
		public void PrepareForPopoverPresentation(UIPopoverPresentationController popoverPresentationController)
		{
		}

		public bool ShouldDismissPopover(UIPopoverPresentationController popoverPresentationController)
		{
			return true;
		}

		public void DidDismissPopover(UIPopoverPresentationController popoverPresentationController)
		{
		}

		public void WillRepositionPopover(UIPopoverPresentationController popoverPresentationController, Transform targetTransform, UIView inView)
		{
		}
	}
}
