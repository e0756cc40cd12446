/*
 * Draws one tile group as a collection-view cell on the world grid and keeps grid occupancy and
 * pathfinding walkability in step with the group's locked state. Once the view model is bound,
 * Awake binds the highlight to selection, instantiates the group's art, and then either locks it
 * (tiles occupied, colliders unwalkable) or unlocks it. Property subscriptions refresh the sign
 * and tick, fly the camera to the group, or run Unlock. Unlock queues a pathfinding update that
 * reopens the art's colliders, blocks graph nodes under the group's obstacle tiles and hides the
 * cell, then frees the tiles and occupies the locked structures.
 */
using UnityEngine;
using System.Collections.Generic;
using Cirrious.MvvmCross.Binding.BindingContext;
using EvdaFen.Simulation;
using BrineTor.Messages;
using UIKit;
using BrineTor.Models.DB;
using BrineTor.Models;
using GraphUpdateObject = Pathfinding.GraphUpdateObject;
using BrineTor.Services;
using System.ComponentModel;
using System.Threading;
using Rotorz.Tile;
using System.Xml.Serialization;

using Cirrious.MvvmCross.Unity.Views;
using Cirrious.MvvmCross.Binding.Unity.Views;
using Cirrious.CrossCore.WeakSubscription;

[SelectionBase]
public class TileGroupView : BaseCollectionViewCell<TileGroupViewModel> {
	
	public Transform Highlight;
	
	SortOrderModifier _sortOrderModifier;
	
	public TileGroupPopoverView PopoverView;
	
	/// <summary>
	/// The art's world position rotated 45 degrees about the vertical axis, giving coordinates
	/// along the isometric diagonals; for example, world (1,0,1) maps to about (1.41,0,0).
	/// </summary>
	public Vector3 IsoPosition { get {
			return Quaternion.AngleAxis(45.0f, Vector3.up) * TileGroupArt.position;
		}
	}
	
	protected override void Awake ()
	{
		base.Awake ();
		
		// The body is deferred until a view model is present, because every step below reads
		// ViewModel.
		this.DelayBind(() => {
			var set = this.CreateBindingSet<TileGroupView, TileGroupViewModel>();
			set.Bind(Highlight.gameObject).To(vm => vm.UserTileGroupObject.IsSelected);
			set.Apply();
			
			// This must run before Lock, Unlock and OnHasEnoughCoinChanged, which read
			// TileGroupArt for colliders and the sign; OnHasEnoughCoinChanged does not null-check
			// it.
			InitTileGroupArt();
			
			if (this.ViewModel.UserTileGroupObject.IsUnlocked) {
				Unlock();
			} else {
				Lock();
			}
			// The subscriptions are registered as disposables so they are released with the cell;
			// the IsUnlocked subscription calls Unlock on any change without checking the new
			// value.
			AddDisposable(this.ViewModel.UserTileGroupObject.WeakSubscribe(() => this.ViewModel.UserTileGroupObject.HasEnoughCoin, OnHasEnoughCoinChanged));
			AddDisposable(this.ViewModel.UserTileGroupObject.WeakSubscribe(() => this.ViewModel.UserTileGroupObject.IsSelected, OnIsSelectedChanged));
			AddDisposable(this.ViewModel.UserTileGroupObject.WeakSubscribe(() => this.ViewModel.UserTileGroupObject.IsUnlocked, Unlock));
			
			// Subscriptions fire only on later changes, so the sign and tick are set once here.
			OnHasEnoughCoinChanged();
		});
	}
	
	/// <summary>
	/// Marks every tile of the group as occupied in the shared grid; UnoccupyTiles reverses it.
	/// </summary>
	void OccupyTiles() {
		foreach (UserTile ut in ViewModel.UserTileList) {
			int row = ut.Row;
			int col = ut.Column;
			
			BasicGridSystem.Instance.SetOccupied(row, col, true);
		}
	}
	
	/// <summary>
	/// Occupies each locked structure's footprint on the grid, then queues a pathfinding update
	/// that makes obstacle colliders within 0.1 of each structure's position unwalkable.
	/// </summary>
	void OccupyLockedUserStructure() {
		foreach(UserStructureObject uso in ViewModel.LockedUserStructureObjectList) {
			BasicGridSystem.Instance.SetOccupied(new Vector3(uso.PositionX, 0, uso.PositionZ), new Vector3(uso.SizeX, 0, uso.SizeZ), true);
		}
		AstarPath.RegisterSafeUpdate(delegate() {
			foreach (UserStructureObject uso in ViewModel.LockedUserStructureObjectList) {
				// 1 << layer index gives a mask selecting only the "Obstacle" layer.
				foreach (Collider col in Physics.OverlapSphere(new Vector3(uso.PositionX, 0, uso.PositionZ), 0.1f, 1 << LayerMask.NameToLayer("Obstacle"))) {
					col.SetWalkability(false);
				}
			}
			
			AstarPath.active.FlushGraphUpdates();
		});
		
		// Runs the queued safe-update callbacks now, so walkability is settled before this method
		// returns.
		AstarPath.active.FlushThreadSafeCallbacks();
	}
	
	void UnoccupyTiles() {
		foreach (UserTile ut in ViewModel.UserTileList) {
			int row = ut.Row;
			int col = ut.Column;
			
			BasicGridSystem.Instance.SetOccupied(row, col, false);
		}
	}
	
	#region TileGroup
	
	Transform TileGroupArt;
	Transform TileGroupCollider;
	
