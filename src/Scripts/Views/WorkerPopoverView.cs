/*
 * Adds nothing to CharacterPopoverView, so all of its behaviour comes from the base.
 */
using UnityEngine;
using Cirrious.MvvmCross.Binding.BindingContext;

    public class WorkerPopoverView : CharacterPopoverView
    {
    }
