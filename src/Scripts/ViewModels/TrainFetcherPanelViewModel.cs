/*
 * Drives a train panel in which a head slot and one cart slot per fetcher item are loaded with
 * items, sent away, brought back and unloaded for rewards. Init looks up the fetcher for a
 * structure, builds Collection through CreateTrain and weakly subscribes to the fetcher's State
 * and RemainActionTime, so OnTrainUserFetcherChanged and OnTrainRemainActionTimeChanged react to
 * changes made by the service. The fetcher state moves through the strings "idle", "sent", "back",
 * "reward" and "reward_collected", and slot clicks and commands write these back through
 * UserDataService. DoClose drops the subscriptions, so Init must run before it.
 */
using Cirrious.MvvmCross.ViewModels;
using BrineTor.Models;
using BrineTor.Messages;
using BrineTor.Services;
using System;
using System.Windows.Input;
using System.Collections.Generic;
using Cirrious.CrossCore.WeakSubscription;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Collections.ObjectModel;

/// <summary>
/// Every slot view model made here calls back into DoSlotClick and DoLoadClick, so the panel holds
/// all slot logic.
/// </summary>
public class TrainFetcherPanelViewModel : BaseViewModel 
{
    /// <summary>
    /// Subscriptions made by RegisterDisposables; it stays null until Init runs, and
    /// ClearDisposables iterates it, so closing needs a prior Init.
    /// </summary>
    private List<IDisposable> _DisposableList;
    public string SelectedStructureType = string.Empty;

    #region Define 
    /// <summary>
    /// Index 0 is the head slot with no item; index i (i ≥ 1) holds the fetcher item at list
    /// position i - 1, as CreateTrain builds it.
    /// </summary>
    private ObservableCollection<TrainFetcherSlotViewModel> _collection = new ObservableCollection<TrainFetcherSlotViewModel>();
    private UserFetcherObject _UserFetcherObject;
    private UserStructureObject _UserStructureObject;
    private ScrollBackgroundMovementType _ScrollBackgroundMovementType = ScrollBackgroundMovementType.Idle;
    /// <summary>
    /// Gem cost of a rush, recomputed from the fetcher's remaining time while its state is "sent".
    /// </summary>
    private int _RushCurrency = 0;
    /// <summary>
    /// Set to the XP reward, the coin reward and a trailing 0 when the train reward is taken.
    /// </summary>
    private List<int> _RewardList = null;

    private bool _IsRemainTimeEnable = false;
    private int _RemainActionTime = 0;

    private TrainFetcherPanelView.TrainDirection _TrainDirection = TrainFetcherPanelView.TrainDirection.Left;
    private BuildElementViewModel _current;
    /// <summary>
    /// Both actions start null and are assigned when the train is back (reward) or when every slot
    /// is collected (renew); each assignment raises PropertyChanged.
    /// </summary>
    private Action _OnRewardAction = null;
    private Action _OnRenewAction = null;

    private string _trainActionType;    

    public UserFetcherObject UserFetcherObject
    {
        get
        {
            return _UserFetcherObject;
        }

        set
        {
            _UserFetcherObject = value;
            RaisePropertyChanged(() => UserFetcherObject);
        }
    }
    public UserStructureObject UserStructureObject
    {
        get
        {
            return _UserStructureObject;
        }

        set
        {
            _UserStructureObject = value;
            RaisePropertyChanged(() => UserStructureObject);
        }
    }
    public int RushCurrency
    {
        get
        {
            return _RushCurrency;
        }

        set
        {
            _RushCurrency = value;
            RaisePropertyChanged(() => RushCurrency);
        }
    }
    public List<int> RewardList
    {
        get
        {
            return _RewardList;
        }

        set
        {
            _RewardList = value;
            RaisePropertyChanged(() => RewardList);
        }
    }
    public bool IsRemainTimeEnable
    {
        get
        {
            return _IsRemainTimeEnable;
        }

        set
        {
            _IsRemainTimeEnable = value;
            RaisePropertyChanged(() => IsRemainTimeEnable);
        }
    }
    public int RemainActionTime
    {
        get
        {
            return _RemainActionTime;
        }

        set
        {
            _RemainActionTime = value;
            RaisePropertyChanged(() => RemainActionTime);
        }
    }
    public TrainFetcherPanelView.TrainDirection TrainDirection
    {
        get
        {
            return _TrainDirection;
        }

        set
        {
            _TrainDirection = value;
            RaisePropertyChanged(() => TrainDirection);
        }
    }
    public BuildElementViewModel Current
    {
        get
        {
            return _current;
        }
        set
        {
            _current = value;
            RaisePropertyChanged(() => Current);
        }
    }
    /// <summary>
    /// The on reward action.
    /// </summary>
    public Action OnTrainRewardAction
    {
        get
        {
            return _OnRewardAction;
        }
        set
        {
            _OnRewardAction = value;
            RaisePropertyChanged(() => OnTrainRewardAction);
        }
    }
    /// <summary>
    /// The on renew action.
    /// </summary>
    public Action OnTrainRenewAction
    {
        get
        {
            return _OnRenewAction;
        }
        set
        {
            _OnRenewAction = value;
            RaisePropertyChanged(() => OnTrainRenewAction);
        }
    }
    public ObservableCollection<TrainFetcherSlotViewModel> Collection
    {
        get
        {
            return _collection;
        }

        set
        {
            _collection = value;
            RaisePropertyChanged(() => Collection);
        }
    }
    public ScrollBackgroundMovementType ScrollBackgroundMovementType
    {
        get
        {
            return _ScrollBackgroundMovementType;
        }
        set
        {
            _ScrollBackgroundMovementType = value;
            RaisePropertyChanged(() => ScrollBackgroundMovementType);
        }
    }
    public string TrainActionType
    {
        get
        {
            return _trainActionType;
        }

        set
        {
            _trainActionType = value;
            RaisePropertyChanged(() => TrainActionType);
        }
    }
    #endregion

