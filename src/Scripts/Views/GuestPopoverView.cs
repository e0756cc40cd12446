/*
 * Drives a guest's floating popover from its GuestViewModel: a structure-desire icon that pops in,
 * holds and pops out, an item-desire bubble that blinks on a random timer, and an emotion bubble
 * for serving-spot states. Awake wires the item bubble's click and defers binding. Once the
 * binding set is applied, RegisterDisposables subscribes to property changes and syncs the current
 * state. Those changes route through UpdatePopoverUI, which chooses the visible bubble and seeds
 * _itemDesireCountDown. FixedUpdate then consumes that countdown to toggle the item bubble.
 */
using System;
using System.Linq.Expressions;
using UnityEngine;
using Cirrious.MvvmCross.Binding.BindingContext;
using EvdaFen.MvvmCross.Binding.Unity.Views;
using EvdaFen.Misc.UI.Popover;
using Cirrious.CrossCore.WeakSubscription;
using DG.Tweening;

public class GuestPopoverView : CharacterPopoverView {
    public UIButton StructureDesireButton;
    public UISprite StructureIcon;
    public UIButton ItemDesireButton;
    public UISprite ItemIcon;
    public UISprite ItemDesireBackground;
    public GameObject EmotionBubble;
    public UISprite EmotionIcon;

    protected override void Awake() {
        base.Awake();

        // Clicks on the item bubble are forwarded as a tap on the character; OnDestroy removes
        // this same handler.
        UIEventListener.Get(ItemDesireButton.gameObject).onClick += OnCharacterClick;

        // RegisterDisposables runs inside this delegate after Apply, so subscriptions and the
        // initial sync come only after the binding set exists.
        this.DelayBind(delegate {
            var set = this.CreateBindingSet<GuestPopoverView, GuestViewModel>();

            set.Bind(ItemIcon).To(vm => vm.UserCharacterObject.DesireItemIcon);

            set.Apply();

            RegisterDisposables();
        });
    }

