/*
 * Drives the build panel UI from its view model: the item list, the category toggles, the "new
 * item" badges, the coin and gem labels, and the Special sub-tab strip. ViewDidLoad sets up the
 * bindings and the property subscriptions, so every later handler depends on it having run first.
 * A toggle click asks the view model to load a category, and the resulting SelectedType change
 * syncs the title, the toggle states, the sub-tab visibility and the panel height. While the panel
 * is visible it takes over tap gestures from the camera, and it advances tutorial steps when the
 * list is first dragged; ViewDidDisappear undoes both.
 */
using System;
using UnityEngine;
using Cirrious.MvvmCross.Unity.Views;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Unity.Views;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.CrossCore.WeakSubscription;
using EvdaFen;
using BrineTor.Messages;
using DG.Tweening;
using EvdaFen.Simulation;


[MvxUnityView("Views/UI/BuildPanelView")]
public class BuildPanelView : BaseCollectionViewController<BuildPanelViewModel>
{
	/// <summary>
	/// Name of the last selected category. OnSelectButtonClick compares it to the clicked toggle's
	/// object name so the bounce animation plays only when the choice changes, and
	/// OnSelectedTypeChanged resets it from the view model.
	/// </summary>
	string SelectedToggle = string.Empty;
	
	private DG.Tweening.Tweener _tweenAnimalCount;
	private DG.Tweening.Tweener _tweenResourceCount;
	private DG.Tweening.Tweener _tweenStructureCount;
	private DG.Tweening.Tweener _tweenServingSpotCount;
	private DG.Tweening.Tweener _tweenSpecialCount;
	
	private float maxDuration = 2f;
	
	public MvxCollectionViewSource	Source;
	
    public UIScrollView				DragPanel;
	public UILabel					TitleLabel;
	
	public UILabel					UserCoinLabel;
	public UILabel					UserGemLabel;
	
	//Select
	public UIToggle 				AnimalToggle;
	public UIToggle 				ResourceToggle;
	public UIToggle 				StructureToggle;
	public UIToggle 				ServingSpotToggle;
	public UIToggle 				SpecialToggle;
	public UIToggle 				DecorationToggle;
	
	//NewCount
	public GameObject AnimalNewCountContainer;
	public GameObject ResourceNewCountContainer;
	public GameObject StructureNewCountContainer;
	public GameObject ServingSpotNewCountContainer;
	public GameObject SpecialNewCountContainer;
	public GameObject DecorationNewCountContainer;
	
	public UILabel AnimalNewCountLabel;
	public UILabel ResourceNewCountLabel;
	public UILabel StructureNewCountLabel;
	public UILabel ServingSpotNewCountLabel;
	public UILabel SpecialNewCountLabel;
	public UILabel DecorationNewCountLabel;
	
	public Transform	SubTabContainer;
	public UIGrid		SubGrid;
	public UIGrid		SubItemGrid;
	public UIButton		NextButton;
	public UIButton		PreviousButton;
	public BuildPanelSubTab	BuildPanelSubTab;
	
	public float		OriginalItemPanelHeight;
	public float		OriginalItemPanelOffsetY;
	/// <summary>
	/// Makes ShiftPanel apply its 70-unit shrink only once, so two Special selections in a row do
	/// not shrink the panel by 140.
	/// </summary>
	bool HasShifted = false;
	
