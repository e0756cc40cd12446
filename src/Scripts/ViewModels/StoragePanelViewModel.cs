/*
 * Drives the storage panel. It fills a pool of at most ContainerMaxSize entry view models from the
 * chosen storage list, keeps a fill ratio and title in step with the stored item count, and
 * upgrades the storage structure. Init must run first with the structure, because loading, fill
 * updates and upgrades all read UserStructureObject. Init loads the Item list and then subscribes
 * to rating and item quantity changes, each of which refreshes the fill. A scrolling list calls
 * OnInitItem to rebind a pooled slot to any index of StorageItemList, and entries call back
 * through the drag, click and sell delegates wired at creation.
 */
using System;
using RAIN.Core;
using Cirrious.MvvmCross.ViewModels;
using BrineTor.Models;
using Cirrious.MvvmCross.Plugins.Messenger;
using BrineTor.Messages;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using BrineTor.Services;
using System.Linq;
using BrineTor.ViewModels;
using System.Windows.Input;
using Cirrious.CrossCore.Core;
using Cirrious.CrossCore.WeakSubscription;

public class StoragePanelViewModel : BaseUserDataPanelViewModel
{	
	/// <summary>
	/// Size of the reusable entry pool; longer lists get only this many view models, while
	/// ContentLength carries the full count.
	/// </summary>
	public int ContainerMaxSize = 15;
	/// <summary>
	/// The full merged list for the current tab. ItemObjectList holds views onto its entries until
	/// OnInitItem rebinds them.
	/// </summary>
	List<UserItemObject> StorageItemList;

	int _SetContentIndex;
	public int SetContentIndex{
		get{ return _SetContentIndex; }
		set{
			_SetContentIndex = value;
			RaisePropertyChanged(()=> SetContentIndex);
		}
	}

	int _ContentLength;
	public int ContentLength{
		get{ return _ContentLength; }
		set{
			_ContentLength = value;
			RaisePropertyChanged(()=> ContentLength);
		}
	}

	string _Title;
	public string Title{
		get{ return _Title; }
		set{
			_Title = value;
			RaisePropertyChanged(() => Title);
		}
	}


	bool _IsShowHighlightEffect;
	public bool IsShowHighlightEffect{
		get{ return _IsShowHighlightEffect; }
		set{
			_IsShowHighlightEffect = value;
			RaisePropertyChanged(() => IsShowHighlightEffect);
		}
	}

	public UserStructureObject UserStructureObject{get;set;}

	public enum StorageSelectType
	{
		Item,
		Special
	}

	StorageSelectType _SelectedType;
	public StorageSelectType SelectedType{
		get{ return _SelectedType; }
		set{
			_SelectedType = value;
			RaisePropertyChanged(() => SelectedType);
		}
	}

	ObservableCollection<StorageElementViewModel> _ItemObjectList;
	public ObservableCollection<StorageElementViewModel> ItemObjectList{ 
		get{ return _ItemObjectList; }
		set{ 
			_ItemObjectList = value; 
			RaisePropertyChanged(()=>ItemObjectList);
		}
	}

	int _StorageCount;
	public int StorageCount{ 
		get{ return _StorageCount; }
		set{ 
			_StorageCount = value; 
			RaisePropertyChanged(()=>StorageCount);
		}
	}

	int _UserItemCount;
	public int UserItemCount{ 
		get{ return _UserItemCount; }
		set{ 
			_UserItemCount = value; 
			RaisePropertyChanged(()=>UserItemCount);
		}
	}


	float _StorageCountFill;
	public float StorageCountFill{ 
		get{ return _StorageCountFill; }
		set{ 
			_StorageCountFill = value; 
			RaisePropertyChanged(()=>StorageCountFill);
		}
	}

	List<ItemRequirementObject> _UpgradeItemRequirementList;
	public List<ItemRequirementObject> UpgradeItemRequirementList{ 
		get{ return _UpgradeItemRequirementList; }
		set{ 
			_UpgradeItemRequirementList = value; 
			RaisePropertyChanged(()=>UpgradeItemRequirementList);
		}
	}

	public void OnDragItemStart(BaseItemElementViewModel vm)
	{
		DisablePanels();
	}

	public void OnItemClick(BaseItemElementViewModel vm)
	{
		// Toggles one info panel. Every open panel closes first, and vm's panel then opens only if
		// it was closed before the click, so clicking an open entry just closes it.
		bool ShouldExecShow=false;
		if (!vm.IsShowInfoPanel) {
			ShouldExecShow = true;
		}
		foreach (StorageElementViewModel item in ItemObjectList) {
			if (item.IsShowInfoPanel) {
				item.InfoCommand.Execute(false);
			}
		}
		if (ShouldExecShow) {
			vm.InfoCommand.Execute(true);

			StatisticsService.LogStoragePressItemIcon();
		}
	}

