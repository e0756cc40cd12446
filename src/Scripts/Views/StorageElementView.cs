/*
 * Shows one stored item with controls for selling part of it. Bindings and subscriptions are set
 * up inside DelayBind, so they run once a view model is attached. Item changes refresh the icon,
 * name and quantity, and sell-quantity changes refresh the counter and enable or disable the step
 * buttons. Opening the info panel presets the sell quantity to half the item count.
 */
using UnityEngine;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.CrossCore.WeakSubscription;
using Cirrious.MvvmCross.Views;
using Cirrious.MvvmCross.Unity.Views;
using System;
using System.ComponentModel;


public class StorageElementView : BaseItemElementView
{
	public UILabel ItemNameLabel;
	public UISprite SellIcon;
	public UIButton SellButton;
	public UIButton IncreaseButton;
	public UIButton DecreaseButton;
	public UILabel SellQuantityLabel;
	public UILabel SellAmountLabel;
	public UILabel SellNameLanel;
	public UILabel SellDescriptionLabal;

	private IDisposable _Disposable;

	/// <summary>
	/// Hides the base property with a typed version. The getter casts, so a view model of another
	/// type throws InvalidCastException.
	/// </summary>
	new public StorageElementViewModel ViewModel
	{
		get {
			return (StorageElementViewModel) base.ViewModel; 
		} 
		set {
			base.ViewModel = value;
		}
	}

	protected override void Awake () 
	{
		base.Awake();
	
		this.DelayBind(()=>{
			var set = this.CreateBindingSet<StorageElementView, StorageElementViewModel>();
			
			set.Bind(SellButton).To(vm => vm.SellCommand);
			set.Bind(IncreaseButton).To(vm => vm.IncreaseCommand);
			set.Bind(DecreaseButton).To(vm => vm.DecreaseCommand);
			set.Apply();
			AddDisposable(ViewModel.WeakSubscribe(()=>ViewModel.SellQuantity, OnSellQuantityChanged));
			AddDisposable(ViewModel.WeakSubscribe(()=>ViewModel.IsEnabled, OnIsEnabledChanged));
			AddDisposable(ViewModel.WeakSubscribe(()=>ViewModel.UserItemObject, OnUserItemObjectChanged));
			// These handlers are called once by hand so the labels and state match the current
			// item before any change notification arrives.
			OnUserItemObjectChanged();
	        OnIsEnabledChanged();
		});
	}

	void OnIsEnabledChanged(object sender = null, PropertyChangedEventArgs e = null)
    {
    }

    void OnSellQuantityChanged(object sender = null, PropertyChangedEventArgs e = null)
    {
        SellQuantityLabel.text = "x" + ViewModel.SellQuantity.ToString();
        SellAmountLabel.text = ViewModel.SellAmount.ToString();
        
        // Both buttons are re-enabled first, and then each is disabled at its own limit. With an
        // item quantity of 1, both end up disabled.
        IncreaseButton.isEnabled = DecreaseButton.isEnabled = true;  
        if (ViewModel.SellQuantity == 1)
            DecreaseButton.isEnabled = false;

        if (ViewModel.SellQuantity == ViewModel.UserItemObject.Quantity)
            IncreaseButton.isEnabled = false;
    }

    void OnUserItemObjectChanged(object sender = null, PropertyChangedEventArgs e = null)
    {
    	if (ViewModel.UserItemObject == null)
    	{
			ItemIcon.spriteName = SellIcon.spriteName = UI_Atlas.None;
			ItemNameLabel.text = SellNameLanel.text = "Empty";
			SellDescriptionLabal.text = string.Empty;
			ItemQuantityLabel.text = "0";
    	}
    	else
    	{
    		// The sell panel labels are filled only when an info container exists, while the grid
    		// icon and count are always updated.
    		if (this.InfoContainer != null)
    		{
    			SellIcon.spriteName = ViewModel.UserItemObject.IconName;
		        SellNameLanel.text = ViewModel.UserItemObject.ItemName;
		        SellDescriptionLabal.text = ViewModel.UserItemObject.Description;
		        ItemNameLabel.text = ViewModel.UserItemObject.ItemName;
    		}
    	
			ItemIcon.spriteName = ViewModel.UserItemObject.IconName;
			ItemQuantityLabel.text = ViewModel.UserItemObject.Quantity.ToString();
	        
	        // Drops the subscription to the previous item so that only the current item's Quantity
	        // calls back here. That callback reruns this method, which refreshes the count shown.
	        if (_Disposable != null)
	            RemoveDisposable(_Disposable);
	        
	        _Disposable = ViewModel.UserItemObject.WeakSubscribe(
	        () => ViewModel.UserItemObject.Quantity,
	        OnUserItemObjectChanged);
	        AddDisposable(_Disposable); 
    	}
    }

    protected override void OnIsShowInfoPanelChanged(object sender = null, PropertyChangedEventArgs e = null)
    {
    	base.OnIsShowInfoPanelChanged(sender, e);

    	// Integer halving with a floor of 1. Quantity 5 gives 2, and quantity 1 gives 0, which
    	// becomes 1.
    	int quantity = ViewModel.UserItemObject.Quantity / 2;
    	ViewModel.UpdateSellQuantityCommand.Execute((quantity > 0) ? quantity : 1);
    }
}
