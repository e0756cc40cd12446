/*
 * View models for a structure's adventure panel, where the user places required items into slots,
 * starts an adventure, rushes it with gems and collects rewards. Init loads the slot data from
 * UserDataService and picks a state: Adventure when the structure's ActionType is "adventure",
 * Reward when any slot has a reward item, and Idle otherwise. It then builds the recipe, slot and
 * chance lists, except in Reward state, where only RewardList is built. Dropping a recipe item
 * fills the first free slot and lowers its quantity, and removing it gives the quantity back. Both
 * paths then recompute rewards through UserDataService and call UpdateChance, so the slot data and
 * the chance list stay in step.
 */
using System.Linq;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using Cirrious.MvvmCross.ViewModels;
using Cirrious.CrossCore.WeakSubscription;
using UnityEngine;
using BrineTor.Services;
using System.ComponentModel;
using BrineTor.ViewModels;
using BrineTor;
using BrineTor.Models.DB;
using BrineTor.Models;
using BrineTor.Messages;
public class AdventureRecipeElementViewModel : BaseItemElementViewModel
{
    /// <summary>
    /// The requirement this entry was built from; its RequireQuantity is the amount one drop needs,
    /// which DoDrop compares against Quantity.
    /// </summary>
    public ItemRequirementObject ItemRequirementObject;

    private int _Quantity;

    /// <summary>
    /// Starts as the user's owned count in CreateViewModel, goes down by RequireQuantity on each
    /// drop and back up on removal or purchase.
    /// </summary>
    public int Quantity
    {
        get { return _Quantity; }
        set { _Quantity = value; RaisePropertyChanged(() => Quantity); }
    }
}

/// <summary>
/// One adventure slot that holds at most one item; slots after the first locked one are hidden
/// through IsDisplayed.
/// </summary>
public class AdventureSlotViewModel : BaseItemElementViewModel
{
    /// <summary>
    /// Set to the panel's OnAddSlotClicked by CreateOrUpdateViewModel and invoked from DoClick.
    /// </summary>
    public OnItemClickDelegate OnClickDelegate;
    /// <summary>
    /// Gives DoRemove access to the panel's recipe list, structure, chance refresh and slot list.
    /// </summary>
    public AdventurePanelViewModel Parent;

    private bool _IsDisplayed;
    private bool _IsSelected;
    private bool _IsRemovable;
    private UserAdventureSlotObject _UserAdventureSlotObject;

    public bool IsDisplayed
    {
        get { return _IsDisplayed; }
        set { _IsDisplayed = value; RaisePropertyChanged(() => IsDisplayed); }
    }

    public bool IsSelected
    {
        get { return _IsSelected; }
        set { _IsSelected = value; RaisePropertyChanged(() => IsSelected); }
    }

    public bool IsRemovable
    {
        get { return _IsRemovable; }
        set { _IsRemovable = value; RaisePropertyChanged(() => IsRemovable); }
    }

    public UserAdventureSlotObject UserAdventureSlotObject
    {
        get { return _UserAdventureSlotObject; }
        set { _UserAdventureSlotObject = value; RaisePropertyChanged(() => UserAdventureSlotObject); }
    }

    private ICommand _RemoveCommand;

    public ICommand RemoveCommand
    {
        get
        {
            return _RemoveCommand ?? (_RemoveCommand = new MvxCommand(DoRemove));
        }
    }

    /// <summary>
    /// Returns this slot's item to every recipe entry with the same item id. For example, a recipe
    /// at 3 with a slot RequireQuantity of 2 goes back to 5. It then empties the slot and
    /// recomputes rewards and chances.
    /// </summary>
    private void DoRemove()
    {
        IsSelected = false;
        foreach(AdventureRecipeElementViewModel r in Parent.RecipeList)
        {
            if (r.UserItemObject.ItemId == UserAdventureSlotObject.UserItemObject.ItemId)
            {
                r.Quantity += RequireQuantity;
            }
        }
        UserAdventureSlotObject.UserItemObject = null;
        // Assigning the same object back raises a change notification, because the setter does not
        // compare values, so views bound to the slot refresh after the item is cleared.
        UserAdventureSlotObject = UserAdventureSlotObject;
        // The reward list must be recomputed from the slots' current items before UpdateChance
        // re-reads the chance objects.
        UserDataService.UpdateAdventureRewardObjectList(Parent.UserStructureObject);
        Parent.UpdateChance();
        // The self-assignment re-raises SlotList so that bindings such as HasSelectedItem are
        // evaluated again.
        Parent.SlotList = Parent.SlotList;
    }

