// Replaces MvvmCross v3 (not available for this build): Cirrious.MvvmCross.Binding core - fluent binding sets, binding context, source paths, target bindings and their factory registry.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Input;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Converters;
using Cirrious.CrossCore.Core;
using Cirrious.CrossCore.Platform;
using Cirrious.CrossCore.WeakSubscription;
using Cirrious.MvvmCross.Binding;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Bindings;
using Cirrious.MvvmCross.Binding.Bindings.Target;
using Cirrious.MvvmCross.Binding.Bindings.Target.Construction;

namespace Cirrious.MvvmCross.Binding
{
	public enum MvxBindingMode
	{
		Default,
		TwoWay,
		OneWay,
		OneTime,
		OneWayToSource,
	}

	public static class MvxBindingTrace
	{
		public static MvxTraceLevel TraceBindingLevel = MvxTraceLevel.Warning;

		public static void Trace(MvxTraceLevel level, string message, params object[] args)
		{
			if (level >= TraceBindingLevel) MvxTrace.TaggedTrace(level, "MvxBind", message, args);
		}

		public static void Trace(string message, params object[] args)
		{
			Trace(MvxTraceLevel.Diagnostic, message, args);
		}
	}

	// Registers the binding registries in the container; a platform builder overrides the Fill methods.
	public class MvxBindingBuilder
	{
		/// <summary>
		/// This stub registers only the target binding factory, value converter and binding name
		/// registries. The library's builder also registers the binder, the binding description
		/// parser and the source binding factories.
		/// </summary>
		public virtual void DoRegistration()
		{
			var targetFactories = new MvxTargetBindingFactoryRegistry();
			Mvx.RegisterSingleton<IMvxTargetBindingFactoryRegistry>(targetFactories);
			FillTargetFactories(targetFactories);

			var converters = new MvxValueConverterRegistry();
			Mvx.RegisterSingleton<IMvxValueConverterRegistry>(converters);
			Mvx.RegisterSingleton<IMvxValueConverterLookup>(converters);
			FillValueConverters(converters);

			var names = new MvxBindingNameRegistry();
			Mvx.RegisterSingleton<IMvxBindingNameRegistry>(names);
			Mvx.RegisterSingleton<IMvxBindingNameLookup>(names);
			FillDefaultBindingNames(names);
		}

		protected virtual void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry) { }
		protected virtual void FillValueConverters(IMvxValueConverterRegistry registry) { }
		protected virtual void FillDefaultBindingNames(IMvxBindingNameRegistry registry) { }
	}

	// Used by .CommandParameter(p): the target receives a command that always executes with p.
	public class MvxCommandParameterValueConverter : MvxValueConverter<ICommand, ICommand>
	{
		protected override ICommand Convert(ICommand value, Type targetType, object parameter, CultureInfo culture)
		{
			return value == null ? null : new MvxWrappingCommand(value, parameter);
		}
	}

	public class MvxWrappingCommand : ICommand
	{
		private readonly ICommand _wrapped;
		private readonly object _parameter;

		public MvxWrappingCommand(ICommand wrapped, object parameter)
		{
			_wrapped = wrapped;
			_parameter = parameter;
		}

		public event EventHandler CanExecuteChanged
		{
			add { _wrapped.CanExecuteChanged += value; }
			remove { _wrapped.CanExecuteChanged -= value; }
		}

		public bool CanExecute(object parameter) { return _wrapped.CanExecute(_parameter); }
		public void Execute(object parameter) { _wrapped.Execute(_parameter); }
	}

	internal static class MvxBindingValues
	{
		internal static object DefaultFor(Type type)
		{
			return type != null && type.IsValueType ? Activator.CreateInstance(type) : null;
		}

		// null gives the type's default, strings and IConvertibles are converted, anything else passes as it is.
		internal static object MakeSafeValue(Type type, object value)
		{
			if (type == null || type == typeof(object)) return value;
			if (value == null) return DefaultFor(type);
			if (type.IsInstanceOfType(value)) return value;
			if (type == typeof(string)) return System.Convert.ToString(value, CultureInfo.CurrentUICulture);
			var t = Nullable.GetUnderlyingType(type) ?? type;
			try
			{
				if (t.IsEnum) return value is string ? Enum.Parse(t, (string)value, true) : Enum.ToObject(t, value);
				if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(t)) return System.Convert.ChangeType(value, t, CultureInfo.CurrentUICulture);
			}
			catch (Exception e)
			{
				MvxBindingTrace.Trace(MvxTraceLevel.Warning, "Cannot convert {0} to {1}: {2}", value, type.Name, e.Message);
			}
			return value;
		}

		internal static bool TryRead(object source, string propertyName, out object value)
		{
			value = null;
			var property = MvxReflection.FindProperty(source.GetType(), propertyName);
			if (property == null || !property.CanRead)
			{
				MvxBindingTrace.Trace(MvxTraceLevel.Warning, "Property {0} not found on {1}", propertyName, source.GetType().Name);
				return false;
			}
			try
			{
				value = MvxReflection.Invoke(property.GetGetMethod(), source, null);
				return true;
			}
			catch (Exception e)
			{
				MvxBindingTrace.Trace(MvxTraceLevel.Warning, "Reading {0}.{1} failed: {2}", source.GetType().Name, propertyName, e);
				return false;
			}
		}
	}
}

