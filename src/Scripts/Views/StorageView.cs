/*
 * Provides typed access to the base view model as StorageViewModel; behaviour is otherwise
 * inherited unchanged.
 */
using Cirrious.MvvmCross.Views;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.CrossCore.WeakSubscription;
using BrineTor.Models;

public class StorageView : StructureView
{
	public new StorageViewModel ViewModel {
		get { return (StorageViewModel)base.ViewModel; }
		set { base.ViewModel = value; }
	}

	protected override void Awake ()
	{
		base.Awake ();
	}
}
