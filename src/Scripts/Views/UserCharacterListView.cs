/*
 * Binds the user's character list to a collection view whose cells are character views in the
 * world, and shows overlay popovers and info views for them. UserCharacterListView binds the
 * source to the view model's list, current item and selection command, reports loading progress as
 * ProgressMessage, and runs OnListCompletedCommand once loading completes. UserCharacterSource
 * picks a cell template from the item's type name, spawns a popover from a world overlay pool when
 * a cell is displayed and despawns it when display ends, and spawns an info view for a highlighted
 * item. Camera taps away from any character clear the highlights.
 */
using System;
using Cirrious.MvvmCross.Unity.Views;
using BrineTor.Messages;
using Cirrious.MvvmCross.Binding.Unity.Views;
using Cirrious.MvvmCross.Binding.BindingContext;
using PathologicalGames;
using Cirrious.MvvmCross.Binding.Unity;
using Cirrious.CrossCore.Core;
using System.ComponentModel;
using UIKit;

[MvxUnityView("Views/World/Character/UserCharacterListView")]
public class UserCharacterListView : BaseCollectionViewController<UserCharacterListViewModel>
{
	/// <summary>
	/// Created in ViewDidLoad and null before it.
	/// </summary>
	public UserCharacterSource Source;

	public UserCharacterListView ()
	{

	}

	/// <summary>
	/// Source must exist and be set on CollectionView before the bindings are applied; the progress
	/// handlers are attached before Apply so loading progress triggered by binding the list is
	/// reported.
	/// </summary>
	protected override void ViewDidLoad ()
	{
		base.ViewDidLoad ();

		var set = this.CreateBindingSet<UserCharacterListView, UserCharacterListViewModel>();
		Source = new UserCharacterSource (CollectionView);
		CollectionView.AllowsSelection = true;
		CollectionView.Source = Source;

		CollectionView.ProgressChanged += OnCollectionView_ProgressChanged;
		CollectionView.ProgressCompleted += OnCollectionView_ProgressCompleted;
		set.Bind(Source).To(vm => vm.List);
		set.Bind(Source).For(s => s.SelectedItem).To(vm => vm.Current);
		set.Bind(Source).For(s => s.SelectionChangedCommand).To(vm => vm.SelectionChangedCommand);
		set.Apply();

		// With an empty list, completion is invoked directly at 100 percent so the final message
		// and OnListCompletedCommand still happen.
		if (ViewModel.List.Count == 0) {
			OnCollectionView_ProgressCompleted (this, new ProgressChangedEventArgs (100, null));
		}

		// Gesture handler
		MonoSingleton<EvdaFen.Simulation.CameraController>.Instance.Tap += OnCameraTap;
	}

	private void OnCollectionView_ProgressChanged (object sender, ProgressChangedEventArgs e)
	{
		// Percent becomes a fraction, so 50 is published as 0.5.
		PublishProgress ((float)e.ProgressPercentage / 100f);
	}

	/// <summary>
	/// Publishes under the fixed process name "UserCharacterList"; in this class overAll is true
	/// only for the completion message.
	/// </summary>
	private void PublishProgress (float progress, bool overAll = false)
	{
		string process = "UserCharacterList";
		var message = new ProgressMessage (this) {
			Process = process,
			Progress = progress,
			OverAll = overAll
		};

		Publish (message);
	}

	private void OnCollectionView_ProgressCompleted (object sender, ProgressChangedEventArgs e)
	{
		// Both handlers are detached first, so a repeated completion event does not publish or run
		// the command twice.
		CollectionView.ProgressChanged -= OnCollectionView_ProgressChanged;
		CollectionView.ProgressCompleted -= OnCollectionView_ProgressCompleted;

		// Done!
		PublishProgress (1.0f, true);

		ViewModel.OnListCompletedCommand.Execute (null);
	}

	protected override void Dispose (bool disposing)
	{
		// The tap handler is removed only when IsInitialized reports the camera controller
		// singleton exists; the progress handlers are removed again in case completion never ran.
		if (disposing) {
			// Remove gesture handler
			if (MonoSingleton<EvdaFen.Simulation.CameraController>.IsInitialized) {
				MonoSingleton<EvdaFen.Simulation.CameraController>.Instance.Tap -= OnCameraTap;
			}
			CollectionView.ProgressChanged -= OnCollectionView_ProgressChanged;
			CollectionView.ProgressCompleted -= OnCollectionView_ProgressCompleted;
		}

		base.Dispose (disposing);
	}

