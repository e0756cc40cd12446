/*
 * An order board info panel that adds no bindings; it applies an empty OrderBoardViewModel set
 * after the base setup.
 */
using UnityEngine;
using Cirrious.MvvmCross.Binding.BindingContext;

public class OrderBoardInfoView : StructureInfoView {


	protected override void Awake()
	{
		base.Awake ();

		this.DelayBind(() =>
		{
			var set = this.CreateBindingSet<OrderBoardInfoView, OrderBoardViewModel>();

			set.Apply();
		});
	}

}
