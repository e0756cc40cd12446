/*
 * Vehicle stop popover that uses StructurePopoverView's behaviour unchanged.
 */
using EvdaFen.MvvmCross.Binding.Unity.Views;
using Cirrious.MvvmCross.Binding.BindingContext;

public class VehicleStopPopoverView : StructurePopoverView
{
}
