using UnityEngine;

namespace UIKit
{
	/// <summary>
	/// ContentView is resolved once in Awake; the Selected and Highlighted flags are reset on
	/// reuse.
	/// </summary>
	public class UICollectionViewCell : UICollectionReusableView
	{
		/// <summary>
		/// The receiver's content view.
		/// </summary>
		/// <value>
		/// When embedding custom content in a cell, do so by adding subviews to the
		/// contentView. Do not add custom subviews directly to the table view cell.
		/// </value>
		public Transform ContentView;

		/// <summary>
		/// The custom background view of the cell.
		/// </summary>
		public Transform BackgroundView;

		/// <summary>
		/// The custom background view of the cell when it is selected.
		/// </summary>
		public Transform SelectedBackgroundView;

		private bool _selected;
		public virtual bool Selected {
			get {
				return _selected;
			}
			set {
				_selected = value;
			}
		}

		private bool _highlighted;
		public virtual bool Highlighted {
			get {
				return _highlighted;
			}
			set {
				_highlighted = value;
			}
		}

		protected override void Awake()
		{
			base.Awake();
			// An assigned ContentView wins. Otherwise the child named ContentView is used, and
			// failing that the cell's own transform.
			if(ContentView == null) {
				Transform contentView = cachedTransform.Find("ContentView");
				if(contentView != null) ContentView = contentView;
				else ContentView = cachedTransform;
			}
		}

		public override void PrepareForReuse()
		{
			// This goes through the virtual setters, not the fields, so overrides that update
			// visuals reset too.
			Selected = false;
			Highlighted = false;
		}
	}
}
