/*
 * Shows the number of orders ready to complete on a TextMesh and toggles a ready effect on the
 * art. The count is subscribed at bind time and reapplied when the art finishes loading.
 */
using System;
using BrineTor.Models;
using Cirrious.MvvmCross.Views;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.CrossCore.WeakSubscription;
using UnityEngine;
using Cirrious.MvvmCross.ViewModels;

public class OrderBoardView : StructureView
{
	private Animator[] _Animator;

	public new OrderBoardViewModel ViewModel {
		get { return (OrderBoardViewModel)base.ViewModel; }
		set {  base.ViewModel = value; }
	}

	protected override void Awake ()
	{
		base.Awake ();

		this.DelayBind (() => {
			AddDisposable (
				ViewModel.WeakSubscribe<int> (
					() => this.ViewModel.OrderBoardReadyToComplete, OnOrderBoardReadyToCompleteChanged
				)
			);
		});
	}

	protected override void OnStructureArt_LoadCompleted (object sender, EventArgs e)
	{
		base.OnStructureArt_LoadCompleted (sender, e);

		_Animator = StructureArt.GetComponentsInChildren<Animator> ();
		OnOrderBoardReadyToCompleteChanged ();
	}

	private void OnOrderBoardReadyToCompleteChanged (object sender = null, System.ComponentModel.PropertyChangedEventArgs e = null)
	{
		var _textmesh = this.GetComponentInChildren<TextMesh> ();

		// Without a TextMesh the ready effect is not updated either.
		if (_textmesh == null) {
			return;
		}

		// A count of 3 shows "3" and turns the effect on, while 0 shows blank text and turns it
		// off.
		if (ViewModel.OrderBoardReadyToComplete == 0) {
			_textmesh.text = string.Empty;
		} else {
			_textmesh.text = ViewModel.OrderBoardReadyToComplete.ToString ();
		}

		ViewModel.InteractEffect.OrderBoardReadyEffect (this.StructureArt, ViewModel.OrderBoardReadyToComplete > 0);
	}
}
