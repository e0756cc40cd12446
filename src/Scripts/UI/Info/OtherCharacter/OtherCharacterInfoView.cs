using System.Linq.Expressions;
using EvdaFen.MvvmCross.Binding.Bindings.Target.Construction;
using Cirrious.MvvmCross.Binding.BindingContext;
using UScript.Executions;
using EvdaFen.MvvmCross.Binding.Unity.Views;
using DG.Tweening;

public class OtherCharacterInfoView : CharacterInfoView {
    protected override void Awake() {
        base.Awake();

        this.DelayBind(delegate {
            var set = this.CreateBindingSet<OtherCharacterInfoView, OtherCharacterViewModel>();
            set.Apply();
        });
    }
}
