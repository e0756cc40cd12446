/*
 * Messenger message carrying a user character id and an icon name, both set after construction.
 */
using Cirrious.MvvmCross.Plugins.Messenger;
using BrineTor.Models;

namespace BrineTor.Messages
{
	public class ServeCharacterMessage : MvxMessage
	{
		public ServeCharacterMessage(object sender) : base(sender)
		{
		}
		
		public int UserCharacterId{ get; set;}

		public string IconName{ get; set; }
	}
}
