// Replaces MvvmCross v3 (not available for this build): Cirrious.MvvmCross.ViewModels - INPC base, view models, navigation requests, commands, application, view-model loading.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows.Input;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Core;
using Cirrious.CrossCore.IoC;
using Cirrious.MvvmCross.Views;

namespace Cirrious.MvvmCross.ViewModels
{
	public abstract class MvxNotifyPropertyChanged : MvxMainThreadDispatchingObject, INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		public void RaisePropertyChanged<T>(Expression<Func<T>> property)
		{
			RaisePropertyChanged(MvxReflection.PropertyName(property));
		}

		public void RaisePropertyChanged(string whichProperty)
		{
			RaisePropertyChanged(new PropertyChangedEventArgs(whichProperty));
		}

		// Raised through the main-thread dispatcher.
		public void RaisePropertyChanged(PropertyChangedEventArgs changedArgs)
		{
			InvokeOnMainThread(() =>
			{
				var handler = PropertyChanged;
				if (handler != null) handler(this, changedArgs);
			});
		}
	}

	public interface IMvxBundle
	{
		IDictionary<string, string> Data { get; }
	}

	public class MvxBundle : IMvxBundle
	{
		public MvxBundle() : this(null) { }

		public MvxBundle(IDictionary<string, string> data)
		{
			Data = data ?? new Dictionary<string, string>();
		}

		public IDictionary<string, string> Data { get; private set; }

		// Public readable properties of an (anonymous) object, as invariant strings; a bundle or a string dictionary is copied.
		internal static IDictionary<string, string> ToSimplePropertyDictionary(object input)
		{
			var result = new Dictionary<string, string>();
			if (input == null) return result;
			var bundle = input as IMvxBundle;
			var dictionary = bundle != null ? bundle.Data : input as IDictionary<string, string>;
			if (dictionary != null)
			{
				foreach (var pair in dictionary) result[pair.Key] = pair.Value;
				return result;
			}
			foreach (var property in input.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanRead && p.GetIndexParameters().Length == 0))
			{
				var value = property.GetValue(input, null);
				if (value != null) result[property.Name] = Convert.ToString(value, CultureInfo.InvariantCulture);
			}
			return result;
		}
	}

	public class MvxRequestedBy
	{
	}

	public class MvxViewModelRequest
	{
		public MvxViewModelRequest() { }

		public MvxViewModelRequest(Type viewModelType, IMvxBundle parameterBundle, IMvxBundle presentationBundle, MvxRequestedBy requestedBy)
		{
			ViewModelType = viewModelType;
			ParameterValues = parameterBundle == null ? new Dictionary<string, string>() : parameterBundle.Data;
			PresentationValues = presentationBundle == null ? new Dictionary<string, string>() : presentationBundle.Data;
			RequestedBy = requestedBy;
		}

		public Type ViewModelType { get; set; }
		public IDictionary<string, string> ParameterValues { get; set; }
		public IDictionary<string, string> PresentationValues { get; set; }
		public MvxRequestedBy RequestedBy { get; set; }
	}

	// Shows a view model that already exists: the loader hands back this instance as it is (no construction, no Init, no Start).
	public class MvxViewModelInstanceRequest : MvxViewModelRequest
	{
		public MvxViewModelInstanceRequest(IMvxViewModel viewModelInstance, IMvxBundle presentationBundle = null, MvxRequestedBy requestedBy = null)
			: base(viewModelInstance.GetType(), null, presentationBundle, requestedBy)
		{
			ViewModelInstance = viewModelInstance;
		}

		public IMvxViewModel ViewModelInstance { get; set; }
	}

	public abstract class MvxPresentationHint
	{
	}

	public class MvxClosePresentationHint : MvxPresentationHint
	{
		public MvxClosePresentationHint(IMvxViewModel viewModelToClose)
		{
			ViewModelToClose = viewModelToClose;
		}

		public IMvxViewModel ViewModelToClose { get; private set; }
	}

	public interface IMvxViewModel
	{
		MvxRequestedBy RequestedBy { get; set; }
		void Start();
	}

	// Navigation goes to the IMvxViewDispatcher registered in the container.
	public abstract class MvxNavigatingObject : MvxNotifyPropertyChanged
	{
		protected bool ShowViewModel<TViewModel>(object parameterValuesObject = null, IMvxBundle presentationBundle = null, MvxRequestedBy requestedBy = null)
			where TViewModel : IMvxViewModel
		{
			return ShowViewModel(typeof(TViewModel), parameterValuesObject, presentationBundle, requestedBy);
		}

		protected bool ShowViewModel(Type viewModelType, object parameterValuesObject = null, IMvxBundle presentationBundle = null, MvxRequestedBy requestedBy = null)
		{
			var parameters = new MvxBundle(MvxBundle.ToSimplePropertyDictionary(parameterValuesObject));
			return ShowViewModel(new MvxViewModelRequest(viewModelType, parameters, presentationBundle, requestedBy));
		}

		protected bool ShowViewModel(MvxViewModelRequest request)
		{
			var dispatcher = ViewDispatcher;
			return dispatcher != null && dispatcher.ShowViewModel(request);
		}

		protected bool ChangePresentation(MvxPresentationHint hint)
		{
			var dispatcher = ViewDispatcher;
			return dispatcher != null && dispatcher.ChangePresentation(hint);
		}

		protected bool Close(IMvxViewModel viewModel)
		{
			return ChangePresentation(new MvxClosePresentationHint(viewModel));
		}

		private IMvxViewDispatcher ViewDispatcher
		{
			get
			{
				IMvxViewDispatcher dispatcher;
				if (Mvx.TryResolve(out dispatcher)) return dispatcher;
				Mvx.Error("No IMvxViewDispatcher registered: navigation from {0} ignored", GetType().Name);
				return null;
			}
		}
	}

	public abstract class MvxViewModel : MvxNavigatingObject, IMvxViewModel
	{
		public MvxRequestedBy RequestedBy { get; set; }

		public virtual void Start()
		{
		}
	}

	public interface IMvxCommand : ICommand
	{
		void RaiseCanExecuteChanged();
		void Execute();
		bool CanExecute();
	}

	public class MvxCommand : IMvxCommand
	{
		private readonly Action _execute;
		private readonly Func<bool> _canExecute;

		public MvxCommand(Action execute) : this(execute, null) { }

		public MvxCommand(Action execute, Func<bool> canExecute)
		{
			_execute = execute;
			_canExecute = canExecute;
		}

		public event EventHandler CanExecuteChanged;

		public bool CanExecute(object parameter) { return _canExecute == null || _canExecute(); }
		public bool CanExecute() { return CanExecute(null); }

		public void Execute(object parameter)
		{
			if (CanExecute(parameter)) _execute();
		}

		public void Execute() { Execute(null); }

		public void RaiseCanExecuteChanged()
		{
			var handler = CanExecuteChanged;
			if (handler != null) handler(this, EventArgs.Empty);
		}
	}

	public class MvxCommand<T> : IMvxCommand
	{
		private readonly Action<T> _execute;
		private readonly Func<T, bool> _canExecute;

		public MvxCommand(Action<T> execute) : this(execute, null) { }

		public MvxCommand(Action<T> execute, Func<T, bool> canExecute)
		{
			_execute = execute;
			_canExecute = canExecute;
		}

		public event EventHandler CanExecuteChanged;

		public bool CanExecute(object parameter) { return _canExecute == null || _canExecute(Cast(parameter)); }
		public bool CanExecute() { return CanExecute(null); }

		public void Execute(object parameter)
		{
			if (CanExecute(parameter)) _execute(Cast(parameter));
		}

		public void Execute() { Execute(null); }

		public void RaiseCanExecuteChanged()
		{
			var handler = CanExecuteChanged;
			if (handler != null) handler(this, EventArgs.Empty);
		}

		private static T Cast(object parameter)
		{
			return parameter == null ? default(T) : (T)parameter;
		}
	}

	public interface IMvxAppStart
	{
		void Start(object hint = null);
	}

	public class MvxAppStart<TViewModel> : MvxNavigatingObject, IMvxAppStart where TViewModel : IMvxViewModel
	{
		public void Start(object hint = null)
		{
			ShowViewModel<TViewModel>();
		}
	}

	public interface IMvxViewModelLocator
	{
		IMvxViewModel Load(Type viewModelType, IMvxBundle parameterValues, IMvxBundle savedState);
	}

	public interface IMvxViewModelLocatorCollection
	{
		IMvxViewModelLocator FindViewModelLocator(MvxViewModelRequest request);
	}

	public interface IMvxApplication : IMvxViewModelLocatorCollection
	{
		void Initialize();
	}

	public abstract class MvxApplication : IMvxApplication
	{
		private IMvxViewModelLocator _defaultLocator;

		public virtual void Initialize()
		{
		}

		public IMvxViewModelLocator FindViewModelLocator(MvxViewModelRequest request)
		{
			return _defaultLocator ?? (_defaultLocator = CreateDefaultViewModelLocator());
		}

		protected virtual IMvxViewModelLocator CreateDefaultViewModelLocator()
		{
			return new MvxDefaultViewModelLocator();
		}

		protected IEnumerable<Type> CreatableTypes()
		{
			return CreatableTypes(GetType().Assembly);
		}

		protected IEnumerable<Type> CreatableTypes(Assembly assembly)
		{
			return assembly.CreatableTypes();
		}

		protected void RegisterAppStart<TViewModel>() where TViewModel : IMvxViewModel
		{
			RegisterAppStart(new MvxAppStart<TViewModel>());
		}

		protected void RegisterAppStart(IMvxAppStart appStart)
		{
			Mvx.RegisterSingleton<IMvxAppStart>(appStart);
		}
	}

	// Constructs through the container, calls the public "Init" methods with the request's parameters, then "ReloadState" (saved state only), then Start().
	public class MvxDefaultViewModelLocator : IMvxViewModelLocator
	{
		public virtual IMvxViewModel Load(Type viewModelType, IMvxBundle parameterValues, IMvxBundle savedState)
		{
			IMvxViewModel viewModel;
			try
			{
				viewModel = (IMvxViewModel)Mvx.IocConstruct(viewModelType);
			}
			catch (Exception e)
			{
				throw new MvxException(e, "Failed to construct view model {0}: {1}", viewModelType.Name, e.Message);
			}
			try
			{
				CallBundleMethods(viewModel, "Init", parameterValues ?? new MvxBundle());
				if (savedState != null) CallBundleMethods(viewModel, "ReloadState", savedState);
				viewModel.Start();
			}
			catch (Exception e)
			{
				throw new MvxException(e, "Failed to initialize view model {0}: {1}", viewModelType.Name, e.Message);
			}
			return viewModel;
		}

		protected static void CallBundleMethods(object viewModel, string methodName, IMvxBundle bundle)
		{
			var methods = viewModel.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
				.Where(m => m.Name == methodName && !m.ContainsGenericParameters);
			foreach (var method in methods)
			{
				var parameters = method.GetParameters();
				var args = parameters.Length == 1 && !MvxReflection.IsSimpleType(parameters[0].ParameterType)
					? new[] { bundle.Data.Count == 0 && parameters[0].IsOptional ? Type.Missing : Read(bundle, parameters[0].ParameterType) }
					: parameters.Select(p => Argument(bundle, p)).ToArray();
				MvxReflection.Invoke(method, viewModel, args);
			}
		}

		// A complex parameter is created blank and filled member by member from the bundle.
		private static object Read(IMvxBundle bundle, Type type)
		{
			if (type.IsAbstract || type.IsInterface || typeof(Delegate).IsAssignableFrom(type) || (!type.IsValueType && type.GetConstructor(Type.EmptyTypes) == null))
				return null;
			var result = Activator.CreateInstance(type);
			foreach (var pair in bundle.Data)
			{
				var property = MvxReflection.FindProperty(type, pair.Key);
				if (property != null && property.CanWrite && MvxReflection.IsSimpleType(property.PropertyType))
				{
					property.SetValue(result, MvxReflection.ReadString(pair.Value, property.PropertyType), null);
					continue;
				}
				var field = type.GetField(pair.Key, BindingFlags.Public | BindingFlags.Instance);
				if (field != null && MvxReflection.IsSimpleType(field.FieldType))
					field.SetValue(result, MvxReflection.ReadString(pair.Value, field.FieldType));
			}
			return result;
		}

		private static object Argument(IMvxBundle bundle, ParameterInfo parameter)
		{
			string text;
			if (bundle.Data.TryGetValue(parameter.Name, out text) && MvxReflection.IsSimpleType(parameter.ParameterType))
				return MvxReflection.ReadString(text, parameter.ParameterType);
			if (parameter.IsOptional) return Type.Missing;
			return parameter.ParameterType.IsValueType ? Activator.CreateInstance(parameter.ParameterType) : null;
		}
	}

	public interface IMvxViewModelLoader
	{
		IMvxViewModel LoadViewModel(MvxViewModelRequest request, IMvxBundle savedState);
	}

	public class MvxViewModelLoader : IMvxViewModelLoader
	{
		public IMvxViewModel LoadViewModel(MvxViewModelRequest request, IMvxBundle savedState)
		{
			var instanceRequest = request as MvxViewModelInstanceRequest;
			if (instanceRequest != null) return instanceRequest.ViewModelInstance;

			IMvxViewModelLocatorCollection locators;
			// When no IMvxViewModelLocatorCollection is registered, this stub falls back to a
			// default locator, whereas MvvmCross resolves the collection and fails when none is
			// registered.
			var locator = Mvx.TryResolve(out locators) ? locators.FindViewModelLocator(request) : new MvxDefaultViewModelLocator();
			var viewModel = locator.Load(request.ViewModelType, new MvxBundle(request.ParameterValues), savedState);
			viewModel.RequestedBy = request.RequestedBy;
			return viewModel;
		}
	}
}
