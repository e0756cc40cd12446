/*
 * Drives one slot of a train-fetcher display from its view model, mapping property changes to
 * widget visibility, labels and DOTween animations. Once a view model is bound, Awake wires the
 * two buttons to commands, subscribes a handler per watched property, then calls most handlers
 * once so the slot reflects the current state. The cart's slot state string is remembered in
 * LatestCartState, so visuals switch only when the state actually changes. The first state shown
 * jumps straight to its end pose instead of animating.
 */
using Cirrious.MvvmCross.Unity.Views;

using BrineTor.ViewModels;
using BrineTor.Models;
using UnityEngine;
using DG.Tweening;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.CrossCore.WeakSubscription;

/// <summary>
/// Train fetcher slot view.
/// </summary>
public class TrainFetcherSlotView : BaseElementView<TrainFetcherSlotViewModel> {
    #region Inspector
    public UIButton FunctionButton;
    public UIButton LoadButton;

    public UISprite CargoIcon;
    public UISprite CargoBackground;
    public UISprite CoverIcon;
    public UISprite TickIcon;
    public UILabel CartQuantityLabel;

    public UILabel RewardLabel;

    public UITexture[] CartWheels;
    public Transform TrainStickPosition;
    public GameObject WheelPosition;
    public GameObject DirectionContainer;

    public GameObject CartUIContainer;
    public GameObject HeadUIContainer;
    public GameObject ItemContainer;
    public GameObject CoverContainer;

    public Transform FunctionPanel;

    public UIPanel RewardPanel;

    public AnimationCurve ItemLoadedScaleCurve;
    public AnimationCurve ItemLoadedPositionCurve;

    #endregion
    #region Properties

    /// <summary>
    /// Starts empty so the first state seen always runs the switch in OnTrainItemObjectChanged and
    /// lets DoCloseCover tell the first display apart from a later change.
    /// </summary>
    private string LatestCartState = string.Empty;

    #endregion

    #region Protected methods

