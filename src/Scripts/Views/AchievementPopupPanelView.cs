/*
 * Shows a popup for one achievement. The popup copies the achievement's icon, name and description
 * into the view, and the okay button is bound to OkayClickCommand. Before it appears, the content
 * is hidden and the Spine animation is reset and deactivated. After it appears, the "appear"
 * animation plays once, then loops "idle" while the content fades in. While the popup is visible,
 * the camera controller's press, tap and finger recognizers stop sending messages.
 * ViewDidDisappear switches them back on.
 */
using UnityEngine;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Unity.Views;
using Cirrious.CrossCore;
using Cirrious.CrossCore.WeakSubscription;
using Cirrious.MvvmCross.Binding.Unity.Views;
using Spine;
using DG.Tweening;
using System.ComponentModel;
using EvdaFen.Simulation;

[MvxUnityView ("Views/UI/AchievementPopupPanelView")]
public class AchievementPopupPanelView : BaseCollectionViewController<AchievementPopupPanelViewModel>
{
	public UIButton OkayButton;

	public SkeletonAnimation PanelAnimation;

	public UISprite Icon;

	public UIWidget Widget;
	
	public UILabel Title, Information;

	public AchievementPopupPanelView():
    base()
    {
    }

	protected override void ViewDidLoad ()
	{
		base.ViewDidLoad();
		
		var set = this.CreateBindingSet<AchievementPopupPanelView, AchievementPopupPanelViewModel>();
		
		set.Bind (OkayButton).To (vm => vm.OkayClickCommand);
		
		set.Apply ();

		// The weak subscription fires only on later changes, so an object that is already set is
		// drawn right away with the call below.
		AddDisposable(ViewModel.WeakSubscribe(()=>ViewModel.UserAchievementObject, (a,c)=>OnUserAchievementObjectUpdated()));

		if (ViewModel.UserAchievementObject != null)
			OnUserAchievementObjectUpdated();

	}

	public void OnUserAchievementObjectUpdated(){
		Icon.spriteName = ViewModel.UserAchievementObject.IconPath;
		Title.text = ViewModel.UserAchievementObject.Name;
		Information.text = ViewModel.UserAchievementObject.Description;
	}

	public override void ViewWillAppear (bool animated)
	{
		base.ViewWillAppear (animated);

		// Hides the content and resets the Spine skeleton before each appearance, so the intro can
		// replay from the start.
		Widget.alpha = 0f;

		PanelAnimation.Reset ();

		PanelAnimation.gameObject.SetActive (false);
	}

	public override void ViewDidAppear (bool animated)
	{
		base.ViewDidAppear (animated);
			
		// DragRecognizer is not switched off here, so drags still send messages while the popup is
		// open.
		CameraController.Instance.GetComponent<HoldPressRecognizer> ().UseSendMessage = false;
		CameraController.Instance.GetComponent<LongPressRecognizer> ().UseSendMessage = false;
		CameraController.Instance.GetComponent<TapRecognizer> ().UseSendMessage = false;
		CameraController.Instance.GetComponent<FingerUpDetector> ().UseSendMessage = false;
		CameraController.Instance.GetComponent<FingerDownDetector> ().UseSendMessage = false;

		PanelAnimation.gameObject.SetActive (true);

		// The Complete handler belongs to the "appear" entry on track 1. When that entry finishes,
		// track 1 switches to a looping "idle" and Widget fades to full alpha over 0.15 s.
		PanelAnimation.state.SetAnimation (1, "appear", false).Complete += (Spine.AnimationState s, int i, int l) => {

			PanelAnimation.state.SetAnimation (1, "idle", true);

			DOTween.To(()=> Widget.alpha, x=> Widget.alpha = x, 1f, 0.15f);

		};
	}

	public override void ViewWillDisappear (bool animated)
	{
		base.ViewWillDisappear (animated);
	}

	public override void ViewDidDisappear (bool animated)
	{
		base.ViewDidDisappear (animated);
		
		// Restores the five recognizers that were switched off in ViewDidAppear.
		CameraController.Instance.GetComponent<HoldPressRecognizer> ().UseSendMessage = true;
		CameraController.Instance.GetComponent<LongPressRecognizer> ().UseSendMessage = true;
		CameraController.Instance.GetComponent<TapRecognizer> ().UseSendMessage = true;
		CameraController.Instance.GetComponent<FingerUpDetector> ().UseSendMessage = true;
		CameraController.Instance.GetComponent<FingerDownDetector> ().UseSendMessage = true;
	}
}
