using EvdaFen.MvvmCross.Binding.Unity.Views;
using Cirrious.MvvmCross.Binding.BindingContext;
using EvdaFen.MvvmCross.Binding.Unity.Managers;

public class VehicleStopPopoverView : StructurePopoverView
{
}
