/*
 * A view that records its collection view and reuse identifier; PrepareForReuse does nothing
 * unless overridden.
 */
namespace UIKit
{
	public class UICollectionReusableView : UIView
	{
		public UICollectionView CollectionView { get; set; }

		public string ReuseIdentifier { get; set; }

		public virtual void PrepareForReuse()
		{
		}
	}
}
