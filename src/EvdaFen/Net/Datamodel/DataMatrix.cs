using System.Collections.Generic;

namespace EvdaFen.Net.Datamodel
{
	/// <summary>
	/// Rows of a data model's answer, each a set of named values.
	/// </summary>
	public class DataMatrix
	{
		public class Row
		{
			private readonly Dictionary<string, string> _Values = new Dictionary<string, string>();

			public string GetValueAsString(string name)
			{
				string value;
				// Null for a name the row does not hold.
				return _Values.TryGetValue(name, out value) ? value : null;
			}

			public int GetValueAsInt(string name)
			{
				int value;
				// A missing, non-numeric or out-of-range value yields 0, the same as a stored "0".
				int.TryParse(GetValueAsString(name), out value);
				return value;
			}
		}
	}
}
