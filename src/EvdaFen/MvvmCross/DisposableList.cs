using System;
using System.Collections.Generic;

namespace EvdaFen.MvvmCross
{
	/// <summary>
	/// What a view or view model holds on to (subscriptions mostly): each is disposed when removed or cleared.
	/// </summary>
	public class DisposableList
	{
		private readonly List<IDisposable> _Items = new List<IDisposable>();

		public void Add(IDisposable disposable)
		{
			// null is ignored, so a subscription that may be missing can be added unchecked.
			if (disposable != null)
			{
				_Items.Add(disposable);
			}
		}

		public void Remove(IDisposable disposable)
		{
			// Only an item still in the list is disposed, so removing the same item twice disposes
			// it once.
			if (_Items.Remove(disposable))
			{
				disposable.Dispose();
			}
		}

		public void Clear()
		{
			// The list is copied and emptied before anything is disposed. A Dispose that adds or
			// removes items does not disturb the loop, and each item is disposed once.
			var items = _Items.ToArray();
			_Items.Clear();
			foreach (var item in items)
			{
				item.Dispose();
			}
		}
	}
}
