/*
 * A special wine table info panel that adds no bindings; it applies an empty
 * SpecialWineTableViewModel set after the base setup.
 */
using UnityEngine;
using Cirrious.MvvmCross.Binding.BindingContext;

public class SpecialWineTableInfoView : StructureInfoView {



	protected override void Awake()
	{
		base.Awake ();

		this.DelayBind(() =>
		{
			var set = this.CreateBindingSet<SpecialWineTableInfoView, SpecialWineTableViewModel>();

			set.Apply();
		});
	}

}
