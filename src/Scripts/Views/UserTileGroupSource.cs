/*
 * Supplies TileGroupView cells and attaches a pooled popover to each displayed cell. The
 * constructor finds the world-overlay pool and camera and registers the cell template.
 * WillDisplayCell spawns a popover under the overlay camera that follows the cell 5 units up,
 * links it to the list controller and the cell, and gives it the item as data context.
 * CellDisplayingEnded clears the popover's subscriptions and despawns it. PerformAction runs the
 * cell's view-model command.
 */
using System;
using UnityEngine;
using UIKit;
using Cirrious.MvvmCross.Binding.Unity.Views;
using BrineTor.Services;
using PathologicalGames;

public class UserTileGroupSource : MvxCollectionViewSource {
	
	SpawnPool _worldOverlaySpawnPool;
	GameObject _worldOverlayCamera;
	
	public UserTileGroupSource(UICollectionView collectionView) : base(collectionView) {
		_worldOverlaySpawnPool = PoolManager.Pools["SpawnPool (WorldOverlay)"];
		_worldOverlayCamera = GameObject.FindGameObjectWithTag("WorldOverlayCamera");
		
		// Load cell
		collectionView.RegisterCellTemplateForCell("Views/World/TileGroup/TileGroupView", "TileGroupView");
	}
	
	protected override UICollectionViewCell GetOrCreateCellFor (UICollectionView collectionView, UIKit.IndexPath indexPath, object item) {   
		// The reuse identifier must match the one registered in the constructor.
		return collectionView.DequeueReusableCell("TileGroupView", indexPath);
	}
	
	public override void WillDisplayCell(UIKit.UICollectionView collectionView, UIKit.UICollectionViewCell cell, UIKit.IndexPath indexPath) {
		TileGroupView tileGroupView = collectionView.CellForItem<TileGroupView>(indexPath);
		
		tileGroupView.Highlight.gameObject.SetActive(false);
		
		
		
		
		
		string tileGroupPopoverName = "TileGroupPopoverView";
		
		// The popover is parented to the overlay camera, and its local transform is then reset to
		// the camera's origin.
		Transform tileGroupPopoverInstance = _worldOverlaySpawnPool.Spawn(tileGroupPopoverName, _worldOverlayCamera.transform);
		tileGroupPopoverInstance.gameObject.transform.localPosition = Vector3.zero;
		tileGroupPopoverInstance.gameObject.transform.localRotation = Quaternion.identity;
		tileGroupPopoverInstance.gameObject.transform.localScale = Vector3.one;
		
		tileGroupView.PopoverView = tileGroupPopoverInstance.gameObject.GetComponent<TileGroupPopoverView>();
		
		// Init runs before the target and offset are set.
		tileGroupView.PopoverView.Follow.Init();
		tileGroupView.PopoverView.Follow.Target = cell.ContentView;
		tileGroupView.PopoverView.Follow.Offset = new Vector3(0, 5, 0);
		
		tileGroupView.PopoverView.ListView = collectionView.ViewController as UserTileGroupListView;
		
		tileGroupView.PopoverView.TargetView = tileGroupView;
		
		// The data context is set only if the popover has an IMvxDataConsumer component.
		var x = tileGroupView.PopoverView.GetComponent(typeof(Cirrious.CrossCore.Core.IMvxDataConsumer)) as Cirrious.CrossCore.Core.IMvxDataConsumer;
		if (x != null) {
			x.DataContext = GetItemAt(indexPath);
		}
		
		// Called after the links and data context are set; ClearDisposables in CellDisplayingEnded
		// is its counterpart.
		tileGroupView.PopoverView.RegisterDisposables();
	}
	
	public override void CellDisplayingEnded(UIKit.UICollectionView collectionView, UIKit.UICollectionViewCell cell, UIKit.IndexPath indexPath) {
		
		TileGroupView tileGroupView = cell.GetComponent<TileGroupView>();
		
		tileGroupView.PopoverView.ClearDisposables();
		
		// Despawning puts the popover back under the pool's transform.
		_worldOverlaySpawnPool.Despawn(tileGroupView.PopoverView.transform, _worldOverlaySpawnPool.transform);
	}
	
	public override void ItemSelected (UIKit.UICollectionView collectionView, UIKit.IndexPath indexPath) {
		base.ItemSelected(collectionView, indexPath);
	}
	
	public override void ItemDeselected (UIKit.UICollectionView collectionView, UIKit.IndexPath indexPath) {
		base.ItemDeselected (collectionView, indexPath);
	}
	
	/// <summary>
	/// Every item is selectable.
	/// </summary>
	public override bool ShouldSelectItem (UIKit.UICollectionView collectionView, UIKit.IndexPath indexPath) {
		return true;
	}
	
	/// <summary>
	/// Highlighting is allowed for every item.
	/// </summary>
	public override bool ShouldHighlightItem (UIKit.UICollectionView collectionView, UIKit.IndexPath indexPath) {
		TileGroupView tileGroupView = collectionView.CellForItem<TileGroupView>(indexPath);
		
		return true;
	}
	
	public override void ItemHighlighted (UIKit.UICollectionView collectionView, UIKit.IndexPath indexPath) {
		base.ItemHighlighted (collectionView, indexPath);
	}
	
	public override void ItemUnhighlighted (UIKit.UICollectionView collectionView, UIKit.IndexPath indexPath) {
		base.ItemUnhighlighted (collectionView, indexPath);
	}
	
	/// <summary>
	/// The action and sender are ignored; only the cell's view-model command runs.
	/// </summary>
	public override void PerformAction (UIKit.UICollectionView collectionView, System.Action action, UIKit.IndexPath indexPath, object sender) {
		TileGroupView tileGroupView = collectionView.CellForItem<TileGroupView>(indexPath);
		tileGroupView.ViewModel.PerformActionCommand.Execute(null);
	}
}
