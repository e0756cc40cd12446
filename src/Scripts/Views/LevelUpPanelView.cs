/*
 * Drives the level-up reward panel. On load it binds two collection views to the view model's item
 * lists and the OK button to its command. It also subscribes weakly to the coin, gem and XP
 * amounts so that each reward entry shows only for a positive amount. Each showing starts hidden
 * in ViewWillAppear; ViewDidAppear then picks a Spine skin from the current level-up type, plays
 * the appear animation and fades the widget in. While the panel is visible, the camera's gesture
 * detectors have UseSendMessage turned off, and closing the panel may start the next pending
 * tutorial.
 */
using System;
using System.Collections.Generic;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Unity.Views;
using UnityEngine;
using UIKit;
using Cirrious.MvvmCross.Binding.Unity.Views;
using EvdaFen.Simulation;
using BrineTor.Services;
using BrineTor.ViewModels;
using Spine;
using BrineTor.Models;
using Cirrious.CrossCore.WeakSubscription;

[MvxUnityView("Views/UI/LevelUpPanelView")]
public class LevelUpPanelView : BaseCollectionViewController<LevelUpPanelViewModel>
{
	public MvxCollectionViewSource Source;

	public UICollectionView MidLevelItemList;

	public Transform SpotlightContainer;
	public Transform LevelupContainer;
	public Transform MidBonusContainer;
	public Transform LevelupBonusContainer;

	public GameObject CurrencyPanel;
	public GameObject MidRewardPanel;
	public InnerElementView CoinView;
	public InnerElementView GemView;
	public InnerElementView XPView;
	public UILabel MainTitleLabel;
	public UILabel CurrencyTitleLabel;
	public UILabel ItemTitleLabel;
	public UILabel LevelLabel;
	public UIPanel MainPanel;
	public UIGrid RewardGrid;
	public UIGrid MidRewardGrid;
	public UIGrid AmountRewardGrid;
	public UIButton OkayButton;
	public UITexture LevelUpTextTexture;
	public UITexture RibbonTexture;
	public UITexture StarTexture;
	public UITexture BonusRibbonTexture;
	public UITexture BonusStarTexture;

	/// <summary>
	/// Maps each level-up type to the container transform for that kind of panel; ViewDidLoad fills
	/// it for LevelUp, MidBonus and LevelUpBonus.
	/// </summary>
	private Dictionary<LevelUpPanelViewModel.LevelupType, Transform> LevelupTypeList;

	/// <summary>
	/// Suffix joined to "level_up_" to name the Spine skin for a normal level-up; ViewDidAppear
	/// sets it to "A", which gives "level_up_A".
	/// </summary>
	private string Type = "A";

	public UIAnchor ItemTitleAnchor;
	public UIAnchor RewardAnchor;

	public UIDragScrollView DragScrollView;

	private Vector3 OriginalScrollViewPosition;

	protected override void ViewDidLoad()
	{
		this.OriginalScrollViewPosition = this.DragScrollView.scrollView.transform.localPosition;

		this.LevelupTypeList = new Dictionary<LevelUpPanelViewModel.LevelupType, Transform>();
		this.LevelupTypeList.Add(LevelUpPanelViewModel.LevelupType.LevelUp, this.LevelupContainer);
		this.LevelupTypeList.Add(LevelUpPanelViewModel.LevelupType.MidBonus, this.MidBonusContainer);
		this.LevelupTypeList.Add(LevelUpPanelViewModel.LevelupType.LevelUpBonus, this.LevelupBonusContainer);

		base.ViewDidLoad();

		var set = this.CreateBindingSet<LevelUpPanelView, LevelUpPanelViewModel>();

		// Each collection view gets its own MvxCollectionViewSource, assigned to the view before
		// binding: the main one is kept in Source, while the mid-level one lives only in a local
		// and its binding.
		this.Source = new MvxCollectionViewSource(this.CollectionView);
		this.CollectionView.Source = this.Source;
		set.Bind(this.Source).To(vm => vm.LevelUpItemList);

		var levelupItemListSource = new MvxCollectionViewSource(this.MidLevelItemList);
		this.MidLevelItemList.Source = levelupItemListSource;
		set.Bind(levelupItemListSource).To(vm => vm.MidLevelItemList);

		set.Bind(this.OkayButton).To(vm => vm.OkayClickCommand);

		// None of the Bind calls above take effect until Apply runs, so new bindings must be added
		// before this line.
		set.Apply();

		// The weak subscriptions keep the view model's change events from holding this view alive,
		// and the handles go to AddDisposable so they end with the view.
		AddDisposable(this.ViewModel.WeakSubscribe(() => this.ViewModel.RewardCoin, this.OnRewardCoinChanged));
		AddDisposable(this.ViewModel.WeakSubscribe(() => this.ViewModel.RewardGem, this.OnRewardGemChanged));
		AddDisposable(this.ViewModel.WeakSubscribe(() => this.ViewModel.RewardXP, this.OnRewardXPChanged));
	}

	/// <summary>
	/// Shows the XP entry only for an amount above 0 and writes the amount into its label. It then
	/// flags the grid to lay out again so that hidden entries leave no gap. The coin and gem
	/// handlers below follow the same steps, and the optional parameters let all three be called
	/// without event args.
	/// </summary>
	void OnRewardXPChanged(object sender = null, System.ComponentModel.PropertyChangedEventArgs e = null)
	{
		this.XPView.gameObject.SetActive(this.ViewModel.RewardXP > 0);
		this.XPView.DetailLabel.text = this.ViewModel.RewardXP.ToString();
		this.AmountRewardGrid.repositionNow = true;
	}