	public void OnItemSell (BaseItemElementViewModel vm)
	{
		// Only a sale that empties the item force-reloads the list from UserDataService; partial
		// sales leave the list as it is.
		if (vm.UserItemObject.Quantity == 0) {
			DoLoadItemList(SelectedType,true);
		}
	}

	void DisablePanels()
	{
		if (ItemObjectList == null) {
			return;
		}
		foreach (StorageElementViewModel item in ItemObjectList) {
			if (item.IsShowInfoPanel) {
				item.InfoCommand.Execute(false);
			}
		}
	}

	bool IsShowingPanel()
	{
		foreach (StorageElementViewModel item in ItemObjectList) {
			if (item.IsShowInfoPanel) {
				return true;
			}
		}
		return false;
	}

	public void Init(UserStructureObject userStructureObject,bool StorageAlert = false)
	{
		base.Init ();
		ClearDisposables();

		Publish(new RemovePreBuildStructureMessage(this));
		UserStructureObject = userStructureObject;

		// UserStructureObject must be assigned above before the fill is computed. The highlight
		// shows on a caller's alert or when storage is already at least full, and only the alert
		// sets the pop-up text.
		if (StorageAlert || UpdateStorageCountFill() >= 1) {
			IsShowHighlightEffect = true;
			if (StorageAlert) {
				EffectPopUpText = "Storage is Full!";
			}
		}

		DoLoadItemList(StorageSelectType.Item,true);
		RegisterDisposables ();
	}

	public override void RegisterDisposables()
	{
		base.RegisterDisposables ();
		AddDisposable (UserStructureObject.WeakSubscribe (() => UserStructureObject.Rating, OnRatingChanged));
		AddDisposable (UserDataService.UserItemQuantityChanged.WeakSubscribe (OnUserItemQuantityChanged));
	}

