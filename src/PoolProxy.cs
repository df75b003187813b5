/* 
 *  OBJECT POOL 
 *  --------------
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using System;

public class PoolProxy : BaseProxy<PoolModel>
{
    /// <summary>
    /// The pool that InitializeModel builds and that InsertPool, GetGameObjectFromPool and
    /// CollectAllObjects work on.
    /// </summary>
    PoolModel poolModel;

    public PoolProxy()
    {
    }

    /// <summary>
    /// Must run before GetGameObjectFromPool, which reads poolModel without a null check; each call
    /// replaces the model with a fresh, empty list.
    /// </summary>
    public void InitializeModel(GameObject _prefab, Transform _parent = null, int _poolMaxSize = 10, bool _dontDestroyOnLoad = false, bool _autoOptimize = true, float _optimizeInterval = 30f, float _optimizeDelay = 30f)
    {
        poolModel = new PoolModel();
        poolModel.Prefab = _prefab;
        poolModel.Parent = _parent;
        poolModel.PoolMaxSize = _poolMaxSize;
        poolModel.DontDestroyOnLoad = _dontDestroyOnLoad;
        poolModel.AutoOptimize = _autoOptimize;
        poolModel.PoolList = new List<object>();
        poolModel.OptimizeInterval = _optimizeInterval;
        poolModel.OptimizeDelay = _optimizeDelay;
    }

    /// <summary>
    /// 销毁掉不会boot掉场景的实例对象
    /// </summary>
    public void DestroyByOnLoad()
    {
        for (int i = 0; i < modelList.Count; ++i)
        {
            if (modelList[i].DontDestroyOnLoad)
            {
                continue;
            }
            else
            {
                // Removing an entry shifts later entries down, so i is stepped back to revisit the
                // same index.
                modelList.RemoveAt(i);
                i--;
                System.GC.Collect();
            }
        }
    }

    /// <summary>
    /// 优化对象池
    /// </summary>
    public void OptimizeList()
    {
        foreach (var item in modelList)
        {
            StartCoroutine(OptimizeModel(item));
        }
    }

    IEnumerator OptimizeModel(PoolModel _pool)
    {
        yield return new WaitForSeconds(_pool.OptimizeDelay);

        // Only the first run waits the full delay; rescheduled runs wait zero seconds and check at
        // once.
        _pool.OptimizeDelay = 0;

        if (!_pool.AutoOptimize || _pool.PoolList.Count <= 0 || !(_pool.PoolList[0] is GameObject))
        {
            yield break;
        }

        // Trimming happens only once the pool has reached PoolMaxSize. It destroys every inactive
        // or already destroyed entry and keeps the active ones, so with max 10 and 12 entries of
        // which 4 are active, those 4 remain.
        if (_pool.PoolList.Count >= _pool.PoolMaxSize)
        {
            for (int i = 0; i < _pool.PoolList.Count; i++)
            {

                GameObject obj = _pool.PoolList[i] as GameObject;
                if (obj != null && obj.activeSelf)
                {
                    continue;
                }
                else
                {
                    _pool.PoolList.RemoveAt(i);
                    i--;
                    UnityEngine.Object.Destroy(obj);
                }
            }
            System.GC.Collect();
        }
        yield return new WaitForSeconds(_pool.OptimizeInterval);

        // The check repeats every OptimizeInterval seconds for as long as AutoOptimize stays true.
        if (_pool.AutoOptimize)
        {
            StartCoroutine(OptimizeModel(_pool));
        }
    }

    /// <summary>
    /// 从资源池中添加
    /// </summary>
    /// <returns></returns>
    GameObject InsertPool()
    {
        // Each new instance is parented, reset to the local origin and stored inactive;
        // GetGameObjectFromPool then activates it.
        GameObject newObject = UnityEngine.Object.Instantiate(poolModel.Prefab);
        newObject.transform.SetParent(poolModel.Parent);
        newObject.transform.localPosition = Vector3.zero;
        newObject.transform.localRotation = Quaternion.identity;

        poolModel.PoolList.Add(newObject);
        newObject.SetActive(false);

        if (poolModel.PoolList.Count > poolModel.PoolMaxSize)
        {
            StartCoroutine(OptimizeModel(poolModel));
        }
        return newObject;
    }

    /// <summary>
    /// 获取对象池中对象
    /// </summary>
    /// <returns></returns>
    public GameObject GetGameObjectFromPool()
    {
        GameObject obj = null;
        int index = -1;

        if (poolModel.PoolList.Count > 0)
        {
            // The loop does not stop at the first match, so the last inactive entry is the one
            // taken; it is then moved to the end of the list.
            for (int i = 0; i < poolModel.PoolList.Count; i++)
            {
                GameObject candidate = poolModel.PoolList[i] as GameObject;
                if (candidate != null && !candidate.activeSelf)
                {
                    index = i;
                }
            }
            if (index >= 0)
            {
                obj = poolModel.PoolList[index] as GameObject;
                poolModel.PoolList.RemoveAt(index);
                poolModel.PoolList.Add(obj);
            }
            else
            {
                obj = InsertPool();
            }
        }
        else
        {
            obj = InsertPool();
        }
        obj.SetActive(true);

        return obj;
    }

    /// <summary>
    /// 回收物体
    /// </summary>
    /// <param name="_gameObject"></param>
    public void CollectGameObject(GameObject _gameObject)
    {
        // Deactivating is enough to return an object, because the pool picks free entries by
        // activeSelf being false.
        _gameObject.SetActive(false);
    }

    /// <summary>
    /// 回收所有的对象
    /// </summary>
    public void CollectAllObjects()
    {
        if (poolModel == null)
        {
            return;
        }
        foreach (var item in poolModel.PoolList)
        {
            GameObject gObj = item as GameObject;
            gObj.SetActive(false);

        }
    }
}
