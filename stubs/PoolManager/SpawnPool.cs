// Stand-in for PathologicalGames' PoolManager and SpawnPool (Asset Store object pooling): pools registered by the
// name of their GameObject; prefabs the host registers by name; Spawn reuses a despawned instance or instantiates one
// (keeping the prefab's name), Despawn deactivates it now or after a delay in scaled time.
using System.Collections;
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
        readonly Dictionary<string, Transform> prefabs = new Dictionary<string, Transform>();
        readonly Dictionary<Transform, string> prefabOf = new Dictionary<Transform, string>();
        readonly List<Transform> spawned = new List<Transform>();
        readonly List<Transform> despawned = new List<Transform>();
        readonly Dictionary<Transform, int> spawnNumber = new Dictionary<Transform, int>();
        int spawnCount;

        void Awake()
        {
            PoolManager.Pools[name] = this;
        }

        void OnDestroy()
        {
            if (PoolManager.Pools.TryGetValue(name, out SpawnPool pool) && pool == this) PoolManager.Pools.Remove(name);
        }

        // For the host: the prefab that Spawn(name) copies.
        public void AddPrefab(string prefabName, Transform prefab)
        {
            prefabs[prefabName] = prefab;
        }

        // The spawned (active) instances.
        public int Count { get { return spawned.Count; } }
        public Transform this[int index] { get { return spawned[index]; } }

        public Transform Spawn(string prefabName, Transform parent = null)
        {
            Transform prefab = prefabs[prefabName];
            Transform inst = despawned.Find(t => prefabOf[t] == prefabName);
            if (inst != null)
            {
                despawned.Remove(inst);
            }
            else
            {
                inst = ((GameObject)Instantiate(prefab.gameObject)).transform;
                inst.name = prefabName;
                prefabOf[inst] = prefabName;
            }
            inst.parent = parent != null ? parent : transform;
            inst.localPosition = prefab.localPosition;
            inst.localRotation = prefab.localRotation;
            inst.localScale = prefab.localScale;
            inst.gameObject.SetActive(true);
            spawned.Add(inst);
            spawnNumber[inst] = ++spawnCount;
            return inst;
        }

        public void Despawn(Transform inst)
        {
            if (!spawned.Remove(inst)) return;
            inst.gameObject.SetActive(false);
            inst.parent = transform;
            despawned.Add(inst);
        }

        public void Despawn(Transform inst, float delay)
        {
            StartCoroutine(DespawnLater(inst, delay));
        }

        // Skipped if the instance was despawned and spawned again meanwhile.
        IEnumerator DespawnLater(Transform inst, float delay)
        {
            int number = spawnNumber[inst];
            yield return new WaitForSeconds(delay);
            if (spawnNumber[inst] == number) Despawn(inst);
        }

        public void DespawnAll()
        {
            foreach (Transform inst in spawned.ToArray()) Despawn(inst);
        }
    }
}
