/*
 * Controls the adventure panel: ViewDidLoad gives four collection views sources bound to the view
 * model's lists, binds buttons and labels, and weakly subscribes to view model properties.
 * CurrentState decides which containers and buttons are visible: Idle can show Start, Adventure
 * shows Rush and the timer, Reward swaps both side containers for the reward container. On
 * appearing, the camera's ideal position is tweened toward the structure, the panel fades in and
 * gesture messages from the camera recognizers are switched off; disappearing fades out and
 * switches them back on. Clicking the selection area closes the panel, and dropping a recipe
 * element on it sends that element's view model to DropCommand.
 */
using System;
using System.Linq;
using System.ComponentModel;

using Cirrious.CrossCore.WeakSubscription;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Unity.Views;
using Cirrious.MvvmCross.Unity.Views;
using UIKit;

using DG.Tweening;
using UnityEngine;

using EvdaFen.Simulation;

[MvxUnityView("Views/UI/AdventurePanelView")]
public class AdventurePanelView : BaseCollectionViewController<AdventurePanelViewModel>
{
    public UICollectionView SlotItemList;
    public UICollectionView RecipeItemList;
    public UICollectionView ChanceItemList;
    public UICollectionView RewardItemList;

    public Transform[] RecipeSpots;

    public GameObject SelectionArea;

    public UIPanel AdventurePanel;

    public GameObject LeftContainer;
    public GameObject RightContainer;
    public GameObject TimerContainer;
    public GameObject RewardContainer;

    public UIButton StartButton;
    public UIButton RushButton;

