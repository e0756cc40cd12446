/*
 * Shows the details panel for one facility structure. ViewDidLoad builds the event list, binds the
 * boost button and timer label, attaches drag-and-drop listeners and subscribes to view model
 * property changes whose handlers refresh labels, the slot icon and fades. ViewDidAppear runs two
 * of those handlers once to fill the panel, hooks a global tap that closes it, stops SendMessage
 * on the camera's gesture components and flies the camera to the structure. ViewDidDisappear
 * removes the tap hook and restores SendMessage. The slot icon's shake loop and its flash tween
 * both use the icon as their DOTween id, so killing by that id stops both.
 */
using System.ComponentModel;
using System.Linq.Expressions;
using Cirrious.CrossCore;
using Cirrious.CrossCore.WeakSubscription;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Unity.Views;
using Cirrious.MvvmCross.Unity.Views;
using DG.Tweening;
using UnityEngine;
using BrineTor.ViewModels;
using EvdaFen.Simulation;
using UIKit;


[MvxUnityView("Views/UI/FacilityPanelView")]
public class FacilityPanelView : BaseViewController<FacilityPanelViewModel> {

    public UIButton CloseButton;
    public UICollectionView FacilityEventList;

    public GameObject TopContainer;
    public GameObject LeftContainer;
    public GameObject RightContainer;

    public UIButton BoostButton;

    public UISprite HeaderIcon;
    public UILabel HeaderLabel;
    public UILabel RatingLabel;

    public UIPanel CurrentFacilitySlotPanel;
    public UIButton CurrentFacilitySlotItemButton;
    public UISprite CurrentFacilitySlotItemIcon;
    public UILabel CurrentFacilitySlotTimerLabel;

    public UILabel EventNameLabel;

    public GameObject SelectionArea;
    public GameObject SelectionArea2;

    public GameObject FacilityLightIcon;
    public GameObject FacilityEventContainer;

