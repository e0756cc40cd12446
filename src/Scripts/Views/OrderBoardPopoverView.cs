/*
 * A popover for order boards with no behaviour beyond StructurePopoverView.
 */
using UnityEngine;

public class OrderBoardPopoverView : StructurePopoverView {
}
