/*
 * View model for one craft recipe slot that loads the recipe's item requirements and watches the
 * Quantity of each required item. Init must run after ItemCraftRecipeObject is set. It fetches the
 * requirement list, takes the structure icon from the first entry, and subscribes to every entry,
 * keeping the subscriptions for later disposal. The drag and press commands update IsDragging and
 * pass this element to the delegates that the owner assigns.
 */
using System.Collections.Generic;
using Cirrious.CrossCore.WeakSubscription;
using Cirrious.MvvmCross.ViewModels;
using BrineTor.Models;
using System.ComponentModel;
using System.Windows.Input;
using Cirrious.MvvmCross.ViewModels;
using BrineTor.Models;

namespace BrineTor.ViewModels
{
	public class ItemCraftRecipeElementViewModel : BaseItemElementViewModel
	{
		public ItemCraftRecipeElementViewModel()
		{ }

		/// <summary>
		/// Plain auto-property that raises no PropertyChanged. Init fills it from the first
		/// requirement only and leaves it unchanged when there are none.
		/// </summary>
		public string RequirementStructureIcon { get; set; }

		public FactoryPanelViewModel ParentViewModel;
		public OnDragStartDelegate OnDragStartDelegate;
		public OnDragEndDelegate OnDragEndDelegate;
		public OnPressDelegate OnPressDelegate;

		ItemCraftDisplayType _ItemCraftDisplayType;
		public ItemCraftDisplayType ItemCraftDisplayType{
			get{ return _ItemCraftDisplayType;}
			set { 
				_ItemCraftDisplayType = value; 
				RaisePropertyChanged<ItemCraftDisplayType>(() => this.ItemCraftDisplayType);
			}
		}

		bool _IsDragging;
		public bool IsDragging{
			get{ return _IsDragging;}
			set { 
				_IsDragging = value; 
				RaisePropertyChanged<bool>(() => this.IsDragging);
			}
		}

		ItemCraftRecipeObject _ItemCraftRecipeObject;
		public ItemCraftRecipeObject ItemCraftRecipeObject{
			get{ return _ItemCraftRecipeObject;}
			set { 
				_ItemCraftRecipeObject = value; 
				RaisePropertyChanged<ItemCraftRecipeObject>(() => this.ItemCraftRecipeObject);
			}
		}

		List<ItemRequirementObject> _ItemRequirementObjectList = null;
		public List<ItemRequirementObject> ItemRequirementObjectList{
			get{return _ItemRequirementObjectList;}
			set{
				_ItemRequirementObjectList = value; 
				RaisePropertyChanged<List<ItemRequirementObject>>(() => this.ItemRequirementObjectList);
			}
		}

		/// <summary>
		/// Each command is created on its first read and cached, so bindings always get the same
		/// instance.
		/// </summary>
		ICommand _DropStartCommand;
		public ICommand DragStartCommand{
			get{
				return _DropStartCommand ?? (_DropStartCommand = new MvxCommand(DoDragStart));
			}
		}

		ICommand _DragEndCommand;
		public ICommand DragEndCommand{
			get{
				return _DragEndCommand ?? (_DragEndCommand = new MvxCommand(DoDragEnd));
			}
		}

		ICommand _PressCommand;
		public ICommand PressCommand{
			get{ return _PressCommand ?? (_PressCommand = new MvxCommand<bool>(DoPress));}
		}
		/// <summary>
		/// Passes the press state along with this element. Nothing happens when no delegate is
		/// assigned.
		/// </summary>
		void DoPress(bool state)
		{
			if ( OnPressDelegate != null )
			{
				OnPressDelegate.Invoke( this, state );
			}
		}

		public void Init(){
			// Runs before the list is replaced. RegisterDisposables at the end walks the new list
			// to subscribe, so GetItemRequirementList must return a non-null list.
			ClearDisposables();
			ItemRequirementObjectList = UserDataService.GetItemRequirementList ("craft", ItemCraftRecipeObject.ItemCraftRecipeId, 0);
			if( ItemRequirementObjectList.Count > 0 )
			{
				RequirementStructureIcon = ItemRequirementObjectList[0].UserItemObject.StructureIconName;
			}
			RegisterDisposables ();
		}

		public override void RegisterDisposables(){
			base.RegisterDisposables ();
			foreach(var itemRequirementObject in ItemRequirementObjectList)
			{
				// Makes one weak subscription per required item's Quantity. The returned token
				// goes to AddDisposable so it can be released with the others.
				AddDisposable( itemRequirementObject.UserItemObject.WeakSubscribe(() => itemRequirementObject.UserItemObject.Quantity, OnItemRequirementObjectChanged) );
			}
		}

		void OnItemRequirementObjectChanged (object sender, PropertyChangedEventArgs e)
		{
			// Assigning UserItemObject to itself runs its setter again. That is the whole response
			// to a change in a requirement's quantity.
			this.UserItemObject = this.UserItemObject;
		}

		/// <summary>
		/// IsDragging is set before the delegate runs, so the handler sees the new state. The drag
		/// delegates are invoked without a null check, so they must be assigned before a drag.
		/// </summary>
		void DoDragStart(){
			IsDragging = true;
			OnDragStartDelegate.Invoke (this);
		}

		void DoDragEnd(){
			IsDragging = false;
			OnDragEndDelegate.Invoke (this);
		}
	}
}