    public void Init()
    {
    }

    protected override void DoClick()
    {
        OnClickDelegate(this);
    }
}

/// <summary>
/// One collectable reward, built in Reward state from a slot that carries a reward item.
/// </summary>
public class AdventureRewardElementViewModel : BaseItemElementViewModel
{
    public OnClickDelegate  OnCollectDelegate;

    private UserAdventureSlotObject _UserAdventureSlotObject;
    private bool _Isfinsih;

    private ICommand _CollectCommand;
    public UserAdventureSlotObject UserAdventureSlotObject
    {
        get { return _UserAdventureSlotObject; }
        set { _UserAdventureSlotObject = value; RaisePropertyChanged(() => UserAdventureSlotObject); }
    }

    public bool IsFinish
    {
        get { return _Isfinsih; }
        set { _Isfinsih = value; RaisePropertyChanged(() => IsFinish); }
    }

    public ICommand CollectCommand
    {     
        get
        {
            return _CollectCommand ?? (_CollectCommand = new MvxCommand(DoCollect));
        }
    }

    /// <summary>
    /// The delegate is cleared after its first call, so repeated taps on the same entry trigger
    /// collection at most once, even when OnCollectClicked ends up closing the panel instead.
    /// </summary>
    private void DoCollect()
    {
        if (OnCollectDelegate != null)
        {
            OnCollectDelegate(this);
            OnCollectDelegate = null;
        }
    }
}

public class AdventurePanelViewModel : BaseViewModel
{
    /// <summary>
    /// Idle means slots can be filled, Adventure means one is running, and Reward means rewards
    /// wait to be collected.
    /// </summary>
    public enum AdventureState
    {
        Idle,
        Adventure,
        Reward
    }

    private AdventureState _CurrentState;
    public AdventureState CurrentState
    {
        get { return _CurrentState; }
        set { _CurrentState = value; RaisePropertyChanged(() => CurrentState); }
    }

    /// <summary>
    /// Slot data in slot order; SlotList is built index-aligned with it, and UpdateUI depends on
    /// that alignment.
    /// </summary>
    public List<UserAdventureSlotObject> UserAdventureSlotObjectList;


    public Structure Structure { get; set; }

    private bool _HasBonus = false;
    public bool HasBonus
    {
        get { return _HasBonus; }
        set { _HasBonus = value; RaisePropertyChanged(() => HasBonus); }
    }

    private UserStructureObject _UserStructureObject;
    public UserStructureObject UserStructureObject
    {
        get { return _UserStructureObject; }
        set { _UserStructureObject = value; RaisePropertyChanged(() => UserStructureObject); }
    }

    private ObservableCollection<AdventureSlotViewModel> _SlotList;
    public ObservableCollection<AdventureSlotViewModel> SlotList
    {
        get { return _SlotList; }
        set { _SlotList = value; RaisePropertyChanged(() => SlotList); }
    }

    private ObservableCollection<AdventureRewardElementViewModel> _RewardList;
    public ObservableCollection<AdventureRewardElementViewModel> RewardList
    {
        get { return _RewardList; }
        set { _RewardList = value; RaisePropertyChanged(() => RewardList); }
    }

    private ObservableCollection<AdventureRecipeElementViewModel> _RecipeList;
    public ObservableCollection<AdventureRecipeElementViewModel> RecipeList
    {
        get { return _RecipeList; }
        set { _RecipeList = value; RaisePropertyChanged(() => RecipeList); }
    }

    private ObservableCollection<AdventureChanceElementViewModel> _ChanceList;
    public ObservableCollection<AdventureChanceElementViewModel> ChanceList
    {
        get { return _ChanceList; }
        set { _ChanceList = value; RaisePropertyChanged(() => ChanceList); }
    }

