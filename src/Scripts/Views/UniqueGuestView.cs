/*
 * Guest view with no additions; it inherits all of GuestView's subscriptions.
 */
using UnityEngine;
using PathologicalGames;
using Cirrious.MvvmCross.Binding;
using Cirrious.MvvmCross.Binding.Bindings.Target.Construction;
using Cirrious.MvvmCross.Binding.Bindings.Target;

public class UniqueGuestView : GuestView
{
}
