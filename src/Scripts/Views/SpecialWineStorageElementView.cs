/*
 * Shows one stored wine entry. Once a view model is attached, it draws the icon, the stars and the
 * name from UserItemObject, both immediately and on every change. Presses on the item button go to
 * the view model's press command.
 */
using UnityEngine;
using Cirrious.MvvmCross.Binding.BindingContext;
using BrineTor.ViewModels;
using Cirrious.CrossCore.WeakSubscription;

public class SpecialWineStorageElementView: BaseItemElementView
{
    public UIGrid StarGrid;
    public UILabel DetailLabel;
    #region Getters/Setters
    new public SpecialWineStorageElementViewModel ViewModel {
		get {
			return (SpecialWineStorageElementViewModel) base.ViewModel;
		}
		set {
			base.ViewModel = value;
		}
	}
    #endregion

    protected override void Awake ()
    {
        base.Awake ();
        this.DelayBind (() =>
        {
            this.CreateBindingSet<SpecialWineStorageElementView, SpecialWineStorageElementViewModel> ().Apply ();
            this.AddDisposable (ViewModel.WeakSubscribe (() => ViewModel.UserItemObject, OnItemObjectChanged));
            OnItemObjectChanged ();
            UIEventListener.Get (ItemButton.gameObject).onPress += OnPress;
        });
    }

    void OnPress(GameObject go, bool state)
    {
        // Both press down (true) and release (false) are forwarded.
        ViewModel.PressCommand.Execute(state);
    }
    void OnItemObjectChanged (object sender = null, System.ComponentModel.PropertyChangedEventArgs e = null)
    {
        // UserItemObject is dereferenced without a check, so it must be set whenever this runs.
        ItemIcon.spriteName = ViewModel.UserItemObject.IconPath;
        var stars = StarGrid.GetComponentsInChildren<UISprite> ();
        for (int i = 0; i < stars.Length; i++) {
            // Uses the same tiering as the reward panel, but driven by StarCount: for example,
            // StarCount 2 gives two silver stars and empties for the rest.
            if (i < ViewModel.StarCount) {
                stars [i].spriteName = ViewModel.StarCount <= 2? (ViewModel.StarCount<=1? UI_Atlas.BronzeStar :UI_Atlas.SilverStar): UI_Atlas.GoldStar;
            } else {
                stars [i].spriteName = UI_Atlas.EmptyStar;
            }
        }
        DetailLabel.text = ViewModel.UserItemObject.ItemName;
        // The info container is hidden again on every refresh.
        InfoContainer.gameObject.SetActive(false);
    }

}