    public override void RegisterDisposables() {
        base.RegisterDisposables();

        // Each WeakSubscribe watches one property by expression and returns a handle given to
        // AddDisposable.
        AddDisposable(ViewModel.WeakSubscribe(() => (ViewModel as GuestViewModel).ShowStructureDesire, OnShowStructureDesireChanged));
        AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.ServeItemName, OnServeItemNameChanged));
        AddDisposable(ViewModel.UserCharacterObject.WeakSubscribe(() => ViewModel.UserCharacterObject.ActionType, OnActionTypeChanged));
        AddDisposable(ViewModel.UserCharacterObject.WeakSubscribe(() => ViewModel.UserCharacterObject.DesireServingSpotState, OnDesireServingSpotStateChanged));
        AddDisposable(ViewModel.UserCharacterObject.WeakSubscribe(() => ViewModel.UserCharacterObject.HasDesireItem, OnHasDesireItemChanged));

        // The handlers are called directly once to match the current state, which is why two of
        // them default their arguments to null. UpdatePopoverUI(false) skips the pop animation and
        // seeds a random first delay.
        OnShowStructureDesireChanged();
        OnHasDesireItemChanged();
        UpdatePopoverUI(false);
    }

    private void OnCharacterClick(GameObject go) {
        // The gesture targets the character's own TargetView and reaches ListView through Unity's
        // SendMessage as OnFingerTap, so clicking the bubble acts like tapping the character.
        var gesture = new TapGesture();
        gesture.Selection = TargetView.gameObject;
        ListView.SendMessage("OnFingerTap", gesture);
    }

    protected override void OnDestroy() {
        UIEventListener.Get(ItemDesireButton.gameObject).onClick -= OnCharacterClick;

        base.OnDestroy();
    }

    private void OnShowStructureDesireChanged(object sender = null, System.ComponentModel.PropertyChangedEventArgs e = null) {
        if ((ViewModel as GuestViewModel).ShowStructureDesire) {
            // A facility icon is possible only when DesireFacilityId is positive; Random.Range(0,
            // 2) then yields 0 or 1, an even chance.
            var isFacilityDesire = (ViewModel.UserCharacterObject.DesireFacilityId > 0) ? UnityEngine.Random.Range(0, 2) == 0 : false;
            if (isFacilityDesire) {
                StructureIcon.spriteName = ViewModel.UserCharacterObject.FacilityIconName;
            } else {
                StructureIcon.spriteName = ViewModel.UserCharacterObject.ServingSpotIconName;
            }

            StructureDesireButton.gameObject.SetActive(true);
            StructureDesireButton.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);

            // Grows the button from 0.1 to full scale over 0.2 s, holds 2 s, then shrinks it over
            // 0.2 s. It then clears ShowStructureDesire, which re-enters this handler through the
            // subscription and takes the hide branch, so one cycle lasts about 2.4 s.
            var sequence = DOTween.Sequence();

            sequence.Append(StructureDesireButton.transform.DOScale(1f, 0.2f));

            sequence.AppendInterval(2f);
            sequence.Append(StructureDesireButton.transform.DOScale(0.1f, 0.2f).OnComplete(() => (ViewModel as GuestViewModel).ShowStructureDesire = false));

            sequence.Play();

            UpdatePopoverDepth(Layer.Position);
        } else {
            StructureDesireButton.gameObject.SetActive(false);

            UpdatePopoverDepth(Layer.Hide);
        }
    }

    private void OnServeItemNameChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
        // Plays the spend effect 60 units below Follow for one of the served item, with a callback
        // that executes ServeCommand.
        ViewModel.InteractEffect.SpendItemEffect(Follow.transform, Vector3.down * 60f, ViewModel.ServeItemName, 1, () => (ViewModel as GuestViewModel).ServeCommand.Execute(null));
    }

    protected void OnActionTypeChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
        UpdatePopoverUI(true);
    }

    protected void OnDesireServingSpotStateChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
        UpdatePopoverUI(true);
    }

    private void OnHasDesireItemChanged(object sender = null, System.ComponentModel.PropertyChangedEventArgs e = null) {
        if (ViewModel.UserCharacterObject.HasDesireItem) {
            ItemDesireBackground.spriteName = "guest_want_green_2";
        } else {
            ItemDesireBackground.spriteName = "guest_want_blank_2";
        }
    }

    private void UpdatePopoverUI(bool animate) {
        if (ViewModel.UserCharacterObject.ActionType == "order") {
            // While ordering, any serving-spot state other than present shows as an emotion bubble
            // whose sprite is named by the state string.
            if (ViewModel.UserCharacterObject.DesireServingSpotState != "present") {
                ItemDesireButton.gameObject.SetActive(false);

                EmotionIcon.spriteName = ViewModel.UserCharacterObject.DesireServingSpotState;
                EmotionBubble.SetActive(true);

                if (animate) {
                    EmotionBubble.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
                    EmotionBubble.transform.DOScale(1f, 0.4f).SetEase(Ease.OutBack, 3f);
                }

                UpdatePopoverDepth(Layer.Position);
            } else {
                ItemDesireButton.gameObject.SetActive(false);

                if (animate) {
                    // A zero countdown makes the next FixedUpdate show the bubble at once. On the
                    // initial sync the delay is 1 / fixedDeltaTime ticks per second times an int
                    // from 6 to 15, because the int overload excludes its upper bound. At 0.02 s
                    // per step that gives 300 to 750 ticks.
                    _itemDesireCountDown = 0;
                } else {
                    _itemDesireCountDown = (int)(1f / Time.fixedDeltaTime * UnityEngine.Random.RandomRange(6, 16));
                }

                EmotionBubble.SetActive(false);

                UpdatePopoverDepth(Layer.Hide);
            }
        } else if (ViewModel.UserCharacterObject.ActionType == "leave" && ViewModel.UserCharacterObject.DesireServingSpotState == "rejected") {
            ItemDesireButton.gameObject.SetActive(false);

            EmotionIcon.spriteName = "rejected";
            EmotionBubble.SetActive(true);

            UpdatePopoverDepth(Layer.Hide);
        } else {
            ItemDesireButton.gameObject.SetActive(false);

            EmotionBubble.SetActive(false);

            UpdatePopoverDepth(Layer.Hide);
        }
    }

    private int _itemDesireCountDown;

    public void FixedUpdate() {
        // The blink cycle runs only while ordering at a present spot; otherwise the counter is
        // left untouched.
        if (ViewModel.UserCharacterObject.ActionType == "order" && ViewModel.UserCharacterObject.DesireServingSpotState == "present") {
            if (_itemDesireCountDown > 0) {
                _itemDesireCountDown--;
            }

            // At zero the bubble toggles. A hidden bubble grows to 0.8 over 0.8 s and stays up for
            // 4 to 6 seconds of ticks. A shown bubble shrinks over 0.4 s, is deactivated on
            // completion, and stays away for 8 to 15 seconds of ticks.
            if (_itemDesireCountDown == 0) {
                if (!ItemDesireButton.gameObject.activeSelf){
                    ItemDesireButton.gameObject.SetActive(true);

                    ItemDesireButton.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);

                    ItemDesireButton.transform.DOScale(0.8f, 0.8f);

                    _itemDesireCountDown = (int)(1f / Time.fixedDeltaTime * UnityEngine.Random.RandomRange(4, 7));
                } else {
                    ItemDesireButton.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);

                    ItemDesireButton.transform.DOScale(0.1f, 0.4f).OnComplete(() => {
                        ItemDesireButton.gameObject.SetActive(false);
                    });

                    _itemDesireCountDown = (int)(1f / Time.fixedDeltaTime * UnityEngine.Random.RandomRange(8, 16));
                }
            }
        }
    }
}
