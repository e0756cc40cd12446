// Replaces the Cirrious.NonimalCodeHelpers extensions (not available for this build): collection helpers the game calls.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Cirrious.NonimalCodeHelpers
{
	public static class CollectionExtensions
	{
		public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> items)
		{
			return new ObservableCollection<T>(items);
		}
	}
}
