using Cirrious.CrossCore;
using Cirrious.MvvmCross.ViewModels;
using Cirrious.MvvmCross.Views;

namespace Cirrious.MvvmCross.Unity.Views
{
	public static class MvxUnityViewExtensions
	{
		/// <summary>
		/// Loads the view model of the view's request, unless the view already has one.
		/// </summary>
		public static void OnViewCreate(this IMvxUnityView view)
		{
			// A view that already has a view model, or was not made from a request, keeps what it
			// has.
			if (view.ViewModel != null || view.Request == null)
			{
				return;
			}

			view.ViewModel = Mvx.Resolve<IMvxViewModelLoader>().LoadViewModel(view.Request, null);
		}

		/// <summary>
		/// A view made for a view model that exists already; null where its prefab does not load.
		/// </summary>
		public static IMvxUnityView CreateViewControllerFor(this IMvxUnityView view, IMvxViewModel viewModel)
		{
			// The cast throws if the registered container is not an MvxUnityViewsContainer.
			var container = (MvxUnityViewsContainer)Mvx.Resolve<IMvxViewsContainer>();
			return container.CreateView(new MvxViewModelInstanceRequest(viewModel));
		}
	}
}
