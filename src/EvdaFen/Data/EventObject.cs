/*
 * Implements an event whose subscriptions hold the handler's method and only a weak reference to
 * the handler's target. Raise first drops dead subscriptions and copies the list under the lock,
 * then invokes the copy outside it, so handlers may subscribe or dispose while it runs. Disposing
 * a subscription removes it from its owner and marks it dead.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace EvdaFen.Data
{
	/// <summary>
	/// An event that subscribers join weakly: a subscription does not keep its subscriber alive,
	/// and disposing it ends it.
	/// </summary>
	public class EventObject<TArgs>
	{
		private readonly List<WeakSubscription> _Subscriptions = new List<WeakSubscription>();

		public IDisposable WeakSubscribe(EventHandler<TArgs> handler)
		{
			return WeakSubscribe<TArgs>(handler);
		}

		public IDisposable WeakSubscribe<T>(EventHandler<T> handler)
		{
			var subscription = new WeakSubscription(this, handler);
			lock (_Subscriptions)
			{
				_Subscriptions.Add(subscription);
			}
			return subscription;
		}

		public void Raise(object sender, TArgs args)
		{
			WeakSubscription[] subscriptions;
			lock (_Subscriptions)
			{
				_Subscriptions.RemoveAll(x => !x.IsAlive);
				subscriptions = _Subscriptions.ToArray();
			}
			foreach (var subscription in subscriptions)
			{
				subscription.Invoke(sender, args);
			}
		}

		private void Unsubscribe(WeakSubscription subscription)
		{
			lock (_Subscriptions)
			{
				_Subscriptions.Remove(subscription);
			}
		}

		private class WeakSubscription : IDisposable
		{
			private EventObject<TArgs> _Owner;
			private readonly WeakReference _Target;
			private readonly MethodInfo _Method;

			public WeakSubscription(EventObject<TArgs> owner, Delegate handler)
			{
				_Owner = owner;
				// A static handler has no target, so its subscription stays alive until it is
				// disposed.
				_Target = handler.Target == null ? null : new WeakReference(handler.Target);
				_Method = handler.Method;
			}

			public bool IsAlive
			{
				get { return _Owner != null && (_Target == null || _Target.IsAlive); }
			}

			public void Invoke(object sender, TArgs args)
			{
				var target = _Target == null ? null : _Target.Target;
				if (_Owner == null || (_Target != null && target == null))
					return;
				// With DoNotWrapExceptions, a handler's exception reaches Raise's caller
				// unwrapped, and the handlers after it are not called.
				_Method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, new object[] { sender, args }, null);
			}

			public void Dispose()
			{
				if (_Owner == null)
					return;
				_Owner.Unsubscribe(this);
				_Owner = null;
			}
		}
	}
}
