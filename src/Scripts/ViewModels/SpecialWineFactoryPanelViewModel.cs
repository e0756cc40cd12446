/*
 * Drives a special-wine crafting panel in which items are dragged from a requirement list into
 * factory slots and then combined or rushed. Init loads the structure and its special wine slot,
 * sets the crafting flags and calls DoSetCraftStep(0). That call loads the item list for the step,
 * rebuilds or refills the requirement view models, and builds six factory slots once. Drops and
 * clicks go through OnSlotDropped and OnSlotClicked into UpdateSlotSelection, which moves one unit
 * of quantity between a requirement and a slot, advances the drag tutorials, switches steps based
 * on slot 2 and recomputes CanCombine. DoCombine and DoRush lock or release the slots, hand off to
 * UserDataService and close the panel.
 */
using System.Linq;
using Cirrious.MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using BrineTor.Models;
using BrineTor.Services;
using UnityEngine;
using BrineTor.ViewModels;
using Cirrious.CrossCore.WeakSubscription;

public class SpecialWineFactoryPanelViewModel : BaseUserDataPanelViewModel
{
    /// <summary>
    /// Recomputed on each Init as the number of special wines that have RewardGem above zero and
    /// HaveMaterial set.
    /// </summary>
    public int NewWineCount;
    /// <summary>
    /// Full item list for the current step; the requirement view models show only its first
    /// ContainerMaxSize entries, and OnInitItem indexes it by realIndex.
    /// </summary>
    private List<UserItemObject> RequirementItemObjectList;

    private UserStructureObject _UserStructureObject;


    public UserStructureObject UserStructureObject
    {
        get { return _UserStructureObject; }
        set
        {
            _UserStructureObject = value;
            RaisePropertyChanged(() => UserStructureObject);
        }
    }

    private UserSpecialWineSlotObject _UserSpecialWineSlotObject;

    public UserSpecialWineSlotObject UserSpecialWineSlotObject
    {
        get { return _UserSpecialWineSlotObject; }
        set
        {
            _UserSpecialWineSlotObject = value;
            RaisePropertyChanged(() => UserSpecialWineSlotObject);
        }
    }

    private int _RushCurrency;
    public int RushCurrency
    {
        get { return _RushCurrency; }
        set
        {
            _RushCurrency = value;
            RaisePropertyChanged(() => RushCurrency);
        }
    }

    private bool _isCrafting;

    /// <summary>
    /// Switching this flag also turns dragging on or off for every requirement view model, so items
    /// cannot be dragged while a craft runs; the null check covers the first Init, before any
    /// requirement view models exist.
    /// </summary>
    public bool IsCrafting
    {
        get { return _isCrafting; }
        set
        {
            _isCrafting = value;
            if (SpecialWineCraftRequirementList != null)
            {
                foreach (SpecialWineCraftRequirementViewModel vm in SpecialWineCraftRequirementList)
                {
                    vm.IsDragDropEnable = !_isCrafting;
                }
            }
            RaisePropertyChanged(() => IsCrafting);
        }
    }

    /// <summary>
    /// A value of -1 means no step is loaded yet, so the first DoSetCraftStep call always does a
    /// full load; Init writes the backing field directly to reset it.
    /// </summary>
    private int _SelectedStep = -1;

    public int SelectedStep
    {
        get { return _SelectedStep; }
        set
        {
            _SelectedStep = value;
            RaisePropertyChanged(() => SelectedStep);
        }
    }

    private bool _CanCombine;

    public bool CanCombine
    {
        get { return _CanCombine; }
        set
        {
            _CanCombine = value;
            RaisePropertyChanged(() => CanCombine);
        }
    }
            
    private ObservableCollection<SpecialWineCraftRequirementViewModel> _SpecialWineCraftRequirement;
    public ObservableCollection<SpecialWineCraftRequirementViewModel> SpecialWineCraftRequirementList
    {
        get { return _SpecialWineCraftRequirement; }
        set
        {
            _SpecialWineCraftRequirement = value;
            RaisePropertyChanged(() => SpecialWineCraftRequirementList);
        }
    }

    private ObservableCollection<SpecialWineFactorySlotViewModel> _SpecialWineFactorySlotList;

