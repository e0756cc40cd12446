/*
 * Feeds a collection view from a bound list. Each cell gets the item at its index as its data
 * context. Selecting a cell sets SelectedItem and runs SelectionChangedCommand with that item. A
 * list that raises change notifications is watched through a weak subscription: appends and
 * removals update only their cells, and any other change reloads the view. The subscription is
 * replaced whenever ItemsSource changes and released on dispose.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using Cirrious.CrossCore.Core;
using Cirrious.CrossCore.WeakSubscription;
using UIKit;

namespace Cirrious.MvvmCross.Binding.Unity.Views
{
	/// <summary>
	/// Shows the items of a bound list in a collection view, one cell per item with the item as the cell's data context; a selected item becomes SelectedItem.
	/// </summary>
	public class MvxCollectionViewSource : UICollectionViewSource
	{
		private readonly UICollectionView _collectionView;
		private IEnumerable _itemsSource;
		private IDisposable _subscription;
		private object _selectedItem;

		public MvxCollectionViewSource(UICollectionView collectionView)
		{
			_collectionView = collectionView;
		}

		public event EventHandler SelectedItemChanged;

		public UICollectionView CollectionView
		{
			get { return _collectionView; }
		}

		public ICommand SelectionChangedCommand { get; set; }

		public IEnumerable ItemsSource
		{
			get { return _itemsSource; }
			set
			{
				// Setting the same list again is a no-op, with no reload or resubscription.
				if (ReferenceEquals(_itemsSource, value))
					return;

				if (_subscription != null)
				{
					_subscription.Dispose();
					_subscription = null;
				}
				_itemsSource = value;
				var collection = _itemsSource as INotifyCollectionChanged;
				if (collection != null)
					_subscription = collection.WeakSubscribe(OnCollectionChanged);
				_collectionView.ReloadData();
			}
		}

		public object SelectedItem
		{
			get { return _selectedItem; }
			set
			{
				// Compares references, so an equal but distinct item still counts as a change and
				// raises the event.
				if (_selectedItem == value)
					return;

				_selectedItem = value;
				var handler = SelectedItemChanged;
				if (handler != null)
					handler(this, EventArgs.Empty);
			}
		}

		protected object GetItemAt(IndexPath indexPath)
		{
			// Enumerates up to the index on each call; an index past the end gives null.
			return _itemsSource == null ? null : _itemsSource.Cast<object>().ElementAtOrDefault(indexPath.Index);
		}

		protected virtual UICollectionViewCell GetOrCreateCellFor(UICollectionView collectionView, IndexPath indexPath, object item)
		{
			return collectionView.DequeueReusableCell(null, indexPath);
		}

		public override int GetItemsCount(UICollectionView collectionView, int section)
		{
			// Counts by enumerating the whole list; a null list shows no cells, and the section is
			// ignored.
			return _itemsSource == null ? 0 : _itemsSource.Cast<object>().Count();
		}

		public override UICollectionViewCell GetCell(UICollectionView collectionView, IndexPath indexPath)
		{
			var item = GetItemAt(indexPath);
			var cell = GetOrCreateCellFor(collectionView, indexPath, item);
			var bindable = cell as IMvxDataConsumer;
			if (bindable != null)
				bindable.DataContext = item;
			return cell;
		}

		public override void ItemSelected(UICollectionView collectionView, IndexPath indexPath)
		{
			var item = GetItemAt(indexPath);
			SelectedItem = item;

			var command = SelectionChangedCommand;
			if (command != null && command.CanExecute(item))
				command.Execute(item);
		}

		// Items added at the end get their cells, removed items lose theirs; any other change shows the list again.
		private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Example: a list of 3 gets 2 items appended at index 3; 3 + 2 equals the new count 5,
			// so only paths 3 and 4 are inserted. An insert in the middle fails this test and
			// reloads.
			if (e.Action == NotifyCollectionChangedAction.Add && e.NewStartingIndex + e.NewItems.Count == GetItemsCount(_collectionView, 0))
				_collectionView.InsertItems(Paths(e.NewStartingIndex, e.NewItems.Count));
			else if (e.Action == NotifyCollectionChangedAction.Remove)
				_collectionView.DeleteItems(Paths(e.OldStartingIndex, e.OldItems.Count));
			else
				_collectionView.ReloadData();
		}

		private static IndexPath[] Paths(int start, int count)
		{
			// Each path carries the same number as Index and Row.
			return Enumerable.Range(start, count).Select(i => new IndexPath { Index = i, Row = i }).ToArray();
		}

		protected override void Dispose(bool isDisposing)
		{
			if (isDisposing && _subscription != null)
			{
				_subscription.Dispose();
				_subscription = null;
			}
			base.Dispose(isDisposing);
		}
	}
}
