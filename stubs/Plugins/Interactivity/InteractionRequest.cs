// Stand-in for System.Windows.Interactivity and Prism's interaction requests (not available for this build): a view model raises a request, a trigger attached to it by binding answers it.
using System;

namespace System.Windows.Interactivity
{
	public class Notification
	{
	}

	public class InteractionRequestedEventArgs : EventArgs
	{
		public InteractionRequestedEventArgs(Notification context, Action callback)
		{
			Context = context;
			Callback = callback;
		}

		public Notification Context { get; private set; }
		public Action Callback { get; private set; }
	}

	public interface IInteractionRequest
	{
		event EventHandler<InteractionRequestedEventArgs> Raised;
	}

	public class InteractionRequest<T> : IInteractionRequest where T : Notification
	{
		public event EventHandler<InteractionRequestedEventArgs> Raised;

		public void Raise(T context, Action<T> callback)
		{
			var handler = Raised;
			if (handler != null)
				handler(this, new InteractionRequestedEventArgs(context, () => { if (callback != null) callback(context); }));
		}
	}

	// Listens to the bound request; no trigger actions exist here, so a raised interaction ends at once.
	public class InteractionRequestTrigger
	{
		private IInteractionRequest _request;

		public void Attach(IInteractionRequest request)
		{
			Detach();
			_request = request;
			_request.Raised += OnRaised;
		}

		public void Detach()
		{
			if (_request == null) return;
			_request.Raised -= OnRaised;
			_request = null;
		}

		private void OnRaised(object sender, InteractionRequestedEventArgs e)
		{
			e.Callback();
		}
	}
}
