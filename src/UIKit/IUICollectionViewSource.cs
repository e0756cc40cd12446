namespace UIKit
{
	/// <summary>
	/// A data source that is also the delegate.
	/// </summary>
	public interface IUICollectionViewSource : IUICollectionViewDataSource, IUICollectionViewDelegate
	{
	}
}