	private void OnFingerTap (TapGesture gesture)
	{
		var selection = gesture.Selection;
		if (selection == null) {
			return;
		}

		var cell = selection.GetComponentInParent<UIKit.UICollectionViewCell>();
		if (cell == null) {
			return;
		}

		if (cell.Selected) {
			return;
		}

		var indexPath = CollectionView.IndexPathForCell(cell);
		if (indexPath != null && CollectionView.AllowsSelection) {
			if (CanPerformAction(CollectionView, null, indexPath, this)) {
				PerformAction(CollectionView, null, indexPath, this);
			} else {
				foreach (var index in CollectionView.IndexPathsForHighlightedItems) {
					if (!indexPath.Equals(index)) {
						CollectionView.UnhighlightItem(index, true, true, false);
					}
				}

				if (cell.Highlighted) {
					CollectionView.UnhighlightItem(indexPath, true, true, false);
				} else {
					CollectionView.HighlightItem(indexPath, true, UnityEngine.Vector2.zero, true);
				}
			}
		}
	}

	/// <summary>
	/// Clears every highlight when the tap hit nothing or hit an object with no CharacterView
	/// parent; taps on characters keep them.
	/// </summary>
	private void OnCameraTap (Gesture gesture)
	{
		// Unhighlight
		if (gesture.Selection == null || (gesture.Selection != null && gesture.Selection.GetComponentInParent<CharacterView>() == null)) {
			foreach (var index in CollectionView.IndexPathsForHighlightedItems) {
				CollectionView.UnhighlightItem(index, false, true, false);
			}
		}
	}
}

/// <summary>
/// Collection source mapping character view models to cell templates and managing the overlay views
/// spawned for displayed and highlighted cells.
/// </summary>
public class UserCharacterSource : MvxCollectionViewSource
{
	private static readonly string[] excludeLayers = new string[]{"Obstacle", "Trigger", "Sensor", "Ground"};

	/// <summary>
	/// Pool supplying popover and info view instances by name; spawned views are parented to the
	/// overlay camera transform.
	/// </summary>
	private SpawnPool _worldOverlaySpawnPool;
	private UnityEngine.GameObject _worldOverlayCamera;

	private CharacterInfoView _CurrentInfoView;
	public CharacterInfoView CurrentInfoView
	{
		get { return _CurrentInfoView; }
	}

	public UserCharacterSource (UIKit.UICollectionView collectionView)
		: base (collectionView)
	{
		// Both lookups happen at construction, so the pool name and the camera tag must already
		// exist in the scene.
		_worldOverlaySpawnPool = PoolManager.Pools["SpawnPool (WorldOverlay)"];
		_worldOverlayCamera = UnityEngine.GameObject.FindGameObjectWithTag("WorldOverlayCamera");

		// One template per type, so "Pet" registers "Views/World/Character/PetView" under
		// identifier "PetView".
		var characterTypes = new string[] {"Guest", "UniqueGuest", "SpecialWineDealer", "OtherCharacter", "Pet", "Worker"};
		foreach (var type in characterTypes)
		{
			collectionView.RegisterCellTemplateForCell (string.Format ("Views/World/Character/{0}View",type), string.Format ("{0}View",type));
		}
	}

	protected override UIKit.UICollectionViewCell GetOrCreateCellFor (UIKit.UICollectionView collectionView, UIKit.IndexPath indexPath, object item)
	{
		// PetViewModel yields identifier PetView, which must match a registered template.
		var identifier = item.GetType ().Name.Replace ("ViewModel", "View");
		return collectionView.DequeueReusableCell (identifier, indexPath);
	}

	/// <summary>
	/// Popover name comes from the cell type name, so PetView spawns PetPopoverView. It starts at
	/// local x -1000 under the overlay camera, follows the character art 3 units up, and binds to
	/// the item when it has an IMvxDataConsumer component.
	/// </summary>
	public override void WillDisplayCell (UIKit.UICollectionView collectionView, UIKit.UICollectionViewCell cell, UIKit.IndexPath indexPath)
	{
		var character = cell.GetComponent <CharacterView>();
		var identifier = cell.GetType().Name.Replace ("View","PopoverView");
		var popoverView = _worldOverlaySpawnPool.Spawn(identifier,_worldOverlayCamera.transform).gameObject;
		popoverView.transform.localPosition = new UnityEngine.Vector3(-1000f, 0f, 0f);
		popoverView.transform.localRotation = UnityEngine.Quaternion.identity;
		popoverView.transform.localScale = UnityEngine.Vector3.one;
		character.PopoverView = popoverView.GetComponent<CharacterPopoverView>();
		character.PopoverView.Follow.Init();
		character.PopoverView.Follow.Target = character.CharacterArt;
		character.PopoverView.Follow.Offset = new UnityEngine.Vector3(0f, 3f, 0f);
		character.PopoverView.ListView = collectionView.ViewController as UserCharacterListView;
		character.PopoverView.TargetView = character;

		var item = GetItemAt(indexPath);
		var dataConsumer = (character.PopoverView.GetComponent (typeof(IMvxDataConsumer))) as IMvxDataConsumer;
		if (dataConsumer != null) {
			dataConsumer.DataContext = item;
		}

		// Called after the data context is assigned.
		character.PopoverView.RegisterDisposables ();
	}

