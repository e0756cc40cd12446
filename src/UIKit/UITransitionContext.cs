namespace UIKit
{
	/// <summary>
	/// The keys of the view controllers taking part in a transition.
	/// </summary>
	public enum UITransitionContext
	{
		/// <summary>
		/// From is the controller leaving and To the one arriving, so on dismissal From is the
		/// presented controller.
		/// </summary>
		From,
		To
	}
}
