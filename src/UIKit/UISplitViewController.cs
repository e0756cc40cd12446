/*
 * Container view controller that holds either no children or exactly two, adding each child's view
 * under its own view.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UIKit
{
	public class UISplitViewController : UIViewController
	{
		[SerializeField]
		private List<UIViewController> _viewControllers;

		public List<UIViewController> ViewControllers
		{
			get 
			{
				return _viewControllers;
			}

			set
			{
				this.SetViewControllers(value);
			}
		}

		protected override void ViewDidLoad()
		{
			base.ViewDidLoad();
		}

		public void SetViewControllers(List<UIViewController> viewControllers)
		{
			// Rejects any other count, such as 1 or 3, before changing anything.
			if (viewControllers.Count != 0 && (viewControllers.Count != 2)) throw new Exception(String.Format("UISplitViewController requires 0 or 2 view controllers, {0} given", viewControllers.Count));
			
			// Old children are detached with disappear callbacks around view removal. New ones are
			// attached first, then get appear callbacks around view insertion. The list is copied,
			// so later edits to the caller's list have no effect.
			foreach (var controller in _viewControllers)
			{
				controller.ViewWillDisappear(false);
				controller.View.RemoveFromParentView();
				controller.ViewDidDisappear(false);
				controller.RemoveFromParentViewController();
			}

			_viewControllers = new List<UIViewController>(viewControllers.ToArray());

			foreach (var controller in _viewControllers)
			{
				AddChildViewController(controller);
				controller.ViewWillAppear(false);
				View.AddChildView(controller.View);
				controller.ViewDidAppear(false);
			}
		}
	}
}