    public ObservableCollection<SpecialWineFactorySlotViewModel> SpecialWineFactorySlotList
    {
        get { return _SpecialWineFactorySlotList; }
        set
        {
            _SpecialWineFactorySlotList = value;
            RaisePropertyChanged(() => SpecialWineFactorySlotList);
        }
    }

    /// <summary>
    /// Caps how many requirement view models are created; for example, with 20 items only 15 view
    /// models exist, while ContentLength still reports 20.
    /// </summary>
    public int ContainerMaxSize = 15;

    /// <summary>
    /// IceId, RumId and CoconutId are set in Init only while the special wine tutorial is
    /// unfinished; they drive the tutorial tweens and the order of items in step 1.
    /// </summary>
    public int IceId;
    public int RumId;
    public int CoconutId;

    public bool IsTutorialFinish
    {
        get { return UserDataService.IsTutorialFinished("DragIce1"); }
    } 

    private int _SetContentIndex;

    public int SetContentIndex
    {
        get { return _SetContentIndex; }
        set
        {
            _SetContentIndex = value;
            RaisePropertyChanged(() => SetContentIndex);
        }
    }
    
    private int _ContentLength;

    public int ContentLength
    {
        get { return _ContentLength; }
        set
        {
            _ContentLength = value;
            RaisePropertyChanged(() => ContentLength);
        }
    }

    private ICommand _RecipeBookCommand;

    public ICommand RecipeBookCommand
    {
        get { return _RecipeBookCommand ?? (_RecipeBookCommand = new MvxCommand(() => DoRcipeBook())); }
    }

    /// <summary>
    /// Shows the recipe book by making it the HUD's selected item, then initialises it with no
    /// parameter.
    /// </summary>
    private void DoRcipeBook() 
    {
        HUDViewModel.SelectedItem = HUDViewModel.RecipeBookPanelViewModel;
        HUDViewModel.RecipeBookPanelViewModel.Init(null);
    }

    private ICommand _DropCommand;

    public ICommand DropCommand
    {
        get { return _DropCommand ?? (_DropCommand = new MvxCommand<SpecialWineCraftRequirementViewModel>(DoDrop)); }
    }

    private ICommand _CombineCommand;

    public ICommand CombineCommand
    {
        get { return _CombineCommand ?? (_CombineCommand = new MvxCommand(DoCombine)); }
    }

    private ICommand _RushCommand;

    public ICommand RushCommand
    {
        get { return _RushCommand ?? (_RushCommand = new MvxCommand(DoRush)); }
    }

    /// <summary>
    /// The panel cannot be closed until the "CraftSpecialWine1" tutorial is finished; returning
    /// false keeps it open.
    /// </summary>
    protected override bool DoClose()
    {
        if (!UserDataService.IsTutorialFinished("CraftSpecialWine1"))
        {
            return false;           
        }

        return base.DoClose();
    }

    /// <summary>
    /// A command drop has no target slot; OnSlotDropped picks the first free visible slot itself,
    /// so passing null is enough.
    /// </summary>
    private void DoDrop(SpecialWineCraftRequirementViewModel vm)
    {
        OnSlotDropped(null, vm);
    }

    /// <summary>
    /// IsCrafting is set first to disable dragging, and every slot is locked. The items of the
    /// selected slots are gathered in slot order and passed to CraftSpecialWine before the panel
    /// closes.
    /// </summary>
    private void DoCombine()
    {                               
        IsCrafting = true;
        var UserIngredientList = new List<UserItemObject>();

        foreach (var vm in SpecialWineFactorySlotList)
        {
            vm.LockCommand.Execute(true);
            if (vm.IsSelected)
            {
                UserIngredientList.Add(vm.UserItemObject);
            }
        }
        UserDataService.CraftSpecialWine(UserStructureObject, UserIngredientList);
        DoClose();
        return;
    }

