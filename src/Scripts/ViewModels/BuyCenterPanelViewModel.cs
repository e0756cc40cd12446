/*
 * Drives the shop panel. Init ends two tutorial steps, fills the product list for the coin or gem
 * tab, records the required amount, turns the mock store component on or off by the cheat flag,
 * and then starts the store service. Choosing a tab rebuilds IAPProductList with one element per
 * product, each wired back to OnBuyProduct. A click checks CanPurchase and then either shows an
 * alert or buys the product. A successful purchase is logged and handed to the view as
 * PurchaseAnimationCallBack, which shows the thank-you panel when it runs.
 */
using System;
using System.Collections.ObjectModel;
using Cirrious.MvvmCross.Plugins.UserInteraction;
using Cirrious.MvvmCross.ViewModels;
using EvdaFen.Services.Iap;
using BrineTor.Services;
using UnityEngine;
using System.Windows.Input;

public class BuyCenterPanelViewModel : BaseUserDataPanelViewModel, IModalViewModel
{
	private Action _PurchaseAnimationCallBack;

	public class Parameter
	{
		public String Type;
		public int RequireAmount;
	}
	
	public enum Tab
	{
		Gem,
		Coin,
		free
	}

	public Tab RequireCurrencyType;
	/// <summary>
	/// Only the Coin tab maps to "coins"; Gem and free both give "gems".
	/// </summary>
	public string AnimationName { get { return BuyCenterTab == Tab.Coin ? "coins" : "gems"; } }

	public Action PurchaseAnimationCallBack {
		get {
			return _PurchaseAnimationCallBack;
		}
		set {
			_PurchaseAnimationCallBack = value;
			RaisePropertyChanged(()=>PurchaseAnimationCallBack);
		}
	}

	public BuyCenterPanelViewModel ()
	{}


	private ObservableCollection<BuyCenterElementViewModel> _IAPProducList;
	public ObservableCollection<BuyCenterElementViewModel> IAPProductList {
		get {
			return _IAPProducList;
		}
		set {
			_IAPProducList = value;
			RaisePropertyChanged (() => IAPProductList);
		}
	}

	private Tab _BuyCenterTab;
	public Tab BuyCenterTab {
		get {
			return _BuyCenterTab;
		}
		set {
			_BuyCenterTab = value;
			RaisePropertyChanged (() => BuyCenterTab);
		}
	}

	private int _RequireAmount;
	public int RequireAmount {
		get {
			return _RequireAmount;
		}
		set {
			_RequireAmount = value;
			RaisePropertyChanged (() => RequireAmount);
		}
	}

	private ICommand _SetCoinTabCommand;
	public ICommand SetCoinTabCommand {
		get {
			return _SetCoinTabCommand ?? (_SetCoinTabCommand = new MvxCommand (DoSetCoinTab));
		}
	}
	private void DoSetCoinTab ()
	{
		BuyCenterTab = Tab.Coin;
	}

	private ICommand _SetTabCommand;
	public ICommand SetTabCommand {
		get {
			return _SetTabCommand ?? (_SetTabCommand = new MvxCommand<Tab> (DoSetTab));
		}
	}
	private void DoSetTab (Tab tab)
	{
		DoUpdateList (tab);
	}

	/// <summary>
	/// Builds a fresh collection rather than editing the old one, so bound views get a single
	/// IAPProductList change. Tab.free matches no case and leaves the list empty. Returns the tab
	/// it was given so Init can store it as RequireCurrencyType.
	/// </summary>
	private Tab DoUpdateList (Tab tab)
	{
		//获取商品列表
		var iapElementList = new ObservableCollection<BuyCenterElementViewModel> ();
		switch (tab) {
		case Tab.Coin:
			var list1 = UserDataService.GetIapProductObjectListByCurrencyType ("coin");
			foreach (var iapProductObject in list1) {
				iapElementList.Add (CreateViewModel (iapProductObject));
			}
			break;
		case Tab.Gem:
			var list2 = UserDataService.GetIapProductObjectListByCurrencyType ("gem");
			foreach (var iapProductObject in list2) {
				iapElementList.Add (CreateViewModel (iapProductObject));
			}
			break;
		}
		IAPProductList = iapElementList;
		BuyCenterTab = tab;
		return tab;
	}