    /// <summary>
    /// Set to true after the slots are built or a slot is bought; this class never sets it back to
    /// false, so the change notification itself carries the signal.
    /// </summary>
    private bool _UpdateSlotGrid;
    public bool UpdateSlotGrid
    {
        get { return _UpdateSlotGrid; }
        set { _UpdateSlotGrid = value; RaisePropertyChanged(() => UpdateSlotGrid); }
    }

    private int _RushCurrency;
    /// <summary>
    /// Gem cost of rushing, recomputed from RemainActionTime by OnRemainActionTimeChanged.
    /// </summary>
    public int RushAmount
    {
        get { return _RushCurrency; }
        set { _RushCurrency = value; RaisePropertyChanged(() => RushAmount); }
    }

    /// <summary>
    /// True when any displayed slot currently has an item placed.
    /// </summary>
    public bool HasSelectedItem
    {
        get
        {
            return SlotList.Where(x => x.IsSelected && x.IsDisplayed).Count() > 0;
        }
    }

    public AdventurePanelViewModel()
    {
    }

    private ICommand _DropCommand;

    public ICommand DropCommand
    {
        get
        {
            return _DropCommand ?? (_DropCommand = new MvxCommand<AdventureRecipeElementViewModel>
                                    (DoDrop));
        }
    }

    private ICommand _RushCommand;

    public ICommand RushCommand
    {
        get
        {
            return _RushCommand ?? (_RushCommand = new MvxCommand(DoRush));
        }
    }

    /// <summary>
    /// If enough gems are available, it rushes the structure, moves to Reward and closes the panel.
    /// Otherwise the failure handler receives RushAmount as the amount needed.
    /// </summary>
    private void DoRush()
    {
        if(UserDataService.CanSpendGem(RushAmount))
        {
            UserDataService.RushUserStructure(UserStructureObject);
            CurrentState = AdventureState.Reward;
            UserDataService.PlayAudio("sfx_rush");
            DoClose();
        }
        else
        {
            HUDViewModel.ActionFailReasonHandle(ActionFailReason.NotEnoughGem, null, 0, 0, RushAmount);
        }

    }

    private ICommand _StartAdventureCommand;

    public ICommand StartAdventureCommand
    {     
        get
        {
            return _StartAdventureCommand ?? (_StartAdventureCommand = new MvxCommand<AdventureRecipeElementViewModel>
                                    (DoStartAdventure));
        }
    }

    private void DoStartAdventure(AdventureRecipeElementViewModel obj)
    {
        ActionFailReason reason;
        // A failed start is only logged; the state and the slots stay as they were.
        if((reason = AdventureAction(obj)) != ActionFailReason.Success)
        {
            Debug.Log("reason: " + reason);
        }
    }

    private ActionFailReason AdventureAction(AdventureRecipeElementViewModel targetVM)
    {
        ActionFailReason reason;
        // The value of reason comes from CanStartAdventure, and the caller compares it against
        // Success.
        if (UserDataService.CanStartAdventure(UserStructureObject, out reason))
        {
            UserDataService.StartAdventure(UserStructureObject);
            CurrentState = AdventureState.Adventure;

            // Slots are marked not removable once the adventure is running.
            foreach(AdventureSlotViewModel slot in SlotList)
            {
                slot.IsRemovable = false;
            }
            // Refreshes the rush cost at once for the newly started adventure instead of waiting
            // for a RemainActionTime change.
            OnRemainActionTimeChanged();
            DoClose();

        }
        return reason;
    }

