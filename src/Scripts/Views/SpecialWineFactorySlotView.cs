/*
 * Shows one slot bound to a view model and keeps its NGUI widgets in line with that model: the
 * icon sprite, the selection highlight, the button state, the tag icon and scale, visibility, and
 * a looping alpha flash. Once a view model is attached, six property subscriptions each route to
 * one handler. Four of those handlers are also called at bind time to set the starting state.
 * Items dropped on the button are passed to the view model's drop command, but only when the drop
 * target sits under a requirement view.
 */
using UnityEngine;
using DG.Tweening;
using Cirrious.MvvmCross.Binding.BindingContext;
using BrineTor.ViewModels;
using Cirrious.CrossCore.WeakSubscription;

public class SpecialWineFactorySlotView: BaseItemElementView
{
    public GameObject SelectContainer;
    public GameObject TagIcon;
    public GameObject CloseIcon;
    /// <summary>
    /// Holds the scale from before any tag enlargement, so the tag scale never compounds: with a
    /// base of 1, a tag gives 1.2 and removing it gives exactly 1 again.
    /// </summary>
    private Vector3 _baseScale;
    #region Getters/Setters
    new public SpecialWineFactorySlotViewModel ViewModel {
		get {
			return (SpecialWineFactorySlotViewModel) base.ViewModel;
		}
		set {
			base.ViewModel = value;
		}
	}
    #endregion
    protected override void Awake ()
    {
        base.Awake ();
        // Captured before the deferred block below, which can call OnShowTagChanged and enlarge
        // the transform.
        _baseScale = transform.localScale;
        // Everything that reads ViewModel is deferred, because a view model may not be attached
        // yet during Awake.
        this.DelayBind (() =>
        {
            this.CreateBindingSet<SpecialWineFactorySlotView, SpecialWineFactorySlotViewModel> ().Apply ();
            // Each subscription is stored as a disposable, so it is released together with the
            // view.
            this.AddDisposable (ViewModel.WeakSubscribe (() => ViewModel.UserItemObject, (sender, e) => OnItemObjectChanged ()));
            this.AddDisposable (ViewModel.WeakSubscribe (() => ViewModel.ItemIcon, (sender, e) => OnItemIconChanged ()));
            this.AddDisposable (ViewModel.WeakSubscribe (() => ViewModel.IsFlash, (sender, e) => OnFlashChanged ()));
            this.AddDisposable (ViewModel.WeakSubscribe (() => ViewModel.IsLock, (sender, e) => OnLockChanged ()));
            this.AddDisposable (ViewModel.WeakSubscribe (() => ViewModel.IsVisiable, (sender, e) => OnVisiableChanged ()));
            this.AddDisposable (ViewModel.WeakSubscribe (() => ViewModel.ShowTag, (sender, e) => OnShowTagChanged ()));
            UIEventListener.Get (ItemButton.gameObject).onDrop += OnDrop;
            // Sets the starting state before any change notification arrives; IsFlash is not
            // applied here, so flashing starts only when that property changes.
            OnLockChanged();
            OnVisiableChanged();
            OnShowTagChanged();
            OnItemObjectChanged();

            // CloseIcon follows IsTutorial once, at bind time; no subscription updates it later.
            CloseIcon.SetActive(ViewModel.IsTutorial);
        });
    }

    private void OnItemIconChanged()
    {
        ItemIcon.spriteName = ViewModel.ItemIcon;
    }

    private void OnShowTagChanged()
    {
        TagIcon.SetActive(ViewModel.ShowTag);
        transform.localScale = ViewModel.ShowTag ? _baseScale * 1.2f : _baseScale;
    }

    private void OnVisiableChanged()
    {
        gameObject.SetActive(ViewModel.IsVisiable);
    }

    private void OnLockChanged()
    {
        ItemButton.isEnabled = !ViewModel.IsLock;
        // A locked slot never shows the highlight, even when IsSelected is true; SetActive is
        // skipped when the state already matches.
        var isSelect = !ViewModel.IsLock && ViewModel.IsSelected;
        if (isSelect != SelectContainer.activeSelf)
        {
            SelectContainer.SetActive(isSelect);
        }
    }

    void OnFlashChanged()
    {
        // The tween fades alpha to 0 over 0.3 s and back, looping forever (-1, yoyo). Its id is
        // ItemIcon, so DOTween.Kill(ItemIcon) below stops exactly this tween.
        if (ViewModel.IsFlash)
        {
            NGUITools.SetActive(ItemIcon.gameObject, ViewModel.IsFlash);
            DOTween.To(() => ItemIcon.alpha, x => ItemIcon.alpha = x, 0f, 0.3f).SetLoops(-1, LoopType.Yoyo).SetId(ItemIcon);
        }
        else
        {
            DOTween.Kill(ItemIcon);
            // Killing the tween leaves alpha wherever the loop stopped, so it is reset to fully
            // opaque.
            ItemIcon.alpha = 1f;
        }
    }

    private void OnItemObjectChanged()
    {
        // Unlike OnLockChanged, this highlight follows IsSelected alone, with no lock check.
        var isSelect = ViewModel.IsSelected;
        if (isSelect != SelectContainer.activeSelf)
        {
            SelectContainer.SetActive(isSelect);
        }
        // An empty slot hides the icon and leaves its previous sprite name in place.
        if (ViewModel.UserItemObject == null)
        {
            NGUITools.SetActive(ItemIcon.gameObject, false);
            return;
        }
        NGUITools.SetActive(ItemIcon.gameObject, true);
        ItemIcon.spriteName = ViewModel.UserItemObject.IconName;
    }

    void OnDrop (GameObject self, GameObject target)
    {
        // Searches the drop target and its parents; a drop anywhere else does nothing.
        var requerView = target.GetComponentInParent<SpecialWineCraftRequirementView>();
        if (requerView != null)
        {
            ViewModel.DropCommand.Execute(requerView.ViewModel);
        }
    }
}
