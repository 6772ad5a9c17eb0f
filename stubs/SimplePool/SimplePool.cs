// Stand-in for the SimplePool object pool script: despawned instances are turned off and reused by Spawn.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Per-prefab pools of inactive instances; cleared on each restart.</summary>
public static class SimplePool
{
    private static readonly Dictionary<GameObject, List<GameObject>> _free = new Dictionary<GameObject, List<GameObject>>();
    private static readonly Dictionary<GameObject, GameObject> _prefabOf = new Dictionary<GameObject, GameObject>();

    static SimplePool() { Engine.Restarted += () => { _free.Clear(); _prefabOf.Clear(); }; }

    public static GameObject Spawn(GameObject prefab, Vector3 pos, Quaternion rot)
    {
        if (_free.TryGetValue(prefab, out List<GameObject> free))
        {
            while (free.Count > 0)
            {
                GameObject go = free[free.Count - 1];
                free.RemoveAt(free.Count - 1);
                if (go == null) { _prefabOf.Remove(go); continue; }
                go.transform.position = pos;
                go.transform.rotation = rot;
                go.SetActive(true);
                return go;
            }
        }
        GameObject obj = Object.Instantiate(prefab, pos, rot);
        _prefabOf[obj] = prefab;
        return obj;
    }

    public static void Despawn(GameObject obj)
    {
        obj.SetActive(false);
        if (!_prefabOf.TryGetValue(obj, out GameObject prefab)) return;
        if (!_free.TryGetValue(prefab, out List<GameObject> free)) _free[prefab] = free = new List<GameObject>();
        if (!free.Contains(obj)) free.Add(obj);
    }
}
