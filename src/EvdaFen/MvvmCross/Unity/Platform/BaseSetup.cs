using Cirrious.MvvmCross.Unity.Platform;

namespace EvdaFen.MvvmCross.Unity.Platform
{
	/// <summary>
	/// Base of the studio's setups: the Unity setup, with the messenger the view models subscribe through.
	/// </summary>
	public abstract class BaseSetup : MvxUnitySetup
	{
		protected BaseSetup(IMvxApplicationDelegate applicationDelegate)
			: base(applicationDelegate)
		{
		}

		protected override void InitializeLastChance()
		{
			// The messenger is loaded before the base registers bindings and finishes
			// initialization, so it is there from then on.
			Cirrious.MvvmCross.Plugins.Messenger.PluginLoader.Instance.EnsureLoaded();
			base.InitializeLastChance();
		}
	}
}
