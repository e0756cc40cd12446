namespace EvdaFen.MvvmCross.Binding.Unity.Views
{
	/// <summary>
	/// A view whose data context is a T.
	/// </summary>
	public abstract class BaseView<T> : BaseView where T : class
	{
		public T ViewModel
		{
			// null when the data context is not a T. Setting this goes through DataContext, so
			// disposables are cleared first.
			get { return DataContext as T; }
			set { DataContext = value; }
		}
	}
}
