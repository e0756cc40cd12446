/*
 * Messenger message carrying a UserVehicleObject, assigned through a property after construction.
 */
using Cirrious.MvvmCross.Plugins.Messenger;
using BrineTor.Models;

namespace BrineTor.Messages
{
	public class RemoveVehicleMessage : MvxMessage
	{
		public RemoveVehicleMessage(object sender) : base(sender)
		{
		}

		public UserVehicleObject UserVehicleObject { get; set; }
	}
}
