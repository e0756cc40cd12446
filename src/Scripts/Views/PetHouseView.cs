/*
 * Exposes the base view model as PetHouseViewModel by casting; everything else is inherited from
 * StructureView.
 */
using Cirrious.MvvmCross.Views;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.CrossCore.WeakSubscription;
using BrineTor.Models;

public class PetHouseView : StructureView
{
	public new PetHouseViewModel ViewModel {
		get { return (PetHouseViewModel)base.ViewModel; }
		set { base.ViewModel = value; }
	}

	protected override void Awake ()
	{
		base.Awake ();
	}
}
