using Cirrious.MvvmCross.ViewModels;
using Cirrious.MvvmCross.Views;

namespace Cirrious.MvvmCross.Unity.Views.Presenters
{
	/// <summary>
	/// Registered by MvxUnitySetup under both this interface and IMvxViewPresenter.
	/// </summary>
	public interface IMvxUnityViewPresenter : IMvxViewPresenter
	{
		/// <summary>
		/// The view model of the view shown on top of the UI.
		/// </summary>
		IMvxViewModel CurrentViewModel { get; }
	}
}
