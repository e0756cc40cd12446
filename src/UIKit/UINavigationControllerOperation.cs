/*
 * None, the zero default, or a push or pop on a navigation stack.
 */
namespace UIKit
{
	public enum UINavigationControllerOperation
	{
		None,
		Push,
		Pop
	}
}