    #region Command
    /// <summary>
    /// Each command is created on first read and cached, so a binding always gets the same
    /// instance.
    /// </summary>
    private ICommand _RushCommand;
    private ICommand _TrainBackWithRewardEndCommand;
    private ICommand _EngineCommand;
    private ICommand _TrainDirectionCommand;
    private ICommand _InitCommand;
    private ICommand _CheckStateCommand;

    public ICommand RushCommand
    {
        get
        {
            return _RushCommand ?? (_RushCommand = new MvxCommand(DoRush));
        }
    }
    public ICommand TrainBackWithRewardEndCommand
    {
        get
        {
            return _TrainBackWithRewardEndCommand ?? (_TrainBackWithRewardEndCommand = new MvxCommand(DoTrainBackWithRewardEnd));
        }
    }
    public ICommand EngineCommand
    {
        get
        {
            // Takes a bool: true starts the engine of every slot, false stops it.
            return _EngineCommand ?? (_EngineCommand = new MvxCommand<bool>(DoEngine));
        }
    }
    public ICommand TrainDirectionCommand
    {
        get
        {
            return _TrainDirectionCommand ?? (_TrainDirectionCommand = new MvxCommand<TrainFetcherPanelView.TrainDirection>(DoTrainDirection));
        }
    }
    public ICommand InitCommand
    {
        get
        {
            
            // Re-runs Init with the current structure, which rebuilds the train and registers new
            // subscriptions.
            return _InitCommand ?? (_InitCommand = new MvxCommand(() => Init(UserStructureObject)));
        }
    }
    public ICommand CheckStateCommand
    {
        get
        {

            return _CheckStateCommand ?? (_CheckStateCommand = new MvxCommand(CheckTrainState));
        }
    }    
    #endregion

