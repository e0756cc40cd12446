namespace Cirrious.MvvmCross.Unity.Views
{
	/// <summary>
	/// A view the presenter shows modally, above what is shown.
	/// </summary>
	public interface IMvxModalUnityView : IMvxUnityView
	{
	}
}
