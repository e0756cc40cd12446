/*
 * Gives view models lazily resolved services, message subscriptions and other disposables held in
 * two lists, and closing through a cached command. The two lists are kept apart: RemoveDisposable
 * and ClearDisposables touch only the disposables, while Clear and Dispose let go of both.
 */
using System;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.MvvmCross.Plugins.UserInteraction;
using Cirrious.MvvmCross.Unity.Views.Presenters;
using Cirrious.MvvmCross.ViewModels;

namespace EvdaFen.MvvmCross.ViewModels
{
	/// <summary>
	/// Base of the studio's view models: messages subscribed for as long as the view model lives, disposables it lets go of
	/// when cleared, navigation by instance, and closing.
	/// </summary>
	public abstract class BaseViewModel : MvxViewModel, IDisposable
	{
		private readonly DisposableList _Disposables = new DisposableList();
		/// <summary>
		/// Holds the tokens added by Subscribe; clearing this list disposes them, which ends the
		/// subscriptions.
		/// </summary>
		private readonly DisposableList _SubscriptionTokens = new DisposableList();
		private IMvxMessenger _Messenger;
		private IMvxUserInteraction _UserInteraction;
		private IMvxCommand _CloseCommand;

		#region Services

		protected IMvxMessenger Messenger
		{
			// Resolved on first use and cached, so the messenger must be registered before a view
			// model first subscribes or publishes.
			get { return _Messenger ?? (_Messenger = Mvx.Resolve<IMvxMessenger>()); }
		}

		protected IMvxUserInteraction UserInteraction
		{
			get { return _UserInteraction ?? (_UserInteraction = Mvx.Resolve<IMvxUserInteraction>()); }
		}

		#endregion

		public virtual void Init()
		{
		}

		#region Messages

		protected MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, string tag = null) where TMessage : MvxMessage
		{
			// Delivery runs on the main thread. The messenger holds the action by weak reference,
			// and the token is kept in the list so that Clear or Dispose ends the subscription.
			var token = Messenger.SubscribeOnMainThread(deliveryAction, MvxReference.Weak, tag);
			_SubscriptionTokens.Add(token);
			return token;
		}

		protected void Publish<TMessage>(TMessage message) where TMessage : MvxMessage
		{
			Messenger.Publish(message);
		}

		#endregion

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

		public virtual void RegisterDisposables()
		{
		}

		/// <summary>
		/// Lets go of the message subscriptions and the disposables.
		/// </summary>
		protected void Clear()
		{
			_SubscriptionTokens.Clear();
			_Disposables.Clear();
		}

		#endregion

		#region Navigation

		/// <summary>
		/// The view model shown on top of the UI.
		/// </summary>
		public IMvxViewModel GetVisibleViewModel()
		{
			IMvxUnityViewPresenter presenter;
			// Null when no Unity view presenter is registered.
			return Mvx.TryResolve(out presenter) ? presenter.CurrentViewModel : null;
		}

		protected bool ShowViewModel(IMvxViewModel viewModel)
		{
			return ShowViewModel(new MvxViewModelInstanceRequest(viewModel));
		}

		public IMvxCommand CloseCommand
		{
			// Built once, on first read. It closes through DoClose, so a subclass that overrides
			// DoClose changes what this command does.
			get { return _CloseCommand ?? (_CloseCommand = new MvxCommand(() => DoClose())); }
		}

		protected virtual bool DoClose()
		{
			return Close(this);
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
				Clear();
			}
		}
	}
}