	void InitTileGroupArt() {
		// The content is placed at the group's stored X/Z, 0.01 above the ground plane.
		ContentView.localPosition = new Vector3(ViewModel.UserTileGroupObject.PositionX, 0.01f, ViewModel.UserTileGroupObject.PositionZ);
		
		// The id is padded to two digits, so id 7 loads "TileGroup/TileGroup_07"; a missing prefab
		// falls back to the generic "TileGroup/TileGroup".
		GameObject tileGroupArtResource = Resources.Load(string.Format("TileGroup/TileGroup_{0:00}", ViewModel.UserTileGroupObject.TileGroupId)) as GameObject;
		if (tileGroupArtResource == null) {
			tileGroupArtResource = Resources.Load("TileGroup/TileGroup") as GameObject;
		}
		
		GameObject tileGroupArtInstance = Instantiate(tileGroupArtResource) as GameObject;
		
		TileGroupArt = tileGroupArtInstance.transform;
		
		TileGroupArt.transform.parent = ContentView;
		TileGroupArt.transform.localPosition = Vector3.zero;
		TileGroupArt.transform.localRotation = Quaternion.identity;
		TileGroupArt.transform.localScale = Vector3.one;
		
		// Gestures
		var touchColliders = TileGroupArt.GetTouchColliders();
		// Gestures on the art's touch colliders are forwarded to the collection's view controller
		// object.
		touchColliders.AddGestureForwardEvents(CollectionView.ViewController.gameObject, true);
		
		// show sign
		Transform sign = TileGroupArt.FindChild("Sign");
		if (sign != null) {
			sign.gameObject.SetActive(ViewModel.HasAdjacentTileGroup);
		}
		
		// SortingOrder
		Renderer[] renderers = TileGroupArt.GetComponentsInChildren<Renderer>();
		foreach (Renderer r in renderers) {
			Vector3 isoPosition = Quaternion.AngleAxis(45.0f, Vector3.up) * r.transform.position;
			// Sorting order is the truncated isometric x times 10, so a renderer at iso x 3.7 gets
			// order 30 and draws over one at 2.9 (order 20).
			r.sortingOrder = ((int) isoPosition.x) * 10;
		}
		
		// Store TileSystem for later use
		TileSystem tileSystem = GetComponentInChildren<TileSystem>();
		if (tileSystem != null) {
			TileGroupCollider = tileSystem.transform;
		}
	}
	
	/// <summary>
	/// Tiles are occupied at once, but the collider change is only queued and not flushed here; the
	/// null check covers art that is not yet created.
	/// </summary>
	void Lock(object sender = null, PropertyChangedEventArgs e = null) {
		OccupyTiles();
		
		AstarPath.RegisterSafeUpdate(delegate() {
			if (this.TileGroupArt != null) {
				foreach (Collider col in this.TileGroupArt.GetPathFindingColliders()) {
					col.SetWalkability(false);
				}
			}
		});
	}
	
	void OnHasEnoughCoinChanged(object sender = null, PropertyChangedEventArgs e = null) {
		Transform sign = TileGroupArt.FindChild("Sign");
		if (sign != null) {
			sign.gameObject.SetActive(ViewModel.HasAdjacentTileGroup);
		}
		
		// "Sign/tick" finds the tick nested under the sign; it shows only when the group can be
		// unlocked and there is enough coin.
		Transform tick = TileGroupArt.FindChild("Sign/tick");
		if (tick != null) {
			tick.gameObject.SetActive(ViewModel.CanUnlock && ViewModel.UserTileGroupObject.HasEnoughCoin);
		}
	}
	
	/// <summary>
	/// Fires on both selection and deselection, flying the camera to the cell either way.
	/// </summary>
	void OnIsSelectedChanged(object sender, PropertyChangedEventArgs e) {
		CameraController.Instance.FlyTo(ContentView.position);
	}
	
	void Unlock(object sender = null, PropertyChangedEventArgs e = null) {
		// This queued work is flushed just below, so the graph updates and the deactivation happen
		// before the bookkeeping runs.
		AstarPath.RegisterSafeUpdate(delegate() {
			if (this.TileGroupArt != null) {
				foreach (Collider col in this.TileGroupArt.GetPathFindingColliders()) {
					col.SetWalkability(true);
				}
			}
			
			
			// Update nearby Pathfinding graph
			foreach (UserTile ut in ViewModel.UserTileList) {
				TileData td = BaseGridSystem.Instance.TileObstacleMatrix.GetTile(ut.Row, ut.Column);
				if (td != null && td.HasGameObject) {
					// A 1.1-unit cube around each obstacle tile's object selects the graph nodes
					// to mark unwalkable.
					Bounds nodeBounds = new Bounds(td.gameObject.transform.position, new Vector3(1.1f, 1.1f, 1.1f));
					GraphUpdateObject guo = new GraphUpdateObject(nodeBounds);
					// Physics is not rechecked, so walkability is forced to false directly.
					guo.updatePhysics = false;
					guo.resetPenaltyOnPhysics = false;
					guo.modifyWalkability = true;
					guo.setWalkability = false;

					AstarPath.active.UpdateGraphs(guo);
				}
			}
			
			AstarPath.active.FlushGraphUpdates();
			
			// Deactivation happens inside the callback, after the graph flush.
			gameObject.SetActive(false);
		});
		
		AstarPath.active.FlushThreadSafeCallbacks();
		
		// Bookkeeping
		UnoccupyTiles();
		OccupyLockedUserStructure();
	}
	
	#endregion
	
	/// <summary>
	/// Unhighlighting goes through the collection view only when the cell is highlighted.
	/// </summary>
	public void UnhighlightSelf() {
		if (this.Highlighted) {
			UIKit.IndexPath indexPath = this.CollectionView.IndexPathForCell(this);
			this.CollectionView.UnhighlightItem(indexPath, true, true, false);
		}
	}
	
	protected override void Dispose (bool disposing)
	{
		if (disposing) {
		}
	}
}
