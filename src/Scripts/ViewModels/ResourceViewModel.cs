/*
 * Resource structure that exposes the item it yields and starts a search when tapped while idle.
 * The tap checks the worker state, whether a search is allowed, whether items can be earned and
 * whether storage exists, in that order.
 */
using Cirrious.CrossCore.Core;
using BrineTor.Models;
using BrineTor.Services;
using UnityEngine;

public class ResourceViewModel : UserStructureViewModel
{	
	public ResourceViewModel() {}

    private EarnItemObject _ResourceItemObject;
	public EarnItemObject ResourceItemObject
	{
		get { return _ResourceItemObject; }
		set
		{
			_ResourceItemObject = value;
			RaisePropertyChanged(() => ResourceItemObject);
		}
	}

    public override void Init(UserStructureObject userStructureObject)
    {
        base.Init(userStructureObject);
        // The resource item is looked up by the structure type id, not the per-user structure id.
        ResourceItemObject = UserDataService.GetResourceItemForStructure(UserStructureObject.StructureId);
    }

    protected override void DoPerformActionWhenIdle()
    {
        // A tap does nothing while a worker is awaited or assigned; any worker id above 0 counts
        // as assigned.
        if(UserStructureObject.IsWaitingWorker || UserStructureObject.WorkerUserCharacterId > 0) return;
    
        ActionFailReason actionFailReason;
        // A refused search goes to the HUD failure handler with no item list, before earning
        // capacity is checked.
        if(!UserDataService.CanSearchUserStructure(UserStructureObject, out actionFailReason))
        {
            HUDViewModel.ActionFailReasonHandle(actionFailReason, null, UserStructureObject);
        }
        else if(UserDataService.CanEarnItem())
        {
            UserDataService.SearchUserStructure(UserStructureObject);
        }
        else if(UserDataService.GetStorageCount() > 0)
        {
            this.HUDViewModel.SelectedItem = this.HUDViewModel.StoragePanelViewModel;
            this.HUDViewModel.StoragePanelViewModel.Init(UserDataService.GetUserStructureObject("storage", string.Empty), true);   
        }
        else
        {
            EffectPopUpText = "Repair storage first";
        }
    }
}
