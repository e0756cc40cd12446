/*
 * A popover for pet houses with no behaviour beyond StructurePopoverView.
 */
using UnityEngine;

public class PetHousePopoverView : StructurePopoverView {
}
