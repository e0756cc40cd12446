using System.Linq.Expressions;
using EvdaFen.MvvmCross.Binding.Bindings.Target.Construction;
using Cirrious.MvvmCross.Binding.BindingContext;
using UScript.Executions;
using EvdaFen.MvvmCross.Binding.Unity.Views;
using EvdaFen.Misc.UI.Popover;

public class OtherCharacterPopoverView : CharacterPopoverView {
}
