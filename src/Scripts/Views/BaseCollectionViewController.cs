/*
 * Base for collection view controllers bound to an MvvmCross view model of type T, held as the
 * binding context's data context. Awake installs the custom transitioning delegate, and
 * ViewWillLoad calls the OnViewCreate extension before the view loads. Disposing clears the held
 * disposables, then all bindings, then disposes the view model if it is disposable.
 */
using System;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.MvvmCross.Unity.Views;
using Cirrious.MvvmCross.ViewModels;
using Cirrious.MvvmCross.Views;
using EvdaFen.MvvmCross;
using UIKit;

/// <summary>
/// A collection view controller bound to its view model, which it loads from its request before its view loads and disposes when it goes.
/// </summary>
public abstract class BaseCollectionViewController<T> : UICollectionViewController, IMvxUnityView, IMvxBindingContextOwner where T : class, IMvxViewModel
{
	/// <summary>
	/// Disposables kept for the controller's lifetime and cleared when it is disposed.
	/// </summary>
	private readonly DisposableList _Disposables = new DisposableList();
	private IMvxBindingContext _BindingContext = new MvxBindingContext();

	public IMvxBindingContext BindingContext
	{
		get { return _BindingContext; }
		set { _BindingContext = value; }
	}

	public MvxViewModelRequest Request { get; set; }

	public object DataContext
	{
		get { return BindingContext.DataContext; }
		set { BindingContext.DataContext = value; }
	}

	public T ViewModel
	{
		// This is null when the data context is not a T.
		get { return DataContext as T; }
		set { DataContext = value; }
	}

	IMvxViewModel IMvxView.ViewModel
	{
		get { return ViewModel; }
		// The cast throws for a view model that is not a T.
		set { ViewModel = (T)value; }
	}

	protected override void Awake()
	{
		base.Awake();
		TransitioningDelegate = new BaseViewControllerTransitioningDelegate();
	}

	protected override void ViewWillLoad()
	{
		base.ViewWillLoad();
		this.OnViewCreate();
	}

	protected void Publish<TMessage>(TMessage message) where TMessage : MvxMessage
	{
		Mvx.Resolve<IMvxMessenger>().Publish(message);
	}

	public void AddDisposable(IDisposable disposable)
	{
		_Disposables.Add(disposable);
	}

	public void RemoveDisposable(IDisposable disposable)
	{
		_Disposables.Remove(disposable);
	}

	public void ClearDisposables()
	{
		_Disposables.Clear();
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			// Order: own disposables first, then the bindings, and only then the view model they
			// read from is disposed.
			ClearDisposables();
			BindingContext.ClearAllBindings();
			var viewModel = ViewModel as IDisposable;
			if (viewModel != null)
			{
				viewModel.Dispose();
			}
		}
		base.Dispose(disposing);
	}
}
