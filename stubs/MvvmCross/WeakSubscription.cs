// Replaces MvvmCross v3 (not available for this build): Cirrious.CrossCore.WeakSubscription - event subscriptions holding only a weak reference to the handler's target.
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace Cirrious.CrossCore.WeakSubscription
{
	// Subscribes to the source's event; the handler runs while its target is alive; Dispose ends the subscription.
	public class MvxWeakEventSubscription<TSource, TEventArgs> : IDisposable where TSource : class
	{
		private readonly WeakReference _targetReference;
		private readonly bool _isStatic;
		private readonly MethodInfo _eventHandlerMethodInfo;
		private readonly WeakReference _sourceReference;
		private readonly EventInfo _sourceEventInfo;
		private readonly Delegate _ourEventHandler;
		private bool _subscribed;

		public MvxWeakEventSubscription(TSource source, string sourceEventName, EventHandler<TEventArgs> targetEventHandler)
			: this(source, typeof(TSource).GetEvent(sourceEventName), targetEventHandler) { }

		public MvxWeakEventSubscription(TSource source, EventInfo sourceEventInfo, EventHandler<TEventArgs> targetEventHandler)
		{
			if (source == null) throw new ArgumentNullException("source");
			if (sourceEventInfo == null) throw new ArgumentException("Source event not found", "sourceEventInfo");
			if (targetEventHandler == null) throw new ArgumentNullException("targetEventHandler");

			_eventHandlerMethodInfo = targetEventHandler.Method;
			// A handler with no target (a static method) stays subscribed and is called on every
			// event here. In MvvmCross a null target reads as collected, and the subscription is
			// removed on the next event.
			_isStatic = targetEventHandler.Target == null;
			_targetReference = new WeakReference(targetEventHandler.Target);
			_sourceReference = new WeakReference(source);
			_sourceEventInfo = sourceEventInfo;

			EventHandler<TEventArgs> ours = OnSourceEvent;
			_ourEventHandler = sourceEventInfo.EventHandlerType == ours.GetType()
				? ours
				: Delegate.CreateDelegate(sourceEventInfo.EventHandlerType, this, ours.Method);
			sourceEventInfo.AddEventHandler(source, _ourEventHandler);
			_subscribed = true;
		}

		protected virtual bool ShouldDeliver(TEventArgs e)
		{
			return true;
		}

		protected void OnSourceEvent(object sender, TEventArgs e)
		{
			if (!ShouldDeliver(e)) return;
			object target = null;
			if (!_isStatic)
			{
				target = _targetReference.Target;
				if (target == null)
				{
					Dispose();
					return;
				}
			}
			try
			{
				_eventHandlerMethodInfo.Invoke(target, new object[] { sender, e });
			}
			catch (TargetInvocationException ex)
			{
				// Rethrows the handler's own exception with its original stack trace. MvvmCross
				// lets the TargetInvocationException wrapper reach the code that raised the event.
				ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
			}
		}

		public void Dispose()
		{
			if (!_subscribed) return;
			_subscribed = false;
			var source = _sourceReference.Target;
			if (source != null) _sourceEventInfo.RemoveEventHandler(source, _ourEventHandler);
		}
	}

	public class MvxNotifyPropertyChangedEventSubscription : MvxWeakEventSubscription<INotifyPropertyChanged, PropertyChangedEventArgs>
	{
		private static readonly EventInfo PropertyChangedEventInfo = typeof(INotifyPropertyChanged).GetEvent("PropertyChanged");

		public MvxNotifyPropertyChangedEventSubscription(INotifyPropertyChanged source, EventHandler<PropertyChangedEventArgs> targetEventHandler)
			: base(source, PropertyChangedEventInfo, targetEventHandler) { }
	}

	// Delivers only changes of the named property (and "all properties changed", an empty name).
	public class MvxNamedNotifyPropertyChangedEventSubscription<T> : MvxNotifyPropertyChangedEventSubscription
	{
		private readonly string _propertyName;

		public MvxNamedNotifyPropertyChangedEventSubscription(INotifyPropertyChanged source, Expression<Func<T>> property, EventHandler<PropertyChangedEventArgs> targetEventHandler)
			: this(source, MvxReflection.PropertyName(property), targetEventHandler) { }

		public MvxNamedNotifyPropertyChangedEventSubscription(INotifyPropertyChanged source, string propertyName, EventHandler<PropertyChangedEventArgs> targetEventHandler)
			: base(source, targetEventHandler)
		{
			_propertyName = propertyName;
		}

		protected override bool ShouldDeliver(PropertyChangedEventArgs e)
		{
			return string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == _propertyName;
		}
	}

	public class MvxNotifyCollectionChangedEventSubscription : MvxWeakEventSubscription<INotifyCollectionChanged, NotifyCollectionChangedEventArgs>
	{
		private static readonly EventInfo CollectionChangedEventInfo = typeof(INotifyCollectionChanged).GetEvent("CollectionChanged");

		public MvxNotifyCollectionChangedEventSubscription(INotifyCollectionChanged source, EventHandler<NotifyCollectionChangedEventArgs> targetEventHandler)
			: base(source, CollectionChangedEventInfo, targetEventHandler) { }
	}

	public class MvxGeneralEventSubscription : MvxWeakEventSubscription<object, EventArgs>
	{
		public MvxGeneralEventSubscription(object source, EventInfo sourceEventInfo, EventHandler<EventArgs> targetEventHandler)
			: base(source, sourceEventInfo, targetEventHandler) { }
	}

	public static class MvxWeakSubscriptionExtensionMethods
	{
		public static MvxNotifyPropertyChangedEventSubscription WeakSubscribe(this INotifyPropertyChanged source, EventHandler<PropertyChangedEventArgs> eventHandler)
		{
			return new MvxNotifyPropertyChangedEventSubscription(source, eventHandler);
		}

		public static MvxNamedNotifyPropertyChangedEventSubscription<T> WeakSubscribe<T>(this INotifyPropertyChanged source, Expression<Func<T>> property, EventHandler<PropertyChangedEventArgs> eventHandler)
		{
			return new MvxNamedNotifyPropertyChangedEventSubscription<T>(source, property, eventHandler);
		}

		public static MvxNamedNotifyPropertyChangedEventSubscription<object> WeakSubscribe(this INotifyPropertyChanged source, string property, EventHandler<PropertyChangedEventArgs> eventHandler)
		{
			return new MvxNamedNotifyPropertyChangedEventSubscription<object>(source, property, eventHandler);
		}

		public static MvxNotifyCollectionChangedEventSubscription WeakSubscribe(this INotifyCollectionChanged source, EventHandler<NotifyCollectionChangedEventArgs> eventHandler)
		{
			return new MvxNotifyCollectionChangedEventSubscription(source, eventHandler);
		}

		public static MvxGeneralEventSubscription WeakSubscribe(this EventInfo eventInfo, object source, EventHandler<EventArgs> eventHandler)
		{
			return new MvxGeneralEventSubscription(source, eventInfo, eventHandler);
		}
	}
}
