/*
 * Three MvvmCross messenger messages for application pause, quit and resume. None carries a
 * payload: each only passes its sender to the MvxMessage base, so subscribers learn the event type
 * and who published it.
 */
using Cirrious.MvvmCross.Plugins.Messenger;

namespace BrineTor.Messages
{
	public class ApplicationPauseMessage : MvxMessage
	{
		public ApplicationPauseMessage(object sender) : base(sender)
		{
		}
	}

	public class ApplicationQuitMessage : MvxMessage
	{
		public ApplicationQuitMessage(object sender) : base(sender)
		{
		}
	}

	public class ApplicationResumeMessage : MvxMessage
	{
		public ApplicationResumeMessage(object sender) : base(sender)
		{
		}
	}
}
