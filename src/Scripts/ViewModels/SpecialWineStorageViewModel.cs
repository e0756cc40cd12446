/*
 * Opens the special wine storage panel for this structure when it is tapped while idle.
 */
using Cirrious.CrossCore.Core;
using BrineTor.Models;
using BrineTor.Services;

/// <summary>
/// 用途：秘密酒票存放點視圖模型
/// </summary>
public class SpecialWineStorageViewModel : UserStructureViewModel
{
	public SpecialWineStorageViewModel() {}

    protected override void DoPerformActionWhenIdle()
    {
        this.HUDViewModel.SelectedItem = this.HUDViewModel.SpecialWineStoragePanelViewModel;
        // Passes false here, whereas the wine factory's fallback path passes true.
        this.HUDViewModel.SpecialWineStoragePanelViewModel.Init(UserStructureObject, false);
    }
}
