/*
 * Opens the train fetcher panel when the idle structure is tapped.
 */
using Cirrious.CrossCore.Core;
using BrineTor.Models;
using BrineTor.Services;
using UnityEngine;

/// <summary>
/// 用途：火車視圖模型
/// </summary>
public class FetcherViewModel : UserStructureViewModel
{
	public FetcherViewModel() {}

    /// <summary>
    /// 用途：當我已使用火車
    /// </summary>
    protected override void DoPerformActionWhenIdle()
    {
        this.HUDViewModel.SelectedItem = this.HUDViewModel.TrainFetcherPanelViewModel;
    }
}