namespace Cirrious.MvvmCross.Binding.Bindings
{
	public interface IMvxBinding : IDisposable
	{
	}

	public abstract class MvxBinding : IMvxBinding
	{
		/// <summary>
		/// This stub has no finalizer and does not call GC.SuppressFinalize, unlike the library's
		/// MvxBinding, whose finalizer calls Dispose(false).
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
		}

		protected virtual void Dispose(bool isDisposing)
		{
		}
	}

	public interface IMvxUpdateableBinding : IMvxBinding
	{
		object DataContext { get; set; }
	}

	public class MvxBindingDescription
	{
		public string TargetName { get; set; }
		public string SourcePath { get; set; }
		public IMvxValueConverter Converter { get; set; }
		public object ConverterParameter { get; set; }
		public MvxBindingMode Mode { get; set; }

		public override string ToString()
		{
			return string.Format("{0} <- {1}{2}", TargetName, SourcePath, Converter == null ? string.Empty : " via " + Converter.GetType().Name);
		}
	}

	// A dotted property path read from a root object, listening to PropertyChanged on every object along it.
	internal sealed class MvxSourcePath : IDisposable
	{
		private sealed class Step
		{
			private readonly MvxSourcePath _path;
			private readonly int _index;

			public Step(MvxSourcePath path, int index)
			{
				_path = path;
				_index = index;
			}

			public void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
			{
				_path.OnStepChanged(_index);
			}
		}

		private readonly string[] _parts;
		private readonly Step[] _steps;
		private readonly IDisposable[] _subscriptions;
		private readonly Action _changed;
		private object _root;
		private bool _listen;

		public MvxSourcePath(string path, Action changed)
		{
			_parts = string.IsNullOrEmpty(path) || path == "." ? new string[0] : path.Split('.');
			_steps = Enumerable.Range(0, _parts.Length).Select(i => new Step(this, i)).ToArray();
			_subscriptions = new IDisposable[_parts.Length];
			_changed = changed;
		}

		public void SetRoot(object root, bool listen)
		{
			_root = root;
			_listen = listen;
			Subscribe(0);
		}

		// False when an object along the path is null or lacks the property.
		public bool TryGetValue(out object value)
		{
			value = _root;
			foreach (var part in _parts)
				if (value == null || !MvxBindingValues.TryRead(value, part, out value))
					return false;
			return true;
		}

		public Type LeafType
		{
			get
			{
				var owner = LeafOwner();
				var property = owner == null ? null : MvxReflection.FindProperty(owner.GetType(), _parts[_parts.Length - 1]);
				return property == null ? typeof(object) : property.PropertyType;
			}
		}

		public bool TrySetValue(object value)
		{
			var owner = LeafOwner();
			var property = owner == null ? null : MvxReflection.FindProperty(owner.GetType(), _parts[_parts.Length - 1]);
			if (property == null || !property.CanWrite) return false;
			MvxReflection.Invoke(property.GetSetMethod(), owner, new[] { MvxBindingValues.MakeSafeValue(property.PropertyType, value) });
			return true;
		}

		public void Dispose()
		{
			for (var i = 0; i < _subscriptions.Length; i++)
				if (_subscriptions[i] != null)
				{
					_subscriptions[i].Dispose();
					_subscriptions[i] = null;
				}
		}

		private object LeafOwner()
		{
			if (_parts.Length == 0) return null;
			var owner = _root;
			for (var i = 0; i < _parts.Length - 1; i++)
				if (owner == null || !MvxBindingValues.TryRead(owner, _parts[i], out owner))
					return null;
			return owner;
		}

		private void OnStepChanged(int index)
		{
			Subscribe(index + 1);
			_changed();
		}

		private void Subscribe(int from)
		{
			var current = _root;
			for (var i = 0; i < _parts.Length; i++)
			{
				if (i >= from)
				{
					if (_subscriptions[i] != null)
					{
						_subscriptions[i].Dispose();
						_subscriptions[i] = null;
					}
					var notifying = current as INotifyPropertyChanged;
					if (_listen && notifying != null)
						_subscriptions[i] = notifying.WeakSubscribe(_parts[i], _steps[i].OnPropertyChanged);
				}
				if (current != null && !MvxBindingValues.TryRead(current, _parts[i], out current))
					current = null;
			}
		}
	}

	// One applied binding: source path (+ converter) -> target binding; back again for two-way.
	public class MvxFullBinding : MvxBinding, IMvxUpdateableBinding
	{
		private readonly MvxBindingDescription _description;
		private readonly IMvxTargetBinding _targetBinding;
		private readonly MvxSourcePath _source;
		private readonly MvxBindingMode _mode;
		private object _dataContext;
		private bool _updatingSource;

		public MvxFullBinding(object dataContext, object target, MvxBindingDescription description)
		{
			_description = description;
			IMvxTargetBindingFactoryRegistry registry;
			if (!Mvx.TryResolve(out registry)) registry = new MvxTargetBindingFactoryRegistry();
			_targetBinding = registry.CreateBinding(target, description.TargetName);
			if (_targetBinding == null)
				MvxBindingTrace.Trace(MvxTraceLevel.Error, "No target binding for '{0}' on {1}", description.TargetName, target.GetType().Name);

			_mode = description.Mode != MvxBindingMode.Default ? description.Mode
				: _targetBinding != null ? _targetBinding.DefaultMode : MvxBindingMode.OneWay;
			if (_mode == MvxBindingMode.Default) _mode = MvxBindingMode.OneWay;
			_source = new MvxSourcePath(description.SourcePath, OnSourceChanged);

			if (_targetBinding != null && (_mode == MvxBindingMode.TwoWay || _mode == MvxBindingMode.OneWayToSource))
			{
				_targetBinding.SubscribeToEvents();
				_targetBinding.ValueChanged += OnTargetValueChanged;
			}
			SetDataContext(dataContext);
		}

		public object DataContext
		{
			get { return _dataContext; }
			set
			{
				if (!ReferenceEquals(_dataContext, value)) SetDataContext(value);
			}
		}

		private bool FollowsSource
		{
			get { return _mode == MvxBindingMode.OneWay || _mode == MvxBindingMode.TwoWay; }
		}

		private void SetDataContext(object dataContext)
		{
			_dataContext = dataContext;
			_source.SetRoot(dataContext, FollowsSource);
			if (_mode != MvxBindingMode.OneWayToSource) UpdateTarget();
		}

		private void OnSourceChanged()
		{
			if (!_updatingSource && FollowsSource) UpdateTarget();
		}

		private void UpdateTarget()
		{
			if (_targetBinding == null) return;
			try
			{
				object value;
				if (!_source.TryGetValue(out value)) value = MvxBindingConstant.UnsetValue;
				else if (_description.Converter != null)
					value = _description.Converter.Convert(value, _targetBinding.TargetType, _description.ConverterParameter, CultureInfo.CurrentUICulture);
				if (value == MvxBindingConstant.DoNothing) return;
				if (value == MvxBindingConstant.UnsetValue) value = MvxBindingValues.DefaultFor(_targetBinding.TargetType);
				_targetBinding.SetValue(value);
			}
			catch (Exception e)
			{
				MvxBindingTrace.Trace(MvxTraceLevel.Error, "Problem updating target {0}: {1}", _description, e);
			}
		}

		private void OnTargetValueChanged(object sender, MvxTargetChangedEventArgs args)
		{
			try
			{
				var value = args.Value;
				if (_description.Converter != null)
					value = _description.Converter.ConvertBack(value, _source.LeafType, _description.ConverterParameter, CultureInfo.CurrentUICulture);
				if (value == MvxBindingConstant.DoNothing || value == MvxBindingConstant.UnsetValue) return;
				_updatingSource = true;
				_source.TrySetValue(value);
			}
			catch (Exception e)
			{
				MvxBindingTrace.Trace(MvxTraceLevel.Error, "Problem updating source {0}: {1}", _description, e);
			}
			finally
			{
				_updatingSource = false;
			}
		}

		protected override void Dispose(bool isDisposing)
		{
			if (isDisposing)
			{
				_source.Dispose();
				if (_targetBinding != null)
				{
					_targetBinding.ValueChanged -= OnTargetValueChanged;
					_targetBinding.Dispose();
				}
			}
			base.Dispose(isDisposing);
		}
	}
}

