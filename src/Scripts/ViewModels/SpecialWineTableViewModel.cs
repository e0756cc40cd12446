/*
 * Opens the special wine dealer panel while the dealer character is ordering; otherwise an idle
 * tap, and any tap during cooldown, shows a fixed popup.
 */
using Cirrious.CrossCore.Core;
using BrineTor.Models;
using BrineTor.Services;

/// <summary>
/// 用途：秘密酒桌視圖模型
/// </summary>
public class SpecialWineTableViewModel : UserStructureViewModel
{
	public SpecialWineTableViewModel() {}

    protected override void DoPerformActionWhenIdle()
    {
        var userCharacterObject = UserDataService.GetUserCharacterObject("special_wine_dealer");
        // Both a missing dealer and a dealer in any action other than "order" lead to the popup.
        if(userCharacterObject != null && userCharacterObject.ActionType == "order")
        {
            this.HUDViewModel.SelectedItem = this.HUDViewModel.SpecialWineDealerPanelViewModel;
        }
        else
        {
            EffectPopUpText = "Nice table";
        }
    }

    protected override void DoPerformActionWhenCooldown()
    {
        EffectPopUpText = "Nice table";
    }
}
