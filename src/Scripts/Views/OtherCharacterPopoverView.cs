/*
 * Subclasses CharacterPopoverView without adding or overriding any members.
 */
using System.Linq.Expressions;
using Cirrious.MvvmCross.Binding.BindingContext;
using EvdaFen.MvvmCross.Binding.Unity.Views;
using EvdaFen.Misc.UI.Popover;

public class OtherCharacterPopoverView : CharacterPopoverView {
}
