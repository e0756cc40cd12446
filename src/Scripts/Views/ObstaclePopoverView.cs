/*
 * Shows the popover for removing an obstacle. Once the view model is bound, it binds the removal
 * item's icon name and quantity, and shows that icon in place of the progress icon. Each popover
 * refresh dims the icon while the structure waits with no worker. While the action is "remove", it
 * plays a spend-item effect at the followed anchor.
 */
using UnityEngine;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.CrossCore;
using System.ComponentModel;

public class ObstaclePopoverView : StructurePopoverView {

	public UISprite RemoveItemIcon;		
	public UILabel ItemQuantity;

	private int ItemId;

	public new ObstacleViewModel ViewModel
	{
		get { return (ObstacleViewModel)base.ViewModel; }
	}

	protected override void Awake()
	{
		base.Awake();

		// DelayBind runs the block once a data context exists, so the binding set and the icon
		// switch always see a bound view model.
		this.DelayBind(() =>
		{
			var set = this.CreateBindingSet<ObstaclePopoverView, ObstacleViewModel>();
			set.Bind(RemoveItemIcon).To(vm => vm.RemoveItemObject.UserItemObject.IconName);		
			set.Bind(ItemQuantity).To(vm => vm.RemoveItemObject.UserItemObject.Quantity);

			set.Apply();

			RemoveItemIcon.gameObject.SetActive(true);
			ProgressIcon.gameObject.SetActive (false);
		});
	}

	private void OnItemQuantityChanged(object sender = null, PropertyChangedEventArgs e = null)
	{
		int itemCount = ViewModel.RemoveItemObject.UserItemObject.Quantity;

		this.ItemQuantity.text = itemCount.ToString ();

		if (itemCount > 0) 
		{
			Converters.LabelColor.SetWhiteColor (this.ItemQuantity);
		} 
		else 
		{
			Converters.LabelColor.SetRedColor (this.ItemQuantity);
		}
	}

	protected override void UpdatePopoverUI()
	{
		base.UpdatePopoverUI ();

		if (ViewModel.UserStructureObject.IsWaitingWorker)
		{
			// With a worker character id of 0 the icon shows at 0.7 opacity; any other id shows it
			// at full opacity.
			RemoveItemIcon.alpha = ViewModel.UserStructureObject.WorkerUserCharacterId != 0 ? 1f : 0.7f;
		}

		if (ViewModel.UserStructureObject.ActionType == "remove")
		{
			// Plays the effect at a -65 vertical offset from the Follow transform, with the item's
			// icon name and a count of 1.
			Mvx.Resolve<BrineTor.InteractEffect.InteractEffect>().SpendItemEffect(Follow.transform,new Vector3(0f,-65f,0f),ViewModel.RemoveItemObject.UserItemObject.IconName,1);
		}
	}
}
