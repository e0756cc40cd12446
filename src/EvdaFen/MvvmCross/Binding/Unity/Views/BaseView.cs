using System;
using Cirrious.CrossCore.Core;
using Cirrious.MvvmCross.Binding.BindingContext;
using UnityEngine;

namespace EvdaFen.MvvmCross.Binding.Unity.Views
{
	/// <summary>
	/// A view bound to its data context (popovers and info views spawned for an item): what it subscribes to is registered
	/// for the current data context and cleared before the next.
	/// </summary>
	public abstract class BaseView : MonoBehaviour, IMvxBindingContextOwner, IMvxDataConsumer, IDisposable
	{
		private readonly DisposableList _Disposables = new DisposableList();
		/// <summary>
		/// The view has its own binding context from construction, so DataContext can be set before
		/// Awake.
		/// </summary>
		private IMvxBindingContext _BindingContext = new MvxBindingContext();

		public IMvxBindingContext BindingContext
		{
			get { return _BindingContext; }
			set { _BindingContext = value; }
		}

		public object DataContext
		{
			get { return BindingContext.DataContext; }
			set
			{
				// The old data context's disposables are released before the new context is set,
				// so old subscriptions never see the new one.
				ClearDisposables();
				BindingContext.DataContext = value;
			}
		}

		protected virtual void Awake()
		{
		}

		protected virtual void OnDestroy()
		{
			// When Unity destroys the object, the view is disposed: its disposables and all its
			// bindings are cleared.
			Dispose();
		}

		#region Disposables

		public void AddDisposable(IDisposable disposable)
		{
			_Disposables.Add(disposable);
		}

		public void ClearDisposables()
		{
			_Disposables.Clear();
		}

		/// <summary>
		/// Override to add subscriptions through AddDisposable; they last until the data context
		/// changes or the view is disposed.
		/// </summary>
		public virtual void RegisterDisposables()
		{
		}

		#endregion

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				ClearDisposables();
				BindingContext.ClearAllBindings();
			}
		}
	}
}