    /// <summary>
    /// Ignored while an adventure runs. Otherwise it targets the first slot that is displayed,
    /// empty and not "lock", and does nothing if no slot qualifies. If the user has too few items,
    /// a purchase panel opens. For example, with 2 needed and 1 owned, a purchase raises the count
    /// to 3, and the fill leaves 1.
    /// </summary>
    private void DoDrop(AdventureRecipeElementViewModel obj)
    {
        if(CurrentState == AdventureState.Adventure)
        {
            return;
        }
        foreach (AdventureSlotViewModel slot in SlotList)
        {
            // A local copy, so the purchase callback, which runs later, still refers to this
            // chosen slot.
            AdventureSlotViewModel temp = slot;
            if (slot.IsSelected != true && slot.IsDisplayed == true && slot.UserAdventureSlotObject.State != "lock")
            {
                if(obj.Quantity < obj.ItemRequirementObject.RequireQuantity)
                {
                    HUDViewModel.ShowNotEnoughPanel(obj.ItemRequirementObject.UserItemObject, obj.ItemRequirementObject.RequireQuantity, delegate(bool bought)
                    {
                        if(bought)
                        {
                            obj.Quantity += obj.ItemRequirementObject.RequireQuantity;
                            SelectItemToSlot(temp, obj);
                        }
                    }, UserDataService.GetStatisticName("adventure", UserStructureObject.StructureName));
                    // Returns right after showing the purchase panel; the slot is filled only if
                    // the callback reports a purchase.
                    return;
                }
                SelectItemToSlot(temp, obj);
                return;
            }
        }
    }

    /// <summary>
    /// Puts the item into the slot and records its RequireQuantity, which DoRemove later returns.
    /// It recomputes rewards and chances, then subtracts the quantity from the recipe entry.
    /// </summary>
    private void SelectItemToSlot(AdventureSlotViewModel slot, AdventureRecipeElementViewModel obj)
    {
        slot.IsSelected = true;
        slot.RequireQuantity = obj.ItemRequirementObject.RequireQuantity;
        slot.UserAdventureSlotObject.UserItemObject = obj.UserItemObject;
        // Self-assignment raises the slot's change notification after its item is set.
        slot.UserAdventureSlotObject = slot.UserAdventureSlotObject;
        UserDataService.UpdateAdventureRewardObjectList(UserStructureObject);
        UpdateChance();
        obj.Quantity -= slot.RequireQuantity;
        SlotList = SlotList;
    }

    /// <summary>
    /// Re-raises each chance object so its view refreshes. HasBonus becomes true when any
    /// ItemChance is above its BaseItemChance; an empty list gives false.
    /// </summary>
    public void UpdateChance()
    {
        bool hasBonus = false;
        foreach(AdventureChanceElementViewModel chance in ChanceList)
        { 
            chance.AdventureRewardChanceObject = chance.AdventureRewardChanceObject;
            if(chance.AdventureRewardChanceObject.ItemChance > chance.AdventureRewardChanceObject.BaseItemChance)
            {
                hasBonus = true;
            }
        }
        HasBonus = hasBonus;
    }
    
    public void Init(UserStructureObject userStructureObject)
    {
        // Drops earlier subscriptions so that calling Init again does not stack handlers.
        ClearDisposables();

        Publish(new RemovePreBuildStructureMessage(this));
        UserStructureObject = userStructureObject;
        UserAdventureSlotObjectList = UserDataService.GetUserAdventureSlotObjectList(UserStructureObject);
        HasBonus = false;

        // The Adventure state still goes on to build the recipe, slot and chance lists below.
        if (UserStructureObject.ActionType == "adventure")
        {
            CurrentState = AdventureState.Adventure;
            RegisterDisposables();
        }
        else
        {
            var QueryResult = from UserAdventureSlotObject x in UserAdventureSlotObjectList
            where x.RewardItemObject != null
            select x;


            if(QueryResult.Count() > 0)
            {
                CurrentState = AdventureState.Reward;
                RewardList = new ObservableCollection<AdventureRewardElementViewModel>(
                    QueryResult.Select(x => CreateRewardViewModel(x))
                    );
                RegisterDisposables();
                // Reward state returns here, so the recipe, slot and chance lists are not rebuilt
                // in this call.
                return;
            }
            else
                CurrentState = AdventureState.Idle;
            RegisterDisposables();
        }
        RecipeList = new ObservableCollection<AdventureRecipeElementViewModel>(UserDataService.GetAdventureItemRequirementList(UserStructureObject).Select(
            x => CreateViewModel(x)));


        ObservableCollection<AdventureSlotViewModel> TempSlotList = new ObservableCollection<AdventureSlotViewModel>();

        bool isDisplay = true;
        // The flag changes only after a locked slot is created, so the first locked slot stays
        // visible and later slots are hidden. For example, open, lock, lock gives displayed,
        // displayed, hidden.
        for(int index = 0; index < UserAdventureSlotObjectList.Count; index++)
        {
            AdventureSlotViewModel viewModel = CreateOrUpdateViewModel(UserAdventureSlotObjectList[index], isDisplay);
            if(viewModel.UserAdventureSlotObject.State == "lock")
            {
                isDisplay = false;
            }
            TempSlotList.Add(viewModel);
        }
        SlotList = TempSlotList;

        UpdateSlotGrid = true;


        ChanceList = new ObservableCollection<AdventureChanceElementViewModel>(UserDataService.GetAdventureRewardChanceObjectList(UserStructureObject).Select(
            x => CreateViewModel(x)));
        UpdateChance();
    }