	void OnRewardGemChanged(object sender = null, System.ComponentModel.PropertyChangedEventArgs e = null)
	{
		this.GemView.gameObject.SetActive(this.ViewModel.RewardGem > 0);
		this.GemView.DetailLabel.text = this.ViewModel.RewardGem.ToString();
		this.AmountRewardGrid.repositionNow = true;
	}

	void OnRewardCoinChanged(object sender = null, System.ComponentModel.PropertyChangedEventArgs e = null)
	{
		this.CoinView.gameObject.SetActive(this.ViewModel.RewardCoin > 0);
		this.CoinView.DetailLabel.text = this.ViewModel.RewardCoin.ToString();
		this.AmountRewardGrid.repositionNow = true;
	}

	void OnCurrentLevelupTypeChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
	}

	public SkeletonAnimation PanelAnimation;
	public UIWidget Widget;

	/// <summary>
	/// Puts the panel back into its hidden starting state on every showing: mid-level list off,
	/// widget fully transparent, animation reset and hidden, and scroll view at its start.
	/// ViewDidAppear then animates it in from there.
	/// </summary>
	public override void ViewWillAppear(bool animated)
	{
		base.ViewWillAppear(animated);

		this.MidLevelItemList.gameObject.SetActive(false);
		this.Widget.alpha = 0;
		this.PanelAnimation.Reset();
		this.PanelAnimation.gameObject.SetActive(false);
		this.DragScrollView.scrollView.ResetPosition();
	}

	public override void ViewDidAppear(bool animated)
	{
		base.ViewDidAppear(animated);

		// Turns off UseSendMessage on the camera's five gesture and finger detectors while the
		// panel is up. ViewDidDisappear sets the same five back to true, so the two lists must
		// stay matched.
		CameraController.Instance.GetComponent<HoldPressRecognizer>().UseSendMessage = false;
		CameraController.Instance.GetComponent<LongPressRecognizer>().UseSendMessage = false;
		CameraController.Instance.GetComponent<TapRecognizer>().UseSendMessage = false;
		CameraController.Instance.GetComponent<FingerUpDetector>().UseSendMessage = false;
		CameraController.Instance.GetComponent<FingerDownDetector>().UseSendMessage = false;

		// MidBonus uses the "mid_level_up" skin and LevelUp uses "level_up_" plus Type. Any other
		// type, such as LevelUpBonus, keeps whatever skin the animation already has.
		switch (this.ViewModel.CurrentLevelupType)
		{
			case LevelUpPanelViewModel.LevelupType.MidBonus:
				this.PanelAnimation.SetSkin("mid_level_up");
				break;
			case LevelUpPanelViewModel.LevelupType.LevelUp:
				this.Type = "A";
				this.PanelAnimation.SetSkin("level_up_" + Type);
				break;
		}

		this.PanelAnimation.gameObject.SetActive(true);

		// Plays the appear animation once without looping. The callback then switches to the
		// looping idle animation, shows the user's level and tweens the alpha from 0 (set in
		// ViewWillAppear) to 1 over 0.15 seconds.
		this.PanelAnimation.PlayeAnimation("LevelUp_appear", false, (AnimationState s, int i, int l) => {

            this.PanelAnimation.PlayeAnimation("LevelUp_Idle", true);
			this.LevelLabel.text = this.ViewModel.UserDataService.UserDataObject.UserLevel.ToString();
			DG.Tweening.DOTween.To(()=> this.Widget.alpha, x=> this.Widget.alpha =x, 1, .15f);
		});

	}

	public override void ViewWillDisappear(bool animated)
	{
		base.ViewWillDisappear(animated);

		// Starts at most one tutorial per close. It checks BuildButton1, BuildChickenButton1,
		// RepairBusStop1 and SpecialWineFactory1 in that order, and the first that is neither
		// started nor finished triggers CheckStartTutorial. For example, with BuildButton1
		// finished and BuildChickenButton1 untouched, only
		// CheckStartTutorial("BuildChickenButton1") runs.
		if (!this.ViewModel.UserDataService.IsTutorialStarted("BuildButton1") &&
			!this.ViewModel.UserDataService.IsTutorialFinished("BuildButton1"))
		{
			this.ViewModel.UserDataService.CheckStartTutorial();
		}else if (!this.ViewModel.UserDataService.IsTutorialStarted("BuildChickenButton1")
			&& !this.ViewModel.UserDataService.IsTutorialFinished("BuildChickenButton1"))
		{
			this.ViewModel.UserDataService.CheckStartTutorial("BuildChickenButton1");
		}else if (!this.ViewModel.UserDataService.IsTutorialStarted("RepairBusStop1")
			&& !this.ViewModel.UserDataService.IsTutorialFinished("RepairBusStop1"))
		{
			this.ViewModel.UserDataService.CheckStartTutorial("RepairBusStop1");
		}else if (!this.ViewModel.UserDataService.IsTutorialStarted("SpecialWineFactory1")
			&& !this.ViewModel.UserDataService.IsTutorialFinished("SpecialWineFactory1"))
		{
			this.ViewModel.UserDataService.CheckStartTutorial("SpecialWineFactory1");
		}
	}

	public override void ViewDidDisappear(bool animated)
	{
		base.ViewDidDisappear(animated);
		CameraController.Instance.GetComponent<HoldPressRecognizer>().UseSendMessage = true;
		CameraController.Instance.GetComponent<LongPressRecognizer>().UseSendMessage = true;
		CameraController.Instance.GetComponent<TapRecognizer>().UseSendMessage = true;
		CameraController.Instance.GetComponent<FingerUpDetector>().UseSendMessage = true;
		CameraController.Instance.GetComponent<FingerDownDetector>().UseSendMessage = true;
	}
}
