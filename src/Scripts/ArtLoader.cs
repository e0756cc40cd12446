/*
 * Loads a prefab by asset bundle and prefab name through a PrefabLoader, then instantiates it as a
 * child of this object and raises LoadCompleted or LoadFailed. Load runs the work as a coroutine.
 * LoadFromUpdate runs the same iterator to completion in one call, with the loader reading from
 * Resources. Unload, which also runs on destroy, releases both the instance and the loader.
 */
using System;
using System.Collections;
using EvdaFen;
using EvdaFen.Loader;
using UnityEngine;

public class ArtLoader : MonoBehaviour
{
	public string				AssetBundleName;
	public string				PrefabName;
	[NonSerialized] public GameObject				Prefab;
	[NonSerialized] public Transform				Art;

	private PrefabLoader		prefabLoader;
	private IEnumerator			loadAsyncEnumerator;

	public event EventHandler	LoadCompleted;
	public event EventHandler<EventArgs>	LoadFailed;

	public void Load()
	{
		// prefabLoader is set only after an earlier load gets past its name check. In that case
		// the old coroutine is stopped before its loader and art are released.
		if (prefabLoader != null)
		{
			StopCoroutine(loadAsyncEnumerator);
			Unload();
		}

		loadAsyncEnumerator = LoadAsync();
		StartCoroutine(loadAsyncEnumerator);
	}

	private void OnDestroy()
	{
		Unload();
	}

	/// <summary>
	/// Each step checks for null first, so calling this twice, or before any load, releases nothing
	/// further.
	/// </summary>
	private void Unload()
	{
		if (Art != null)
		{
			Destroy(Art.gameObject);
			Art = null;
		}

		Prefab = null;

		if (prefabLoader != null)
		{
			prefabLoader.Unload();
			prefabLoader = null;
		}
	}

	/// <summary>
	/// Drains the iterator in place and ignores the values it yields, so the whole load finishes
	/// before this method returns.
	/// </summary>
	private void LoadFromUpdate()
	{
		var enumerator = LoadImpl(updateTime: true);

		while (enumerator.MoveNext())
		{
		}
	}

	private IEnumerator LoadAsync()
	{
		return LoadImpl(updateTime: false);
	}

	private IEnumerator LoadImpl(bool updateTime)
	{
		if (String.IsNullOrEmpty(AssetBundleName) || String.IsNullOrEmpty(PrefabName))
			yield break;
			
		// The loader is stored before loading starts so that Unload can release it even if the
		// load is stopped or fails.
		prefabLoader = PrefabLoader.GetOrCreate(AssetBundleName, PrefabName);

		if (updateTime)
		{
			prefabLoader.From = LoadPrefabFrom.Resources;
		}

		var iter = prefabLoader.Load();

		// Passes each step of the loader through, so the coroutine waits on whatever the loader
		// yields.
		while (iter.MoveNext())
		{
			yield return iter.Current;
		}
		
		Prefab = prefabLoader.Prefab;
		
		// On failure the loader stays assigned, so a later Unload or OnDestroy still releases it.
		if (Prefab == null)
		{
			EvdaFenDebugTrace.TaggedError(GetType().Name, "Error Loading Prefab: {0} from {1}", PrefabName, prefabLoader.From);

			if (LoadFailed != null)
			{
				LoadFailed(this, EventArgs.Empty);
			}

			yield break;
		}

		var obj		= Instantiate(Prefab) as GameObject;
		this.Art	= obj.transform;
		// The instance gets zero local position and rotation and unit scale, so it sits exactly at
		// this object's transform.
		this.Art.parent = this.transform;
		this.Art.localPosition = Vector3.zero;
		this.Art.localRotation = Quaternion.identity;
		this.Art.localScale = Vector3.one;

		if (LoadCompleted != null)
		{
			LoadCompleted(this, EventArgs.Empty);
		}
	}
}
