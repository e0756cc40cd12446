/*
 * Supplies the structure cells of the world list and manages the overlay views tied to them. All
 * overlays are spawned from the "SpawnPool (WorldOverlay)" pool under the object tagged
 * WorldOverlayCamera. Each item's view-model type name picks its cell template, and each displayed
 * cell has its own popover while shown. Highlighting spawns one info view at a time, and selection
 * puts one structure into edit mode using the single edit view created in the constructor.
 * Selection and deselection change the structure's layer, the camera raycaster's ignore mask and
 * the camera selection, so the two must stay paired for each change to be undone.
 */
using Cirrious.MvvmCross.Binding.Unity.Views; 
using Cirrious.CrossCore.Core;
using PathologicalGames;
using UIKit;
using UnityEngine;
using UnityExtensions; 
using EvdaFen.Simulation;

public class UserStructureSource : MvxCollectionViewSource
{
    private SpawnPool _worldOverlaySpawnPool;
    private GameObject _worldOverlayCamera;
    /// <summary>
    /// Layer names passed to SetLayer whenever a selected structure is moved onto or off the
    /// Editable layer.
    /// </summary>
    private static readonly string[] excludeLayers = new string[]{ "Obstacle", "Trigger", "Sensor", "Ground" };
    /// <summary>
    /// One edit view is spawned per source and reused for every selection; _CurrentInfoView holds
    /// only the most recently highlighted structure's info view.
    /// </summary>
    private StructureEditView _CurrentEditView;
    private StructureInfoView _CurrentInfoView;

    public UserStructureSource(UICollectionView collectionView)
        : base(collectionView)
    {
        _worldOverlaySpawnPool = PoolManager.Pools["SpawnPool (WorldOverlay)"];
        _worldOverlayCamera = GameObject.FindGameObjectWithTag("WorldOverlayCamera");

        string[] prefabReferences = new string[] {
			"House",
			"Storage",
            "SpecialWineStorage",
			"Resource",
			"Factory",
            "SpecialWineFactory",
			"ServingSpot",
			"Facility",
			"Decoration",
			"Obstacle",
			"OrderBoard",
			"Fetcher",
            "PetHouse",
            "Adventure",
            "VehicleStop",
            "SpecialWineTable",
            "TreasureBox"
		};
        // Each kind registers its prefab under a resource path and an identifier, e.g. "Factory"
        // maps "Views/World/FactoryView" to "FactoryView". GetOrCreateCellFor dequeues cells by
        // these identifiers.
        foreach (string prefabReference in prefabReferences)
        {
            collectionView.RegisterCellTemplateForCell(string.Format("Views/World/{0}View", prefabReference), string.Format("{0}View", prefabReference));

        }


        {
            // The shared edit view sits at the overlay camera's local origin with identity
            // rotation and unit scale and follows its target 3 units above it. Both of its panels
            // start hidden until a long press or a selection shows one.
            GameObject gameObject = _worldOverlaySpawnPool.Spawn("StructureEditView", _worldOverlayCamera.transform).gameObject;
            gameObject.transform.localPosition = Vector3.zero;
            gameObject.transform.localRotation = Quaternion.identity;
            gameObject.transform.localScale = Vector3.one;

            _CurrentEditView = gameObject.GetComponent<StructureEditView>();
            _CurrentEditView.Follow.GetComponent<UIPanel>().depth = 1;
            _CurrentEditView.Follow.Offset = new Vector3(0, 3f, 0);

            _CurrentEditView.EditView.gameObject.SetActive(false);
            _CurrentEditView.ProgressView.gameObject.SetActive(false);
        }
    }

    public StructureEditView CurrentEditView
    {
        get {
            return this._CurrentEditView;
        }
    }

    public StructureInfoView CurrentInfoView
    {
        get {
            return this._CurrentInfoView;
        }
    }

    protected override UICollectionViewCell GetOrCreateCellFor(UICollectionView collectionView, IndexPath indexPath, object item)
    {
        // Derives the template identifier from the item's type, e.g. a FactoryViewModel item
        // dequeues "FactoryView", so view-model names have to match a registered kind.
        string cellName = item.GetType().Name.Replace("ViewModel", "View");
        return collectionView.DequeueReusableCell(cellName, indexPath);
    }

    public override void WillDisplayCell(UICollectionView collectionView, UICollectionViewCell cell, IndexPath indexPath)
    {
        this.CreatePopOverView(collectionView, cell, indexPath);
    }


