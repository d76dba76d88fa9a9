/*
 * Pools component instances by the prefab they were cloned from. instantiate reuses the newest
 * free instance of that prefab, or clones a new one and records its prefab. destroy parks any
 * recorded instance in its prefab's free list, and really destroys instances the pool never made.
 */
using System.Collections.Generic;
using UnityEngine;

/// Keeps destroyed instances inactive under SystemHolder's FreeList and hands them out again
/// for the prefab they were made from.
public class GameObjectPool<T> where T : Component
{
    Dictionary<T, List<T>> freeByPrefab = new Dictionary<T, List<T>>();
    Dictionary<T, T> prefabOf = new Dictionary<T, T>();

    public T instantiate(T prefab)
    {
        if (freeByPrefab.TryGetValue(prefab, out List<T> free))
        {
            while (free.Count > 0)
            {
                T pooled = free[free.Count - 1];
                free.RemoveAt(free.Count - 1);
                // Unity's overloaded null check skips an instance destroyed outside the pool, and
                // its stale prefab entry is dropped so the loop can try the next one.
                if (pooled != null)
                {
                    pooled.gameObject.SetActive(true);
                    return pooled;
                }
                prefabOf.Remove(pooled);
            }
        }
        T instance = Object.Instantiate(prefab);
        prefabOf[instance] = prefab;
        return instance;
    }

    public void destroy(T instance)
    {
        if (!prefabOf.TryGetValue(instance, out T prefab))
        {
            Object.Destroy(instance.gameObject);
            return;
        }
        instance.gameObject.SetActive(false);
        instance.transform.SetParent(SystemHolder.instance.freeListObject.transform);
        if (!freeByPrefab.TryGetValue(prefab, out List<T> free))
        {
            free = new List<T>();
            freeByPrefab[prefab] = free;
        }
        free.Add(instance);
    }
}
