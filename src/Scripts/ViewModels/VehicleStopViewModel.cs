/*
 * An idle vehicle stop opens the upgrade panel, makes it the HUD selection and initialises it with
 * this structure.
 */
using BrineTor.Models;

public class VehicleStopViewModel : UserStructureViewModel
{
	protected override void DoPerformActionWhenIdle()
	{
		HUDViewModel.SelectedItem = HUDViewModel.UpgradePanelViewModel;
		HUDViewModel.UpgradePanelViewModel.Init(UserStructureObject);
	}
}
