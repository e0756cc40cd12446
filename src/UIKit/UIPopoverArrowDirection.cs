/*
 * Any is the only value and the zero default.
 */
namespace UIKit
{
	public enum UIPopoverArrowDirection
	{
		Any
	}
}
