// Replaces MvvmCross v3 (not available for this build): Cirrious.CrossCore - the Mvx IoC container, singletons, tracing, main-thread dispatching.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Cirrious.CrossCore.Core;
using Cirrious.CrossCore.IoC;
using Cirrious.CrossCore.Platform;

namespace Cirrious.CrossCore
{
	public class MvxException : Exception
	{
		public MvxException(string message, params object[] args)
			: base(MvxReflection.Format(message, args)) { }

		public MvxException(Exception innerException, string message, params object[] args)
			: base(MvxReflection.Format(message, args), innerException) { }
	}

	public class MvxIoCResolveException : MvxException
	{
		public MvxIoCResolveException(string message, params object[] args) : base(message, args) { }
	}

	public static class Mvx
	{
		private static MvxIoCContainer Ioc { get { return MvxIoCContainer.Current; } }

		public static bool CanResolve<TService>() where TService : class { return Ioc.CanResolve(typeof(TService)); }
		public static TService Resolve<TService>() where TService : class { return (TService)Ioc.Resolve(typeof(TService)); }

		public static bool TryResolve<TService>(out TService resolved) where TService : class
		{
			object found;
			var ok = Ioc.TryResolve(typeof(TService), out found);
			resolved = ok ? (TService)found : null;
			return ok;
		}

		public static void RegisterSingleton<TInterface>(TInterface service) where TInterface : class { Ioc.RegisterSingleton(typeof(TInterface), service); }
		public static void RegisterSingleton<TInterface>(Func<TInterface> constructor) where TInterface : class { Ioc.RegisterLazySingleton(typeof(TInterface), constructor); }

		public static void RegisterType<TFrom, TTo>() where TFrom : class where TTo : class, TFrom { RegisterType(typeof(TFrom), typeof(TTo)); }
		public static void RegisterType(Type tFrom, Type tTo) { Ioc.RegisterType(tFrom, () => Ioc.IocConstruct(tTo)); }

		public static T IocConstruct<T>() where T : class { return (T)Ioc.IocConstruct(typeof(T)); }
		public static object IocConstruct(Type type) { return Ioc.IocConstruct(type); }

		public static void CallbackWhenRegistered<T>(Action<T> action) where T : class { Ioc.CallbackWhenRegistered(typeof(T), () => action(Resolve<T>())); }
		public static void CallbackWhenRegistered<T>(Action action) where T : class { Ioc.CallbackWhenRegistered(typeof(T), action); }

		public static void Trace(string format, params object[] args) { MvxTrace.Trace(MvxTraceLevel.Diagnostic, format, args); }
		public static void Trace(MvxTraceLevel level, string format, params object[] args) { MvxTrace.Trace(level, format, args); }
		public static void Warning(string format, params object[] args) { MvxTrace.Trace(MvxTraceLevel.Warning, format, args); }
		public static void Error(string format, params object[] args) { MvxTrace.Trace(MvxTraceLevel.Error, format, args); }
		public static void TaggedTrace(string tag, string format, params object[] args) { MvxTrace.TaggedTrace(MvxTraceLevel.Diagnostic, tag, format, args); }
		public static void TaggedTrace(MvxTraceLevel level, string tag, string format, params object[] args) { MvxTrace.TaggedTrace(level, tag, format, args); }
		public static void TaggedWarning(string tag, string format, params object[] args) { MvxTrace.TaggedTrace(MvxTraceLevel.Warning, tag, format, args); }
		public static void TaggedError(string tag, string format, params object[] args) { MvxTrace.TaggedTrace(MvxTraceLevel.Error, tag, format, args); }
	}

	// Reflection helpers shared by the whole replacement.
	internal static class MvxReflection
	{
		internal static string Format(string format, object[] args)
		{
			if (args == null || args.Length == 0) return format;
			try { return string.Format(format, args); }
			catch (FormatException) { return format + " " + string.Join(", ", args); }
		}

		internal static object Invoke(MethodBase method, object target, object[] args)
		{
			try
			{
				var ctor = method as ConstructorInfo;
				return ctor != null ? ctor.Invoke(args) : method.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
		}

