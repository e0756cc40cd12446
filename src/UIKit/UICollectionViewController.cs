/*
 * Acts as a view controller for a collection view and as its combined data source and delegate.
 * ViewDidLoad links the collection view back to this controller. Each interface method forwards to
 * the collection view's own DataSource or Delegate, so subclasses override the methods whose
 * answers they want to supply.
 */
using System;
using UnityEngine;

namespace UIKit
{
	public class UICollectionViewController : UIViewController, IUICollectionViewSource
	{
		/// <summary>
		/// UICollectionView instance
		/// </summary>
		public UICollectionView CollectionView;
		public bool ClearSelectionOnViewWillAppear = true;

		protected override void ViewDidLoad ()
		{
			base.ViewDidLoad ();
			// The link is made only when a collection view is assigned.
			if(CollectionView != null) CollectionView.ViewController = this;
		}

		protected override void LoadView()
		{
			base.LoadView();
		}

		/// <summary>
		/// Forwards to whatever object the collection view holds as its data source. Override it to
		/// build cells here.
		/// </summary>
		public virtual UICollectionViewCell GetCell(UICollectionView collectionView, IndexPath indexPath)
		{
			return collectionView.DataSource.GetCell(collectionView, indexPath);
		}

		/// <summary>
		/// Forwards the count request unchanged, including the section number.
		/// </summary>
		public virtual int GetItemsCount(UICollectionView collectionView, int section)
		{
			return collectionView.DataSource.GetItemsCount(collectionView, section);
		}

		/// <summary>
		/// Every delegate forward below dereferences collectionView.Delegate directly, so the view
		/// must have a delegate set.
		/// </summary>
		public virtual bool CanPerformAction(UICollectionView collectionView, Action action, IndexPath indexPath, object sender)
		{
			return collectionView.Delegate.CanPerformAction(collectionView, action, indexPath, sender);
		}

		public virtual void ItemDeselected(UICollectionView collectionView, IndexPath indexPath)
		{
			collectionView.Delegate.ItemDeselected(collectionView, indexPath);
		}

		public virtual void ItemHighlighted(UICollectionView collectionView, IndexPath indexPath)
		{
			collectionView.Delegate.ItemHighlighted(collectionView, indexPath);
		}

		public virtual void ItemSelected(UICollectionView collectionView, IndexPath indexPath)
		{
			collectionView.Delegate.ItemSelected(collectionView, indexPath);
		}

		public virtual void ItemUnhighlighted(UICollectionView collectionView, IndexPath indexPath)
		{
			collectionView.Delegate.ItemUnhighlighted(collectionView, indexPath);
		}

		public virtual void PerformAction(UICollectionView collectionView, Action action, IndexPath indexPath, object sender)
		{
			collectionView.Delegate.PerformAction(collectionView, action, indexPath, sender);
		}

		public virtual bool ShouldShowMenu(UICollectionView collectionView, IndexPath indexPath)
		{
			return collectionView.Delegate.ShouldShowMenu(collectionView, indexPath);
		}

		public virtual bool ShouldHighlightItem(UICollectionView collectionView, IndexPath indexPath)
		{
			return collectionView.Delegate.ShouldHighlightItem(collectionView, indexPath);
		}

		public virtual bool ShouldSelectItem(UICollectionView collectionView, IndexPath indexPath)
		{
			return collectionView.Delegate.ShouldSelectItem(collectionView, indexPath);
		}

		public virtual bool ShouldDeselectItem(UICollectionView collectionView, IndexPath indexPath)
		{
			return collectionView.Delegate.ShouldDeselectItem(collectionView, indexPath);
		}

		public virtual void WillDisplayCell(UICollectionView collectionView,
		                                    UICollectionViewCell cell, IndexPath indexPath)
		{
			// Reached from the insert pass after each cell is created and before it is positioned.
			collectionView.Delegate.WillDisplayCell(collectionView, cell, indexPath);
		}

		public virtual void CellDisplayingEnded(UICollectionView collectionView,
		                                        UICollectionViewCell cell, IndexPath indexPath)
		{
			// Reached from DeleteItems just before the cell is destroyed.
			collectionView.Delegate.CellDisplayingEnded(collectionView, cell, indexPath);
		}
	}
}
