/*
 * Supplies vehicle cells to the vehicle list. A single "VehicleView" template is registered and
 * used for every item, whatever the item's type. The selection and highlight callbacks only run
 * the base behaviour, and highlighting is allowed for every item. Whether a tapped vehicle acts,
 * and what it does, come from the cell's view model.
 */
using Cirrious.MvvmCross.Binding.Unity.Views;
using PathologicalGames;
using UIKit;
using UnityEngine;
using UnityExtensions; 

public class UserVehicleSource : MvxCollectionViewSource
{
    private SpawnPool _worldOverlaySpawnPool;
    private GameObject _worldOverlayCamera;
    private static readonly string[] excludeLayers = new string[]{ "Obstacle", "Trigger", "Sensor", "Ground" };

    public UserVehicleSource(UICollectionView collectionView)
        : base(collectionView)
    {

        _worldOverlaySpawnPool = PoolManager.Pools["SpawnPool (WorldOverlay)"];
        _worldOverlayCamera = GameObject.FindGameObjectWithTag("WorldOverlayCamera");

        string[] prefabReferences = new string[] {
			"Vehicle"
		};
        // The single kind maps the prefab at "Views/World/Vehicle/VehicleView" to the identifier
        // "VehicleView", the one GetOrCreateCellFor dequeues.
        foreach (string prefabReference in prefabReferences)
        {
            collectionView.RegisterCellTemplateForCell(string.Format("Views/World/Vehicle/{0}View", prefabReference), string.Format("{0}View", prefabReference));

        }
    }

    protected override UICollectionViewCell GetOrCreateCellFor(UICollectionView collectionView, IndexPath indexPath, object item)
    {
        // Every item, whatever its view-model type, is shown with the same vehicle template.
        string cellName = "VehicleView";
        return collectionView.DequeueReusableCell(cellName, indexPath);
    }

    public override void WillDisplayCell(UICollectionView collectionView, UICollectionViewCell cell, IndexPath indexPath)
    {
        VehicleView view = cell.GetComponent<VehicleView>();

        string popoverViewName = view.ViewModel.GetType().ToString().Replace("ViewModel", string.Empty);
    }

    public override void CellDisplayingEnded(UICollectionView collectionView, UICollectionViewCell cell, IndexPath indexPath)
    {
        VehicleView view = cell.GetComponent<VehicleView>();
    }

    public override void ItemSelected(UICollectionView collectionView, IndexPath indexPath)
    {
        base.ItemSelected(collectionView, indexPath);

    }

    public override void ItemDeselected(UICollectionView collectionView, IndexPath indexPath)
    {
        base.ItemDeselected(collectionView, indexPath);
    }

    public override void ItemHighlighted(UICollectionView collectionView, IndexPath indexPath)
    {
        base.ItemHighlighted(collectionView, indexPath);

    }

    public override void ItemUnhighlighted(UICollectionView collectionView, IndexPath indexPath)
    {
        base.ItemUnhighlighted(collectionView, indexPath);

    }

    /// <summary>
    /// Returns true for every index path; the result does not depend on the vehicle.
    /// </summary>
    public override bool ShouldHighlightItem(UICollectionView collectionView, IndexPath indexPath)
    {
        VehicleView structureView = collectionView.CellForItem<VehicleView>(indexPath);
        bool canEdit = true;
        return canEdit;
    }

    /// <summary>
    /// Reads CanPerformAction from the vehicle's view model; the list view checks this on a tap
    /// before calling PerformAction.
    /// </summary>
    public override bool CanPerformAction(UICollectionView collectionView, System.Action action, IndexPath indexPath, object sender)
    {
        VehicleView structureView = collectionView.CellForItem<VehicleView>(indexPath);
        return structureView.ViewModel.CanPerformAction;
    }

    /// <summary>
    /// Reached from the list view's tap handler only after CanPerformAction returned true for the
    /// same index path.
    /// </summary>
    public override void PerformAction(UICollectionView collectionView, System.Action action, IndexPath indexPath, object sender)
    {
        VehicleView structureView = collectionView.CellForItem<VehicleView>(indexPath);
        structureView.ViewModel.PerformActionCommand.Execute(null);
    }
}