		// Most derived public instance property of that name (a `new` property hides the base one).
		internal static PropertyInfo FindProperty(Type type, string name)
		{
			for (var t = type; t != null; t = t.BaseType)
			{
				var p = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
				if (p != null && p.GetIndexParameters().Length == 0) return p;
			}
			if (type.IsInterface)
				foreach (var i in type.GetInterfaces())
				{
					var p = i.GetProperty(name);
					if (p != null) return p;
				}
			return null;
		}

		internal static Expression Strip(Expression e)
		{
			var u = e as UnaryExpression;
			while (u != null && (u.NodeType == ExpressionType.Convert || u.NodeType == ExpressionType.ConvertChecked || u.NodeType == ExpressionType.TypeAs))
			{
				e = u.Operand;
				u = e as UnaryExpression;
			}
			return e;
		}

		internal static string PropertyName(LambdaExpression property)
		{
			var member = Strip(property.Body) as MemberExpression;
			if (member == null) throw new ArgumentException("Expression must be a property access: " + property);
			return member.Member.Name;
		}

		// "A.B.C" for x => x.A.B.C (casts allowed); "" for x => x; null when the body is not a plain member path.
		internal static string PropertyPath(LambdaExpression lambda)
		{
			var names = new List<string>();
			var e = Strip(lambda.Body);
			while (e is MemberExpression)
			{
				var m = (MemberExpression)e;
				names.Insert(0, m.Member.Name);
				e = m.Expression == null ? null : Strip(m.Expression);
			}
			return e is ParameterExpression ? string.Join(".", names.ToArray()) : null;
		}

		internal static bool IsSimpleType(Type type)
		{
			type = Nullable.GetUnderlyingType(type) ?? type;
			return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
				|| type == typeof(DateTime) || type == typeof(Guid) || type == typeof(TimeSpan);
		}

		internal static object ReadString(string text, Type type)
		{
			var t = Nullable.GetUnderlyingType(type) ?? type;
			if (text == null) return null;
			if (t == typeof(string)) return text;
			if (t.IsEnum) return Enum.Parse(t, text, true);
			if (t == typeof(Guid)) return new Guid(text);
			if (t == typeof(TimeSpan)) return TimeSpan.Parse(text, CultureInfo.InvariantCulture);
			return Convert.ChangeType(text, t, CultureInfo.InvariantCulture);
		}

		internal static Delegate CreateHandler(Type delegateType, Action action)
		{
			var parameters = delegateType.GetMethod("Invoke").GetParameters().Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
			return Expression.Lambda(delegateType, Expression.Invoke(Expression.Constant(action)), parameters).Compile();
		}
	}
}

namespace Cirrious.CrossCore.IoC
{
	// The container behind Mvx: a later registration replaces an earlier one; ClearAllSingletons drops it so the next use starts clean.
	public class MvxIoCContainer : MvxSingleton<MvxIoCContainer>
	{
		private static readonly object CreateLock = new object();
		private readonly object _lock = new object();
		private readonly Dictionary<Type, Func<object>> _resolvers = new Dictionary<Type, Func<object>>();
		private readonly Dictionary<Type, List<Action>> _waiters = new Dictionary<Type, List<Action>>();

		public static MvxIoCContainer Current
		{
			get { return Initialize(); }
		}

		public static MvxIoCContainer Initialize()
		{
			lock (CreateLock) return Instance ?? new MvxIoCContainer();
		}

		public bool CanResolve(Type type)
		{
			lock (_lock) return _resolvers.ContainsKey(type);
		}

		public bool TryResolve(Type type, out object resolved)
		{
			Func<object> resolver;
			lock (_lock)
				if (!_resolvers.TryGetValue(type, out resolver))
				{
					resolved = null;
					return false;
				}
			resolved = resolver();
			return true;
		}

		public object Resolve(Type type)
		{
			object resolved;
			if (!TryResolve(type, out resolved))
				throw new MvxIoCResolveException("Failed to resolve type {0}", type.FullName);
			return resolved;
		}

