/*
 * Drives an upgrade panel. It binds the requirement collection to a collection view source and the
 * close and upgrade buttons to commands. It then updates the title, the material slots, the coin
 * cost, the button state and a cooldown timer from view-model property changes. The materials
 * handler works out whether every requirement is met and sends that back through
 * CanUpgradeCommand. While the panel is visible, any tap closes it and the camera's gesture
 * components stop using SendMessage.
 */
using UnityEngine;
using System.ComponentModel;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Unity.Views;
using EvdaFen.Simulation;
using Cirrious.MvvmCross.Binding.Unity.Views;
using BrineTor.Services;
using BrineTor.Models;
using Cirrious.CrossCore.WeakSubscription;
using System;


[MvxUnityView("Views/UI/UpgradePanelView")]
public class UpgradePanelView : BaseCollectionViewController<UpgradePanelViewModel>
{
    public MvxCollectionViewSource Source;

    public UIButton CloseButton;
    public UILabel Title;
    public UILabel ButtonTitle;
    public UILabel UpgradeButtonLabel;
    public UILabel CurrencyLabel;
    public UILabel BusTimerLabel;

    public UIButton UpgradeButton;
    public UIGrid UpgradeMaterialGrid, RewardGrid, UpgradeButtonGrid;

    public Transform BusTimeContainer;
    public Transform CurrencyContainer;

    public InnerElementView[] ElementMaterialList;

    /// <summary>
    /// This holds the current vehicle's cooldown subscription so it can be removed when
    /// UserVehicleObject is replaced.
    /// </summary>
    private IDisposable _IDisposable;

