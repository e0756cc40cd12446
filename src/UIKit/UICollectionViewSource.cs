/*
 * Combined data source and delegate with permissive defaults: zero items, null cells, one section,
 * and true for every permission check. A view given an unmodified instance as its Source therefore
 * builds nothing on reload.
 */
using System;
using UnityEngine;

namespace UIKit
{
/// <summary>
/// A hybrid between UICollectionViewDataSource and UICollectionViewDelegate.
/// </summary>
	public class UICollectionViewSource : IDisposable, IUICollectionViewSource
	{
		~UICollectionViewSource() { Dispose(false); }

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		protected virtual void Dispose(bool isDisposing) {}

		/// <summary>
		/// Returning 0 makes ReloadData skip InsertItems entirely until a subclass overrides this.
		/// </summary>
		public virtual int GetItemsCount(UICollectionView collectionView, int section) 
		{ return 0; }

		public virtual UICollectionViewCell GetCell(UICollectionView collectionView, IndexPath indexPath)
		{
			// A null cell is skipped by the insert pass without being positioned.
			return null;
		}

		/// <summary>
		/// Reports one section, unlike the UICollectionViewDataSource base, which reports zero. The
		/// view itself only ever asks for section 0's count.
		/// </summary>
		public virtual int NumberOfSections(UICollectionView collectionView) { return 1; }

		public virtual bool CanPerformAction(UICollectionView collectionView, Action action, IndexPath indexPath, object sender) { return true; }

		public virtual void ItemDeselected(UICollectionView collectionView, IndexPath indexPath) {}

		public virtual void ItemHighlighted(UICollectionView collectionView, IndexPath indexPath) {}

		public virtual void ItemSelected(UICollectionView collectionView, IndexPath indexPath) {}

		public virtual void ItemUnhighlighted(UICollectionView collectionView, IndexPath indexPath) {}

		public virtual void PerformAction(UICollectionView collectionView, Action action, IndexPath indexPath, object sender) {}

		public virtual bool ShouldShowMenu(UICollectionView collectionView, IndexPath indexPath) { return true; }
		public virtual bool ShouldHighlightItem(UICollectionView collectionView, IndexPath indexPath) { return true; }
		public virtual bool ShouldSelectItem(UICollectionView collectionView, IndexPath indexPath) { return true; }
		public virtual bool ShouldDeselectItem(UICollectionView collectionView, IndexPath indexPath) { return true; }

		public virtual void WillDisplayCell(UICollectionView collectionView, UICollectionViewCell cell, IndexPath indexPath) {}

		public virtual void CellDisplayingEnded(UICollectionView collectionView,
		                                        UICollectionViewCell cell, IndexPath indexPath)
		{
		}
	}
}
