/*
 * Cover, Pop and Custom styles; the first member is the zero default.
 */
namespace UIKit
{
	public enum UIModalTransitionStyle
	{
		UIModalTransitionStyleCoverVertical,
		CoverFromBottom,
		CoverFromTop,
		CoverFromRight,
		CoverFromLeft,
		Pop,
		Custom
	}
}
