// Replaces MvvmCross v3 (not available for this build): Cirrious.MvvmCross.Views (views, views container, view dispatcher) and Cirrious.MvvmCross.Platform (MvxSetup).
using System;
using System.Collections.Generic;
using System.Reflection;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Core;
using Cirrious.CrossCore.IoC;
using Cirrious.CrossCore.Platform;
using Cirrious.CrossCore.Plugins;
using Cirrious.MvvmCross.ViewModels;
using Cirrious.MvvmCross.Views;

namespace Cirrious.MvvmCross.Views
{
	public interface IMvxView : IMvxDataConsumer
	{
		IMvxViewModel ViewModel { get; set; }
	}

	public interface IMvxViewPresenter
	{
		void Show(MvxViewModelRequest request);
		void ChangePresentation(MvxPresentationHint hint);
	}

	public interface IMvxViewDispatcher : IMvxMainThreadDispatcher
	{
		bool ShowViewModel(MvxViewModelRequest request);
		bool ChangePresentation(MvxPresentationHint hint);
	}

	// Hands requests and hints to the presenter on the main thread (through the given main-thread dispatcher, or at once without one).
	public class MvxViewDispatcher : IMvxViewDispatcher
	{
		private readonly IMvxViewPresenter _presenter;
		private readonly IMvxMainThreadDispatcher _mainThreadDispatcher;

		public MvxViewDispatcher(IMvxViewPresenter presenter, IMvxMainThreadDispatcher mainThreadDispatcher)
		{
			_presenter = presenter;
			_mainThreadDispatcher = mainThreadDispatcher;
		}

		public bool RequestMainThreadAction(Action action)
		{
			if (_mainThreadDispatcher != null) return _mainThreadDispatcher.RequestMainThreadAction(action);
			action();
			return true;
		}

		public bool ShowViewModel(MvxViewModelRequest request)
		{
			return RequestMainThreadAction(() => _presenter.Show(request));
		}

		public bool ChangePresentation(MvxPresentationHint hint)
		{
			return RequestMainThreadAction(() => _presenter.ChangePresentation(hint));
		}
	}

	public interface IMvxViewFinder
	{
		Type GetViewType(Type viewModelType);
	}

	public interface IMvxViewsContainer : IMvxViewFinder
	{
		void AddAll(IDictionary<Type, Type> viewModelViewLookup);
		void Add(Type viewModelType, Type viewType);
	}

	public abstract class MvxViewsContainer : IMvxViewsContainer
	{
		private readonly Dictionary<Type, Type> _bindingMap = new Dictionary<Type, Type>();

		public void AddAll(IDictionary<Type, Type> viewModelViewLookup)
		{
			foreach (var pair in viewModelViewLookup) Add(pair.Key, pair.Value);
		}

		public void Add(Type viewModelType, Type viewType)
		{
			_bindingMap[viewModelType] = viewType;
		}

		public virtual Type GetViewType(Type viewModelType)
		{
			Type viewType;
			if (viewModelType != null && _bindingMap.TryGetValue(viewModelType, out viewType)) return viewType;
			throw new KeyNotFoundException("Could not find view for " + viewModelType);
		}
	}

	public static class MvxViewExtensionMethods
	{
		// The view model through the most derived "ViewModel" property (generic views re-declare it typed).
		public static IMvxViewModel ReflectionGetViewModel(this IMvxView view)
		{
			if (view == null) return null;
			var property = MvxReflection.FindProperty(view.GetType(), "ViewModel");
			return property != null ? property.GetValue(view, null) as IMvxViewModel : view.ViewModel;
		}
	}
}

namespace Cirrious.MvvmCross.Platform
{
	public abstract class MvxSetup
	{
		public enum MvxSetupState
		{
			Uninitialized,
			InitializingPrimary,
			InitializedPrimary,
			InitializingSecondary,
			Initialized,
		}

		public MvxSetupState State { get; private set; }

		public virtual void Initialize()
		{
			InitializePrimary();
			InitializeSecondary();
		}

		/// <summary>
		/// Unlike MvvmCross's setup, this primary phase has no first-chance step, so a subclass has
		/// no hook that runs before the debug and platform services.
		/// </summary>
		public virtual void InitializePrimary()
		{
			State = MvxSetupState.InitializingPrimary;
			InitializeIoC();
			InitializeDebugServices();
			InitializePlatformServices();
			State = MvxSetupState.InitializedPrimary;
		}

