/*
 * Guest order panel that lets the player serve or reject a guest's requested item. ViewDidLoad
 * binds labels, icon and glow to the guest and user data, and binds the name only for
 * "unique_guest" characters. On appearing, the camera is tweened closer to the guest and the panel
 * fades in. Camera gesture recognizers stop sending messages, and drag, item info and drop
 * handlers are registered. ViewDidDisappear undoes each of those registrations, so the two methods
 * must stay paired. Dropping the item icon serves the order, dropping the reject button rejects
 * it, and any tap closes the panel.
 */
using System;
using System.Linq;
using EvdaFen.Simulation;
using BrineTor.ViewModels;
using Cirrious.CrossCore.Converters;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Unity.Views;
using DG.Tweening;
using BrineTor.Models;
using UnityEngine;

[MvxUnityView("Views/UI/GuestItemOrderPanelView")]
public class GuestItemOrderPanelView : BaseViewController<GuestItemOrderPanelViewModel>
{
    public UIPanel GuestItemOrderPanel;
    public UILabel GuestNameLabel;
    public UILabel UserCoinLabel;
    public UILabel UserGemLabel;
    public UISprite ItemIcon;
    public GameObject Glow;
    public UIButton RejectButton;
    public UIButton CloseButton;
    public UILabel ItemOrderCoinLabel;
    public UILabel ItemOrderXpLabel;
    public UILabel ItemQuantity;
    public GameObject SelectionArea;

    /// <summary>
    /// Camera move toward the guest; its own final callback kills it and sets this field back to
    /// null.
    /// </summary>
    private Sequence _sequence;

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void ViewDidLoad()
    {
        base.ViewDidLoad();

        var bindings = this.CreateBindingSet<GuestItemOrderPanelView, GuestItemOrderPanelViewModel>();
        bindings.Bind(this.Glow).To(vm => vm.UserCharacterObject.HasDesireItem);
        bindings.Bind(this.CloseButton).To(vm => vm.CloseCommand);
        // The "{0}" format turns the numeric coin, gem and quantity values into label text.
        bindings.Bind(this.UserCoinLabel).To(vm => vm.UserDataObject.UserCoin).WithConversion(Converters.StringFormat, "{0}");
        bindings.Bind(this.UserGemLabel).To(vm => vm.UserDataObject.UserGem).WithConversion(Converters.StringFormat, "{0}");
        bindings.Bind(this.ItemQuantity).To(vm => vm.UserItemQuantity).WithConversion(Converters.StringFormat, "{0}");
        bindings.Bind(this.ItemIcon).To(vm => vm.UserCharacterObject.DesireItemIcon);
        bindings.Bind(this.ItemOrderCoinLabel).To(vm => vm.UserCharacterObject.ItemOrderCoin);
        bindings.Bind(this.ItemOrderXpLabel).To(vm => vm.UserCharacterObject.ItemOrderXp);
        // The XP label's parent object is bound through GreaterThan 0, so an ItemOrderXp of 0
        // binds false and a positive value binds true.
        bindings.Bind(this.ItemOrderXpLabel.transform.parent.gameObject).To(vm => vm.UserCharacterObject.ItemOrderXp).WithConversion(Converters.GreaterThan, 0);

        // Other character types get no name binding, so GuestNameLabel keeps whatever text it
        // already has.
        if (ViewModel.UserCharacterObject.CharacterType == "unique_guest") {
            bindings.Bind(this.GuestNameLabel).To(vm => vm.UserCharacterObject.CharacterName);
        }
        bindings.Apply();
    }

    /// <summary>
    /// Only called while subscribed, from ViewDidAppear to ViewDidDisappear; any tap gesture closes
    /// the panel.
    /// </summary>
    void OnGestureEvent(Gesture gesture)
    {
        if (gesture is TapGesture)
        {
            this.ViewModel.CloseCommand.Execute(null);
        }
    }

    public override void ViewWillAppear(bool animated) {
        // Alpha is zeroed before the base call so the panel stays invisible until the fade in
        // ViewDidAppear.
        GuestItemOrderPanel.alpha = 0;
        base.ViewWillAppear(animated);
        // Only zooms in: a distance of 250 is tweened to 180 over 0.4s, while 150 is left alone.
        if (CameraController.Instance.IdealDistance > 180f)
        {
            DOTween.To(() => {
                return CameraController.Instance.IdealDistance;
            }, x => {
                CameraController.Instance.IdealDistance = x;
            }, 180f, 0.4f).SetEase(Ease.OutCubic);
        }
        this._sequence = DOTween.Sequence();
        this._sequence.Append(DOTween.To(() => {
            return CameraController.Instance.IdealPosition;
        }, x => {
            CameraController.Instance.IdealPosition = x;
        }, ViewModel.UserCharacterObject.Position - new Vector3(1f, 0, 1f), 0.4f));
        this._sequence.AppendCallback(() =>
        {
            this._sequence.Kill(false);
            this._sequence = null;
        });
        this._sequence.Play();
    }

