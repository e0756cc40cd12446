/*
 * Handles an obstacle structure that can be removed. Init loads the item cost of removal, and the
 * remove command attempts removal through UserDataService. When removal is refused, the fail
 * reason and that cost go to the HUD handler, whose callback tries again. Tapping the obstacle
 * while it is locked also publishes a message that selects its tile group.
 */
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Core;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.MvvmCross.ViewModels;
using BrineTor.Messages;
using BrineTor.Models;
using BrineTor.Services;
using UnityEngine;

public class ObstacleViewModel : UserStructureViewModel
{	
	public ObstacleViewModel() {}

    /// <summary>
    /// Holds the first removal requirement, which DoRemove passes to the HUD handler as the list of
    /// items needed.
    /// </summary>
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

    public override void Init(UserStructureObject userStructureObject)
    {
        base.Init(userStructureObject);
        // Because First() is used, Init throws if no "remove" requirement is returned for this
        // structure.
        RemoveItemObject = UserDataService.GetItemRequirementList("remove", UserStructureObject.StructureId, 1).First();
    }

    private ICommand _RemoveCommand;
    public ICommand RemoveCommand // 移除指令
    {
        // The command is created lazily on first read and reused after that.
        get { return _RemoveCommand ?? (_RemoveCommand = new MvxCommand(DoRemove)); }
    }
    public void DoRemove() // 執行移除
    {
        ActionFailReason actionFailReason;
        // ActionFailReason.None counts as success; any other value sends the user to the HUD
        // failure flow.
        if((actionFailReason = RemoveAction()) != ActionFailReason.None)
        {
            HUDViewModel.ActionFailReasonHandle(actionFailReason, new List<ItemRequirementObject>() { RemoveItemObject }, 0, 0, 0
                , (isAllItemBought) =>
                    {
                        // The retry runs whatever value isAllItemBought has, and its fail reason
                        // is discarded.
                        RemoveAction();
                    }
                , UserDataService.GetStatisticName("obstacle", "remove_obstacle")
                , UserStructureObject);
        }
    }

    private ActionFailReason RemoveAction()
    {
        ActionFailReason actionFailReason;
        if(UserDataService.CanRemoveUserStructure(UserStructureObject, out actionFailReason))
        {
            UserDataService.RemoveUserStructure(UserStructureObject);
        }
        // The reason comes from CanRemoveUserStructure's out parameter, whether or not the removal
        // happened.
        return actionFailReason;
    }


    protected override void DoPerformActionWhenLocked()
    {
        base.DoPerformActionWhenLocked();

        // The base locked handling runs first; then the tile group id is published so the land
        // under the obstacle gets selected.
        Publish(new SelectTileGroupMessage(this) {
            TileGroupId = UserStructureObject.TileGroupId
        });
    }
}
