/*
 * Drives a train-fetcher panel: it binds a collection, a countdown label and close/rush buttons to
 * TrainFetcherPanelViewModel, then turns view-model property changes into DOTween animations of
 * the train, station icon, reward popup and timer strip. ViewDidLoad sets up the bindings.
 * ViewWillAppear runs InitCommand and calls every change handler once so the visuals match the
 * starting state. ViewDidAppear turns off SendMessage on the camera's gesture components and then
 * subscribes the handlers. ViewDidDisappear restores those components and disposes the
 * subscriptions. The handlers and the reward sequence write _scrollBackgroundMovementType, which
 * FixedUpdate reads on each physics step to scroll the background.
 */
using EvdaFen.MvvmCross;

using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Unity.Views;
using EvdaFen.MvvmCross.ViewModels;
using BrineTor.Models;
using EvdaFen.Simulation;
using Cirrious.MvvmCross.Binding.Unity.Views;
using System;
using System.Collections.Generic;
using BrineTor.Messages;
using System.ComponentModel;
using UnityEngine;
using DG.Tweening;
using Cirrious.CrossCore.WeakSubscription;

[MvxUnityView("Views/UI/TrainFetcherPanelView")]
public class TrainFetcherPanelView : BaseCollectionViewController<TrainFetcherPanelViewModel> {
    /// <summary>
    /// Left leaves the train container unrotated, and Right turns it 180 degrees about Y (see
    /// OnTrainDirectionChanged).
    /// </summary>
    public enum TrainDirection {
        Left,
        Right,
    }

    /// <summary>
    /// Replaced in ViewDidLoad, so any value assigned in the scene is discarded.
    /// </summary>
    public MvxCollectionViewSource Source;
    public Transform TrainActionInStopTarget;
    public Transform TrainActionOutStopTarget;
    public Transform TrainActionPreInTarget;
    public Transform TrainActionPreOutTarget;
    /// <summary>
    /// Only the x coordinate of this target and of TrainActionOutTarget is read. The reward run
    /// sends the train to Out.x and starts the station icon at In.x, and the renew run sends the
    /// train to In.x.
    /// </summary>
    public Transform TrainActionInTarget;
    public Transform TrainActionOutTarget;
    public Transform TrainContainer;
    public Transform RemainTimeContainer;
    public UIGrid TrainGrid;
    public UIButton TopCloseButton;
    public UIButton CloseButton;
    public UIButton RushButton;
    public UIScrollView ScrollableBackground;
    public UITexture StationIcon;
    public UILabel RemainTimeLabel;
    public UILabel RushCurrencyLabel;
    public UIPanel RewardPanel;
    public Transform RewardGrid;
    public Transform RewardCoinContainer;
    public Transform RewardXPContainer;
    public Transform RewardGemContainer;
    public UITexture CharacterImage;

    private string _currentTrainActionType = string.Empty;
    /// <summary>
    /// Last direction applied to the train transforms.
    /// </summary>
    private TrainDirection _trainDirection;
    private List<IDisposable> _DisposableList;
    /// <summary>
    /// Read by FixedUpdate. The reward sequence callbacks set it directly, so the background can
    /// scroll without the view-model value changing.
    /// </summary>
    private ScrollBackgroundMovementType _scrollBackgroundMovementType = ScrollBackgroundMovementType.Idle;

    private DG.Tweening.Sequence _seqWheelTween = null;
    /// <summary>
    /// The sequence is given itself as its id, so DOTween.Kill(RewardSequence) in
    /// OnTrainRewardActionChanged can find and stop it.
    /// </summary>
    private DG.Tweening.Sequence RewardSequence = null;