    /// <summary>
    /// Spawns a popover named after the cell type, e.g. a FactoryView cell gets
    /// "FactoryPopoverView", placed 3 units above the cell content. It is linked back to the list
    /// view controller and the structure view, then bound to the cell's item before its disposables
    /// are registered.
    /// </summary>
    private void CreatePopOverView(UICollectionView collectionView, UICollectionViewCell cell, IndexPath indexPath)
    {
        StructureView view = cell.GetComponent<StructureView>();

        string popoverViewName = cell.GetType().Name.Replace("View", "PopoverView");
        GameObject gameObject = _worldOverlaySpawnPool.Spawn(popoverViewName, _worldOverlayCamera.transform).gameObject;
        gameObject.transform.localPosition = Vector3.zero;
        gameObject.transform.localRotation = Quaternion.identity;
        gameObject.transform.localScale = Vector3.one;

        view.PopoverView = gameObject.GetComponent<StructurePopoverView>();
        view.PopoverView.Follow.Init();
        view.PopoverView.Follow.Target = cell.ContentView;
        view.PopoverView.Follow.Offset = new Vector3(0, 3f, 0);

        view.PopoverView.ListView = collectionView.ViewController as UserStructureListView;
        view.PopoverView.TargetView = view;
        object item = GetItemAt(indexPath);

        var dataConsumer = view.PopoverView.GetComponent(typeof(IMvxDataConsumer)) as IMvxDataConsumer;
        if (dataConsumer != null)
            dataConsumer.DataContext = item;

        view.PopoverView.RegisterDisposables();
    }

    /// <summary>
    /// Undoes CreatePopOverView. Disposables are cleared before the popover is despawned back under
    /// the pool, so the pooled instance no longer holds this cell's registrations.
    /// </summary>
    private void DestroyPopOverView(UICollectionView collectionView, UICollectionViewCell cell, IndexPath indexPath)
    {
        StructureView view = cell.GetComponent<StructureView>();
        view.PopoverView.ClearDisposables();

        _worldOverlaySpawnPool.Despawn(view.PopoverView.transform, _worldOverlaySpawnPool.transform);
    }


    public override void CellDisplayingEnded(UICollectionView collectionView, UICollectionViewCell cell, IndexPath indexPath)
    {
        DestroyPopOverView(collectionView, cell, indexPath);
    }

    /// <summary>
    /// Puts the structure into edit mode. Its content moves to the Editable layer and Default is
    /// added to the raycaster's ignore mask, so camera raycasts skip Default-layer objects but not
    /// the selected structure. The camera selection, the occupied-grid display and BeginEdit
    /// follow.
    /// </summary>
    public override void ItemSelected(UICollectionView collectionView, IndexPath indexPath)
    {
        base.ItemSelected(collectionView, indexPath);

        StructureView view = collectionView.CellForItem<StructureView>(indexPath);
        view.ContentView.SetLayer(LayerMask.NameToLayer("Editable"), excludeLayers);

        CameraController.Instance.Raycaster.IgnoreLayerMask = CameraController.Instance.Raycaster.IgnoreLayerMask.AddToMask(new string[] {"Default"});
        CameraController.Instance.Selection = view.gameObject;

        GridController grid = view.GetComponentInChildren<GridController>();
        grid.ShowOccupied();
        view.BeginEdit();

        // The shared edit view moves onto this structure, switches from its progress panel to its
        // edit panel, and is rebound to the selected item.
        _CurrentEditView.Follow.Target = view.ContentView;

		_CurrentEditView.EditView.gameObject.SetActive(true);
        _CurrentEditView.ProgressView.gameObject.SetActive(false);

        _CurrentEditView.TargetView = view;
        object item = GetItemAt(indexPath);


        var dataConsumer = _CurrentEditView.GetComponent(typeof(IMvxDataConsumer)) as IMvxDataConsumer;
        if (dataConsumer != null)
            dataConsumer.DataContext = item;

        _CurrentEditView.RegisterDisposables();
    }

