/*
 * Runs the game's heads-up display as a tab-bar view controller over a HUDViewModel. On load it
 * builds one hidden navigation controller per panel view model, binds buttons and labels to
 * view-model commands and properties, and subscribes to property changes whose handlers run
 * DOTween animations. Tapping a tab or setting SelectedItem picks the matching controller by
 * index, and tick icons and pulsing scale tweens show when the train or order board is ready.
 * Tutorial dialogs load a hint prefab named after the tutorial and hold a render texture while a
 * character is on screen. Update forwards each frame to the view model's tick, and a feature
 * switch gates the cheat buttons.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cirrious.MvvmCross.Unity.Views;
using UIKit;
using System.Linq;
using UnityEngine;
using DG.Tweening;
using Cirrious.CrossCore.WeakSubscription;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.ViewModels;
using BrineTor.Models;
using Cirrious.MvvmCross.Views;

[MvxUnityView("Views/UI/HUDView")]
public class HUDView : BaseTabBarViewController<HUDViewModel>
{
	/// <summary>
	/// Looping yoyo scale on the build button's parent while NewCount is above zero. It is null
	/// when no loop runs, and OnNewCountChanged checks that so it never starts a second loop.
	/// </summary>
	private Tweener _tweenNewCount;
	/// <summary>
	/// Looping pulse on the order-board tab item while the board is ready to complete. Null means
	/// no pulse is running.
	/// </summary>
	private Tweener _tweenOrderBoard; 

	/// <summary>
	/// CreateTabFor links each of these two items to its navigation controller. Bindings show each
	/// one only while its object's ActionType equals "idle".
	/// </summary>
	public UITabBarItemView TrainFetcherTabBarItemView;
	public UITabBarItemView OrderBoardItemTabBarItemView;

	private GameObject _worldOverlayCamera;
	public UIPanel		TabBarView;
	public GameObject   BlockCollider;
	public UIButton		OptionButton;
	public UIButton		EmailButton;
	public UIButton		ForumButton;
	public UIToggle		MusicButton;
	public UIToggle		SoundButton;
	public UIToggle		VoiceButton;
	public UISprite		OptionBackground;
	public UISprite		OptionIcon;
	public UIGrid		OptionGrid;

	public UIButton		BuildButton;
	public UIButton		AlertButton;
	public UIButton		PopoverButton;
	public UIButton		TrainButton;
	public UIButton     CoinButton;
	public UIButton     GemButton;
	public UIButton     WorkerButton;
	public UILabel      CoinLabel;
	public UILabel      GemLabel;
	public UILabel      WorkerLabel;
	public UISlider 	XpBar;
	public UIButton		MidXpButton;
	public UIButton		XpButton;
	public UILabel 		XpLabel;
	public UILabel		LevelLabel;
	public GameObject   NewCountContainer;
	public UILabel		NewCountLabel;

	/// <summary>
	/// Closed height of the option background, read in ViewDidLoad before any tween. The menu
	/// restores it on close and uses it as the base for item offsets.
	/// </summary>
	private float		OptionBackgroundOriginHeight;
	/// <summary>
	/// Children of OptionGrid, captured once. Their count sets how far the background grows, and
	/// each index sets that item's slide-out offset.
	/// </summary>
	private List<Transform>	OptionGridItemList;

	public GameObject   StorageContainer;
	public UILabel      StorageCountLabel;
	public UISlider     StorageBar;

	//dialog
	public GameObject   DialogContainer;
	public UILabel      CharacterNameLabel;
	public UILabel      DialogLabel;
	public UIButton     ContinueButton;
	public UITexture	CharacterImage;

	/// <summary>
	/// Name of the tutorial whose hint prefab is loaded. It is cleared when the tutorial object
	/// becomes null, so the next tutorial always reloads its prefab.
	/// </summary>
	private string      _currentTutorialName;

	public UIPanel		TutorialDialogView;
	public UIPanel 		TutorialHintView;
	public GameObject   TutorialBlockCollider;
	public GameObject   TutorialHintContainer;
	public GameObject   TutorialDialogContainer;
	public UILabel      TutorialCharacterNameLabel;
	public UILabel      TutorialDialogLabel;
	public UITexture    TutorialCharacterImage;

	/// <summary>
	/// Hint prefab instance and its continue button. The button's click listener is removed before
	/// the instance is destroyed.
	/// </summary>
	private GameObject	_tutorialHintObject = null;
	private UIButton	_tutorialContinueButton = null;

	/// <summary>
	/// A tick icon counts as "ready" only when its x scale is exactly 1. The ready-to-complete
	/// handlers tween it between 0 and 1.
	/// </summary>
	public UISprite TrainTickIcon;
	public UISprite OrderBroadTickIcon;

	/// <summary>
	/// Set by OnSelectedItemChanged while a tab transition runs. It reassigns SelectedItem to
	/// itself so the selection can be retried; it is invoked outside this class.
	/// </summary>
	public Action FinishAction;

	//cheat
	public UIButton     ToggleCheatButton;
	public UILabel      ToggleCheatLabel;
	public UIButton     TimeScaleButton;
	public UILabel      TimeScaleLabel;
	/// <summary>
	/// Multiplier cycled by the time-scale button: 1, 2, 4, 8, then back to 1.
	/// </summary>
	private float       _timeScale = 1f;
	public UIButton     ResetCurrencyButton;
	public UIButton     AddItemButton;
	public UIButton     RemoveItemButton;
	public UIButton     SpawnBusButton;
	public UIButton     RepairAllButton;
	public UIButton     MaxLevelButton;
	public UIButton     SkipTutorialButton;

	/// <summary>
	/// Hands the view model its tick with a null state every frame, once a view model exists.
	/// </summary>
	public void Update()
	{
		if(ViewModel != null)
		{
			ViewModel.TickCallback(null);
		}
	}

	protected override void ViewDidLoad()
	{
		base.ViewDidLoad();

		// Without a view model nothing is built, bound or subscribed.
		if(ViewModel == null)
		{
			return;
		}

		// BlockCollider stays on while the controllers are built; CreateViewControllersNow turns
		// it off at its end.
		BlockCollider.SetActive(true);

		// The controllers must exist first, because the bindings and handlers below read
		// ViewControllers and the two linked tab items.
		CreateViewControllersNow();

		TabBar.ItemSelected += OnTabBar_ItemSelected;
		_worldOverlayCamera = GameObject.FindGameObjectWithTag("WorldOverlayCamera");

		// Nothing in the set takes effect until Apply is called.
		var set = this.CreateBindingSet<HUDView, HUDViewModel>();
		set.Bind(OptionButton).To(vm => vm.OptionCommand);
		set.Bind(MusicButton).To(vm => vm.IsMusicEnabled);
		set.Bind(SoundButton).To(vm => vm.IsSFXEnabled);
		set.Bind(VoiceButton).To(vm => vm.IsVoiceEnabled);
		set.Bind(EmailButton).To(vm => vm.EmailCommand);
		set.Bind(ForumButton).To(vm => vm.ForumCommand);

		set.Bind(LevelLabel).To(vm => vm.UserDataObject.UserLevel).WithConversion(Converters.StringFormat, "{0}");

		set.Bind(MidXpButton).To(vm => vm.MidXpButtonCommand);
		set.Bind(XpButton).To(vm => vm.XpButtonCommand);

		set.Bind(CoinButton).To(vm => vm.CoinButtonCommand);
		set.Bind(CoinLabel).To(vm => vm.UserDataObject.UserCoin).WithConversion(Converters.StringFormat, "{0}");

		set.Bind(GemButton).To(vm => vm.GemButtonCommand);
		set.Bind(GemLabel).To(vm => vm.UserDataObject.UserGem).WithConversion(Converters.StringFormat, "{0}");

		set.Bind(WorkerButton).To(vm => vm.WorkerButtonCommand);
		// The worker button's object is shown only while HasWorkerToBuy is true.
		set.Bind(WorkerButton.gameObject).To(vm => vm.HasWorkerToBuy);

		set.Bind(BuildButton).To(vm => vm.BuildButtonCommand);

		set.Bind(NewCountLabel).To(vm => vm.NewCount);
		// The badge is hidden when NewCount is 0 and shown for any other value.
		set.Bind(NewCountContainer).To(vm => vm.NewCount).WithConversion(Converters.NotEqualTo, 0);

		set.Bind(TrainFetcherTabBarItemView.gameObject).To(vm => vm.TrainFetcherObject.ActionType).WithConversion(Converters.EqualTo, "idle");
		set.Bind(OrderBoardItemTabBarItemView.gameObject).To(vm => vm.OrderBoardObject.ActionType).WithConversion(Converters.EqualTo, "idle");

		set.Apply();

		// Each subscription is kept through AddDisposable so it lives as long as the view. Each
		// handler reacts to one property.
		AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.IsOptionEnabled, OnOptionEnableChanged));

		AddDisposable(ViewModel.UserDataObject.WeakSubscribe(() => ViewModel.UserDataObject.UserLevel, OnUserLevelChanged));
		AddDisposable(ViewModel.UserDataObject.WeakSubscribe(() => ViewModel.UserDataObject.UserXp, OnUserXpChanged));
		AddDisposable(ViewModel.UserDataObject.WeakSubscribe(() => ViewModel.UserDataObject.AvailableWorkerCount, OnAvailableWorkerCountChanged));
		AddDisposable(ViewModel.UserDataObject.WeakSubscribe(() => ViewModel.UserDataObject.TotalWorkerCount, OnTotalWorkerCountChanged));

		AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.ShowStorageContainer, OnShowStorageContainerChanged));
		AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.UserItemCount, OnUserItemCountChanged));

		AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.SelectedItem, OnSelectedItemChanged));
		AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.NewCount, OnNewCountChanged));
		AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.TrainReadyToComplete, OnTrainReadyToCompleteChanged));
		AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.OrderBoardReadyToComplete, OnOrderBoardReadyToCompleteChanged));
        AddDisposable(ViewModel.UserDataObject.WeakSubscribe(() => ViewModel.UserDataObject.HasPreBuildStructure, OnHasPreBuildStructureChanged));

		// Read before the grid is hidden and before any height tween, so the stored value is the
		// closed height.
		OptionBackgroundOriginHeight = OptionBackground.height;
		OptionGridItemList = OptionGrid.GetChildList();
		OptionGrid.gameObject.SetActive(false);

		// These handlers normally run only on change, so they are called once here to draw the
		// initial state. The XP bar is drawn without animation.
		UpdateXpBar(false);
		UpdateWorkerLabel();
		OnNewCountChanged();
        OnOrderBoardReadyToCompleteChanged();
        OnTrainReadyToCompleteChanged();

		// Dialog, tutorial and cheat setup run last and add their own binding sets and
		// subscriptions on the same view model.
		InitDialog();
		InitTutorialDialog();
		InitCheat();
	}

	/// <summary>
	/// Scales the order-board tick toward 1 when the board is ready and toward 0 otherwise, and
	/// starts or stops the tab item's pulse. The parameters default to null so ViewDidLoad can call
	/// it directly.
	/// </summary>
	private void OnOrderBoardReadyToCompleteChanged(object sender = null, System.ComponentModel.PropertyChangedEventArgs e = null)
	{
		// Only an exact 1 counts as complete; a mid-tween scale such as 0.4 counts as not
		// complete.
		bool originIsComplete = OrderBroadTickIcon.transform.localScale.x == 1f;
		// If the icon already matches the state, only the pulse is synced. For example, ready with
		// scale 1 keeps or starts the loop without a new scale tween.
		if(ViewModel.OrderBoardReadyToComplete == originIsComplete)
		{
            TweenOrderBoardItemTabBarView(originIsComplete);
			return;
		}    

		float toScale = 0f;
		if(ViewModel.OrderBoardReadyToComplete)
		{
			toScale = 1f;
            TweenOrderBoardItemTabBarView(true);
		}
		else
		{
            toScale = 0f;
            TweenOrderBoardItemTabBarView(false);
		}    

		// The icon itself is the tween id. Any running scale tween is killed before the new one
		// starts, so two tweens never drive the same scale.
		if(DOTween.IsTweening(OrderBroadTickIcon))
		{
			DOTween.Kill(OrderBroadTickIcon);
		}

		OrderBroadTickIcon.transform.DOScale(toScale, 0.5f).SetEase(Ease.Linear).SetId(OrderBroadTickIcon);	
	}

	/// <summary>
	/// When complete and no loop is running, starts a 0.5 second yoyo scale to 1.1 that repeats
	/// forever. When not complete, kills a running loop and snaps the scale back to 1. Complete
	/// with a loop already running, or not complete with none, does nothing.
	/// </summary>
	public void TweenOrderBoardItemTabBarView(bool isComplete)
	{
        if(_tweenOrderBoard == null)
		{ 
			if(isComplete)
			{
		        _tweenOrderBoard = OrderBoardItemTabBarItemView.transform.DOScale(1.1F, 0.5f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
			}
		}
		else if(_tweenOrderBoard != null && !isComplete)
		{
			// Kill(false) stops the tween without jumping to its end value, so the scale is reset
			// by hand below.
			_tweenOrderBoard.Kill(false);
			_tweenOrderBoard = null;

		    OrderBoardItemTabBarItemView.transform.localScale = new Vector3(1, 1, 1);
		} 
    }

    /// <summary>
    /// Same tick logic as the order board, without the pulse. It returns when the icon's x scale
    /// already matches TrainReadyToComplete; otherwise it replaces any running tween with a 0.5
    /// second linear scale to 1 or 0.
    /// </summary>
    private void OnTrainReadyToCompleteChanged(object sender = null, System.ComponentModel.PropertyChangedEventArgs e = null)
    {
        if(ViewModel.TrainReadyToComplete == (TrainTickIcon.transform.localScale.x == 1f))
        {
            return;
        }

        float toScale = ViewModel.TrainReadyToComplete ? 1f : 0f;

        if(DOTween.IsTweening(TrainTickIcon))
        {
            DOTween.Kill(TrainTickIcon);
        }

        TrainTickIcon.transform.DOScale(toScale, 0.5f).SetEase(Ease.Linear).SetId(TrainTickIcon);
    }

	/// <summary>
	/// Opens or closes the options drop-down. The icon spins a full turn each time, then the
	/// background height and each item's y position tween over 0.3 seconds.
	/// </summary>
	private void OnOptionEnableChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		float duration = 0.3f;
		// The icon rotates to 359 degrees and is reset to identity on completion, so it ends
		// upright.
		OptionIcon.transform.DORotate(new Vector3(0, 0, 359), duration, RotateMode.FastBeyond360).Play().OnComplete(() => {
			OptionIcon.transform.localRotation = Quaternion.identity;
		});

		if(ViewModel.IsOptionEnabled)
		{
			OptionGrid.gameObject.SetActive(true);
			// Grows the background by one cell per item. With an origin height of 60, a cell
			// height of 40 and 3 items, the target is 60 + 40 * 3 = 180. The height is truncated
			// to an int on each step.
			DOTween.To(() => { return OptionBackground.height; }, 
					   x => { OptionBackground.height = (int)x; }, 
					   OptionBackgroundOriginHeight + OptionGrid.cellHeight * OptionGridItemList.Count, duration).Play();

			for(int i = 0; i < OptionGridItemList.Count; i++)
			{
				// Item i moves to -(origin height + cell height * i). With the numbers above,
				// items land at -60, -100 and -140.
				OptionGridItemList[i].transform.DOLocalMoveY(-1 * (OptionBackgroundOriginHeight + OptionGrid.cellHeight * i), duration);
			}

			// While the menu is open, a tap or drag anywhere closes it through OnGestureEvent. The
			// handler is removed on close.
			FingerGestures.OnGestureEvent += OnGestureEvent;
		}
		else
		{
			// The grid is deactivated only after the shrink finishes, so items stay visible while
			// sliding back to y 0.
			DOTween.To(() => { return OptionBackground.height; }, 
					   x => { OptionBackground.height = (int)x; }, 
					   (int)OptionBackgroundOriginHeight, duration).Play().OnComplete(() => {
				OptionGrid.gameObject.SetActive(false);
			});

			for(int i = 0; i < OptionGridItemList.Count; i++)
			{
				OptionGridItemList[i].transform.DOLocalMoveY(0f, duration);
			}

			FingerGestures.OnGestureEvent -= OnGestureEvent;
		}
	}

	private void OnGestureEvent(Gesture gesture)
	{
		// Setting IsOptionEnabled to false calls back into OnOptionEnableChanged, which closes the
		// menu.
		if(gesture is TapGesture || gesture is DragGesture)
		{
			ViewModel.IsOptionEnabled = false;
		}
	}

	/// <summary>
	/// Level and XP changes both redraw the bar, because LevelUpXp is read along with the current
	/// XP.
	/// </summary>
	private void OnUserLevelChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		UpdateXpBar(true);
	}

	private void OnUserXpChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		UpdateXpBar(true);
	}

	/// <summary>
	/// Sets the fill to UserXp / LevelUpXp and the label to "xp/levelup". For example, 30 of 120 XP
	/// gives a value of 0.25 and the text "30/120".
	/// </summary>
	private void UpdateXpBar(bool animate)
	{
		XpBar.value = (float)ViewModel.UserDataObject.UserXp / (float)ViewModel.UserDataObject.LevelUpXp;
		XpLabel.text = string.Format("{0}/{1}", ViewModel.UserDataObject.UserXp, ViewModel.UserDataObject.LevelUpXp); 

		if(animate)
		{
		}
	}

	/// <summary>
	/// A change to either worker count rewrites the "available/total" label.
	/// </summary>
	private void OnAvailableWorkerCountChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
        UpdateWorkerLabel();
	}

	private void OnTotalWorkerCountChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		UpdateWorkerLabel();
	}

    private void OnHasPreBuildStructureChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        ShowHideMainMenu();
    }

    /// <summary>
    /// The main tab bar shows only when no pre-build structure is pending and the "SellResource1"
    /// tutorial is finished. It is called from the pre-build handler and after each tutorial dialog
    /// change.
    /// </summary>
    private void ShowHideMainMenu()
    {
        TabBarView.gameObject.SetActive(!ViewModel.UserDataObject.HasPreBuildStructure && ViewModel.UserDataService.IsTutorialFinished("SellResource1"));
    }

    private void UpdateWorkerLabel()
    {
		// For example, 2 available of 5 total shows "2/5".
		WorkerLabel.text = ViewModel.UserDataObject.AvailableWorkerCount.ToString() + "/" + ViewModel.UserDataObject.TotalWorkerCount.ToString();
    }

	/// <summary>
	/// Slides the storage container to local x 0 when shown and to x 100 when hidden, over 0.3
	/// seconds.
	/// </summary>
	private void OnShowStorageContainerChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		if(ViewModel.ShowStorageContainer)
		{
			StorageContainer.transform.DOLocalMoveX(0, 0.3f);
		}
		else
		{
			StorageContainer.transform.DOLocalMoveX(100, 0.3f);
		}
	}

	private void OnUserItemCountChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		// For example, 45 items with a storage count of 60 gives "45/60" and a fill of 0.75.
		StorageCountLabel.text = ViewModel.UserItemCount.ToString() + "/" + ViewModel.StorageCount.ToString();
		StorageBar.value = (float)ViewModel.UserItemCount / (float)ViewModel.StorageCount;
	}

    /// <summary>
    /// Maps SelectedItem onto a tab index. During a tab transition it defers by setting
    /// FinishAction. Otherwise it finds the navigation controller whose root view's view model
    /// equals SelectedItem, logs an "Open" analytics event and selects that index.
    /// </summary>
    private void OnSelectedItemChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // While either transition is running, selection is postponed instead of changing tabs
        // mid-animation.
        if(BaseTabBarControllerSelectedTransitioning.IsTransitioning || BaseTabBarControllerDeSelectedTransitioning.IsTransitioning)
        {
            FinishAction = ()=>
            {
                ViewModel.SelectedItem = ViewModel.SelectedItem;
            };
            return;
        }    

        if(ViewControllers == null)
        {
            return;
        }    

        for(int i = 0; i < ViewControllers.Count; ++i)
        {
            // Each entry is a navigation controller built by CreateTabFor, so its root controller
            // is the panel view. The first match wins.
            var controller = (ViewControllers[i] as UINavigationController).RootViewController;
            if(ViewModel.SelectedItem == (controller as IMvxUnityView).ReflectionGetViewModel())
            {
                ViewModel.UserDataService.GoogleAnalytics.LogEvent("Open", "UI", (controller as IMvxUnityView).GetType().ToString(), 1);

                SelectedIndex = i; 
                break;
            }    
        }    

        // Opening any panel closes the options drop-down.
        if(ViewModel.SelectedItem != null)
        {
            ViewModel.IsOptionEnabled = false;
        }

        // Selecting a panel finishes whichever of the two build-button tutorials is started,
        // checking "BuildChickenButton1" first.
        if(ViewModel.SelectedItem != null)
        {
			if(ViewModel.UserDataService.IsTutorialStarted("BuildChickenButton1"))
            {
                ViewModel.UserDataService.FinishTutorial("BuildChickenButton1");
            } 
            else if(ViewModel.UserDataService.IsTutorialStarted("BuildServingSpotButton1"))
            {
                ViewModel.UserDataService.FinishTutorial("BuildServingSpotButton1");
            }
        }
    }

    /// <summary>
    /// Pulses the build button's parent toward 1.1 while NewCount is above 0. When the count drops
    /// to 0 or below, it stops the loop and resets the scale to 1. The null check keeps one loop
    /// running however often the count changes.
    /// </summary>
    private void OnNewCountChanged(object sender = null, System.ComponentModel.PropertyChangedEventArgs e = null)
    {
		if(ViewModel.NewCount > 0)
		{
			if(_tweenNewCount == null)
			{ 
				_tweenNewCount = BuildButton.transform.parent.DOScale(1.1f, 0.5f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
			}
		}
		else if(_tweenNewCount != null)
		{
			_tweenNewCount.Kill(false);
			_tweenNewCount = null;

			BuildButton.transform.parent.localScale = new Vector3(1, 1, 1);
		} 
    }

    /// <summary>
    /// Tab taps are ignored while the "RepairBusStop1" tutorial is started. Otherwise the tapped
    /// item's controller index is selected and the item is stored as SelectedItem, which also
    /// reaches OnSelectedItemChanged.
    /// </summary>
    private void OnTabBar_ItemSelected(object sender, UITabBarItemEventArgs e)
    {
		if(ViewModel.UserDataService.IsTutorialStarted("RepairBusStop1"))
        {
            return;
        }

		int index = ViewControllers.IndexOf(e.Item.ItemView.ViewController);

		ViewModel.LogStatistic(e.Item.ItemView.name);
		ViewModel.SelectedItem = e.Item.ItemView;
        SelectedIndex = index;
    }

    /// <summary>
    /// Builds every panel controller in one frame in a fixed order. Tab indices follow this order:
    /// build panel 0, train fetcher 1, order board 2. Adding or reordering entries shifts every
    /// later index.
    /// </summary>
    private void CreateViewControllersNow()
    {
        var viewControllers = new List<UIViewController>();

        viewControllers.Add(CreateTabFor(null, ViewModel.BuildPanelViewModel));
        viewControllers.Add(CreateTabFor(TrainFetcherTabBarItemView, ViewModel.TrainFetcherPanelViewModel));
        viewControllers.Add(CreateTabFor(OrderBoardItemTabBarItemView, ViewModel.OrderBoardPanelViewModel));
        viewControllers.Add(CreateTabFor(null, ViewModel.RecipeBookPanelViewModel));
        viewControllers.Add(CreateTabFor(null, ViewModel.SpecialWineFactoryPanelViewModel));
        viewControllers.Add(CreateTabFor(null, ViewModel.SpecialWineStoragePanelViewModel));
        viewControllers.Add(CreateTabFor(null, ViewModel.SpecialWineDealerPanelViewModel));
		viewControllers.Add(CreateTabFor(null, ViewModel.SpecialWineRewardPanelViewModel));
        viewControllers.Add(CreateTabFor(null, ViewModel.BoostPanelViewModel));
        viewControllers.Add(CreateTabFor(null, ViewModel.UnlockTileGroupPanelViewModel));
        viewControllers.Add(CreateTabFor(null, ViewModel.GuestItemOrderPanelViewModel));
		viewControllers.Add(CreateTabFor(null, ViewModel.PetItemOrderPanelViewModel));
        viewControllers.Add(CreateTabFor(null, ViewModel.LevelUpPanelViewModel));
		viewControllers.Add(CreateTabFor(null, ViewModel.UpgradePanelViewModel));
        viewControllers.Add(CreateTabFor(null, ViewModel.StoragePanelViewModel));
		viewControllers.Add(CreateTabFor(null, ViewModel.FactoryPanelViewModel));
		viewControllers.Add(CreateTabFor(null, ViewModel.AdventurePanelViewModel));
		viewControllers.Add(CreateTabFor(null, ViewModel.TutorialAnimationPanelViewModel));
		viewControllers.Add(CreateTabFor(null, ViewModel.FacilityPanelViewModel));
		viewControllers.Add(CreateTabFor(null, ViewModel.AchievementPanelViewModel));
		viewControllers.Add(CreateTabFor(null, ViewModel.AchievementPopupPanelViewModel));

        // The list is copied before assignment, then the input blocker is released.
        ViewControllers = new List<UIViewController>(viewControllers);

        BlockCollider.SetActive(false);
    }

    /// <summary>
    /// Builds the same controllers in the same order as CreateViewControllersNow but yields one
    /// frame after each. Run as a coroutine, this spreads the work over frames and leaves
    /// BlockCollider on until the end.
    /// </summary>
    private IEnumerator CreateViewControllers()
    {
        var viewControllers = new List<UIViewController>();

        viewControllers.Add(CreateTabFor(null, ViewModel.BuildPanelViewModel));
        yield return null;
        viewControllers.Add(CreateTabFor(TrainFetcherTabBarItemView, ViewModel.TrainFetcherPanelViewModel));
        yield return null;
        viewControllers.Add(CreateTabFor(OrderBoardItemTabBarItemView, ViewModel.OrderBoardPanelViewModel));
        yield return null;
        viewControllers.Add(CreateTabFor(null, ViewModel.RecipeBookPanelViewModel));
        yield return null;
        viewControllers.Add(CreateTabFor(null, ViewModel.SpecialWineFactoryPanelViewModel));
        yield return null;
        viewControllers.Add(CreateTabFor(null, ViewModel.SpecialWineStoragePanelViewModel));
        yield return null;
        viewControllers.Add(CreateTabFor(null, ViewModel.SpecialWineDealerPanelViewModel));
        yield return null;
        viewControllers.Add(CreateTabFor(null, ViewModel.SpecialWineRewardPanelViewModel));
        yield return null;
        viewControllers.Add(CreateTabFor(null, ViewModel.BoostPanelViewModel));
        yield return null;
        viewControllers.Add(CreateTabFor(null, ViewModel.UnlockTileGroupPanelViewModel));
        yield return null;
        viewControllers.Add(CreateTabFor(null, ViewModel.GuestItemOrderPanelViewModel));
        yield return null;
        viewControllers.Add(CreateTabFor(null, ViewModel.PetItemOrderPanelViewModel));
        yield return null;
        viewControllers.Add(CreateTabFor(null, ViewModel.LevelUpPanelViewModel));
        yield return null;
        viewControllers.Add(CreateTabFor(null, ViewModel.UpgradePanelViewModel));
        yield return null;
        viewControllers.Add(CreateTabFor(null, ViewModel.StoragePanelViewModel));
        yield return null;
        viewControllers.Add(CreateTabFor(null, ViewModel.FactoryPanelViewModel));
        yield return null;
        viewControllers.Add(CreateTabFor(null, ViewModel.AdventurePanelViewModel));
        yield return null;
        viewControllers.Add(CreateTabFor(null, ViewModel.TutorialAnimationPanelViewModel));
        yield return null;
        viewControllers.Add(CreateTabFor(null, ViewModel.FacilityPanelViewModel));
        yield return null;
        viewControllers.Add(CreateTabFor(null, ViewModel.AchievementPanelViewModel));
        yield return null;
        viewControllers.Add(CreateTabFor(null, ViewModel.AchievementPopupPanelViewModel));
		yield return null;

        ViewControllers = new List<UIViewController>(viewControllers);

        BlockCollider.SetActive(false);
    }

    /// <summary>
    /// Creates the panel's view controller, makes it the root of a new navigation controller, and
    /// returns the wrapper inactive and hidden. When a tab item is given, the wrapper takes that
    /// item's TabBarItem and the item stores the wrapper, so a tap can find its index.
    /// </summary>
    private UIViewController CreateTabFor(UITabBarItemView tabBarItemView, IMvxViewModel viewModel)
    {
        var viewController = this.CreateViewControllerFor(viewModel) as UIViewController;
		viewController.gameObject.SetActive(false);

        var navController = UINavigationController.Create().InitWithRootViewController(viewController);
		if(tabBarItemView != null)
		{
	        navController.TabBarItem = tabBarItemView.Item;
	        tabBarItemView.ViewController = navController;
		}

        navController.gameObject.SetActive(false);
		navController.View.Hidden = true;

        return navController;
    } 

	private void InitDialog()
	{
		var set = this.CreateBindingSet<HUDView, HUDViewModel>();
		// The story dialog container shows only while CurrentDialogCharacterObject is not null.
		// The labels and continue button follow that object.
		set.Bind(DialogContainer).To(vm => vm.CurrentDialogCharacterObject).WithConversion(Converters.NotNull, null);
		set.Bind(CharacterNameLabel).To(vm => vm.CurrentDialogCharacterObject.CharacterName);
		set.Bind(DialogLabel).To(vm => vm.CurrentDialogCharacterObject.DialogText);
		set.Bind(ContinueButton).To(vm => vm.ContinueCommand);

		set.Apply();

		AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.CurrentDialogCharacterObject, OnCurrentDialogCharacterObjectChanged));
	}

	/// <summary>
	/// When a dialog character appears, the portrait gets the shared render texture, or null on
	/// devices without render-texture support. The texture is destroyed when the character goes
	/// away.
	/// </summary>
	private void OnCurrentDialogCharacterObjectChanged(object sender = null, System.ComponentModel.PropertyChangedEventArgs e = null)
	{
		if(ViewModel.CurrentDialogCharacterObject != null)
		{
			CharacterImage.mainTexture = SystemInfo.supportsRenderTextures ? RenderTextureCameraController.Instance.GetOrCreateRenderTexture() : null;
		}
		else
		{
			RenderTextureCameraController.Instance.DestroyRenderTexture();
		}
	}

	/// <summary>
	/// Binds the tutorial labels, subscribes to the tutorial object and runs the handler once, so
	/// the initial state, including a null object, is applied.
	/// </summary>
	private void InitTutorialDialog()
	{
		var set = this.CreateBindingSet<HUDView, HUDViewModel>();

		set.Bind(TutorialCharacterNameLabel).To(vm => vm.TutorialDialogObject.CharacterName);
		set.Bind(TutorialDialogLabel).To(vm => vm.TutorialDialogObject.DialogText);

		set.Apply();

		AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.TutorialDialogObject, OnTutorialDialogObjectChanged));
		OnTutorialDialogObjectChanged();
	}

	/// <summary>
	/// Keeps the tutorial overlay in step with TutorialDialogObject. It tears down the old hint
	/// prefab when the tutorial changes, fades the character and hint views, loads the new prefab,
	/// and hides tagged arrows during transitions. It then updates the blocker, statistics and main
	/// menu.
	/// </summary>
	private void OnTutorialDialogObjectChanged(object sender = null, System.ComponentModel.PropertyChangedEventArgs e = null)
	{
		// Both tutorial panels are set to the same fixed depth on every call.
		TutorialDialogView.depth = 100;
		TutorialHintView.depth = 100;

		// The old hint is destroyed when the tutorial ends or its name changes. An update for the
		// same tutorial keeps the instance.
		if(ViewModel.TutorialDialogObject == null || _currentTutorialName != ViewModel.TutorialDialogObject.TutorialName)
		{
			if(_tutorialHintObject != null)
			{
				if(_tutorialContinueButton != null)
				{
					UIEventListener.Get(_tutorialContinueButton.gameObject).onClick -= OnTutorialContinueButtonClick;
					_tutorialContinueButton = null;
				}    

				Destroy(_tutorialHintObject);
			}
		}

		if(ViewModel.TutorialDialogObject != null)
		{
			//Characters
			var bTutorialDialogViewEnabled = ViewModel.TutorialDialogObject.CharacterId > 0 && !ViewModel.TutorialDialogObject.DuringTransition;
			// The fade runs only when the wanted state differs from the container's active state,
			// so repeated updates do not restart it.
			if(bTutorialDialogViewEnabled != TutorialDialogContainer.gameObject.activeSelf)
			{
				if(bTutorialDialogViewEnabled)
				{
					TutorialCharacterImage.mainTexture = SystemInfo.supportsRenderTextures ? RenderTextureCameraController.Instance.GetOrCreateRenderTexture() : null;
					TutorialDialogView.alpha = 0;
					DOTween.To(() => { return TutorialDialogView.alpha; }, x => { TutorialDialogView.alpha = x; }, 1f, 0.3f);
					TutorialDialogContainer.gameObject.SetActive(true);
				}
				else
				{
					// The render texture is released only after the 0.3 second fade, so the
					// portrait stays visible while fading.
					DOTween.To(() => { return TutorialDialogView.alpha; }, x => { TutorialDialogView.alpha = x; }, 0f, 0.3f).OnComplete(() => {
						TutorialDialogContainer.gameObject.SetActive(false);
						RenderTextureCameraController.Instance.DestroyRenderTexture();
					});
				}
			}

			//Hints
			var bTutorialHintViewEnabled = !ViewModel.TutorialDialogObject.DuringTransition;

			// Outside a transition, the hint view restarts its fade from alpha 0 on every update.
			if(bTutorialHintViewEnabled)
			{
				TutorialHintView.alpha = 0;
				DOTween.To(() => { return TutorialHintView.alpha; }, x => { TutorialHintView.alpha = x; }, 1f, 0.3f);
			}    

			// A new tutorial name loads "Views/UI/Tutorial/Tutorial_<name>" from Resources. A
			// missing prefab is only logged, and the name is stored either way, so the load is not
			// retried for that tutorial.
			if(_currentTutorialName != ViewModel.TutorialDialogObject.TutorialName)
			{
                var tutorialObject = Resources.Load(string.Format("Views/UI/Tutorial/Tutorial_{0}", ViewModel.TutorialDialogObject.TutorialName)) as GameObject;
				_tutorialHintObject = tutorialObject == null ? null : Instantiate(tutorialObject) as GameObject;

				if(_tutorialHintObject != null)
				{
					// The prefab is parented under the hint container with an identity local
					// transform, so it keeps its own layout relative to the container.
					_tutorialHintObject.transform.parent = TutorialHintContainer.transform;
					_tutorialHintObject.transform.localPosition = Vector3.zero;
					_tutorialHintObject.transform.localRotation = Quaternion.identity;
					_tutorialHintObject.transform.localScale = Vector3.one;

					// The first UIButton found in the prefab acts as its continue button.
					_tutorialContinueButton = _tutorialHintObject.GetComponentInChildren<UIButton>();
		            if(_tutorialContinueButton != null)
					{
						UIEventListener.Get(_tutorialContinueButton.gameObject).onClick += OnTutorialContinueButtonClick;
					}
				}
				else
				{
					Debug.Log("tutorial dialog " + ViewModel.TutorialDialogObject.TutorialName + " has no hint object prefab.");
				}    

				_currentTutorialName = ViewModel.TutorialDialogObject.TutorialName;
			}

			//hide tutorial arrows when playing tutorial dialog animation
			var arrowList = GameObject.FindGameObjectsWithTag("ArrowContainer");
			// Arrows tagged "ArrowContainer" shrink to scale 0 while the hint view is disabled
			// during a transition, and return to scale 1 otherwise.
			for(int i = 0; i < arrowList.Length; i++)
			{
				var arrowObj = arrowList[i];
				arrowObj.transform.localScale = bTutorialHintViewEnabled ? new Vector3(1, 1, 1) : new Vector3(0, 0, 0);
			}    
		}
		else
		{
			// With no tutorial, the dialog fades out if it is shown. The hint view is hidden at
			// once, and the name is cleared so the same tutorial can load again later.
			if(TutorialDialogContainer.gameObject.activeSelf)
			{
				DOTween.To(() => { return TutorialDialogView.alpha; }, x => { TutorialDialogView.alpha = x; }, 0f, 0.3f).OnComplete(() => {
					TutorialDialogContainer.gameObject.SetActive(false);
				});    
			}

			TutorialHintView.alpha = 0;

			_currentTutorialName = string.Empty;
		}

		// The tutorial blocker is on only while a live tutorial object is in transition.
		TutorialBlockCollider.SetActive(ViewModel.TutorialDialogObject != null && ViewModel.TutorialDialogObject.DuringTransition);

		ViewModel.LogTutorialStatistic();

        // Rechecked here because the main menu depends on the "SellResource1" tutorial, which can
        // change along with the tutorial dialog.
        ShowHideMainMenu();
	}

	private void OnTutorialContinueButtonClick(GameObject go)
	{
        // Continue clicks in a hint prefab run TutorialContinueCommand with a null parameter.
        ViewModel.TutorialContinueCommand.Execute(null);
	}

	// CHEAT!
	public void InitCheat()
	{
		// When the feature switch forbids cheats, cheat mode is forced off, the toggle is hidden
		// and OnEnableCheatChanged hides the cheat buttons before returning.
		if(!FeatureSwitch.CurrentSettings.AllowCheat)
		{
			ViewModel.EnableCheat = false;
			ToggleCheatButton.gameObject.SetActive(false);

			OnEnableCheatChanged();
			return;
		}    

		// The toggle flips EnableCheat and then refreshes visibility, because the buttons read the
		// flag only in OnEnableCheatChanged.
		EventDelegate.Add(ToggleCheatButton.onClick, () => {
			ViewModel.EnableCheat = !ViewModel.EnableCheat;
			OnEnableCheatChanged();
		});

		var set = this.CreateBindingSet<HUDView, HUDViewModel>();
		set.Bind(ResetCurrencyButton).To(vm => vm.ResetCurrencyCommand);
		set.Bind(AddItemButton).To(vm => vm.AddItemCommand);
		set.Bind(RemoveItemButton).To(vm => vm.RemoveItemCommand);
		set.Bind(SpawnBusButton).To(vm => vm.SpawnBusCommand);
		set.Bind(RepairAllButton).To(vm => vm.RepairAllCommand);
		set.Bind(MaxLevelButton).To(vm => vm.MaxLevelCommand);
		set.Bind(SkipTutorialButton).To(vm => vm.SkipTutorialCommand);

        set.Apply();

		// Shows the current Time.timeScale with at most one decimal, for example "2x".
		TimeScaleLabel.text = string.Format("Speed:\n{0:0.#}x", Time.timeScale);
		EventDelegate.Add(TimeScaleButton.onClick, () => {

			// Each tap doubles the scale until it reaches 8, then wraps to 1: 1, 2, 4, 8, 1.
			var fZoom = 8f;	
			if(_timeScale < fZoom)
			{
				_timeScale = _timeScale * 2;
			}
			else
			{
				_timeScale = 1;
			}    

			Time.timeScale = _timeScale; 
			TimeScaleLabel.text = string.Format("Speed:\n{0:0.#}x", Time.timeScale);  
			// Green and blue fall as speed rises. At 2x they are (8 - 2) / 8 = 0.75, and at 8x
			// they are 0, leaving pure red.
			TimeScaleLabel.color = new Color(1, (fZoom - _timeScale) / fZoom, (fZoom - _timeScale) / fZoom, 1);  

			// Tap and hold timing limits are scaled by the same factor. At 4x, the tap maximum
			// duration is 0.8 and the hold duration is 2.0.
			EvdaFen.Simulation.CameraController.Instance.GetComponent<TapRecognizer>().MaxDuration = (float)(0.2 * Time.timeScale);  
			EvdaFen.Simulation.CameraController.Instance.GetComponent<HoldPressRecognizer>().Duration = (float)(0.5 * Time.timeScale);
		});

		// Applies the visibility for the current EnableCheat value.
		OnEnableCheatChanged();
	}

	/// <summary>
	/// Shows or hides each cheat button to match EnableCheat and relabels the toggle. The
	/// skip-tutorial button instead follows Debug.isDebugBuild, regardless of the cheat flag.
	/// </summary>
	public void OnEnableCheatChanged()
	{
		ToggleCheatLabel.text = ViewModel.EnableCheat ? "Cheat\nOn" : "Cheat\nOff";

		TimeScaleButton.gameObject.SetActive(ViewModel.EnableCheat);
		ResetCurrencyButton.gameObject.SetActive(ViewModel.EnableCheat);
		AddItemButton.gameObject.SetActive(ViewModel.EnableCheat);
		RemoveItemButton.gameObject.SetActive(ViewModel.EnableCheat);
		SpawnBusButton.gameObject.SetActive(ViewModel.EnableCheat);
		RepairAllButton.gameObject.SetActive(ViewModel.EnableCheat);
		MaxLevelButton.gameObject.SetActive(ViewModel.EnableCheat);
		SkipTutorialButton.gameObject.SetActive(Debug.isDebugBuild);
	}
}