    /// <summary>
    /// When the gem cost can be paid, crafting is cleared, the sound plays, the speedup and
    /// spending are logged, and every slot is deselected before the slot is rushed and the panel
    /// closes. Otherwise the HUD receives NotEnoughGem along with the current RushCurrency.
    /// </summary>
    private void DoRush()
    {
        if (UserDataService.CanSpendGem(RushCurrency))
        {
            IsCrafting = false;
            UserDataService.PlayAudio("sfx_rush");
            UserDataService.UpdateGemSpeedup();

            const string action = "rush_for_special_wine_craft";

            StatisticsService.LogIapActionSequence("gem", 0, action, RushCurrency, string.Empty, string.Empty, string.Empty);
            StatisticsService.LogUserSpendCurrency("gem", true, "rush", "special_wine", action, RushCurrency, string.Empty);

            // Each deselect returns its item's unit to the matching requirement quantity, and
            // deselecting slot 2 reverts all the other slots as well.
            foreach (var vm in SpecialWineFactorySlotList)
            {
                UpdateSlotSelection(vm);
            }
            UserDataService.RushUserSpecialWineSlot(UserSpecialWineSlotObject);
            DoClose();
        }
        else
        {
            HUDViewModel.ActionFailReasonHandle(ActionFailReason.NotEnoughGem, null, 0, 0, RushCurrency, null, string.Empty, null);
        }
    }

    /// <summary>
    /// Previews a drag by giving the dragged item to the first visible unselected slot and flashing
    /// that slot; only one slot is previewed.
    /// </summary>
    private void OnDragStarted(BaseViewModel viewModel)
    {
        SpecialWineCraftRequirementViewModel vm = (SpecialWineCraftRequirementViewModel) viewModel;
        
        foreach (var item in SpecialWineFactorySlotList)
        {
            if (item.IsVisiable && !item.IsSelected)
            {
                item.UserItemObject = vm.UserItemObject;
                item.FlashCommand.Execute(true);
                break;
            }
        }
    }

    /// <summary>
    /// Undoes the drag preview by clearing the item of every slot that is still flashing.
    /// </summary>
    private void OnDragEnded(BaseViewModel viewModel)
    {
        SpecialWineCraftRequirementViewModel vm = (SpecialWineCraftRequirementViewModel) viewModel;
        foreach (var item in SpecialWineFactorySlotList)
        {
            if (item.IsFlash)
            {
                item.FlashCommand.Execute(false);
                item.UserItemObject = null;
            }
        }
    }

    /// <summary>
    /// Fills the first visible slot that is not yet selected. If the requirement has no quantity
    /// left, a popup text is shown instead, and if no free slot exists nothing happens.
    /// </summary>
    private void OnSlotDropped(BaseViewModel slotViewModel, BaseViewModel requireViewModel)
    {
        SpecialWineFactorySlotViewModel targetvm = (SpecialWineFactorySlotViewModel) slotViewModel;
        SpecialWineCraftRequirementViewModel requirevm = (SpecialWineCraftRequirementViewModel) requireViewModel;

        for (var i = 0; i < SpecialWineFactorySlotList.Count; i++)
        {
            if (SpecialWineFactorySlotList[i].IsVisiable && !SpecialWineFactorySlotList[i].IsSelected)
            {
                if (requirevm.ItemQuantity <= 0)
                {
                    EffectPopUpText = "Not Enough Item";
                }
                else
                {
                    UpdateSlotSelection(SpecialWineFactorySlotList[i], requirevm, true);
                }                
                break;
            }
        }
    }

    private void OnSlotClicked(BaseViewModel viewModel)
    {
        SpecialWineFactorySlotViewModel vm = (SpecialWineFactorySlotViewModel) viewModel;
        UpdateSlotSelection(vm);
    }

