/*
 * Shows one factory slot from a FactorySlotViewModel. Once binding runs, it subscribes weakly to
 * three view model properties, and all of them lead to one redraw method. The redraw resets both
 * containers and the icon. It then shows the lock or slot container from the slot's State and
 * IsDisplay, writes the unlock gem cost and picks an icon from the slot's craft recipe. Flashing
 * runs an endless alpha tween on the icon, keyed by the icon so it can be stopped later.
 */
using Cirrious.CrossCore.WeakSubscription;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Unity.Views;
using DG.Tweening;
using BrineTor.Models;
using BrineTor.ViewModels;
using UnityEngine;

public class FactorySlotView : BaseItemElementView
{
    public UILabel RushCurrencyLabel;
    public GameObject SlotContainer;
    public GameObject LockContainer;

    /// <summary>
    /// Typed access to the base view model; the cast throws if the base holds another view model
    /// type.
    /// </summary>
    public new FactorySlotViewModel ViewModel
    {
        get
        {
            return (FactorySlotViewModel) base.ViewModel;
        }
        set
        {
            base.ViewModel = value;
        }
    }

    protected override void Awake() {
        base.Awake();
        // The body reads ViewModel, so it is deferred through DelayBind rather than run directly
        // in Awake.
        this.DelayBind(() =>
        {
            var bindings = this.CreateBindingSet<FactorySlotView, FactorySlotViewModel>();
            bindings.Apply();

            // Each weak subscription is handed to AddDisposable so it is released with the view.
            // The direct call after them draws the current state, because the handlers only fire
            // on later changes.
            AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.UserFactorySlotObject,
                (s, e) => OnUserFactorySlotObjectChanged()));
            AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.IsFlashing, (s, e) => OnFlashChanged()));
            AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.IsDisplay, (s, e) => OnIsShowSlotChanged()));
            OnUserFactorySlotObjectChanged();
        });
    }

    void OnFlashChanged()
    {
        if (this.ViewModel.IsFlashing)
        {
            // Fades the icon from its current alpha to 0 over 0.5s and back, with -1 loops meaning
            // forever; the id set to ItemIcon is what the else branch kills by.
            DOTween.To(() => ItemIcon.alpha, x =>
            {
                ItemIcon.alpha = x;
            }, 0, 0.5f)
            .SetId(ItemIcon)
            .SetEase(Ease.OutQuad)
            .SetLoops(-1, LoopType.Yoyo);
        }
        else
        {
            // Killing without completing leaves alpha wherever the fade stopped, so it is set back
            // to 1.
            DOTween.Kill(this.ItemIcon, false);
            ItemIcon.alpha = 1;
        }
    }

    void OnIsLockChanged()
    {

    }

    void OnIsShowSlotChanged()
    {
        OnUserFactorySlotObjectChanged();
    }

    void OnUserFactorySlotObjectChanged()
    {
        // Resetting first means a state outside the switch, or IsDisplay being false, leaves both
        // containers hidden and the icon at "none".
        NGUITools.SetActive(this.SlotContainer, false);
        NGUITools.SetActive(this.LockContainer, false);
        this.ItemIcon.spriteName = "none";

        // For example, "lock" with IsDisplay true shows only LockContainer, while "wait" and
        // "empty" both show SlotContainer.
        switch (this.ViewModel.UserFactorySlotObject.State) {
            case "lock":
                if (this.ViewModel.IsDisplay == true) {
                    NGUITools.SetActive(this.LockContainer, true);
                }
                break;
            case "wait":
                if (this.ViewModel.IsDisplay == true) {
                    NGUITools.SetActive(this.SlotContainer, true);
                }
                break;
            case "empty":
                if (this.ViewModel.IsDisplay == true) {
                    NGUITools.SetActive(this.SlotContainer, true);
                }
                break;
        }

        this.RushCurrencyLabel.text = this.ViewModel.UserFactorySlotObject.UnlockGem.ToString();
        // With no recipe the icon keeps the "none" sprite set above.
        if (this.ViewModel.UserFactorySlotObject.ItemCraftRecipeObject == null)
        {
            return;
        }
        // For animal-type structures the icon comes from the first entry of the recipe's "craft"
        // requirement list rather than from the recipe's own item. Indexing [0] throws if that
        // list is empty.
        this.ItemIcon.spriteName = !this.ViewModel.Parent.UserStructureObject.IsAnimalType ? this.ViewModel.UserFactorySlotObject.ItemCraftRecipeObject.UserItemObject.IconName : this.ViewModel.UserDataService.GetItemRequirementList("craft", this.ViewModel.UserFactorySlotObject.ItemCraftRecipeObject.ItemCraftRecipeId, 0)[0].UserItemObject.IconName;
    }
}
