/*
 * Shows one shelf slot: a lock icon, a block overlay, and a spend-gem button with its cost, plus
 * an optional looping pulse on that button. Binding waits until the data context exists. Then the
 * gem button is bound to its command, four view-model flags get weak subscriptions, and each
 * handler runs once to set the starting state. The pulse tween uses the button object as its
 * DOTween id, so the change handler and OnDestroy can find it and stop it.
 */
using Cirrious.CrossCore.WeakSubscription;
using Cirrious.MvvmCross.Binding.BindingContext;
using DG.Tweening;
using EvdaFen;
using BrineTor.ViewModels;
using EvdaFen.Services;
using UnityEngine;

public class ShelfElementView : BaseElementView
{
    public Transform SpendGemButtonContainer;
    public Transform BlockContainer;
    public UISprite LockIcon;
    public UIButton SpendGemButton;
    public UILabel CostLabel;


    /// <summary>
    /// Hides the base property with a typed cast; if the base view model is any other type, the
    /// cast throws.
    /// </summary>
    new public ShelfElementViewModel ViewModel
    {
        get { return (ShelfElementViewModel)base.ViewModel; }
        set { base.ViewModel = value; }
    }


    protected override void Awake()
    {
        base.Awake();

        // DelayBind defers this block until the view has a data context, so ViewModel is not yet
        // usable in Awake itself.
        this.DelayBind(() =>
        {
            var bindingSet = this.CreateBindingSet<ShelfElementView, ShelfElementViewModel>();
            bindingSet.Bind(SpendGemButton).To(vm => vm.SpendGemCommand);
            bindingSet.Apply();

            AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.IsShowSpendGemButton, OnIsShowSpendGemButtonChanged));
            AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.IsLock, OnLockChanged));
            AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.IsBlock, OnBlockChanged));
            AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.IsShowAlertEffect, OnShowAlertEffectChanged));
            // The order matters: the spend-gem container is set before OnShowAlertEffectChanged,
            // which checks whether that container is active.
            OnIsShowSpendGemButtonChanged();
            OnLockChanged();
            OnBlockChanged();
            OnShowAlertEffectChanged();
        });
    }

    private void OnShowAlertEffectChanged(object sender = null, System.ComponentModel.PropertyChangedEventArgs e = null)
    {
        // The pulse starts or stops only while the gem container is active.
        if (!SpendGemButtonContainer.gameObject.activeSelf)
            return;

        if (ViewModel.IsShowAlertEffect)
        {
            // Scales between the current scale and 0.9, each leg taking 0.8 s, looping forever
            // (-1) in yoyo mode until it is killed by its id.
            SpendGemButton.transform.DOScale(0.9f, 0.8f).SetLoops(-1, LoopType.Yoyo).SetId(SpendGemButton).Play();
        }
        else if (DOTween.IsTweening(SpendGemButton))
        {
            // Rewinding first returns the button to its pre-tween scale, so Kill does not freeze
            // it halfway through a pulse.
            DOTween.Rewind(SpendGemButton);
            DOTween.Kill(SpendGemButton, false);
        }
    }

    private void OnIsShowSpendGemButtonChanged(object sender = null, System.ComponentModel.PropertyChangedEventArgs e = null)
    {
        SpendGemButtonContainer.gameObject.SetActive(ViewModel.IsShowSpendGemButton);
        if (ViewModel.IsShowSpendGemButton)
        {
            // Cost is read only here, so the label refreshes only when IsShowSpendGemButton raises
            // a change while true.
            CostLabel.text = ViewModel.Cost.ToString();
        }
    }

    private void OnLockChanged(object sender = null, System.ComponentModel.PropertyChangedEventArgs e = null)
    {
        LockIcon.gameObject.SetActive(ViewModel.IsLock);
    }

    private void OnBlockChanged(object sender = null, System.ComponentModel.PropertyChangedEventArgs e = null)
    {
        BlockContainer.gameObject.SetActive(ViewModel.IsBlock);
    }

    protected override void OnDestroy()
    {
        // Stops and resets any tween keyed on the button before the object is destroyed.
        if (DOTween.IsTweening(SpendGemButton))
        {
            DOTween.Rewind(SpendGemButton);
            DOTween.Kill(SpendGemButton, false);
        }

        base.OnDestroy();
    }
}
