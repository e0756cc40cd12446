/*
 * An NGUI drag-drop item that also carries an item's integer identifier.
 */
using UnityEngine;

public class ItemElementDragDropItem : UIDragDropItem {

	public int ItemId;
	
}
