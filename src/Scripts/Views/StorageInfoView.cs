/*
 * A storage info panel that adds no bindings; it applies an empty StorageViewModel set after the
 * base setup.
 */
using UnityEngine;
using Cirrious.MvvmCross.Binding.BindingContext;

public class StorageInfoView : StructureInfoView {


	protected override void Awake()
	{
		base.Awake ();

		this.DelayBind(() =>
		{
			var set = this.CreateBindingSet<StorageInfoView, StorageViewModel>();

			set.Apply();
		});
	}

}
