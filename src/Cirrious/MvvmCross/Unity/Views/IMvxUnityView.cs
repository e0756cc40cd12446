using Cirrious.MvvmCross.ViewModels;
using Cirrious.MvvmCross.Views;

namespace Cirrious.MvvmCross.Unity.Views
{
	/// <summary>
	/// A view on a Unity object; it loads its view model from the request it was created for.
	/// </summary>
	public interface IMvxUnityView : IMvxView
	{
		/// <summary>
		/// Set by MvxUnityViewsContainer.CreateView; OnViewCreate loads the view model from it.
		/// </summary>
		MvxViewModelRequest Request { get; set; }
	}
}
