/*
 * Switches a resource structure between its three state objects, or drives a Spine animation when
 * the art has one, and toggles a resource-ready effect on whichever object is active. The art load
 * callback locates State_2 and State_3 under Object, records whether Spine is present, and applies
 * the appearance. ShowTapEffect plays a one-shot reaction that returns to the idle loop.
 */
using System;
using UnityEngine;
using BrineTor.Models;
using Cirrious.MvvmCross.Views;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.CrossCore.WeakSubscription;
using Spine;

public class ResourceView : StructureView
{
	protected Transform State2;

	protected Transform State3;

	private Transform ActivatedState;

	private bool HasSpine;

	private string[] AnimationNameList = { "Idle","Cooldown"};

	public new ResourceViewModel ViewModel {
		get { return (ResourceViewModel)base.ViewModel; }
		set { base.ViewModel = value; }
	}
	
	protected override void OnStructureArt_LoadCompleted (object sender, EventArgs e)	
	{
		base.OnStructureArt_LoadCompleted (sender,e);

		State2 = StructureArt.FindChild ("Object/State_2");
		State3 = StructureArt.FindChild ("Object/State_3");
		HasSpine = GetComponentsInChildren<Spine.Unity.SkeletonAnimation> (true).Length > 0;
		UpdateStructureAppearance ();
	}

	private string LastStructureAction = string.Empty;

	protected override void UpdateStructureAppearance ()
    {
		// All three state objects are required; if any is missing, nothing changes and
		// LastStructureAction is not updated.
		if (State1 == null || State2 == null || State3 == null) {
			return;
		}

		if(HasSpine == false)
		{
			if (ViewModel.UserStructureObject.ActionType == "cooldown") {
				if(ActivatedState != null)
				{
					ViewModel.InteractEffect.ResourceReadyEffect(ActivatedState,ViewModel.UserStructureObject.UserStructureId,false);	
				}
				// During cooldown, State2 shows while time remains and State3 shows once
				// RemainActionTime reaches exactly 0; State1 is left as it was.
				State2.gameObject.SetActive (ViewModel.UserStructureObject.RemainActionTime > 0);		
				State3.gameObject.SetActive (ViewModel.UserStructureObject.RemainActionTime == 0);							
			} else {	
				State2.gameObject.SetActive (false);						
				
				bool hasResource;
				if(ViewModel.UserStructureObject.ActionType == "prebuild")
				{
					hasResource = !ViewModel.InWorkerQueue; // has resource if not in worker queue
				}
				else
				{
					hasResource = ViewModel.UserStructureObject.ActionType == "idle" || ViewModel.UserStructureObject.ActionType == "search";
				}
				
				State1.gameObject.SetActive (!hasResource);				
				State3.gameObject.SetActive (hasResource);
				
				if(hasResource == true)
				{
					// State1 was just deactivated whenever hasResource is true, so this always
					// resolves to State3.
					ActivatedState = State1.gameObject.activeSelf == false ? State3 : State1;
					// Negative ids get no ready effect.
					if(ViewModel.UserStructureObject.UserStructureId >=0)
					{
						ViewModel.InteractEffect.ResourceReadyEffect(ActivatedState,ViewModel.UserStructureObject.UserStructureId,true);
					}
				}
			}
		}
		else
		{
			State3.gameObject.SetActive (true);
			ActivatedState = State3;

			// The Spine animation is restarted only when the action type differs from the last
			// call, so repeated notifications keep the current loop running.
			if (ViewModel.UserStructureObject.ActionType.Equals (LastStructureAction)) {
				return;
			}

			StructureAnimation = GetComponentInChildren<Spine.Unity.SkeletonAnimation> ();
		
			string aniName = "Idle";

			// Any action type not matched below, including search, keeps the default Idle and
			// leaves the ready effect as it is.
			if (ViewModel.UserStructureObject.ActionType == "build" || ViewModel.UserStructureObject.ActionType == "prebuild") {
				aniName = "Idle";
			} else if (ViewModel.UserStructureObject.ActionType == "cooldown") {
				aniName = "Cooldown";

				ViewModel.InteractEffect.ResourceReadyEffect(ActivatedState,ViewModel.UserStructureObject.UserStructureId, false);
			} else if (ViewModel.UserStructureObject.ActionType == "idle") {
				ViewModel.InteractEffect.ResourceReadyEffect(ActivatedState,ViewModel.UserStructureObject.UserStructureId, true);
				aniName = "Idle";
			}

			SetStructureAnimation (aniName, true);
		}
		LastStructureAction = ViewModel.UserStructureObject.ActionType;
     }

	public override void ShowTapEffect ()
	{
		base.ShowTapEffect ();
		if(StructureAnimation == null)
		return;

		if(ViewModel.UserStructureObject.ActionType == "idle")
		{
			string aniName = "Touched";
			// Touched plays once on track 1, and its Complete handler puts the looping Idle back
			// on the same track.
			StructureAnimation.state.SetAnimation (1, aniName, false).Complete += (Spine.AnimationState ani, int i, int y) => {
				StructureAnimation.state.SetAnimation (1, "Idle", true);
			};
		}
	}

	/// <summary>
	/// Each listed name ends in ClearTrack(1), so this empties track 1; it does nothing until
	/// StructureAnimation has been found.
	/// </summary>
	public void StopAllAnimations()
	{
		foreach(string name in AnimationNameList)
		{			
			SetStructureAnimation (name, false);
		}
	}

	private void SetStructureAnimation (string name, bool enable)
	{
		if (StructureAnimation == null)
			return;

		// Disabling clears track 1 whatever the name, since every animation here runs on that
		// track.
		if (!enable) {
			StructureAnimation.state.ClearTrack (1);
			return;
		}

		if (StructureAnimation.Skeleton.Data.FindSkin (name) != null) {
			StructureAnimation.Skeleton.SetSkin (name);
		} else {
			StructureAnimation.Reset ();
		}
		StructureAnimation.Skeleton.SetToSetupPose ();
		StructureAnimation.state.SetAnimation (1, name, true);
	}

	protected override void OnActionTypeChanged (object sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		base.OnActionTypeChanged (sender, e);
	}
}