    protected override void ViewDidLoad()
    {
        base.ViewDidLoad();

        var bindingSet = this.CreateBindingSet<UpgradePanelView, UpgradePanelViewModel>();

        // The source must be created and attached before the binding set targets it.
        Source = new MvxCollectionViewSource(CollectionView);
        CollectionView.Source = Source;
        //bind
        bindingSet.Bind(Source).To(vm => vm.UpgradeItemRequirementList);
        bindingSet.Bind(CloseButton).To (vm => vm.CloseCommand);
        bindingSet.Bind(UpgradeButton).To(vm => vm.UpgradeCommand);

        bindingSet.Apply();

        // None of these handlers is called here, so each element keeps its prefab state until its
        // property first raises a change.
        AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.UpgradeItemRequirementList, OnItemRequirementObjectListChanged));
        AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.UpgradeReason, OnCanUpgradeChanged));
        AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.RequireCoin, OnRequireCoinChanged));
        AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.HasTimer, OnHasTimerChanged));
        AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.UserVehicleObject, OnUserVehicleObjectChanged));
        
    }

    private void OnUserVehicleObjectChanged(object sender, PropertyChangedEventArgs e)
    {
        // The previous vehicle's subscription is removed first, so an old vehicle's cooldown
        // cannot keep writing to the timer label.
        if (_IDisposable != null)
            RemoveDisposable(_IDisposable);
        // The assignment inside the call stores the same disposable that is registered, and the
        // label is filled right away instead of waiting for a tick.
        AddDisposable(_IDisposable = ViewModel.UserVehicleObject.WeakSubscribe(() => ViewModel.UserVehicleObject.RemainCooldownTime, OnRequirePeriodChanged));
        BusTimerLabel.text = ToTimer(ViewModel.UserVehicleObject.RemainCooldownTime);
    }
    private void OnHasTimerChanged(object sender, PropertyChangedEventArgs e)
    {
        NGUITools.SetActive(BusTimeContainer.gameObject, ViewModel.HasTimer);
    }
    private void OnRequirePeriodChanged(object sender, PropertyChangedEventArgs e)
    {
        BusTimerLabel.text = ToTimer(ViewModel.UserVehicleObject.RemainCooldownTime);
    }
    /// <summary>
    /// Seconds are rounded up and hours are folded back into minutes. For example, 3725.2 becomes
    /// 3726, which is 62 minutes and 6 seconds, giving "62 06". Likewise 59.5 gives "01 00" and 5
    /// gives "00 05". Both non-zero branches use the same format.
    /// </summary>
    private string ToTimer(float sec)
    {
        int total_sec = (int)System.Math.Ceiling(sec);
        int minutes = total_sec / 60;
        int seconds = total_sec % 60;
        int hour = minutes / 60;
        minutes %= 60;
        if(hour > 0)
        {
            minutes += (60 * hour);
            return string.Format("{0} {1}", ToDoubleLetter(minutes), ToDoubleLetter(seconds));
        }
        if(minutes > 0)
        {
            return string.Format("{0} {1}", ToDoubleLetter(minutes), ToDoubleLetter(seconds));
        }
        return string.Format("00 {0}", ToDoubleLetter(seconds));
    }
    private string ToDoubleLetter(int time)
    {
        // Pads to two digits, so 7 becomes "07"; values of 10 and above, including over 99, keep
        // all their digits.
        return time >= 10 ? time.ToString() : "0" + time;
    }
    void OnCanUpgradeChanged(object sender = null, PropertyChangedEventArgs e = null)
    {
        bool isEnabled = false;
        // Only NotEnoughLevel disables the button here; every other reason leaves it enabled and
        // labelled "UPGRADE".
        if(ViewModel.UpgradeReason != ActionFailReason.NotEnoughLevel)
        {
            UpgradeButtonLabel.text = "UPGRADE";
            isEnabled = true;
        }
        else
        {
            UpgradeButtonLabel.text = "UPGRADE AT LEVEL " + ViewModel.StructureStatusObject.UnlockLevel;
        }
        UpgradeButton.isEnabled = (isEnabled);
    }
    void OnRequireCoinChanged(object sender = null, PropertyChangedEventArgs e = null)
    {
        NGUITools.SetActive(CurrencyContainer.gameObject, true);
        // Scaling to zero hides the container while keeping it active, so the grid can reposition
        // without it. This happens when the cost is zero or the structure is already at max
        // rating.
        CurrencyContainer.transform.localScale = ViewModel.RequireCoin == 0 || ViewModel.UserStructureObject.IsMaxRating ? Vector3.zero : Vector3.one;
        CurrencyLabel.text = ViewModel.RequireCoin.ToString();
        // repositionNow asks the NGUI grid to lay out its children again on its next update.
        UpgradeButtonGrid.repositionNow = (true);
    }
    void OnItemRequirementObjectListChanged(object sender = null, PropertyChangedEventArgs e = null)
    {
        Title.text = ViewModel.UserStructureObject.StructureName.ToUpper();
    
        int n = 0;
        bool isCanUpgrade = true;
        NGUITools.SetActive(UpgradeMaterialGrid.gameObject, true);
        foreach(InnerElementView itemUI in ElementMaterialList)
        {
            // At max rating this branch runs on the first pass and returns early. The other slots
            // keep their previous state and CanUpgradeCommand is not executed.
            if(n == 0 && ViewModel.UserStructureObject.IsMaxRating)
            {
                ButtonTitle.text = "MASTERED";
                UpgradeButton.isEnabled = (false);
                ((UnityEngine.Component)itemUI).gameObject.SetActive(false);
                ((UnityEngine.Component)itemUI).gameObject.SetActive(false);
                NGUITools.SetActive(UpgradeMaterialGrid.gameObject, false);
                NGUITools.SetActive(CurrencyContainer.gameObject, false);
                return;
            }
            // Slots past the end of the list are hidden; with four slots and two requirements,
            // slots 2 and 3 are hidden.
            if(n > ViewModel.ItemRequirementObjectList.Count - 1)
            {
                ((UnityEngine.Component)itemUI).gameObject.SetActive(false);
            }
            else
            {
                ((UnityEngine.Component)itemUI).gameObject.SetActive(true);
                // Slot data comes from ItemRequirementObjectList, although the subscription that
                // triggers this handler watches UpgradeItemRequirementList.
                ItemRequirementObject itemReq = ViewModel.ItemRequirementObjectList[n];

                itemUI.ItemIcon.spriteName = itemReq.UserItemObject.IconPath;
                // The label shows held versus required quantity, for example "3/5".
                itemUI.InformationLabel.text = string.Format("{0}/{1}",itemReq.UserItemObject.Quantity, itemReq.RequireQuantity);
                Converters.LabelColor.Convert(itemUI.InformationLabel, null, null, null);
                // Any single shortfall makes the whole result false.
                if(itemReq.UserItemObject.Quantity < itemReq.RequireQuantity)
                    isCanUpgrade = false;
            }
            n++;
        }

        // The computed result goes back to the view model through the command rather than being
        // applied to the button here.
        ViewModel.CanUpgradeCommand.Execute(isCanUpgrade);
        UpgradeMaterialGrid.repositionNow = (true);
    }

    void OnGestureEvent(Gesture gesture)
    {
        if(gesture is TapGesture)
        {
            // The tap is not hit-tested, so any tap on screen closes the panel.
            ViewModel.CloseCommand.Execute(null);
        }
    }

    public override void ViewDidAppear (bool animated)
    {
        base.ViewDidAppear (animated);
        FingerGestures.OnGestureEvent += OnGestureEvent;

        // These five flags are switched off here and restored in ViewDidDisappear, so the two
        // lists must stay matched.
        CameraController.Instance.GetComponent<HoldPressRecognizer>().UseSendMessage = false;
        CameraController.Instance.GetComponent<LongPressRecognizer>().UseSendMessage = false;
        CameraController.Instance.GetComponent<TapRecognizer>().UseSendMessage = false;
        CameraController.Instance.GetComponent<FingerUpDetector>().UseSendMessage = false;
        CameraController.Instance.GetComponent<FingerDownDetector>().UseSendMessage = false;
    }
    public override void ViewDidDisappear (bool animated)
    {
        base.ViewDidDisappear (animated);
        FingerGestures.OnGestureEvent -= OnGestureEvent;

        CameraController.Instance.GetComponent<HoldPressRecognizer>().UseSendMessage = true;
        CameraController.Instance.GetComponent<LongPressRecognizer>().UseSendMessage = true;
        CameraController.Instance.GetComponent<TapRecognizer>().UseSendMessage = true;
        CameraController.Instance.GetComponent<FingerUpDetector>().UseSendMessage = true;
        CameraController.Instance.GetComponent<FingerDownDetector>().UseSendMessage = true;
    }
            
}
