/*
 * Signature of a true-or-false check made on a popover controller.
 */
namespace UIKit
{
	public delegate bool UIPopoverControllerCondition(UIPopoverController popoverController);
}
