/*
 * Three messenger messages for a dialog character. The show message carries a
 * DialogCharacterObject, the hide message carries nothing, and the animation message names a
 * trigger animation and a loop animation. Every payload is a settable property filled after
 * construction, not a constructor argument.
 */
using Cirrious.MvvmCross.Plugins.Messenger;
using BrineTor.Models;

namespace BrineTor.Messages
{
	public class ShowDialogCharacterMessage : MvxMessage
	{
		public ShowDialogCharacterMessage(object sender) : base(sender)
		{
		}

		public DialogCharacterObject DialogCharacterObject { get; set; }
	}

	public class HideDialogCharacterMessage : MvxMessage
	{
		public HideDialogCharacterMessage(object sender) : base(sender)
		{
		}
	}

	public class DialogCharacterAnimationMessage : MvxMessage
	{
		public DialogCharacterAnimationMessage(object sender) : base(sender)
		{
		}

		public string TriggerAnimation { get; set; }

		public string LoopAnimation { get; set; }
	}
}
