/*
 * Drives the level-up panel from the reward data passed to Init. Init publishes a
 * RemovePreBuildStructureMessage, turns the reward list and the unlock list into
 * LevelUpItemElementViewModel collections, copies the coin, gem and XP amounts, and sets
 * CurrentLevelupType last. The okay command resets both panel lists held by UserDataService and
 * then closes the panel.
 */
using System.Collections.Generic;
using Cirrious.MvvmCross.ViewModels;
using System.Windows.Input;
using BrineTor.Models;
using System.Collections.ObjectModel;
using BrineTor.Services;
using BrineTor.Messages;

namespace BrineTor.ViewModels
{
	public class LevelUpPanelViewModel : BaseViewModel
	{
		public enum LevelupType {
			LevelUp,
			MidBonus,
			LevelUpBonus,
			Close
		}

		LevelUpPanelViewModel.LevelupType _CurrentLevelupType;
		public LevelUpPanelViewModel.LevelupType CurrentLevelupType {
			get{ return _CurrentLevelupType;}
			set { 
				_CurrentLevelupType = value; 
				RaisePropertyChanged<LevelUpPanelViewModel.LevelupType>(() => this.CurrentLevelupType);
			}
		}

		/// <summary>
		/// Holds the unlocked entries, while MidLevelItemList holds the reward entries. Both stay
		/// null until Init runs.
		/// </summary>
		ObservableCollection<LevelUpItemElementViewModel> _LevelUpItemList = null;
		public ObservableCollection<LevelUpItemElementViewModel> LevelUpItemList{
			get{ return _LevelUpItemList;}
			set { 
				_LevelUpItemList = value; 
				RaisePropertyChanged<ObservableCollection<LevelUpItemElementViewModel>>(() => this.LevelUpItemList);
			}
		}

		ObservableCollection<LevelUpItemElementViewModel> _MidLevelItemList = null;
		public ObservableCollection<LevelUpItemElementViewModel> MidLevelItemList{
			get{ return _MidLevelItemList;}
			set { 
				_MidLevelItemList = value; 
				RaisePropertyChanged<ObservableCollection<LevelUpItemElementViewModel>>(() => this.MidLevelItemList);
			}
		}

		int _RewardCoin;
		public int RewardCoin{
			get{ return _RewardCoin;}
			set { 
				_RewardCoin = value; 
				RaisePropertyChanged<int>(() => this.RewardCoin);
			}
		}

		int _RewardGem;
		public int RewardGem{
			get{ return _RewardGem;}
			set { 
				_RewardGem = value; 
				RaisePropertyChanged<int>(() => this.RewardGem);
			}
		}

		int _RewardXP;
		public int RewardXP{
			get{ return _RewardXP;}
			set { 
				_RewardXP = value; 
				RaisePropertyChanged<int>(() => this.RewardXP);
			}
		}
		ICommand _OkayClickCommand;

		public ICommand OkayClickCommand{
			get{
				return _OkayClickCommand ?? (_OkayClickCommand = new MvxCommand<UserStructureBoostObject>(DoOkayClick));
			}
		}

		void DoOkayClick(UserStructureBoostObject obj)
		{

			UserDataService.ResetLevelUpPanelUnlockItemObjectList ();
			UserDataService.ResetLevelUpPanelRewardObjectList ();
			DoClose ();
		}

		/// <summary>
		/// Both lists must be non-null because each is enumerated directly. An empty list yields an
		/// empty collection.
		/// </summary>
		public void Init( UserLevelRewardObject userLevelRewardObject, List<LevelUpPanelItemObject> levelUpPanelRewardObjectList, List<LevelUpPanelItemObject> levelUpPanelUnlockItemObjectList){
			// Defaults to MidBonus. IsLevelUp being true switches it to LevelUp.
			LevelUpPanelViewModel.LevelupType lvlType = LevelUpPanelViewModel.LevelupType.MidBonus;
			if (userLevelRewardObject.IsLevelUp)
				lvlType = LevelUpPanelViewModel.LevelupType.LevelUp;
			Publish (new RemovePreBuildStructureMessage (this));


			// Each collection is built fully in a local and assigned once, so bindings see a
			// single property change instead of one collection change per added entry.
			ObservableCollection<LevelUpItemElementViewModel> MidLevelItemList1 = new ObservableCollection<LevelUpItemElementViewModel>();
			foreach(LevelUpPanelItemObject LevelUpPanelRewardObject in levelUpPanelRewardObjectList)
			{
				// The label falls back to StructureName when ItemName is null or empty, and an
				// empty icon path becomes the atlas None value. For example, an empty ItemName and
				// an empty ItemIconPath give the structure name with Item_Atlas.None.
				MidLevelItemList1.Add(new LevelUpItemElementViewModel()
					{
					IconName = !string.IsNullOrEmpty(LevelUpPanelRewardObject.ItemName) ? LevelUpPanelRewardObject.ItemName : LevelUpPanelRewardObject.StructureName,
						ItemIcon = string.IsNullOrEmpty(LevelUpPanelRewardObject.ItemIconPath) ? Item_Atlas.None : LevelUpPanelRewardObject.ItemIconPath,
						StructureIcon = string.IsNullOrEmpty(LevelUpPanelRewardObject.StructureIconPath) ? Structure_Atlas.None : LevelUpPanelRewardObject.StructureIconPath,
						Quantity = LevelUpPanelRewardObject.ItemQuantity
					});
				
			}


			MidLevelItemList = MidLevelItemList1;

			ObservableCollection<LevelUpItemElementViewModel> LevelUpItemList1 = new ObservableCollection<LevelUpItemElementViewModel>();

			foreach (LevelUpPanelItemObject obj in levelUpPanelUnlockItemObjectList)
			{
				LevelUpItemList1.Add (new LevelUpItemElementViewModel () {
					
					IconName = !string.IsNullOrEmpty(obj.ItemName) ? obj.ItemName : obj.StructureName,
					ItemIcon = string.IsNullOrEmpty (obj.ItemIconPath) ? Item_Atlas.None : obj.ItemIconPath,
					StructureIcon = string.IsNullOrEmpty (obj.StructureIconPath) ? Structure_Atlas.None : obj.StructureIconPath,
					Quantity = obj.ItemQuantity
				});
			}
			LevelUpItemList = LevelUpItemList1;

			RewardCoin = userLevelRewardObject.CoinAmount;
			RewardGem = userLevelRewardObject.GemAmount;
			RewardXP = userLevelRewardObject.XpAmount;

			// Set after the lists and amounts, so anything reacting to the type change finds them
			// already filled.
			CurrentLevelupType = lvlType;
		}
	}
}
