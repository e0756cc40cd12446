/*
 * Gives a fetcher structure a ViewModel typed as FetcherViewModel by casting the base view model;
 * all other behaviour comes from StructureView.
 */
using BrineTor.Models;
using Cirrious.MvvmCross.Views;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.CrossCore.WeakSubscription;
using Cirrious.MvvmCross.ViewModels;

public class FetcherView : StructureView
{
	public new FetcherViewModel ViewModel {
		get { return (FetcherViewModel)base.ViewModel; }
		set { base.ViewModel = value; }
	}

	protected override void Awake ()
	{
		base.Awake ();
	}
}
