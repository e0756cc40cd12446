/*
 * Backs a panel where the user drags a wine from a storage grid onto the special wine dealer to
 * start haggling. Init loads the dealer character and its haggle object, then builds one element
 * per owned wine and disabled placeholders up to the storage count, plus one shelf row for each
 * row of three slots. Drag callbacks on the elements record the dragged item, DragOver and DragOut
 * toggle the preview icon and flash, and Drop sends the item to UserDataService with state
 * "thinking". A weak subscription on the haggle object's ActionType turns item dragging on or off,
 * and Deal rebuilds everything through Init.
 */
using Cirrious.MvvmCross.ViewModels;
using Cirrious.CrossCore.WeakSubscription;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows.Input;
using BrineTor.Models;
using EvdaFen.Threading;
using BrineTor.Messages;

namespace BrineTor.ViewModels
{
	public class SpecialWineDealerPanelViewModel : BaseUserDataPanelViewModel
	{
		public class Parameters
		{
			public Parameters()
			{
			}
		}

		/// <summary>
		/// Set true when a wine drag starts and cleared, through the main-thread queue, when the
		/// drag ends.
		/// </summary>
		bool _RegisterListener = false;
		public bool RegisterListener {
			get {return _RegisterListener;}
			set
			{
				_RegisterListener = value;
				RaisePropertyChanged(() => RegisterListener);
			}
		}

		/// <summary>
		/// Written by OnWineDragStart and read by DoDragOver, so a drag-over relies on a drag start
		/// having run first.
		/// </summary>
		UserItemObject DraggingItem = null;

		ObservableCollection<SpecialWineDealerElementViewModel> _SpecialWineStorageList = null;
		public ObservableCollection<SpecialWineDealerElementViewModel> SpecialWineStorageList {
			get {return _SpecialWineStorageList;}
			set
			{
				_SpecialWineStorageList = value;
				RaisePropertyChanged(() => SpecialWineStorageList);
			}
		}
		
		/// <summary>
		/// Holds one shelf for each started row of three slots, followed by one or two IsBlock
		/// entries.
		/// </summary>
		ObservableCollection<ShelfElementViewModel> _ShelfList = null;
		public ObservableCollection<ShelfElementViewModel> ShelfList {
			get {return _ShelfList;}
			set
			{
				_ShelfList = value;
				RaisePropertyChanged(() => ShelfList);
			}
		}
		
		/// <summary>
		/// Only Init writes this, setting it to false when the storage holds three slots or fewer.
		/// </summary>
		bool _IsScrollable = true;
		public bool IsScrollable {
			get {return _IsScrollable;}
			set
			{
				_IsScrollable = value;
				RaisePropertyChanged(() => IsScrollable);
			}
		}
		
		bool _UpdateShelfGrid = true;
		public bool UpdateShelfGrid {
			get {return _UpdateShelfGrid;}
			set
			{
				_UpdateShelfGrid = value;
				RaisePropertyChanged(() => UpdateShelfGrid);
			}
		}

		public SpecialWineDealerPanelViewModel ()
		{
		}



		bool _IsFlash = false;
		public bool IsFlash {
			get {return _IsFlash;}
			set
			{
				_IsFlash = value;
				RaisePropertyChanged(() => IsFlash);
			}
		}

		UserCharacterObject _UserCharacterObject = null;
		public UserCharacterObject UserCharacterObject {
			get {return _UserCharacterObject;}
			set
			{
				_UserCharacterObject = value;
				RaisePropertyChanged(() => UserCharacterObject);
			}
		}

		UserItemObject _SelectedItem = null;
		public UserItemObject SelectedItem {
			get {return _SelectedItem;}
			set
			{
				_SelectedItem = value;
				RaisePropertyChanged(() => SelectedItem);
			}
		}

		bool _IsSelected = false;
		public bool IsSelected {
			get {return _IsSelected;}
			set
			{
				_IsSelected = value;
				RaisePropertyChanged(() => IsSelected);
			}
		}

		string _ItemIcon = UI_Atlas.None;
		public string ItemIcon {
			get {return _ItemIcon;}
			set
			{
				_ItemIcon = value;
				RaisePropertyChanged(() => ItemIcon);
			}
		}

