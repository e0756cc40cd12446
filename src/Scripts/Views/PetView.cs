/*
 * Pet character view. Besides forwarding serving-spot and leave-structure changes into AI memory,
 * it moves its blob shadow back and listens for worker job messages addressed to its character. A
 * matching message points the AI at the message's harness and marks the action as pending.
 */
using UnityEngine;
using PathologicalGames;
using Cirrious.CrossCore.WeakSubscription;
using Cirrious.MvvmCross.Binding;
using Cirrious.MvvmCross.Binding.Bindings.Target.Construction;
using Cirrious.MvvmCross.Binding.Bindings.Target;
using Cirrious.MvvmCross.Binding.BindingContext;
using BrineTor.Models;
using BrineTor.Messages;

public class PetView : CharacterView
{
    protected override void Awake()
    {
		base.Awake();
        this.DelayBind(() => {
            // This subscription is on the view model itself rather than the character object, with
            // the view model cast to PetViewModel.
            AddDisposable(ViewModel.WeakSubscribe(
                () => (ViewModel as PetViewModel).ShowAnimation, OnShowAnimationChanged));
            AddDisposable(ViewModel.UserCharacterObject.WeakSubscribe(
                () => ViewModel.UserCharacterObject.DesireServingSpotState, OnDesireServingSpotStateChanged));
            AddDisposable(ViewModel.UserCharacterObject.WeakSubscribe(
                () => ViewModel.UserCharacterObject.ForceLeaveStructure, OnForceLeaveStructureChanged));
        });
	}

    protected override void OnCharacterArt_LoadCompleted(System.Object sender = null, System.EventArgs e = null)
    {
        // Call base method.
        base.OnCharacterArt_LoadCompleted(sender,e);

        // Move Blob to fix position for Pet.
        CharacterBlob.localPosition = new Vector3(0f, 0.01f, -0.2f);
        
        // Message Subscribes.
        this.Subscribe<WorkerJobMessage>(OnWorkerJobMessage);
    }

    /// <summary>
    /// Messages for other characters are ignored. This writes through the AI navigator and memory,
    /// so it needs AddAI to have run.
    /// </summary>
    void OnWorkerJobMessage(WorkerJobMessage message)
    {

        if(ViewModel.UserCharacterObject.UserCharacterId != message.UserCharacterId)
            return;

        AINavigator.pathFinder.enabled = true;
        AIMemory.SetItem<GameObject>("target", message.Harness.gameObject);
        AIMemory.SetItem<Harness>("target_harness", message.Harness);
        // This overwrites the action_type value that is also fed from the character object's
        // ActionType.
        AIMemory.SetItem<string>("action_type", "pending");
        AIMemory.SetItem<string>("structure_type", message.Harness.UserStructureObject.StructureType);
    }

    void OnShowAnimationChanged(object sender = null, System.ComponentModel.PropertyChangedEventArgs e = null)
    {
        
    }

    void OnDesireServingSpotStateChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if((AIRig != null))
        {
            AIMemory.SetItem<string>("desire_serving_spot_state", ViewModel.UserCharacterObject.DesireServingSpotState);
        }
    }

    void OnForceLeaveStructureChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if((AIRig != null))
        {
            AIMemory.SetItem<bool>("force_leave_structure", ViewModel.UserCharacterObject.ForceLeaveStructure);
        }
    }
}
