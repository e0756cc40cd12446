/*
 * Fetches any component type from the item at an index, without the range and null checks of
 * UICollectionView.CellForItem.
 */
using System;
using UnityEngine;

namespace UIKit
{
	public static class UICollectionViewExtensions
	{
		public static T CellForItem<T> (this UICollectionView collectionView, IndexPath indexPath) where T : Component
		{
			GameObject go = collectionView.ChildList[indexPath.Index];
			return go.GetComponent<T>();
		}
	}
}
