/*
 * Guest character view that copies four more character-object properties into AI memory, each
 * under its own key and only once an AI rig exists. It inherits art loading and AI setup from
 * CharacterView.
 */
using UnityEngine;
using PathologicalGames;
using Cirrious.CrossCore.WeakSubscription;
using Cirrious.MvvmCross.Binding;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Bindings.Target.Construction;
using Cirrious.MvvmCross.Binding.Bindings.Target;
using BrineTor.Models;

public class GuestView : CharacterView
{

    protected override void Awake()
    {
		base.Awake();
        // A second delayed callback, added after the base one has been registered in base.Awake.
        this.DelayBind(() => {
            AddDisposable(ViewModel.UserCharacterObject.WeakSubscribe(
                () => ViewModel.UserCharacterObject.RemainStructureTime, OnRemainStructureTimeChanged));
            AddDisposable(ViewModel.UserCharacterObject.WeakSubscribe(
                () => ViewModel.UserCharacterObject.DesireFacilityState, OnDesireFacilityStateChanged));
            AddDisposable(ViewModel.UserCharacterObject.WeakSubscribe(
                () => ViewModel.UserCharacterObject.DesireServingSpotState, OnDesireServingSpotStateChanged));
            AddDisposable(ViewModel.UserCharacterObject.WeakSubscribe(
                () => ViewModel.UserCharacterObject.ForceLeaveStructure, OnForceLeaveStructureChanged));
        });
	}
    
    /// <summary>
    /// Each handler writes the current property value, not the event data, so the memory holds the
    /// latest value whenever a change is raised.
    /// </summary>
    void OnRemainStructureTimeChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if((AIRig != null))
        {
            AIMemory.SetItem<int>("remain_structure_time", ViewModel.UserCharacterObject.RemainStructureTime);
        }
    }

    void OnDesireFacilityStateChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if((AIRig != null))
        {
            AIMemory.SetItem<string>("desire_facility_state", ViewModel.UserCharacterObject.DesireFacilityState);
        }
    }

    void OnDesireServingSpotStateChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if((AIRig != null))
        {
            AIMemory.SetItem<string>("desire_serving_spot_state", ViewModel.UserCharacterObject.DesireServingSpotState);
        }
    }

    /// <summary>
    /// Stored as a bool, unlike the string states above.
    /// </summary>
    void OnForceLeaveStructureChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if((AIRig != null))
        {
            AIMemory.SetItem<bool>("force_leave_structure", ViewModel.UserCharacterObject.ForceLeaveStructure);
        }
    }
}
