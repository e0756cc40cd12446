/*
 * Its one value, Default, is also the enum's zero value.
 */
namespace UIKit
{
	public enum UIMenuControllerArrowDirection
	{
		Default
	}
}
