/*
 * Popover over a tile group that only plays feedback effects. Once binding is ready, it weakly
 * subscribes to the view model's pop-up text and earn amount. Each change plays a text pop-up or
 * an earn effect anchored at the child UIFollow, which is looked up lazily. The InteractEffect
 * service is resolved from the Mvx container on first use.
 */
using EvdaFen.MvvmCross.Binding.Unity.Views;
using System.ComponentModel;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.CrossCore.WeakSubscription;
using DG.Tweening;
using UnityEngine;
using BrineTor.InteractEffect;

public class TileGroupPopoverView : BaseView<TileGroupViewModel>
{
    private UIFollow _Follow;
    private InteractEffect _InteractEffect;

    /// <summary>
    /// Set while a text pop-up is showing so that a new change cannot start another; the completion
    /// callback clears it.
    /// </summary>
    private bool _showingTextPopUp;

    public UIFollow Follow
    {
        get
        {
            if (_Follow == null)
            {
                _Follow = GetComponentInChildren<UIFollow>();
            }

            return _Follow;
        }
    }

    public InteractEffect InteractEffect
    {
        get
        {
            if (_InteractEffect == null)
            {
                _InteractEffect = Cirrious.CrossCore.Mvx.Resolve<InteractEffect>();
            }

            return _InteractEffect;
        }
    }

    public UserTileGroupListView ListView { get; set; }
    public TileGroupView TargetView { get; set; }

    protected override void Awake()
    {
        base.Awake();

        // DelayBind defers the subscriptions until the data context is available, because both of
        // them read ViewModel.
        this.DelayBind(delegate
        {
            RegisterDisposables();
        });
    }

    public override void RegisterDisposables()
    {
        base.RegisterDisposables();

        AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.EffectPopUpText, OnTextPopUpEffectChanged));
        AddDisposable(ViewModel.WeakSubscribe(() => ViewModel.EarnEffectAmount, OnEarnEffectAmountChanged));
    }

    private void OnTextPopUpEffectChanged(object sender, PropertyChangedEventArgs e)
    {
        if (!_showingTextPopUp)
        {
            _showingTextPopUp = true;
            InteractEffect.TextPopUpEffect(Follow.transform, Vector3.down * 5, ViewModel.EffectPopUpText, delegate
            {
                _showingTextPopUp = false;
            });
        }
    }

    private void OnEarnEffectAmountChanged(object sender, PropertyChangedEventArgs e)
    {
        // By default the earn effect starts 20 units below the anchor. Coin and gem effects start
        // at the anchor itself.
        Vector3 effectOffset = Vector3.down * 20;
        if (ViewModel.EffectType == "coin" || ViewModel.EffectType == "gem")
        {
            effectOffset = Vector3.zero;
        }
        InteractEffect.EarnEffect(Follow.transform,
                                    effectOffset,
                                    ViewModel.EffectType,
                                    ViewModel.EarnEffectAmount,
                                    null);
    }
}
