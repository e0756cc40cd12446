namespace Cirrious.MvvmCross.Unity.Platform
{
	/// <summary>
	/// The application object that the Unity setup and its presenter are created for.
	/// </summary>
	public interface IMvxApplicationDelegate
	{
	}
}
