/*
 * Drives the order board panel: it lists the player's order spots, shows the selected spot's
 * required items or its cooldown countdown, and sends, cancels or gem-rushes orders. Init loads
 * the spot list and subscribes to each record's Removed and HasEnoughItem flags; a Removed change
 * reloads the list and subscribes again. Selecting a spot either starts watching its cooldown or
 * builds one element view model per required item. Subscriptions are held as disposables and
 * cleared on Init and on close.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using Cirrious.CrossCore.WeakSubscription;
using Cirrious.MvvmCross.ViewModels;
using BrineTor.Messages;
using BrineTor.Models;
using BrineTor.Services;
using System;

public class OrderBoardPanelViewModel : BaseUserDataPanelViewModel
{
    /// <summary>
    /// Spot the panel acts on; set by DoUpdateSelectedRequirment and read by send, remove and rush.
    /// </summary>
    public UserOrderBoardRecordObject CurrentOrderBoardSpot;
    /// <summary>
    /// Set to whichever record's HasEnoughItem changed, so the view can refresh that spot.
    /// </summary>
    UserOrderBoardRecordObject _UpdateOrderSpot;
    public UserOrderBoardRecordObject UpdateOrderSpot { get { return _UpdateOrderSpot; } set { _UpdateOrderSpot = value; RaisePropertyChanged(() => UpdateOrderSpot); } }

    string _CurrentCountdown;
    public string CurrentCountdown { get { return _CurrentCountdown; } set { _CurrentCountdown = value;RaisePropertyChanged(()=>CurrentCountdown); } }

    /// <summary>
    /// Also registered with AddDisposable, but kept in its own field so switching spots can drop
    /// just this one subscription.
    /// </summary>
    IDisposable CurrentCountDisposable = null;

    bool _IsCountingDown;
    public bool IsCountingDown { get { return _IsCountingDown; } set { _IsCountingDown = value;RaisePropertyChanged(()=>IsCountingDown); } }

    bool _IsRewardEnable;
    public bool IsRewardEnable { get { return _IsRewardEnable; } set { _IsRewardEnable = value;RaisePropertyChanged(()=>IsRewardEnable); } }

    ObservableCollection<OrderBoardItemElementViewModel> _RequirementItemList;
    public ObservableCollection<OrderBoardItemElementViewModel> RequirementItemList { get { return _RequirementItemList; } set { _RequirementItemList = value;RaisePropertyChanged(()=>RequirementItemList); } }

    List<UserOrderBoardRecordObject> _OrderBoardSpotList;
    public List<UserOrderBoardRecordObject> OrderBoardSpotList { get { return _OrderBoardSpotList; } set { _OrderBoardSpotList = value;RaisePropertyChanged(()=>OrderBoardSpotList); } }

    UserOrderBoardRecordObject _SelectedOrderBoardSpot;
    public UserOrderBoardRecordObject SelectedOrderBoardSpot {get { return _SelectedOrderBoardSpot; } set { _SelectedOrderBoardSpot = value;RaisePropertyChanged(()=>SelectedOrderBoardSpot); }}

    /// <summary>
    /// Gem price to finish the current cooldown, refreshed on each countdown change.
    /// </summary>
    int _RushCurrency;
    public int RushCurrency { get { return _RushCurrency; } set { _RushCurrency = value;RaisePropertyChanged(()=>RushCurrency); } }

    /// <summary>
    /// The order is sent only when something invokes this action, not when it is assigned.
    /// </summary>
    Action _CollectEffectAction;
    public Action CollectEffectAction { get { return _CollectEffectAction; } set { _CollectEffectAction = value;RaisePropertyChanged(()=>CollectEffectAction); } }

    public List<UserOrderBoardItemObject> UserOrderBoardItemObjectList;

    #region command

    ICommand _UpdateRequirmentCommand;
    public ICommand UpdateRequirmentCommand { get { return _UpdateRequirmentCommand ?? (_UpdateRequirmentCommand = new MvxCommand<UserOrderBoardRecordObject>(DoUpdateRequirment)); } }
    /// <summary>
    /// Only refreshes UserOrderBoardItemObjectList; the bound RequirementItemList is untouched.
    /// </summary>
    void DoUpdateRequirment(UserOrderBoardRecordObject record)
    {
        UserOrderBoardItemObjectList = UserDataService.GetUserOrderBoardItemObjectList(record);
    }

    ICommand _UpdateSelectedRequirmentCommand;
    public ICommand UpdateSelectedRequirmentCommand { get { return _UpdateSelectedRequirmentCommand ?? (_UpdateSelectedRequirmentCommand = new MvxCommand<UserOrderBoardRecordObject>(DoUpdateSelectedRequirment)); } }
    void DoUpdateSelectedRequirment(UserOrderBoardRecordObject record)
    {
        CurrentOrderBoardSpot = record;

        // A positive cooldown shows the countdown instead of the items; zero or less builds the
        // requirement list.
        if (record.RemainCooldownTime > 0)
        {
            IsCountingDown = true;
            // Disposes and unregisters the previous countdown subscription so only one spot drives
            // CurrentCountdown.
            if (CurrentCountDisposable != null)
            {
                CurrentCountDisposable.Dispose();
                RemoveDisposable(CurrentCountDisposable);
            }

			IDisposable disposable = CurrentCountDisposable = record.WeakSubscribe(() => record.RemainCooldownTime, OnCurrentCountdownChange);
			AddDisposable(disposable);

            // Called once directly so the text and price show before the first change
            // notification.
            OnCurrentCountdownChange(record);
        }
        else
        {
            IsCountingDown = false;

            List<UserOrderBoardItemObject> userOrderBoardItemObjectList = UserDataService.GetUserOrderBoardItemObjectList(record);
            ObservableCollection<OrderBoardItemElementViewModel> tmpList = new ObservableCollection<OrderBoardItemElementViewModel>();
            for (int i = 0; i < userOrderBoardItemObjectList.Count; i++)
            {
                // One element view model per required item, in the service's order; the list is
                // swapped in whole so the view gets a single change.
                tmpList.Add(new OrderBoardItemElementViewModel { UserOrderBoardItemObject = userOrderBoardItemObjectList[i] });
            }
            RequirementItemList = tmpList;
        }

        IsRewardEnable = true;
    }

    ICommand _SendCommand;
    public ICommand SendCommand { get { return _SendCommand ?? (_SendCommand = new MvxCommand(DoSend)); } }
    void DoSend()
    {
        // With enough items the order goes out at once; otherwise the failure handler lists what
        // is missing and calls back with whether all of it was bought.
        if (CurrentOrderBoardSpot.HasEnoughItem)
        {
            SendAction();
            if (UserDataService.IsTutorialStarted("SellResource1"))
            {
                UserDataService.TutorialTransition("SellResource1");
            }
        }
        else
        {
            HUDViewModel.ActionFailReasonHandle(
                ActionFailReason.NotEnoughItem,
                UserDataService.GetUserOrderBoardItemRequirementObjectList(CurrentOrderBoardSpot),
                0, 0, 0,
                (isAllItemBought) => { SendAction(isAllItemBought); },
                "order_board"); 
        }
    }

    void SendAction(bool isAllItemBought=true)
    {
        // A false result from the buy flow leaves the order unsent.
        if (!isAllItemBought) return;

        DialogCharacterAnimationMessage message = new DialogCharacterAnimationMessage(this);
        message.TriggerAnimation = "Happy3";
        Publish(message);

        // The closure reads CurrentOrderBoardSpot when invoked, not when assigned, so a spot
        // change in between sends the newer spot.
        CollectEffectAction = () =>
        {
            UserDataService.SendUserOrderBoard(CurrentOrderBoardSpot);
            // Reloads and re-subscribes the list if sending marked the record Removed.
            OnRemainCooldownTimeChanged(CurrentOrderBoardSpot);
            if (UserDataService.IsTutorialStarted("SellResource1"))
            {
                UserDataService.FinishTutorial("SellResource1");
            }
            SelectedOrderBoardSpot = UserDataService.GetCanFinishUserOrderBoardRecord();

        };
    }

    ICommand _RemoveCommand;
    public ICommand RemoveCommand { get { return _RemoveCommand ?? (_RemoveCommand = new MvxCommand(DoRemove)); } }
    void DoRemove()
    {
        // Reassigning the same spot raises the selection change so the view redraws it after
        // cancelling.
        UserDataService.CancelUserOrderBoard(CurrentOrderBoardSpot);
        RegisterDisposables();
        SelectedOrderBoardSpot = CurrentOrderBoardSpot;
    }

    ICommand _RushCommand;
    public ICommand RushCommand { get { return _RushCommand ?? (_RushCommand = new MvxCommand(DoRush)); } }
    void DoRush()
    {
        // Gems are logged before they are spent; after the refresh the list is reloaded and the
        // same spot reselected so its new state shows.
        if (UserDataService.CanSpendGem(RushCurrency))
        {
            UserDataService.UpdateGemSpeedup();
            UserDataService.PlayAudio("sfx_rush");

            string reason = string.Format("rush_for_order_board");
            StatisticsService.LogIapActionSequence("gem", 0, reason, RushCurrency);
            StatisticsService.LogUserSpendCurrency("gem", true, "rush", "order_board", reason, RushCurrency);

            UserDataService.SpendGem(RushCurrency);

            UserDataService.RefreshUserOrderBoard(CurrentOrderBoardSpot,true);
            OrderBoardSpotList = UserDataService.GetUserOrderBoardRecordObjectList();
            SelectedOrderBoardSpot = CurrentOrderBoardSpot;
        }
        else
        {
            HUDViewModel.ActionFailReasonHandle(ActionFailReason.NotEnoughGem, null, 0, 0, RushCurrency);
        }
    }

    ICommand _InitCommand;
    public ICommand InitCommand { get { return _InitCommand ?? (_InitCommand = new MvxCommand(Init)); } }
    public new void Init()
    {
        // Clears old subscriptions first so reopening the panel does not stack them.
        ClearDisposables();

        base.Init();

        Publish(new RemovePreBuildStructureMessage(this));

        OrderBoardSpotList = UserDataService.GetUserOrderBoardRecordObjectList();

        RegisterDisposables();

        // At most one of the two opening tutorials is finished per call, and only the first also
        // checks for the next tutorial to start.
        if (UserDataService.IsTutorialStarted("OpenSellResource1"))
        {
            UserDataService.FinishTutorial("OpenSellResource1");
            UserDataService.CheckStartTutorial();
        }
        else if (UserDataService.IsTutorialStarted("OpenSellCrafted1"))
        {
            UserDataService.FinishTutorial("OpenSellCrafted1");
        }

        SelectedOrderBoardSpot = UserDataService.GetCanFinishUserOrderBoardRecord();
    }

    /// <summary>
    /// Subscribes each record's Removed flag and HasEnoughItem flag to their handlers.
    /// </summary>
    public override void RegisterDisposables()
    {
        foreach (UserOrderBoardRecordObject record in OrderBoardSpotList)
        {
            AddDisposable(record.WeakSubscribe(() => record.Removed, OnRemainCooldownTimeChanged));
            AddDisposable(record.WeakSubscribe(() => record.HasEnoughItem, OnHasEnoughItemChanged));
        }
    }

    void OnHasEnoughItemChanged(object sender = null, PropertyChangedEventArgs e = null)
    {
        UserOrderBoardRecordObject userOrderBoardRecordObject = sender as UserOrderBoardRecordObject;
        UpdateOrderSpot = userOrderBoardRecordObject;
    }

    /// <summary>
    /// Acts only when Removed is true: resets it to false, reloads the spot list and subscribes to
    /// the new records.
    /// </summary>
    void OnRemainCooldownTimeChanged(object sender = null, PropertyChangedEventArgs e = null)
    {
        UserOrderBoardRecordObject record = sender as UserOrderBoardRecordObject;
        if (record.Removed)
        {
            record.Removed=!record.Removed; //reset
            OrderBoardSpotList = UserDataService.GetUserOrderBoardRecordObjectList();
            RegisterDisposables();
        }
    }

    /// <summary>
    /// Shows the raw remaining time as text, e.g. 120 becomes "120", and prices a rush for it.
    /// </summary>
    void OnCurrentCountdownChange(object sender,PropertyChangedEventArgs e=null)
    {
        int remainCooldownTime = (sender as UserOrderBoardRecordObject).RemainCooldownTime;
        CurrentCountdown = remainCooldownTime.ToString();
        RushCurrency = UserDataService.GetRushGem(remainCooldownTime);
    }

    /// <summary>
    /// Logs the close and drops every subscription, including the countdown, before the base close.
    /// </summary>
    protected override bool DoClose() {

        StatisticsService.LogCloseOrderBoardPanel();
        ClearDisposables();
        return base.DoClose();
    }
    #endregion command
}