		public virtual void InitializeSecondary()
		{
			State = MvxSetupState.InitializingSecondary;
			InitializePluginFramework();
			InitializeApp();
			InitializeViewsContainer();
			InitializeViewDispatcher();
			InitializeViewModelFramework();
			InitializeViewLookup();
			InitializeLastChance();
			State = MvxSetupState.Initialized;
		}

		protected virtual void InitializeIoC()
		{
			MvxIoCContainer.Initialize();
		}

		protected virtual IMvxTrace CreateDebugTrace()
		{
			return null;
		}

		protected virtual void InitializeDebugServices()
		{
			var trace = CreateDebugTrace();
			if (trace != null) Mvx.RegisterSingleton<IMvxTrace>(trace);
		}

		protected virtual void InitializePlatformServices()
		{
		}

		protected virtual IMvxPluginManager CreatePluginManager()
		{
			var manager = new MvxLoaderPluginManager();
			AddPluginsLoaders(new MvxLoaderPluginRegistry(manager.Finders));
			return manager;
		}

		protected virtual void AddPluginsLoaders(MvxLoaderPluginRegistry registry)
		{
		}

		protected virtual IMvxPluginManager InitializePluginFramework()
		{
			var manager = CreatePluginManager();
			Mvx.RegisterSingleton<IMvxPluginManager>(manager);
			return manager;
		}

		protected abstract IMvxApplication CreateApp();

		protected virtual IMvxApplication InitializeApp()
		{
			var app = CreateApp();
			app.Initialize();
			Mvx.RegisterSingleton<IMvxApplication>(app);
			Mvx.RegisterSingleton<IMvxViewModelLocatorCollection>(app);
			return app;
		}

		protected abstract IMvxViewsContainer CreateViewsContainer();

		protected virtual IMvxViewsContainer InitializeViewsContainer()
		{
			var container = CreateViewsContainer();
			Mvx.RegisterSingleton<IMvxViewsContainer>(container);
			Mvx.RegisterSingleton<IMvxViewFinder>(container);
			return container;
		}

		protected abstract IMvxViewDispatcher CreateViewDispatcher();

		// The view dispatcher is also the main-thread dispatcher.
		protected virtual void InitializeViewDispatcher()
		{
			var dispatcher = CreateViewDispatcher();
			Mvx.RegisterSingleton<IMvxViewDispatcher>(dispatcher);
			Mvx.RegisterSingleton<IMvxMainThreadDispatcher>(dispatcher);
		}

		protected virtual void InitializeViewModelFramework()
		{
			Mvx.RegisterSingleton<IMvxViewModelLoader>(new MvxViewModelLoader());
		}

		protected virtual Assembly[] GetViewAssemblies()
		{
			return new[] { GetType().Assembly };
		}

		// Maps each view-model type to the concrete IMvxView whose ViewModel property (or generic argument) is that type; the first view found wins.
		protected virtual void InitializeViewLookup()
		{
			var lookup = new Dictionary<Type, Type>();
			foreach (var assembly in GetViewAssemblies())
				foreach (var viewType in assembly.ExceptionSafeGetTypes())
				{
					if (viewType.IsAbstract || viewType.ContainsGenericParameters || !typeof(IMvxView).IsAssignableFrom(viewType)) continue;
					var viewModelType = FindViewModelTypeOf(viewType);
					if (viewModelType == null) continue;
					// A view model matched by a second view is only traced and skipped here, so
					// the first view type met wins; MvvmCross's own lookup builder throws when
					// more than one view is registered for a view model.
					if (lookup.ContainsKey(viewModelType))
						MvxTrace.Trace(MvxTraceLevel.Diagnostic, "View lookup: {0} already shown by {1}, {2} ignored", viewModelType.Name, lookup[viewModelType].Name, viewType.Name);
					else
						lookup[viewModelType] = viewType;
				}
			Mvx.Resolve<IMvxViewsContainer>().AddAll(lookup);
		}

		protected virtual void InitializeLastChance()
		{
		}

		private static Type FindViewModelTypeOf(Type viewType)
		{
			for (var t = viewType; t != null; t = t.BaseType)
			{
				var property = t.GetProperty("ViewModel", BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
				if (property != null && IsConcreteViewModel(property.PropertyType)) return property.PropertyType;
				if (t.IsGenericType)
					foreach (var argument in t.GetGenericArguments())
						if (IsConcreteViewModel(argument)) return argument;
			}
			return null;
		}

		private static bool IsConcreteViewModel(Type type)
		{
			return typeof(IMvxViewModel).IsAssignableFrom(type) && !type.IsAbstract && !type.IsInterface;
		}
	}
}
