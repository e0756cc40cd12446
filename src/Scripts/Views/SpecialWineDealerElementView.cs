/*
 * Shows a wine dealer item's icon and star rating from its view model, and forwards presses and
 * drags on the item button to view model commands. Wiring waits for the view model to be bound.
 * Item changes redraw the icon and stars. Changes to the drag flag switch the drag collider on or
 * off.
 */
using UnityEngine;

using System.ComponentModel;
using Cirrious.CrossCore.WeakSubscription;
using Cirrious.MvvmCross.Binding.BindingContext;

public class SpecialWineDealerElementView : BaseItemElementView
{
	public UIGrid StarGrid;
	public UIDragDropItem DragDropItem;

	private Vector3 _dragStartPosition;

	public new SpecialWineDealerElementViewModel ViewModel
	{
		// A direct cast, so a base view model of any other type throws InvalidCastException.
		get { return (SpecialWineDealerElementViewModel)base.ViewModel; }
		set { base.ViewModel = value; }
	}

	protected override void Awake()
	{
		base.Awake();

		this.DelayBind(() =>
		{
			var set = this.CreateBindingSet<SpecialWineDealerElementView, SpecialWineDealerElementViewModel>();
			set.Apply();

			//Binding
			AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.UserItemObject, OnItemObjectChanged));
			AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.IsDragDropEnabled, OnIsDragDropEnabledChanged));

			// Weak subscriptions only fire on later changes, so the handler runs once here to draw
			// the initial state.
			OnItemObjectChanged();

			//Event
			UIEventListener.Get(ItemButton.gameObject).onPress += OnPress;
			UIEventListener.Get(ItemButton.gameObject).onDragStart += OnDragStart;
			UIEventListener.Get(ItemButton.gameObject).onDrag += OnDrag;
			UIEventListener.Get(ItemButton.gameObject).onDragEnd += OnDragEnd;

			OnIsDragDropEnabledChanged();
		});
	}

	/// <summary>
	/// Default parameters let this run both as a change handler and as a plain call.
	/// </summary>
	private void OnIsDragDropEnabledChanged(object sender = null, PropertyChangedEventArgs e = null)
	{
		DragDropItem.collider.enabled = ViewModel.IsDragDropEnabled;
	}

	private void OnPress(GameObject go, bool state)
	{
		ViewModel.PressCommand.Execute(state);
	}

	private void OnItemObjectChanged(object sender = null, PropertyChangedEventArgs e = null)
	{
		ItemIcon.spriteName = ViewModel.UserItemObject.IconName;

		UISprite[] stars = StarGrid.GetComponentsInChildren<UISprite>();

		for (int i = 0; i < stars.Length; i++)
		{
			if (i < ViewModel.StarCount)
			{
				// The tier comes from the total count: for example, 1 gives bronze, 2 silver, and
				// 3 or more gold, with every filled star sharing it.
				stars[i].spriteName = ViewModel.StarCount <= 2 ? ViewModel.StarCount <= 1 ? UI_Atlas.BronzeStar : UI_Atlas.SilverStar : UI_Atlas.GoldStar;
			}
			else
			{
				stars[i].spriteName = UI_Atlas.EmptyStar;
			}
		}
	}

	private void OnDragStart(GameObject gameObject)
	{
		if (gameObject.transform.parent.GetComponent<UIDragDropRoot>() != null)
		{
			_dragStartPosition = gameObject.transform.position;
		}

		ViewModel.DragStartCommand.Execute(null);
	}

	private void OnDrag(GameObject gameObject, Vector2 delta)
	{
	}

	private void OnDragEnd(GameObject gameObject)
	{
		// Snaps the button back to its parent's origin after any drag, wherever it was dropped.
		ItemButton.transform.localPosition = Vector3.zero;
		ViewModel.DragEndCommand.Execute(null);
	}
}