    protected override void ViewDidLoad()
    {
        base.ViewDidLoad();
 
		var bindings = this.CreateBindingSet<BuildPanelView, BuildPanelViewModel>();
		
		
		// Rows of the collection view are created from the view model's List through this source.
		Source = new MvxCollectionViewSource(CollectionView);
		CollectionView.Source = Source;
		bindings.Bind(Source).To(vm => vm.List);
        
		
		
		bindings.Bind( NextButton )
					.To( vm => vm.NextSubTabCommand );
		bindings.Bind( PreviousButton )
					.To( vm => vm.PreviousSubTabCommand );
		
		// The "{0}" format turns the numeric coin and gem values into label text.
		bindings.Bind( UserCoinLabel )
					.To( vm => vm.UserDataObject.UserCoin)
					.WithConversion( Converters.StringFormat, "{0}"  );
		bindings.Bind( UserGemLabel )
					.To( vm => vm.UserDataObject.UserGem)
					.WithConversion( Converters.StringFormat, "{0}"  );
		
		
		
		// The NotEqualTo 0 conversion shows a badge container only when its category has a nonzero
		// new count.
		bindings.Bind( AnimalNewCountContainer )
					.To( vm => vm.AnimalNewCount )
					.WithConversion( Converters.NotEqualTo, 0 );
		bindings.Bind( ResourceNewCountContainer )
					.To( vm => vm.ResourceNewCount )
					.WithConversion( Converters.NotEqualTo, 0 );
		bindings.Bind( StructureNewCountContainer )
					.To( vm => vm.StructureNewCount )
					.WithConversion( Converters.NotEqualTo, 0 );
		bindings.Bind( ServingSpotNewCountContainer )
					.To( vm => vm.ServingSpotNewCount )
					.WithConversion( Converters.NotEqualTo, 0 );
		bindings.Bind( SpecialNewCountContainer )
					.To( vm => vm.SpecialNewCount )
					.WithConversion( Converters.NotEqualTo, 0 );
		bindings.Bind( DecorationNewCountContainer )
					.To( vm => vm.DecorationNewCount )
					.WithConversion( Converters.NotEqualTo, 0 );
		
		
		bindings.Bind( AnimalNewCountLabel )
					.To( vm => vm.AnimalNewCount );
		bindings.Bind( ResourceNewCountLabel )
					.To( vm => vm.ResourceNewCount );
		bindings.Bind( StructureNewCountLabel )
					.To( vm => vm.StructureNewCount );
		bindings.Bind( ServingSpotNewCountLabel )
					.To( vm => vm.ServingSpotNewCount );
		bindings.Bind( SpecialNewCountLabel )
					.To( vm => vm.SpecialNewCount );
		bindings.Bind( DecorationNewCountLabel )
					.To( vm => vm.DecorationNewCount );
		
		
		
		bindings.Apply();
		
        // Weak subscriptions are registered as disposables, so they are released together with the
        // view.
        AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.ForceReload, OnForceReloadChanged));
		AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.SelectedType, OnSelectedTypeChanged));
		AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.TargetType, OnTargetTypeChanged));
		AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.CurrentSubTabIndex, OnSubTabChanged));
		
		UIEventListener.Get(AnimalToggle.gameObject).onClick	+= OnSelectButtonClick;
		UIEventListener.Get(ResourceToggle.gameObject).onClick	+= OnSelectButtonClick;
		UIEventListener.Get(StructureToggle.gameObject).onClick	+= OnSelectButtonClick;
		UIEventListener.Get(ServingSpotToggle.gameObject).onClick	+= OnSelectButtonClick;
		UIEventListener.Get(SpecialToggle.gameObject).onClick	+= OnSelectButtonClick;
		UIEventListener.Get(DecorationToggle.gameObject).onClick	+= OnSelectButtonClick;
		
		
		
		// Records the clip size and offset from the panel as it is at load.
		OriginalItemPanelHeight = DragPanel.panel.height;
		OriginalItemPanelOffsetY = DragPanel.panel.clipOffset.y;
		
		// Needs SubTabList to already hold an entry at CurrentSubTabIndex when the view loads.
		BuildPanelSubTab = new BuildPanelSubTab( ViewModel.SubTabList[ViewModel.CurrentSubTabIndex], SubItemGrid );
    }
	
	void OnSubTabChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		
	}
	
	/// <summary>
	/// Scrolls the list to the first item that already has a status object of the target kind. It
	/// counts leading elements whose CharacterStatusObject (or StructureStatusObject) is null and
	/// stops at the first non-null one. For any other target type nothing is counted and the panel
	/// springs to the grid's start.
	/// </summary>
	void OnTargetTypeChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		if ( ViewModel.TargetType == BuildPanelViewModel.TargetItemType.None)
			return;
		
		int count = 0;
		foreach ( BuildElementViewModel vm in ViewModel.List ) {
			if ( ViewModel.TargetType == BuildPanelViewModel.TargetItemType.Character ) {
				if ( vm.CharacterStatusObject == null ) {
					count++;
					continue;
				}
				else {
					break;
				}
			}
			else if ( ViewModel.TargetType == BuildPanelViewModel.TargetItemType.Structure ) {
				if ( vm.StructureStatusObject == null ) {
					count++;
					continue;
				}
				else {
					break;
				}
			}
		}
		
		// The target Y is count × cellHeight minus the grid's local Y. For example, 3 skipped rows
		// with cellHeight 100 and grid Y -20 give 3×100 + 20 = 320, reached by a spring with
		// strength 8.
		SpringPanel.Begin( DragPanel.gameObject,  
							new Vector3(
			            DragPanel.transform.localPosition.x,
			            count * CollectionView.Grid.cellHeight - CollectionView.Grid.transform.localPosition.y,
		                DragPanel.transform.localPosition.z), 8f);
	}
	
	
	/// <summary>
	/// Any tap closes the panel. The handler is attached only between ViewDidAppear and
	/// ViewDidDisappear.
	/// </summary>
	void OnGestureEvent( Gesture gesture )
	{
		if ( gesture is TapGesture ) {
			ViewModel.CloseCommand.Execute(null);
			
		}
	}
	
	public override void ViewWillAppear( bool animated )
	{
		base.ViewWillAppear(animated);
		ResourceToggle.startsActive = true;
		// The handlers are called directly with their default null arguments, so the title,
		// toggles and grid are resynced on every show, not only when a property changes.
		Publish(new RemovePreBuildStructureMessage(this));
		OnForceReloadChanged();
		OnSelectedTypeChanged();
		
	}
	
	public override void ViewDidAppear( bool animated )
	{
		base.ViewDidAppear(animated);
		FingerGestures.OnGestureEvent += OnGestureEvent;
		// Stops the camera's press and finger recognizers from broadcasting through SendMessage
		// while the panel is open. ViewDidDisappear switches them back on.
		CameraController.Instance.GetComponent<HoldPressRecognizer>().UseSendMessage = false;
		CameraController.Instance.GetComponent<LongPressRecognizer>().UseSendMessage = false;
		CameraController.Instance.GetComponent<FingerUpDetector>().UseSendMessage = false;
		CameraController.Instance.GetComponent<FingerDownDetector>().UseSendMessage = false;
		// Only one tutorial branch runs, checked in order. First, if the opening build-panel
		// tutorial is unfinished, dragging is locked. Next come the chicken-panel step, with
		// dragging also locked and finished on drag start, and then the serving-spot steps. In
		// every other case dragging is allowed.
		if(!ViewModel.UserDataService.IsTutorialFinished("BuildPanel1"))
		{
			DragPanel.enabled = false;
			ViewModel.UserDataService.CheckStartTutorial(null);
			ViewModel.LogTutorialStatistic();
		}
		else if(ViewModel.UserDataService.IsTutorialFinished("BuildChickenButton1") &&
			!ViewModel.UserDataService.IsTutorialStarted("BuildChickenPanel1") && 
			!ViewModel.UserDataService.IsTutorialFinished("BuildChickenPanel1"))
		{
			DragPanel.enabled = false;
			ViewModel.UserDataService.CheckStartTutorial("BuildChickenPanel1");
			//Tapping on the [Chicken] animal item
			DragPanel.onDragStarted += FinishBuildChickenPanel;
		}
		else if(ViewModel.UserDataService.IsTutorialFinished("BuildServingSpotButton1") && 
				!ViewModel.UserDataService.IsTutorialStarted("BuildServingSpotPanel1") && 
				!ViewModel.UserDataService.IsTutorialFinished("BuildServingSpotPanel1"))
		{
			DragPanel.enabled = true;
			// If the Serving Spot tab is not yet selected, the tab step starts and a drag later
			// chains on to the panel step. If it is already selected, the tab step is finished at
			// once and the panel step starts.
			if(ViewModel.SelectedType != BuildPanelViewModel.BuildSelectType.ServingSpot)
			{
				ViewModel.UserDataService.CheckStartTutorial("BuildServingSpotTab1");
				//Tapping on the [Serving Spot] tab.
				DragPanel.onDragStarted += FinishServingSpotTab;
			}
			else
			{
				ViewModel.UserDataService.FinishTutorial("BuildServingSpotTab1");
				ViewModel.UserDataService.CheckStartTutorial("BuildServingSpotPanel1");
				//Scrolling to the top of the serving spot panel.
				DragPanel.onDragStarted += FinishServingSpotPanel;
			}
		}
		else
		{
			DragPanel.enabled = true;
		}
	}
	
	/// <summary>
	/// Each Finish helper acts only if its step has started, so calling them from several places
	/// does nothing when the step is inactive.
	/// </summary>
	private void FinishBuildChickenPanel()
	{
		if(ViewModel.UserDataService.IsTutorialStarted("BuildChickenPanel1"))
		{
			ViewModel.UserDataService.FinishTutorial("BuildChickenPanel1");
		}
	}
	private void FinishServingSpotTab()
	{
		if(ViewModel.UserDataService.IsTutorialStarted("BuildServingSpotTab1"))
		{
			ViewModel.UserDataService.FinishTutorial("BuildServingSpotTab1");
			ViewModel.UserDataService.CheckStartTutorial("BuildServingSpotPanel1");
			// Swaps handlers so the next drag start finishes the panel step instead of repeating
			// the tab step.
			DragPanel.onDragStarted -= FinishServingSpotTab;
			DragPanel.onDragStarted += FinishServingSpotPanel;
		}
	}
	private void FinishServingSpotPanel()
	{
		if(ViewModel.UserDataService.IsTutorialStarted("BuildServingSpotPanel1"))
		{
			ViewModel.UserDataService.FinishTutorial("BuildServingSpotPanel1");
		}
	}
	
	public override void ViewDidDisappear( bool animated )
	{
		// Removing a handler that was never added leaves the delegate unchanged, so all three can
		// be removed whatever branch ViewDidAppear took.
		base.ViewDidDisappear(animated);
		//Tapping on the [Chicken] animal item
		DragPanel.onDragStarted -= FinishBuildChickenPanel;
		//Tapping on the [Serving Spot] tab.
		DragPanel.onDragStarted -= FinishServingSpotTab;
		//Scrolling to the top of the serving spot panel.
		DragPanel.onDragStarted -= FinishServingSpotPanel;
		FingerGestures.OnGestureEvent -= OnGestureEvent;
		CameraController.Instance.GetComponent<HoldPressRecognizer>().UseSendMessage = true;
		CameraController.Instance.GetComponent<LongPressRecognizer>().UseSendMessage = true;
		CameraController.Instance.GetComponent<FingerUpDetector>().UseSendMessage = true;
		CameraController.Instance.GetComponent<FingerDownDetector>().UseSendMessage = true;
	}
	
	
    /// <summary>
    /// Repositions the first UIGrid found under the drag panel and scrolls back to the top, then
    /// clears the flag. Clearing it fires this handler again, which then exits because the flag is
    /// false. If no grid is found, ForceReload stays true.
    /// </summary>
    void OnForceReloadChanged(object sender = null, System.ComponentModel.PropertyChangedEventArgs e = null)
    {
		if (ViewModel.ForceReload == true)
		{
			UIGrid grid = DragPanel.GetComponentInChildren<UIGrid>();
			if (grid != null)
			{
				grid.Reposition();
				DragPanel.ResetPosition();
				ViewModel.ForceReload = false;
			}
		}
    }
	
	void OnSelectButtonClick( GameObject go )
	{
		// Maps the clicked toggle's object name to a category by substring. The checks run in this
		// order and the first match wins.
		if ( go.name.Contains("Animal") )
			ViewModel.LoadListCommand.Execute( BuildPanelViewModel.BuildSelectType.Animal );
		else if ( go.name.Contains("Resource") )
			ViewModel.LoadListCommand.Execute( BuildPanelViewModel.BuildSelectType.Resource );
		else if ( go.name.Contains("Structure") )
			ViewModel.LoadListCommand.Execute( BuildPanelViewModel.BuildSelectType.Structure );
		else if ( go.name.Contains("ServingSpot") )
			ViewModel.LoadListCommand.Execute( BuildPanelViewModel.BuildSelectType.ServingSpot );
		else if ( go.name.Contains("Special") )
			ViewModel.LoadListCommand.Execute( BuildPanelViewModel.BuildSelectType.Special );
		else if ( go.name.Contains("Decoration") )
			ViewModel.LoadListCommand.Execute( BuildPanelViewModel.BuildSelectType.Decoration );
		
		if (!SelectedToggle.Equals(go.name))
		{
			for(int i = 0; i < go.transform.childCount; i++)
			{
				Transform child = go.transform.GetChild(i);
				// Rewinding and killing any earlier tween first makes the new one start from the
				// resting scale instead of stacking on a half-played bounce.
				child.DORewind();
				child.DOKill();
				// Widens X by 0.1 over 0.2 s with 4 yoyo loops, so the toggle grows and shrinks
				// twice and ends at its original width.
				child.DOScaleX(child.localScale.x + 0.1f, 0.2f).SetLoops(4, DG.Tweening.LoopType.Yoyo).SetId(child);
			}
		}
		SelectedToggle = go.name;
		
		// Sub-tabs are shown right away for a "Special" toggle; OnSelectedTypeChanged sets the
		// same visibility again from the view model's type.
		SubTabContainer.gameObject.SetActive( go.name.Contains("Special") );
		
		SubGrid.repositionNow = true;
		
	}
	
	/// <summary>
	/// Syncs the view to the view model's SelectedType. All Special sub-types share the "Special"
	/// name and title.
	/// </summary>
	void OnSelectedTypeChanged(object sender = null, System.ComponentModel.PropertyChangedEventArgs e = null)
	{
		switch (ViewModel.SelectedType) {
			case BuildPanelViewModel.BuildSelectType.Animal:{
				SelectedToggle = "Animal";
				TitleLabel.text = "Animals";
			}
				break;
			case BuildPanelViewModel.BuildSelectType.Resource:{
				SelectedToggle = "Resource";
				TitleLabel.text = "Crops";
			}
				break;
			case BuildPanelViewModel.BuildSelectType.Structure:{
				SelectedToggle = "Structure";
				TitleLabel.text = "Workshops";
			}
				break;
			case BuildPanelViewModel.BuildSelectType.ServingSpot:{
				SelectedToggle = "ServingSpot";
				TitleLabel.text = "Serving Spots";
			}
				break;
			case BuildPanelViewModel.BuildSelectType.Special:
			case BuildPanelViewModel.BuildSelectType.SpecialAnimal:
			case BuildPanelViewModel.BuildSelectType.SpecialWorker:
			case BuildPanelViewModel.BuildSelectType.SpecialPet:
			case BuildPanelViewModel.BuildSelectType.SpecialOther:
			{
				SelectedToggle = "Special";
				TitleLabel.text = "Specials";
			}
				break;
			case BuildPanelViewModel.BuildSelectType.Decoration:{
				SelectedToggle = "Decoration";
				TitleLabel.text = "Decorations";
			}
				break;
			
			default:
				break;
		}

		AnimalToggle.value		= ViewModel.SelectedType == BuildPanelViewModel.BuildSelectType.Animal;
		ResourceToggle.value	= ViewModel.SelectedType == BuildPanelViewModel.BuildSelectType.Resource;
		StructureToggle.value	= ViewModel.SelectedType == BuildPanelViewModel.BuildSelectType.Structure;
		ServingSpotToggle.value	= ViewModel.SelectedType == BuildPanelViewModel.BuildSelectType.ServingSpot;
		// SpecialToggle is set only for the plain Special type, so when a Special sub-type is
		// selected every toggle here is set false.
		SpecialToggle.value		= ViewModel.SelectedType == BuildPanelViewModel.BuildSelectType.Special;
		DecorationToggle.value	= ViewModel.SelectedType == BuildPanelViewModel.BuildSelectType.Decoration;

		// Selecting any category counts as progress for the chicken step. Landing on Serving Spot
		// completes the tab step, and any other type tries to finish the serving-spot panel step.
		FinishBuildChickenPanel();
		if(ViewModel.SelectedType == BuildPanelViewModel.BuildSelectType.ServingSpot)
		{
			FinishServingSpotTab();
		}
		else
		{
			FinishServingSpotPanel();
		}
		
		SubTabContainer.gameObject.SetActive( ViewModel.SelectedType == BuildPanelViewModel.BuildSelectType.Special
				|| ViewModel.SelectedType == BuildPanelViewModel.BuildSelectType.SpecialAnimal
				|| ViewModel.SelectedType == BuildPanelViewModel.BuildSelectType.SpecialWorker
				|| ViewModel.SelectedType == BuildPanelViewModel.BuildSelectType.SpecialPet
				|| ViewModel.SelectedType == BuildPanelViewModel.BuildSelectType.SpecialOther );
		
		
		// When sub-tabs are visible, the sub-tab helper is refreshed for the current index and the
		// list panel is shrunk to make room.
		if ( SubTabContainer.gameObject.activeSelf ) {
			BuildPanelSubTab.UpdateSubTabObject( ViewModel.SubTabList[ViewModel.CurrentSubTabIndex]);
			ShiftPanel( true );
		}
		else {
			ShiftPanel( false );
		}
		SubGrid.repositionNow = true;
		DragPanel.ResetPosition();
	}
	
	/// <summary>
	/// Shrinks the clip panel by 70 and moves the clip offset by 35, half of that, and reverses
	/// exactly when unshifting. For example, height 500 and offset 0 become 430 and 35, and
	/// unshifting returns them to 500 and 0.
	/// </summary>
	void ShiftPanel( bool isShift )
	{
		if ( isShift ) {
			if ( !HasShifted ) {
				DragPanel.panel.SetRect( 0, 0, DragPanel.panel.width, DragPanel.panel.height - 70 );
				DragPanel.panel.clipOffset = new Vector2(0, DragPanel.panel.clipOffset.y + 35);
				HasShifted = true;
			}
		}
		else {
			if ( HasShifted ) {
				DragPanel.panel.SetRect( 0, 0, DragPanel.panel.width, DragPanel.panel.height + 70 );
				DragPanel.panel.clipOffset = new Vector2(0, DragPanel.panel.clipOffset.y - 35);
				HasShifted = false;
			}
		}
	}
}
