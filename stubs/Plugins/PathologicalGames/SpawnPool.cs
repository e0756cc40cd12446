// Stand-in for PathologicalGames PoolManager (not available for this build): pools that spawn clones of their prefabs and take them back deactivated.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public static class PoolManager
    {
        public static readonly Dictionary<string, SpawnPool> Pools = new Dictionary<string, SpawnPool>();
    }

    public class SpawnPool : MonoBehaviour
    {
        public string poolName = "";
        public List<Transform> prefabList = new List<Transform>();
        readonly List<KeyValuePair<string, Transform>> despawned = new List<KeyValuePair<string, Transform>>();
        readonly Dictionary<Transform, string> spawned = new Dictionary<Transform, string>();

        public PrefabsDict prefabs { get { return new PrefabsDict(this); } }

        void Awake()
        {
            if (poolName == "") poolName = gameObject.name.Replace("(Clone)", "");
            PoolManager.Pools[poolName] = this;
        }

        void OnDestroy()
        {
            if (PoolManager.Pools.TryGetValue(poolName, out var pool) && pool == this) PoolManager.Pools.Remove(poolName);
        }

        public Transform Spawn(string prefabName) { return Spawn(prefabName, transform); }

        public Transform Spawn(string prefabName, Transform parent)
        {
            Transform instance = null;
            int i = despawned.FindIndex(p => p.Key == prefabName && p.Value);
            if (i >= 0)
            {
                instance = despawned[i].Value;
                despawned.RemoveAt(i);
            }
            else
            {
                var prefab = prefabs[prefabName];
                if (prefab == null)
                {
                    Debug.LogError("SpawnPool " + poolName + ": no prefab named " + prefabName);
                    return null;
                }
                instance = (Transform)Instantiate(prefab);
                // Each new instance is named exactly after its prefab here, so clones share one
                // name; PoolManager instead adds a running three-digit count to each name.
                instance.name = prefabName;
            }
            instance.parent = parent;
            spawned[instance] = prefabName;
            instance.gameObject.SetActive(true);
            return instance;
        }

        public void Despawn(Transform instance) { Despawn(instance, transform); }

        public void Despawn(Transform instance, Transform parent)
        {
            if (!spawned.TryGetValue(instance, out var prefabName))
            {
                Debug.LogError("SpawnPool " + poolName + ": " + instance.name + " was not spawned by this pool");
                return;
            }
            spawned.Remove(instance);
            instance.gameObject.SetActive(false);
            instance.parent = parent;
            despawned.Add(new KeyValuePair<string, Transform>(prefabName, instance));
        }
    }

    public class PrefabsDict
    {
        readonly SpawnPool pool;
        internal PrefabsDict(SpawnPool pool) { this.pool = pool; }

        public Transform this[string prefabName] { get { return pool.prefabList.Find(p => p != null && p.name == prefabName); } }
    }
}
