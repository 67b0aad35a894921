// Stand-in for the object pool script: Spawn reuses a recycled instance or instantiates one,
// places and activates it; Recycle deactivates it into its prefab's pool.
using System.Collections.Generic;
using UnityEngine;

public static class ObjectPoolExtensions
{
    static Dictionary<GameObject, Stack<GameObject>> pools = new Dictionary<GameObject, Stack<GameObject>>();
    static Dictionary<GameObject, GameObject> prefabOfInstance = new Dictionary<GameObject, GameObject>();

    public static void CreatePool<T>(T prefab) where T : Component
    {
        if (!pools.ContainsKey(prefab.gameObject))
        {
            pools[prefab.gameObject] = new Stack<GameObject>();
        }
    }

    public static T Spawn<T>(this T prefab) where T : Component
    {
        return prefab.Spawn(prefab.transform.position);
    }

    public static T Spawn<T>(this T prefab, Vector3 position) where T : Component
    {
        CreatePool(prefab);
        GameObject instance = pools[prefab.gameObject].Count > 0 ? pools[prefab.gameObject].Pop() : Object.Instantiate(prefab.gameObject);
        prefabOfInstance[instance] = prefab.gameObject;
        instance.transform.position = position;
        instance.SetActive(true);
        return instance.GetComponent<T>();
    }

    public static void Recycle<T>(this T instance) where T : Component
    {
        if (prefabOfInstance.TryGetValue(instance.gameObject, out GameObject prefab))
        {
            instance.gameObject.SetActive(false);
            pools[prefab].Push(instance.gameObject);
        }
        else
        {
            Object.Destroy(instance.gameObject);
        }
    }
}
