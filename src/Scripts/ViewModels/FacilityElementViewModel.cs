/*
 * Represents one facility event in a panel list. DoInit loads the event's item requirements and
 * takes a structure icon from the first one when it is a crafted item. It also subscribes to each
 * required item's Quantity, so a change reassigns the element's UserItemObject. Drag and press
 * commands set local state and forward this element to delegates supplied from outside.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Cirrious.MvvmCross.ViewModels;
using Cirrious.CrossCore.WeakSubscription;
using BrineTor.Models;
using BrineTor.Services;
using BrineTor.ViewModels;
using System.Windows.Input;

public class FacilityElementViewModel : BaseItemElementViewModel
{
	public string RequirementStructureIcon{ get; set; }
	public FacilityPanelViewModel ParentViewModel;
	public OnDragStartDelegate OnDragStartDelegate;
	public OnDragEndDelegate OnDragEndDelegate;
	public OnPressDelegate OnPressDelegate;

	private EventDisplayType _EventDisplayType;
	public EventDisplayType EventDisplayType {
		get {
			return _EventDisplayType;
		}
		set {
			_EventDisplayType = value;
			RaisePropertyChanged(()=>EventDisplayType);
		}
	}
	private bool _IsDragging;
	public bool IsDragging {
		get {
			return _IsDragging;
		}
		set {
			_IsDragging = value;
			RaisePropertyChanged (() => IsDragging);
		}
	}
	private List<ItemRequirementObject> _ItemRequirementObjectList;
	public List<ItemRequirementObject> ItemRequirementObjectList {
		get {
			return _ItemRequirementObjectList;
		}
		set {
			_ItemRequirementObjectList = value;
			RaisePropertyChanged(()=> ItemRequirementObjectList);
		}
	}
	private FacilityEventObject _FacilityEventObject;
	public FacilityEventObject FacilityEventObject {
		get {
			return _FacilityEventObject;
		}
		set {
			_FacilityEventObject = value;
			RaisePropertyChanged(()=>FacilityEventObject);
		}
	}
	private ICommand _DropStartCommand;
	public ICommand DragStartCommand { 
		get { 
			return _DropStartCommand ?? (_DropStartCommand = new MvxCommand(DoDragStart));; 
		} 
	}

	private ICommand _DragEndCommand;
	public ICommand DragEndCommand { 
		get { 
			return _DragEndCommand ?? (_DragEndCommand = new MvxCommand(DoDragEnd));; 
		} 
	}
	private ICommand _PressCommand;
	public ICommand PressCommand {
		get { 
			return _PressCommand ?? (_PressCommand = new MvxCommand<bool>(DoPress));; 
		} 
	}
	private void DoPress(bool state)
	{
		if(OnPressDelegate != null)
			OnPressDelegate(this, state);
	}
	public void DoInit()
	{
		// Clearing first lets DoInit run again without leaving subscriptions to an earlier
		// requirement list.
		ClearDisposables ();
		// FacilityEventObject must be set before DoInit, since its id is read here.
		ItemRequirementObjectList = UserDataService.GetItemRequirementList("event", FacilityEventObject.FacilityEventId, 0);
		// RequirementStructureIcon keeps its old value when the list is empty or the first item is
		// not crafted. Its setter raises no change notification.
		if(ItemRequirementObjectList.Count>0 && ItemRequirementObjectList[0].UserItemObject.ItemType == "crafted")
		{
			RequirementStructureIcon = ItemRequirementObjectList[0].UserItemObject.StructureIconName;
		}
		RegisterDisposables(); 			
	}


	public override void RegisterDisposables()
	{
		base.RegisterDisposables();
		// Each weak subscription is kept through AddDisposable so ClearDisposables can drop it.
		// ItemRequirementObjectList must be non-null by this point.
		foreach (var itemRequirementObject in ItemRequirementObjectList) 
		{
			AddDisposable (itemRequirementObject.UserItemObject.WeakSubscribe(()=>itemRequirementObject.UserItemObject.Quantity, OnItemRequirementObjectChanged));
		}
	}
	private void OnItemRequirementObjectChanged(object sender, PropertyChangedEventArgs e)
	{
		// Reassigns UserItemObject to itself so that its setter runs again whenever a required
		// item's quantity changes.
		UserItemObject = UserItemObject;
	}
	

	private void DoDragStart()
	{
		IsDragging = true;
		// These calls do not check for null, unlike DoPress, so both drag delegates must be set
		// before a drag command runs.
		OnDragStartDelegate(this);
	}
	private void DoDragEnd()
	{
		IsDragging = false;
		OnDragEndDelegate(this);
	}
}
