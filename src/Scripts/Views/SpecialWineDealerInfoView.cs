/*
 * Builds and applies an empty binding set typed to GuestViewModel once DelayBind runs its
 * delegate, after the base Awake.
 */
using System.Linq.Expressions;
using Cirrious.MvvmCross.Binding.BindingContext;
using EvdaFen.MvvmCross.Binding.Unity.Views;
using DG.Tweening;

public class SpecialWineDealerInfoView : CharacterInfoView {
    protected override void Awake() {
        base.Awake();

        this.DelayBind(delegate {
            var set = this.CreateBindingSet<SpecialWineDealerInfoView, GuestViewModel>();
            set.Apply();
        });
    }
}
