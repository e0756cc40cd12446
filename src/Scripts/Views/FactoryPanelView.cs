/*
 * Binds the factory panel's widgets to its view model and reacts to view-model property changes
 * with label updates and DOTween fades and shakes. While the panel is shown, it also moves the
 * game camera. ViewDidLoad sets up the data bindings, widget event listeners and weak property
 * subscriptions. ViewWillAppear moves the camera and hides the panel, and ViewDidAppear fades the
 * panel in, hooks the tap handler and turns off SendMessage delivery on the camera's gesture
 * components. ViewWillDisappear fades the panel out and restores the camera distance, and
 * ViewDidDisappear restores the gesture settings. Drops onto the selection area or the current
 * slot button become view-model drop commands.
 */
using UnityEngine;
using DG.Tweening;
using UIKit;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Unity.Views;
using Cirrious.MvvmCross.Unity.Views;
using EvdaFen.Simulation;
using BrineTor.ViewModels;
using BrineTor.Models;
using Cirrious.CrossCore.WeakSubscription;
using System.ComponentModel;

/// <summary>
/// Factory panel view.
/// </summary>
[MvxUnityView ("Views/UI/FactoryPanelView")]
public class FactoryPanelView : BaseViewController <FactoryPanelViewModel>
{
	// Autolink Properties.
	public UIPanel FactoryPanel;
	public UIButton CloseButton;
	public UICollectionView FactorySlotList;
	public UICollectionView RecipeItemList;
	public UIButton BoostButton;
    public UISprite HeaderIcon;
    public UILabel HeaderLabel;
    public UILabel RatingLabel; 
	public UILabel UserCoinLabel;
	public UILabel UserGemLabel;
	public UIPanel CurrentFactorySlotPanel;
	public UIButton CurrentFactorySlotItemButton;
	public UISprite CurrentFactorySlotItemIcon;
	public UILabel CurrentFactorySlotTimerLabel;
	public UIButton CurrentFactorySlotRushButton;
	public UILabel CurrentFactorySlotRushGemLabel;
	public UILabel CurrentFactorySlotQuantityAndNameLabel;
	public UILabel CraftingLabel;
    public UIWidget SelectionArea;
    public UIWidget BlockArea;
	public GameObject FactoryLightIcon;
	public GameObject FactoryRecipeContainer;
	public UIDragDropRoot DragDropRoot;

	/// <summary>
	/// Camera-move sequence started in ViewWillAppear; the sequence's last callback kills it and
	/// sets this field back to null.
	/// </summary>
	private Sequence _sequence;

    protected override void Awake()
    {
        base.Awake();
    }

