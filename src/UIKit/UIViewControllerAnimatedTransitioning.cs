using UnityEngine;

namespace UIKit
{
	/// <summary>
	/// Base of the transition animations: the UI camera whose input is held while they run, and the standard duration.
	/// </summary>
	public abstract class UIViewControllerAnimatedTransitioning : IUIViewControllerAnimatedTransitioning
	{
		public const float UIAnimationDuration = 0.3f;

		private UICamera _uiCamera;

		protected UICamera uiCamera
		{
			get
			{
				if (_uiCamera == null)
				{
					// Looked up on first use and cached; if no camera serves the "UI" layer it
					// stays null and is looked up again next time.
					_uiCamera = UICamera.FindCameraForLayer(LayerMask.NameToLayer("UI"));
				}
				return _uiCamera;
			}
		}

		public abstract void AnimateTransition(IUIViewControllerContextTransitioning transitionContext = null);

		public virtual float TransitionDuration(IUIViewControllerContextTransitioning transitionContext = null)
		{
			// 0.3 seconds only for an animated context; a null or non-animated context gives 0.
			return transitionContext != null && transitionContext.IsAnimated ? UIAnimationDuration : 0f;
		}
	}
}
