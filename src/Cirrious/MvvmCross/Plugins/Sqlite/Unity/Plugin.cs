using Cirrious.CrossCore.Plugins;

namespace Cirrious.MvvmCross.Plugins.Sqlite.Unity
{
	/// <summary>
	/// The Unity side of the Sqlite plug-in. The game opens its connections itself (SQLiteDatabaseManager), so nothing is registered.
	/// </summary>
	public class Plugin : IMvxPlugin
	{
		/// <summary>
		/// Loading registers nothing, so ensuring the plug-in is loaded has no side effects.
		/// </summary>
		public void Load()
		{
		}
	}
}
