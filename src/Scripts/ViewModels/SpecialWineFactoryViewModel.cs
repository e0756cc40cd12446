/*
 * Tracks the wine item that belongs to one wine factory structure and decides what an idle tap
 * does. Init and OnUserWineItemUpdated refresh the item by the structure's id. With an item
 * present, the tap earns it and shows a reward panel, or opens wine storage, or shows a popup.
 * With no item, it opens the wine factory panel.
 */
using Cirrious.CrossCore.Core;
using BrineTor.Models;
using BrineTor.Services;

/// <summary>
/// 用途：秘密酒工廠視圖模型
/// </summary>
public class SpecialWineFactoryViewModel : UserStructureViewModel
{
	public SpecialWineFactoryViewModel() {}

    private UserItemObject _UserWineItemObject;
    public UserItemObject UserWineItemObject
    {
        get { return _UserWineItemObject; }
        set
        {
            _UserWineItemObject = value;
            RaisePropertyChanged(() => UserWineItemObject);
        }
    }

    public override void Init(UserStructureObject userStructureObject)
    {
        base.Init(userStructureObject);
        UpdateWineItem();
    }

    public void OnUserWineItemUpdated(object sender, UserWineItemUpdatedEventArgs e)
    {
        UpdateWineItem();
    }

    public void UpdateWineItem()
    {
        // Can be null; the idle tap treats null as nothing to collect.
        UserWineItemObject = UserDataService.GetUserWineItemObjectByUserStructureId(UserStructureObject.UserStructureId);
    }

    protected override void DoPerformActionWhenIdle()
    {
        if(UserWineItemObject != null)
        {
            // Order matters: an earnable item is collected first, then an existing wine storage is
            // offered, then the repair popup.
            if(UserDataService.CanEarnUserWineItem())
            {
                this.HUDViewModel.SelectedItem = this.HUDViewModel.SpecialWineRewardPanelViewModel;
                // The reward panel is initialized with the item before EarnUserWineItem is called
                // on it.
                this.HUDViewModel.SpecialWineRewardPanelViewModel.Init(UserWineItemObject);
                UserDataService.EarnUserWineItem(UserWineItemObject);
            }
            else if(UserDataService.GetSpecialWineStorageCount() > 0)
            {
                this.HUDViewModel.SelectedItem = this.HUDViewModel.SpecialWineStoragePanelViewModel;
                // The true flag matches the other fallback opens of a storage panel; a direct tap
                // on wine storage passes false.
                this.HUDViewModel.SpecialWineStoragePanelViewModel.Init(UserDataService.GetUserStructureObject("special_wine_storage", string.Empty), true);   
            }
            else
            {
                EffectPopUpText = "Repair Wine Cellar first";
            }
        }
        else
        {
            this.HUDViewModel.SelectedItem = this.HUDViewModel.SpecialWineFactoryPanelViewModel;
            this.HUDViewModel.SpecialWineFactoryPanelViewModel.Init(UserStructureObject);
        }
    }
}
