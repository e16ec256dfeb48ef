// Stand-in for the Pool Manager asset (namespace PathologicalGames): pools of prefab instances by
// name. Spawn reuses a despawned instance or makes a new one; OnSpawned/OnDespawned are sent to it.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace PathologicalGames
{
    public static class PoolManager
    {
        public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
    }

    public class SpawnPoolsDict
    {
        readonly Dictionary<string, SpawnPool> pools = new Dictionary<string, SpawnPool>();

        public SpawnPool this[string poolName] => pools.TryGetValue(poolName, out var p) ? p
            : throw new KeyNotFoundException("No spawn pool named '" + poolName + "' is in the scene");
        public bool ContainsKey(string poolName) => pools.ContainsKey(poolName);
        internal void Add(SpawnPool pool) => pools[pool.poolName] = pool;
        internal void Remove(SpawnPool pool) { if (pools.TryGetValue(pool.poolName, out var p) && p == pool) pools.Remove(pool.poolName); }
    }

    public class SpawnPool : MonoBehaviour
    {
        /// <summary>The pool's name in PoolManager.Pools; the game object's name when left empty.</summary>
        public string poolName = "";
        readonly Dictionary<string, Transform> prefabs = new Dictionary<string, Transform>();
        readonly Dictionary<Transform, string> prefabOf = new Dictionary<Transform, string>();
        readonly HashSet<Transform> spawned = new HashSet<Transform>();
        readonly Dictionary<string, Stack<Transform>> despawned = new Dictionary<string, Stack<Transform>>();

        void Awake()
        {
            if (string.IsNullOrEmpty(poolName)) poolName = gameObject.name;
            PoolManager.Pools.Add(this);
        }

        void OnDestroy() => PoolManager.Pools.Remove(this);

        /// <summary>Host-facing: makes a prefab spawnable under its name.</summary>
        public void AddPrefab(Transform prefab) => prefabs[prefab.name] = prefab;

        public Transform Spawn(string prefabName)
        {
            var prefab = Prefab(prefabName);
            return Spawn(prefabName, prefab.position, prefab.rotation);
        }

        public Transform Spawn(string prefabName, Vector3 pos, Quaternion rot)
        {
            var prefab = Prefab(prefabName);
            Transform inst = null;
            if (despawned.TryGetValue(prefabName, out var free))
                while (free.Count > 0 && !inst) inst = free.Pop();
            if (!inst)
            {
                inst = ((GameObject)Object.Instantiate(prefab.gameObject, transform)).transform;
                prefabOf[inst] = prefabName;
            }
            else if (inst.parent != transform) inst.SetParent(transform, false);
            inst.position = pos;
            inst.rotation = rot;
            spawned.Add(inst);
            inst.gameObject.SetActive(true);
            inst.BroadcastMessage("OnSpawned", null, SendMessageOptions.DontRequireReceiver);
            return inst;
        }

        public void Despawn(Transform instance)
        {
            if (!instance || !spawned.Remove(instance)) return;
            instance.BroadcastMessage("OnDespawned", null, SendMessageOptions.DontRequireReceiver);
            instance.gameObject.SetActive(false);
            string name = prefabOf[instance];
            if (!despawned.TryGetValue(name, out var free)) despawned[name] = free = new Stack<Transform>();
            free.Push(instance);
        }

        public void Despawn(Transform instance, float seconds) => Engine.RunLater(() => Despawn(instance), seconds);

        public bool IsSpawned(Transform instance) => instance && spawned.Contains(instance);

        Transform Prefab(string prefabName) => prefabs.TryGetValue(prefabName, out var p) ? p
            : throw new ArgumentException("Spawn pool '" + poolName + "' has no prefab named '" + prefabName + "'");
    }
}
