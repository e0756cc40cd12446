using BrineTor.Messages;
using BrineTor.Models;
using Cirrious.MvvmCross.Binding.BindingContext;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// A vehicle in the world, a cell of the vehicle list: shows the vehicle's art. A bus drives to its stop, lets its
/// passengers off there and drives away; a train stays at its station.
/// </summary>
public class VehicleView : BaseCollectionViewCell<UserVehicleViewModel>
{
	/// <summary>
	/// A bus enters from 20 units left of its stop and leaves 20 units to the right, 3 seconds each
	/// way. A stop at x 10 means x -10, then 10, then 30.
	/// </summary>
	private const float DriveDistance = 20f;
	private const float DriveTime = 3f;

	private ArtLoader _VehicleArtLoader;

	protected override void Awake()
	{
		base.Awake();
		this.DelayBind(InitVehicleArt);
		this.DelayBind(Drive);
	}

	void InitVehicleArt()
	{
		// The loader is added once; later binds reuse it.
		if (_VehicleArtLoader == null)
		{
			_VehicleArtLoader = ContentView.gameObject.AddComponent<ArtLoader>();
		}
		_VehicleArtLoader.AssetBundleName = ViewModel.UserVehicleObject.BundleName;
		_VehicleArtLoader.PrefabName = ViewModel.UserVehicleObject.PrefabPath;
		_VehicleArtLoader.Load();
	}

	void Drive()
	{
		// Only "bus" moves; other vehicle types stay where placed.
		if (ViewModel.UserVehicleObject.VehicleType != "bus")
		{
			return;
		}
		UserStructureObject stop = ViewModel.UserDataService.GetUserStructureObjectByStructureId(ViewModel.UserVehicleObject.RequireStructureId);
		Vector3 stopPosition = new Vector3(stop.PositionX, 0f, stop.PositionZ);
		// Without animation the bus starts at the stop, but Arrive still animates it away.
		if (!ViewModel.Animate)
		{
			ContentView.localPosition = stopPosition;
			Arrive();
			return;
		}
		ContentView.localPosition = stopPosition - Vector3.right * DriveDistance;
		ContentView.DOLocalMove(stopPosition, DriveTime).OnComplete(Arrive);
	}

	void Arrive()
	{
		// Captured so the completion publishes this vehicle even if ViewModel changes before the
		// tween ends.
		UserVehicleViewModel viewModel = ViewModel;
		viewModel.SpawnCharacterCommand.Execute(null);
		// The vehicle is removed only once it has driven off.
		ContentView.DOLocalMove(ContentView.localPosition + Vector3.right * DriveDistance, DriveTime).OnComplete(() =>
			Publish(new RemoveVehicleMessage(this) { UserVehicleObject = viewModel.UserVehicleObject }));
	}
}