namespace Cirrious.MvvmCross.Binding.Bindings.Target
{
	public class MvxTargetChangedEventArgs : EventArgs
	{
		public MvxTargetChangedEventArgs(object value)
		{
			Value = value;
		}

		public object Value { get; private set; }
	}

	public interface IMvxTargetBinding : IMvxBinding
	{
		Type TargetType { get; }
		MvxBindingMode DefaultMode { get; }
		void SetValue(object value);
		void SubscribeToEvents();
		event EventHandler<MvxTargetChangedEventArgs> ValueChanged;
	}

	public abstract class MvxTargetBinding : MvxBinding, IMvxTargetBinding
	{
		private readonly object _target;

		protected MvxTargetBinding(object target)
		{
			_target = target;
		}

		protected object Target
		{
			get { return _target; }
		}

		public abstract Type TargetType { get; }

		public virtual MvxBindingMode DefaultMode
		{
			get { return MvxBindingMode.OneWay; }
		}

		public abstract void SetValue(object value);

		public virtual void SubscribeToEvents()
		{
		}

		public event EventHandler<MvxTargetChangedEventArgs> ValueChanged;

		protected virtual void FireValueChanged(object newValue)
		{
			var handler = ValueChanged;
			if (handler != null) handler(this, new MvxTargetChangedEventArgs(newValue));
		}
	}

