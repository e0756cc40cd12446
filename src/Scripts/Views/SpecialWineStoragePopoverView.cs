/*
 * A popover for special wine storage with no behaviour beyond StructurePopoverView.
 */
using UnityEngine;
using Cirrious.CrossCore;
using BrineTor.Services;
using BrineTor.InteractEffect;

public class SpecialWineStoragePopoverView : StructurePopoverView {

}
