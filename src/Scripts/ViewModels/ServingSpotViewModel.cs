/*
 * Opens the order panel of the guest waiting at this serving spot when it is tapped, but only once
 * the user reaches level 5.
 */
using Cirrious.CrossCore.Core;
using BrineTor.Models;
using BrineTor.Services;
using System.Linq;

/// <summary>
/// 用途：上菜點視圖模型
/// </summary>
public class ServingSpotViewModel : UserStructureViewModel
{
	public ServingSpotViewModel() {}

    protected override void DoPerformActionWhenIdle()
    {
        // Levels 1 to 4 get the unlock popup; level 5 and above proceed.
        if(UserDataService.UserDataObject.UserLevel < 5)
        {
            EffectPopUpText = "Unlock at level 5!";
        }
        else
        {
            // Finds the first character that is ordering at this spot and whose desired spot state
            // is "present"; if there is none, the tap does nothing.
            var userCharacterObject = UserDataService.UserCharacterObjectList.FirstOrDefault(x => x.ActionType == "order" && x.ActionUserStructureId == UserStructureObject.UserStructureId && x.DesireServingSpotState == "present");
            if(userCharacterObject != null)
            {
                this.HUDViewModel.GuestItemOrderPanelViewModel.Init(userCharacterObject);
                this.HUDViewModel.SelectedItem = this.HUDViewModel.GuestItemOrderPanelViewModel;
            }
        }
    }
}
