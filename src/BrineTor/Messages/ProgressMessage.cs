/*
 * Messenger message reporting a named process, a float progress value and an OverAll flag, all set
 * after construction.
 */
using Cirrious.MvvmCross.Plugins.Messenger;

namespace BrineTor.Messages
{
	public class ProgressMessage : MvxMessage
	{
		public ProgressMessage(object sender) : base(sender)
		{
		}

		public string Process{ get; set;}

		public float Progress{ get; set;}
		
		public bool OverAll{ get; set;}
	}
}
