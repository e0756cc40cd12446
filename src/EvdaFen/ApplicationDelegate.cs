using Cirrious.MvvmCross.Unity.Platform;
using EvdaFen.Threading;
using UnityEngine;

namespace EvdaFen
{
	/// <summary>
	/// The scene object that starts and runs the application: its lifecycle messages, and each frame
	/// the tasks queued for the main thread.
	/// </summary>
	public abstract class ApplicationDelegate : MonoBehaviour, IMvxApplicationDelegate
	{
		public abstract ApplicationDetails CurrentApplicationDetails { get; }

		#region Lifecycle

		protected virtual void Awake()
		{
			EvdaFenDebugTrace.TaggedTrace(GetType().Name, "Awake");
			// The clock is reset and tasks queued earlier are dropped, so nothing from before this
			// Awake runs afterwards.
			GameTime.Reset();
			UIThreadDispatcher.Instance.Clear();
		}

		protected virtual void Start()
		{
			EvdaFenDebugTrace.TaggedTrace(GetType().Name, "Start");
		}

		void Update()
		{
			// Runs the queued main-thread tasks once per frame. Actions that
			// MvxUnityMainThreadDispatcher receives from other threads wait for this call.
			UIThreadDispatcher.Instance.Update();
		}

		protected virtual void OnApplicationFocus(bool focusStatus)
		{
			EvdaFenDebugTrace.TaggedTrace(GetType().Name, "OnApplicationFocus {0}", focusStatus);
		}

		protected virtual void OnApplicationPause(bool pause)
		{
			EvdaFenDebugTrace.TaggedTrace(GetType().Name, "OnApplicationPause {0}", pause);
		}

		protected virtual void OnApplicationQuit()
		{
			EvdaFenDebugTrace.TaggedTrace(GetType().Name, "OnApplicationQuit");
		}

		#endregion
	}
}