    protected override void ViewDidLoad() {
        base.ViewDidLoad();

        var set = this.CreateBindingSet<TrainFetcherPanelView, TrainFetcherPanelViewModel>();

        // The source must exist and be attached to CollectionView before the binding set targets
        // it.
        Source = new MvxCollectionViewSource(CollectionView);
        CollectionView.Source = Source;

        set.Bind(Source).To(vm => vm.Collection);
        set.Bind(Source).For(s => s.SelectedItem).To(vm => vm.Current);

        set.Bind(RemainTimeLabel).To((vm) => vm.UserFetcherObject.RemainActionTime).WithConversion(Converters.TimerText);

        set.Bind(TopCloseButton).To(vm => vm.CloseCommand);
        set.Bind(CloseButton).To(vm => vm.CloseCommand);
        set.Bind(RushButton).To(vm => vm.RushCommand);

        // None of the bindings above take effect until Apply is called.
        set.Apply();

        // Places the station icon for the view model's current movement type; no subscription
        // exists yet at this point.
        this.OnScrollBackgroundMovementTypeChanged();
    }

    /// <summary>
    /// The optional parameters let the same method serve as a weak-subscription callback and as a
    /// plain call from ViewWillAppear.
    /// </summary>
    private void OnRushCurrencyChanged(object sender = null, PropertyChangedEventArgs e = null) {
        RushCurrencyLabel.text = ViewModel.RushCurrency.ToString();
    }

    /// <summary>
    /// A null RewardList hides the popup. Otherwise the list needs at least three entries, read as
    /// XP, coin and gem.
    /// </summary>
    private void OnRewardChanged(object sender = null, PropertyChangedEventArgs e = null) {
        if (ViewModel.RewardList == null) {
            NGUITools.SetActive(RewardPanel.gameObject, false);
            return;
        }
        else {
            NGUITools.SetActive(RewardPanel.gameObject, true);
        }

        // Undoes the previous run, which left the grid 100 units up and the panel fully
        // transparent.
        RewardGrid.transform.localPosition = Vector3.zero;
        RewardPanel.alpha = 1;
        UpdateReward(ViewModel.RewardList[0], RewardXPContainer);
        UpdateReward(ViewModel.RewardList[1], RewardCoinContainer);
        UpdateReward(ViewModel.RewardList[2], RewardGemContainer);

        // The grid rises to y 100 over 0.5 s, then the panel fades to 0 over 0.5 s, then
        // RewardList is set to null. Through the subscription, that null re-enters this method and
        // hides the panel about 1 s after it showed.
        var seq = DOTween.Sequence();
        seq.Append(RewardGrid.transform.DOLocalMoveY(100, .5f));
        seq.Append(DOTween.To(() => RewardPanel.alpha, x => RewardPanel.alpha = x, 0, 0.5f));
        seq.AppendCallback(() => {
            ViewModel.RewardList = null;
        });
        seq.Play();
    }

