/*
 * Messenger message with no payload; subscribers get only its type and sender.
 */
using Cirrious.MvvmCross.Plugins.Messenger;

namespace BrineTor.Messages
{
	public class AutoPopUpPanelMessage : MvxMessage
	{
		public AutoPopUpPanelMessage(object sender) : base(sender)
		{
		}
	}
}
