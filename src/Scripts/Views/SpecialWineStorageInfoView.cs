/*
 * A special wine storage info panel that adds no bindings of its own; it applies an empty
 * SpecialWineStorageViewModel set after the base setup.
 */
using UnityEngine;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.CrossCore;
using BrineTor.Services;

public class SpecialWineStorageInfoView : StructureInfoView {


	protected override void Awake()
	{
		base.Awake ();

		this.DelayBind(() =>
		{
			var set = this.CreateBindingSet<SpecialWineStorageInfoView, SpecialWineStorageViewModel>();

			set.Apply();
		});
	}
}