	// Converts the value to TargetType before SetValueImpl; a change the target reports while being set is not sent back.
	public abstract class MvxConvertingTargetBinding : MvxTargetBinding
	{
		private bool _isUpdatingSource;
		private bool _isUpdatingTarget;
		private object _updatingSourceWith;

		protected MvxConvertingTargetBinding(object target) : base(target) { }

		public override void SetValue(object value)
		{
			var target = Target;
			if (target == null)
			{
				MvxBindingTrace.Trace(MvxTraceLevel.Warning, "Target is null in {0} - skipping set", GetType().Name);
				return;
			}
			var safeValue = MakeSafeValue(value);
			if (_isUpdatingSource && Equals(safeValue, _updatingSourceWith)) return;
			try
			{
				_isUpdatingTarget = true;
				SetValueImpl(target, safeValue);
			}
			finally
			{
				_isUpdatingTarget = false;
			}
		}

		protected virtual object MakeSafeValue(object value)
		{
			return MvxBindingValues.MakeSafeValue(TargetType, value);
		}

		protected abstract void SetValueImpl(object target, object value);

		protected override void FireValueChanged(object newValue)
		{
			if (_isUpdatingTarget) return;
			try
			{
				_isUpdatingSource = true;
				_updatingSourceWith = newValue;
				base.FireValueChanged(newValue);
			}
			finally
			{
				_isUpdatingSource = false;
				_updatingSourceWith = null;
			}
		}
	}

