using UIKit;

namespace Cirrious.MvvmCross.Plugins.UserInteraction.Unity
{
	/// <summary>
	/// Base of the alert views (their prefabs are named by [MvxUnityView]).
	/// </summary>
	public class MvxAlertController : UIViewController
	{
	}
}
