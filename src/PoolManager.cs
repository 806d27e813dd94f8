/*
 * Builds all pools in Awake by instantiating each pool's prefab count times under this manager,
 * hidden, and keying each list by pool name. ActivateObject hands out the first hidden copy and
 * DeactivateObject hides a copy found by its name and takes it back. Awake must run before either
 * call.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the pools of PoolData. Instances are named "pool[index]" and count as free while they are
/// inactive.
/// </summary>
public class PoolManager : MonoBehaviour
{
    public static PoolManager instance;

    public PoolData poolData;

    private Dictionary<string, List<GameObject>> dic_Pool;

    void Awake()
    {
        // The first manager becomes the singleton, but every PoolManager still builds its own
        // pools.
        if (instance == null)
            instance = this;

        dic_Pool = new Dictionary<string, List<GameObject>>();
        for (int i = 0; i < poolData.listPool.Count; i++)
        {
            Pool pool = poolData.listPool[i];
            List<GameObject> list = new List<GameObject>();
            for (int j = 0; j < pool.count; j++)
            {
                GameObject obj = Instantiate(pool.obj, transform);
                obj.SetActive(false);
                // For a pool "Chest" with count 3 this gives "Chest[0]" to "Chest[2]";
                // DeactivateObject finds copies by these names.
                obj.name = string.Format("{0}[{1}]", pool.name, j);
                list.Add(obj);
            }
            // Two pools with the same name make Dictionary.Add throw an ArgumentException.
            dic_Pool.Add(pool.name, list);
        }
    }

    /// <summary> Returns a free instance, activated under parent, or null when all are in use. </summary>
    public Transform ActivateObject(string name, Transform parent = null)
    {
        // An unknown pool name throws KeyNotFoundException.
        List<GameObject> list = dic_Pool[name];
        for (int i = 0; i < list.Count; i++)
        {
            if (!list[i].activeSelf)
            {
                if (parent != null)
                    list[i].transform.SetParent(parent, false);
                list[i].SetActive(true);
                return list[i].transform;
            }
        }
        return null;
    }

    public Transform ActivateObject(string name, Vector3 position, Transform parent = null)
    {
        Transform ts = ActivateObject(name, parent);
        // Position is world space and is set only after the copy is activated.
        if (ts != null)
            ts.position = position;
        return ts;
    }

    public void DeactivateObject(string poolName, string objectName)
    {
        List<GameObject> list = dic_Pool[poolName];
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].name == objectName)
            {
                list[i].SetActive(false);
                // The copy returns under the manager; a name matching no copy changes nothing.
                list[i].transform.SetParent(transform, false);
                return;
            }
        }
    }
}