    /// <summary>
    /// Both subscriptions are weak and are kept through AddDisposable, so ClearDisposables releases
    /// them. The direct call at the end sets RushAmount right away.
    /// </summary>
    public override void RegisterDisposables()
    {
        AddDisposable(UserStructureObject.WeakSubscribe(() => UserStructureObject.RemainActionTime, OnRemainActionTimeChanged));

        AddDisposable(UserDataService.UserAdventureUpdated.WeakSubscribe(OnUserAdventureUpdated));
        OnRemainActionTimeChanged();
    }

    /// <summary>
    /// Parameters default to null so the method can serve both as a property-change handler and as
    /// a direct call.
    /// </summary>
    void  OnRemainActionTimeChanged(object sender = null, PropertyChangedEventArgs e = null)
    {
        if(UserStructureObject != null)
        {
            RushAmount = UserDataService.GetRushGem(UserStructureObject.RemainActionTime);
        }
    }

    /// <summary>
    /// Closes the panel when adventure data changes while this panel is the HUD's selected item and
    /// an adventure is running.
    /// </summary>
    public void OnUserAdventureUpdated(object sender, AdventureItemUpdatedEventArgs e)
    {
        if(this.HUDViewModel.SelectedItem == this && CurrentState == AdventureState.Adventure)
        {
            DoClose();
        }
    }

    /// <summary>
    /// Quantity starts from the user's owned count for the required item.
    /// </summary>
    public AdventureRecipeElementViewModel CreateViewModel(ItemRequirementObject obj)
    {
        AdventureRecipeElementViewModel result = new AdventureRecipeElementViewModel();
        result.UserItemObject = obj.UserItemObject;
        result.ItemRequirementObject = obj;
        result.Quantity = obj.UserItemObject.Quantity;
        return result;
    }

    /// <summary>
    /// Each reward entry is wired to OnCollectClicked, which the entry calls once from DoCollect.
    /// </summary>
    AdventureRewardElementViewModel CreateRewardViewModel(UserAdventureSlotObject userAdventureSlotObject, bool isDisplay = true, AdventureSlotViewModel viewModel = null)
    {
        AdventureRewardElementViewModel result = new AdventureRewardElementViewModel();

        result.OnCollectDelegate = OnCollectClicked;
        result.UserAdventureSlotObject = userAdventureSlotObject;
        return result;
    }

    /// <summary>
    /// Reuses the given slot view model when one is passed, as UpdateUI does; otherwise it creates
    /// one. Either way it rewires the data, click delegate, parent and visibility.
    /// </summary>
    AdventureSlotViewModel CreateOrUpdateViewModel(UserAdventureSlotObject userAdventureSlotObject, bool isDisplay = true, AdventureSlotViewModel viewModel = null)
    {
        if(viewModel == null)
        {
            viewModel = new AdventureSlotViewModel();    
        }
        viewModel.UserAdventureSlotObject = userAdventureSlotObject;
        viewModel.OnClickDelegate = OnAddSlotClicked;
        viewModel.Parent = this;
        viewModel.Init();
        viewModel.IsDisplayed = isDisplay;
        return viewModel;
    }

