/*
 * Shows how many achievements are finished on a house structure and opens the achievement panel on
 * an idle tap. The count is refreshed on Init, after each finished action and whenever
 * achievements change.
 */
using System.Linq;
using Cirrious.CrossCore.Core;
using BrineTor.Models;
using BrineTor.Services;
using UnityEngine;

/// <summary>
/// 用途：房屋視圖模型
/// </summary>
public class HouseViewModel : UserStructureViewModel
{
	public HouseViewModel() {}

	private int _FinishedAchievementCount;

	public int FinishedAchievementCount
	{
		get { return _FinishedAchievementCount; }
		set
		{
			_FinishedAchievementCount = value;
			RaisePropertyChanged(() => FinishedAchievementCount);
		}
	}

    protected override void DoPerformActionWhenIdle()
    {
        // If the HUD has no achievement panel, the tap does nothing, including the sound.
        if(this.HUDViewModel.AchievementPanelViewModel != null)
        {
            this.HUDViewModel.SelectedItem = this.HUDViewModel.AchievementPanelViewModel;
            this.HUDViewModel.AchievementPanelViewModel.Init();
            UserDataService.IMvxSound.Play("sfx_generic_house_click");
        }
    }

    public override void Init(UserStructureObject userStructureObject)
    {
        base.Init(userStructureObject);

        UpdateFinishedAchievement();
    }

    public override void OnUserStructureActionFinished(object sender, UserStructureActionFinishedEventArgs e)
    {
        base.OnUserStructureActionFinished(sender, e);

        UpdateFinishedAchievement();
    }

    public void OnAchievementUpdated(object sender, AchievementUpdatedEventArgs e)
    {
        UpdateFinishedAchievement();
    }

    public void UpdateFinishedAchievement()
    {
        // The count is recomputed only while the structure is idle; in any other state the last
        // value is kept.
        if(UserStructureObject.ActionType == "idle")
        {
            // Counts the user's achievements whose State is exactly "finished"; for example, three
            // finished out of ten gives 3.
            int finishedAchievementCount = UserDataService.GetUserAchievementObjectList().Where(x => x.State == "finished").Count();
            FinishedAchievementCount = finishedAchievementCount;
        }
    }
}
