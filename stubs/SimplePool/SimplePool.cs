// Stand-in for the SimplePool object pool (the game's variant keyed by a name given at Preload): a real pool, only the members the game calls.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class SimplePool
{
    class Pool
    {
        public readonly GameObject prefab;
        public readonly Stack<GameObject> inactive = new Stack<GameObject>();
        public Pool(GameObject prefab) { this.prefab = prefab; }
    }

    static readonly Dictionary<string, Pool> pools = new Dictionary<string, Pool>();
    static readonly Dictionary<GameObject, Pool> members = new Dictionary<GameObject, Pool>();

    // Makes sure at least qty inactive copies wait in the pool called name (each copy is woken once, as spawning does).
    public static void Preload(GameObject prefab, int qty, string name)
    {
        if (!pools.TryGetValue(name, out Pool pool) || pool.prefab == null) pools[name] = new Pool(prefab);
        var spawned = new GameObject[qty];
        for (int i = 0; i < qty; i++) spawned[i] = Spawn(name, Vector3.zero, Quaternion.identity);
        for (int i = 0; i < qty; i++) Despawn(spawned[i]);
    }

    public static GameObject Spawn(string name, Vector3 pos, Quaternion rot)
    {
        if (!pools.TryGetValue(name, out Pool pool))
            throw new InvalidOperationException("SimplePool: no pool named " + name + "; Preload it first.");
        while (pool.inactive.Count > 0)
        {
            GameObject go = pool.inactive.Pop();
            if (go == null) { members.Remove(go); continue; }
            go.transform.position = pos;
            go.transform.rotation = rot;
            go.SetActive(true);
            return go;
        }
        GameObject copy = UnityEngine.Object.Instantiate(pool.prefab, pos, rot);
        members[copy] = pool;
        return copy;
    }

    // Back to its pool, inactive; an object that no pool made is destroyed.
    public static void Despawn(GameObject go)
    {
        if (go == null) return;
        if (!members.TryGetValue(go, out Pool pool))
        {
            UnityEngine.Object.Destroy(go);
            return;
        }
        if (pool.inactive.Contains(go)) return;
        go.SetActive(false);
        pool.inactive.Push(go);
    }

    // Forgets every pool; the copies waiting in them are destroyed.
    public static void Release()
    {
        foreach (Pool pool in pools.Values)
            foreach (GameObject go in pool.inactive)
                if (go != null) UnityEngine.Object.Destroy(go);
        pools.Clear();
        members.Clear();
    }
}
