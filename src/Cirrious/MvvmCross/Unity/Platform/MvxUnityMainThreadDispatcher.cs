using System;
using System.Threading;
using Cirrious.CrossCore.Core;
using EvdaFen.Threading;

namespace Cirrious.MvvmCross.Unity.Platform
{
	/// <summary>
	/// Unity runs everything on one thread: an action asked for on it runs at once, one from another thread waits for the next frame.
	/// </summary>
	public class MvxUnityMainThreadDispatcher : MvxMainThreadDispatcher
	{
		/// <summary>
		/// Read when the dispatcher is constructed, so it must be constructed on the main thread.
		/// </summary>
		private readonly int _mainThreadId = Thread.CurrentThread.ManagedThreadId;

		public override bool RequestMainThreadAction(Action action)
		{
			if (Thread.CurrentThread.ManagedThreadId == _mainThreadId)
			{
				ExceptionMaskedAction(action);
			}
			else
			{
				UIThreadDispatcher.Instance.EnqueueOnMainThread(() => ExceptionMaskedAction(action));
			}
			// Always true: a queued action is accepted but not yet run.
			return true;
		}
	}
}
