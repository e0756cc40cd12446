/*
 * Drives a pet's item-order panel. MvvmCross bindings fill the labels, the item icon and the glow
 * from the view model. ViewWillAppear hides the panel and tweens the camera toward the pet.
 * ViewDidAppear fades the panel in and hooks up gestures, drag arrows, item info and the drop
 * target, and ViewDidDisappear undoes each of those hooks, so the two must run in pairs. A tap
 * anywhere closes the panel, and dropping the item icon on the selection area serves the item.
 */
using System;
using UnityEngine;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Unity.Views;
using Cirrious.CrossCore.WeakSubscription;
using DG.Tweening;
using EvdaFen.Simulation;
using BrineTor.Models;
using BrineTor.ViewModels;
using EvdaFen.MvvmCross.ViewModels;

[MvxUnityView("Views/UI/PetItemOrderPanelView")]
public class PetItemOrderPanelView : BaseViewController<PetItemOrderPanelViewModel>
{
	public UIPanel PetItemOrderPanel;
	public UILabel PetNameLabel;
	public UILabel UserCoinLabel;
	public UILabel UserGemLabel;
	public UISprite ItemIcon;
	public GameObject Glow;
	public UIButton CloseButton;
	public GameObject SelectionArea;

	/// <summary>
	/// Camera-move sequence built in ViewWillAppear; it kills itself and clears this field once the
	/// move completes.
	/// </summary>
	private Sequence _sequence;

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void ViewDidLoad()
	{
		base.ViewDidLoad ();

		var bindSet = this.CreateBindingSet<PetItemOrderPanelView, PetItemOrderPanelViewModel>();

		// Glow follows HasDesireItem; the coin and gem counts pass through the string-format
		// converter with "{0}" to become label text.
		bindSet.Bind<GameObject> (Glow).To (vm => vm.UserCharacterObject.HasDesireItem);
		bindSet.Bind(CloseButton).To((vm) => vm.CloseCommand); 

		bindSet.Bind<UILabel> (UserCoinLabel).To (vm => vm.UserDataObject.UserCoin).WithConversion (Converters.StringFormat, "{0}");  
		bindSet.Bind<UILabel> (UserGemLabel).To (vm => vm.UserDataObject.UserGem).WithConversion (Converters.StringFormat, "{0}");  

		bindSet.Bind (ItemIcon).To (vm => vm.UserCharacterObject.DesireItemIcon); 
		bindSet.Bind<UILabel> (PetNameLabel).To (vm => vm.UserCharacterObject.CharacterName); // 设置文字

		bindSet.Apply ();
	}

	void OnGestureEvent(Gesture gesture)
	{
		if (gesture is TapGesture) 
		{ 
			ViewModel.CloseCommand.Execute ();
		}
	}

	public override void ViewWillAppear (bool animated)
	{

		// Alpha goes to 0 before the base call so the panel starts invisible and ViewDidAppear can
		// fade it up to 1.
		PetItemOrderPanel.alpha = 0f;
		base.ViewWillAppear (animated);


		// Zooms in only: a distance of 250 tweens down to 180 over 0.4 s, while 150 is left
		// unchanged.
		if (CameraController.Instance.IdealDistance > 180f) {
			
			(DOTween.To(() => CameraController.Instance.IdealDistance, x => CameraController.Instance.IdealDistance = x,180f, 0.4f))
				.SetEase (Ease.OutCubic);

		} 

		_sequence = DOTween.Sequence ();
		// Moves the camera target to a point offset from the pet, e.g. a pet at (5,0,8) gives
		// (4,0,7).
		_sequence.Append(DOTween.To(() => CameraController.Instance.IdealPosition, x => CameraController.Instance.IdealPosition = x, ViewModel.UserCharacterObject.Position - (new Vector3(1,0,1)), 0.4f ));

		_sequence.AppendCallback(() => {
			_sequence.Kill();
			_sequence = null;
		}); 	
		_sequence.Play ();
	}

	public override void ViewDidAppear (bool animated)
	{
		base.ViewDidAppear (animated);

		// fitting gesture event
		FingerGestures.OnGestureEvent += OnGestureEvent;
		// Switches message sending off on the camera's recognizers while the panel is shown, so
		// gestures are handled through OnGestureEvent instead; ViewDidDisappear switches each one
		// back on.
		CameraController.Instance.GetComponent<DragRecognizer> ().UseSendMessage = false;
		CameraController.Instance.GetComponent<HoldPressRecognizer> ().UseSendMessage = false;
		CameraController.Instance.GetComponent<LongPressRecognizer> ().UseSendMessage = false;
		CameraController.Instance.GetComponent<TapRecognizer> ().UseSendMessage = false;
		CameraController.Instance.GetComponent<FingerUpDetector> ().UseSendMessage = false;
		CameraController.Instance.GetComponent<FingerDownDetector> ().UseSendMessage = false;

		// Animate show PetItemOrderPanel
		DOTween.To(() => PetItemOrderPanel.alpha, x => PetItemOrderPanel.alpha = x,1f, 0.3f);

		// Registered here and resigned in ViewDidDisappear, matching the gesture hooks, so every
		// hook added on appear is removed on disappear.
		DragArrowBehaviour.Register (ItemIcon.gameObject);
		ItemInfoBehaviour.Register (ItemIcon.gameObject, "Get From", ViewModel.UserItemObject.CraftPeriod.ToString (), ViewModel.RequirementStructureIcon, false);
		UIEventListener.Get(SelectionArea.gameObject).onDrop += OnDrop;
	}

	public override void ViewWillDisappear(bool animated)
	{
		base.ViewWillDisappear (animated);
		DOTween.To (() => PetItemOrderPanel.alpha, x => PetItemOrderPanel.alpha = x, 0f, 0.3f);
	}

	public override void ViewDidDisappear(bool animated)
	{
		base.ViewDidDisappear (animated);
		// fitting gesture event
		FingerGestures.OnGestureEvent -= OnGestureEvent;
		CameraController.Instance.GetComponent<DragRecognizer> ().UseSendMessage = true;
		CameraController.Instance.GetComponent<HoldPressRecognizer> ().UseSendMessage = true;
		CameraController.Instance.GetComponent<LongPressRecognizer> ().UseSendMessage = true;
		CameraController.Instance.GetComponent<TapRecognizer> ().UseSendMessage = true;
		CameraController.Instance.GetComponent<FingerUpDetector> ().UseSendMessage = true;
		CameraController.Instance.GetComponent<FingerDownDetector> ().UseSendMessage = true;

		DragArrowBehaviour.Resign (ItemIcon.gameObject);
		ItemInfoBehaviour.Resign (ItemIcon.gameObject);
		UIEventListener.Get(SelectionArea.gameObject).onDrop -= OnDrop;
	}

	private void OnDrop(GameObject self, GameObject target)
	{
		// Only a drop of the panel's own item icon onto the selection area serves; any other
		// dragged object is ignored.
		if (target.Equals (ItemIcon.gameObject)) 
		{
			ViewModel.ServeCommand.Execute (null);
		}
	}
}
