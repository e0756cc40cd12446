/*
 * Keeps an obstacle's State1 object visible: action-type changes only reapply the appearance, and
 * this appearance override just activates State1 when it exists, replacing the base behaviour.
 */
using UnityEngine;
using BrineTor.Models;
using Cirrious.MvvmCross.Views;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.CrossCore.WeakSubscription;

public class ObstacleView : StructureView
{
	public new ObstacleViewModel ViewModel {
		get{ return (ObstacleViewModel)base.ViewModel; }
		set{ base.ViewModel = value; }
	}
	
	protected override void Awake ()
	{
		base.Awake ();
	}

	protected override void OnActionTypeChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		UpdateStructureAppearance ();
	}

    protected override void UpdateStructureAppearance ()
    {
		if(State1 != null)
		{
			State1.gameObject.SetActive (true);
		}
    }
}
