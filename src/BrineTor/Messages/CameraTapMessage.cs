/*
 * Messenger message carrying a Gesture, assigned through a property after construction.
 */
using Cirrious.MvvmCross.Plugins.Messenger;

namespace BrineTor.Messages
{
	public class CameraTapMessage : MvxMessage
	{
		public CameraTapMessage(object sender) : base(sender)
		{
		}

		public Gesture Gesture { get; set; }
	}
}
