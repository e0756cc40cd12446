/*
 * Keeps settings as int, float or string values in a dictionary. The dictionary is read from the
 * XML file once, at construction, and written back only by Save, so changes made since the last
 * Save are lost if Save is not called. Every access locks the dictionary, so several threads may
 * use one instance. Each element in the file is named by its value type and carries its key as an
 * attribute.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace EvdaFen.IO
{
	/// <summary>
	/// Typed settings by key, kept in preferences.xml in the documents folder; Save writes the file.
	/// </summary>
	public class Preferences
	{
		private readonly string _Path;
		private readonly Dictionary<string, object> _Values = new Dictionary<string, object>();

		private Preferences(string path)
		{
			_Path = path;
			if (File.Exists(path))
			{
				// When a key appears twice in the file, the later element overwrites the earlier
				// one. An element named anything other than int or float is kept as its text.
				foreach (var element in XElement.Load(path).Elements())
				{
					var key = (string)element.Attribute("key");
					switch (element.Name.LocalName)
					{
						case "int":
							_Values[key] = (int)element;
							break;
						case "float":
							_Values[key] = (float)element;
							break;
						default:
							_Values[key] = element.Value;
							break;
					}
				}
			}
		}

		public static Preferences Instance { get; private set; }

		public static Preferences Instantiate(StoragePath storagePath, ApplicationDetails details)
		{
			Instance = new Preferences(storagePath.GetSecureDocumentPath("preferences.xml"));
			return Instance;
		}

		#region Get

		public bool HasKey(string key)
		{
			lock (_Values)
			{
				return _Values.ContainsKey(key);
			}
		}

		public string GetString(string key, string defaultValue = null)
		{
			return Get(key, defaultValue);
		}

		public int GetInt(string key, int defaultValue = 0)
		{
			return Get(key, defaultValue);
		}

		public float GetFloat(string key, float defaultValue = 0f)
		{
			return Get(key, defaultValue);
		}

		private T Get<T>(string key, T defaultValue)
		{
			object value;
			lock (_Values)
			{
				// The stored value's type must match the requested type exactly. For example, a
				// key set with SetFloat(k, 2f) makes GetInt(k, 5) return 5, not 2.
				return _Values.TryGetValue(key, out value) && value is T ? (T)value : defaultValue;
			}
		}

		#endregion

		#region Set

		public void SetString(string key, string value)
		{
			Set(key, value);
		}

		public void SetInt(string key, int value)
		{
			Set(key, value);
		}

		public void SetFloat(string key, float value)
		{
			Set(key, value);
		}

		private void Set(string key, object value)
		{
			lock (_Values)
			{
				_Values[key] = value;
			}
		}

		public void DeleteKey(string key)
		{
			lock (_Values)
			{
				_Values.Remove(key);
			}
		}

		public void DeleteAll()
		{
			lock (_Values)
			{
				_Values.Clear();
			}
		}

		#endregion

		public void Save()
		{
			XElement root;
			lock (_Values)
			{
				// Numbers are written with the invariant culture, so they parse back the same in
				// any locale.
				root = new XElement("preferences", _Values.Select(x => new XElement(
					x.Value is int ? "int" : x.Value is float ? "float" : "string",
					new XAttribute("key", x.Key),
					System.Convert.ToString(x.Value, CultureInfo.InvariantCulture))));
			}
			// The snapshot is written outside the lock, so file I/O does not block other callers.
			root.Save(_Path);
		}
	}
}
