/*
 * Shows the user's vehicles in a collection view backed by a UserVehicleSource, with only the list
 * bound to the view model. A tap on a vehicle cell runs that item's action when its view model
 * allows it; no progress reporting, highlighting or edit handling is done here. The camera Tap
 * subscription made on load is removed in Dispose.
 */
using Cirrious.MvvmCross.Binding.BindingContext; 
using Cirrious.MvvmCross.Unity.Views;
using PathologicalGames;
using UIKit;
using UnityEngine;
using EvdaFen.Simulation;

[MvxUnityView("Views/World/Vehicle/UserVehicleListView")]
public class UserVehicleListView : BaseCollectionViewController<UserVehicleListViewModel>
{
    public UserVehicleSource Source;

    protected override void ViewDidLoad()
    {
        base.ViewDidLoad();

        Source = new UserVehicleSource(this.CollectionView);

        this.CollectionView.Source = Source;

        var set = this.CreateBindingSet<UserVehicleListView, UserVehicleListViewModel>();

        set.Bind(Source).To(vm => vm.List);

        set.Apply();

		MonoSingleton<CameraController>.Instance.Tap += OnCameraTap;
    }

	protected override void Dispose (bool disposing)
	{
		// The camera singleton is only touched when it reports being initialized.
		if (disposing && MonoSingleton<CameraController>.IsInitialized) {
			MonoSingleton<CameraController>.Instance.Tap -= this.OnCameraTap;
		}

		base.Dispose (disposing);
	}
    
    /// <summary>
    /// Ignores taps that hit nothing, land outside a cell, or land on an already selected cell,
    /// then defers to the source's action check.
    /// </summary>
    private void OnFingerTap(TapGesture gesture)
    {
        GameObject selection = gesture.Selection;

        if (selection == null)
            return;

        UICollectionViewCell cell = selection.GetComponentInParent<UICollectionViewCell>();

        if (cell == null)
            return;

        if (cell.Selected)
            return;

        IndexPath indexPath = CollectionView.IndexPathForCell(cell);

        if (indexPath != null && CollectionView.AllowsSelection)
        {
            if (CanPerformAction(CollectionView, null, indexPath, this))
            {
                PerformAction(CollectionView, null, indexPath, this);
            }
        }

    }
	void OnCameraTap (Gesture gesture)
	{
	}
}    
