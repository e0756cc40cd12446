/*
 * Holds one tile group's unlock state, selection and cost data for data binding. IsUnlocked,
 * IsSelected and HasEnoughCoin notify through the MvvmCross base only when their value changes.
 * The remaining values are auto properties with no notification, so bindings to them do not
 * refresh after a change.
 */
using UnityEngine;

using Cirrious.MvvmCross.ViewModels;

namespace BrineTor.Models
{
	public class UserTileGroupObject : MvxNotifyPropertyChanged
	{
		#region User Tile Group Data

		private bool _IsUnlocked;
		public bool IsUnlocked
		{
			get { return _IsUnlocked;}
			set
			{
				if(_IsUnlocked == value)
					return;
				_IsUnlocked = value;
				RaisePropertyChanged(() => IsUnlocked);
			}
		}

		private bool _IsSelected;
		public bool IsSelected
		{
			get { return _IsSelected;}
			set
			{
				if(_IsSelected == value)
					return;
				_IsSelected = value;
				RaisePropertyChanged(() => IsSelected);
			}
		}

		private bool _HasEnoughCoin;
		public bool HasEnoughCoin
		{
			get{return _HasEnoughCoin;}
			set{ 
				if (_HasEnoughCoin == value)
					return;
				_HasEnoughCoin = value;
				RaisePropertyChanged(() => HasEnoughCoin);
			}
		}

		public int TileGroupId { get; set; }
		public int UnlockLevel { get; set; }
		public bool Available { get; set; }
		public int UnlockCoin { get; set; }
		public int EarnXp { get; set; }
		public float PositionX { get; set; }
		public float PositionZ { get; set; }

		#endregion
	}
}
