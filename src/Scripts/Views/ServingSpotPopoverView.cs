/*
 * A popover for serving spots with no behaviour beyond StructurePopoverView.
 */
using UnityEngine;

public class ServingSpotPopoverView : StructurePopoverView {



}