		public void RegisterSingleton(Type type, object instance)
		{
			Register(type, () => instance);
		}

		public void RegisterLazySingleton(Type type, Func<object> constructor)
		{
			Register(type, Lazily(type, constructor));
		}

		// Builds on first call and keeps the instance; a construction that needs itself fails instead of recursing.
		public static Func<object> Lazily(Type type, Func<object> constructor)
		{
			var gate = new object();
			object instance = null;
			var constructing = false;
			return () =>
			{
				lock (gate)
				{
					if (instance != null) return instance;
					if (constructing) throw new MvxIoCResolveException("Circular dependency while constructing the singleton for {0}", type.FullName);
					constructing = true;
					try { instance = constructor(); }
					finally { constructing = false; }
					return instance;
				}
			};
		}

		public void RegisterType(Type type, Func<object> constructor)
		{
			Register(type, constructor);
		}

		public void CallbackWhenRegistered(Type type, Action action)
		{
			lock (_lock)
				if (!_resolvers.ContainsKey(type))
				{
					List<Action> list;
					if (!_waiters.TryGetValue(type, out list)) _waiters[type] = list = new List<Action>();
					list.Add(action);
					return;
				}
			action();
		}

		// Uses the public constructor with the most parameters that can all be resolved.
		public object IocConstruct(Type type)
		{
			// MvvmCross itself takes the first public constructor and fails when that
			// constructor's parameters cannot be resolved, whereas this stub tries the other
			// constructors, longest first.
			foreach (var ctor in type.GetConstructors(BindingFlags.Public | BindingFlags.Instance).OrderByDescending(c => c.GetParameters().Length))
			{
				var parameters = ctor.GetParameters();
				if (!parameters.All(p => CanResolve(p.ParameterType))) continue;
				var args = parameters.Select(p => Resolve(p.ParameterType)).ToArray();
				return MvxReflection.Invoke(ctor, null, args);
			}
			throw new MvxIoCResolveException("Failed to construct {0}: no public constructor whose parameters can all be resolved", type.FullName);
		}

		private void Register(Type type, Func<object> resolver)
		{
			List<Action> waiters;
			lock (_lock)
			{
				_resolvers[type] = resolver;
				if (_waiters.TryGetValue(type, out waiters)) _waiters.Remove(type);
			}
			if (waiters != null)
				foreach (var action in waiters) action();
		}
	}

	public class ServiceTypeAndImplementationTypePair
	{
		public ServiceTypeAndImplementationTypePair(List<Type> serviceTypes, Type implementationType)
		{
			ServiceTypes = serviceTypes;
			ImplementationType = implementationType;
		}

		public List<Type> ServiceTypes { get; private set; }
		public Type ImplementationType { get; private set; }
	}

	public static class MvxTypeExtensions
	{
		public static IEnumerable<Type> ExceptionSafeGetTypes(this Assembly assembly)
		{
			try { return assembly.GetTypes(); }
			catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
		}

		// Non-abstract classes with a public constructor.
		public static IEnumerable<Type> CreatableTypes(this Assembly assembly)
		{
			return assembly.ExceptionSafeGetTypes()
				.Where(t => t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters)
				.Where(t => t.GetConstructors(BindingFlags.Public | BindingFlags.Instance).Length > 0);
		}

		public static IEnumerable<Type> EndingWith(this IEnumerable<Type> types, string endingWith)
		{
			return types.Where(t => t.Name.EndsWith(endingWith, StringComparison.Ordinal));
		}

		public static IEnumerable<ServiceTypeAndImplementationTypePair> AsInterfaces(this IEnumerable<Type> types)
		{
			return types.Select(t => new ServiceTypeAndImplementationTypePair(t.GetInterfaces().ToList(), t));
		}

