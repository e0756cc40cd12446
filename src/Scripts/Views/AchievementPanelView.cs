/*
 * Shows the achievement list panel. ViewDidLoad binds the list to AchievementList and the close
 * button to CloseCommand. While the panel is visible, a tap reported through FingerGestures closes
 * it, and the camera controller's recognizers stop sending messages into the scene.
 * ViewDidDisappear undoes both. On appearing, the panel can spring-scroll to a target row chosen
 * by the view model.
 */
using UnityEngine;
using UIKit;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Unity.Views;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Binding.Unity.Views;
using EvdaFen.Simulation;

[MvxUnityView ("Views/UI/AchievementPanelView")]
public class AchievementPanelView : BaseCollectionViewController<AchievementPanelViewModel>
{
	public UIButton CloseButton;

	public UICollectionView AchievementItemList;

	public UIScrollView AchievementScrollView;

	public AchievementPanelView():
    base()
    {
    }

	protected override void ViewDidLoad ()
	{
		base.ViewDidLoad();
		
		var set = this.CreateBindingSet<AchievementPanelView, AchievementPanelViewModel>();
		
		// The collection view source is bound to the view model's AchievementList, so rows follow
		// changes to that list.
		var collectionViewSource = new MvxCollectionViewSource (AchievementItemList);
		AchievementItemList.Source = collectionViewSource;
		
		set.Bind (collectionViewSource).To (vm => vm.AchievementList);

		set.Bind (CloseButton).To (vm => vm.CloseCommand);

		set.Apply ();
	}

	/// <summary>
	/// Any tap gesture raised through the global FingerGestures event executes CloseCommand with a
	/// null parameter.
	/// </summary>
	void OnGestureEvent (Gesture gesture)
	{
		var tap = gesture as TapGesture;
		if (tap != null) {
			ViewModel.CloseCommand.Execute(null);
		}
	}

	public override void ViewDidAppear (bool animated)
	{
		base.ViewDidAppear (animated);

		// The subscription is added here and removed in ViewDidDisappear. Keeping that pairing
		// stops taps from closing a panel that is already hidden.
		FingerGestures.OnGestureEvent += OnGestureEvent;

		// Turning off UseSendMessage on the camera recognizers keeps gestures from reaching scene
		// objects while the panel is open. ViewDidDisappear turns each one back on.
		CameraController.Instance.GetComponent<DragRecognizer> ().UseSendMessage = false;
		CameraController.Instance.GetComponent<HoldPressRecognizer> ().UseSendMessage = false;
		CameraController.Instance.GetComponent<LongPressRecognizer> ().UseSendMessage = false;
		CameraController.Instance.GetComponent<TapRecognizer> ().UseSendMessage = false;
		CameraController.Instance.GetComponent<FingerUpDetector> ().UseSendMessage = false;
		CameraController.Instance.GetComponent<FingerDownDetector> ().UseSendMessage = false;
	
		if (ViewModel.IsFoundTarget) {
			// Scrolls to row ScrollTarget with spring strength 8. With ScrollTarget 3 and
			// cellHeight 120, the target y is 360.
			SpringPanel.Begin (AchievementScrollView.gameObject, new Vector3(0.0f, ViewModel.ScrollTarget * AchievementItemList.Grid.cellHeight, 0.0f), 8f);
		}
	}

	public override void ViewDidDisappear (bool animated)
	{
		base.ViewDidDisappear (animated);
		
		FingerGestures.OnGestureEvent -= OnGestureEvent;
		
		CameraController.Instance.GetComponent<DragRecognizer> ().UseSendMessage = true;
		CameraController.Instance.GetComponent<HoldPressRecognizer> ().UseSendMessage = true;
		CameraController.Instance.GetComponent<LongPressRecognizer> ().UseSendMessage = true;
		CameraController.Instance.GetComponent<TapRecognizer> ().UseSendMessage = true;
		CameraController.Instance.GetComponent<FingerUpDetector> ().UseSendMessage = true;
		CameraController.Instance.GetComponent<FingerDownDetector> ().UseSendMessage = true;
	}
}
