/*
 * Fills one row of the not-enough-items list and animates its bought state. Once DelayBind fires,
 * the row subscribes weakly to IsItemBought, writes its fixed fields once through Init and applies
 * the current bought state right away.
 */
using System;
using BrineTor.ViewModels;
using Cirrious.MvvmCross.Binding.BindingContext;
using DG.Tweening;
using Cirrious.CrossCore.WeakSubscription;

public class NotEnoughItemElementView : BaseItemElementView 
{
	public UILabel CostLabel;
	public UnityEngine.GameObject TickContainer;

	public UISprite ItemRequirementStructureIcon;

	/// <summary>
	/// Typed view of the base ViewModel; the explicit cast throws if a different model type was
	/// assigned.
	/// </summary>
	public new NotEnoughItemElementViewModel ViewModel
	{
		get { return (NotEnoughItemElementViewModel) base.ViewModel; }
		set { base.ViewModel = value; }
	}
		
	protected override void Awake()
	{
		base.Awake();

		this.DelayBind(() => {

			var set = this.CreateBindingSet<NotEnoughItemElementView, NotEnoughItemElementViewModel>();
			set.Apply();

			this.AddDisposable(this.ViewModel.WeakSubscribe(() => this.ViewModel.IsItemBought, this.OnIsItemBoughtChanged));

			this.Init();

			this.OnIsItemBoughtChanged();

		});
	}
		

	/// <summary>
	/// Hides the buy button once the item is bought and scales the tick to 1 or 0 over 0.5 seconds.
	/// After either tween, the callback runs and clears OnTickAnimationCompleted so it fires at
	/// most once, and any exception is logged.
	/// </summary>
	private void OnIsItemBoughtChanged(object sender = null, System.ComponentModel.PropertyChangedEventArgs e = null)   
	{
		ItemButton.gameObject.SetActive(!ViewModel.IsItemBought);

		TickContainer.transform
			.DOScale(this.ViewModel.IsItemBought ? 1 : 0, 0.5f)
			.OnComplete(()=> {
				try { if(ViewModel.OnTickAnimationCompleted != null)
					{
						ViewModel.OnTickAnimationCompleted.Invoke();
						ViewModel.OnTickAnimationCompleted = null;
					}
				}
				catch(Exception ex) { UnityEngine.Debug.LogError("Exception: " + ex); }
				});
	}

	private void Init()
	{
		ItemIcon.spriteName = this.ViewModel.UserItemObject.IconPath;
		ItemQuantityLabel.text = this.ViewModel.Quantity.ToString();
		ItemRequirementStructureIcon.spriteName = this.ViewModel.ItemRequirementStructureIcon;
		CostLabel.text = ViewModel.Cost.ToString();
	}
}