    #region Functions on Command
    /// <summary>
    /// Dos the train direction.
    /// </summary>
    /// <param name="direction">Direction.</param>
    private void DoTrainDirection(TrainFetcherPanelView.TrainDirection direction)
    {
        TrainDirection = direction;
    }
    /// <summary>
    /// Dos the rush.
    /// </summary>
    private void DoRush()
    {
        // Only spends if the gem balance covers RushGem; otherwise the HUD gets NotEnoughGem with
        // RushGem as the amount needed.
        if (UserDataService.CanSpendGem(UserFetcherObject.RushGem))
        {
            // Hides the countdown; OnTrainUserFetcherChanged turns it back on only when the state
            // becomes "sent".
            IsRemainTimeEnable = false;
            UserDataService.PlayAudio("sfx_rush");
            UserDataService.RushUserFetcher(UserFetcherObject);
        }
        else
        {            
            this.HUDViewModel.ActionFailReasonHandle(ActionFailReason.NotEnoughGem, null, 0, 0, UserFetcherObject.RushGem);      
        }            
    }
    /// <summary>
    /// Dos the train back with reward end.    
    /// </summary>    
    private void DoTrainBackWithRewardEnd()
    {
        // Stops the engines and moves the fetcher to "reward", which through the State
        // subscription turns the train Right, then pays out.
        DoEngine(false);
        UserDataService.UpdateUserFetcherState(UserStructureObject.StructureId, "reward");
        // Example: RewardXp 50 and RewardCoin 120 give RewardList [50, 120, 0].
        RewardList = new List<int>() { UserFetcherObject.RewardXp, UserFetcherObject.RewardCoin, 0 };
        UserDataService.EarnXp(UserFetcherObject.RewardXp);
        UserDataService.EarnCoin(UserFetcherObject.RewardCoin);
        StatisticsService.LogUserSpendCurrency("coin", false, "finish_train", "train", "finish_train", UserFetcherObject.RewardCoin);
        StatisticsService.LogUserEarnXp("train", "finish_train", "finish_train", UserFetcherObject.RewardXp);
    }
    /// <summary>
    /// Dos the engine.
    /// </summary>
    /// <param name="isStart">If set to <c>true</c> is start.</param>
    private void DoEngine(bool isStart)
    {
        // Includes the head slot at index 0.
        foreach (TrainFetcherSlotViewModel tvm in Collection)
        {
            tvm.IsEngineStart = isStart;
        }
    }
    /// <summary>
    /// Dos the train reward action.
    /// </summary>
    public void DoTrainRewardAction()
    {
        // Refreshes each cart with the latest item from the service; index 0 is the head and has
        // no item, so cart i takes list entry i - 1, which needs the list to be at least
        // Collection.Count - 1 long.
        List<FetcherItemObject> tfilist = UserDataService.GetFetcherItemObjecList(UserStructureObject.StructureId);
        for (int i = 0; i < Collection.Count; i++)
        {
            if (i == 0)
            {
                continue;
            }
            Collection[i].FetcherItemObject = tfilist[i - 1];
        }
    }
    /// <summary>
    /// Dos the train renew action.
    /// </summary>
    private void DoTrainRenewAction()
    {
        // Resets the fetcher to "idle", spawns a train vehicle, rebuilds Collection from the
        // service's items and restarts the engines facing Left.
        UserDataService.UpdateUserFetcherState(UserStructureObject.StructureId, "idle");
        UserDataService.SpawnVehicle("train", true);        
        List<FetcherItemObject> tfilist = UserDataService.GetFetcherItemObjecList(UserStructureObject.StructureId);
        // Replaces Collection with a new instance, so the slot view models from the previous trip
        // are dropped.
        CreateTrain();
        TrainDirection = TrainFetcherPanelView.TrainDirection.Left;
        DoEngine(true);
    } 
    /// <summary>
    /// Dos the check moving state.
    /// </summary>
    private void CheckTrainState()
    {
        // Null-guarded so it can run before Init has loaded a fetcher.
        if (UserFetcherObject != null && UserFetcherObject.State == "back")
        {
            OnTrainRewardAction = (() => DoTrainRewardAction());
        }
    }
    #endregion

