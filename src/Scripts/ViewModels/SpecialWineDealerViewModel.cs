/*
 * Character view model for the special wine dealer that shows whether the player holds any wine
 * items and handles the dealer's enter, tap and leave actions. Entering a structure saves the
 * position first and then switches the action to "order". Leaving sets "leave" and skips the base
 * idle reset and tutorial check.
 */
using System.Linq.Expressions;
using Cirrious.CrossCore.WeakSubscription;
using BrineTor.Messages;
using BrineTor.Models;
using UnityEngine;
using Vectrosity;

public class SpecialWineDealerViewModel : UserCharacterViewModel
{
    public SpecialWineDealerViewModel() : base()
    {
    }

    private bool _HasSpecialWine;
    public bool HasSpecialWine {
        get { return _HasSpecialWine; }
        set { _HasSpecialWine = value; RaisePropertyChanged(() => HasSpecialWine); }
    }

    public override void Init(UserCharacterObject userCharacterObject)
    {
        base.Init(userCharacterObject);

        OnUserWineItemUpdated();
    }

    protected override void DoPerformActionWhenOrder()
    {
        HUDViewModel.SelectedItem = HUDViewModel.SpecialWineDealerPanelViewModel;
    }

    protected override void OnEnterStructure(CharacterActionParameters parameters)
    {
        UserCharacterObject.PositionX = parameters.Position.x;
        UserCharacterObject.PositionZ = parameters.Position.z;
        UserCharacterObject.Rotation = parameters.Rotation;
        UserDataService.UpdateUserCharacterPosition(UserCharacterObject);

        UserDataService.UpdateUserCharacterAction(UserCharacterObject, "order", parameters.ActionUserStructureId, parameters.Spot);
    }

    protected override void DoLeaveStructure()
    {
        UserDataService.UpdateUserCharacterAction(UserCharacterObject, "leave", 0, 0);
    }

    /// <summary>
    /// The default arguments let Init call this without event data. The flag turns true as soon as
    /// the wine item list has one or more entries.
    /// </summary>
    public void OnUserWineItemUpdated(object sender = null, UserWineItemUpdatedEventArgs e = null)
    {
        HasSpecialWine = UserDataService.GetUserWineItemList().Count > 0;
    }
}