    public override void ViewDidAppear(bool animated)
    {
        base.ViewDidAppear(animated);

        // Must be matched by the removal in ViewDidDisappear, or taps would keep reaching this
        // handler after the panel is gone.
        FingerGestures.OnGestureEvent += this.OnGestureEvent;

        // Disable all the inputs.
        CameraController.Instance.GetComponent<DragRecognizer>().UseSendMessage = false;
        CameraController.Instance.GetComponent<HoldPressRecognizer>().UseSendMessage = false;
        CameraController.Instance.GetComponent<LongPressRecognizer>().UseSendMessage = false;
        CameraController.Instance.GetComponent<TapRecognizer>().UseSendMessage = false;
        CameraController.Instance.GetComponent<FingerUpDetector>().UseSendMessage = false;
        CameraController.Instance.GetComponent<FingerDownDetector>().UseSendMessage = false;

        // Fades the panel in over 0.3s, from the zero alpha set in ViewWillAppear.
        DOTween.To(() => {
            return GuestItemOrderPanel.alpha;
        }, x => {
            GuestItemOrderPanel.alpha = x;
        }, 1f, 0.3f);

        // Each Register here has a matching Resign in ViewDidDisappear.
        DragArrowBehaviour.Register(this.ItemIcon.gameObject);
        DragArrowBehaviour.Register(this.RejectButton.gameObject);
        ItemInfoBehaviour.Register(this.ItemIcon.gameObject, ViewModel.UserItemObject.ItemType, ViewModel.UserItemObject.CraftPeriod.ToString(), ViewModel.RequirementStructureIcon);
        // Drops on SelectionArea go to OnDrop, which decides the action by which object was
        // dropped.
        UIEventListener.Get(this.SelectionArea.gameObject).onDrop += OnDrop;

        // If the OpenServingSpot1 tutorial step is running, opening this panel completes it, and
        // CheckStartTutorial is then asked to start any following step.
        if (this.ViewModel.UserDataService.IsTutorialStarted("OpenServingSpot1")) {
            this.ViewModel.UserDataService.FinishTutorial("OpenServingSpot1");
            this.ViewModel.UserDataService.CheckStartTutorial();
        }
    }

    public override void ViewWillDisappear(bool animated)
    {
        base.ViewWillDisappear(animated);
        // Starts a 0.3s fade out; nothing here waits for it to finish.
        DOTween.To(() => {
            return GuestItemOrderPanel.alpha;
        }, x => {
            GuestItemOrderPanel.alpha = x;
        }, 0f, 0.3f);
    }

    public override void ViewDidDisappear(bool animated)
    {
        base.ViewDidDisappear(animated);
        FingerGestures.OnGestureEvent -= this.OnGestureEvent;

        // Enable all the inputs.
        CameraController.Instance.GetComponent<DragRecognizer>().UseSendMessage = true;
        CameraController.Instance.GetComponent<HoldPressRecognizer>().UseSendMessage = true;
        CameraController.Instance.GetComponent<LongPressRecognizer>().UseSendMessage = true;
        CameraController.Instance.GetComponent<TapRecognizer>().UseSendMessage = true;
        CameraController.Instance.GetComponent<FingerUpDetector>().UseSendMessage = true;
        CameraController.Instance.GetComponent<FingerDownDetector>().UseSendMessage = true;

        DragArrowBehaviour.Resign(this.ItemIcon.gameObject);
        DragArrowBehaviour.Resign(this.RejectButton.gameObject);
        ItemInfoBehaviour.Resign(this.ItemIcon.gameObject);
        UIEventListener.Get(this.SelectionArea.gameObject).onDrop -= OnDrop;
    }

    /// <summary>
    /// The second argument is compared against the two draggable objects: the icon runs
    /// ServeCommand, the reject button runs RejectCommand, and anything else does nothing.
    /// </summary>
    void OnDrop(GameObject self, GameObject target) {
        if (target.Equals(this.ItemIcon.gameObject)) {
            ViewModel.ServeCommand.Execute(null);
        }
        else if (target.Equals(this.RejectButton.gameObject)) {
            ViewModel.RejectCommand.Execute(null);
        }
    }
}
