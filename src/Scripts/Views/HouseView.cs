/*
 * Exposes the base view model typed as HouseViewModel and adds an UpdateCraftingAnimation handler
 * whose body is empty, so calling it has no effect.
 */
using Cirrious.MvvmCross.Views;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.CrossCore.WeakSubscription;
using BrineTor.Models;

public class HouseView : StructureView
{
	public new HouseViewModel ViewModel {
		get { return (HouseViewModel)base.ViewModel; }
		set { base.ViewModel = value; }
	}

	protected override void Awake ()
	{
		base.Awake ();
	}
	
	public void UpdateCraftingAnimation (object sender = null, System.ComponentModel.PropertyChangedEventArgs e = null)
	{
	}
}
