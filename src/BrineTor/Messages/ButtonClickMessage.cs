/*
 * Messenger message carrying a clicked button's index and action string, both set after
 * construction.
 */
using Cirrious.MvvmCross.Plugins.Messenger;

namespace BrineTor.Messages
{
	public class ButtonClickMessage : MvxMessage
	{
		public ButtonClickMessage(object sender) : base(sender)
		{
		}

		public int ButtonIndex { get; set; }
		public string ButtonAction { get; set; }
	}
}