	void OnRatingChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		UpdateStorageCountFill ();
	}

	void OnUserItemQuantityChanged(object sender, UserItemQuantityChangedEventArgs e)
	{
		UpdateStorageCountFill ();
	}

	float UpdateStorageCountFill()
	{
		StorageCount = UserDataService.GetStorageCount();
		UserItemCount = UserDataService.GetStorageUserItemCount();

		// The divisor is the structure's capacity, not the StorageCount property set just above.
		// For example, 12 of 15 gives 0.8, while 15 of 15 gives 1 and switches the title to full.
		// The casts avoid integer division, which would give 0 for any store that isn't full.
		float FillAmount = (float)UserItemCount / (float)UserStructureObject.StorageCount;

        Title = FillAmount >= 1 ? "Storage is Full" : "Items in Storage";

		StorageCountFill = FillAmount;

		return StorageCountFill;
	}

    ICommand _DragAreaCommand;
    public ICommand DragAreaCommand
    {
        get
        {
            return _DragAreaCommand ?? (_DragAreaCommand = new MvxCommand(() =>
            {
                DisablePanels();
            }));
        }
    }

	ICommand _ClickAreaCommand;
	public ICommand ClickAreaCommand{
		get{
			return _ClickAreaCommand ?? (_ClickAreaCommand = new MvxCommand(()=>{
				DisablePanels();
			}));
		}
	}

	ICommand _LoadItemListCommand;
	public ICommand LoadItemListCommand{
		get{
			return _LoadItemListCommand ?? (_LoadItemListCommand = new MvxCommand<StorageSelectType>(type =>{
				DoLoadItemList(type);
			}));
		}
	}

	void DoLoadItemList(StorageSelectType selectType,bool forceRenew=false)
	{
		// Reselecting the current tab without forceRenew only raises SelectedType again and keeps
		// the existing list.
		if (SelectedType == selectType && !forceRenew) {
			SelectedType = selectType;
			return;
		}

		SelectedType = selectType;
		DisablePanels ();

		List<ItemRequirementObject> upgradeItemRequirementList = UserDataService.GetItemRequirementList ("upgrade", UserStructureObject.StructureId, UserStructureObject.Rating + 1);
		ItemObjectList = null;
		UpgradeItemRequirementList = upgradeItemRequirementList;

		if (SelectedType == StorageSelectType.Item)
        {
            StorageItemList = UserDataService.GetStorageItemList("raw");
            // Union keeps the raw, crafted and expansion order and drops entries that compare
            // equal.
            StorageItemList = StorageItemList.Union(UserDataService.GetStorageItemList("crafted")).ToList();
            StorageItemList = StorageItemList.Union(UserDataService.GetStorageItemList("expansion")).ToList();
		}
        else
        {
            StorageItemList = UserDataService.GetStorageItemList("unique_guest");
		}

		// For example, 40 items create 15 pooled entries with ContentLength 40, while 6 items
		// create 6.
		int count = Math.Min(StorageItemList.Count,ContainerMaxSize);
		CreateStorageElementViewModels(count);
		ContentLength = StorageItemList.Count;
	}

	bool _ItemBought;
	public bool ItemBought{
		get{
			return _ItemBought;
		}
		set{
			_ItemBought = value;
			RaisePropertyChanged (() => ItemBought);
		}
	}

	ICommand _UpgradeCommand;
	public ICommand UpgradeCommand{
		get{
			return _UpgradeCommand ?? (_UpgradeCommand = new MvxCommand(DoUpgrade));
		}
	}

	void DoUpgrade()
	{
		// While any info panel is open, pressing upgrade only closes the panels.
		if (IsShowingPanel ()) {
			DisablePanels ();
			return;
		}
		// UpgradeAction has already upgraded if it was allowed. Any other reason goes to the HUD
		// handler, whose callback records whether all items were bought and retries the upgrade,
		// discarding the retry's result.
		ActionFailReason reason = UpgradeAction ();
		if (reason != ActionFailReason.CanUpgrade) {
			HUDViewModel.ActionFailReasonHandle (
				reason, 
				UpgradeItemRequirementList,
				UserDataService.GetUpgradeStructureStatusObject (UserStructureObject).UnlockLevel,
				0,
				0,
				(isAllItemBought) => {
                    ItemBought = isAllItemBought;
                    UpgradeAction();
				},
				UserDataService.GetStatisticName("storage","upgrade_storage"),
				null
			);
		}

	}

	/// <summary>
	/// Returns the reason reported by CanUpgradeUserStructure. On success the structure is
	/// upgraded, the fill is recomputed against the new capacity and, below max rating, the next
	/// rating's requirements are fetched. In both cases the highlight tracks whether storage is
	/// full.
	/// </summary>
	ActionFailReason UpgradeAction()
	{
		ActionFailReason failReason;
		if (UserDataService.CanUpgradeUserStructure (UserStructureObject, out failReason)) {
			UserDataService.UpgradeUserStructure (UserStructureObject);
			UpdateStorageCountFill ();
			if (!UserStructureObject.IsMaxRating) {
				UpgradeItemRequirementList = UserDataService.GetItemRequirementList ("upgrade", UserStructureObject.StructureId, UserStructureObject.Rating + 1);
			}
		} else {
			UpdateStorageCountFill ();
			// Reassigning the same list raises its change notification again, so the view re-reads
			// the requirements.
			UpgradeItemRequirementList = UpgradeItemRequirementList;
		}
		IsShowHighlightEffect = StorageCountFill >= 1;
		return failReason;
	}

	public void CreateStorageElementViewModels(int count){
        ObservableCollection<StorageElementViewModel> elementViewModels = new ObservableCollection<StorageElementViewModel> ();
		for (int i = 0; i < count; i++) {
			StorageElementViewModel vm = new StorageElementViewModel ();
			// Entry i is bound to item i, so count must not exceed StorageItemList.Count.
			vm.UserItemObject = StorageItemList [i];
			vm.OnDragItemStart = OnDragItemStart;
			vm.OnClickItem = OnItemClick;
			vm.OnSellItem = OnItemSell;
			elementViewModels.Add (vm);
		}
		ItemObjectList = elementViewModels;
	}

	public void OnInitItem(int wrapIndex, int realIndex){
		if (StorageItemList != null) {
			// wrapIndex picks the pooled view model and realIndex picks the item; a negative index
			// such as -3 reads item 3. Before any list has loaded, nothing happens.
			realIndex = Math.Abs (realIndex);
			StorageElementViewModel vm = ItemObjectList [wrapIndex];
			UserItemObject userItemObject = StorageItemList [realIndex];
			vm.UpdateElement (userItemObject);
		}
	}

	/// <summary>
	/// Rebinds each pooled entry to the item at its own index, undoing any scroll offset.
	/// </summary>
	public void ReInitAllItems(){
		for (int i = 0; i < ItemObjectList.Count; i++) {
			OnInitItem (i, i);
		}
	}

}