    public UILabel Title;
    public UILabel StartButtonLabel;
    public UILabel TimerLabel;
    public UILabel TimerTitleLabel;
    public UILabel RushCurrencyLabel;
    public UILabel BonusLabel;
    
        
    protected override void ViewDidLoad()
    {
        base.ViewDidLoad();

        var set = this.CreateBindingSet<AdventurePanelView, AdventurePanelViewModel>();

        // Each list follows the same steps: create a source for the view, give the view this
        // controller and the source, then bind the source to a view model list.
        var slotSource = new MvxCollectionViewSource(SlotItemList);
        
        SlotItemList.ViewController = this;
        SlotItemList.Source = slotSource;

        set.Bind(slotSource)
            .To(vm => vm.SlotList);

        var recipeSource = new MvxCollectionViewSource(RecipeItemList);

        RecipeItemList.ViewController = this;
        RecipeItemList.Source = recipeSource;
        // The recipe list alone gets a delegate, which places its cells at RecipeSpots by index.
        RecipeItemList.Delegate = new AdventageRecipeCollectionViewDelegate(RecipeSpots);

        set.Bind(recipeSource)
            .To(vm => vm.RecipeList);

        var chanceSource = new MvxCollectionViewSource(ChanceItemList);
        
        ChanceItemList.ViewController = this;
        ChanceItemList.Source = chanceSource;

        set.Bind(chanceSource)
            .To(vm => vm.ChanceList);

        var rewardSource = new MvxCollectionViewSource(RewardItemList);

        RewardItemList.ViewController = this;
        RewardItemList.Source = rewardSource;

        set.Bind(rewardSource)
            .To(vm => vm.RewardList);

        set.Bind(StartButton)
            .To(vm => vm.StartAdventureCommand);

        set.Bind(RushButton)
            .To(vm => vm.RushCommand);

        set.Bind(RushCurrencyLabel)
            .To(vm => vm.RushAmount);

        // The remaining action time is shown through the TimerText converter.
        set.Bind(TimerLabel)
            .To(vm => vm.UserStructureObject.RemainActionTime)
            .WithConversion(Converters.TimerText, null);
        
        // BonusLabel's object is bound through EqualTo with true as parameter, so it follows
        // whether HasBonus is true.
        set.Bind(BonusLabel.gameObject)
			.To(vm => vm.HasBonus)
			.WithConversion(Converters.EqualTo, true);

        set.Apply();

        // Both handlers sit on the selection area: a drop may trigger DropCommand, a click closes.
        UIEventListener.Get(SelectionArea.gameObject).onDrop += OnDrop;
        UIEventListener.Get(SelectionArea.gameObject).onClick += OnClose;

        // Subscriptions fire only on later changes and are disposed with the view.
        AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.UserStructureObject, OnUserStructureObjectChanged));
        AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.CurrentState, OnCurrentStateChanged));
        AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.UpdateSlotGrid, OnSlotGridChanged));
        AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.SlotList, OnSlotListChanged));

        // Grid and slot list are synced now; state is first applied in ViewDidAppear.
        OnSlotGridChanged();
        OnSlotListChanged();
    }

    void OnUserStructureObjectChanged(object sender = null, PropertyChangedEventArgs e = null)
    {
        Title.text = ViewModel.UserStructureObject.StructureName;
        StartButtonLabel.text = ViewModel.UserStructureObject.StructureName;

        // Any name other than "mine", compared case-insensitively through ToLower, gets "Working".
        TimerTitleLabel.text = !ViewModel.UserStructureObject.StructureName.ToLower().Equals("mine") ? "Working" : "Minning"; 
    }

    void OnCurrentStateChanged(object sender = null, PropertyChangedEventArgs e = null)
    {      
        // Start needs all three: Idle state, a non-null SlotList and HasSelectedItem. In
        // Adventure, Start hides and Rush and the timer show; in Reward, both side containers hide
        // and the reward container shows.
        StartButton.gameObject.SetActive(ViewModel.CurrentState == AdventurePanelViewModel.AdventureState.Idle && ViewModel.SlotList != null && ViewModel.HasSelectedItem);
        
        LeftContainer.SetActive(ViewModel.CurrentState != AdventurePanelViewModel.AdventureState.Reward);
        RightContainer.SetActive(ViewModel.CurrentState != AdventurePanelViewModel.AdventureState.Reward);
        RewardContainer.SetActive(ViewModel.CurrentState == AdventurePanelViewModel.AdventureState.Reward);

        RushButton.gameObject.SetActive(ViewModel.CurrentState == AdventurePanelViewModel.AdventureState.Adventure);
        TimerContainer.SetActive(ViewModel.CurrentState == AdventurePanelViewModel.AdventureState.Adventure);
    }

    void OnSlotGridChanged(object sender = null, PropertyChangedEventArgs e = null)
    {
        // Flags the slot, chance and reward grids to lay out again; the recipe list is left out
        // because its cells sit at spots.
        SlotItemList.Grid.repositionNow = true;
        ChanceItemList.Grid.repositionNow = true;
        RewardItemList.Grid.repositionNow = true;
    }

    void OnSlotListChanged(object sender = null, PropertyChangedEventArgs e = null)
    {
        // Outside Idle, the Start button is left as OnCurrentStateChanged set it.
        if (ViewModel.SlotList != null && ViewModel.CurrentState == AdventurePanelViewModel.AdventureState.Idle)
        {
            StartButton.gameObject.SetActive(ViewModel.HasSelectedItem);
        }
    }

    void OnClose(GameObject go)
    {              
        ViewModel.CloseCommand.Execute(null);
    }

    void OnDrop(GameObject self, GameObject target)
    {
        // GetComponentInParent checks the target and its ancestors, so a drop on a recipe
        // element's child still counts; other drops are ignored.
        AdventureRecipeElementView view = target.GetComponentInParent<AdventureRecipeElementView>();
        if (view != null)
        {
            ViewModel.DropCommand.Execute(view.ViewModel);
        }
    }

    /// <summary>
    /// Any tap gesture closes the panel; this handler is subscribed only between ViewDidAppear and
    /// ViewDidDisappear.
    /// </summary>
    void OnGestureEvent(Gesture gesture)
    {
        if (gesture is TapGesture)
        {
            ViewModel.CloseCommand.Execute(null);
        }
    }

    /// <summary>
    /// Kept in a field so the closing callback can kill and clear the sequence.
    /// </summary>
    Sequence _Sequence = null;

    public override void ViewWillAppear(bool animated)
    {
        base.ViewWillAppear(animated);

        OnSlotGridChanged();
        
        _Sequence = DOTween.Sequence();


        // Moves the camera's ideal position over 0.4 s to the structure position minus (2, 0, 3);
        // a structure at (10, 0, 10) gives (8, 0, 7).
        _Sequence.Append(DOTween.To(() => CameraController.Instance.IdealPosition, x => CameraController.Instance.IdealPosition = x, ViewModel.UserStructureObject.Position - new Vector3(2, 0, 3), 0.4f));
        _Sequence.AppendCallback(delegate() 
            {
                _Sequence.Kill();
                _Sequence = null;
            });
            
        _Sequence.Play();

        // Alpha starts at 0 so ViewDidAppear can fade it to 1 over 0.3 s.
        AdventurePanel.alpha = 0;
    }

    public override void ViewDidAppear(bool animated)
    {
        base.ViewDidAppear(animated);

        FingerGestures.OnGestureEvent += OnGestureEvent;
        // These six recognizers are switched back on in ViewDidDisappear; both lists must stay the
        // same.
        CameraController.Instance.GetComponent<DragRecognizer>().UseSendMessage = false;
        CameraController.Instance.GetComponent<HoldPressRecognizer>().UseSendMessage = false;
        CameraController.Instance.GetComponent<LongPressRecognizer>().UseSendMessage = false;
        CameraController.Instance.GetComponent<TapRecognizer>().UseSendMessage = false;
        CameraController.Instance.GetComponent<FingerUpDetector>().UseSendMessage = false;
        CameraController.Instance.GetComponent<FingerDownDetector>().UseSendMessage = false;

        // Applies the current state now that the view is shown, including the Start button's first
        // setting.
        OnCurrentStateChanged();
        DOTween.To(() => AdventurePanel.alpha, x => AdventurePanel.alpha = x, 1, 0.3f);
    }

    public override void ViewWillDisappear(bool animated)
    {
        base.ViewWillDisappear(animated);

        // The fade-out is started but not awaited, so ViewDidDisappear may run before it ends.
        DOTween.To(() => AdventurePanel.alpha, x => AdventurePanel.alpha = x, 0, 0.3f);
    }

    public override void ViewDidDisappear(bool animated)
    {
        base.ViewDidDisappear(animated);

        FingerGestures.OnGestureEvent -= OnGestureEvent;
        CameraController.Instance.GetComponent<DragRecognizer>().UseSendMessage = true;
        CameraController.Instance.GetComponent<HoldPressRecognizer>().UseSendMessage = true;
        CameraController.Instance.GetComponent<LongPressRecognizer>().UseSendMessage = true;
        CameraController.Instance.GetComponent<TapRecognizer>().UseSendMessage = true;
        CameraController.Instance.GetComponent<FingerUpDetector>().UseSendMessage = true;
        CameraController.Instance.GetComponent<FingerDownDetector>().UseSendMessage = true;
    }
}
