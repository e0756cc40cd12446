/*
 * Adds nothing to GuestPopoverView, so all of its behaviour comes from the base.
 */
using UnityEngine;
using Cirrious.MvvmCross.Binding.BindingContext;

    public class UniqueGuestPopoverView : GuestPopoverView
    {
    }
