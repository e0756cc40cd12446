/*
 * Lets a popover controller ask its delegate whether it may dismiss and report the dismissal.
 */
namespace UIKit
{
	public interface IUIPopoverControllerDelegate
	{
		bool ShouldDismiss(UIPopoverController popoverController);
		void DidDismiss(UIPopoverController popoverController);
	}
}
