/*
 * Supplies a collection view's item count per section and the cell for each index path.
 */
namespace UIKit
{
	public interface IUICollectionViewDataSource
	{
		UICollectionViewCell GetCell(UICollectionView collectionView, IndexPath indexPath);
		int GetItemsCount(UICollectionView collectionView, int section);
	}
}
