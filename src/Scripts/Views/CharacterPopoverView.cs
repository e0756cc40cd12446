/*
 * Abstract character popover that subscribes to the view model's earn-effect amount once delayed
 * binding runs. Each change plays an earn effect at the UIFollow's transform. It can also forward
 * a tap on the character to the list view and set the follow panel's depth.
 */
using System;
using UnityEngine;
using Cirrious.MvvmCross.ViewModels;
using Cirrious.MvvmCross.Binding.BindingContext;
using EvdaFen.MvvmCross.Binding.Unity.Views;
using BrineTor.InteractEffect;
using System.Linq.Expressions;
using System.ComponentModel;
using Cirrious.CrossCore;
using Cirrious.CrossCore.WeakSubscription;

public abstract class CharacterPopoverView : BaseView<UserCharacterViewModel>
{
	private UIFollow _Follow;
	private InteractEffect _InteractEffect;

	#region Getters / Setters
	public UIFollow Follow
	{
		get
		{
			if (_Follow == null)
			{
				_Follow = GetComponentInChildren<UIFollow>();
			}
			return _Follow;
		}
	}

	public CharacterView TargetView { get; set; }

	public UserCharacterListView ListView { get; set; }

	public InteractEffect InteractEffect
	{
		get
		{
			if (_InteractEffect == null)
			{
				// Resolved from the Mvx IoC container on first use and cached after a non-null
				// result.
				_InteractEffect = Mvx.Resolve<InteractEffect>();
			}
			return _InteractEffect;
		}
	}
	#endregion

	protected override void Awake()
	{
		base.Awake();
		this.DelayBind((Action)(() =>
		{
			// Registration waits for delayed binding so that ViewModel is set before WeakSubscribe
			// reads it.
			RegisterDisposables();
		}));
	}

	public override void RegisterDisposables()
	{
		base.RegisterDisposables();

		AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.EarnEffectAmount, OnEarnEffectAmountChanged));
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}

	private void OnCharacterClick(GameObject go)
	{
		var tap = new TapGesture();
		tap.Selection = TargetView.gameObject;
		// Unity's SendMessage calls OnFingerTap on the list view's game object, passing a gesture
		// whose selection is this character's game object.
		ListView.SendMessage("OnFingerTap", tap);
	}

	protected void UpdatePopoverDepth(int depth)
	{
		// Depends on Follow finding a UIFollow whose game object also has a UIPanel.
		Follow.GetComponent<UIPanel>().depth = depth;
	}

	private void OnEarnEffectAmountChanged(object sender, PropertyChangedEventArgs e)
	{
		// Most effect types start 20 units below the follow point, but "coin" and "gem" play
		// exactly at it.
		var offset = Vector3.down * 20;
		if (ViewModel.EffectType == "coin" || ViewModel.EffectType == "gem")
		{
			offset = Vector3.zero;
		}

		InteractEffect.EarnEffect(Follow.transform, offset, ViewModel.EffectType, ViewModel.EarnEffectAmount, null);
	}

}
