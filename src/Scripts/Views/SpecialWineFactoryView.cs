/*
 * Pulses a wine factory's art vertically while it is crafting and settles it back when crafting
 * stops. The crafting flag is subscribed at bind time, and UpdateCraftingAnimation runs then and
 * again on art load, returning early until the art exists.
 */
using System;
using System.ComponentModel;
using Cirrious.CrossCore.WeakSubscription;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Views;
using DG.Tweening;
using BrineTor.Models;
using UnityEngine;

public class SpecialWineFactoryView : StructureView
{
	#region Variables

	private Sequence _tweenSequence;

	#endregion

	public SpecialWineFactoryView()
		: base()
	{
	}

	#region Properties

	public new SpecialWineFactoryViewModel ViewModel 
	{
		get	{ return (SpecialWineFactoryViewModel)base.ViewModel; }
		set { base.ViewModel = value; }
	}

	#endregion

	#region Actions

	protected override void Awake()
	{
		base.Awake();

		this.DelayBind (() => {
			AddDisposable (
				ViewModel.UserStructureObject
					.WeakSubscribe<bool> (
						() => this.ViewModel.UserStructureObject.IsCrafting, UpdateCraftingAnimation
					)
			);

			UpdateCraftingAnimation ();
		});
	}

	protected override void OnStructureArt_LoadCompleted(object sender, System.EventArgs e)
	{
		base.OnStructureArt_LoadCompleted(sender, e);

		UpdateCraftingAnimation ();
	}

	public void UpdateCraftingAnimation(object sender = null, PropertyChangedEventArgs e = null)
	{
		if(StructureArt == null)
			return;

		if (ViewModel.UserStructureObject.IsCrafting == true)
		{
			// The looping sequence never completes, so repeated notifications while crafting don't
			// stack new tweens.
			if(_tweenSequence == null || _tweenSequence.IsComplete())
			{
				_tweenSequence = DOTween.Sequence ();

				_tweenSequence.Append (StructureArt.transform.DOScaleY (1.05f, 0.5f).SetEase (Ease.Linear));
				_tweenSequence.Append (StructureArt.transform.DOScaleY (1.0f, 0.5f).SetEase (Ease.Linear));
				// Each loop lasts one second: 0.5 s up to 1.05 and 0.5 s back to 1.0.
				_tweenSequence.SetLoops (-1);

				_tweenSequence.Play ();		
			}			
		}
		else
		{			
			if(_tweenSequence != null)
			{
				_tweenSequence.Kill();
				_tweenSequence = null;

				// Killing stops the scale mid-pulse, so it is eased back to 1.0 over half a
				// second.
				StructureArt.transform.DOScaleY (1.0f, 0.5f).SetEase (Ease.Linear);
			}
		}
	}

	#endregion
}
