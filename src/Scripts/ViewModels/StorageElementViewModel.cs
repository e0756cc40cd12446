/*
 * A storage list entry's view model that lets the player choose how many of one owned item to
 * sell, then sells them. The increase and decrease commands step SellQuantity between one and the
 * owned quantity. Each step asks UserDataService for the coin value of that quantity and stores it
 * in SellAmount. The sell command spends the items, credits SellAmount coins, logs the spend, sets
 * EarnEffect, advances the sell achievement, hides the info panel and finally calls OnSellItem so
 * the owning panel can react.
 */
using BrineTor.Models;
using BrineTor.Services;
using Cirrious.MvvmCross.ViewModels;
using System.Collections.Generic;
using BrineTor.ViewModels;
using System.Windows.Input;
using Cirrious.CrossCore.Core;

public class StorageElementViewModel : BaseItemElementViewModel
{

	string _UpdateSellInfo;
	public string UpdateSellInfo{
		get{return _UpdateSellInfo;}
		set{
			_UpdateSellInfo = value;
			RaisePropertyChanged(() => UpdateSellInfo);
		}
	}


	int _SellAmount = 0;
	public int SellAmount{
		get{return _SellAmount;}
		set{
			_SellAmount = value;
			RaisePropertyChanged(() => SellAmount);
		}
	}

	int _SellQuantity;
	public int SellQuantity{
		get{return _SellQuantity;}
		set{
			_SellQuantity = value;
			RaisePropertyChanged(() => SellQuantity);
		}
	}
		
	bool _IsEnabled = true;
	public bool IsEnabled{
		get{return _IsEnabled;}
		set{
			_IsEnabled = value;
			RaisePropertyChanged(() => IsEnabled);
		}
	}

	/// <summary>
	/// Called last in DoSell with this entry; the storage panel wires it to reload its list once
	/// the item is used up.
	/// </summary>
	public OnSellDelegate OnSellItem;

	ICommand _SellCommand;
	public ICommand SellCommand{
		get{
			return _SellCommand ?? (_SellCommand = new MvxCommand(DoSell));
		}
	}

	void DoSell()
	{
		UserDataService.SpendItem(UserItemObject.ItemId, SellQuantity);
		UserDataService.EarnCoin(SellAmount);

		StatisticsService.LogUserSpendCurrency("coin", false, "sell_item", "storage", string.Format("sell_{0}", UserItemObject.ItemName), SellAmount, string.Empty);
        EarnEffect = new Dictionary<string, int>() {
            {"coin",SellAmount}
        };
		UserDataService.UpdateAchievementProgress("sell", "item", SellAmount, false);
		IsShowInfoPanel = false;
		if (OnSellItem != null) {
			OnSellItem(this);
		}
	}	

	ICommand _IncreaseCommand;
	public ICommand IncreaseCommand{
		get{
			return _IncreaseCommand ?? (_IncreaseCommand = new MvxCommand(DoIncrease));
		}
	}

	void DoIncrease()
	{
		if (SellQuantity < UserItemObject.Quantity) {
			// The pre-increment writes SellQuantity once; DoUpdateSellQuantity then recomputes
			// SellAmount and writes the same value again. For example, 2 selected of 5 owned
			// becomes 3.
			DoUpdateSellQuantity(++SellQuantity);
		}
	}

	ICommand _DecreaseCommand;
	public ICommand DecreaseCommand{
		get{
			return _DecreaseCommand ?? (_DecreaseCommand = new MvxCommand(DoDecrease));
		}
	}

	void DoDecrease()
	{
		if (SellQuantity > 1) {
			DoUpdateSellQuantity(--SellQuantity);
		}
	}

	ICommand _UpdateSellQuantityCommand;
	public ICommand UpdateSellQuantityCommand{
		get{
			return _UpdateSellQuantityCommand ?? (_UpdateSellQuantityCommand = new MvxCommand<int>(DoUpdateSellQuantity));
		}
	}

	void DoUpdateSellQuantity(int quantity)
	{
		SellAmount = UserDataService.GetSellItemCoin(UserItemObject.ItemId, quantity);
		SellQuantity = quantity;
	}

	public delegate void OnSellDelegate(BaseItemElementViewModel vm);


	public void UpdateElement(UserItemObject userItemObject)
	{
		// Clearing first means that passing the same object again still produces a second,
		// distinct assignment for the bound list entry.
		UserItemObject = null;//for ListView
		UserItemObject = userItemObject;
	}

	public StorageElementViewModel ()
	{

    }
}
