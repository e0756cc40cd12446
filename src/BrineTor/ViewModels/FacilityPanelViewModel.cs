/*
 * Drives a panel that lists the facility events a structure can run and lets the user start one by
 * pressing an entry or dropping it on the slot. Init must run first: it reads boost data, stores
 * the structure, builds one element view model per event from UserDataService, wires their press
 * and drag delegates back here, and subscribes to facility event updates. Dragging over the slot
 * flashes the dragged recipe while the structure is idle. A drop, or a press on a greyed entry,
 * runs DoStartEvent, which starts the event and closes the panel, or passes the failure reason to
 * the HUD. A service update closes the panel while it is the HUD's selected item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cirrious.MvvmCross.ViewModels;
using BrineTor.Services;
using BrineTor.ViewModels;
using BrineTor.Models;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace BrineTor.ViewModels
{
	public class FacilityPanelViewModel : BaseViewModel
	{

		public static readonly int MAX_SLOT = 1;

		/// <summary>
		/// Set by Init from the structure's boost rating; it is a plain field, so bindings are not
		/// notified when it changes.
		/// </summary>
		public int TotalRating;

		private UserStructureObject _UserStructureObject;
		public UserStructureObject UserStructureObject
		{
			get { return _UserStructureObject; }
			set { _UserStructureObject = value; RaisePropertyChanged(() => UserStructureObject); }
		}

		private bool _IsCurrentRecipeFlashing;
		public bool IsCurrentRecipeFlashing
		{
			get { return _IsCurrentRecipeFlashing; }
			set { _IsCurrentRecipeFlashing = value; RaisePropertyChanged(() => IsCurrentRecipeFlashing); }
		}

		private ObservableCollection<FacilityElementViewModel> _FacilityEventList;
		public ObservableCollection<FacilityElementViewModel> FacilityEventList
		{
			get { return _FacilityEventList; }
			set { _FacilityEventList = value; RaisePropertyChanged(() => FacilityEventList); }
		}

		private FacilityEventObject _FacilityEventObject;
		public FacilityEventObject FacilityEventObject
		{
			get { return _FacilityEventObject; }
			set { _FacilityEventObject = value; RaisePropertyChanged(() => FacilityEventObject); }
		}

		private FacilitySlotViewModel _CurrentSlot;
		public FacilitySlotViewModel CurrentSlot
		{
			get { return _CurrentSlot; }
			set { _CurrentSlot = value; RaisePropertyChanged(() => CurrentSlot); }
		}

		private int _UserGem;
		public int UserGem
		{
			get { return _UserGem; }
			set { _UserGem = value; RaisePropertyChanged(() => UserGem); }
		}

		private bool _CanBoost;
		public bool CanBoost
		{
			get { return _CanBoost; }
			set { _CanBoost = value; RaisePropertyChanged(() => CanBoost); }
		}

		private bool _IsEventFinish;
		public bool IsEventFinish
		{
			get { return _IsEventFinish; }
			set { _IsEventFinish = value; RaisePropertyChanged(() => IsEventFinish); }
		}

		private ICommand _CurrentRecipeFlashCommand;
		public ICommand CurrentRecipeFlashCommand
		{

			// Built on first read and cached, so every later read returns the same command;
			// executing it with true or false sets IsCurrentRecipeFlashing.
			get { return _CurrentRecipeFlashCommand = _CurrentRecipeFlashCommand ?? new MvxCommand<bool>(DoFlash); }
		}

		private ICommand _DropCommand;
		public ICommand DropCommand
		{
			get { return _DropCommand = _DropCommand ?? new MvxCommand<FacilityElementViewModel>(DoDrop); }
		}

		private ICommand _DragOverCommand;
		public ICommand DragOverCommand
		{
			get { return _DragOverCommand = _DragOverCommand ?? new MvxCommand(DoDragOver); }
		}

		private ICommand _DragOutCommand;
		public ICommand DragOutCommand
		{
			get { return _DragOutCommand = _DragOutCommand ?? new MvxCommand(DoDragOut); }
		}

		private ICommand _BoostCommand;
		public ICommand BoostCommand
		{
			get { return _BoostCommand = _BoostCommand ?? new MvxCommand(DoBoost); }
		}

		#region DoButton
		/// <summary>
		/// Makes the boost panel the HUD's selected item, then initialises it with the structure
		/// this panel was opened for.
		/// </summary>
		private void DoBoost()
		{
			HUDViewModel.SelectedItem = HUDViewModel.BoostPanelViewModel;
			HUDViewModel.BoostPanelViewModel.Init(UserStructureObject);
		}
		#endregion

		#region Facility Event
		/// <summary>
		/// Acts only when the press goes down. The cast relies on Init wiring this delegate only to
		/// FacilityElementViewModel entries. Only entries that Init greyed out try to start an
		/// event.
		/// </summary>
		private void OnPress(BaseViewModel viewModel, bool press)
		{
			if (press) {
				FacilityElementViewModel factoryElementViewModel = viewModel as FacilityElementViewModel;
				if (factoryElementViewModel.EventDisplayType == EventDisplayType.Grey) {
					DoStartEvent(factoryElementViewModel, true);
				}
			}
		}

		private void OnDragStarted(BaseViewModel viewModel)
		{
		}

		/// <summary>
		/// Ends the flash preview that DoDragOver may have started, wherever the drag was released.
		/// </summary>
		private void OnDragEnded(BaseViewModel viewModel)
		{
			if (IsCurrentRecipeFlashing) {
				CurrentRecipeFlashCommand.Execute(false);
			}
		}

		/// <summary>
		/// Checks every entry, so if several report IsDragging, the last one in the list wins.
		/// </summary>
		private void DoDragOver()
		{
			//find the item that is being dragged
			FacilityEventObject draggingEventObject = null;
			foreach (FacilityElementViewModel vm in FacilityEventList) {
				if (vm.IsDragging) {
					draggingEventObject = vm.FacilityEventObject;
				}
			}
			//can't find item that is being dragged
			if (draggingEventObject == null) {
				return;
			}

			//show flash
			if (UserStructureObject.FacilityEventObject == null) {
				FacilityEventObject = draggingEventObject;
				CurrentRecipeFlashCommand.Execute(true);
			}
			return;
		}

		private void DoDragOut()
		{
			// The preview is cleared only if a flash is active, so a drag-out after a drag-over on
			// a busy structure changes nothing.
			if (IsCurrentRecipeFlashing) {
				CurrentRecipeFlashCommand.Execute(false);
				FacilityEventObject = null;
			}
		}

		private void OnSlotDropped(BaseViewModel slotViewModel, BaseViewModel recipeViewModel)
		{
			// The slot argument is ignored, and a recipe that is not a FacilityElementViewModel
			// throws an InvalidCastException here.
			FacilityElementViewModel factoryElementViewModel = (FacilityElementViewModel)recipeViewModel;
			DoStartEvent(factoryElementViewModel, true);
		}

		private void OnUserFactoryItemUpdated(object sender, UserFactoryItemUpdatedEventArgs e)
		{
			//start tutorial
			List<UserItemObject> userItemObjectList = UserDataService.GetUserFactoryItemByUserStructureId(UserStructureObject.UserStructureId);
			// The tutorial step is closed only when the structure has at least one factory item
			// and "RushCraft1" is in progress; the service then checks which tutorial to start
			// next, and the panel closes.
			if (userItemObjectList.Count > 0) {
				if (UserDataService.IsTutorialStarted("RushCraft1")) {
					UserDataService.FinishTutorial("RushCraft1");

					UserDataService.CheckStartTutorial(null);

					DoClose();
				}
			}
		}

		#endregion

		#region UI Controls
		private void DoDrop(FacilityElementViewModel vm)
		{
			OnSlotDropped(null, vm);
		}

		private void DoFlash(bool isFlash)
		{
			IsCurrentRecipeFlashing = isFlash;
		}
		#endregion

		#region Init
		public void Init(UserStructureObject userStructureObject)
		{
			// Drops the previous subscription so that calling Init again does not stack a second
			// handler once RegisterDisposables runs.
			ClearDisposables();
			CanBoost = UserDataService.CanStructureBoost(userStructureObject);
			TotalRating = UserDataService.GetStructureBoostTotalRating(userStructureObject);
			UserStructureObject = userStructureObject;
			// Only an "event" action shows its event as current; any other action type leaves the
			// panel with no current event.
			if (UserStructureObject.FacilityEventObject != null && UserStructureObject.ActionType == "event") {
				FacilityEventObject = UserStructureObject.FacilityEventObject;
			}
			else {
				FacilityEventObject = null;
			}
			IsEventFinish = false;

			ObservableCollection<FacilityElementViewModel> list = new ObservableCollection<FacilityElementViewModel>();
			List<FacilityEventObject> flist = UserDataService.GetFacilityEventObjectListByStructureId(UserStructureObject.StructureId);
			for (int i = 0; i < flist.Count; ++i) {
				FacilityElementViewModel factoryElementViewModel = new FacilityElementViewModel();
				factoryElementViewModel.EventDisplayType = EventDisplayType.Normal;
				factoryElementViewModel.FacilityEventObject = flist[i];
				factoryElementViewModel.OnDragStartDelegate = OnDragStarted;
				factoryElementViewModel.OnDragEndDelegate = OnDragEnded;
				factoryElementViewModel.OnPressDelegate = OnPress;
				factoryElementViewModel.ParentViewModel = this;

				// Every entry is greyed while the structure already runs an event; otherwise an
				// entry is greyed only if the user is below its UnlockLevel, e.g. user level 4
				// against unlock level 5.
				if (UserStructureObject.FacilityEventObject != null) {
					factoryElementViewModel.EventDisplayType = EventDisplayType.Grey;
					factoryElementViewModel.CanShowInfo = false;
				}
				else if (UserDataService.UserDataObject.UserLevel < factoryElementViewModel.FacilityEventObject.UnlockLevel) {
					factoryElementViewModel.EventDisplayType = EventDisplayType.Grey;
					factoryElementViewModel.CanShowInfo = false;
				}
				factoryElementViewModel.DoInit();

				list.Add(factoryElementViewModel);
			}
			// OrderBy sorts ascending and Reverse flips it, so unlock levels 1, 5, 3 are listed as
			// 5, 3, 1; entries with equal levels end up in reverse of their service order.
			FacilityEventList = new ObservableCollection<FacilityElementViewModel>(list.OrderBy(x => x.FacilityEventObject.UnlockLevel).Reverse());
			RegisterDisposables();
		}

		public override void RegisterDisposables()
		{
			AddDisposable(UserDataService.FacilityEventUpdated.WeakSubscribe(OnFacilityEventUpdated));
		}
		#endregion

		#region Start Event
		/// <summary>
		/// On failure, the HUD gets the entry's item requirements and unlock level. Its callback
		/// retries the start once if the user bought every item, and the retry's result is
		/// discarded. The preview event is cleared either way.
		/// </summary>
		private void DoStartEvent(FacilityElementViewModel targetVM = null, bool isSelected = false)
		{
			ActionFailReason failReason;
			if ((failReason = StartEventAction(targetVM)) != ActionFailReason.None) {
				HUDViewModel.ActionFailReasonHandle(failReason, targetVM.ItemRequirementObjectList, targetVM.FacilityEventObject.UnlockLevel, 0, 0, delegate(bool isAllItemBought) {
					if (isAllItemBought) {
						StartEventAction(targetVM);
					}
				}, UserDataService.GetStatisticName("facility", targetVM.FacilityEventObject.EventName), (UserStructureObject)null);
				FacilityEventObject = null;
			}
		}

		/// <summary>
		/// Returns the reason set by the service. If the service allows the start but the structure
		/// already has an event, nothing starts and that reason is returned unchanged.
		/// </summary>
		private ActionFailReason StartEventAction(FacilityElementViewModel targetVM)
		{
			ActionFailReason failReason;
			if (UserDataService.CanStartFacilityEvent(targetVM.FacilityEventObject.FacilityEventId, UserStructureObject, out failReason)) {
				string iconPath = targetVM.FacilityEventObject.IconPath;
				//start timer
				if (UserStructureObject.FacilityEventObject == null) {
					UserDataService.StartFacilityEvent(UserStructureObject, targetVM.FacilityEventObject);
					// Set before DoClose so that the started event is the panel's current one when
					// it closes.
					FacilityEventObject = targetVM.FacilityEventObject;

					DoClose();
					return failReason;
				}
			}
			return failReason;
		}
		#endregion

		#region Event Handlers
		public void OnFacilityEventUpdated(object sender, FacilityEventUpdatedEventArgs e)
		{
			// Closes only while this panel is the one the HUD shows, so updates that arrive while
			// another panel is shown are ignored.
			if (HUDViewModel.SelectedItem == this) {
				DoClose();
			}
		}
		#endregion

		protected override bool DoClose()
		{
			return base.DoClose();
		}
	}
}
