using Cirrious.MvvmCross.Binding.BindingContext;

/// <summary>
/// A vehicle in the world, a cell of the vehicle list: shows the vehicle's art.
/// </summary>
public class VehicleView : BaseCollectionViewCell<UserVehicleViewModel>
{
	private ArtLoader _VehicleArtLoader;

	protected override void Awake()
	{
		base.Awake();
		this.DelayBind(InitVehicleArt);
	}

	void InitVehicleArt()
	{
		if (_VehicleArtLoader == null)
		{
			_VehicleArtLoader = ContentView.gameObject.AddComponent<ArtLoader>();
		}
		_VehicleArtLoader.AssetBundleName = ViewModel.UserVehicleObject.BundleName;
		_VehicleArtLoader.PrefabName = ViewModel.UserVehicleObject.PrefabPath;
		_VehicleArtLoader.Load();
	}
}