	// A plain writable property of the target; with an event "<Name>Changed" on the target it is two-way by default.
	public class MvxPropertyInfoTargetBinding : MvxConvertingTargetBinding
	{
		private readonly PropertyInfo _targetPropertyInfo;
		private readonly EventInfo _changedEvent;
		private Delegate _changedHandler;

		public MvxPropertyInfoTargetBinding(object target, PropertyInfo targetPropertyInfo)
			: base(target)
		{
			_targetPropertyInfo = targetPropertyInfo;
			_changedEvent = target.GetType().GetEvent(targetPropertyInfo.Name + "Changed");
		}

		public override Type TargetType
		{
			get { return _targetPropertyInfo.PropertyType; }
		}

		public override MvxBindingMode DefaultMode
		{
			get { return _changedEvent != null ? MvxBindingMode.TwoWay : MvxBindingMode.OneWay; }
		}

		protected override void SetValueImpl(object target, object value)
		{
			MvxReflection.Invoke(_targetPropertyInfo.GetSetMethod(), target, new[] { value });
		}

		public override void SubscribeToEvents()
		{
			if (_changedEvent == null || _changedHandler != null) return;
			_changedHandler = MvxReflection.CreateHandler(_changedEvent.EventHandlerType, () => FireValueChanged(_targetPropertyInfo.GetValue(Target, null)));
			_changedEvent.AddEventHandler(Target, _changedHandler);
		}

		protected override void Dispose(bool isDisposing)
		{
			if (isDisposing && _changedHandler != null)
			{
				_changedEvent.RemoveEventHandler(Target, _changedHandler);
				_changedHandler = null;
			}
			base.Dispose(isDisposing);
		}
	}

	// An event of the target bound to a command: raising the event executes the command.
	public class MvxEventInfoTargetBinding : MvxTargetBinding
	{
		private readonly EventInfo _targetEventInfo;
		private readonly Delegate _handler;
		private ICommand _currentCommand;

		public MvxEventInfoTargetBinding(object target, EventInfo targetEventInfo)
			: base(target)
		{
			_targetEventInfo = targetEventInfo;
			_handler = MvxReflection.CreateHandler(targetEventInfo.EventHandlerType, OnEvent);
			_targetEventInfo.AddEventHandler(target, _handler);
		}

		public override Type TargetType
		{
			get { return typeof(ICommand); }
		}

		public override void SetValue(object value)
		{
			_currentCommand = value as ICommand;
		}

		private void OnEvent()
		{
			if (_currentCommand != null && _currentCommand.CanExecute(null)) _currentCommand.Execute(null);
		}

		protected override void Dispose(bool isDisposing)
		{
			if (isDisposing) _targetEventInfo.RemoveEventHandler(Target, _handler);
			base.Dispose(isDisposing);
		}
	}
}

namespace Cirrious.MvvmCross.Binding.Bindings.Target.Construction
{
	public interface IMvxPluginTargetBindingFactory
	{
		Type TargetType { get; }
		string TargetName { get; }
		IMvxTargetBinding CreateBinding(object target, string targetName);
	}

	public class MvxCustomBindingFactory<TTarget> : IMvxPluginTargetBindingFactory where TTarget : class
	{
		private readonly Func<TTarget, IMvxTargetBinding> _targetBindingCreator;

		public MvxCustomBindingFactory(string targetFakePropertyName, Func<TTarget, IMvxTargetBinding> targetBindingCreator)
		{
			TargetName = targetFakePropertyName;
			_targetBindingCreator = targetBindingCreator;
		}

		public Type TargetType
		{
			get { return typeof(TTarget); }
		}

		public string TargetName { get; private set; }

		/// <summary>
		/// A target that is not a TTarget gives null here with no trace, whereas the library's
		/// factory traces an error before returning null.
		/// </summary>
		public IMvxTargetBinding CreateBinding(object target, string targetName)
		{
			var typed = target as TTarget;
			return typed == null ? null : _targetBindingCreator(typed);
		}
	}

	public interface IMvxTargetBindingFactory
	{
		IMvxTargetBinding CreateBinding(object target, string targetName);
	}

