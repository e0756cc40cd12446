/*
 * A resource info panel that adds no bindings; it applies an empty ResourceViewModel set after the
 * base setup.
 */
using UnityEngine;
using Cirrious.MvvmCross.Binding.BindingContext;

public class ResourceInfoView : StructureInfoView {


	protected override void Awake()
	{
		base.Awake ();

		this.DelayBind(() =>
		{
			var set = this.CreateBindingSet<ResourceInfoView, ResourceViewModel>();

			set.Apply();
		});
	}
}
