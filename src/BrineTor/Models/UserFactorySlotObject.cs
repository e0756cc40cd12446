/*
 * Models one crafting slot of a factory structure as a bindable object, holding the slot's
 * structure link, recipe, state string and craft timing. Each notifying setter skips the event
 * when the value is unchanged. Slot and UnlockGem never notify.
 */
using UnityEngine;
using Cirrious.MvvmCross.ViewModels;

namespace BrineTor.Models
{
	public class UserFactorySlotObject : MvxNotifyPropertyChanged
	{
		public int Slot { get; set; }

		public int UnlockGem { get; set; }

		private int _UserFactorySlotId;
		public int UserFactorySlotId 
		{ 
			get { return _UserFactorySlotId; }
			set { 
				if (_UserFactorySlotId == value) {
					return;
				}
				_UserFactorySlotId = value; 
				RaisePropertyChanged(() => UserFactorySlotId); 
			}
		}

		private int _UserStructureId;
		public int UserStructureId 
		{ 
			get { return _UserStructureId; }
			set { 
				if (_UserStructureId == value) {
					return;
				}
				_UserStructureId = value; 
				RaisePropertyChanged(() => UserStructureId); 
			}
		}
		
		private ItemCraftRecipeObject _ItemCraftRecipeObject;
		public ItemCraftRecipeObject ItemCraftRecipeObject 
		{ 
			get { return _ItemCraftRecipeObject; }
			set { 
				// With == on a class type, this is reference identity unless ItemCraftRecipeObject
				// overloads the operator, so an equal but separate recipe instance still raises
				// the event.
				if (_ItemCraftRecipeObject == value) {
					return;
				}
				_ItemCraftRecipeObject = value; 
				RaisePropertyChanged(() => ItemCraftRecipeObject); 
			}
		}
		
		private string _State;
		public string State 
		{ 
			get { return _State; }
			set { 
				// String == compares contents, so reassigning an equal state string raises
				// nothing.
				if (_State == value) {
					return;
				}
				_State = value; 
				RaisePropertyChanged(() => State); 
			}
		}
		
		private int _RemainCraftTime;
		/// <summary>
		/// Stored independently of TotalCraftTime; nothing here checks that the remaining time
		/// stays within the total.
		/// </summary>
		public int RemainCraftTime
		{ 
			get { return _RemainCraftTime; }
			set { 
				if (_RemainCraftTime == value) {
					return;
				}
				_RemainCraftTime = value; 
				RaisePropertyChanged(() => RemainCraftTime); 
			}
		}
		
		private int _TotalCraftTime;
		public int TotalCraftTime
		{ 
			get { return _TotalCraftTime; }
			set { 
				if (_TotalCraftTime == value) {
					return;
				}
				_TotalCraftTime = value; 
				RaisePropertyChanged(() => TotalCraftTime); 
			}
		}

		private int _RushGem;
		public int RushGem
		{ 
			get { return _RushGem; }
			set { 
				if (_RushGem == value) {
					return;
				}
				_RushGem = value; 
				RaisePropertyChanged(() => RushGem); 
			}
		}

		/// <summary>
		/// Public lock object that no member here takes.
		/// </summary>
		public object UpdateLock = new object();
	}
}