	protected override void ViewDidLoad()
	{
		base.ViewDidLoad ();

		// Create MvxBindingSet<TOwner, TSource> instance with owner and view model as sources.
		var bindingSet = this.CreateBindingSet<FactoryPanelView, FactoryPanelViewModel> ();

		// Bind ViewSlotList to FactoryPanelViewModel.SlotList.
		var slotListAdapter = new MvxCollectionViewSource (FactorySlotList);
		// Each collection view gets this controller and an MvxCollectionViewSource as its Source,
		// and the binding set then feeds the view model's list into that source.
		FactorySlotList.ViewController = this;
		FactorySlotList.Source = slotListAdapter;
		bindingSet.Bind (slotListAdapter).To (vm => vm.SlotList);

		// Bind ItemList to FactoryPanelViewModel.RecipeList.
		var itemListAdapter = new MvxCollectionViewSource (RecipeItemList);
		RecipeItemList.ViewController = this;
		RecipeItemList.Source = itemListAdapter;
		bindingSet.Bind (itemListAdapter).To (vm => vm.RecipeList);

		// Bind UserCoinLabel to FactoryPanelViewModel.UserDataObject.UserCoin.
		bindingSet.Bind (UserCoinLabel).To (vm => vm.UserDataObject.UserCoin).WithConversion (Converters.StringFormat, "{0}");

		// Bind UserGemLabel to FactoryPanelViewModel.UserDataObject.UserGem.
		bindingSet.Bind (UserGemLabel).To (vm => vm.UserDataObject.UserGem).WithConversion (Converters.StringFormat, "{0}");

		// Bind CurrentFactorySlotRushButton to FactoryPanelViewModel.FactorySlotRushCommand.
		bindingSet.Bind (CurrentFactorySlotRushButton).To (vm => vm.FactorySlotRushCommand);

		// Bind BoostButton to FactoryPanelViewModel.BoostCommand.
		bindingSet.Bind (BoostButton).To (vm => vm.BoostCommand);

		// Bind CurrentFactorySlotTimerLabel to FactoryPanelViewModel.CurrentUserFactorySlotObject.RemainCraftTime.
		bindingSet.Bind (CurrentFactorySlotTimerLabel).To (vm => vm.CurrentUserFactorySlotObject.RemainCraftTime).WithConversion (Converters.TimerText, null);

		// None of the Bind calls above take effect until Apply runs, so any new binding must be
		// declared before this line.
		bindingSet.Apply ();
        // Bind UI widget events.
        UIEventListener.Get(SelectionArea.gameObject).onDrop += OnDrop;
        UIEventListener.Get(SelectionArea.gameObject).onDragOver += OnDragOver;
        UIEventListener.Get(SelectionArea.gameObject).onDragOut += OnDragOut;
        UIEventListener.Get(SelectionArea.gameObject).onClick += OnClick;
        // The current slot button shares the drop and drag handlers with SelectionArea, so
        // dropping a recipe on either one runs the same DropCommand.
        UIEventListener.Get(CurrentFactorySlotItemButton.gameObject).onDrop += OnDrop;
        UIEventListener.Get(CurrentFactorySlotItemButton.gameObject).onDragOver += OnDragOver;
        UIEventListener.Get(CurrentFactorySlotItemButton.gameObject).onDragOut += OnDragOut;

		// Each WeakSubscribe calls its handler when the named view-model property changes; the
		// returned tokens go to AddDisposable so the subscriptions are released together with the
		// view.
		AddDisposable (ViewModel.WeakSubscribe (() => ViewModel.CurrentUserFactorySlotObject, OnCurrentUserFactorySlotObjectChanged));
		AddDisposable (ViewModel.WeakSubscribe (() => ViewModel.IsCurrentRecipeFlashing, OnFlashChanged));
		AddDisposable (ViewModel.WeakSubscribe (() => ViewModel.IsCrafting, OnCraftChanged));
		AddDisposable (ViewModel.WeakSubscribe (() => ViewModel.UpdateSlotGrid, OnSlotGridChanged));
		AddDisposable (ViewModel.WeakSubscribe (() => ViewModel.RushCurrency, OnRushCurrencyChanged));
		AddDisposable (ViewModel.WeakSubscribe (() => ViewModel.UserStructureObject, OnUserStructureObjectChanged));
		AddDisposable (ViewModel.WeakSubscribe (() => ViewModel.CanBoost, OnCanBoostChanged));
        
        // These two handlers run once now so the slot panel alpha and the slot grid layout match
        // the view model before any change is raised; the structure labels wait for ViewDidAppear.
        OnCraftChanged();
        OnSlotGridChanged();
    }

	// Refresh pay to boost status.
	private void OnCanBoostChanged(object sender = null, PropertyChangedEventArgs e = null)
	{
		// The boost button is visible only while CanBoost is true.
		NGUITools.SetActive (BoostButton.gameObject, ViewModel.CanBoost);
	}

	/// <summary>
	/// Animal-type structures show "Now Eating", move the recipe container to x = 130 and hide the
	/// light icon; other structures show "Now Crafting", x = 77 and the icon. The container keeps
	/// its y and z. Default arguments let ViewDidAppear call this directly.
	/// </summary>
	private void OnUserStructureObjectChanged(object sender = null, PropertyChangedEventArgs e = null)
    {
		HeaderLabel.text = ViewModel.UserStructureObject.StructureName;
        RatingLabel.text = ViewModel.TotalRating.ToString();
		CraftingLabel.text = ViewModel.UserStructureObject.IsAnimalType ? "Now Eating" : "Now Crafting";

        var posX = (!ViewModel.UserStructureObject.IsAnimalType) ? 77f : 130f;
        FactoryRecipeContainer.transform.localPosition =
            new Vector3(posX,
                 FactoryRecipeContainer.transform.localPosition.y,
                 FactoryRecipeContainer.transform.localPosition.z);

		NGUITools.SetActive (FactoryLightIcon, !ViewModel.UserStructureObject.IsAnimalType);
    }

