/*
 * Backs a modal offering three ways past a missing free worker: speed up the structure a worker is
 * busy on, buy another worker through the build panel, or pay gems to finish this structure. Init
 * must run first to store the close callback, pick the worker to offer and price the rush.
 * GetSpeedCost fills BuildingStructureObject, which DoSpeedup then reads.
 */
using System;
using System.Windows.Input;
using Cirrious.CrossCore.WeakSubscription;
using Cirrious.MvvmCross.ViewModels;
using EvdaFen.Simulation;
using EvdaFen.Threading;
using BrineTor.Messages;
using BrineTor.Models;
using BrineTor.Models.DB;
using BrineTor.Services;
using UnityEngine;
using System.Linq;

public class NotEnoughWorkerPanelViewModel : BaseViewModel, IModalViewModel
{
    Action<bool> OnCloseCallBack;
    bool _ShowCloseButton;
    public bool ShowBuyMoreButton { get { return _ShowCloseButton; } set { _ShowCloseButton = value;RaisePropertyChanged(()=>ShowBuyMoreButton); } }
    CharacterStatusObject _CharacterStatusObject;
    public CharacterStatusObject CharacterStatusObject { get { return _CharacterStatusObject; } set { _CharacterStatusObject = value;RaisePropertyChanged(()=>CharacterStatusObject); } }
    public UserStructureObject BuildingStructureObject { get; set; }
    public UserStructureObject UserStructureObject { get; set; }

    ICommand _SpeedupCommand;
    public ICommand SpeedupCommand { get { return _SpeedupCommand ?? (_SpeedupCommand = new MvxCommand(() => DoSpeedup())); } }

    void DoSpeedup()
    {
        
        // Camera target is offset by 3 on x and z, e.g. a structure at (10,0,12) gives (7,0,9).
        CameraController.Instance.FlyTo(BuildingStructureObject.Position - new Vector3(3,0,3), true);

        Publish(new RemovePreBuildStructureMessage(this));

        DoClose();
    }

    ICommand _BuyMoreCommand;
    public ICommand BuyMoreCommand { get { return _BuyMoreCommand ?? (_BuyMoreCommand = new MvxCommand(() => DoBuyMore())); } }

    void DoBuyMore()
    {
        // Closing first fires the callback with false before the build panel opens on sub-tab 1.
        DoClose();
        HUDViewModel.SelectedItem = HUDViewModel.BuildPanelViewModel;
        HUDViewModel.BuildPanelViewModel.CurrentSubTabIndex = 1;
        HUDViewModel.BuildPanelViewModel.LoadListCommand.Execute(BuildPanelViewModel.BuildSelectType.Special);
        HUDViewModel.BuildPanelViewModel.TargetCommand.Execute(BuildPanelViewModel.TargetItemType.Character);

        // Once the build panel reports it is displayed, the list reloads with the worker subset.
        HUDViewModel.BuildPanelViewModel.OnDisplayedCallBack = () =>
        {
            HUDViewModel.BuildPanelViewModel.LoadListCommand.Execute(BuildPanelViewModel.BuildSelectType.SpecialWorker);
        };
    }


    ICommand _BuildCommand;
    public ICommand BuildCommand { get { return _BuildCommand ?? (_BuildCommand = new MvxCommand(() => DoBuild())); } }

    void DoBuild()
    {
        // Unaffordable rushes go to the shared failure handler instead.
        if (UserDataService.CanSpendGem(UserStructureObject.RushGem))
        {
            // Invoked with true and nulled before DoClose, so the queued close does not also
            // report false.
            if (OnCloseCallBack != null)
                OnCloseCallBack(true);
            OnCloseCallBack = null;

            UserDataService.RushUserStructure(UserStructureObject);
            UserDataService.PlayAudio("sfx_rush");
            DoClose();
        }
        else
        {
            HUDViewModel.ActionFailReasonHandle(ActionFailReason.NotEnoughGem, null, UserStructureObject);
        }
    }

    public bool HasFreeWorker()
    {
        return true;
    }

    public void Init(Action<bool> callBack = null,UserStructureObject userStructureObject=null)
    {
        OnCloseCallBack = callBack;

        ShowBuyMoreButton = UserDataService.HasWorkerToBuy();

        // Picks the lowest-unlock-level character that is neither level-locked nor purchased; if
        // none qualifies, the previous value stays.
        foreach (CharacterStatusObject targetChracaterStatusObject in UserDataService.GetCharacterStatusObjectList().OrderBy(x => x.UnlockLevel))
        {
            if (targetChracaterStatusObject.LevelLocked || targetChracaterStatusObject.Purchased) continue;
            CharacterStatusObject = targetChracaterStatusObject;
            break;
        }
            
        UserStructureObject = userStructureObject;

        // RushGem is replaced by the build-period price only when a build count exists; the
        // structure argument must be non-null because its StructureId is read.
        StructureBuildCount structureBuildCount = UserDataService.GetStructureBuildCount(userStructureObject.StructureId);
        if (structureBuildCount != null)
            UserStructureObject.RushGem = UserDataService.GetRushGem(structureBuildCount.BuildPeriod);
    }

    protected override bool DoClose()
    {
        bool result = base.DoClose();
        // Runs later on the main thread, so it sees whatever OnCloseCallBack holds then; the null
        // check and reset limit the callback to one call.
        UIThreadDispatcher.Instance.EnqueueOnMainThread(() =>
        {
            if(OnCloseCallBack != null)
            {
                OnCloseCallBack(false);
                OnCloseCallBack = null;
            }
        });

        return true;
    }


    /// <summary>
    /// Returns 0 when no nearest worker is found; otherwise stores the busy structure in
    /// BuildingStructureObject and prices its remaining action time.
    /// </summary>
    public int GetSpeedCost()
    {
        int gems = 0;
        UserCharacterObject targetUserCharacterObject = UserDataService.GetNearestWorker(UserStructureObject, false);
        if (targetUserCharacterObject != null)
        {
            BuildingStructureObject = UserDataService.GetUserStructureObject(targetUserCharacterObject.ActionUserStructureId);
            gems = UserDataService.GetRushGem(BuildingStructureObject.RemainActionTime);
        }
        return gems;
    }
}
