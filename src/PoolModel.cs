/*
 * Extension methods that reach the PoolProxy instance through BaseProxy<PoolModel> to add objects
 * to a named pool or to describe a new pool. PoolModel holds one pool's prefab, parent, size
 * limit, contents and optimisation settings.
 */
using UnityEngine;
using System.Collections.Generic;
/* 内存缓冲池数据模型 */

public static class PoolExpand
{
	public static PoolModel InsertPool(this object _object, string _poolName)
	{
		// Requires a pool already registered under _poolName; otherwise GetModelById logs and
		// returns null.
		PoolModel _poolModel=BaseProxy<PoolModel>.GetInstance<PoolProxy>().GetModelById(_poolName);
		_poolModel.PoolList.Add(_object);
		return _poolModel;
	}
	public static PoolModel Spawn(this GameObject _object, string _poolName,Transform _parent=null, int _poolMaxSize=30, List<object> _poolList=null, bool _dontDestroyOnLoad=false)
	{
		PoolModel _poolModel;
		if(BaseProxy<PoolModel>.GetInstance<PoolProxy>().HasModel(_poolName,out _poolModel))
		{
			GlobalMethods.Debug_LogError("内存中已含有名称为" +_poolName+ "的缓冲池");
		}
		else
		{
            // The new model is returned without being added to the proxy's list; AutoOptimize and
            // the optimise timings keep their defaults.
            _poolModel = new PoolModel()
			{
				Id = _poolName,
				Prefab = _object,
				Parent=_parent,
				PoolMaxSize = _poolMaxSize,
				PoolList = _poolList,
				DontDestroyOnLoad= _dontDestroyOnLoad,
			};
		}
		return _poolModel;
	}
}

public class PoolModel:BaseModel
{
	public GameObject Prefab { get; set; }
	public Transform Parent { get; set; }
	public int PoolMaxSize { get; set; }
	public List<object> PoolList { get; set; }

	public bool DontDestroyOnLoad { get; set; }

	public bool AutoOptimize { get; set; }
	public float OptimizeInterval { get; set; }
	public float OptimizeDelay { get; set; }
}
