/*
 * Messenger message with no payload, only its type and sender.
 */
using Cirrious.MvvmCross.Plugins.Messenger;

namespace BrineTor.Messages
{
	public class RemovePreBuildStructureMessage : MvxMessage
	{
		public RemovePreBuildStructureMessage(object sender) : base(sender)
		{
		}
	}
}
