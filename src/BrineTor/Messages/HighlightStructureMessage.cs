/*
 * Messenger message carrying a single user structure id, set after construction.
 */
using Cirrious.MvvmCross.Plugins.Messenger;

namespace BrineTor.Messages
{
	public class HighlightStructureMessage : MvxMessage
	{
		public HighlightStructureMessage(object sender) : base(sender)
		{
		}

		public int UserStructureId { get; set; }
	}
}
