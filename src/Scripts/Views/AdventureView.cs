/*
 * Exposes the inherited view model typed as AdventureViewModel; Awake only runs the base setup.
 */
using Cirrious.MvvmCross.Binding.BindingContext;
using UnityEngine;

public class AdventureView : StructureView
{

	public new AdventureViewModel ViewModel {
		get { return (AdventureViewModel)base.ViewModel; }
		set { base.ViewModel = value; }
	}

	protected override void Awake()
	{
		base.Awake();

	}

}