    #region UserAction
    /// <summary>
    /// Dos the slot click.
    /// </summary>
    /// <param name="vm">Vm.</param>
    public void DoSlotClick(TrainFetcherSlotViewModel vm)
    {
        // The head slot has no FetcherItemObject, so it returns before SlotState is read.
        if (vm.IsHead)
        {
            return;
        }
        // Dispatches on the slot's own state; "loaded" and "reward_collected" do nothing.
        switch (vm.FetcherItemObject.SlotState)
        {
            case "idle":
                if (vm.FetcherItemObject.SlotState == "loaded")
                {
                    UnityEngine.Debug.LogError("Shake Cart");
                    vm.IsShakeCart = true;
                    break;
                }
                // A second click on a slot whose panel is open closes it.
                if (vm.ShowFunctionPanel)
                {
                    vm.ShowFunctionPanel = false;
                    break;
                }
                // Opens the clicked slot's panel and closes every other one, so at most one is
                // open.
                foreach (TrainFetcherSlotViewModel item in Collection)
                {
                    if (item == vm)
                    {
                        item.ShowFunctionPanel = true;
                    }
                    else
                    {
                        item.ShowFunctionPanel = false;
                    }
                }
                

                break;
            case "loaded":
                break;
            case "reward":
                // If the item can be earned, the slot is only given a collect action; the reward
                // is taken when that action runs, not here.
                if (UserDataService.CanEarnItem())
                {
                    vm.OnCollectItemAction =  delegate
                    {
                        DialogCharacterAnimationMessage message = new DialogCharacterAnimationMessage(this);
                        message.TriggerAnimation = "Happy";
                        Publish(message);
                        UserDataService.EarnRewardItemBySlot(vm.FetcherItemObject, vm.FetcherItemObject.Slot);
                        // Collecting the last slot moves the fetcher to "reward_collected" and
                        // offers the renew action, which resets the train.
                        if (UserDataService.IsAllSlotRewardCollected())
                        { 
                            UserDataService.UpdateUserFetcherState(UserStructureObject.StructureId, "reward_collected");
                            OnTrainRenewAction = (() => DoTrainRenewAction());
                        }

                    };                    
                }
                else if (UserDataService.GetStorageCount() > 0)
                {
                    // Reached when the item can't be earned but the storage count is above zero:
                    // the panel closes and the HUD switches to the storage panel.
                    DoClose();
                    this.HUDViewModel.SelectedItem = this.HUDViewModel.StoragePanelViewModel;
                    this.HUDViewModel.StoragePanelViewModel.Init(UserDataService.GetUserStructureObject("storage", string.Empty), true);
                }
                else
                {
                    // With no storage the panel closes and shows a popup instead.
                    DoClose();
                    EffectPopUpText = "Repair storage first";
                }
                break;
            case "reward_collected":
                break;
        }
    }
    /// <summary>
    /// Dos the load click.
    /// </summary>
    /// <param name="vm">Vm.</param>
    public void DoLoadClick(TrainFetcherSlotViewModel vm)
    {
        // Closes the slot's menu first; if spending fails, the HUD gets the missing requirement
        // and, through the callback, retries SpendItemAction for the same slot.
        vm.ShowFunctionPanel = false;
        if (!SpendItemAction(vm))
        {
            this.HUDViewModel.ActionFailReasonHandle(ActionFailReason.NotEnoughItem, new List<ItemRequirementObject>() { vm.FetcherItemObject.RequestItemRequirementObject } , 0, 0, 0, delegate(bool isAllItemBought)
            {
                SpendItemAction(vm);
            }, "train");
        }
    }

    /// <summary>
    /// Spends the slot's required item and grants its RewardXp, returning whether the spend
    /// happened. The refresh and the all-loaded check below run either way, so a retry from
    /// DoLoadClick's callback also sends the train once every slot is loaded.
    /// </summary>
    public bool SpendItemAction(TrainFetcherSlotViewModel vm)
    {
        bool isSpendItemSuccess = false;
        if (UserDataService.CanSpendItem(vm.FetcherItemObject.RequestItemRequirementObject.UserItemObject.ItemId, vm.FetcherItemObject.RequestItemRequirementObject.RequireQuantity))
        {
            vm.RewardXP = vm.FetcherItemObject.RewardXp;
            UserDataService.EarnXp(vm.RewardXP);
            UserDataService.SpendItemByFetcherItemObject(vm.FetcherItemObject);            
            StatisticsService.LogUserEarnXp("train", "finish_train", "spend_"+ vm.FetcherItemObject.RequestItemRequirementObject.UserItemObject.ItemName + "_on_train", vm.RewardXP);
            isSpendItemSuccess = true;
            DialogCharacterAnimationMessage message = new DialogCharacterAnimationMessage(this);
            message.TriggerAnimation = "Happy";
            Publish(message);
        }

        foreach (TrainFetcherSlotViewModel tfsvm in Collection)
        {            
            // Self-assignment raises PropertyChanged for each slot, so bound views redraw with the
            // service's updated item state.
            tfsvm.FetcherItemObject = tfsvm.FetcherItemObject;
        }
        // When every slot is loaded the train departs: the engines start, the state becomes "sent"
        // and the background scrolls Left.
        if (UserDataService.IsAllSlotLoaded())
        {
            EffectPopUpText = "Bye Bye!";
            DoEngine(true);
            UserDataService.UpdateUserFetcherState(UserStructureObject.StructureId, "sent");
            ScrollBackgroundMovementType = ScrollBackgroundMovementType.Left;
        }
        return isSpendItemSuccess;
    }

