/*
 * Turns JSON text into nested Hashtables and ArrayLists with plain values at the leaves.
 */
using System.Collections;
using Newtonsoft.Json.Linq;

namespace SelbeTia.Models.DB
{
	public static class GlobalData
	{
		public static Hashtable GetJsonData(string json)
		{
			// JSON whose top level is an array or a single value gives null, because only an
			// object becomes a Hashtable.
			return ToValue(JToken.Parse(json)) as Hashtable;
		}

		static object ToValue(JToken token)
		{
			if (token is JObject) {
				var table = new Hashtable();
				foreach (var property in (JObject)token)
					table[property.Key] = ToValue(property.Value);
				return table;
			}
			if (token is JArray) {
				var list = new ArrayList();
				foreach (var item in (JArray)token)
					list.Add(ToValue(item));
				return list;
			}
			// A JSON null reads as null.
			return ((JValue)token).Value;
		}
	}
}
