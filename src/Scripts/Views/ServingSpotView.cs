/*
 * Refreshes a serving spot's appearance whenever its guest-inside flag changes. The subscription
 * is made in a deferred bind and kept with AddDisposable, while the appearance logic itself comes
 * from the base UpdateStructureAppearance.
 */
using UnityEngine;
using BrineTor.Models;
using Cirrious.MvvmCross.Views;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.CrossCore.WeakSubscription;
using DG.Tweening;

public class ServingSpotView : StructureView
{
	public new ServingSpotViewModel ViewModel {
		get{ return (ServingSpotViewModel)base.ViewModel; }
		set{ base.ViewModel = value; }
	}
	
	protected override void Awake ()
	{
		base.Awake ();

		this.DelayBind (() => {
			AddDisposable (
				ViewModel.UserStructureObject
				.WeakSubscribe<bool> (
					() => this.ViewModel.UserStructureObject.HasGuestInside, OnHasGuestInsideChanged
				)
			);
		});
	}

	private void OnHasGuestInsideChanged (object sender, System.ComponentModel.PropertyChangedEventArgs e)	
	{	
		UpdateStructureAppearance ();
	}
}
