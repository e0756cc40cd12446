/*
 * Structure view model for decorations that adds nothing to the base structure behaviour.
 */
using System.Linq.Expressions;
using Cirrious.CrossCore.WeakSubscription;
using BrineTor.Messages;
using BrineTor.Models;
using UnityEngine;
using Vectrosity;

public class DecorationViewModel : UserStructureViewModel
{
    public DecorationViewModel() : base()
    {
    }
}
