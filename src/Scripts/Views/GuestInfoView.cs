/*
 * Guest version of the character info view that adds an empty GuestViewModel binding set after the
 * base class's bindings.
 */
using System;
using Cirrious.MvvmCross.Binding.BindingContext;
using EvdaFen.MvvmCross.Binding.Unity.Views;

public class GuestInfoView : CharacterInfoView
{
	protected override void Awake()
	{
		base.Awake();

		this.DelayBind((Action)(() =>
		{
			var set = this.CreateBindingSet<GuestInfoView, GuestViewModel>();
			set.Apply();
		}));
	}
}