    /// <summary>
    /// Called with no arguments, this method only recomputes the step and CanCombine. Given a slot,
    /// selecting it takes one unit from targetVM and copies targetVM's item into the slot.
    /// Deselecting it adds one unit back to each requirement view model whose ItemId matches the
    /// slot's item.
    /// </summary>
    private void UpdateSlotSelection(SpecialWineFactorySlotViewModel vm = null, SpecialWineCraftRequirementViewModel targetVM = null, bool isSelected = false)
    {
        if (vm != null)
        {
            // Returning early when the state is unchanged prevents counting a quantity twice, and
            // it also stops the revert recursion below at slots that are already empty.
            if (vm.IsSelected == isSelected)
                return;
        
            vm.IsSelected = isSelected;
            if (isSelected)
            {
                targetVM.ItemQuantity -= 1;
                vm.UserItemObject = targetVM.UserItemObject;
            }
            else
            {
                foreach (var x in SpecialWineCraftRequirementList)
                {
                    if (x.UserItemObject.ItemId == vm.UserItemObject.ItemId)
                    {
                        x.ItemQuantity += 1;
                    }
                }
                    

                vm.UserItemObject = null;
            }

            vm.LockCommand.Execute(false);
            vm.FlashCommand.Execute(false);

            // click coconut slot
            if(vm == SpecialWineFactorySlotList[2] && !vm.IsSelected)
            {
                // revert all
                foreach (var item in SpecialWineFactorySlotList)
                {
                    // Each recursive call deselects one other slot and gives its unit back; slot 2
                    // itself is already deselected, so it returns at the early check.
                    UpdateSlotSelection(item);
                }
            }
        }

        // Slot 2 gates the step: while it is selected, step 1 lists raw and crafted ingredients;
        // otherwise step 0 lists "unique_guest" items.
        int count = 0;
        if(SpecialWineFactorySlotList[2].IsSelected)
        {            
            // The tutorials chain DragCoconut1, then DragIce1, then DragRum1, then
            // CraftSpecialWine1, advancing once per selection while slot 2 is selected. The Ice
            // and Rum stages return early, which skips the step reload and the slot count.
            if (UserDataService.IsTutorialStarted("DragCoconut1"))
            {
                UserDataService.FinishTutorial("DragCoconut1");
                UserDataService.CheckStartTutorial("DragIce1");
            }
            else if(UserDataService.IsTutorialStarted("DragIce1"))
            {
                UserDataService.FinishTutorial("DragIce1");
                UserDataService.CheckStartTutorial("DragRum1");

                // During the tutorial, step 1 places Ice and Rum first in the item list, so they
                // occupy the first two requirement view models that FirstOrDefault finds here.
                var crvm = SpecialWineCraftRequirementList.FirstOrDefault(x => x.UserItemObject.ItemId == IceId);
                crvm.EnableTween = false;
                crvm = SpecialWineCraftRequirementList.FirstOrDefault(x => x.UserItemObject.ItemId == RumId);
                crvm.EnableTween = true;
                return;
            }
            else if(UserDataService.IsTutorialStarted("DragRum1"))
            {                
                var crvm = SpecialWineCraftRequirementList.FirstOrDefault(x => x.UserItemObject.ItemId == RumId);
                crvm.EnableTween = false;                
                UserDataService.FinishTutorial("DragRum1");
                UserDataService.CheckStartTutorial("CraftSpecialWine1");
                // Combining is enabled directly at the end of the tutorial, because this branch
                // returns before the slot count.
                CanCombine = true;
                return;
            }

            DoSetCraftStep(1);
            foreach (var item in SpecialWineFactorySlotList)
            {
                if (item.IsVisiable && item.IsSelected)
                    count++;
            }
            // At least two visible selected slots are required; for example, slot 2 plus one
            // ingredient gives a count of 2, which enables Combine.
            if (count > 1)
                CanCombine = true;
            else
                CanCombine = false;
        }
        else
        {
            DoSetCraftStep(0);
            CanCombine = false;
        }
    }

