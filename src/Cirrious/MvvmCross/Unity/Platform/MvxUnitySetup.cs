/*
 * Base setup for running MvvmCross under Unity. A subclass supplies the presenter, and this class
 * registers it and the alert handler. It uses a container that builds views from prefabs,
 * dispatches views through a main-thread dispatcher, and registers the Unity bindings as the last
 * step.
 */
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Binding.Unity;
using Cirrious.MvvmCross.Platform;
using Cirrious.MvvmCross.Plugins.UserInteraction;
using Cirrious.MvvmCross.Plugins.UserInteraction.Unity;
using Cirrious.MvvmCross.Unity.Views;
using Cirrious.MvvmCross.Unity.Views.Presenters;
using Cirrious.MvvmCross.Views;

namespace Cirrious.MvvmCross.Unity.Platform
{
	/// <summary>
	/// The Unity side of setup: the presenter, the views made from prefabs, the main thread, alerts and bindings.
	/// </summary>
	public abstract class MvxUnitySetup : MvxSetup
	{
		private readonly IMvxApplicationDelegate _applicationDelegate;
		private IMvxUnityViewPresenter _presenter;

		protected MvxUnitySetup(IMvxApplicationDelegate applicationDelegate)
		{
			_applicationDelegate = applicationDelegate;
		}

		protected IMvxApplicationDelegate ApplicationDelegate
		{
			get { return _applicationDelegate; }
		}

		protected abstract IMvxUnityViewPresenter CreatePresenter();

		protected override void InitializePlatformServices()
		{
			// Stored as well as registered, because CreateViewDispatcher passes _presenter on; it
			// is registered under both interfaces so either resolves to the same instance.
			_presenter = CreatePresenter();
			Mvx.RegisterSingleton<IMvxUnityViewPresenter>(_presenter);
			Mvx.RegisterSingleton<IMvxViewPresenter>(_presenter);
			Mvx.RegisterSingleton<IMvxUserInteraction>(new MvxUnityUserInteraction());
			base.InitializePlatformServices();
		}

		protected override IMvxViewsContainer CreateViewsContainer()
		{
			return new MvxUnityViewsContainer();
		}

		protected override IMvxViewDispatcher CreateViewDispatcher()
		{
			// The dispatcher records the current thread's id when it is created, so the thread
			// running setup becomes the main thread.
			return new MvxViewDispatcher(_presenter, new MvxUnityMainThreadDispatcher());
		}

		protected override void InitializeLastChance()
		{
			new MvxUnityBindingBuilder().DoRegistration();
			base.InitializeLastChance();
		}
	}
}