		SpecialWineHaggleObject _SpecialWineHaggleObject = null;
		public SpecialWineHaggleObject SpecialWineHaggleObject {
			get {return _SpecialWineHaggleObject;}
			set
			{
				_SpecialWineHaggleObject = value;
				RaisePropertyChanged(() => SpecialWineHaggleObject);
			}
		}

		ICommand _DragOutCommand = null;
		public ICommand DragOutCommand {
			get {
				return _DragOutCommand ?? (_DragOutCommand = new MvxCommand (DoDragOut));

			}
		}

		/// <summary>
		/// Undoes DoDragOver by clearing the preview icon and stopping the flash.
		/// </summary>
		void DoDragOut()
		{
			ItemIcon = UI_Atlas.None;
			IsFlash = false;
		}

		ICommand _DragOverCommand = null;
		public ICommand DragOverCommand {
			get {
				return _DragOverCommand ?? (_DragOverCommand = new MvxCommand (DoDragOver));

			}
		}
		/// <summary>
		/// Shows the dragged wine's icon on the drop target while the drag hovers over it.
		/// </summary>
		void DoDragOver()
		{
			ItemIcon = DraggingItem.IconPath;
			IsFlash = true;
		}

		ICommand _DropCommand = null;
		public ICommand DropCommand {
			get {
				return _DropCommand ?? (_DropCommand = new MvxCommand<SpecialWineDealerElementViewModel> (DoDrop));

			}
		}
		/// <summary>
		/// Takes the item from the dropped element passed in, not from DraggingItem, and starts
		/// haggling in the "thinking" state with 0 as the third argument.
		/// </summary>
		void DoDrop(SpecialWineDealerElementViewModel vm)
		{
			SelectedItem = vm.UserItemObject;
			UserDataService.HaggleSpecialWine(SelectedItem,"thinking",0);
		}

		ICommand _ItemClickCommand = null;
		public ICommand ItemClickCommand {
			get {
				return _ItemClickCommand ?? (_ItemClickCommand = new MvxCommand (DoItemClick));

			}
		}
		void DoItemClick()
		{
			IsSelected = false;
		}

		ICommand _HaggleCommand = null;
		public ICommand HaggleCommand {
			get {
				return _HaggleCommand ?? (_HaggleCommand = new MvxCommand (() => DoHaggle()));
				
			}
		}
		void DoHaggle()
		{
			UserDataService.UpdateSpecialWineHaggleObjectState("haggle");
		}

		
		ICommand _DealCommand = null;
		public ICommand DealCommand {
			get {
				return _DealCommand ?? (_DealCommand = new MvxCommand (DoDeal));

			}
		}
		/// <summary>
		/// Init runs after the "deal" state is posted, so the lists and the ActionType subscription
		/// are rebuilt from the service's current data.
		/// </summary>
		void DoDeal()
		{
			IsSelected = false;
			UserDataService.UpdateSpecialWineHaggleObjectState("deal");
			Init();
		}

		ICommand _InitCommand = null;
		public ICommand InitCommand {
			get {
				return _InitCommand ?? (_InitCommand = new MvxCommand (Init));
				
			}
		}

		/// <summary>
		/// Only real wine elements get this delegate, because placeholder slots are created without
		/// OnDragStartDelegate.
		/// </summary>
		void OnWineDragStart(BaseItemElementViewModel baseViewModel)
		{
			RegisterListener = true;
			IsSelected = false;
			SpecialWineDealerElementViewModel vm = baseViewModel as SpecialWineDealerElementViewModel;
			DraggingItem = vm.UserItemObject;
		}
		
		void OnWineDragEnd(BaseItemElementViewModel baseViewModel)
		{
			SpecialWineDealerElementViewModel vm = baseViewModel as SpecialWineDealerElementViewModel;
			IsFlash = false;
			IsSelected = false;
			// Queued onto the main thread instead of being set inline.
			UIThreadDispatcher.Instance.EnqueueOnMainThread(() => {
				RegisterListener = false;
			});

		}

		void OnWineItemClicked(BaseItemElementViewModel baseViewModel)
		{
		}


		void OnWineItemPressed(BaseItemElementViewModel baseViewModel, bool state)
		{
		}
		