    /// <summary>
    /// Asking for the current step only raises SelectedStep again and does not reload the items. A
    /// new step builds its item list, recreates the requirement view models if the visible count
    /// changed, refills them, and creates the slots if none exist.
    /// </summary>
    private void DoSetCraftStep(int toStep)
    {
        if (SelectedStep == toStep)
        {
            SelectedStep = toStep;
            return;
        }

        // Case 0 and the post-tutorial branch replace this list; only the tutorial branch appends
        // to it, and any other step value leaves it empty.
        RequirementItemObjectList = new List<UserItemObject>();

        switch (toStep)
        {
            case 0:
                RequirementItemObjectList = UserDataService.GetStorageItemList("unique_guest");
                break;
            case 1:
                // While the tutorial runs, Ice and Rum are listed first so they can be tweened;
                // the crafted loop skips those two ids so neither appears twice.
                if (!UserDataService.IsTutorialFinished("CraftSpecialWine1"))
                {
                    RequirementItemObjectList.Add(UserDataService.GetUserItemObject(IceId));
                    RequirementItemObjectList.Add(UserDataService.GetUserItemObject(RumId));
                    RequirementItemObjectList.AddRange(UserDataService.GetStorageItemList("raw"));

                    foreach (var item in UserDataService.GetStorageItemList("crafted"))
                    {
                        if(item.ItemId != IceId && item.ItemId != RumId)
                            RequirementItemObjectList.Add(item);
                    }
                }
                else
                {
                    RequirementItemObjectList = UserDataService.GetStorageItemList("raw");
                    RequirementItemObjectList.AddRange(UserDataService.GetStorageItemList("crafted"));
                }
                break;
        }

        // For example, 8 items give 8 view models, while 40 items give ContainerMaxSize, which is
        // 15.
        int visibleContainerMaxCount = Math.Min(RequirementItemObjectList.Count, ContainerMaxSize);

        // The view models are recreated only when the count differs; if the count matches, the
        // same view models are kept and refilled by ReInitAllItems below.
        if (SpecialWineCraftRequirementList == null || visibleContainerMaxCount != SpecialWineCraftRequirementList.Count)
        {
            CreateRequirementElementViewModels(visibleContainerMaxCount, toStep);    
        }

        ReInitAllItems();

        // The slots are built only when the list is null, which Init ensures once per opening of
        // the panel.
        if (SpecialWineFactorySlotList == null)
        {
            int j = 0;
            var specialWineFactorySlotList = new ObservableCollection<SpecialWineFactorySlotViewModel>();
            var predefinedList = UserDataService.GetUserSpecialWineIngredientObjectList(UserStructureObject);
            // Six slots are built. Slots 0 and 1 are hidden, and slot 2 shows a tag. Slots 2 to 5
            // take predefinedList[0..3] in order, because j advances only for visible slots.
            for (int i = 0; i < 6; i++)
            {
                var vm = new SpecialWineFactorySlotViewModel();
                vm.OnDropDelegate = OnSlotDropped;
                vm.OnClickDelegate = OnSlotClicked;
                if (i == 2)
                    vm.ShowTag = true;

                if (i == 0 || i == 1) // hide first two items
                {
                    vm.UserItemObject = null;
                    vm.IsVisiable = false;
                }
                else if (predefinedList[j].UserItemObject == null)
                {
                    vm.UserItemObject = null;
                    j++;
                }
                else
                {
                    vm.UserItemObject = predefinedList[j].UserItemObject;
                    j++;
                }
                // Slots built while a craft is running start out locked.
                if (IsCrafting)
                    vm.IsLock = true;

                specialWineFactorySlotList.Add(vm);
            }
            SpecialWineFactorySlotList = specialWineFactorySlotList;
        }

        SelectedStep = toStep;

        if (UserSpecialWineSlotObject != null)
        {
            // Subscribing to RemainCraftTime keeps RushCurrency in step with the time remaining;
            // the subscription is registered through AddDisposable.
            AddDisposable(UserSpecialWineSlotObject.WeakSubscribe(() => UserSpecialWineSlotObject.RemainCraftTime, OnSpecialWineRemainActionTimeChanged));
        }
    }

    /// <summary>
    /// Converts the remaining craft time into a gem cost through GetRushGem; the default parameters
    /// also allow the handler to be called directly.
    /// </summary>
    private void OnSpecialWineRemainActionTimeChanged(object sender = null, System.ComponentModel.PropertyChangedEventArgs e = null)
    {
        if (UserSpecialWineSlotObject != null)
        {
            RushCurrency = UserDataService.GetRushGem(UserSpecialWineSlotObject.RemainCraftTime);
        }
    }