	public interface IMvxTargetBindingFactoryRegistry : IMvxTargetBindingFactory
	{
		void RegisterFactory(IMvxPluginTargetBindingFactory factory);
	}

	// A factory registered for (target type or a base type or interface, name); else a writable property of that name; else an event of that name.
	public class MvxTargetBindingFactoryRegistry : IMvxTargetBindingFactoryRegistry
	{
		private readonly Dictionary<Tuple<Type, string>, IMvxPluginTargetBindingFactory> _factories = new Dictionary<Tuple<Type, string>, IMvxPluginTargetBindingFactory>();

		public void RegisterFactory(IMvxPluginTargetBindingFactory factory)
		{
			_factories[Tuple.Create(factory.TargetType, factory.TargetName)] = factory;
		}

		public IMvxTargetBinding CreateBinding(object target, string targetName)
		{
			if (target == null || string.IsNullOrEmpty(targetName)) return null;
			var type = target.GetType();
			var factory = FindFactory(type, targetName);
			if (factory != null) return factory.CreateBinding(target, targetName);

			var property = MvxReflection.FindProperty(type, targetName);
			if (property != null && property.CanWrite) return new MvxPropertyInfoTargetBinding(target, property);
			var eventInfo = type.GetEvent(targetName);
			if (eventInfo != null) return new MvxEventInfoTargetBinding(target, eventInfo);
			return null;
		}

		private IMvxPluginTargetBindingFactory FindFactory(Type type, string name)
		{
			IMvxPluginTargetBindingFactory factory;
			for (var t = type; t != null; t = t.BaseType)
				if (_factories.TryGetValue(Tuple.Create(t, name), out factory)) return factory;
			foreach (var i in type.GetInterfaces())
				if (_factories.TryGetValue(Tuple.Create(i, name), out factory)) return factory;
			return null;
		}
	}

	public static class MvxTargetBindingFactoryRegistryExtensions
	{
		public static void RegisterCustomBindingFactory<TTarget>(this IMvxTargetBindingFactoryRegistry registry, string customName, Func<TTarget, IMvxTargetBinding> creator)
			where TTarget : class
		{
			registry.RegisterFactory(new MvxCustomBindingFactory<TTarget>(customName, creator));
		}
	}
}

namespace Cirrious.MvvmCross.Binding.BindingContext
{
	public interface IMvxBindingContextOwner
	{
		IMvxBindingContext BindingContext { get; set; }
	}

	public interface IMvxBindingContext : IMvxDataConsumer
	{
		event EventHandler DataContextChanged;
		void DelayBind(Action action);
		void RegisterBinding(object target, IMvxUpdateableBinding binding);
		void ClearAllBindings();
	}

	// Actions given to DelayBind run once, when the data context is next set; then every binding follows the new data context.
	public class MvxBindingContext : IMvxBindingContext
	{
		private readonly List<Action> _delayedActions = new List<Action>();
		private readonly List<KeyValuePair<object, IMvxUpdateableBinding>> _bindings = new List<KeyValuePair<object, IMvxUpdateableBinding>>();
		private object _dataContext;

		public event EventHandler DataContextChanged;

		public object DataContext
		{
			get { return _dataContext; }
			set
			{
				if (ReferenceEquals(_dataContext, value)) return;
				_dataContext = value;
				OnDataContextChange();
				var handler = DataContextChanged;
				if (handler != null) handler(this, EventArgs.Empty);
			}
		}

		protected virtual void OnDataContextChange()
		{
			var delayed = _delayedActions.ToArray();
			_delayedActions.Clear();
			foreach (var action in delayed) action();
			foreach (var binding in _bindings.ToArray()) binding.Value.DataContext = _dataContext;
		}

		public virtual void DelayBind(Action action)
		{
			_delayedActions.Add(action);
		}

		public virtual void RegisterBinding(object target, IMvxUpdateableBinding binding)
		{
			_bindings.Add(new KeyValuePair<object, IMvxUpdateableBinding>(target, binding));
		}