		// One shared instance per implementation type, constructed on first resolve of any of its interfaces.
		public static void RegisterAsLazySingleton(this IEnumerable<ServiceTypeAndImplementationTypePair> pairs)
		{
			foreach (var pair in pairs)
			{
				if (pair.ServiceTypes.Count == 0) continue;
				var implementationType = pair.ImplementationType;
				var shared = MvxIoCContainer.Lazily(implementationType, () => MvxIoCContainer.Current.IocConstruct(implementationType));
				foreach (var serviceType in pair.ServiceTypes)
					MvxIoCContainer.Current.RegisterType(serviceType, shared);
			}
		}
	}
}

namespace Cirrious.CrossCore.Core
{
	public abstract class MvxSingleton : IDisposable
	{
		private static readonly List<MvxSingleton> Singletons = new List<MvxSingleton>();

		protected MvxSingleton()
		{
			lock (Singletons) Singletons.Add(this);
		}

		public void Dispose()
		{
			Dispose(true);
		}

		protected virtual void Dispose(bool isDisposing) { }

		// Disposes every singleton, the Mvx container included: the next Mvx call starts with an empty container.
		public static void ClearAllSingletons()
		{
			MvxSingleton[] all;
			lock (Singletons)
			{
				all = Singletons.ToArray();
				Singletons.Clear();
			}
			foreach (var singleton in all) singleton.Dispose();
		}
	}

	public abstract class MvxSingleton<TInterface> : MvxSingleton where TInterface : class
	{
		protected MvxSingleton()
		{
			if (Instance != null) throw new Cirrious.CrossCore.MvxException("You cannot create more than one instance of MvxSingleton<{0}>", typeof(TInterface).Name);
			Instance = this as TInterface;
		}

		public static TInterface Instance { get; private set; }

		protected override void Dispose(bool isDisposing)
		{
			if (isDisposing) Instance = null;
			base.Dispose(isDisposing);
		}
	}

	public interface IMvxDataConsumer
	{
		object DataContext { get; set; }
	}

	public interface IMvxMainThreadDispatcher
	{
		bool RequestMainThreadAction(Action action);
	}

	public abstract class MvxMainThreadDispatcher : IMvxMainThreadDispatcher
	{
		public abstract bool RequestMainThreadAction(Action action);

		// Runs the action; an exception is logged as an error and not rethrown.
		protected static void ExceptionMaskedAction(Action action)
		{
			try { action(); }
			catch (Exception e) { MvxTrace.Trace(MvxTraceLevel.Error, "Exception masked on the main thread: {0}", e); }
		}
	}

	// Without a registered IMvxMainThreadDispatcher the action runs at once on the calling thread.
	public abstract class MvxMainThreadDispatchingObject
	{
		protected IMvxMainThreadDispatcher Dispatcher
		{
			get
			{
				IMvxMainThreadDispatcher dispatcher;
				return Cirrious.CrossCore.Mvx.TryResolve(out dispatcher) ? dispatcher : null;
			}
		}

		protected void InvokeOnMainThread(Action action)
		{
			var dispatcher = Dispatcher;
			if (dispatcher != null) dispatcher.RequestMainThreadAction(action);
			else action();
		}
	}
}

namespace Cirrious.CrossCore.Platform
{
	public enum MvxTraceLevel
	{
		Diagnostic,
		Warning,
		Error,
	}

	public interface IMvxTrace
	{
		void Trace(MvxTraceLevel level, string tag, Func<string> message);
		void Trace(MvxTraceLevel level, string tag, string message);
		void Trace(MvxTraceLevel level, string tag, string message, params object[] args);
	}

	// Goes to the IMvxTrace registered in the container (Setup's CreateDebugTrace), else to the console.
	public static class MvxTrace
	{
		public static string DefaultTag = "mvx";

		public static void Trace(MvxTraceLevel level, string message, params object[] args)
		{
			TaggedTrace(level, DefaultTag, message, args);
		}

		public static void TaggedTrace(MvxTraceLevel level, string tag, string message, params object[] args)
		{
			IMvxTrace trace;
			if (Cirrious.CrossCore.Mvx.TryResolve(out trace))
			{
				if (args == null || args.Length == 0) trace.Trace(level, tag, message);
				else trace.Trace(level, tag, message, args);
				return;
			}
			Console.WriteLine("{0} {1}: {2}", level, tag, Cirrious.CrossCore.MvxReflection.Format(message, args));
		}
	}
}
