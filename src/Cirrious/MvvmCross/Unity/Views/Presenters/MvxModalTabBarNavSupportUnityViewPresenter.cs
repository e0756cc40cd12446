using System;
using System.Collections.Generic;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Unity.Platform;
using Cirrious.MvvmCross.ViewModels;
using Cirrious.MvvmCross.Views;
using UIKit;

namespace Cirrious.MvvmCross.Unity.Views.Presenters
{
	/// <summary>
	/// Shows views made from their prefabs: the first as the root of the master navigation, modal views above it, the others pushed
	/// on the navigation of the selected tab or the master one; views whose prefab is not under Views/UI/ are world views, shown
	/// outside the UI. Where no prefab loads, the view model is loaded as its view would have and kept all the same.
	/// The view models shown in the UI form a stack whose top is the current view model.
	/// </summary>
	public class MvxModalTabBarNavSupportUnityViewPresenter : IMvxUnityViewPresenter
	{
		/// <summary>
		/// A prefab path that starts with this, compared ordinally, is a UI view; any other path is
		/// a world view.
		/// </summary>
		public const string UIViewsPath = "Views/UI/";

		private readonly IMvxApplicationDelegate _applicationDelegate;
		/// <summary>
		/// UI view models are kept in show order, and the last is CurrentViewModel. World view
		/// models are kept apart and never become current.
		/// </summary>
		private readonly List<IMvxViewModel> _ViewModels = new List<IMvxViewModel>();
		private readonly List<IMvxViewModel> _WorldViewModels = new List<IMvxViewModel>();
		/// <summary>
		/// Only view models that have a view get an entry. Close takes a missing entry to mean it
		/// should dispose the view model itself.
		/// </summary>
		private readonly Dictionary<IMvxViewModel, UIViewController> _Views = new Dictionary<IMvxViewModel, UIViewController>();
		private readonly List<UINavigationController> _ModalNavigationControllers = new List<UINavigationController>();
		private UINavigationController _MasterNavigationController;

		public MvxModalTabBarNavSupportUnityViewPresenter(IMvxApplicationDelegate applicationDelegate)
		{
			_applicationDelegate = applicationDelegate;
		}

		protected IMvxApplicationDelegate ApplicationDelegate
		{
			get { return _applicationDelegate; }
		}

		public UINavigationController MasterNavigationController
		{
			get { return _MasterNavigationController; }
		}

		public IMvxViewModel CurrentViewModel
		{
			get { return _ViewModels.Count == 0 ? null : _ViewModels[_ViewModels.Count - 1]; }
		}

		#region Show

		public virtual void Show(MvxViewModelRequest request)
		{
			var container = (MvxUnityViewsContainer)Mvx.Resolve<IMvxViewsContainer>();
			var url = container.GetViewUrl(request.ViewModelType);
			// A null url (no view, or no path) counts as a UI view model.
			var isWorldView = url != null && !url.StartsWith(UIViewsPath, StringComparison.Ordinal);

			var view = container.CreateView(request);
			if (view == null)
			{
				Mvx.TaggedWarning(GetType().Name, "No prefab for {0} ({1}): its view model is loaded without a view", request.ViewModelType.Name, url ?? "no view in the build");
				// The view model is still loaded and added, so it can become current and be closed
				// like any other.
				Add(Mvx.Resolve<IMvxViewModelLoader>().LoadViewModel(request, null), null, isWorldView);
				return;
			}

			var viewController = (UIViewController)view;
			if (isWorldView)
			{
				// World views join no navigation. They are made visible and told they appeared,
				// without animation.
				viewController.View.Hidden = false;
				viewController.ViewDidAppear(false);
			}
			else if (_MasterNavigationController == null)
			{
				// The first UI view shown becomes the master root, even a modal one, because this
				// test comes before the modal test.
				_MasterNavigationController = UINavigationController.Create().InitWithRootViewController(viewController);
			}
			else if (view is IMvxModalUnityView)
			{
				PresentModalViewController(viewController);
			}
			else
			{
				CurrentNavigationController.PushViewController(viewController, true);
			}

			// A view left without a view model stays on screen but is not tracked, so the
			// presenter cannot close it.
			var viewModel = view.ReflectionGetViewModel();
			if (viewModel == null)
			{
				Mvx.TaggedError(GetType().Name, "{0} shown without a view model", viewController.name);
				return;
			}
			Add(viewModel, viewController, isWorldView);
		}

		protected virtual UINavigationController CreateModalNavigationController()
		{
			return UINavigationController.Create();
		}

		protected virtual void PresentModalViewController(UIViewController viewController)
		{
			var navigationController = CreateModalNavigationController().InitWithRootViewController(viewController);
			// Presented from the top of the last modal, so modals stack. The navigation is tracked
			// so Close can dismiss it.
			TopViewController.PresentViewController(navigationController, true);
			_ModalNavigationControllers.Add(navigationController);
		}

		// The view controller on top of the last modal navigation, else of the master navigation.
		private UIViewController TopViewController
		{
			get
			{
				var count = _ModalNavigationControllers.Count;
				return (count > 0 ? _ModalNavigationControllers[count - 1] : _MasterNavigationController).TopViewController;
			}
		}

		// The selected tab's navigation when a tab bar controller is on top, else the master navigation.
		private UINavigationController CurrentNavigationController
		{
			get
			{
				// Only the master navigation's top is checked for a tab bar; a tab bar inside a
				// modal is not looked at.
				var tabBarController = _MasterNavigationController.TopViewController as UITabBarController;
				var tab = tabBarController == null ? null : tabBarController.SelectedViewController as UINavigationController;
				return tab ?? _MasterNavigationController;
			}
		}

		private void Add(IMvxViewModel viewModel, UIViewController viewController, bool isWorldView)
		{
			(isWorldView ? _WorldViewModels : _ViewModels).Add(viewModel);
			if (viewController != null)
			{
				_Views[viewModel] = viewController;
			}
		}

		#endregion

		#region Close

		public virtual void ChangePresentation(MvxPresentationHint hint)
		{
			var closeHint = hint as MvxClosePresentationHint;
			if (closeHint == null)
			{
				// Only close hints are handled; any other hint is logged and ignored.
				Mvx.TaggedWarning(GetType().Name, "Hint {0} not supported", hint.GetType().Name);
				return;
			}
			Close(closeHint.ViewModelToClose);
		}

		protected virtual void Close(IMvxViewModel viewModel)
		{
			// The UI stack is tried first, then the world list. One occurrence is removed.
			if (!_ViewModels.Remove(viewModel) && !_WorldViewModels.Remove(viewModel))
			{
				Mvx.TaggedTrace(GetType().Name, "{0} is not shown by the presenter: close ignored", viewModel.GetType().Name);
				return;
			}

			UIViewController viewController;
			if (!_Views.TryGetValue(viewModel, out viewController))
			{
				// With no view to take down, the view model is disposed here. A view model that
				// has a view is not disposed by this method.
				var disposable = viewModel as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
				return;
			}

			_Views.Remove(viewModel);
			var navigationController = viewController.NavigationController;
			// A view whose navigation is a tracked modal dismisses that navigation, and the
			// navigation stops being tracked.
			if (navigationController != null && _ModalNavigationControllers.Remove(navigationController))
			{
				navigationController.DismissViewController(true);
			}
			else if (navigationController != null && navigationController.TopViewController == viewController)
			{
				navigationController.PopViewController(true);
			}
			else
			{
				// World views and views not on top have their game object destroyed.
				UnityEngine.Object.Destroy(viewController.gameObject);
			}
		}

		#endregion
	}
}
