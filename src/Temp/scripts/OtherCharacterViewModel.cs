using BrineTor.Messages;
using BrineTor.Models;
using MvxMessenger = Cirrious.CrossCore.Plugins.MessengerPluginLoader;

public class OtherCharacterViewModel : UserCharacterViewModel
{
}
