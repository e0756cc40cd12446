/*
 * Drives the factory panel for one structure. Init loads the structure's factory slots and craft
 * recipes from UserDataService, keeps slot 0 as the current slot, wraps each later slot in a
 * FactorySlotViewModel, and builds the recipe list. Dragging, dropping or pressing a recipe
 * targets the current slot when it is empty, otherwise the first empty slot in SlotList, and flash
 * commands preview that target while dragging. Weak subscriptions to slot State and
 * RemainCraftTime keep IsCrafting and RushCurrency current. Init clears earlier subscriptions
 * first, so it must run before any command or event handler.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using BrineTor.Models;
using BrineTor.Models.DB;
using BrineTor.Services;
using Cirrious.CrossCore.WeakSubscription;
using Cirrious.MvvmCross.Binding.Bindings;
using Cirrious.MvvmCross.ViewModels;
using Cirrious.MvvmCross.Plugins.UserInteraction;
using BrineTor.ViewModels;
using BrineTor;

namespace BrineTor.ViewModels
{
	public class FactoryPanelViewModel : BaseUserDataPanelViewModel
	{
		public static readonly int MAX_SLOT = 6;

		List<UserFactorySlotObject> _UserFactorySlotObjectList;
		public List<UserFactorySlotObject> UserFactorySlotObjectList
		{
			get {return _UserFactorySlotObjectList;}
			set
			{
				_UserFactorySlotObjectList = value;
				this.RaisePropertyChanged(() => UserFactorySlotObjectList);
			}
		}

		public Structure Structure {get;set;}
		/// <summary>
		/// Plain field set in Init from the structure's boost rating; unlike the properties,
		/// changing it raises no PropertyChanged.
		/// </summary>
		public int TotalRating;

		UserStructureObject _UserStructureObject;
		public UserStructureObject UserStructureObject
		{
			get {return _UserStructureObject;}
			set
			{
				_UserStructureObject = value;
				this.RaisePropertyChanged(() => UserStructureObject);
			}
		}

		bool _UpdateSlotGrid = false;
		/// <summary>
		/// Set to true at the end of Init after SlotList and RecipeList are built, as a signal to
		/// the bound view.
		/// </summary>
		public bool UpdateSlotGrid
		{
			get {return _UpdateSlotGrid;}
			set
			{
				_UpdateSlotGrid = value;
				this.RaisePropertyChanged(() => UpdateSlotGrid);
			}
		}

		bool _isCrafting = false;
		public bool IsCrafting
		{
			get { return _isCrafting; }
			set 
			{ 
				_isCrafting = value;
				this.RaisePropertyChanged(() => IsCrafting);
			}
		}
				
		int _RushCurrency;
		public int RushCurrency
		{
			get { return _RushCurrency; }
			set 
			{ 
				_RushCurrency = value;
				this.RaisePropertyChanged(() => RushCurrency);
			}
		}

		bool _IsCurrentRecipeFlashing;
		public bool IsCurrentRecipeFlashing
		{
			get{return _IsCurrentRecipeFlashing;}
			set
			{
				_IsCurrentRecipeFlashing = value;
				this.RaisePropertyChanged(() => IsCurrentRecipeFlashing);
			}
		}

		private ObservableCollection<FactorySlotViewModel> _SlotList;
		public ObservableCollection<FactorySlotViewModel> SlotList
		{
			get {return _SlotList;}
			set
			{
				_SlotList = value;
				this.RaisePropertyChanged(() => SlotList);
			}
		}
				
		ObservableCollection<ItemCraftRecipeElementViewModel> _RecipeList;
		public ObservableCollection<ItemCraftRecipeElementViewModel> RecipeList
		{
			get { return _RecipeList; }
			set 
			{ 
				_RecipeList = value;
				this.RaisePropertyChanged(() => RecipeList);
			}
		}
		
		UserFactorySlotObject _CurrentUserFactorySlotObject;
		public UserFactorySlotObject CurrentUserFactorySlotObject
		{
			get {return _CurrentUserFactorySlotObject;}
			set
			{
				_CurrentUserFactorySlotObject = value;
				this.RaisePropertyChanged(() => CurrentUserFactorySlotObject);
			}
		}

		FactorySlotViewModel _CurrentSlot;
		public FactorySlotViewModel CurrentSlot
		{
			get {return _CurrentSlot;}
			set
			{
				_CurrentSlot = value;
				this.RaisePropertyChanged(() => CurrentSlot);
			}
		}

		int _UserGem;
		public int UserGem
		{
			get {return _UserGem;}
			set
			{
				_UserGem = value;
				this.RaisePropertyChanged(() => UserGem);
			}
		}

		bool _CanBoost;
		public bool CanBoost
		{
			get {return _CanBoost;}
			set
			{
				_CanBoost = value;
				this.RaisePropertyChanged(() => CanBoost);
			}
		}

		ICommand _CurrentRecipeFlashCommand;
		public ICommand CurrentRecipeFlashCommand
		{ 
			get
			{
				// Each command is created lazily on first read and then reused, so bindings always
				// see the same instance.
				return _CurrentRecipeFlashCommand ?? (_CurrentRecipeFlashCommand = new MvxCommand<bool>(DoFlash));
			}
		}

		private ICommand _DropCommand;
		public ICommand DropCommand
		{ 
			get
			{
				return _DropCommand ?? (_DropCommand = new MvxCommand<ItemCraftRecipeElementViewModel>(DoDrop));
			}
		}

		private ICommand _DragOverCommand;
		public ICommand DragOverCommand
		{ 
			get
			{
				return _DragOverCommand ?? (_DragOverCommand = new MvxCommand(DoDragOver));
			}
		}

		private ICommand _DragOutCommand;
		public ICommand DragOutCommand
		{ 
			get
			{
				return _DragOutCommand ?? (_DragOutCommand = new MvxCommand(DoDragOut));
			}
		}

		private ICommand _FactorySlotRushCommand;
		public ICommand FactorySlotRushCommand
		{ 
			get
			{
				return _FactorySlotRushCommand ?? (_FactorySlotRushCommand = new MvxCommand(DoRush));
			}
		}
				
		ICommand _BoostCommand;
		public ICommand BoostCommand
		{ 
			get
			{
				return _BoostCommand ?? (_BoostCommand = new MvxCommand(DoBoost));
			}
		}

		/// <summary>
		/// Switches the HUD to the boost panel first, then initialises that panel with this panel's
		/// structure.
		/// </summary>
		void DoBoost()
		{
			HUDViewModel.SelectedItem = HUDViewModel.BoostPanelViewModel;
			HUDViewModel.BoostPanelViewModel.Init(UserStructureObject);
		}

		/// <summary>
		/// Acts only on press-down and only for a Grey recipe, which Init gives to at most one
		/// locked recipe. The craft attempt then reports its failure reason through the HUD. Normal
		/// recipes are crafted by drag and drop instead.
		/// </summary>
		void OnPress(BaseViewModel viewModel, bool press)
		{
			if(press)
			{
				var itemVM = viewModel as ItemCraftRecipeElementViewModel;
				if(itemVM.ItemCraftDisplayType == ItemCraftDisplayType.Grey)
				{
					DoCraftItem(itemVM, true);
				}

			}
		}
		void OnDragStarted(BaseViewModel viewModel)
		{

		}
		void OnDragEnded(BaseViewModel viewModel)
		{
			// Undoes the drag preview. Reassigning CurrentUserFactorySlotObject to itself raises
			// PropertyChanged so the view redraws it. Only the first empty slot is stopped,
			// matching the single slot DoDragOver previews.
			if(IsCurrentRecipeFlashing)
			{
				CurrentUserFactorySlotObject = CurrentUserFactorySlotObject;
				CurrentRecipeFlashCommand.Execute(false);
			}
			for(int i = 0;i < SlotList.Count;i++)
			{
				if(SlotList[i].UserFactorySlotObject.State == "empty")
				{
					SlotList[i].UserFactorySlotObject = SlotList[i].UserFactorySlotObject;
					SlotList[i].FlashCommand.Execute(false);
					break;
				}
			}
			
		}
		void DoDragOver()
		{
			// If several recipes report IsDragging, the last one in RecipeList wins.
			ItemCraftRecipeObject recipe = null;
			foreach(var vm in RecipeList)
			{
				if(vm.IsDragging)
				{
					recipe = vm.ItemCraftRecipeObject;
				}
			}
			if(recipe == null)
			{
				return;
			}
			// Preview target is the current slot when empty. Otherwise the scan uses the first
			// empty slot. For example, with the current slot "started" and SlotList states
			// [started, empty, empty], only SlotList[1] gets the recipe and flashes.
			if(CurrentUserFactorySlotObject.State == "empty")
			{
				CurrentUserFactorySlotObject.ItemCraftRecipeObject = recipe;
				CurrentUserFactorySlotObject = CurrentUserFactorySlotObject;
				CurrentRecipeFlashCommand.Execute(true);
			}else
			{
				for(int i = 0;i < SlotList.Count;i++)
				{
					if(SlotList[i].UserFactorySlotObject.State == "empty")
					{
						SlotList[i].UserFactorySlotObject.ItemCraftRecipeObject = recipe;
						SlotList[i].UserFactorySlotObject = SlotList[i].UserFactorySlotObject;
						SlotList[i].FlashCommand.Execute(true);
						break;
					}
				}
				
			}
		}

		/// <summary>
		/// Clears the recipe placed by DoDragOver and stops the flash. When the current slot is not
		/// flashing, only the first flashing slot in SlotList is reset.
		/// </summary>
		void DoDragOut()
		{
			if(IsCurrentRecipeFlashing)
			{
				CurrentUserFactorySlotObject.ItemCraftRecipeObject = null;
				CurrentUserFactorySlotObject = CurrentUserFactorySlotObject;
				CurrentRecipeFlashCommand.Execute(false);
			}else
			{
				for(int i = 0;i < SlotList.Count;i++)
				{
					if(SlotList[i].IsFlashing)
					{
						SlotList[i].UserFactorySlotObject.ItemCraftRecipeObject = null;
						SlotList[i].UserFactorySlotObject = SlotList[i].UserFactorySlotObject;
						SlotList[i].FlashCommand.Execute(false);
						break;
					}
				}
			}
		}
		
		/// <summary>
		/// The slot argument is ignored. The craft goes to the current or first empty slot,
		/// whichever slot received the drop.
		/// </summary>
		void OnSlotDropped(BaseViewModel slotViewModel, BaseViewModel recipeViewModel)
		{
			var vm = (ItemCraftRecipeElementViewModel)recipeViewModel;
			DoCraftItem(vm, true);
			
		}

		/// <summary>
		/// A failed purchase shows the not-enough-gem handler with the slot's UnlockGem price.
		/// UpdateUI runs in both cases so slot visibility reflects the result.
		/// </summary>
		void OnAddSlotClicked(BaseViewModel viewModel)
		{
			var vm = (FactorySlotViewModel)viewModel;
			if(!UserDataService.BuyUserFactorySlot(vm.UserFactorySlotObject))
			{
				HUDViewModel.ActionFailReasonHandle (ActionFailReason.NotEnoughGem, null, 0, 0, vm.UserFactorySlotObject.UnlockGem);
			}
			UpdateUI();
		}

		//===Event===
		
		void OnUserFactoryItemUpdated(object sender, UserFactoryItemUpdatedEventArgs e)
		{
			// When this structure has any crafted output while the RushCraft1 tutorial is running,
			// that tutorial is finished, the next one is checked, and the panel closes.
			List<UserItemObject> userItemObjectList = UserDataService.GetUserFactoryItemByUserStructureId(UserStructureObject.UserStructureId);
			if(userItemObjectList.Count > 0)
			{
				if(UserDataService.IsTutorialStarted("RushCraft1"))
				{
					UserDataService.FinishTutorial("RushCraft1");
					UserDataService.CheckStartTutorial();
					DoClose();
				}
			}
			
		}
		void OnFactorySlotObjectStateChanged(object sender, PropertyChangedEventArgs e)
		{
			// The sender is cast to UserFactorySlotObject and matched by id. A change to the
			// current slot updates IsCrafting ("started" means crafting). The matching slot view
			// model is reassigned so its binding refreshes.
			if(CurrentUserFactorySlotObject.UserFactorySlotId == ((UserFactorySlotObject)sender).UserFactorySlotId)
			{
				if(CurrentUserFactorySlotObject.State == "started")
				{
					IsCrafting = true;
				}else
				{
					IsCrafting = false;
				}
				CurrentUserFactorySlotObject = CurrentUserFactorySlotObject;
			}

			foreach(var vm in SlotList)
			{
				if(vm.UserFactorySlotObject.UserFactorySlotId == ((UserFactorySlotObject)sender).UserFactorySlotId)
				{
					vm.UserFactorySlotObject = vm.UserFactorySlotObject;
				}
			}
		}
		/// <summary>
		/// Defaults let CraftAction call this directly. The rush price is recomputed only while the
		/// current slot is "started"; otherwise RushCurrency keeps its previous value.
		/// </summary>
		void OnRemainCraftTimeChanged(object sender = null, PropertyChangedEventArgs e = null)
		{
			if(CurrentUserFactorySlotObject.State == "started")
			{
				RushCurrency = UserDataService.GetRushGem(CurrentUserFactorySlotObject.RemainCraftTime);
			}
		}
		
		//===Event===
		
		void DoDrop(ItemCraftRecipeElementViewModel vm)
		{
			OnSlotDropped(null, vm);
		}

		void DoFlash(bool isFlash)
		{
			IsCurrentRecipeFlashing = isFlash;
		}

		public void Init(UserStructureObject userStructureObject)
		{
			base.Init();
			// Drops subscriptions from an earlier Init so handlers are not attached twice when the
			// panel is reopened.
			ClearDisposables();

			CanBoost = UserDataService.CanStructureBoost(userStructureObject);
			TotalRating = UserDataService.GetStructureBoostTotalRating(userStructureObject);

			# region 設定Slot
			UserStructureObject = userStructureObject;

			UserFactorySlotObjectList =  UserDataService.GetUserFactorySlotObjectByUserStructureId(UserStructureObject.UserStructureId);
			// An empty slot list is only logged; Init carries on.
			if(UserFactorySlotObjectList.Count == 0)
			{
				Debug.LogError("NO SLOTS ::: "+userStructureObject.StructureId);
			}
			ObservableCollection<FactorySlotViewModel> obvSlotVM = new ObservableCollection<FactorySlotViewModel>();
			// Once a locked slot is met, every later slot is hidden, but the locked slot itself
			// stays visible. States [started, empty, lock, lock] give SlotList visibility [true,
			// true, false].
			bool isDisplay = true;
			for(int i = 0;i < UserFactorySlotObjectList.Count; i++)
			{
				// Every slot, including slot 0, is watched for State changes.
				AddDisposable(UserFactorySlotObjectList[i].WeakSubscribe(() => UserFactorySlotObjectList[i].State, OnFactorySlotObjectStateChanged));
				
				// Slot 0 becomes the current slot and is left out of SlotList, so SlotList[k]
				// always wraps UserFactorySlotObjectList[k+1].
				if(i == 0)
				{
					CurrentUserFactorySlotObject = UserFactorySlotObjectList[i];
				
				}else
				{
					var factorySlotViewModel = CreateOrUpdateViewModel(UserFactorySlotObjectList[i], isDisplay);
					if(factorySlotViewModel.UserFactorySlotObject.State == "lock")
					{
						isDisplay = false;
					}
					obvSlotVM.Add(factorySlotViewModel);
				}
				
			}
			SlotList = obvSlotVM;
			if(CurrentUserFactorySlotObject.State == "started")
			{
				IsCrafting = true;
			}else
			{
				IsCrafting = false;
			}
			# endregion


			# region 設定Recipe List
			bool _hasSetPreview = false;
			ObservableCollection<ItemCraftRecipeElementViewModel> tmpRecipeList  = new ObservableCollection<ItemCraftRecipeElementViewModel>();
			List<ItemCraftRecipeObject> localRecipeList = UserDataService.GetItemCraftRecipeForStructure(UserStructureObject.StructureId);
			for(int i=0;i<localRecipeList.Count;i++)
			{
				
				ItemCraftRecipeElementViewModel tmpRecipeElementViewModel = new ItemCraftRecipeElementViewModel();
				
				tmpRecipeElementViewModel.ItemCraftDisplayType = ItemCraftDisplayType.Normal;
				tmpRecipeElementViewModel.UserItemObject = localRecipeList[i].UserItemObject;
				tmpRecipeElementViewModel.ItemCraftRecipeObject = localRecipeList[i];

				tmpRecipeElementViewModel.OnDragStartDelegate = OnDragStarted;
				tmpRecipeElementViewModel.OnDragEndDelegate = OnDragEnded;
				tmpRecipeElementViewModel.OnPressDelegate = OnPress;
				tmpRecipeElementViewModel.ParentViewModel = this;

				// Recipes above the user's level are locked. The first locked one in service
				// order, before sorting, becomes the Grey preview, and the rest are Disable. Info
				// is hidden for all of them.
				if (UserDataService.UserDataObject.UserLevel < tmpRecipeElementViewModel.UserItemObject.UnlockLevel)
				{
					if(!_hasSetPreview)
						tmpRecipeElementViewModel.ItemCraftDisplayType = ItemCraftDisplayType.Grey;	
					else
						tmpRecipeElementViewModel.ItemCraftDisplayType = ItemCraftDisplayType.Disable;	
					tmpRecipeElementViewModel.CanShowInfo = false;
					_hasSetPreview = true;
				}	
				tmpRecipeElementViewModel.Init();

				tmpRecipeList.Add(tmpRecipeElementViewModel);
			}
			// OrderBy is ascending and stable, so Reverse puts the highest unlock level first. It
			// also flips the service order of recipes with equal levels.
			RecipeList = new ObservableCollection<ItemCraftRecipeElementViewModel>(tmpRecipeList.OrderBy(x => x.UserItemObject.UnlockLevel).Reverse());
			# endregion


			UpdateSlotGrid = true;
			// Must follow the slot setup, because RegisterDisposables subscribes to
			// RemainCraftTime on CurrentUserFactorySlotObject.
			RegisterDisposables();
		}

		public override void RegisterDisposables()
		{
			
			AddDisposable(UserDataService.UserFactoryItemUpdated.WeakSubscribe(OnUserFactoryItemUpdated));
			AddDisposable(CurrentUserFactorySlotObject.WeakSubscribe(() => CurrentUserFactorySlotObject.RemainCraftTime, OnRemainCraftTimeChanged));
		}
		
		/// <summary>
		/// On failure the HUD handler receives the recipe's item requirements, unlock level and
		/// statistic name. Its callback retries CraftAction once the handler reports that all items
		/// were bought.
		/// </summary>
		void DoCraftItem(ItemCraftRecipeElementViewModel targetVM = null, bool isSelected=false)
		{
			
			ActionFailReason actionFailReason = CraftAction(targetVM);
			if(actionFailReason !=  ActionFailReason.OK)
			{
				HUDViewModel.ActionFailReasonHandle(actionFailReason, targetVM.ItemRequirementObjectList, targetVM.UserItemObject.UnlockLevel, callback:(isAllItemBought) =>{if(isAllItemBought){CraftAction(targetVM);}},objectName:UserDataService.GetStatisticName("structure",targetVM.UserItemObject.ItemName));
			}
			
		}
		/// <summary>
		/// UserDataService.CanCraftItem decides whether crafting may proceed and supplies the
		/// returned reason. On success the recipe is written into the target slot before
		/// UserDataService.CraftItem is called, with the current slot tried first and then the
		/// first empty one.
		/// </summary>
		ActionFailReason CraftAction(ItemCraftRecipeElementViewModel targetVM)
		{
			ActionFailReason errorReason;
			if(UserDataService.CanCraftItem(targetVM.ItemCraftRecipeObject.ItemCraftRecipeId, UserStructureObject.UserStructureId, out errorReason))
			{
				string itemName = targetVM.UserItemObject.ItemName;
			
				if(CurrentUserFactorySlotObject.State == "empty")
				{
					CurrentUserFactorySlotObject.ItemCraftRecipeObject = targetVM.ItemCraftRecipeObject;
					CurrentUserFactorySlotObject = CurrentUserFactorySlotObject;

					UserDataService.CraftItem(CurrentUserFactorySlotObject.ItemCraftRecipeObject.ItemCraftRecipeId,UserStructureObject.UserStructureId);
					// Refreshes the rush price immediately instead of waiting for the next
					// RemainCraftTime change.
					OnRemainCraftTimeChanged();
				}else
				{
					for(int i = 0;i < SlotList.Count;i++)
					{
						if(SlotList[i].UserFactorySlotObject.State == "empty")
						{
							SlotList[i].UserFactorySlotObject.ItemCraftRecipeObject = targetVM.ItemCraftRecipeObject;
							SlotList[i].UserFactorySlotObject = SlotList[i].UserFactorySlotObject;
							UserDataService.CraftItem(SlotList[i].UserFactorySlotObject.ItemCraftRecipeObject.ItemCraftRecipeId,UserStructureObject.UserStructureId);
							break;
						}	
					}
				}
			}
			return errorReason;
		}
		
		/// <summary>
		/// During the RushCraft1 tutorial the rush cost is credited before the spend check. Outside
		/// it, a failed check shows the not-enough-gem handler with that cost.
		/// </summary>
		void DoRush()
		{
			if(UserDataService.IsTutorialStarted ("RushCraft1"))
			{
				UserDataService.EarnGem(CurrentUserFactorySlotObject.RushGem);
			}
			if(UserDataService.CanSpendGem(CurrentUserFactorySlotObject.RushGem))
			{
				UserDataService.PlayAudio("sfx_rush");
				UserDataService.RushCraftAction(CurrentUserFactorySlotObject);
				
			}else
			{
				HUDViewModel.ActionFailReasonHandle(ActionFailReason.NotEnoughGem, null, 0, 0, CurrentUserFactorySlotObject.RushGem);
				
			}
					
		}
		
		/// <summary>
		/// Rebinds the existing slot view models in place instead of rebuilding SlotList. The index
		/// starts at 1 and maps to SlotList[i-1], which relies on the layout built in Init. The
		/// display cutoff is reapplied, and the current slot is reassigned to refresh its binding.
		/// </summary>
		void UpdateUI()
		{
			bool isDisplay = true;
			for(int i=1;i < UserFactorySlotObjectList.Count;i++)
				#region  
			{

				var factorySlotViewModel = CreateOrUpdateViewModel(UserFactorySlotObjectList[i], isDisplay, SlotList[i-1]);
				if(factorySlotViewModel.UserFactorySlotObject.State == "lock")
				{
					isDisplay = false;
				}
				
			}
			#endregion
			CurrentUserFactorySlotObject = UserFactorySlotObjectList[0];
		}

		/// <summary>
		/// Reuses the given view model when one is passed, otherwise creates one. Either way it
		/// reapplies visibility, the slot, the click handler and the parent, then calls Init again.
		/// </summary>
		FactorySlotViewModel CreateOrUpdateViewModel(UserFactorySlotObject userFactorySlotObject, bool isDisplay = true, FactorySlotViewModel viewModel = null)
		{
			if(viewModel == null)
			{
				viewModel = new FactorySlotViewModel();
			}
			
			viewModel.IsDisplay = isDisplay;
			viewModel.UserFactorySlotObject = userFactorySlotObject;
			viewModel.OnClickDelegate = OnAddSlotClicked;
			viewModel.Parent = this;
			viewModel.Init();
			return viewModel;
		}
		void ConfirmAlert(Alert alert)
		{

		}

		void ConfirmBuyUserFactorySlot(Alert alert)
		{
			
		}
		
		void ConfirmGemBuyItem(Alert alert)
		{
		}
		/// <summary>
		/// Closing is refused while the Craft1 tutorial is running. If RushCraft1 is not yet
		/// finished, the three factory tutorials are reset and rechecked so the sequence can start
		/// over. RecipeList is cleared before the base close.
		/// </summary>
		protected override bool DoClose()
		{
			if(UserDataService.IsTutorialStarted("Craft1"))
			{
				return false;
			}
			if(!UserDataService.IsTutorialFinished("RushCraft1"))
			{
				UserDataService.ResetTutorial("OpenFactory1");
				UserDataService.ResetTutorial("Craft1");
				UserDataService.ResetTutorial("RushCraft1");
				UserDataService.CheckStartTutorial();
			}
            RecipeList.Clear();
			return base.DoClose();
		}
	}
}
