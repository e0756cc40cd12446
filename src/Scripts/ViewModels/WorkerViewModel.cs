/*
 * Character view model for workers, who pick their job from the structure they enter and ask for
 * new work when they leave. Leaving runs the base idle reset and tutorial check and then asks the
 * service to assign the next job.
 */
using Cirrious.CrossCore.WeakSubscription;
using BrineTor.Messages;
using BrineTor.Models;
using UnityEngine;
using Vectrosity;

public class WorkerViewModel : UserCharacterViewModel
{
    public WorkerViewModel() : base()
    {
    }

    protected override void OnEnterStructure(CharacterActionParameters parameters)
    {
        UserCharacterObject.PositionX = parameters.Position.x;
        UserCharacterObject.PositionZ = parameters.Position.z;
        UserCharacterObject.Rotation = parameters.Rotation;
        UserDataService.UpdateUserCharacterPosition(UserCharacterObject);

        // The job is chosen from the target structure. Build state is checked before structure
        // type, so a broken resource gets "repair" rather than "search". Any other case sends an
        // empty action type.
        var userStructureObject = UserDataService.GetUserStructureObject(parameters.ActionUserStructureId, 0);
        var actionType = string.Empty;
        if (userStructureObject.ActionType == "prebuild")
        {
            actionType = "build";
        }
        else if (userStructureObject.ActionType == "broken")
        {
            actionType = "repair";
        }
        else if (userStructureObject.StructureType == "resource")
        {
            actionType = "search";
        }
        else if (userStructureObject.StructureType == "obstacle" || userStructureObject.StructureType == "treasure_box")
        {
            actionType = "remove";
        }
        else if (userStructureObject.StructureType == "adventure")
        {
            actionType = "adventure";
        }

        UserDataService.UpdateUserCharacterAction(UserCharacterObject, actionType, parameters.ActionUserStructureId, parameters.Spot);
    }

    protected override void DoLeaveStructure()
    {
        // The base idle reset runs before the service is asked to assign the next job.
        base.DoLeaveStructure();
        UserDataService.AssignWorkerJob();
    }
	
}