    /// <summary>
    /// Init runs in a fixed order: base initialisation, the tutorial hand-off, the tutorial item
    /// ids, the new wine count, the structure and its slot, and the crafting flags. Last, it resets
    /// the step and slots so that DoSetCraftStep(0) does a full rebuild.
    /// </summary>
    public void Init(UserStructureObject userStructureObject)
    {
        base.Init();

        if (UserDataService.IsTutorialStarted("FinishRepairSpecialWineFactory1"))
        {
            UserDataService.FinishTutorial("FinishRepairSpecialWineFactory1");
            UserDataService.CheckStartTutorial("OpenSpecialWinePanel1");
        }

        if(!UserDataService.IsSpecialWineTutorialFinish())
        {
            var requireList = UserDataService.GetSpecialWineRequirementItemObjectList(UserDataService.SpecialWineObjectList.FirstOrDefault(x => x.SpecialWineItem.ItemName == "Coconut Rum"));
            // The ids are looked up by item name in the "Coconut Rum" recipe's requirement list.
            IceId = requireList.FirstOrDefault(x => string.Equals(x.RequireItemObject.ItemName, "Ice")).RequireItemObject.ItemId;
            RumId = requireList.FirstOrDefault(x => string.Equals(x.RequireItemObject.ItemName, "Rum")).RequireItemObject.ItemId;
            CoconutId = requireList.FirstOrDefault(x => string.Equals(x.RequireItemObject.ItemName, "Coconut")).RequireItemObject.ItemId;
        }

        NewWineCount = 0;
        var specialWines = UserDataService.GetSpecialWineObjectList();
        for (int i = 0; i < specialWines.Count; i++)
        {
            if (specialWines[i].RewardGem > 0 && specialWines[i].HaveMaterial)
            {
                NewWineCount++;
            }
        }
        UserStructureObject = userStructureObject;
        UserSpecialWineSlotObject = UserDataService.GetUserSpecialWineSlotObject(UserDataService.GetUserSpecialWineSlot(UserStructureObject.UserStructureId));
        // A slot in state "started" is treated as crafting; in both cases CanCombine starts out
        // false.
        if (UserSpecialWineSlotObject.State == "started")
        {
            IsCrafting = true;
            CanCombine = false;
        }
        else
        {
            IsCrafting = false;
            CanCombine = false;
        }

        _SelectedStep = -1;
        SpecialWineFactorySlotList = null;
        DoSetCraftStep(0);
    }

    /// <summary>
    /// The old collection is cleared before a new one is assigned. Each new view model gets an
    /// empty UserItemObject, so ItemId can be read before OnInitItem fills it; ShowItemTag is set
    /// only for step 0.
    /// </summary>
    public void CreateRequirementElementViewModels(int count, int toStep)
    {
        if (SpecialWineCraftRequirementList != null)
        {
            SpecialWineCraftRequirementList.Clear();
        }

        ObservableCollection<SpecialWineCraftRequirementViewModel> NewRequirementVM = new ObservableCollection<SpecialWineCraftRequirementViewModel>();

        for (int i = 0; i < count; i++)
        {
            SpecialWineCraftRequirementViewModel vm = new SpecialWineCraftRequirementViewModel();
            vm.ShowItemTag = (toStep == 0) ? true : false;
            vm.UserItemObject = new UserItemObject();
            vm.OnDropStartDelegate = OnDragStarted;
            vm.OnDropEndDelegate = OnDragEnded;
            vm.IsDragDropEnable = !IsCrafting;
            NewRequirementVM.Add(vm);
        }

        SpecialWineCraftRequirementList = NewRequirementVM;
    }

    /// <summary>
    /// wrapIndex selects the view model and realIndex selects the item, so fewer view models can
    /// page through a longer list. The tutorial targets get their tween enabled, and the element is
    /// then updated from the item.
    /// </summary>
    public void OnInitItem(int wrapIndex, int realIndex)
    {
        if (RequirementItemObjectList != null)
        {
            SpecialWineCraftRequirementViewModel vm = SpecialWineCraftRequirementList[wrapIndex];
            UserItemObject item = RequirementItemObjectList[realIndex];

            vm.ItemQuantity = item.Quantity;
            if(UserDataService.IsTutorialStarted("DragCoconut1") && item.ItemId == CoconutId)
            {
                vm.EnableTween = true;
            }
            if(UserDataService.IsTutorialStarted("DragIce1") && item.ItemId == IceId)
            {
                vm.EnableTween = true;
            }
            
            vm.UpdateElement(item);
        }
    }

    /// <summary>
    /// Fills view model i with item i, so the first N items are shown; ContentLength reports the
    /// full item count, which can be larger than N.
    /// </summary>
    public void ReInitAllItems()
    {
        for (int i = 0; i < SpecialWineCraftRequirementList.Count; i++)
        {
            OnInitItem(i, i);
        }

        ContentLength = RequirementItemObjectList.Count;
    }

    public class Parameters
    {
    }
}
