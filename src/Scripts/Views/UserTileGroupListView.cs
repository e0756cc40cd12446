/*
 * Controller for the tile-group collection. It binds a UserTileGroupSource to the view model's
 * list, current item and selection command, reports loading as progress messages, and handles
 * taps. A camera tap on nothing, or on something outside any TileGroupView, clears all highlights.
 */
using UIKit;
using UnityEngine;
using EvdaFen.Simulation;
using BrineTor.Services;
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using Cirrious.MvvmCross.Binding.Unity.Views;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Unity.Views;
using BrineTor.Messages;
using PathologicalGames;
using System.Collections.Generic;

[MvxUnityView("Views/World/TileGroup/UserTileGroupListView")]
public class UserTileGroupListView : BaseCollectionViewController<UserTileGroupListViewModel> {
	
	public UserTileGroupSource Source;
	
	protected override void ViewDidLoad ()
	{
		base.ViewDidLoad ();
		
		var set = this.CreateBindingSet<UserTileGroupListView, UserTileGroupListViewModel>();
		Source = new UserTileGroupSource(CollectionView);
		CollectionView.AllowsSelection = true;
		CollectionView.Source = Source;
		
		set.Bind(Source).To(vm => vm.List);
		set.Bind(Source).For(s => s.SelectedItem).To(vm => vm.Current);
		set.Bind(Source).For(s => s.SelectionChangedCommand).To(vm => vm.SelectionChangedCommand);
		set.Apply();
		
		// Both progress handlers stay attached only until the first ProgressCompleted.
		CollectionView.ProgressChanged += new ProgressChangedEventHandler(OnCollectionView_ProgressChanged);
		CollectionView.ProgressCompleted += new ProgressChangedEventHandler(OnCollectionView_ProgressCompleted);
		
		CameraController.Instance.Tap += OnCameraTap;
	}
	
	protected override void Dispose (bool disposing)
	{
		// The camera may already be gone at dispose, so the handler is removed only if it is still
		// initialized.
		if (disposing && CameraController.IsInitialized) {
			CameraController.Instance.Tap -= OnCameraTap;
		}
		
		base.Dispose (disposing);
	}
	
	#region Progress reporting
	
	private void OnCollectionView_ProgressChanged(object sender, ProgressChangedEventArgs e) {
		// The percentage is scaled to 0..1, so 40 publishes 0.4.
		PublishProgress(e.ProgressPercentage / 100.0f);
	}
	
	private void PublishProgress(float progress) {
		ProgressMessage message = new ProgressMessage(this);
		message.Process = "UserTileGroupList";
		message.Progress = progress;
		Publish(message);
	}
	
	private void OnCollectionView_ProgressCompleted(object sender, EventArgs e) {
		PublishProgress(1);
		ViewModel.OnListCompletedCommand.Execute(null);
		// A new delegate for the same method and target compares equal, so these lines detach the
		// handlers added in ViewDidLoad.
		CollectionView.ProgressChanged -= new ProgressChangedEventHandler(OnCollectionView_ProgressChanged);
		CollectionView.ProgressCompleted -= new ProgressChangedEventHandler(OnCollectionView_ProgressCompleted);
	}
	
	#endregion
	
	/// <summary>
	/// Walks from the tapped object up to its cell, runs the cell's action if allowed, unhighlights
	/// every other cell, and then toggles the tapped cell's highlight.
	/// </summary>
	void OnFingerTap(TapGesture gesture) {
		if (gesture.Selection == null) {
			return;
		}
		
		UIKit.UICollectionViewCell cell = gesture.Selection.GetComponentInParent<UIKit.UICollectionViewCell>();
		
		if (cell == null) {
			return;
		}
		
		UIKit.IndexPath indexPath = CollectionView.IndexPathForCell(cell);
		
		if (indexPath != null) {

			
			if (CanPerformAction(CollectionView, null, indexPath, this)) {
				PerformAction(CollectionView, null, indexPath, this);
			}
			
			foreach (UIKit.IndexPath hip in CollectionView.IndexPathsForHighlightedItems) {
				if (!indexPath.Equals(hip)) {
					CollectionView.UnhighlightItem(hip, true, true, false);
				}
			}

			if (cell.Highlighted) {
				CollectionView.UnhighlightItem(indexPath, true, true, false);
			} else {
				CollectionView.HighlightItem(indexPath, true, Vector2.zero, true);
			}
		}
	}
	
	void OnCameraTap(Gesture gesture) {
		// Highlights are cleared without animation when the tap is not on a tile group.
		if (gesture.Selection == null || (gesture.Selection != null 
			&& gesture.Selection.GetComponentInParent<TileGroupView>() == null)) {
			
			foreach (UIKit.IndexPath hip in CollectionView.IndexPathsForHighlightedItems) {
				CollectionView.UnhighlightItem(hip, false, true, false);
			}
		}
	}
	
}
