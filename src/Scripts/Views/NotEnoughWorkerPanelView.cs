/*
 * Modal panel with close, speed-up, buy-more and build buttons, each bound to a view model
 * command. The buy-more option's visibility and the character icon follow weak subscriptions, and
 * both handlers also run once on load so the panel starts in step with the view model. Costs are
 * read directly: the speed-up cost once on load and the build cost from RushGem on every appear.
 */
using System;
using Cirrious.MvvmCross.Unity.Views;
using Cirrious.MvvmCross;
using EvdaFen.MvvmCross.ViewModels;
using Cirrious.MvvmCross.Binding.Unity.Views;
using Cirrious.MvvmCross.Binding.BindingContext;
using UnityEngine;
using Cirrious.CrossCore.WeakSubscription;

[MvxUnityView("Views/UI/NotEnoughWorkerPanelView")]
public class NotEnoughWorkerPanelView : BaseCollectionViewController<NotEnoughWorkerPanelViewModel>, IMvxModalUnityView
{
	public MvxCollectionViewSource Source;
	public Transform SpeedupContainer;
	public Transform BuyMoreContainer;
	public Transform Splitline;
	public UISprite CharacterIcon;
	public UIButton CloseButton;
	public UIButton SpeedupButton;
	public UIButton BuyMoreButton;

	public UILabel SpeedupCost;

	public UIGrid OptionGrid;

	public UIButton BuildButton;
	public UILabel BuildCostLabel;

	protected override void ViewDidLoad()
	{
		base.ViewDidLoad();

		var set = this.CreateBindingSet<NotEnoughWorkerPanelView, NotEnoughWorkerPanelViewModel>();

		set.Bind(this.CloseButton).To(vm => vm.CloseCommand);
		set.Bind(this.SpeedupButton).To(vm => vm.SpeedupCommand);
		set.Bind(this.BuyMoreButton).To(vm => vm.BuyMoreCommand);
		set.Bind(this.BuildButton).To(vm => vm.BuildCommand);

		set.Apply();

		this.AddDisposable(this.ViewModel.WeakSubscribe(() => this.ViewModel.ShowBuyMoreButton, this.OnShowBuyMoreButtonChanged));
		this.AddDisposable(this.ViewModel.WeakSubscribe(() => this.ViewModel.CharacterStatusObject, this.OnCharacterStatusObjectChanged));

		this.OnShowBuyMoreButtonChanged();
		this.OnCharacterStatusObjectChanged();

		this.SpeedupCost.text = this.ViewModel.GetSpeedCost().ToString();
	}

	void OnShowBuyMoreButtonChanged(object sender = null, System.ComponentModel.PropertyChangedEventArgs e = null)
	{
		// Hiding or showing the buy-more container changes what the option grid holds, so the grid
		// is flagged to lay out again.
		NGUITools.SetActive(this.BuyMoreContainer.gameObject, this.ViewModel.ShowBuyMoreButton);
		this.OptionGrid.repositionNow = true;
	}

	void OnCharacterStatusObjectChanged(object sender = null, System.ComponentModel.PropertyChangedEventArgs e = null)
	{
		// A null status object leaves the current icon sprite unchanged.
		if (this.ViewModel.CharacterStatusObject != null)
		{
			this.CharacterIcon.spriteName = this.ViewModel.CharacterStatusObject.IconName;
		}
	}

	public override void ViewWillAppear(bool animated)
	{
		base.ViewWillAppear(animated);
		this.BuildCostLabel.text = this.ViewModel.UserStructureObject.RushGem.ToString();
	}

	public override void ViewDidAppear(bool animated)
	{
		base.ViewDidAppear(animated);
		// The split line between options shows only when the grid lists two or more children; with
		// a count of 1 it is hidden.
		NGUITools.SetActive(this.Splitline.gameObject, this.OptionGrid.GetChildList().Count < 2 ? false : true);
	}

	public override void ViewDidDisappear(bool animated)
	{
		base.ViewDidDisappear(animated);
	}
}
