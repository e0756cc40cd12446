/*
 * Parents each recipe cell to a fixed spot transform chosen by the cell's index while the cell is
 * on screen, and moves it back under the collection view's own transform when display ends.
 * Highlight, select and deselect are allowed, while menus and actions are refused and the
 * remaining callbacks do nothing.
 */
using System;

using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Unity.Views;
using UIKit;
using UnityEngine;

public class AdventageRecipeCollectionViewDelegate : IUICollectionViewDelegate
{
    /// <summary>
    /// Spot per recipe index, in order; set once by the constructor and shared with the caller's
    /// array.
    /// </summary>
    Transform[] Spots;

    public AdventageRecipeCollectionViewDelegate(Transform[] spots)
    {
        Spots = spots;
    }

    public bool CanPerformAction(UICollectionView collectionView, Action action, IndexPath indexPath, object sender)
    {
        return false;
    }
    public void ItemDeselected(UICollectionView collectionView, IndexPath indexPath)
    {
    }
    public void ItemHighlighted(UICollectionView collectionView, IndexPath indexPath)
    {
    }
    public void ItemSelected(UICollectionView collectionView, IndexPath indexPath)
    {
    }
    public void ItemUnhighlighted(UICollectionView collectionView, IndexPath indexPath)
    {
    }
    public void PerformAction(UICollectionView collectionView, Action action, IndexPath indexPath, object sender)
    {
    }
    public bool ShouldShowMenu(UICollectionView collectionView, IndexPath indexPath)
    {
        return false;
    }
    public bool ShouldHighlightItem(UICollectionView collectionView, IndexPath indexPath)
    {
        return true;
    }
    public bool ShouldSelectItem(UICollectionView collectionView, IndexPath indexPath)
    {
        return true;
    }
    public bool ShouldDeselectItem(UICollectionView collectionView, IndexPath indexPath)
    {
        return true;
    }
    public void WillDisplayCell(UICollectionView collectionView, UICollectionViewCell cell, IndexPath indexPath)
    {
        // With three spots, index 0 to 2 snaps to Spots[0] to Spots[2] at local origin; index 3 or
        // higher keeps its current parent and position.
        if (indexPath.Index < Spots.Length)
        {
            cell.gameObject.transform.parent = Spots[indexPath.Index];
            cell.gameObject.transform.localPosition = Vector3.zero;
        } 
    }
    public void CellDisplayingEnded(UICollectionView collectionView, UICollectionViewCell cell, IndexPath indexPath)
    {
        // Returning the cell to the collection view's transform undoes the reparenting done in
        // WillDisplayCell.
        cell.gameObject.transform.parent = collectionView.transform;
    }
}
