/*
 * Builds a grid of cell GameObjects from a data source and tracks which items are selected or
 * highlighted. ReloadData clears selection and highlight state and destroys the existing children.
 * It then asks the data source how many items section 0 has and calls InsertItems with index paths
 * 0 to count-1. InsertItems reserves null slots in _childList, then runs an enumerator that asks
 * DataSource.GetCell for each path and places each returned cell with the x/y grid cursor.
 * DequeueReusableCell, when the data source uses it, creates the cell and stores it in the
 * reserved slot at indexPath.Index. All later lookups, selection and deletion find cells by that
 * slot index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using UnityEngine;

namespace UIKit
{
	/// <summary>
	/// UI collection view displays an ordered set of items in a grid configured by a custom layout.
	/// </summary>
	public class UICollectionView : UIView
	{
		bool _allowsSelection = true;
		/// <summary>
		/// Defaults to false, so a new view keeps at most one item selected.
		/// </summary>
		bool _allowsMultipleSelection;
		public Transform BackgroundView;
		public bool AsyncLoad;
		public bool AsyncPaging;
		public int AsyncPageSize = 3;
		/// <summary>
		/// Maps a reuse identifier to a template. RegisterCellTemplateForCell fills it,
		/// DequeueReusableCell reads it, and Dispose(true) sets it to null.
		/// </summary>
		public Dictionary<string, GameObject> CellTemplates = new Dictionary<string, GameObject>();
		public object _weakDataSource;
		private object _weakDelegate;

		/// <summary>
		/// The template that DequeueReusableCell instantiates. Each call with a non-null reuse
		/// identifier overwrites it, so a null identifier reuses the last template looked up.
		/// </summary>
		public GameObject CellTemplate;
		public UIGrid Grid;
		public string className;
		/// <summary>
		/// Selected paths in the order they were selected. The AllowsMultipleSelection setter
		/// relies on this order to keep the last entry.
		/// </summary>
		protected List<IndexPath> _indexPathsForSelectedItems = new List<IndexPath>();
		protected List<IndexPath> _indexPathsForHighlightedItems = new List<IndexPath>();
		protected IndexPath _touchingIndexPath;
		protected IndexPath _currentIndexPath;

		// Property Prototypes
		public bool AllowsMultipleSelection
		{
			get {
				return _allowsMultipleSelection;
			}
			set {
				_allowsMultipleSelection = value;
				// Turning multiple selection off deselects every entry except the last, with
				// delegate notification. For example, selected [2, 5, 7] leaves only 7. It loops
				// over a copy because DeselectItem removes from the list. If the delegate vetoes a
				// deselection, more than one path can remain.
				if(!_allowsMultipleSelection) {
					if(_indexPathsForSelectedItems.Count > 1) {
						IndexPath[] indexPaths = _indexPathsForSelectedItems.ToArray();
						for(int i = 0; i < indexPaths.Length - 1; i++) {
							IndexPath indexPath = indexPaths[i];
							//Deselect
							DeselectItem(indexPath, true, true);
						}
					}
				}
			}
		}
		public bool AllowsSelection
		{
			get {
				return _allowsSelection;
			}
			set {
				_allowsSelection = value;
			}
		}
		public IUICollectionViewDataSource DataSource
		{
			get {
				return WeakDataSource as IUICollectionViewDataSource;
			}
			set {
				WeakDataSource = value;
			}
		}
		/// <summary>
		/// Returns the data-source object if it implements the combined interface, and otherwise
		/// the delegate. Setting it assigns the same object to both slots.
		/// </summary>
		public IUICollectionViewSource Source
		{
			get {
				return WeakDataSource as IUICollectionViewSource ?? WeakDelegate as IUICollectionViewSource;
			}
			set {
				WeakDelegate = value;
				WeakDataSource = value;
			}
		}
		public IUICollectionViewDelegate Delegate
		{
			get {
				return (WeakDelegate as IUICollectionViewDelegate);
			}
			set { WeakDelegate = value; }
		}
		public object WeakDataSource
		{
			get {
				return _weakDataSource;
			}
			set {
				_weakDataSource = value;
			}
		}
		public object WeakDelegate
		{
			get {
				return _weakDelegate;
			}
			set {
				_weakDelegate = value;
			}
		}

		/// <summary>
		/// x and y are the grid cursor for the next cell that ResetPosition places. ReloadData
		/// resets them to zero, but DeleteItems does not. maxX and maxY record the largest cursor
		/// values reached.
		/// </summary>
		private int x, y, maxX, maxY;

		protected override void Awake()
		{
			base.Awake();
		}

		protected override void Dispose (bool disposing)
		{
			if(disposing) {
				CellTemplates.Clear();
				CellTemplates = null;
			}
		}

		private List<GameObject> _childList = new List<GameObject>();
		public List<GameObject> ChildList
		{
			get { return _childList; }
		}

		/// <summary>
		/// Places the cell at the current cursor, then advances the cursor. For a horizontal
		/// arrangement with maxPerLine 3, cellWidth 100 and cellHeight 50, the first three cells
		/// take x = 0, 1, 2. The cursor then wraps to x = 0, y = 1, so the fourth cell lands at (0,
		/// -50). Other arrangements swap the roles of x and y.
		/// </summary>
		private void ResetPosition(UICollectionViewCell cell)
		{
			if(Grid != null)
			{
				Transform t = cell.transform;
				// When the grid hides inactive objects, an inactive cell is skipped entirely and
				// the cursor does not advance.
				if (NGUITools.GetActive(t.gameObject) || !Grid.hideInactive)
				{
					float depth = t.localPosition.z;
					Vector3 pos = (Grid.arrangement != UIGrid.Arrangement.Horizontal) ?
						new Vector3(Grid.cellWidth * y, -Grid.cellHeight * x, depth) :
							new Vector3(Grid.cellWidth * x, -Grid.cellHeight * y, depth);
					
					// The spring animation runs only in play mode. Otherwise the position is set
					// immediately.
					if (Grid.animateSmoothly && Application.isPlaying) 
					{
						SpringPosition.Begin(t.gameObject, pos, 15f).updateScrollView = true;
					} 
					else {
						t.localPosition = pos;
					}
					
					maxX = Mathf.Max(maxX, x);
					maxY = Mathf.Max(maxY, y);
					
					// A maxPerLine of 0 never wraps, so every cell stays on a single line.
					if (++x >= Grid.maxPerLine && Grid.maxPerLine > 0)
					{
						x = 0;
						++y;
					}
				}
			}
		}

		/// <summary>
		/// Raising _busyCount keeps IsBusy true until the pass finishes. The decrement and
		/// ProgressCompleted happen only if the enumerator runs to its end.
		/// </summary>
		protected virtual IEnumerator GetInsertItemsEnumerator(IndexPath[] indexPaths)
		{
			_progress = 0;
			_busyCount++;
			if (AsyncPaging && BeginAsyncPaging != null) BeginAsyncPaging(this, EventArgs.Empty);
			for (int i = 0; i < indexPaths.Length; i++) {
				// Without paging it yields before every item, so a coroutine creates one item per
				// frame. With paging it pauses only at multiples of AsyncPageSize other than 0; a
				// page size of 3 pauses before i = 3, 6 and so on. EndAsyncPaging and
				// BeginAsyncPaging bracket each pause.
				if (!AsyncPaging || (AsyncPaging && i % AsyncPageSize == 0 && i/AsyncPageSize > 0)) {
					if (AsyncPaging && EndAsyncPaging != null) EndAsyncPaging(this, EventArgs.Empty);
					yield return null;
					if (AsyncPaging && BeginAsyncPaging != null) BeginAsyncPaging(this, EventArgs.Empty);
				}
				// DataSource must be set. A null cell is skipped: it gets no positioning, no name
				// and no progress report.
				UICollectionViewCell cell = DataSource.GetCell(this, indexPaths[i]);
				if (cell != null) {
					if (Delegate != null) Delegate.WillDisplayCell(this, cell, indexPaths[i]);
					ResetPosition(cell);
					// The name is the index zero-padded to three digits; for example, index 7
					// becomes "007".
					cell.name = string.Format("{0:000}", indexPaths[i].Index);
					// Progress runs from 0 to 1 across the batch. With 5 items, i = 2 gives 2/4 =
					// 0.5, which is reported as 50.
					_progress = (float)i / ((float)indexPaths.Length - 1);
					if(ProgressChanged != null) ProgressChanged(this, new ProgressChangedEventArgs(
						(int)(_progress * 100f), indexPaths));
				}
			}
			if (AsyncPaging && EndAsyncPaging != null) EndAsyncPaging(this, EventArgs.Empty);
			_progress = 1.0f;
			// If ReloadData stops the coroutine early, this line never runs; ReloadData resets
			// _busyCount to 0 itself instead.
			_busyCount--;
			if(ProgressCompleted != null) ProgressCompleted(this, new ProgressChangedEventArgs(
				100, indexPaths));
		}

		/// <summary>
		/// Sets the size of a cell in the grid.
		/// </summary>
		public void SetScrollViewItemSize(Vector2 itemSize)
		{
			if(Grid != null) {
				Grid.cellWidth = itemSize.x;
				Grid.cellHeight = itemSize.y;
			}
		}

		/// <summary>
		/// Fills the list afresh from its data source, once the source and cell template are set.
		/// </summary>
		public void Init()
		{
			ReloadData();
		}

		public virtual void RegisterCellTemplateForCell(string templatePath, string reuseIdentifier)
		{
			// The "as" cast stores null when the loaded asset is missing or is not a GameObject.
			CellTemplates[reuseIdentifier] = (Resources.Load(templatePath) as GameObject);
		}

		/// <summary>
		/// Every call instantiates a fresh copy of the template. The slot at indexPath.Index must
		/// already exist, which InsertItems ensures, or the list indexer throws.
		/// </summary>
		public virtual UICollectionViewCell DequeueReusableCell(string reuseIdentifier, IndexPath indexPath)
		{
			if(reuseIdentifier != null) {
				// The dictionary indexer throws if the identifier was never registered.
				CellTemplate = CellTemplates[reuseIdentifier];
			}
			// Cells are parented under the grid's object when a grid is set, so Grid.Reposition
			// lays them out.
			GameObject contentView = (Grid != null) ? Grid.gameObject : this.gameObject;
			GameObject go = null;
			UICollectionViewCell cell = null;
			if(go == null) {
				go = (GameObject.Instantiate(CellTemplate) as GameObject);
				_childList[indexPath.Index] = go;
				if (go != null && contentView != null)
				{
					Transform t = go.transform;
					t.parent = contentView.transform;
					// The local transform is reset so the template's own offsets do not carry
					// over; ResetPosition sets the final position afterwards.
					t.localPosition = Vector3.zero;
					t.localRotation = Quaternion.identity;
					t.localScale = Vector3.one;
				}
				//Configure
				cell = go.GetComponent<UICollectionViewCell>();
				// The template must carry a UICollectionViewCell component. Otherwise cell is null
				// and this line throws.
				cell.PrepareForReuse();
				
				cell.CollectionView = this;
				cell.ReuseIdentifier = reuseIdentifier;
			}
			return cell;
		}

		/// <summary>
		/// Collects all GameObjects before removing any. Removing shifts later indices: deleting
		/// paths 1 and 3 from five items would otherwise remove old item 4 as the second deletion.
		/// Removal is by object, so surviving items after a deleted one move down one index. The
		/// delegate hears CellDisplayingEnded before each cell is destroyed.
		/// </summary>
		public virtual void DeleteItems(IndexPath[] indexPaths)
		{
			lock (_updateLock) {
				GameObject[] items = new GameObject[indexPaths.Length];
				for(int i = 0; i < indexPaths.Length; i++) {
					items[i] = _childList[indexPaths[i].Index];
				}
				for(int i = 0; i < indexPaths.Length; i++) {
					GameObject go = items[i];
					if(go != null) {
						UICollectionViewCell cell = go.GetComponent<UICollectionViewCell>();
						if(Delegate != null) Delegate.CellDisplayingEnded(this, cell, indexPaths[i]);
						go.transform.parent = null;
						GameObject.Destroy(go);
						_childList.Remove(go);
					}
				}
				if(Grid != null) Grid.Reposition();
			}
		}

		/// <summary>
		/// The null slots are appended at the end whatever indices the paths hold. Slots and paths
		/// therefore line up only when the paths address the tail of the list.
		/// </summary>
		public virtual void InsertItems(IndexPath[] indexPaths)
		{
			lock(_updateLock) {
				for(int i = 0; i < indexPaths.Length;i++) {
					//temporary add null to preserve index
					_childList.Add(null);
			    }
			    IEnumerator enumerator = GetInsertItemsEnumerator(indexPaths);
			    // With AsyncLoad set, this returns before the cells exist and IsBusy reports the
			    // pending work. Otherwise the loop drains every yield, and all cells are built
			    // within this call.
			    if(AsyncLoad)
				    StartCoroutine(enumerator);
				else
				    while (enumerator.MoveNext()) {}
			}
		}

		public virtual void ReloadData()
		{
			// Selected cells are reset before the children are destroyed, because CellForItem
			// reads them from _childList.
			foreach(IndexPath indexPath in _indexPathsForSelectedItems) {
				UICollectionViewCell cell = CellForItem(indexPath);
				if(cell != null) {
					cell.Selected = false;
					cell.Highlighted = false;
				}
			}
			_indexPathsForSelectedItems.Clear();
			_indexPathsForHighlightedItems.Clear();
			// Stopping a pending insert coroutine skips its _busyCount decrement, so the count is
			// reset by hand.
			StopAllCoroutines();
			_busyCount = 0;
		    x = 0;
		    y = 0;
			foreach(GameObject go in _childList) {
				if(go != null) {
					// The cell is unparented before Destroy because Unity defers destruction to
					// the end of the frame. Grid.Reposition below would otherwise still see the
					// old cells.
					go.transform.parent = null;
					GameObject.Destroy(go);
				}
			}
			_childList.Clear();
			if (DataSource != null)
			{
				// Only section 0 is queried. Each path gets the same value for Index and Row.
				int count = DataSource.GetItemsCount(this, 0);
				if(count > 0) {
					IndexPath[] indexPaths = new IndexPath[count];				
					for(int i = 0; i < indexPaths.Length; i++) {
						indexPaths[i] = new IndexPath()
						{
							Index = i,
							Row = i
						};
					}
					InsertItems(indexPaths);
				}
			}
			if(Grid != null) {
				Grid.Reposition();
			}
		}

		public virtual void SelectItem(IndexPath indexPath, bool animated,
			Vector2 scrollPosition, bool notifyDelegate)
		{
			// In multiple-selection mode, selecting an already selected path toggles it off.
			if(AllowsMultipleSelection && _indexPathsForSelectedItems.Contains(indexPath)) {
				DeselectItem(indexPath, animated, notifyDelegate);
			} else {
				bool ShouldSelect = true;
				// The delegate is asked before the existing selection is cleared. In
				// single-selection mode the old selection is dropped even when the delegate
				// refuses the new one.
				if (notifyDelegate && Delegate != null) ShouldSelect = Delegate.ShouldSelectItem(this, indexPath);
				if(!AllowsMultipleSelection) {
					foreach(IndexPath path in _indexPathsForSelectedItems.ToArray())
						DeselectItem(path, animated, notifyDelegate);
				}
				if(ShouldSelect) {
					UICollectionViewCell cell = CellForItem(indexPath);
					// The item's cell must exist here, since a null result from CellForItem is not
					// checked.
					cell.Selected = true;
					_indexPathsForSelectedItems.Add(indexPath);
					if(notifyDelegate && Delegate != null) Delegate.ItemSelected(this, indexPath);
				}
			}
		}

		public virtual void DeselectItem(IndexPath indexPath, bool animated, bool notifyDelegate)
		{
			bool ShouldDeselect = true;
			if(notifyDelegate && Delegate != null) ShouldDeselect = 
				Delegate.ShouldDeselectItem(this, indexPath);
			if(ShouldDeselect) {
				// The path leaves the selected list only when its cell exists. A path whose slot
				// is empty or out of range stays listed.
				UICollectionViewCell cell = CellForItem(indexPath);
				if(cell != null) {
					cell.Selected = false;
					_indexPathsForSelectedItems.Remove(indexPath);
					if(notifyDelegate && Delegate != null) Delegate.ItemDeselected(this, indexPath);
				}
			}
		}

		/// <summary>
		/// Each call adds the path again, so repeated highlights leave duplicates that need
		/// matching unhighlights. Returns the delegate's answer, or true when no delegate is
		/// consulted.
		/// </summary>
		public virtual bool HighlightItem(IndexPath indexPath, bool animated,
			Vector2 scrollPosition, bool
			notifyDelegate)
		{
			bool ShouldHighlight = true;
			if(notifyDelegate && Delegate != null)
				ShouldHighlight = Delegate.ShouldHighlightItem(this, indexPath);
			if(ShouldHighlight) {
				UICollectionViewCell cell = CellForItem(indexPath);
				cell.Highlighted = true;
				_indexPathsForHighlightedItems.Add(indexPath);
				if(notifyDelegate && Delegate != null) Delegate.ItemHighlighted(this, indexPath);
			}
			return ShouldHighlight;
		}

		public virtual bool UnhighlightItem(IndexPath indexPath, bool animated,
		                             bool notifyDelegate, bool shouldCheckHighlight)
		{
		    // Acts only on tracked paths. With shouldCheckHighlight set, a cell that is no longer
		    // highlighted returns false and its path stays tracked. A cell that is highlighted and
		    // selected keeps its highlight. Only one occurrence of the path is removed.
		    if (_indexPathsForHighlightedItems.Contains(indexPath)) {
		        UICollectionViewCell cell = CellForItem(indexPath);
		        if (shouldCheckHighlight && !cell.Highlighted) return false;
		        if (cell.Highlighted && _indexPathsForSelectedItems.Contains(indexPath)) {
			        cell.Highlighted = true;
		        } else {
			        cell.Highlighted = false;
		        }
			    _indexPathsForHighlightedItems.Remove(indexPath);
		        if (notifyDelegate && Delegate != null) Delegate.ItemUnhighlighted(this, indexPath);
			    return true;
		    }
			return false;
		}

		/// <summary>
		/// This overload consults and notifies the delegate; the three-argument overload below does
		/// neither.
		/// </summary>
		public void SelectItem(IndexPath indexPath) {
			SelectItem(indexPath, true, Vector2.zero, true);
		}

		public void SelectItem(IndexPath indexPath, bool animated, Vector2 scrollPosition) {
			SelectItem(indexPath, animated, scrollPosition, false);
		}

		public void DeselectItem(IndexPath indexPath) {
			DeselectItem(indexPath, true, true);
		}

		public void DeselectItem(IndexPath indexPath, bool animated) {
			DeselectItem(indexPath, animated, false);
		}

		/// <summary>
		/// Neither shorthand consults the delegate.
		/// </summary>
		public void HighlightItem(IndexPath indexPath, bool animated) {
			HighlightItem(indexPath, false, Vector2.zero, false);
		}

		public void UnhighlightItem(IndexPath indexPath, bool animated) {
			UnhighlightItem(indexPath, false, false, false);
		}

		/// <summary>
		/// Returns the cell's slot position, or -1 for both fields if the cell is not a child of
		/// this view.
		/// </summary>
		public virtual IndexPath IndexPathForCell(UICollectionViewCell cell)
		{
			int index = _childList.IndexOf(cell.gameObject);
			return new IndexPath() {
				Index = index,
				Row = index
			};
		}

		public virtual UICollectionViewCell CellForItem(IndexPath indexPath)
		{
			GameObject go = null;
			// An index past the end or a null slot (a cell still pending) gives null.
			if(indexPath.Index < _childList.Count) go = _childList[indexPath.Index];
			return (go == null) ? null : go.GetComponent<UICollectionViewCell>();
		}

		public IndexPath[] IndexPathsForSelectedItems
		{
			get {
				// Returns a copy, so callers cannot alter the tracked selection.
				return _indexPathsForSelectedItems.ToArray();
			}
		}

		public IndexPath[] IndexPathsForHighlightedItems
		{
			get {
				return _indexPathsForHighlightedItems.ToArray();
			}
		}

		public event ProgressChangedEventHandler ProgressChanged;
		public event ProgressChangedEventHandler ProgressCompleted;
		public event EventHandler BeginAsyncPaging;
		public event EventHandler EndAsyncPaging;

		private object _updateLock = new object();
		private int _busyCount = 0;
		/// <summary>
		/// True while any insert pass is running, including a coroutine spread over several frames.
		/// </summary>
		public bool IsBusy { get { return _busyCount > 0; } }
		private float _progress = 0;
	}
}
