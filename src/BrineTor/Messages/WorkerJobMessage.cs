/*
 * Messenger message pairing a user character id with a Harness value, both set after construction.
 */
using Cirrious.MvvmCross.Plugins.Messenger;
using BrineTor.Models;

namespace BrineTor.Messages
{
	public class WorkerJobMessage : MvxMessage
	{
		public WorkerJobMessage(object sender) : base(sender)
		{
		}

		public int UserCharacterId { get; set; }

		public Harness Harness { get; set; }
	}
}
