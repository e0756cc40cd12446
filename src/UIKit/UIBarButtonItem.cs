/*
 * An empty serializable class with no fields.
 */
using System;

namespace UIKit
{
	[Serializable]
	public class UIBarButtonItem
	{
	}
}
