/*
 * Runs a crafting panel that binds two collection views, the coin and gem labels, three buttons
 * and a timer label to the view model, then watches view model properties to switch step toggles,
 * fade between the crafting and combine panels and size a wrapping grid. While it is on screen, it
 * listens for FingerGestures events, turns off SendMessage on six recognizers of the camera and
 * flies the camera to the structure; on disappear it detaches and restores them. Items dropped on
 * the selection area are passed to the drop command, and clicks or taps close the panel.
 */
using System.Linq;

using UnityEngine;
using DG.Tweening;
using EvdaFen.Simulation;
using Cirrious.MvvmCross.Unity.Views;
using Cirrious.MvvmCross.Binding.Unity.Views;
using Cirrious.CrossCore;
using Cirrious.CrossCore.WeakSubscription;
using Cirrious.MvvmCross.Binding.BindingContext;

[MvxUnityView("Views/UI/SpecialWineFactoryPanelView")]
public class SpecialWineFactoryPanelView : BaseCollectionViewController<SpecialWineFactoryPanelViewModel>
{
	public UIKit.UICollectionView SpecialWineCraftRequirementList;

    public UIKit.UICollectionView SpecialWineFactorySlotList;

	public UILabel TitleLabel;

    public UILabel TimerLabel;

    public UILabel RushCurrencyLabel;

	public UILabel UserCoinLabel;

	public UILabel UserGemLabel;

    public UIScrollView DragPanel;

    public UIGrid ItemGrid;

	public UIButton CombineButton;

    public UIButton RushButton;

    public UIButton RecipeBookButton;

    public UIToggle StepOneToggle;

    public UIToggle StepTwoToggle;

    public Transform WineIcon;

    public UIPanel CraftingPanel;

    public UIPanel CombinePanel;

    public GameObject SelectionArea;

    public UISprite BottleLightIcon;

    public Transform BottleContainer;

    public UIWrapGridContent WrapContent;

    public Transform NewWineContainer;

    public UILabel NewWineCountLabel;

