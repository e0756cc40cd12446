/*
 * A serving spot info panel that adds no bindings; it applies an empty ServingSpotViewModel set
 * after the base setup.
 */
using UnityEngine;
using Cirrious.MvvmCross.Binding.BindingContext;

public class ServingSpotInfoView : StructureInfoView {


	protected override void Awake()
	{
		base.Awake ();

		this.DelayBind(() =>
		{
			var set = this.CreateBindingSet<ServingSpotInfoView, ServingSpotViewModel>();

			set.Apply();
		});
	}

}
