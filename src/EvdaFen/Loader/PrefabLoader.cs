/*
 * Shares one loader per bundle and prefab pair through a static registry, counting the callers.
 * Each GetOrCreate must be matched by one Unload. Load is a coroutine that fills Prefab.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace EvdaFen.Loader
{
	/// <summary>
	/// Loads a prefab of an asset bundle once for all who ask for it; the last to unload it lets it go.
	/// Prefab stays null when nothing is found.
	/// </summary>
	public class PrefabLoader
	{
		public static bool LoadAsync = false;
		public static LoadPrefabFrom LoadPrefabFrom = LoadPrefabFrom.Resources;
		public static string EditorOnlyFolder = "Assets";

		private static readonly Dictionary<string, PrefabLoader> _Loaders = new Dictionary<string, PrefabLoader>();

		private readonly string _Key;
		private int _ReferenceCount;

		public string AssetBundleName { get; private set; }
		public string PrefabName { get; private set; }
		public LoadPrefabFrom From;
		public GameObject Prefab { get; private set; }

		private PrefabLoader(string assetBundleName, string prefabName)
		{
			_Key = assetBundleName + "/" + prefabName;
			AssetBundleName = assetBundleName;
			PrefabName = prefabName;
			// The source is copied at construction, so later changes to the static default do not
			// affect existing loaders.
			From = LoadPrefabFrom;
		}

		public static PrefabLoader GetOrCreate(string assetBundleName, string prefabName)
		{
			PrefabLoader loader;
			if (!_Loaders.TryGetValue(assetBundleName + "/" + prefabName, out loader))
			{
				loader = new PrefabLoader(assetBundleName, prefabName);
				_Loaders[loader._Key] = loader;
			}
			// The count rises on both the create and the reuse path. Two callers therefore need
			// two Unloads.
			loader._ReferenceCount++;
			return loader;
		}

		public IEnumerator Load()
		{
			if (Prefab != null)
				yield break;

			if (LoadAsync)
				yield return null;

			switch (From)
			{
				case LoadPrefabFrom.Resources:
					// Only PrefabName is looked up here; AssetBundleName plays no part in this
					// case.
					Prefab = Resources.Load(PrefabName) as GameObject;
					break;
			}
		}

		public void Unload()
		{
			// Only the last release drops the prefab and removes the loader. A later GetOrCreate
			// then starts afresh with a new loader.
			if (--_ReferenceCount > 0)
				return;

			_Loaders.Remove(_Key);
			Prefab = null;
		}
	}
}
