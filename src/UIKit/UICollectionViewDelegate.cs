using System;

namespace UIKit
{
	/// <summary>
	/// Default delegate whose notification methods do nothing and whose permission checks all
	/// answer true. Subclasses override only the callbacks they care about.
	/// </summary>
	public class UICollectionViewDelegate : IUICollectionViewDelegate
	{
		public virtual bool CanPerformAction(UICollectionView collectionView, System.Action action, IndexPath indexPath, object sender) { return true; }

		public virtual void ItemDeselected(UICollectionView collectionView, IndexPath indexPath) {}

		public virtual void ItemHighlighted(UICollectionView collectionView, IndexPath indexPath) {}

		public virtual void ItemSelected(UICollectionView collectionView, IndexPath indexPath) {}

		public virtual void ItemUnhighlighted(UICollectionView collectionView, IndexPath indexPath) {}

		public virtual void PerformAction(UICollectionView collectionView, System.Action action, IndexPath indexPath, object sender) {}

		public virtual bool ShouldShowMenu(UICollectionView collectionView, IndexPath indexPath) { return true; }
		public virtual bool ShouldHighlightItem(UICollectionView collectionView, IndexPath indexPath) { return true; }
		/// <summary>
		/// Because UICollectionView asks ShouldSelectItem and ShouldDeselectItem before acting,
		/// these defaults let every selection change go through.
		/// </summary>
		public virtual bool ShouldSelectItem(UICollectionView collectionView, IndexPath indexPath) { return true; }
		public virtual bool ShouldDeselectItem(UICollectionView collectionView, IndexPath indexPath) { return true; }

		/// <summary>
		/// The view calls this after obtaining a cell in an insert pass. CellDisplayingEnded is
		/// called from DeleteItems but not from ReloadData.
		/// </summary>
		public virtual void WillDisplayCell(UICollectionView collectionView, UICollectionViewCell cell, IndexPath indexPath) {}

		public virtual void CellDisplayingEnded(UICollectionView collectionView,
		                                        UICollectionViewCell cell, IndexPath indexPath)
		{
		}
	}
}