		/// <summary>
		/// ClearDisposables drops the previous ActionType subscription before
		/// SpecialWineHaggleObject may be replaced. RegisterDisposables runs last, so the new
		/// subscription is attached to the object loaded here.
		/// </summary>
		public void Init()
		{
			base.Init();
			UserCharacterObject = UserDataService.GetUserCharacterObject("special_wine_dealer");
			ClearDisposables();
			Publish(new RemovePreBuildStructureMessage(this));
			if (UserCharacterObject != null)
			{
				SpecialWineHaggleObject = UserDataService.GetSpecialWineHaggleObject(UserCharacterObject);
			}
			ObservableCollection<SpecialWineDealerElementViewModel> specialWineStorageList = new ObservableCollection<SpecialWineDealerElementViewModel>();
			ObservableCollection<ShelfElementViewModel> shelfList = new ObservableCollection<ShelfElementViewModel>();
			List<UserItemObject> userWineList = UserDataService.GetUserWineItemList();
			int specialWineStorageCount = UserDataService.GetSpecialWineStorageCount();
			int count = 0;
			foreach (UserItemObject userItemObject in userWineList)
			{
				specialWineStorageList.Add(new SpecialWineDealerElementViewModel(){
					UserItemObject = userItemObject,
					OnClickDelegate = OnWineItemClicked,
					OnPressDelegate = OnWineItemPressed,
					OnDragEndDelegate = OnWineDragEnd,
					OnDragStartDelegate = OnWineDragStart,
					StarCount = userItemObject.Quality,
				});
				// Adds a shelf at every third wine: with 5 wines, counts 0 and 3 each add one,
				// which gives 2 shelves.
				if (count % 3 == 0)
				{
					shelfList.Add(new ShelfElementViewModel());
				}
				count++;
			}
			// Continues from count so the modulo check lines up with the wine loop. With 5 wines
			// and a storage count of 9, indices 5 to 8 are created and index 6 adds a third shelf.
			// When there are at least as many wines as slots, no placeholders are added.
			for (int index = count; index < specialWineStorageCount; index++)
			{
				specialWineStorageList.Add(new SpecialWineDealerElementViewModel(){
					UserItemObject = new UserItemObject(),
					OnClickDelegate = OnWineItemClicked,
					OnPressDelegate = OnWineItemPressed,
					IsDragDropEnabled = false,
					StarCount = 0,
				});
				if (index % 3 == 0)
				{
					shelfList.Add(new ShelfElementViewModel());
				}
			}
			shelfList.Add(new ShelfElementViewModel(){IsBlock = true});
			// Small storages get a second blocked shelf and scrolling is turned off.
			if (specialWineStorageCount <= 3)
			{
				IsScrollable = false;
				shelfList.Add(new ShelfElementViewModel(){IsBlock = true});
			}
			SpecialWineStorageList = specialWineStorageList;
			ShelfList = shelfList;
			RegisterDisposables();
		}

		/// <summary>
		/// Changes only elements whose item icon is not UI_Atlas.None.
		/// </summary>
		void SetItemsDraggable(bool enable)
		{
			foreach (SpecialWineDealerElementViewModel vm in SpecialWineStorageList)
			{
				if (vm.UserItemObject.IconPath != UI_Atlas.None)
				{
					vm.IsDragDropEnabled = enable;
				}
			}
		}

		/// <summary>
		/// Subscribes only when a haggle object exists. The subscription is held through
		/// AddDisposable, so the next Init's ClearDisposables releases it.
		/// </summary>
		public override void RegisterDisposables()
		{
			if (SpecialWineHaggleObject != null)
			{
				AddDisposable(SpecialWineHaggleObject.WeakSubscribe(() => SpecialWineHaggleObject.ActionType, OnHaggleActionTypeChanged));
			}
		}

		/// <summary>
		/// Wines can be dragged only while the action is not "thinking". Assigning the property to
		/// itself raises PropertyChanged for SpecialWineHaggleObject, so bindings refresh.
		/// </summary>
		void OnHaggleActionTypeChanged(object sender, PropertyChangedEventArgs e)
		{
			if (SpecialWineHaggleObject != null)
			{
				SetItemsDraggable(SpecialWineHaggleObject.ActionType != "thinking");
				SpecialWineHaggleObject = SpecialWineHaggleObject;
		}
		}
		/// <summary>
		/// Only publishes the removal message and loads no data, because Parameters carries no
		/// values.
		/// </summary>
		public void Init(Parameters parameters)
		{
			Publish(new RemovePreBuildStructureMessage(this));
		}
	}
}
