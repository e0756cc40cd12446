/*
 * Declares the calls a collection view makes to its delegate: whether an item may be highlighted,
 * selected or deselected and whether it shows a menu, the matching highlight and selection events,
 * and the start and end of a cell's display. The menu calls take the action as a System.Action, so
 * an implementer compares or invokes delegates.
 */
using System;

namespace UIKit
{
	public interface IUICollectionViewDelegate
	{
		bool CanPerformAction(UICollectionView collectionView, Action action, IndexPath indexPath, object sender);
		void ItemDeselected(UICollectionView collectionView, IndexPath indexPath);
		void ItemHighlighted(UICollectionView collectionView, IndexPath indexPath);
		void ItemSelected(UICollectionView collectionView, IndexPath indexPath);
		void ItemUnhighlighted(UICollectionView collectionView, IndexPath indexPath);
		void PerformAction(UICollectionView collectionView, Action action, IndexPath indexPath, object sender);
		bool ShouldShowMenu(UICollectionView collectionView, IndexPath indexPath);
		bool ShouldHighlightItem(UICollectionView collectionView, IndexPath indexPath);
		bool ShouldSelectItem(UICollectionView collectionView, IndexPath indexPath);
		bool ShouldDeselectItem(UICollectionView collectionView, IndexPath indexPath);
		void WillDisplayCell(UICollectionView collectionView, UICollectionViewCell cell, IndexPath indexPath);
		void CellDisplayingEnded(UICollectionView collectionView, UICollectionViewCell cell, IndexPath indexPath);
	}
}
