/*
 * Base for collection view cells bound through an MvvmCross binding context whose data context is
 * the item shown. Besides general disposables, a cell keeps the tokens of the messenger
 * subscriptions it makes with Subscribe, which are delivered on the main thread. Disposing clears
 * the tokens, then the disposables, then all bindings.
 */
using System;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Core;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Plugins.Messenger;
using EvdaFen.MvvmCross;
using UIKit;

/// <summary>
/// A cell of a collection view bound to the item it shows (its data context), with the subscriptions it holds while it lives.
/// </summary>
public abstract class BaseElementView : UICollectionViewCell, IMvxBindingContextOwner, IMvxDataConsumer
{
	private readonly DisposableList _Disposables = new DisposableList();
	/// <summary>
	/// MvxMessenger subscriptions are weak by default, so a subscription lasts while its token is
	/// held here.
	/// </summary>
	private readonly DisposableList _SubscriptionTokens = new DisposableList();
	private IMvxBindingContext _BindingContext = new MvxBindingContext();

	public IMvxBindingContext BindingContext
	{
		get { return _BindingContext; }
		set { _BindingContext = value; }
	}

	public object DataContext
	{
		get { return BindingContext.DataContext; }
		set { BindingContext.DataContext = value; }
	}

	/// <summary>
	/// This property is untyped here; BaseElementView&lt;T&gt; hides it with a typed one.
	/// </summary>
	public object ViewModel
	{
		get { return DataContext; }
		set { DataContext = value; }
	}

	#region Disposables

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

	#endregion

	#region Messages

	protected MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage
	{
		// The delivery action is called on the main thread, so handlers may touch views.
		var token = Mvx.Resolve<IMvxMessenger>().SubscribeOnMainThread(deliveryAction);
		_SubscriptionTokens.Add(token);
		return token;
	}

	protected void Unsubscribe(MvxSubscriptionToken token)
	{
		_SubscriptionTokens.Remove(token);
	}

	protected void Publish<TMessage>(TMessage message) where TMessage : MvxMessage
	{
		Mvx.Resolve<IMvxMessenger>().Publish(message);
	}

	#endregion

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			// Subscriptions go first, so no message arrives while the rest of the cell is torn
			// down.
			_SubscriptionTokens.Clear();
			ClearDisposables();
			BindingContext.ClearAllBindings();
		}
		base.Dispose(disposing);
	}
}
