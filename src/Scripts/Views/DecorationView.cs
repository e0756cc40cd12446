/*
 * Decoration structure view with no behaviour beyond StructureView, whose ViewModel property casts
 * to DecorationViewModel.
 */
using BrineTor.Controllers;
using UnityEngine;
using Cirrious.CrossCore.WeakSubscription;

public class DecorationView : StructureView
{
	public new DecorationViewModel ViewModel {
		get { return (DecorationViewModel)base.ViewModel;}
		set { base.ViewModel = value;}
	}

	public DecorationView ()
	{

	}

	protected override void Awake ()
	{
		base.Awake ();


	}
}
