/*
 * Supplies cells for the dialog character collection view. The constructor registers one cell
 * template under a fixed key, and every item gets a reusable cell dequeued by that key.
 */
using Cirrious.MvvmCross.Binding.Unity.Views;
using UIKit;
using UnityEngine;

public class DialogCharacterSource : MvxCollectionViewSource
{
	public DialogCharacterSource(UICollectionView collectionView)
		: base(collectionView)
	{
		collectionView.RegisterCellTemplateForCell("Views/Avatar/DialogCharacterView", "DialogCharacterView");
	}

	protected override UICollectionViewCell GetOrCreateCellFor(UICollectionView collectionView, IndexPath indexPath, object item)
	{
		// The item is not used to choose the cell, so one template serves every item.
		return (UICollectionViewCell)collectionView.DequeueReusableCell("DialogCharacterView", indexPath);
	}
}
