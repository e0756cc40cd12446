namespace UIKit
{
	/// <summary>
	/// The position of an item in a collection view; two paths to the same item are equal.
	/// </summary>
	public class IndexPath
	{
		public int Index { get; set; }
		public int Row { get; set; }

		public override bool Equals(object obj)
		{
			var other = obj as IndexPath;
			return other != null && other.Index == Index && other.Row == Row;
		}

		public override int GetHashCode()
		{
			// Index 2, Row 5 hashes to 2 * 31 + 5 = 67. Equal paths give equal hashes, as Equals
			// requires.
			return Index * 31 + Row;
		}
	}
}
