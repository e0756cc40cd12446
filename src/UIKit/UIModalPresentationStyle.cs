/*
 * FullScreen is the only value and the zero default.
 */
namespace UIKit
{
	public enum UIModalPresentationStyle
	{
		FullScreen
	}
}
