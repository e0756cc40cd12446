/*
 * Pet house structure with no behaviour beyond the base view model.
 */
using Cirrious.CrossCore.Core;
using BrineTor.Models;
using BrineTor.Services;
using UnityEngine;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Plugins.Messenger;
using System.Windows;

public class PetHouseViewModel : UserStructureViewModel
{
    public PetHouseViewModel() {}
}
