/*
 * Collection panel for quest tasks that closes on any tap. While it is shown, it subscribes to
 * FingerGestures events and switches message sending off on the camera's hold, long-press, tap,
 * finger-up and finger-down recognizers. ViewDidDisappear unsubscribes and switches them back on,
 * so the two hooks must run in pairs.
 */
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Unity.Views;
using Cirrious.CrossCore.WeakSubscription;
using EvdaFen.Simulation;
using BrineTor.Models;
using BrineTor.ViewModels;
using EvdaFen.MvvmCross.ViewModels;

[MvxUnityView("Views/UI/QuestTaskPanelView")]
public class QuestTaskPanelView : BaseCollectionViewController<QuestTaskPanelViewModel>
{
	protected override void ViewDidLoad ()
	{ 
		base.ViewDidLoad ();
		var bindSet = this.CreateBindingSet<QuestTaskPanelView, QuestTaskPanelViewModel>();
		bindSet.Apply (); 
	}

	void OnGestureEvent(Gesture gesture)
	{
		if (gesture is TapGesture) 
		{ 
			// Any tap, wherever it lands, runs CloseCommand.
			ViewModel.CloseCommand.Execute ();
		}
	}

	public override void ViewDidAppear (bool animated)
	{
		base.ViewDidAppear (animated);

		// fitting gesture event
		FingerGestures.OnGestureEvent += OnGestureEvent;
		// DragRecognizer is not in this list, unlike in the pet order panel, so its setting is
		// left as it was.
		CameraController.Instance.GetComponent<HoldPressRecognizer> ().UseSendMessage = false;
		CameraController.Instance.GetComponent<LongPressRecognizer> ().UseSendMessage = false;
		CameraController.Instance.GetComponent<TapRecognizer> ().UseSendMessage = false;
		CameraController.Instance.GetComponent<FingerUpDetector> ().UseSendMessage = false;
		CameraController.Instance.GetComponent<FingerDownDetector> ().UseSendMessage = false; 
	}

	public override void ViewDidDisappear(bool animated)
	{
		base.ViewDidDisappear (animated);
		// fitting gesture event
		FingerGestures.OnGestureEvent -= OnGestureEvent;
		CameraController.Instance.GetComponent<HoldPressRecognizer> ().UseSendMessage = true;
		CameraController.Instance.GetComponent<LongPressRecognizer> ().UseSendMessage = true;
		CameraController.Instance.GetComponent<TapRecognizer> ().UseSendMessage = true;
		CameraController.Instance.GetComponent<FingerUpDetector> ().UseSendMessage = true;
		CameraController.Instance.GetComponent<FingerDownDetector> ().UseSendMessage = true;
	}
}