	/// <summary>
	/// Called when [rush currency changed].
	/// </summary>
	/// <param name="sender">Sender.</param>
	/// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
    private void OnRushCurrencyChanged(object sender = null, PropertyChangedEventArgs e = null)
    {
        // The rush cost label shows RushCurrency as plain ToString text.
        CurrentFactorySlotRushGemLabel.text = ViewModel.RushCurrency.ToString();
    }

    // Show crafting.
    private void OnCraftChanged(object sender = null, PropertyChangedEventArgs e = null)
    {
        // The slot panel alpha tweens from its current value to 1 while crafting and to 0
        // otherwise, over 0.3 seconds.
        if (ViewModel.IsCrafting)
        {
            DOTween.To(
                () => CurrentFactorySlotPanel.alpha, 
                (float x) => CurrentFactorySlotPanel.alpha = x, 
                1f, 0.3f);
        }
        else
        {
            DOTween.To(
                () => CurrentFactorySlotPanel.alpha, 
                (float x) => CurrentFactorySlotPanel.alpha = x, 
                0f, 0.3f);
        }
    }

	/// <summary>
	/// Ons the current user factory slot object changed.
	/// </summary>
	/// <param name="sender">Sender.</param>
	/// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
    private void OnCurrentUserFactorySlotObjectChanged(object sender = null, PropertyChangedEventArgs e = null)
    {
        // Clear slot info.
        CurrentFactorySlotQuantityAndNameLabel.text = string.Empty;
        // Label, sprite and rotation are reset first, so a slot without a recipe returns at the
        // next check with an empty, unrotated icon.
        CurrentFactorySlotItemIcon.spriteName = UI_Atlas.None;
        CurrentFactorySlotItemIcon.transform.localRotation = Quaternion.identity;

        if (ViewModel.CurrentUserFactorySlotObject.ItemCraftRecipeObject == null)
        {
            return;
        }

		// Non-animal structures show the recipe's own item icon. Animal structures show the icon
		// of entry [0] from the "craft" requirement list for this recipe id, so that list must
		// have at least one entry.
		CurrentFactorySlotItemIcon.spriteName = ( !ViewModel.UserStructureObject.IsAnimalType ) 
			? ViewModel.CurrentUserFactorySlotObject.ItemCraftRecipeObject.UserItemObject.IconName 
				: ViewModel.UserDataService.GetItemRequirementList ( "craft", ViewModel.CurrentUserFactorySlotObject.ItemCraftRecipeObject.ItemCraftRecipeId, 
					0 ) [ 0 ].UserItemObject.IconName;

        // Setting item icon animation.
        if (!DOTween.IsTweening(CurrentFactorySlotItemIcon))
        {
            // The loop is a 0.5 s rotation shake (strength 10, vibrato 10, randomness 90), then a
            // 2 s pause, repeated forever. Its id is the icon, so IsTweening stops a second loop
            // from stacking on repeated slot changes. The flash tween uses the same id, so no
            // shake starts while the icon is flashing.
            var mySequence = DOTween.Sequence();
            mySequence.Append(CurrentFactorySlotItemIcon.transform.DOShakeRotation (0.5f, 10.0f, 10, 90.0f));
            mySequence.AppendInterval(2.0f);
            mySequence.SetId(CurrentFactorySlotItemIcon).SetLoops(-1).Play();
        }
    }

