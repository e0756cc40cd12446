/// <summary>
/// Bus stop structure view that exposes a typed VehicleStopViewModel and checks the
/// "RepairBusStop1" tutorial after delayed binding completes.
/// </summary>
public class VehicleStopView : StructureView
{
	#region Getters / Setters
	public new VehicleStopViewModel ViewModel
	{
		get { return (VehicleStopViewModel)base.ViewModel; }
		set { base.ViewModel = value; }
	}
	#endregion

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void OnDelayBindComplete()
	{
		base.OnDelayBindComplete();
		ViewModel.UserDataService.CheckStartTutorial("RepairBusStop1");
	}
}
