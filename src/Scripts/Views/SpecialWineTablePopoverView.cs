/*
 * A popover for special wine tables with no behaviour beyond StructurePopoverView.
 */
using UnityEngine;
using Cirrious.CrossCore;
using BrineTor.Services;
using BrineTor.Models;
using BrineTor.InteractEffect;

public class SpecialWineTablePopoverView : StructurePopoverView {
}
