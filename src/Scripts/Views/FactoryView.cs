/*
 * Drives a structure's animation from its view model, using Unity Animators or a Spine skeleton
 * depending on what the loaded art contains. Awake defers four subscriptions until binding: three
 * rerun UpdateCraftingAnimation and one replays a named animal animation. The art load callback
 * caches the animators and the Spine flag, then applies the crafting animation once, so later
 * notifications reuse that cached state.
 */
using System;
using UnityEngine;
using Cirrious.MvvmCross.Views;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.CrossCore.WeakSubscription;
using BrineTor.Models;
using Cirrious.MvvmCross.ViewModels;

public class FactoryView : StructureView
{
	/// <summary>
	/// True only for animal-type structures whose UserStructureId is not -1, and it gates the
	/// animal-only animations and effects below.
	/// </summary>
	public bool IsAnimal						{ get  { return (ViewModel.UserStructureObject.IsAnimalType && ViewModel.UserStructureObject.UserStructureId != -1) ? true : false ; } }	

	private Animator[] _Animator;

	/// <summary>
	/// Set when the art load completes; when true, the Animator branches below are skipped and
	/// Spine track 1 is used instead.
	/// </summary>
	private bool HasSpine = false;

	private string LastStructureAction = string.Empty;

	public new FactoryViewModel ViewModel {
		get { return (FactoryViewModel)base.ViewModel; }
		set { base.ViewModel = value; }
	}

	protected override void Awake ()
	{
		base.Awake ();

		this.DelayBind (() => {
			AddDisposable (
				ViewModel.UserStructureObject
					.WeakSubscribe<bool> (
						() => this.ViewModel.UserStructureObject.IsCrafting, UpdateCraftingAnimation
					)
			);
			AddDisposable (
				ViewModel
					.WeakSubscribe<int> (
						() => this.ViewModel.UserFactoryItemCount, UpdateCraftingAnimation
					)
			);
			AddDisposable (
				ViewModel.WeakSubscribe<bool>(
					() => this.ViewModel.IsUpdateAnimation,UpdateCraftingAnimation
					)
			);
			AddDisposable (
				ViewModel.WeakSubscribe<string>(
					() => this.ViewModel.AnimationName, OnAnimationNameChanged
					)							
			);	
		});
	}

	protected override void OnEnable ()
	{
		base.OnEnable ();

	}

	protected override void Start ()
	{
		base.Start ();
	}

	protected override void OnStructureArt_LoadCompleted (object sender, EventArgs e)
	{
		base.OnStructureArt_LoadCompleted (sender, e);

		// The true argument caches animators on inactive children as well, and Spine is searched
		// across the whole view, not only the art.
		_Animator = StructureArt.GetComponentsInChildren<Animator> (true);
		HasSpine = GetComponentsInChildren<Spine.Unity.SkeletonAnimation> (true).Length > 0;
		UpdateCraftingAnimation ();
	}	
	
	public void OnAnimationNameChanged(object sender = null,System.ComponentModel.PropertyChangedEventArgs e = null)		
	{
		if(_Animator == null)
		_Animator = StructureArt.GetComponentsInChildren<Animator> (true);

		foreach (var anim in _Animator)			
		{
			if(IsAnimal == true)		
			{
				anim.Play(ViewModel.AnimationName);
			}
		}		
	}
	
	public void UpdateCraftingAnimation (object sender = null, System.ComponentModel.PropertyChangedEventArgs e = null)
	{
		if (StructureArt == null) {
			return;
		}

		if(_Animator == null)
			_Animator = StructureArt.GetComponentsInChildren<Animator> (true);		

		// Only an active SkeletonAnimation is picked up here, unlike the HasSpine check, which
		// also counts inactive ones.
		StructureAnimation = GetComponentInChildren<Spine.Unity.SkeletonAnimation> ();

		// With items present, Animator-driven animals cross-fade to Finish whatever the crafting
		// flag, while other structures show Idle or Working; the idle effect is then switched off.
		if (ViewModel.UserFactoryItemCount > 0) {
			if (_Animator != null && HasSpine == false) {
                int i;
                i = 0;
                foreach (var anim in _Animator) {
					
					if(this.IsAnimal == true)
					{
						anim.CrossFade ("Finish", 0.5f);	
					}
					else
					{
 						if(ViewModel.UserStructureObject.IsCrafting == false)
						{
							anim.CrossFade("Idle", 0.5f);	
						}
						else
						{						
                            // The normalized start time alternates so neighbouring animators run
                            // out of phase: the first gets ++i = 1, so 1 % 2 = 1.0; the second
                            // gets 0.0; the third gets 1.0 again.
                            anim.Play ("Working", -1, (float)(++i % 2));
						}
					}
				}
			}

			if (HasSpine == true) {
				if (ViewModel.UserStructureObject.IsCrafting == false) {
					SetStructureAnimation ("Idle", true);
				} else {
					SetStructureAnimation ("Working", true);
				}
			} 
			
			ShowIdleEffect(false);
			return;
			
		} else {
			if (ViewModel.UserStructureObject.IsCrafting == true) {
				if (_Animator != null && HasSpine == false) {
                    int i;
                    i = 0;
                    foreach (var anim in _Animator) {
                        anim.Play ("Working", -1, (float)(++i % 2));
                    }
                }

                if (HasSpine == true) {
				    SetStructureAnimation ("Working", true);
                }

                ShowIdleEffect(false);
			} else {
				if (_Animator != null && HasSpine == false) {
					foreach (var anim in _Animator) {
						if(this.IsAnimal == true)
						{
							anim.CrossFade("Idle", 0.5f);	
						}
						else
						{
							anim.CrossFade("Idle", 0.5f);	
						}
					}
				}
				if (HasSpine == true) {
					SetStructureAnimation ("Idle", true);
				}
				
				// The idle effect is not turned on while the structure is still in the prebuild
				// action.
				if(ViewModel.UserStructureObject.ActionType != "prebuild")
				{		
					ShowIdleEffect(true);
				}
			}
		}


		LastStructureAction  = ViewModel.UserStructureObject.ActionType;
	}

	/// <summary>
	/// Passes isShow to the animal idle effect on State1, but only for animals whose action type is
	/// not build; for any other structure it does nothing.
	/// </summary>
	private void ShowIdleEffect(bool isShow)
	{
		// Animal effect
		if(IsAnimal == true &&  ViewModel.UserStructureObject.ActionType != "build")
		{				
			ViewModel.InteractEffect.AnimalIdleEffect(this.State1, ViewModel.UserStructureObject.UserStructureId,isShow);					
		}	
	}

	/// <summary>
	/// Applies a skin named like the animation if the skeleton data has one, otherwise resets the
	/// skeleton, then loops the animation on track 1 from the setup pose.
	/// </summary>
	private void SetStructureAnimation (string name, bool enable)
	{
		if (StructureAnimation == null) {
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
}