	/// <summary>
	/// Returns the popover assigned in WillDisplayCell to the pool.
	/// </summary>
	public override void CellDisplayingEnded (UIKit.UICollectionView collectionView, UIKit.UICollectionViewCell cell, UIKit.IndexPath indexPath)
	{
		var character = cell.GetComponent<CharacterView>();

		// Remove popover
		_worldOverlaySpawnPool.Despawn(character.PopoverView.transform, _worldOverlaySpawnPool.transform);
	}

	public override void ItemSelected (UIKit.UICollectionView collectionView, UIKit.IndexPath indexPath)
	{
		base.ItemSelected (collectionView, indexPath);
	}

	public override void ItemDeselected (UIKit.UICollectionView collectionView, UIKit.IndexPath indexPath)
	{
		base.ItemDeselected (collectionView, indexPath);
	}

	public override void ItemHighlighted (UIKit.UICollectionView collectionView, UIKit.IndexPath indexPath)
	{
		// Spawns an info view named from the cell type, so PetView gives PetInfoView, at the
		// overlay camera origin, following the character art 3 units up and bound to the item; it
		// replaces the CurrentInfoView reference.
		base.ItemHighlighted (collectionView, indexPath);

		// Info view
		var cell = collectionView.CellForItem(indexPath);

		var identifier = cell.GetType().Name.Replace ("View","InfoView");
		var infoView = _worldOverlaySpawnPool.Spawn(identifier,_worldOverlayCamera.transform).gameObject;
		infoView.transform.localPosition = UnityEngine.Vector3.zero;
		infoView.transform.localRotation = UnityEngine.Quaternion.identity;
		infoView.transform.localScale = UnityEngine.Vector3.one;

		var character = cell.GetComponent<CharacterView>();
		_CurrentInfoView = infoView.GetComponent<CharacterInfoView>();
		_CurrentInfoView.Follow.Offset = new UnityEngine.Vector3(0f, 3f, 0f);
		_CurrentInfoView.Follow.Target = character.CharacterArt;
		_CurrentInfoView.TargetView = character;
		
		var item = GetItemAt(indexPath);
		var dataConsumer = (_CurrentInfoView.GetComponent (typeof(IMvxDataConsumer))) as IMvxDataConsumer;
		if (dataConsumer != null) {
			dataConsumer.DataContext = item;
		}

		_CurrentInfoView.RegisterDisposables();
	}

	public override void ItemUnhighlighted (UIKit.UICollectionView collectionView, UIKit.IndexPath indexPath)
	{
		// Follow target and disposables are cleared before the view goes back to the pool.
		base.ItemUnhighlighted (collectionView, indexPath);

		if (_CurrentInfoView != null) {
			_CurrentInfoView.Follow.Target = null;
			_CurrentInfoView.ClearDisposables();
			_worldOverlaySpawnPool.Despawn(_CurrentInfoView.transform, _worldOverlaySpawnPool.transform);
		}
	}

	/// <summary>
	/// Returns false for characters whose type is exactly "worker" (case-sensitive); every other
	/// character may be highlighted.
	/// </summary>
	public override bool ShouldHighlightItem (UIKit.UICollectionView collectionView, UIKit.IndexPath indexPath)
	{
		var character = collectionView.CellForItem<CharacterView>(indexPath);
		var value = true;

		if (character.ViewModel.UserCharacterObject.CharacterType == "worker") {
			value = false;
		}

		return value;
	}

	public override bool CanPerformAction (UIKit.UICollectionView collectionView, Action action, UIKit.IndexPath indexPath, object sender)
	{
		var character = collectionView.CellForItem<CharacterView>(indexPath);
		return true;
	}

	/// <summary>
	/// Runs the character's PerformActionCommand with a null parameter.
	/// </summary>
	public override void PerformAction (UIKit.UICollectionView collectionView, Action action, UIKit.IndexPath indexPath, object sender)
	{
		var character = collectionView.CellForItem<CharacterView>(indexPath);
		character.ViewModel.PerformActionCommand.Execute(null);
	}
}