    // Flashing.
    private void OnFlashChanged(object sender = null, PropertyChangedEventArgs e = null)
    {
        // Flashing yoyos the icon alpha between its current value and 0 every 0.5 s with OutQuad
        // easing. Stopping kills every tween whose id is the icon, including the shake loop, and
        // puts alpha back to 1. The shake then restarts only on the next slot change.
        if (ViewModel.IsCurrentRecipeFlashing)
        {
            DOTween.To(
                () => CurrentFactorySlotItemIcon.alpha, 
                (float x) => CurrentFactorySlotItemIcon.alpha = x, 
                0f, 0.5f)
                .SetLoops(-1, LoopType.Yoyo)
                .SetEase(Ease.OutQuad)
                .SetId(CurrentFactorySlotItemIcon);
        }
        else
        {
            DOTween.Kill(CurrentFactorySlotItemIcon);
            CurrentFactorySlotItemIcon.alpha = 1f;
        }
    }

    /// <summary>
    /// Registered only between ViewDidAppear and ViewDidDisappear; any tap gesture in that time
    /// runs CloseCommand.
    /// </summary>
    private void OnGestureEvent(Gesture gesture)
    {
        if (gesture is TapGesture)
        {
            ViewModel.CloseCommand.Execute(null);
        }
    }

	/// <summary>
	/// Destroys every child under DragDropRoot and logs each one, so drag items left over from an
	/// interrupted drag do not carry into the next show or hide. Unity defers Destroy to the end of
	/// the frame, so destroying while iterating the children does not break the loop.
	/// </summary>
	private void MakeSureKillAllDragItems()
	{
		// Make sure kill all drag items.
		if (DragDropRoot != null)
		{
			foreach(Transform child in DragDropRoot.transform)
			{
				//child is your child transform
				Debug.LogWarning("Killed extra item: " + child.gameObject.name);
				Destroy(child.gameObject);
			}
		}
	}

    public override void ViewWillAppear (bool animated)
    {
        base.ViewWillAppear (animated);

		MakeSureKillAllDragItems ();

        // Camera focused.
		if ( ViewModel.UserStructureObject != null &&  ViewModel.UserStructureObject.IsAnimalType)
        {
			// Animal structures save the current distance for ViewWillDisappear, then zoom to 120
			// over 0.4 s and aim at the structure minus (2, 0, 2). For a structure at (10, 0, 20)
			// the camera moves to (8, 0, 18). Setting alpha to 0 makes ViewDidAppear's fade start
			// from hidden.
			CameraController.Instance.SetLastDistance(CameraController.Instance.IdealDistance);

            DOTween.To(
                () => CameraController.Instance.IdealDistance, 
                x => CameraController.Instance.IdealDistance = x, 
                120f, 0.4f)
                .SetEase(Ease.OutCubic)
                .OnUpdate(() => { });

            _sequence = DOTween.Sequence();
            _sequence.Append(DOTween.To(
                () => CameraController.Instance.IdealPosition, 
                x => CameraController.Instance.IdealPosition = x, 
                ViewModel.UserStructureObject.Position - new Vector3(2, 0, 2), 0.4f));
            // Runs after the 0.4 s move finishes, killing the sequence and clearing the field.
            _sequence.AppendCallback(() =>
            {
                _sequence.Kill();
                _sequence = null;
            }); 
            _sequence.Play();
            FactoryPanel.alpha = 0f;
        }
        else
        {
            // Other structures keep the current camera distance and only move the target to the
            // structure minus (3, 0, 3), for example (7, 0, 17) for a structure at (10, 0, 20).
            _sequence = DOTween.Sequence();
            _sequence.Append(
                DOTween.To(
                    () => CameraController.Instance.IdealPosition, 
                    x => CameraController.Instance.IdealPosition = x, 
                    ViewModel.UserStructureObject.Position - new Vector3(3, 0, 3), 0.4f));
            _sequence.AppendCallback(() =>
            {
                _sequence.Kill();
                _sequence = null;
            });
            _sequence.Play();
            FactoryPanel.alpha = 0f;
        }


    }