	protected override void ViewDidLoad()
	{
		base.ViewDidLoad();

		// Bindings added to this set take effect only at Apply, before the weak subscriptions
		// below are registered.
		var set = this.CreateBindingSet<SpecialWineFactoryPanelView, SpecialWineFactoryPanelViewModel>();

        // Each collection view gets its own source, assigned to the view before the source is
        // bound to the view model list.
        var specialWineCraftRequirementListSource = new MvxCollectionViewSource(SpecialWineCraftRequirementList);
        SpecialWineCraftRequirementList.Source = specialWineCraftRequirementListSource;
        set.Bind(specialWineCraftRequirementListSource).To(vm => vm.SpecialWineCraftRequirementList);

        var specialWineFactorySlotListSource = new MvxCollectionViewSource(SpecialWineFactorySlotList);
        SpecialWineFactorySlotList.Source = specialWineFactorySlotListSource;
        set.Bind(specialWineFactorySlotListSource).To(vm => vm.SpecialWineFactorySlotList);

		// The lambda casts to the base panel view model to reach UserDataObject, and the
		// StringFormat converter with "{0}" turns the number into label text.
		set.Bind(UserCoinLabel).To(vm => ((BaseUserDataPanelViewModel) vm).UserDataObject.UserCoin).WithConversion(Converters.StringFormat, "{0}");
		set.Bind(UserGemLabel).To(vm => ((BaseUserDataPanelViewModel) vm).UserDataObject.UserGem).WithConversion(Converters.StringFormat, "{0}");

		set.Bind(CombineButton).To(vm => vm.CombineCommand);
        set.Bind(RushButton).To(vm => vm.RushCommand);
        set.Bind(RecipeBookButton).To(vm => vm.RecipeBookCommand);

		// The TimerText converter turns RemainCraftTime into the label text.
		set.Bind(TimerLabel).To(vm => vm.UserSpecialWineSlotObject.RemainCraftTime).WithConversion(Converters.TimerText, null);

		set.Apply();

        // Each subscription token is handed to AddDisposable, so it is released together with the
        // view.
        AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.SelectedStep, OnStepChanged));
        AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.IsCrafting, OnCraftChanged));
        AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.CanCombine, (s, e) => OnCombineChanged()));
        AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.RushCurrency, OnRushCurrencyChanged));
        AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.ContentLength, (s, e) => SetContentListLength()));
        AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.SetContentIndex, (s, e) => SetContentListIndex()));

        // The wrap grid calls this handler each time it assigns a child to a new real index.
        WrapContent.onInitializeItem = onInitializeItem;

        // Drops and clicks on the selection area are both heard through the same UIEventListener.
        UIEventListener.Get(SelectionArea.gameObject).onDrop += OnDrop;
        UIEventListener.Get(SelectionArea.gameObject).onClick += OnClick;

        // Dragging the scroll panel is allowed only after the tutorial, and this is checked once
        // at load.
        DragPanel.enabled = ViewModel.IsTutorialFinish;
	}

    void OnClick(GameObject go)
    {
        ViewModel.CloseCommand.Execute();
    }

    /// <summary>
    /// The default parameters let this method serve as a PropertyChanged handler and also be called
    /// without arguments.
    /// </summary>
    void OnRushCurrencyChanged(object sender = null, System.ComponentModel.PropertyChangedEventArgs e = null)
    {
        RushCurrencyLabel.text = ViewModel.RushCurrency.ToString();
    }

    void OnDrop(GameObject self, GameObject target)
    {
        // GetComponentInParent also searches the target's ancestors, so a drop on any child of a
        // requirement cell still finds that cell; drops anywhere else do nothing.
        var view = target.GetComponentInParent<SpecialWineCraftRequirementView>();
        if (view != null)
        {
            ViewModel.DropCommand.Execute(view.ViewModel);
        }
    }

    void OnGestureEvent(Gesture gesture)
    {
        // Only TapGesture closes the panel; other gestures pass through.
        var tap = gesture as TapGesture;

        if (tap != null)
        {
            ViewModel.CloseCommand.Execute();
        }

    }

    public override void ViewWillAppear(bool animated)
    {
        base.ViewWillAppear(animated);
    }

    public override void ViewDidAppear(bool animated)
    {
        base.ViewDidAppear(animated);

        TitleLabel.text = ViewModel.UserStructureObject.StructureName;
        
        DragPanel.ResetPosition();
        ItemGrid.enabled = true;
        
        // Subscriptions fire only on later changes, so both handlers are called here to match the
        // current crafting and combine state.
        OnCraftChanged();
        OnCombineChanged();

        // While the panel is shown, gestures come through this event, and the listed camera
        // recognizers stop using SendMessage.
        FingerGestures.OnGestureEvent += OnGestureEvent;
        CameraController.Instance.GetComponent<DragRecognizer>().UseSendMessage = false;
        CameraController.Instance.GetComponent<HoldPressRecognizer>().UseSendMessage = false;
        CameraController.Instance.GetComponent<LongPressRecognizer>().UseSendMessage = false;
        CameraController.Instance.GetComponent<TapRecognizer>().UseSendMessage = false;
        CameraController.Instance.GetComponent<FingerUpDetector>().UseSendMessage = false;
        CameraController.Instance.GetComponent<FingerDownDetector>().UseSendMessage = false;
        // The camera target is offset from the structure by (-1, 0, -1), so a structure at (5, 0,
        // 5) gives (4, 0, 4).
        CameraController.Instance.FlyTo(ViewModel.UserStructureObject.Position - new Vector3(1f, 0f, 1f), true);
    }

    public override void ViewDidDisappear(bool animated)
    {
        base.ViewDidDisappear(animated);

        // This undoes ViewDidAppear step for step and restores SendMessage on the same six
        // recognizers.
        FingerGestures.OnGestureEvent -= OnGestureEvent;
        CameraController.Instance.GetComponent<DragRecognizer>().UseSendMessage = true;
        CameraController.Instance.GetComponent<HoldPressRecognizer>().UseSendMessage = true;
        CameraController.Instance.GetComponent<LongPressRecognizer>().UseSendMessage = true;
        CameraController.Instance.GetComponent<TapRecognizer>().UseSendMessage = true;
        CameraController.Instance.GetComponent<FingerUpDetector>().UseSendMessage = true;
        CameraController.Instance.GetComponent<FingerDownDetector>().UseSendMessage = true;
    }

    void OnCombineChanged()
    {
        CombineButton.isEnabled = ViewModel.CanCombine;
        // The combine button is passed for highlighting only when combining is possible; otherwise
        // null is passed.
        ViewModel.ShowHighlightEffectCommand.Execute(ViewModel.CanCombine ? CombineButton : null);
    }

    void OnStepChanged(object sender = null, System.ComponentModel.PropertyChangedEventArgs e = null)
    {
        // The badge is hidden when the count is zero or less, but the label text is still set.
        NewWineContainer.gameObject.SetActive(ViewModel.NewWineCount > 0);
        NewWineCountLabel.text = ViewModel.NewWineCount.ToString();

        // A SelectedStep of 0 turns on the first toggle and 1 the second; any other value turns
        // both off.
        StepOneToggle.value = ViewModel.SelectedStep == 0;
        StepTwoToggle.value = ViewModel.SelectedStep == 1;

        DragPanel.ResetPosition();   
    }

    void OnCraftChanged(object sender = null, System.ComponentModel.PropertyChangedEventArgs e = null)
    {
        if (ViewModel.IsCrafting)
        {
            // Each fade lasts 0.3 seconds and tweens alpha from its current value.
            DOTween.To(() => CraftingPanel.alpha, x => CraftingPanel.alpha = x, 1f, 0.3f);
            DOTween.To(() => CombinePanel.alpha, x => CombinePanel.alpha = x, 0f, 0.3f);
            DOTween.To(() => BottleLightIcon.alpha, x => BottleLightIcon.alpha = x, 1f, 0.3f);


            // One cycle is a 0.5 second shake followed by a 2 second pause, so a cycle lasts 2.5
            // seconds; SetLoops(-1) repeats it with no end, and the id lets it be found and killed
            // later.
            Sequence seq = DOTween.Sequence ();
            seq.Append (BottleContainer.DOShakeRotation (0.5f, 10f, 10, 90f));
            seq.AppendInterval (2f);
            seq.SetId (BottleContainer).SetLoops (-1).Play ();

            BottleLightIcon.enabled = true;
        }
        else
        {
            DOTween.To(() => CraftingPanel.alpha, x => CraftingPanel.alpha = x, 0f, 0.3f);
            DOTween.To(() => CombinePanel.alpha, x => CombinePanel.alpha = x, 1f, 0.3f);
            DOTween.To(() => BottleLightIcon.alpha, x => BottleLightIcon.alpha = x, 0f, 0.3f);

            // The tween is killed by its id without completing, so the rotation is reset to
            // identity by hand.
            if (DOTween.IsTweening (BottleContainer))
            {
                DOTween.Kill (BottleContainer, false);

                BottleContainer.localRotation = Quaternion.identity;
            }

            BottleLightIcon.enabled = false;
        }
    }

    void onInitializeItem(GameObject go, int wrapIndex, int realIndex)
    {
        // When no view model is bound, the item is left as it is.
        if (ViewModel != null)
        {
            ViewModel.OnInitItem (wrapIndex, realIndex);
        }
    }

    void SetContentListIndex()
    {
    }

    void SetContentListLength()
    {
        // The children are re-sorted before the upper index bound is set to the new ContentLength.
        WrapContent.SortBasedOnScrollMovement();
        WrapContent.maxIndex = ViewModel.ContentLength;
    }
}
