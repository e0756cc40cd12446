/*
 * Exposes the base view model cast to SpecialWineStorageViewModel and otherwise relies on
 * StructureView.
 */
using Cirrious.MvvmCross.Views;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.CrossCore.WeakSubscription;
using BrineTor.Models;

public class SpecialWineStorageView : StructureView
{
	public new SpecialWineStorageViewModel ViewModel {
		get { return (SpecialWineStorageViewModel)base.ViewModel; }
		set { base.ViewModel = value; }
	}

	protected override void Awake ()
	{
		base.Awake ();
	}
}
