/*
 * Keeps inactive copies per prefab name. Spawn reuses a returned copy if one is free; otherwise it
 * instantiates the prefab of that name. It then activates the object and calls OnSpawn on each
 * IReusable component. Unspawn takes back only objects this pool handed out, calls OnUnspawn and
 * files them under the name they were spawned by.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hands out scene objects by prefab name. Objects given back are kept inactive and reused.
/// </summary>
public class ObjectPool : MonoSingleton<ObjectPool>
{
    //预制体，在场景里设置
    public List<GameObject> prefabs = new List<GameObject>();

    //回收的物体
    private Dictionary<string, List<GameObject>> freeDic = new Dictionary<string, List<GameObject>>();
    //正在使用的物体和它的预制体名
    private Dictionary<GameObject, string> spawnedDic = new Dictionary<GameObject, string>();

    public GameObject Spawn(string name)
    {
        GameObject obj;
        List<GameObject> list;
        if (freeDic.TryGetValue(name, out list) && list.Count > 0)
        {
            // Reuse takes the most recently returned object, so each free list works as a stack.
            obj = list[list.Count - 1];
            list.RemoveAt(list.Count - 1);
        }
        else
        {
            obj = Instantiate(prefabs.Find(p => p.name == name));
            obj.name = name;
        }
        spawnedDic.Add(obj, name);
        // The object is active before OnSpawn runs, and Unspawn deactivates it before OnUnspawn.
        obj.SetActive(true);
        foreach (IReusable item in obj.GetComponents<IReusable>())
        {
            item.OnSpawn();
        }
        return obj;
    }

    /// <summary>
    /// An object given back twice is kept once.
    /// </summary>
    public void Unspawn(GameObject obj)
    {
        string name;
        if (!spawnedDic.TryGetValue(obj, out name))
        {
            return;
        }
        spawnedDic.Remove(obj);
        obj.SetActive(false);
        foreach (IReusable item in obj.GetComponents<IReusable>())
        {
            item.OnUnspawn();
        }
        if (!freeDic.ContainsKey(name))
        {
            freeDic.Add(name, new List<GameObject>());
        }
        freeDic[name].Add(obj);
    }

    public void UnspawnAll()
    {
        // Copying the keys first lets Unspawn remove entries from spawnedDic during the loop.
        foreach (GameObject obj in new List<GameObject>(spawnedDic.Keys))
        {
            Unspawn(obj);
        }
    }
}
