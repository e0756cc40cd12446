/*
 * Shows one treasure-box structure and lets the player remove it through the user data service.
 * Init stores the first "remove" item requirement for the structure. The remove command runs a
 * check-then-remove step. If that step fails, it hands the fail reason, the stored requirement and
 * a retry callback to the HUD view model, and the callback runs the same step again.
 */
using System.Collections.Generic;
using System.Linq;
using Cirrious.MvvmCross.ViewModels;
using System.Windows.Input;
using BrineTor.Services;
using BrineTor.Models;

public class TreasureBoxViewModel : UserStructureViewModel
{
    #region RemoveItemObject
    private ItemRequirementObject _RemoveItemObject;
    public ItemRequirementObject RemoveItemObject
    {
        get { return _RemoveItemObject; }
        set
        {
            _RemoveItemObject = value;
            RaisePropertyChanged(() => RemoveItemObject);
        }
    }
    #endregion

    public override void Init(UserStructureObject userStructureObject)
    {
        base.Init(userStructureObject);

        // base.Init must run first so UserStructureObject is set. First() throws if the service
        // returns no "remove" requirement for this structure id.
        RemoveItemObject = UserDataService.GetItemRequirementList("remove", UserStructureObject.StructureId, 1).First();
    }

    #region RemoveCommand
    IMvxCommand _RemoveCommand;
    public ICommand RemoveCommand
    {
        get
        {
            return _RemoveCommand ??
                (_RemoveCommand = new MvxCommand(DoRemove));
        }
    }

    public void DoRemove()
    {
        ActionFailReason actionFailReason;
        if ((actionFailReason = RemoveAction()) != ActionFailReason.Success)
        {
            HUDViewModel.ActionFailReasonHandle(actionFailReason, new List<ItemRequirementObject>()
            {
                RemoveItemObject
            }, 0, 0, 0,
            delegate (bool isAllItemBought)
            {
                // Runs the same check-then-remove step again. The isAllItemBought flag passed back
                // is not read here.
                RemoveAction();
            }, UserDataService.GetStatisticName("treasure", "remove_TreasureBox"), UserStructureObject);
        }
    }


    /// <summary>
    /// Removes the structure only when the service's check passes. The returned reason is what
    /// DoRemove compares with Success.
    /// </summary>
    private ActionFailReason RemoveAction()
    {
        ActionFailReason actionFailReason;

        //檢查是否能移除
        if (UserDataService.CanRemoveUserStructure(UserStructureObject, out actionFailReason))
            UserDataService.RemoveUserStructure(UserStructureObject);

        return actionFailReason;
    }
    #endregion
}