    protected override void ViewDidLoad() {
        base.ViewDidLoad();

        // The binding set collects every Bind call below and does nothing until Apply is called.
        var bindings = this.CreateBindingSet<FacilityPanelView, FacilityPanelViewModel>();

        // FacilityItem scroll list
        var source = new MvxCollectionViewSource(FacilityEventList);
        FacilityEventList.ViewController = this;
        FacilityEventList.Source = source;

        FacilityEventList.CellTemplate = Resources.Load<GameObject>("Prefabs/UI/FacilityEventElementView");
        // Every cell in the list is laid out at 176 by 176, whatever size the prefab has.
        FacilityEventList.SetScrollViewItemSize(new Vector2(176, 176));
        FacilityEventList.className = "FacilityEventList";
        FacilityEventList.Init();

        bindings.Bind(source).To(vm => vm.FacilityEventList);
        bindings.Bind(BoostButton).To(vm => vm.BoostCommand);
        // The timer label follows RemainActionTime on the current structure, and
        // Converters.TimerText turns that value into the displayed text.
        bindings.Bind ((CurrentFacilitySlotTimerLabel))
            .For ((v) => v.text)
            .To ((vm) => vm.UserStructureObject.RemainActionTime)
            .WithConversion (Converters.TimerText, null);

        // Apply must come after all Bind calls; bindings added after it are not applied by this
        // call.
        bindings.Apply();

        // The selection area handles drop, drag over, drag out and click, so a dragged item can
        // land on either the area or the slot button.
        UIEventListener.Get(SelectionArea.gameObject).onDrop += OnDrop;
        UIEventListener.Get(SelectionArea.gameObject).onDragOver += OnDragOver;
        UIEventListener.Get(SelectionArea.gameObject).onDragOut += OnDragOut;
        UIEventListener.Get(SelectionArea.gameObject).onClick += OnClick;

        // The slot button gets the same drag handlers as the selection area but no click handler.
        UIEventListener.Get(CurrentFacilitySlotItemButton.gameObject).onDrop += OnDrop;
        UIEventListener.Get(CurrentFacilitySlotItemButton.gameObject).onDragOver += OnDragOver;
        UIEventListener.Get(CurrentFacilitySlotItemButton.gameObject).onDragOut += OnDragOut;



        // Note that if we want to listen on an event, all we need to
        // do is add it to the list of disposables. This will guarantee
        // that it will be cleaned up when this view unloads
        // You can always manually remove from here if needed too.
        AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.FacilityEventObject, OnFacilityEventObjectChanged));
        AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.IsCurrentRecipeFlashing, OnFlashChanged));
        AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.UserStructureObject, OnCurrentUserFacilityEventObjectChanged));
        // Two handlers listen on UserStructureObject: one fades the slot and refreshes the icon,
        // the other refreshes the header, rating and layout.
        AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.UserStructureObject, OnUserStructureObjectChanged));
        AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.CanBoost, OnCanBoostChanged));
    }

    /// <summary>
    /// The boost button is shown or hidden, not just disabled, so it takes no clicks while CanBoost
    /// is false.
    /// </summary>
    private void OnCanBoostChanged(object sender = null, PropertyChangedEventArgs e = null) {
        NGUITools.SetActive(BoostButton.gameObject, ViewModel.CanBoost);
    }

    /// <summary>
    /// Assumes UserStructureObject is not null; ViewDidAppear also calls this directly before any
    /// change event arrives.
    /// </summary>
    private void OnUserStructureObjectChanged(object sender = null, PropertyChangedEventArgs e = null) {

        HeaderLabel.text = ViewModel.UserStructureObject.StructureName;
        RatingLabel.text = ViewModel.TotalRating.ToString();
        if (ViewModel.UserStructureObject.FacilityEventObject != null) {
            EventNameLabel.text = ViewModel.UserStructureObject.FacilityEventObject.EventName;
        }

        // Animal structures move the event container to x = 130 and hide the light icon; any other
        // type uses x = 77 and shows it. y and z keep their current values.
        float pt = ViewModel.UserStructureObject.IsAnimalType ? 130 : 77;
        FacilityEventContainer.transform.localPosition = new Vector3(pt, FacilityEventContainer.transform.localPosition.y, FacilityEventContainer.transform.localPosition.z);

        NGUITools.SetActive(FacilityLightIcon, !ViewModel.UserStructureObject.IsAnimalType);


    }

    /// <summary>
    /// The slot fades in over 0.3 seconds only when the structure has an event object and its
    /// ActionType is "event"; in every other case it fades to 0.
    /// </summary>
    private void OnCurrentUserFacilityEventObjectChanged(object sender = null, PropertyChangedEventArgs e = null) {
        
        if (ViewModel.UserStructureObject.FacilityEventObject != null && ViewModel.UserStructureObject.ActionType == "event") {
            DOTween.To(()=>{
                return CurrentFacilitySlotPanel.alpha;
            }, (float x)=>{
                CurrentFacilitySlotPanel.alpha = x;
            },1, .3f);
        } else {
            DOTween.To(()=>{
                return CurrentFacilitySlotPanel.alpha;
            }, (float x)=>{
                CurrentFacilitySlotPanel.alpha = x;
            },0, .3f);
        }

        // The icon and event name are refreshed here too, because changing the structure can
        // change its event without FacilityEventObject on the view model raising a change.
        OnFacilityEventObjectChanged();
    }

    /// <summary>
    /// The icon and label are reset first, so if neither branch below matches the slot shows no
    /// icon and the generic label.
    /// </summary>
    private void OnFacilityEventObjectChanged(object sender = null, PropertyChangedEventArgs e = null) {
        CurrentFacilitySlotItemIcon.spriteName = UI_Atlas.None;
        EventNameLabel.text = "Current Event:";
        CurrentFacilitySlotItemIcon.transform.localRotation = Quaternion.identity;

        if (ViewModel.UserStructureObject.FacilityEventObject != null) {
            CurrentFacilitySlotItemIcon.spriteName = ViewModel.UserStructureObject.FacilityEventObject.IconPath;
            EventNameLabel.text = ViewModel.UserStructureObject.FacilityEventObject.EventName;
        } else
            if (ViewModel.FacilityEventObject != null && !ViewModel.IsEventFinish) {
                CurrentFacilitySlotItemIcon.spriteName = ViewModel.FacilityEventObject.IconPath;
            }

        // The check stops a second endless shake loop starting each time this handler runs.
        // Because OnFlashChanged kills tweens with the same id, the shake stops when flashing ends
        // and restarts the next time this runs.
        if (!DOTween.IsTweening(CurrentFacilitySlotItemIcon)) {
            Sequence seq = DOTween.Sequence();
            seq.Append(CurrentFacilitySlotItemIcon.transform.DOShakeRotation(.5f, 10, 10, 90));
            seq.AppendInterval (2f);

            // With SetLoops(-1) the 0.5 second shake plus 2 second pause repeats until a Kill on
            // this id.
            seq.SetId (CurrentFacilitySlotItemIcon).SetLoops (-1).Play ();
        }
    }

    /// <summary>
    /// With Yoyo looping the alpha goes from its current value to 0 and back every 0.5 seconds,
    /// without end.
    /// </summary>
    private void OnFlashChanged(object sender = null, PropertyChangedEventArgs e = null) {
        if (ViewModel.IsCurrentRecipeFlashing) {
            DOTween.To (() => {
                return CurrentFacilitySlotItemIcon.alpha;
            }, (float x) => {
                CurrentFacilitySlotItemIcon.alpha = x;
            }, 0f, .5f).SetLoops (-1, LoopType.Yoyo).SetEase (Ease.Linear).SetId (CurrentFacilitySlotItemIcon);
        } else {
            // Kill by id also ends the shake sequence, and alpha is set back to 1 so the icon is
            // not left half faded.
            DOTween.Kill (CurrentFacilitySlotItemIcon);
            CurrentFacilitySlotItemIcon.alpha = 1f;
        }
    }

    /// <summary>
    /// Any tap seen by FingerGestures while the panel is open closes it through CloseCommand; other
    /// gesture types are ignored.
    /// </summary>
    private void OnGestureEvent(Gesture gesture) {
        if (gesture as TapGesture != null) {
            ViewModel.CloseCommand.Execute(null);
        }
    }

    public override void ViewDidAppear(bool animated) {
        base.ViewDidAppear(animated);

        // Running both handlers here fills the panel with the current state, because WeakSubscribe
        // fires only on later changes.
        OnUserStructureObjectChanged();
        OnCurrentUserFacilityEventObjectChanged();

        FingerGestures.OnGestureEvent += OnGestureEvent;

        // These six components are set back to true in ViewDidDisappear, so the two lists must
        // stay in step.
        CameraController.Instance.GetComponent<DragRecognizer>().UseSendMessage = false;
        CameraController.Instance.GetComponent<HoldPressRecognizer>().UseSendMessage = false;
        CameraController.Instance.GetComponent<LongPressRecognizer>().UseSendMessage = false;
        CameraController.Instance.GetComponent<TapRecognizer>().UseSendMessage = false;
        CameraController.Instance.GetComponent<FingerUpDetector>().UseSendMessage = false;
        CameraController.Instance.GetComponent<FingerDownDetector>().UseSendMessage = false;

        // The camera target is offset by -3 on x and z: a structure at (10, 0, 20) gives (7, 0,
        // 17).
        CameraController.Instance.FlyTo(ViewModel.UserStructureObject.Position - new Vector3(3, 0, 3), true);
    }

    public override void ViewDidDisappear(bool animated) {
        base.ViewDidDisappear(animated);

        FingerGestures.OnGestureEvent -= OnGestureEvent;

        CameraController.Instance.GetComponent<DragRecognizer>().UseSendMessage = true;
        CameraController.Instance.GetComponent<HoldPressRecognizer>().UseSendMessage = true;
        CameraController.Instance.GetComponent<LongPressRecognizer>().UseSendMessage = true;
        CameraController.Instance.GetComponent<TapRecognizer>().UseSendMessage = true;
        CameraController.Instance.GetComponent<FingerUpDetector>().UseSendMessage = true;
        CameraController.Instance.GetComponent<FingerDownDetector>().UseSendMessage = true;
    }

    /// <summary>
    /// The drop target may be a child of the dragged element, so the component is looked up on the
    /// target or one of its parents; when none is found the drop is ignored.
    /// </summary>
    private void OnDrop(GameObject self, GameObject target) {
        FacilityElementView grid = target.GetComponentInParent<FacilityElementView>();

        if (grid != null) {
            ViewModel.DropCommand.Execute(grid.ViewModel);
        }
    }

    /// <summary>
    /// Drag over and drag out pass no argument, so the view model cannot tell which of the two drop
    /// zones triggered them.
    /// </summary>
    private void OnDragOver(GameObject go) {
        ViewModel.DragOverCommand.Execute(null);
    }

    private void OnDragOut(GameObject go) {
        ViewModel.DragOutCommand.Execute(null);
    }

    private void OnClick(GameObject go) {
    }
}
