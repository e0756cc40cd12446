/*
 * One entry of the not-enough-items panel: the missing Quantity of an item, its gem Cost, and
 * whether it has been bought, each raising PropertyChanged. The panel supplies OnClickDelegate,
 * which DoClick calls with this element, and sets OnTickAnimationCompleted while buying.
 */
using Cirrious.CrossCore.WeakSubscription;

using System;
using Cirrious.MvvmCross.ViewModels;

using BrineTor.Models;
using BrineTor.Services;
using BrineTor.ViewModels;
using EvdaFen.Threading;

namespace BrineTor.ViewModels{
	public class NotEnoughItemElementViewModel : BaseItemElementViewModel
	{
		public OnItemClickDelegate OnClickDelegate;
		public Action OnTickAnimationCompleted;
		public string ItemRequirementStructureIcon;

		int _Cost;
		public int Cost{
			get{ return _Cost;}
			set { 
				_Cost = value; 
				RaisePropertyChanged<int>(() => this.Cost);
			}
		}

		int _Quantity;
		public int Quantity{
			get{ return _Quantity;}
			set { 
				_Quantity = value; 
				RaisePropertyChanged<int>(() => this.Quantity);
			}
		}

		bool _IsItemBought;
		public bool IsItemBought{
			get{ return _IsItemBought;}
			set { 
				_IsItemBought = value; 
				RaisePropertyChanged<bool>(() => this.IsItemBought);
			}
		}

		/// <summary>
		/// OnClickDelegate must be set before a click arrives. The panel assigns it in
		/// CreateViewModel.
		/// </summary>
		protected override void DoClick ()
		{
			OnClickDelegate.Invoke (this);
		}
	}
}
