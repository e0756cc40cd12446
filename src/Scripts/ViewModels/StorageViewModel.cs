/*
 * Opens the storage panel for this structure when it is tapped while idle.
 */
using Cirrious.CrossCore.Core;
using BrineTor.Models;
using BrineTor.Services;

/// <summary>
/// 用途：倉庫視圖模型
/// </summary>
public class StorageViewModel : UserStructureViewModel
{
	public StorageViewModel() {}

    protected override void DoPerformActionWhenIdle()
    {
        this.HUDViewModel.SelectedItem = this.HUDViewModel.StoragePanelViewModel;
        // Passes false, whereas the factory and resource fallbacks pass true.
        this.HUDViewModel.StoragePanelViewModel.Init(UserStructureObject, false);
    }
}