    /// <summary>
    /// Shows the container with the value in its first child UILabel when the value is positive,
    /// and hides it otherwise. For example, 25 coins shows "25", and 0 gems hides the gem
    /// container.
    /// </summary>
    private void UpdateReward(int num, Transform container) {
        if (num > 0) {
            container.gameObject.SetActive(true);
            var label = container.gameObject.GetComponentInChildren<UILabel>();
            label.text = num.ToString();
        }
        else {
            container.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// A null action kills the running sequence without completing it. Otherwise both close buttons
    /// stay disabled for the whole 5.5 s run: 2.5 s out to the left, then 3 s back.
    /// </summary>
    private void OnTrainRewardActionChanged(object sender = null, PropertyChangedEventArgs e = null) {
        if (ViewModel.OnTrainRewardAction == null) {
            DOTween.Kill(RewardSequence, false);
            return;
        }
        TopCloseButton.isEnabled = false;
        CloseButton.isEnabled = false;

        var duration = 3f;

        ViewModel.EngineCommand.Execute(true);
        ViewModel.TrainDirectionCommand.Execute(TrainDirection.Left);
        _scrollBackgroundMovementType = ScrollBackgroundMovementType.Idle;

        RewardSequence = DOTween.Sequence();

        // Puts the station icon at In.x so it can slide to centre alongside the returning train.
        StationIcon.transform.localPosition = new Vector3(TrainActionInTarget.localPosition.x, StationIcon.transform.localPosition.y, StationIcon.transform.localPosition.z);

        RewardSequence.Append(TrainContainer.DOLocalMoveX(TrainActionOutTarget.localPosition.x, 2.5f));
        RewardSequence.AppendCallback(() => {
            _scrollBackgroundMovementType = ScrollBackgroundMovementType.Right;
            ViewModel.TrainDirectionCommand.Execute(TrainDirection.Right);
            // Checked again because the property may have been cleared during the first 2.5 s leg.
            if (ViewModel.OnTrainRewardAction != null) ViewModel.OnTrainRewardAction();
        });
        RewardSequence.Append(StationIcon.transform.DOLocalMoveX(0f, duration));
        // Join runs this tween at the same time as the station-icon move, so both reach x 0
        // together after 3 s.
        RewardSequence.Join(TrainContainer.DOLocalMoveX(0f, duration));
        RewardSequence.AppendCallback(() => {
            _scrollBackgroundMovementType = ScrollBackgroundMovementType.Idle;
            ViewModel.TrainBackWithRewardEndCommand.Execute(null);
            TopCloseButton.isEnabled = true;
            CloseButton.isEnabled = true;
        });
        RewardSequence.SetId(RewardSequence).Play();
    }

    /// <summary>
    /// A null action kills tweens tagged with TrainContainer; only the outbound leg carries that
    /// id. A non-null action runs 3.7 s to In.x, invokes the action, then runs 3.7 s back to x 0.
    /// After that it switches the engine off and re-enables closing.
    /// </summary>
    private void OnTrainRenewActionChanged(object sender = null, PropertyChangedEventArgs e = null) {
        if (ViewModel.OnTrainRenewAction == null) {
            DOTween.Kill(TrainContainer, false);
            return;
        }

        TopCloseButton.isEnabled = false;
        CloseButton.isEnabled = false;

        var duration = 3.7f;

        _scrollBackgroundMovementType = ScrollBackgroundMovementType.Idle;

        ViewModel.EngineCommand.Execute(true);
        TrainContainer.DOLocalMoveX (TrainActionInTarget.localPosition.x, duration).SetId (TrainContainer).OnComplete (() => {
            if (ViewModel.OnTrainRenewAction != null) ViewModel.OnTrainRenewAction();
            TrainContainer.DOLocalMoveX(0f, duration).OnComplete(() => {
                ViewModel.EngineCommand.Execute(false);
                TopCloseButton.isEnabled = true;
                CloseButton.isEnabled = true;
            });
        });
    }

    /// <summary>
    /// Copies the view-model value into the field FixedUpdate reads. Idle snaps the icon to (0, 52,
    /// 0), Left slides it to In.x over 4 s, and Right slides it to x 0 over 4 s.
    /// </summary>
    private void OnScrollBackgroundMovementTypeChanged(object sender = null, PropertyChangedEventArgs e = null) {
        _scrollBackgroundMovementType = ViewModel.ScrollBackgroundMovementType;
        switch (_scrollBackgroundMovementType) {
            case ScrollBackgroundMovementType.Idle:
                StationIcon.transform.localPosition = new Vector3(0f, 52f, 0f);
                break;
            case ScrollBackgroundMovementType.Left:
                StationIcon.transform.DOLocalMoveX(TrainActionInTarget.localPosition.x, 4f);
                break;
            case ScrollBackgroundMovementType.Right:
                StationIcon.transform.DOLocalMoveX(0f, 4f);
                break;
        }
    }

    /// <summary>
    /// Right mirrors the whole train by a 180 degree Y rotation. Labels, and sprites named
    /// "cargoicon" in any letter case, get the same local rotation, which cancels the parent flip
    /// so they do not appear mirrored. Inactive children are included.
    /// </summary>
    private void OnTrainDirectionChanged(object sender = null, PropertyChangedEventArgs e = null) {
        switch (ViewModel.TrainDirection) {
            case TrainDirection.Left:
                TrainContainer.localRotation = Quaternion.identity;

                var labelComponents = (UILabel[])TrainContainer.GetComponentsInChildren<UILabel>(true);
                foreach (var label in labelComponents) {
                    label.transform.localRotation = Quaternion.identity;
                }

                var spriteComponents = (UISprite[])TrainContainer.GetComponentsInChildren<UISprite>(true);
                foreach (var sprite in spriteComponents) {
                    if (sprite.name.ToLower().Equals("cargoicon")) {
                        sprite.transform.localRotation = Quaternion.identity;
                    }
                }

                break;
            case TrainDirection.Right:
                TrainContainer.localRotation = Quaternion.AngleAxis(180f, Vector3.up);

                var labelComponents2 = (UILabel[])TrainContainer.GetComponentsInChildren<UILabel>(true);
                foreach (var label in labelComponents2) {
                    label.transform.localRotation = Quaternion.AngleAxis(180f, Vector3.up);
                }

                var spriteComponents2 = (UISprite[])TrainContainer.GetComponentsInChildren<UISprite>(true);
                foreach (var sprite in spriteComponents2) {
                    if (sprite.name.ToLower().Equals("cargoicon")) {
                        sprite.transform.localRotation = Quaternion.AngleAxis(180f, Vector3.up);
                    }
                }

                break;
        }

        _trainDirection = ViewModel.TrainDirection;
    }

    /// <summary>
    /// Any tween still running on the container is killed first, so a slide-in and a slide-out
    /// never run at once.
    /// </summary>
    private void OnRemainTimeChanged(object sender = null, PropertyChangedEventArgs e = null) {
        if (DOTween.IsTweening (RemainTimeContainer)) {
            DOTween.Kill (RemainTimeContainer, false);
        }
        if (ViewModel.IsRemainTimeEnable) {
            RemainTimeContainer.gameObject.SetActive (ViewModel.IsRemainTimeEnable);
            RemainTimeContainer.DOLocalMoveX (0f, 4f).Play ();
        } else {
            // Slides off to twice the screen width over 3.2 s. It deactivates afterwards using the
            // flag's value at completion, not the value when the slide started.
            RemainTimeContainer.DOLocalMoveX (Screen.width * 2f, 3.2f).SetId (RemainTimeContainer).Play ().OnComplete(() => {
                RemainTimeContainer.gameObject.SetActive(ViewModel.IsRemainTimeEnable);
            });
        }
    }

    private void OnGestureEvent(Gesture gesture) {
        if (gesture is TapGesture) {
            ViewModel.CloseCommand.Execute(null);
        }
    }

    /// <summary>
    /// Builds a fresh list on each appear. Each subscription is also handed to AddDisposable, so
    /// ClearDisposables in ViewDidDisappear releases it.
    /// </summary>
    private void RegisterDisposableList() {
        _DisposableList = new List<IDisposable>();

        _DisposableList.Add(ViewModel.WeakSubscribe(() => ViewModel.ScrollBackgroundMovementType, OnScrollBackgroundMovementTypeChanged));
        _DisposableList.Add(ViewModel.WeakSubscribe(() => ViewModel.OnTrainRewardAction, OnTrainRewardActionChanged));
        _DisposableList.Add(ViewModel.WeakSubscribe(() => ViewModel.OnTrainRenewAction, OnTrainRenewActionChanged));
        _DisposableList.Add(ViewModel.WeakSubscribe(() => ViewModel.TrainDirection, OnTrainDirectionChanged));
        _DisposableList.Add(ViewModel.WeakSubscribe(() => ViewModel.IsRemainTimeEnable, OnRemainTimeChanged));
        _DisposableList.Add(ViewModel.WeakSubscribe(() => ViewModel.RewardList, OnRewardChanged));
        _DisposableList.Add(ViewModel.WeakSubscribe(() => ViewModel.RushCurrency, OnRushCurrencyChanged));

        foreach (var disposable in _DisposableList) {
            AddDisposable(disposable);
        }
    }

    /// <summary>
    /// InitCommand runs before the handlers so they read initialised state. The character image
    /// starts transparent for the fade in ViewDidAppear.
    /// </summary>
    public override void ViewWillAppear(bool animated) {
        base.ViewWillAppear(animated);

        ViewModel.InitCommand.Execute(null);

        OnTrainDirectionChanged();
        OnRewardChanged();
        OnRemainTimeChanged();
        OnScrollBackgroundMovementTypeChanged();
        OnRushCurrencyChanged();

        CharacterImage.alpha = 0;
    }

    public override void ViewDidAppear(bool animated) {
        var dialogCharacterObject = ViewModel.UserDataService.GetDialogCharacterObject("Tommy", "Idle");
        Publish(new ShowDialogCharacterMessage(this) {
            DialogCharacterObject = dialogCharacterObject,
        });

        // Without render-texture support, the image gets no texture.
        this.CharacterImage.mainTexture = SystemInfo.supportsRenderTextures ? RenderTextureCameraController.Instance.GetOrCreateRenderTexture() : null;

        // Fades the character in over 0.3 s after a 0.2 s delay.
        DOTween.To(() => this.CharacterImage.alpha, x => this.CharacterImage.alpha = x, 1f, 0.3f)
            .SetDelay(0.2f);

        base.ViewDidAppear(animated);

        // SendMessage stays off on these five camera components while the panel is shown.
        // ViewDidDisappear sets the same five back to true, so the two lists must stay matched.
        MonoSingleton<CameraController>.Instance.GetComponent<HoldPressRecognizer>().UseSendMessage = false;
        MonoSingleton<CameraController>.Instance.GetComponent<LongPressRecognizer>().UseSendMessage = false;
        MonoSingleton<CameraController>.Instance.GetComponent<TapRecognizer>().UseSendMessage = false;
        MonoSingleton<CameraController>.Instance.GetComponent<FingerUpDetector>().UseSendMessage = false;
        MonoSingleton<CameraController>.Instance.GetComponent<FingerDownDetector>().UseSendMessage = false;

        // Subscribed last, after the initial sync and the base call.
        RegisterDisposableList();
    }

    public override void ViewWillDisappear(bool animated) {
        base.ViewWillDisappear(animated);

        // After a 0.3 s fade-out, the shared render texture is destroyed.
        DOTween.To(() => this.CharacterImage.alpha, x => this.CharacterImage.alpha = x, 0f, 0.3f)
            .OnComplete(() => 
        {
            RenderTextureCameraController.Instance.DestroyRenderTexture();
        });
    }

    public override void ViewDidDisappear(bool animated) {
        MonoSingleton<CameraController>.Instance.GetComponent<HoldPressRecognizer>().UseSendMessage = true;
        MonoSingleton<CameraController>.Instance.GetComponent<LongPressRecognizer>().UseSendMessage = true;
        MonoSingleton<CameraController>.Instance.GetComponent<TapRecognizer>().UseSendMessage = true;
        MonoSingleton<CameraController>.Instance.GetComponent<FingerUpDetector>().UseSendMessage = true;
        MonoSingleton<CameraController>.Instance.GetComponent<FingerDownDetector>().UseSendMessage = true;

        // Disposes the subscriptions made in RegisterDisposableList before the list is emptied.
        ClearDisposables();
        _DisposableList.Clear();
        base.ViewDidDisappear(animated);
    }

    /// <summary>
    /// Does the same as the bound close buttons.
    /// </summary>
    private void DoClose(GameObject go) {
        ViewModel.CloseCommand.Execute(null);
    }

    private void OnSelectButtonClick(GameObject go) {

    }

    /// <summary>
    /// Scrolls by -0.1 per physics step for Left and +0.1 for Right. At Unity's default 0.02 s
    /// fixed step, that is 5 units per second.
    /// </summary>
    public void FixedUpdate() {
        if (_scrollBackgroundMovementType != ScrollBackgroundMovementType.Idle) {
            switch (_scrollBackgroundMovementType) {
                case ScrollBackgroundMovementType.Left:
                    ScrollableBackground.Scroll(-0.1f);
                    break;
                case ScrollBackgroundMovementType.Right:
                    ScrollableBackground.Scroll(0.1f);
                    break;
            }
        }
    }

    public void Update() {

    }
}
