/*
 * A pet house info panel that adds no bindings; it applies an empty PetHouseViewModel set after
 * the base setup.
 */
using UnityEngine;
using Cirrious.MvvmCross.Binding.BindingContext;

public class PetHouseInfoView : StructureInfoView {


	protected override void Awake()
	{
		base.Awake ();

		this.DelayBind(() =>
		{
			var set = this.CreateBindingSet<PetHouseInfoView, PetHouseViewModel>();

			set.Apply();
		});
	}

}
