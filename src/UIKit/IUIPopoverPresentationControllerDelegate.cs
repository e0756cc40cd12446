/*
 * Declares no members, so implementing it requires no code.
 */
namespace UIKit
{
	public interface IUIPopoverPresentationControllerDelegate
	{
	}
}