    /// <summary>
    /// Raises the train user fetcher changed event.
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="e">E.</param>
    private void OnTrainUserFetcherChanged(object sender = null, PropertyChangedEventArgs e = null)
    {      
        // The defaults let Init call this directly as well as through the State subscription. The
        // countdown shows only while "sent"; "back" keeps the engines running and offers the
        // reward action, "reward" turns the train Right and stops it, and other states leave
        // direction and engines as they are.
        IsRemainTimeEnable = false;
        switch (UserFetcherObject.State)
        {
            case "idle":
                ScrollBackgroundMovementType = ScrollBackgroundMovementType.Idle;
                break;
            case "sent":
                IsRemainTimeEnable = true;
                DoEngine(true);
                ScrollBackgroundMovementType = ScrollBackgroundMovementType.Left;
                break;
            case "back":
                ScrollBackgroundMovementType = ScrollBackgroundMovementType.Idle;
                DoEngine(true);
                OnTrainRewardAction = (() => DoTrainRewardAction());
                break;
            case "reward":
                TrainDirection = TrainFetcherPanelView.TrainDirection.Right;                
                DoEngine(false);
                break;
        }
    }
    /// <summary>
    /// Raises the train remain action time changed event.
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="e">E.</param>
    private void OnTrainRemainActionTimeChanged(object sender = null, PropertyChangedEventArgs e = null)
    {
        if(UserFetcherObject.State == "sent")
        {
            // The rush cost is refreshed only while travelling, from the fetcher's remaining time,
            // not from RemainActionTime on this view model.
            RushCurrency = UserDataService.GetRushGem(UserFetcherObject.RemainActionTime);
        } 
    }
    #endregion

    #region Disposable
    /// <summary>
    /// Clears the disposables.
    /// </summary>
    private void ClearDisposables()
    {
        // Hands each subscription to the base class for removal, then starts a new empty list.
        foreach (IDisposable disposable in _DisposableList)
        {
            RemoveDisposable(disposable);
        }

        _DisposableList = new List<IDisposable>();
    }
    /// <summary>
    /// Init the specified userStructureObject.
    /// </summary>
    /// <param name="userStructureObject">User structure object.</param>
    public void Init(UserStructureObject userStructureObject)
    {           
        // Order matters: the fetcher must be set before the state handler and the subscriptions,
        // which read this instance and subscribe to it.
        UserStructureObject = userStructureObject;        
        UserFetcherObject = UserDataService.GetUserFetcherObjectByStructureId(userStructureObject.StructureId);
        CreateTrain();
        // A train that is back or waiting for its reward faces Right as soon as it is shown.
        if ((UserFetcherObject.State == "reward") || (UserFetcherObject.State == "back"))
        {
            TrainDirection = TrainFetcherPanelView.TrainDirection.Right;
        }        
        OnTrainUserFetcherChanged();
        RegisterDisposables();        
    }
    /// <summary>
    /// Registers the disposables.
    /// </summary>
    public override void RegisterDisposables()
    {
        _DisposableList = new List<IDisposable>();
        // Weak subscriptions to State and RemainActionTime drive the two handlers, and each is
        // also passed to AddDisposable.
        _DisposableList.Add(UserFetcherObject.WeakSubscribe(() => UserFetcherObject.State, OnTrainUserFetcherChanged));
        _DisposableList.Add(UserFetcherObject.WeakSubscribe(() => UserFetcherObject.RemainActionTime, OnTrainRemainActionTimeChanged));

        foreach (IDisposable disposable in _DisposableList)
        {
            AddDisposable(disposable);
        }
    }
    #endregion   
    /// <summary>
    /// Builds a new collection: one head slot with no item, then one cart per fetcher item in list
    /// order. Example: three items give four slots, the head at index 0 and carts at 1 to 3.
    /// </summary>
    private void CreateTrain()
    {        
        ObservableCollection<TrainFetcherSlotViewModel> collection = new ObservableCollection<TrainFetcherSlotViewModel>();
        List<FetcherItemObject> tfilist = UserDataService.GetFetcherItemObjecList(UserStructureObject.StructureId);        
        collection.Add(CreateViewModel(null, true));
        for (int i = 0; i < tfilist.Count; i++)
        {
            collection.Add(CreateViewModel(tfilist[i], false));
        }
        Collection = collection;
    }
    /// <summary>
    /// Each slot sends its commands back to DoSlotClick and DoLoadClick and starts with its engine
    /// off.
    /// </summary>
    private TrainFetcherSlotViewModel CreateViewModel(FetcherItemObject trainItemObject, bool isHead)
    {        
        return new TrainFetcherSlotViewModel()
        {
            IsHead = isHead,
            FetcherItemObject = trainItemObject,
            OnClickDelegate = new SlotClickedDelegate(DoSlotClick),
            OnLoadDelegate = new SlotLoadDelegate(DoLoadClick),
            IsEngineStart = false
        };
    }
    /// <summary>
    /// Drops the fetcher subscriptions before the base close.
    /// </summary>
    protected override bool DoClose()
    {
        ClearDisposables();
        return base.DoClose();
    }
}
