/*
 * Adds nothing to StructurePopoverView, so all of its behaviour comes from the base.
 */
using UnityEngine;
using Cirrious.MvvmCross.Binding.BindingContext;

    public class DecorationPopoverView : StructurePopoverView
    {
    }
