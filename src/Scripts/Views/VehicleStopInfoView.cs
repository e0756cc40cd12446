/*
 * Vehicle stop info panel. Once bound, it applies an empty binding set typed to
 * VehicleStopViewModel. Everything else comes from StructureInfoView.
 */
using UnityEngine;
using Cirrious.MvvmCross.Binding.BindingContext;

public class VehicleStopInfoView : StructureInfoView
{
    #region MonoBehaviour

    protected override void Awake()
    {
        base.Awake();

        this.DelayBind(delegate
        {
            var set = this.CreateBindingSet<VehicleStopInfoView, VehicleStopViewModel>();

            set.Apply();
        });
    }

    #endregion
}
