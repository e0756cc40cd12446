using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lays its children out as a grid of cells of itemSize, row by row, and asks for each cell's content by its index
/// (indexes past maxIndex are hidden; minIndex equal to maxIndex sets no limit).
/// </summary>
public class UIWrapGridContent : MonoBehaviour
{
	public delegate void OnInitializeItem(GameObject go, int wrapIndex, int realIndex);

	public int itemSize = 100;
	public int columns = 1;
	public int minIndex = 0;
	public int maxIndex = 0;
	public OnInitializeItem onInitializeItem;

	public void SortBasedOnScrollMovement()
	{
		var children = new List<Transform>();
		foreach (Transform child in transform)
			children.Add(child);

		// Sorts from the highest row down, then left to right, so list order matches screen order
		// before positions are rewritten.
		children.Sort((a, b) => {
			var byRow = b.localPosition.y.CompareTo(a.localPosition.y);
			return byRow != 0 ? byRow : a.localPosition.x.CompareTo(b.localPosition.x);
		});

		for (int i = 0; i < children.Count; i++)
		{
			// columns must be above zero. With 3 columns and itemSize 100, child 4 goes to (100,
			// -100).
			children[i].localPosition = new Vector3((i % columns) * itemSize, -(i / columns) * itemSize, 0f);

			var realIndex = minIndex + i;
			// With minIndex 2 and maxIndex 5, children 0 to 3 are shown and the rest are hidden.
			var active = minIndex == maxIndex || realIndex <= maxIndex;
			children[i].gameObject.SetActive(active);
			if (active && onInitializeItem != null)
				onInitializeItem(children[i].gameObject, i, realIndex);
		}
	}
}
