/*
 * Messenger message without data; only its type and sender reach subscribers.
 */
using Cirrious.MvvmCross.Plugins.Messenger;

namespace BrineTor.Messages
{
	public class RestartGameMessage : MvxMessage
	{
		public RestartGameMessage(object sender) : base(sender)
		{
		}
	}
}
