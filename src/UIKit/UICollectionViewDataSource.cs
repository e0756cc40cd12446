/*
 * Abstract base for supplying cells: subclasses provide GetCell and GetItemsCount. Dispose(true)
 * runs from Dispose and the finalizer runs Dispose(false), the usual disposal pattern with
 * finalization suppressed. By default it reports zero sections and no supplementary views.
 */
using System;
using UnityEngine;

namespace UIKit
{
	public abstract class UICollectionViewDataSource : IDisposable, IUICollectionViewDataSource
	{
		~UICollectionViewDataSource() { Dispose(false); }

		public void Dispose()
		{
			Dispose(true);
			// Suppressing finalization stops the finalizer from running Dispose(false) after an
			// explicit Dispose.
			GC.SuppressFinalize(this);
		}
		protected virtual void Dispose(bool isDisposing) {}

		public abstract UICollectionViewCell GetCell(UICollectionView collectionView, IndexPath indexPath);
		public abstract int GetItemsCount(UICollectionView collectionView, int section);

		public virtual int NumberOfSections(UICollectionView collectionView) { return 0; }

		public virtual UICollectionReusableView GetViewForSupplementaryElement
			(UICollectionView collectionView, string elementKind, IndexPath indexPath)
		{
			return null;
		}
	}
}