    /// <summary>
    /// Reverses ItemSelected step by step. The layer goes back to Default, Default leaves the
    /// ignore mask, the camera selection is cleared, the grid is hidden, the edit view is unbound
    /// and both of its panels are hidden.
    /// </summary>
    public override void ItemDeselected(UICollectionView collectionView, IndexPath indexPath)
    {
        base.ItemDeselected(collectionView, indexPath);

        StructureView view = collectionView.CellForItem<StructureView>(indexPath);
        view.ContentView.SetLayer(LayerMask.NameToLayer("Default"), excludeLayers);

        CameraController.Instance.Raycaster.IgnoreLayerMask = CameraController.Instance.Raycaster.IgnoreLayerMask.RemoveFromMask(new string[]{ "Default" });
        CameraController.Instance.Selection = null;

        GridController grid = view.GetComponentInChildren<GridController>();
        grid.HideOccupied();

        _CurrentEditView.ClearDisposables();
        _CurrentEditView.EditView.gameObject.SetActive(false);
        _CurrentEditView.ProgressView.gameObject.SetActive(false);
    }


    /// <summary>
    /// Spawns an info view named after the cell type, e.g. "FactoryInfoView", 2 units above the
    /// content, then binds and notifies it. Only the newest one is kept in _CurrentInfoView, which
    /// is why the list view's tap handler unhighlights the other items before toggling a highlight.
    /// </summary>
    public override void ItemHighlighted(UICollectionView collectionView, IndexPath indexPath)
    {
        base.ItemHighlighted(collectionView, indexPath);

        UICollectionViewCell cell = collectionView.CellForItem(indexPath);

        string infoViewName = cell.GetType().Name.Replace("View", "InfoView");

        GameObject gameObject = _worldOverlaySpawnPool.Spawn(infoViewName, _worldOverlayCamera.transform).gameObject;
        gameObject.transform.localPosition = Vector3.zero;
        gameObject.transform.localRotation = Quaternion.identity;
        gameObject.transform.localScale = Vector3.one;

        StructureView view = cell.GetComponent<StructureView>();
        _CurrentInfoView = gameObject.GetComponent<StructureInfoView>();
        _CurrentInfoView.Follow.Offset = new Vector3(0f, 2f, 0f);
        _CurrentInfoView.Follow.Target = cell.ContentView;

        _CurrentInfoView.TargetView = view;
        object item = GetItemAt(indexPath);

        var dataConsumer = _CurrentInfoView.GetComponent(typeof(IMvxDataConsumer)) as IMvxDataConsumer;
        if (dataConsumer != null)
            dataConsumer.DataContext = item;

        _CurrentInfoView.RegisterDisposables();
        _CurrentInfoView.OnSelfHighlighted();

        // Structures flagged ShowPopoverWhenHighlight reveal their popover's progress button while
        // highlighted.
        if (view.ViewModel.ShowPopoverWhenHighlight)
        {
            view.PopoverView.ProgressButton.gameObject.SetActive(true);
        }

    }

    public override void ItemUnhighlighted(UICollectionView collectionView, IndexPath indexPath)
    {
        UICollectionViewCell cell = collectionView.CellForItem(indexPath);
        base.ItemUnhighlighted(collectionView, indexPath);

        // The current info view is detached from its target and unbound before it is despawned.
        if ( _CurrentInfoView != null)
        {

            _CurrentInfoView.Follow.Target = null;
            _CurrentInfoView.ClearDisposables();

            _worldOverlaySpawnPool.Despawn(_CurrentInfoView.transform, _worldOverlaySpawnPool.transform);

            {
                StructureView view = cell.GetComponent<StructureView>();
                // The progress button stays visible for a structure that is waiting for a worker;
                // otherwise it is hidden again.
                if (view.ViewModel.ShowPopoverWhenHighlight && !view.ViewModel.UserStructureObject.IsWaitingWorker)
                {
                    view.PopoverView.ProgressButton.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Highlighting, action availability and the action itself are all decided by the cell's view
    /// model.
    /// </summary>
    public override bool ShouldHighlightItem(UICollectionView collectionView, IndexPath indexPath)
    {
        StructureView structureView = collectionView.CellForItem<StructureView>(indexPath);
        return structureView.ViewModel.ShouldHighlightItem;
    }

    public override bool CanPerformAction(UICollectionView collectionView, System.Action action, IndexPath indexPath, object sender)
    {
        StructureView structureView = collectionView.CellForItem<StructureView>(indexPath);
        return structureView.ViewModel.CanPerformAction;
    }

    public override void PerformAction(UICollectionView collectionView, System.Action action, IndexPath indexPath, object sender)
    {
        StructureView structureView = collectionView.CellForItem<StructureView>(indexPath);
        structureView.ViewModel.PerformActionCommand.Execute(null);
    }
}
