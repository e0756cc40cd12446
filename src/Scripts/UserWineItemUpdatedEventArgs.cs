/*
 * Event arguments carrying the id of an updated user structure.
 */
using System;

public class UserWineItemUpdatedEventArgs : EventArgs
{
	public int UserStructureId { get; set; }
}