		public virtual void ClearAllBindings()
		{
			var bindings = _bindings.ToArray();
			_bindings.Clear();
			foreach (var binding in bindings) binding.Value.Dispose();
		}
	}

	public interface IMvxBindingNameLookup
	{
		string DefaultFor(Type type);
	}

	public interface IMvxBindingNameRegistry
	{
		void AddOrOverwrite(Type type, string name);
	}

	// The target property a binding uses when the fluent description names none (.For not called).
	public class MvxBindingNameRegistry : IMvxBindingNameLookup, IMvxBindingNameRegistry
	{
		private readonly Dictionary<Type, string> _names = new Dictionary<Type, string>();

		public void AddOrOverwrite(Type type, string name)
		{
			_names[type] = name;
		}

		public string DefaultFor(Type type)
		{
			string name;
			for (var t = type; t != null; t = t.BaseType)
				if (_names.TryGetValue(t, out name)) return name;
			foreach (var i in type.GetInterfaces())
				if (_names.TryGetValue(i, out name)) return name;
			return null;
		}
	}

	public static class MvxBindingContextOwnerExtensions
	{
		public static MvxFluentBindingDescriptionSet<TOwningTarget, TSource> CreateBindingSet<TOwningTarget, TSource>(this TOwningTarget self)
			where TOwningTarget : class, IMvxBindingContextOwner
		{
			return new MvxFluentBindingDescriptionSet<TOwningTarget, TSource>(self);
		}

		public static void DelayBind(this IMvxBindingContextOwner owner, Action action)
		{
			owner.BindingContext.DelayBind(action);
		}
	}

	internal interface IMvxApplicable
	{
		void Apply();
	}

	internal interface IMvxFluentBindingSet<TSource>
	{
		MvxFluentBindingDescription<TChildTarget, TSource> Bind<TChildTarget>(TChildTarget childTarget) where TChildTarget : class;
		void Apply();
	}

	public class MvxFluentBindingDescriptionSet<TOwningTarget, TSource> : IMvxFluentBindingSet<TSource> where TOwningTarget : class, IMvxBindingContextOwner
	{
		private readonly TOwningTarget _bindingContextOwner;
		private readonly List<IMvxApplicable> _applicables = new List<IMvxApplicable>();

		public MvxFluentBindingDescriptionSet(TOwningTarget bindingContextOwner)
		{
			_bindingContextOwner = bindingContextOwner;
		}

		public MvxFluentBindingDescription<TChildTarget, TSource> Bind<TChildTarget>(TChildTarget childTarget) where TChildTarget : class
		{
			var description = new MvxFluentBindingDescription<TChildTarget, TSource>(_bindingContextOwner, childTarget);
			description._set = this;
			_applicables.Add(description);
			return description;
		}

		public void Apply()
		{
			var applicables = _applicables.ToArray();
			_applicables.Clear();
			foreach (var applicable in applicables) applicable.Apply();
		}
	}

	public class MvxFluentBindingDescription<TTarget, TSource> : IMvxApplicable where TTarget : class
	{
		private static readonly Regex PropertyPath = new Regex(@"^\s*(\.|[A-Za-z_]\w*(\.[A-Za-z_]\w*)*)?\s*$");
		private readonly IMvxBindingContextOwner _owner;
		private readonly TTarget _target;
		private readonly MvxBindingDescription _description = new MvxBindingDescription();
		private string _converterName;
		private string _unsupportedSource;
		internal IMvxFluentBindingSet<TSource> _set;

		public MvxFluentBindingDescription(IMvxBindingContextOwner owner, TTarget target)
		{
			_owner = owner;
			_target = target;
		}

		// Views chain a set through its bindings: Bind goes on with the set, Apply applies the whole set.
		public MvxFluentBindingDescription<TChildTarget, TSource> Bind<TChildTarget>(TChildTarget childTarget) where TChildTarget : class
		{
			return _set.Bind(childTarget);
		}

		public void Apply()
		{
			_set.Apply();
		}

		public MvxFluentBindingDescription<TTarget, TSource> For(string targetPropertyName)
		{
			_description.TargetName = targetPropertyName;
			return this;
		}

