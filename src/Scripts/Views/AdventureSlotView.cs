/*
 * Draws one adventure slot as empty, selected with an item, started or locked by switching NGUI
 * toggles in two groups per slot. Once the view model arrives, it assigns the groups, binds the
 * remove button, subscribes to the slot object, visibility and removability, and draws once. Each
 * redraw also moves a subscription onto the current slot object's State, so a state change inside
 * the same object redraws the view.
 */
using UnityEngine;

using System;
using Cirrious.CrossCore.WeakSubscription;
using Cirrious.MvvmCross.Binding.BindingContext;

public class AdventureSlotView : BaseItemElementView
{
	public UIToggle SelectedToggle;
	public UIToggle EmptyToggle;
	public UIToggle LockToggle;
	public UIToggle ItemToggle;
	public UIButton RemoveButton;
	public UILabel UnlockCostLabel;

	private IDisposable _Disposable;

	new public AdventureSlotViewModel ViewModel
	{
		get { return (AdventureSlotViewModel)base.ViewModel; }
		set { base.ViewModel = value; }
	}

	protected override void Awake ()
	{
		base.Awake ();

		this.DelayBind(() =>
		{
			// Each slot gets its own pair of groups. Slot 3 puts Lock and Item in group 6 and
			// Selected and Empty in group 7, so switching one slot's toggles leaves other slots
			// alone.
			LockToggle.group = ViewModel.UserAdventureSlotObject.Slot * 2;
			ItemToggle.group = ViewModel.UserAdventureSlotObject.Slot * 2;
			SelectedToggle.group = ViewModel.UserAdventureSlotObject.Slot * 2 + 1;
			EmptyToggle.group = ViewModel.UserAdventureSlotObject.Slot * 2 + 1;

			this.CreateBindingSet<AdventureSlotView, AdventureSlotViewModel>().Bind(RemoveButton).To(vm => vm.RemoveCommand).Apply();

			AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.UserAdventureSlotObject, (s, e) => OnUserAdventureSlotObjectChanged()));

			AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.IsDisplayed, (s, e) => OnIsDisplayedChanged()));
			AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.IsRemovable, (s, e) => OnIsRemovableChanged()));
		
			// IsRemovable is not run here, so the remove button keeps its state until that
			// property changes or a redraw sets it.
			OnUserAdventureSlotObjectChanged();
			OnIsDisplayedChanged();
		});
	}

	void OnIsDisplayedChanged()
	{
		gameObject.SetActive(ViewModel.IsDisplayed);
	}

	void OnIsRemovableChanged()
	{
		RemoveButton.gameObject.SetActive(ViewModel.IsRemovable);
	}

	void OnUserAdventureSlotObjectChanged()
	{
		// Hidden or missing slots are skipped, and this also skips the State resubscription below.
		if (!ViewModel.IsDisplayed || ViewModel.UserAdventureSlotObject == null)
			return;

        switch (ViewModel.UserAdventureSlotObject.State)
        {
            case "empty":
				ItemToggle.value = true;
				
				if (ViewModel.IsSelected && ViewModel.UserAdventureSlotObject.UserItemObject != null)
				{
					SelectedToggle.value = true;
					RemoveButton.gameObject.SetActive(true);

					ItemIcon.spriteName = ViewModel.UserAdventureSlotObject.UserItemObject.IconName;
					// The label shows the smaller of the required and owned counts: if 5 are
					// required and 3 are owned, it shows "x3".
					ItemQuantityLabel.text = "x" + (ViewModel.RequireQuantity <= ViewModel.UserAdventureSlotObject.UserItemObject.Quantity ? ViewModel.RequireQuantity : ViewModel.UserAdventureSlotObject.UserItemObject.Quantity);
				}
				else
				{
					EmptyToggle.Set(true);
				}

                break;

			case "started":
				ItemToggle.Set(true);

				SelectedToggle.Set(true);
				RemoveButton.gameObject.SetActive(false);

				ItemIcon.spriteName = ViewModel.UserAdventureSlotObject.UserItemObject.IconName;
				ItemQuantityLabel.text = "x" + (ViewModel.RequireQuantity <= ViewModel.UserAdventureSlotObject.UserItemObject.Quantity ? ViewModel.RequireQuantity : ViewModel.UserAdventureSlotObject.UserItemObject.Quantity);

                break;

            case "lock":
				LockToggle.Set(true);
				
				UnlockCostLabel.text = ViewModel.UserAdventureSlotObject.UnlockGem.ToString();

                break;
        }

		// Removing the old subscription first keeps a single State listener, and that listener
		// moves to a replaced slot object.
		if (_Disposable != null)
		{
			RemoveDisposable(_Disposable);
		}

        _Disposable = ViewModel.UserAdventureSlotObject.WeakSubscribe(() => ViewModel.UserAdventureSlotObject.State, (s, e) => OnUserAdventureSlotObjectChanged());
        AddDisposable(_Disposable);
    }
}