    protected override void Awake() {
        base.Awake();
        // Binding waits until a view model exists, since every subscription and initial refresh
        // below reads ViewModel.
        this.DelayBind(() =>{
            this.CreateBindingSet<TrainFetcherSlotView, TrainFetcherSlotViewModel>()
                .Bind(FunctionButton)
                    .To(vm => vm.FunctionCommand)
                .Bind(LoadButton)
                    .To(vm => vm.LoadCommand)
                .Apply();
            AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.IsHead, (s, e) => OnHeadChanged()));
            AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.ShowFunctionPanel, OnShowFunctionPanelChanged));
            AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.IsShakeCart, OnShakeCartChanged));
            AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.FetcherItemObject, (s, e) => OnTrainItemObjectChanged()));
            AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.IsEngineStart, (s, e) => OnEngineChanged()));
            AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.OnCollectItemAction, (s, e) => OnCollectItemChange()));
            AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.RewardXP, (s, e) => OnRewardChanged()));
            // Initial refresh, because the subscriptions only fire on later changes.
            OnHeadChanged();
            OnShowFunctionPanelChanged();
            OnTrainItemObjectChanged();
            OnEngineChanged();
            OnRewardChanged();
        });
    }

    #endregion

    #region Binding Method

    /// <summary>
    /// Zero or negative XP just hides the panel.
    /// </summary>
    private void OnRewardChanged() {
        if(ViewModel.RewardXP <= 0) {
            NGUITools.SetActive(RewardPanel.gameObject, false);
            return;
        }
        NGUITools.SetActive(RewardPanel.gameObject, true);
        // Position and alpha are reset because a previous run leaves the panel at y 50 and fully
        // transparent.
        RewardPanel.transform.localPosition = Vector3.zero;
        RewardPanel.alpha = 1f;
        RewardLabel.text= ViewModel.RewardXP.ToString();
        // The panel rises to y 50 over 0.5s, then fades to 0 over 0.5s, then hides, so each reward
        // shows for 1s in total.
        var sequence= DOTween.Sequence();
        sequence.Append(RewardPanel.transform.DOLocalMoveY(50, 0.5f));
        sequence.Append(DOTween.To(()=> RewardPanel.alpha, x => RewardPanel.alpha= x, 0f, 0.5f));
        sequence.AppendCallback(()=> NGUITools.SetActive(RewardPanel.gameObject, false));
        sequence.Play();
    }

    private void OnHeadChanged() {
        // A head slot shows only the head UI, and a cart slot shows only the cart UI.
        CartUIContainer.SetActive(ViewModel.IsHead == false);
        HeadUIContainer.SetActive(ViewModel.IsHead == true);

        if(ViewModel.IsHead == true) {
            ItemContainer.SetActive(false);
            CoverContainer.SetActive(false);
        }
    }

    private void OnShowFunctionPanelChanged(object sender = null, System.ComponentModel.PropertyChangedEventArgs e = null) {
        if(ViewModel.ShowFunctionPanel) {
            FunctionPanel.gameObject.SetActive(true);
        } else {
            FunctionPanel.gameObject.SetActive(false);
        }
    }

    private void OnShakeCartChanged(object sender = null, System.ComponentModel.PropertyChangedEventArgs e = null) {
    }

    /// <summary>
    /// Each wheel spins 360 degrees every 1.5s, looping forever with incremental loops. On every
    /// update the stick is pinned to the wheel anchor's world position.
    /// </summary>
    private void OnEngineChanged() {
        if(ViewModel.IsEngineStart) {
            // The sequence carries TrainStickPosition as its id, so this check keeps a repeat
            // start from stacking a second spinning sequence.
            if(DOTween.IsTweening(TrainStickPosition)) {
                return;
            }
            var sequence= DOTween.Sequence();
            sequence.SetLoops(-1, LoopType.Incremental);
            var rotation= new Vector3(0, 0, 360);
            foreach(var wheel in CartWheels) {
                sequence.Join(wheel.transform.DOLocalRotate(rotation, 1.5f, RotateMode.FastBeyond360).SetEase(Ease.Linear));
            }
            sequence.OnUpdate(()=> TrainStickPosition.transform.position = WheelPosition.transform.position).SetId(TrainStickPosition).Play();
        } else {
            if(DOTween.IsTweening(TrainStickPosition)) {
                // Killing by the same id stops the wheels and the stick tracking together.
                DOTween.Kill(TrainStickPosition);
            }
        }
    }

    private void OnTrainItemObjectChanged() {
        if(ViewModel.FetcherItemObject == null) {
            return;
        }
        // Shows held against required quantity, e.g. 3 of 10 gives "3/10". It is refreshed on
        // every change, even when the slot state stays the same.
        CartQuantityLabel.text =
            string.Format(
                "{0}/{1}",
                ViewModel.FetcherItemObject.RequestItemRequirementObject.UserItemObject.Quantity,
                ViewModel.FetcherItemObject.RequestItemRequirementObject.RequireQuantity.ToString()
            );

        Converters.LabelColor.Convert(CartQuantityLabel, null, null, null);

        // Only the quantity label is refreshed while the state is unchanged.
        if(ViewModel.FetcherItemObject.SlotState == LatestCartState) {
            return;
        }

        switch(ViewModel.FetcherItemObject.SlotState) {
        case "loaded":
            CargoIcon.spriteName = ViewModel.FetcherItemObject.RequestItemRequirementObject.UserItemObject.IconPath;
            DoCloseCover();
            break;
        case "idle":
            CargoIcon.spriteName = ViewModel.FetcherItemObject.RequestItemRequirementObject.UserItemObject.IconPath;
            CoverContainer.SetActive(false);
            ItemContainer.SetActive(true);
            break;
        case "reward":
            CargoIcon.spriteName = ViewModel.FetcherItemObject.RewardUserItemObject.IconPath;
            DoShowRewardItem();
            CoverContainer.SetActive(false);
            break;
        case "reward_collected":
            ItemContainer.SetActive(false);
            CoverContainer.SetActive(false);
            break;
        }
        // Any state is recorded, including ones with no case, so a repeat of it is skipped next
        // time.
        LatestCartState = ViewModel.FetcherItemObject.SlotState;
    }

    /// <summary>
    /// Timeline: over 0–0.6s the item shrinks and drops, over 0.3–0.7s the cover slides to the
    /// centre, and over 0.7–1.0s the tick grows from zero.
    /// </summary>
    private void DoCloseCover() {
        CoverContainer.SetActive(true);
        TickIcon.transform.localScale = Vector3.zero;
        var sequence= DOTween.Sequence();
        sequence.Insert(0, ItemContainer.transform.DOScale(0f, 0.6f).SetEase(ItemLoadedScaleCurve));
        sequence.Insert(0, ItemContainer.transform.DOLocalMoveY(0f, 0.6f).SetEase(ItemLoadedPositionCurve));
        sequence.Insert(0.3f, CoverIcon.transform.DOLocalMove(Vector3.zero, 0.4f).SetEase(Ease.OutSine));
        sequence.Append(TickIcon.transform.DOScale(Vector3.one, 0.3f));
        // For the first state shown, Goto(1f) lands exactly at the 1.0s end, so an already loaded
        // cart appears closed without animating.
        if(LatestCartState == string.Empty) {
            sequence.Goto(1f);
        }else {
            sequence.Play();
        }
    }

    /// <summary>
    /// Reward display restores the item at full scale, since a loaded cover animation may have
    /// shrunk it to zero, and hides the background and count.
    /// </summary>
    private void DoShowRewardItem() {
        ItemContainer.SetActive(true);
        ItemContainer.transform.localScale = Vector3.one;
        CargoBackground.gameObject.SetActive(false);
        CartQuantityLabel.gameObject.SetActive(false);
    }

    private void OnCollectItemChange() {
        // Runs when OnCollectItemAction changes. It plays the earn effect from the icon's world
        // position with its sprite and reward quantity, hides the icon, then invokes the action if
        // one is set.
        ViewModel.InteractEffect.UIEarnItemEffect(CargoIcon.transform.position, CargoIcon.spriteName, ViewModel.FetcherItemObject.RewardItemQuantity, 0);
        CargoIcon.gameObject.SetActive(false);
        if(ViewModel.OnCollectItemAction != null) {
            ViewModel.OnCollectItemAction();
        }
    }

    #endregion
}