		public MvxFluentBindingDescription<TTarget, TSource> For(Expression<Func<TTarget, object>> targetProperty)
		{
			var path = MvxReflection.PropertyPath(targetProperty);
			if (string.IsNullOrEmpty(path)) throw new ArgumentException("Target must be of the form v => v.Property: " + targetProperty);
			return For(path);
		}

		// A source that is not a property path (e.g. "(A.B < 1)") is not supported: the binding is traced and skipped.
		public MvxFluentBindingDescription<TTarget, TSource> To(string sourcePropertyPath)
		{
			if (sourcePropertyPath == null || PropertyPath.IsMatch(sourcePropertyPath)) _description.SourcePath = sourcePropertyPath == null ? null : sourcePropertyPath.Trim();
			else _unsupportedSource = sourcePropertyPath;
			return this;
		}

		public MvxFluentBindingDescription<TTarget, TSource> To(Expression<Func<TSource, object>> sourceProperty)
		{
			var path = MvxReflection.PropertyPath(sourceProperty);
			if (path == null) _unsupportedSource = sourceProperty.ToString();
			else _description.SourcePath = path;
			return this;
		}

		public MvxFluentBindingDescription<TTarget, TSource> OneWay() { return Mode(MvxBindingMode.OneWay); }
		public MvxFluentBindingDescription<TTarget, TSource> TwoWay() { return Mode(MvxBindingMode.TwoWay); }
		public MvxFluentBindingDescription<TTarget, TSource> OneTime() { return Mode(MvxBindingMode.OneTime); }

		public MvxFluentBindingDescription<TTarget, TSource> Mode(MvxBindingMode mode)
		{
			_description.Mode = mode;
			return this;
		}

		public MvxFluentBindingDescription<TTarget, TSource> WithConversion(string converterName, object converterParameter = null)
		{
			_converterName = converterName;
			_description.ConverterParameter = converterParameter;
			return this;
		}

		public MvxFluentBindingDescription<TTarget, TSource> WithConversion(IMvxValueConverter converter, object converterParameter = null)
		{
			_converterName = null;
			_description.Converter = converter;
			_description.ConverterParameter = converterParameter;
			return this;
		}

		public MvxFluentBindingDescription<TTarget, TSource> CommandParameter(object parameter)
		{
			return WithConversion(new MvxCommandParameterValueConverter(), parameter);
		}

		void IMvxApplicable.Apply()
		{
			var targetTypeName = _target == null ? typeof(TTarget).Name : _target.GetType().Name;
			if (_unsupportedSource != null)
			{
				MvxBindingTrace.Trace(MvxTraceLevel.Warning, "Source '{0}' bound to {1} is an expression, not a property path: not supported, binding skipped", _unsupportedSource, targetTypeName);
				return;
			}
			if (_target == null)
			{
				MvxBindingTrace.Trace(MvxTraceLevel.Warning, "Null {0} target for source '{1}': binding skipped", targetTypeName, _description.SourcePath);
				return;
			}
			var context = _owner.BindingContext;
			if (context == null)
			{
				MvxBindingTrace.Trace(MvxTraceLevel.Error, "{0} has no BindingContext: binding of '{1}' skipped", _owner.GetType().Name, _description.SourcePath);
				return;
			}
			if (_description.TargetName == null)
			{
				IMvxBindingNameLookup names;
				_description.TargetName = Mvx.TryResolve(out names) ? names.DefaultFor(_target.GetType()) : null;
				if (_description.TargetName == null)
				{
					MvxBindingTrace.Trace(MvxTraceLevel.Error, "No target property given and no default binding name for {0}: binding of '{1}' skipped", targetTypeName, _description.SourcePath);
					return;
				}
			}
			if (_converterName != null)
			{
				IMvxValueConverterLookup converters;
				_description.Converter = Mvx.TryResolve(out converters) ? converters.Find(_converterName) : null;
				if (_description.Converter == null)
					MvxBindingTrace.Trace(MvxTraceLevel.Warning, "Value converter '{0}' not found: binding without conversion", _converterName);
			}
			context.RegisterBinding(_target, new MvxFullBinding(context.DataContext, _target, _description));
		}
	}
}
