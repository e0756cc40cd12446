/*
 * Messenger message carrying one integer tile group id, set through a property after construction.
 */
using Cirrious.MvvmCross.Plugins.Messenger;
using BrineTor.Models;

namespace BrineTor.Messages
{
	public class SelectTileGroupMessage : MvxMessage
	{
		public SelectTileGroupMessage(object sender) : base(sender)
		{
		}

		public int TileGroupId { get; set; }
	}
}
