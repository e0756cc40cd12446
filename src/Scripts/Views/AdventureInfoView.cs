/*
 * Structure info view for an adventure that creates an empty AdventureViewModel binding set once
 * delayed binding runs.
 */
using System;
using Cirrious.MvvmCross.Binding.BindingContext;

public class AdventureInfoView : StructureInfoView
{
	protected override void Awake()
	{
		base.Awake();
		this.DelayBind((Action)(() =>
		{
			var set = this.CreateBindingSet<AdventureInfoView, AdventureViewModel>();
			set.Apply();
		}));
	}
}
