/// <summary>
/// A cell whose data context is a T.
/// </summary>
public abstract class BaseElementView<T> : BaseElementView where T : class
{
	/// <summary>
	/// Returns null when the data context is not a T.
	/// </summary>
	public new T ViewModel
	{
		get { return DataContext as T; }
		set { DataContext = value; }
	}
}
