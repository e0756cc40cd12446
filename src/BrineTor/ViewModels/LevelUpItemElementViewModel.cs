/*
 * Bindable display data for one entry of the level-up panel: a label, an item icon, a structure
 * icon and a quantity. Each raises PropertyChanged when set. LevelUpPanelViewModel fills these
 * values in its Init.
 */
using BrineTor.Models;
using Cirrious.CrossCore.WeakSubscription;
using Cirrious.MvvmCross.ViewModels;
using BrineTor.Messages;

namespace BrineTor.ViewModels
{
	public class LevelUpItemElementViewModel : BaseViewModel 
	{
		/// <summary>
		/// Both icons start at their atlas None value, so an entry shows no icon of either kind
		/// until one is assigned.
		/// </summary>
		string _ItemIcon = Item_Atlas.None;
		string _StructureIcon = Structure_Atlas.None;

		string _IconName;
		public string IconName{
			get{ return _IconName;}
			set { 
				_IconName = value; 
				RaisePropertyChanged<string>(() => this.IconName);
			}
		}

		public string ItemIcon
		{
			get{ return _ItemIcon;}
			set{ _ItemIcon = value; RaisePropertyChanged<string>(() => this.ItemIcon);}
		}

		public string StructureIcon
		{
			get{ return _StructureIcon;}
			set{ _StructureIcon = value; RaisePropertyChanged<string>(() => this.StructureIcon);}
		}

		int _Quantity;
		public int Quantity{
			get{ return _Quantity;}
			set { 
				_Quantity = value; 
				RaisePropertyChanged<int>(() => this.Quantity);
			}
		}
	}
}