	private void OnBuyProduct (BaseViewModel vm)
	{
		// CanPurchase is checked on every click. A result with no case here shows nothing.
		var reason = UserDataService.CanPurchase ();
		switch (reason) {
		case UserDataService.IapFailReason.NetworkNotAvailable:
				UserInteraction.ShowAlert<AlertView>(new Alert{Content="Please check internet connection"}, alert => 
				{
					
				});
			break;
		case UserDataService.IapFailReason.CanPurchase:
				// The cast holds because CreateViewModel is the only place OnBuyProduct is
				// attached, and it always attaches it to a BuyCenterElementViewModel.
				var bvm = (BuyCenterElementViewModel)vm;
				UserDataService.Purchase (bvm.IapProductObject, Succeeded => 
				{
					// The event is logged for both outcomes, labelled Succeeded or Failed with
					// value 1. Only a success goes on to the animation.
					UserDataService.GoogleAnalytics.LogEvent("IAP",bvm.IapProductObject.Sku, !Succeeded?"Failed":"Succeeded", 1);
					if (!Succeeded) return;
					// The thank-you panel is not shown here. The closure is stored and runs only
					// when something invokes PurchaseAnimationCallBack.
					ShowPurchaseAnimation(()=>
					{
      				  HUDViewModel.ShowThankYouIAPPanel(
							bvm.IapProductObject.CurrencyType, 
							bvm.IapProductObject.Amount);
					});
				   
				});	
			break;
		case UserDataService.IapFailReason.NotInited:
		case UserDataService.IapFailReason.NotAvailable:
				UserInteraction.ShowAlert<AlertView>(new Alert{Content="Please reopen panel again"}, alert => 
				{
					
				});
			break;
		}
	}

	void ShowPurchaseAnimation (Action	callBack)
	{
		// Setting the property raises change notification, and that is how bound views learn a
		// purchase animation is due.
		PurchaseAnimationCallBack = callBack;
	}

	private BuyCenterElementViewModel CreateViewModel (IapProductObject iapProductObject)
	{
		return new BuyCenterElementViewModel {IapProductObject = iapProductObject, OnBuyProductDelegate = OnBuyProduct};
	}

	public void Init (Parameter parameter)
	{
		base.Init ();
		if (UserDataService.IsTutorialStarted ("BuildChickenButton1"))
			UserDataService.FinishTutorial ("BuildChickenButton1");
		if (UserDataService.IsTutorialStarted ("BuildServingSpotButton1"))
			UserDataService.FinishTutorial ("BuildServingSpotButton1");
		// Any Type that contains "coin" in any letter case, for example "Coins", selects Coin.
		// Every other value, including "gem", selects Gem. A null Type throws here.
		RequireCurrencyType = DoUpdateList (parameter.Type.ToLower ().Contains ("coin") ? Tab.Coin : Tab.Gem);
		RequireAmount = parameter.RequireAmount;

		// With cheats on, a mock store component is added to the AppDelegate object if it is
		// absent and set to succeed. An existing one is left as it is.
		if (HUDViewModel.EnableCheat) {
			var m_iapMockDebugger = GameObject.Find ("AppDelegate").GetComponent<IapMockDebugger>();
			if (m_iapMockDebugger == null) {
				m_iapMockDebugger = GameObject.Find ("AppDelegate").AddComponent<IapMockDebugger>();	
				m_iapMockDebugger.Available = true;
				m_iapMockDebugger.PurchaseWillSuccess = true;
			}
		} else {
			// With cheats off, an existing mock is only disabled, not removed.
			var m_iapMockDebugger = GameObject.Find ("AppDelegate").GetComponent<IapMockDebugger>();
			if (m_iapMockDebugger != null) {
				m_iapMockDebugger.Available = false;
				m_iapMockDebugger.PurchaseWillSuccess = false;	
			}
		}

		// Store initialisation runs last, after the list is built and the mock component has been
		// set up.
		UserDataService.InitIap ();
	}
}
