/*
 * Guest view model for unique guests that reuses all guest behaviour unchanged.
 */
using Cirrious.CrossCore.WeakSubscription;
using BrineTor.Messages;
using BrineTor.Models;
using UnityEngine;
using Vectrosity;

public class UniqueGuestViewModel : GuestViewModel
{
    public UniqueGuestViewModel() : base()
    {
    }
}