    AdventureChanceElementViewModel CreateViewModel(AdventureRewardChanceObject obj)
    {
        AdventureChanceElementViewModel result = new AdventureChanceElementViewModel();
        result.AdventureRewardChanceObject = obj;
        return result;
    }

    /// <summary>
    /// If the item can be earned, it grants the reward, runs the after-collection step and advances
    /// the "collect" achievement by the reward quantity. When no entry in RewardList still has a
    /// reward item, it reports everything collected and closes. Otherwise it closes the panel and
    /// opens the storage panel if storage exists, or shows a message if it does not.
    /// </summary>
    void OnCollectClicked(BaseViewModel viewModel)
    {
        AdventureRewardElementViewModel temp = (AdventureRewardElementViewModel)viewModel;
        if(UserDataService.CanEarnItem())
        {
            temp.IsFinish = true;
            UserDataService.EarnItem(temp.UserAdventureSlotObject.RewardItemObject.ItemId, temp.UserAdventureSlotObject.RewardItemQuantity);
            UserDataService.AfterCollectionAdventureRewardAction(temp.UserAdventureSlotObject);
            bool IsEmptyList = true;

            UserDataService.UpdateAchievementProgress(
                "collect",
                UserStructureObject.StructureName.ToLower(),
                temp.UserAdventureSlotObject.RewardItemQuantity
            );

            foreach (AdventureRewardElementViewModel reward in RewardList)
            {
                if (reward.UserAdventureSlotObject.RewardItemObject != null)
                {
                    IsEmptyList = false;
                }
            }
            if (IsEmptyList)
            {
                UserDataService.CollectedAllAdventureRewards(UserStructureObject);
                DoClose();
            }
        }
        else if(UserDataService.GetStorageCount() > 0)
        {
            DoClose();
            HUDViewModel.SelectedItem = HUDViewModel.StoragePanelViewModel;
            HUDViewModel.StoragePanelViewModel.Init(UserDataService.GetUserStructureObject("storage",string.Empty), true);
        }
        else
        {
            DoClose();
            EffectPopUpText = "Repair storage first";
        }

    }

    /// <summary>
    /// Tries to buy the slot; on failure, the handler receives the slot's UnlockGem as the gems
    /// needed. The slots are refreshed either way.
    /// </summary>
    void OnAddSlotClicked(BaseViewModel viewModel)
    {
        AdventureSlotViewModel slot = (AdventureSlotViewModel)viewModel;
        if(!UserDataService.BuyUserAdventreSlot(slot.UserAdventureSlotObject))
        {
            HUDViewModel.ActionFailReasonHandle(ActionFailReason.NotEnoughGem, null, 0, 0, slot.UserAdventureSlotObject.UnlockGem);
        }
        UpdateUI();
        UpdateSlotGrid = true;
    }

    /// <summary>
    /// Refreshes the existing slot view models in place by index, so SlotList must have at least as
    /// many entries as UserAdventureSlotObjectList. It uses the same display rule as Init.
    /// </summary>
    void UpdateUI()
    {
        bool isDisplay = true;
        for(int index = 0; index < UserAdventureSlotObjectList.Count; index++)
        {
            AdventureSlotViewModel viewModel = CreateOrUpdateViewModel(UserAdventureSlotObjectList[index], isDisplay, SlotList[index]);
            if (viewModel.UserAdventureSlotObject.State == "lock")
            {
                // Self-assignment re-raises the locked slot's notification so its view can pick up
                // the new state.
                SlotList[index].UserAdventureSlotObject = SlotList[index].UserAdventureSlotObject;
                isDisplay = false;
            }
        }
    }

    /// <summary>
    /// When no adventure is running and the structure is idle, it clears the item from every slot
    /// so that nothing stays placed after the panel closes.
    /// </summary>
    protected override bool DoClose()
    {
        if(CurrentState != AdventureState.Adventure && UserStructureObject.ActionType == "idle" && SlotList != null)
        {
            foreach (AdventureSlotViewModel slot in SlotList)
            {
                slot.UserAdventureSlotObject.UserItemObject = null;
            }
        }
        return base.DoClose();
    }
}
