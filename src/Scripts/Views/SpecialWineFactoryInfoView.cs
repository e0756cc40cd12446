/*
 * A special wine factory info panel that adds no bindings of its own; it applies an empty
 * SpecialWineFactoryViewModel binding set after the base setup.
 */
using UnityEngine;
using Cirrious.MvvmCross.Binding.BindingContext;
using BrineTor.Services;
using Cirrious.CrossCore;

public class SpecialWineFactoryInfoView : StructureInfoView {

	protected override void Awake()
	{
		base.Awake ();

		this.DelayBind(() =>
		{
			var set = this.CreateBindingSet<SpecialWineFactoryInfoView, SpecialWineFactoryViewModel>();

			set.Apply();
		});
	}

}