    public override void ViewDidAppear (bool animated)
    {
        base.ViewDidAppear (animated);

		MakeSureKillAllDragItems ();

        // Re-run here so the header, rating and slot panel alpha match the view model at the
        // moment the panel appears.
        OnUserStructureObjectChanged();
        OnCraftChanged();

        DOTween.To(
            () => FactoryPanel.alpha, 
            x => FactoryPanel.alpha = x, 
            1f, 0.3f);

        // While the panel is open, taps go to OnGestureEvent and SendMessage is off on these six
        // camera components. ViewDidDisappear turns all six back on, so the two lists must stay
        // matched.
        FingerGestures.OnGestureEvent += OnGestureEvent;
        CameraController.Instance.GetComponent<DragRecognizer>().UseSendMessage = false;
		CameraController.Instance.GetComponent<HoldPressRecognizer>().UseSendMessage = false;
		CameraController.Instance.GetComponent<LongPressRecognizer>().UseSendMessage = false;
		CameraController.Instance.GetComponent<TapRecognizer>().UseSendMessage = false;
		CameraController.Instance.GetComponent<FingerUpDetector>().UseSendMessage = false;
		CameraController.Instance.GetComponent<FingerDownDetector>().UseSendMessage = false;

		// Tutorial
		if (ViewModel.UserDataService.IsTutorialStarted ("OpenFactory1"))
		{
			// Finishing the OpenFactory1 step is followed by CheckStartTutorial; the
			// OpenFeedMaker1 branch finishes its step without that check.
			ViewModel.UserDataService.FinishTutorial ("OpenFactory1");

			ViewModel.UserDataService.CheckStartTutorial();
		}
		else if (ViewModel.UserDataService.IsTutorialStarted ("OpenFeedMaker1")) 
		{
			ViewModel.UserDataService.FinishTutorial ("OpenFeedMaker1");
		}
        // The recipe grid is repositioned after the appear refreshes above.
        RecipeItemList.Grid.Reposition();
    }

    public override void ViewWillDisappear (bool animated)
    {
        base.ViewWillDisappear (animated);

		MakeSureKillAllDragItems ();

        DOTween.To(
            () => FactoryPanel.alpha, 
            x => FactoryPanel.alpha = x, 
            0f, 0.3f);

		// Only animal structures changed the distance in ViewWillAppear, so only they tween back.
		// LastDistance is read as the end value when the tween is created, so clearing it to 0
		// right after does not change the target.
		if (ViewModel.UserStructureObject.IsAnimalType)
        {
            DOTween.To(
                () => CameraController.Instance.IdealDistance,
                x => CameraController.Instance.IdealDistance = x,
                CameraController.Instance.LastDistance, 0.4f);
			CameraController.Instance.SetLastDistance(0);
        }
    }

    public override void ViewDidDisappear (bool animated)
    {
        base.ViewDidDisappear (animated);

		// Undoes the handler and the six SendMessage changes made in ViewDidAppear.
		FingerGestures.OnGestureEvent -= OnGestureEvent;
		CameraController.Instance.GetComponent<DragRecognizer>().UseSendMessage = true;
		CameraController.Instance.GetComponent<HoldPressRecognizer>().UseSendMessage = true;
		CameraController.Instance.GetComponent<LongPressRecognizer>().UseSendMessage = true;
		CameraController.Instance.GetComponent<TapRecognizer>().UseSendMessage = true;
		CameraController.Instance.GetComponent<FingerUpDetector>().UseSendMessage = true;
		CameraController.Instance.GetComponent<FingerDownDetector>().UseSendMessage = true;
    }

    private void OnSlotGridChanged(object sender = null, PropertyChangedEventArgs e = null)
    {
        // Turning the grid on with repositionNow makes NGUI re-lay out the slot list on its next
        // update.
        FactorySlotList.Grid.enabled = true;
        FactorySlotList.Grid.repositionNow = true;
    }

    private void OnDrop(GameObject self, GameObject target)
    {
        // GetComponentInParent also checks the target's parents, so a drop on any child of a
        // recipe element still finds that element. Drops on anything else are ignored.
        var targetView = target.GetComponentInParent<ItemCraftRecipeElementView>();

        if (targetView != null)
        {
            ViewModel.DropCommand.Execute(targetView.ViewModel);
        }
    }

    private void OnDragOver(GameObject go)
    {
        // Drag over and drag out send no parameter, so the view model learns only that a drag
        // entered or left a target.
        ViewModel.DragOverCommand.Execute(null);
    }

    private void OnDragOut(GameObject go)
    {
        ViewModel.DragOutCommand.Execute(null);
    }

    private void OnClick(GameObject go)
    {
    }
}
