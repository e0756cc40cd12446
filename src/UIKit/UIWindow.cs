using UnityEngine;

namespace UIKit
{
	/// <summary>
	/// The root view the UI is drawn in.
	/// </summary>
	public class UIWindow : UIView
	{
		public static UIWindow FindWindow()
		{
			// Returns the first active UIWindow found, or null if there is none.
			return Object.FindObjectOfType<UIWindow>();
		}

		/// <summary>
		/// Gives the panels below root increasing depths in hierarchy order, so a view added last draws on top.
		/// </summary>
		public static void AdjustDepth(GameObject root)
		{
			var depth = 0;
			// Inactive panels are counted too, so hidden views keep their place in the order.
			foreach (var panel in root.GetComponentsInChildren<UIPanel>(true))
			{
				panel.depth = depth++;
			}
		}
	}
}
