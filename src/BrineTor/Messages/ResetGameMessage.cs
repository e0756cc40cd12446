/*
 * Messenger message with no payload; subscribers see only the sender.
 */
using Cirrious.MvvmCross.Plugins.Messenger;

namespace BrineTor.Messages
{
	public class ResetGameMessage : MvxMessage
	{
		public ResetGameMessage(object sender) : base(sender)
		{
		}
	}
}
