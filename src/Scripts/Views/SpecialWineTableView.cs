/*
 * Casts the base view model to SpecialWineTableViewModel for typed access; all behaviour is
 * inherited.
 */
using Cirrious.MvvmCross.Views;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.CrossCore.WeakSubscription;
using BrineTor.Models;

public class SpecialWineTableView : StructureView
{
	public new SpecialWineTableViewModel ViewModel {
		get { return (SpecialWineTableViewModel)base.ViewModel; }
		set { base.ViewModel = value; }
	}
	
	protected override void Awake ()
	{
		base.Awake ();
	}
}
