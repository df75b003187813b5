/*
 * Registers named object pools and hands out pooled GameObjects by pool name through a scene
 * instance that is found lazily. Each pool is backed by a PoolProxy component added to this
 * GameObject.
 */
using UnityEngine;
using System.Collections.Generic;
/* 缓冲池管理器 */
public class PoolManager:Base
{
    private static PoolManager instance;
	private Dictionary<string, PoolProxy> PoolProxyDict=new Dictionary<string,PoolProxy>();
    public static PoolManager Instance
    {
        get
        {
            if (instance==null)
            {
                // Found once in the scene and cached; stays null while no PoolManager exists.
                instance = (PoolManager)FindObjectOfType(typeof(PoolManager));
            }
            return PoolManager.instance;
        }
        
    }
    public void AddPoolModel(string _name, string path,Transform _parent,int _maxSize, GameObject prefab = null,bool _dontDestroyOnLoad = false,bool _autoOptimize=false, int _optimizeDelay=5,int _optimizeInterval=10) {
		// A name that is already registered is ignored, so the first pool's settings are kept.
		if (PoolProxyDict.ContainsKey(_name))
		{
			return;
		}
		var poolProxy = this.gameObject.AddComponent<PoolProxy>();
        GameObject obj;
        if (prefab != null)
        {
            obj = prefab;
        }
        else {
            // Without a prefab, the object is loaded from Resources by path.
            obj = Resources.Load(path) as GameObject;
        }
        poolProxy.InitializeModel(obj, _parent, _maxSize, _dontDestroyOnLoad, _autoOptimize,_optimizeInterval,_optimizeDelay);
        PoolProxyDict.Add(_name, poolProxy);
	}

	public GameObject GetGameObject(string _name)
	{
		if (PoolProxyDict.ContainsKey(_name))
		{
			return PoolProxyDict[_name].GetGameObjectFromPool();
		}
        // Unknown pool names are logged and answered with null.
        Debug.Log("没有找到资源");
		return null;
	}
}
