/*
 * Shows one recipe ingredient as a draggable icon with a quantity label that follows its view
 * model. Binding and property subscriptions are set up only once the view model arrives through
 * DelayBind, and both handlers then run once to fill the initial state. Drag handling is wired in
 * Awake and unwired in OnDestroy, and when a drag ends the button slides back to its local origin.
 */
using UnityEngine;
using System;
using Cirrious.CrossCore.WeakSubscription;
using Cirrious.MvvmCross.Binding.BindingContext;
using DG.Tweening;

public class AdventureRecipeElementView : BaseItemElementView
{
	public BoxCollider DragItemButton;
	public UISprite DragItemIcon;

	private IDisposable _Disposable;

	new public AdventureRecipeElementViewModel ViewModel
	{
		get { return (AdventureRecipeElementViewModel)base.ViewModel; }
		set { base.ViewModel = value; }
	}

	protected override void Awake ()
	{
		base.Awake ();

		this.DelayBind(() =>
		{
			this.CreateBindingSet<AdventureRecipeElementView, AdventureRecipeElementViewModel>().Apply();

			AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.Quantity, (s, e) => OnQuantityChanged()));
			AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.UserItemObject, (s, e) => OnItemObjectChanged()));

			// Both handlers are called directly here because the subscriptions fire only on later
			// changes.
			OnItemObjectChanged();
			OnQuantityChanged();
		});

		UIEventListener.Get(DragItemButton.gameObject).onDragEnd += OnDragEnd;
		DragArrowBehaviour.Register (DragItemButton.gameObject);
	}

	void OnQuantityChanged()
	{
		// A Quantity of 4 shows as "x4".
		ItemQuantityLabel.text = "x" + ViewModel.Quantity;
	}

	void OnItemObjectChanged()
	{
		if (ViewModel.UserItemObject == null)
		{
            ClearDisposables();
			return;
		}
		
		DragItemIcon.spriteName = ViewModel.UserItemObject.IconName;
	}
	
	protected override void OnDestroy ()
	{
		UIEventListener.Get(DragItemButton.gameObject).onDragEnd -= OnDragEnd;
		DragArrowBehaviour.Resign (DragItemButton.gameObject);

		base.OnDestroy ();
	}

	public void OnDragEnd(GameObject go)
	{
		DragItemButton.transform.DOLocalMove(Vector3.zero, 0.3f);
    }
}
