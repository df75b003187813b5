/*
 * Keeps an in-memory list of models of type T, each identified by a string Id, with one shared
 * instance per model type. Inserts honour MaxCount, where zero or less means unlimited. Updates
 * replace the first model with a matching Id, or insert when none matches. Lookups and removals
 * scan the list in order and take the first match. Failures are logged through GlobalMethods and
 * answered with null, false or no change, not with exceptions.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
/* 基础数据服务类 */
public class BaseProxy<T> :Base where T : BaseModel, new()
{
    /// <summary>
    /// Static fields belong to each closed generic type, so BaseProxy&lt;PoolModel&gt; and other
    /// model types each keep their own instance.
    /// </summary>
    private static object instance;
    protected List<T> modelList;
	protected BaseProxy()
    {
        modelList = new List<T>();
    }
	/// <summary>
    /// 内存中存在的Model的最大数量
	/// </summary>
	public int MaxCount { get; set; }

    /// <summary>
    /// Creates TC on the first call and returns that same object afterwards, so every caller for
    /// one T must ask for the same TC or the cast fails.
    /// </summary>
    public static TC GetInstance<TC>() where TC : new()
    {
        if (BaseProxy<T>.instance== null)
        {
            BaseProxy<T>.instance = Activator.CreateInstance<TC>();
        }
        return (TC)instance;
    }

	/// <summary>
    /// 列表插入数据
	/// </summary>
	/// <param name="_t">将要插入的数据模型</param>
	public void InsertList(T _t)
    {
	    // With MaxCount 2 and two models stored, the insert is refused and logged; with MaxCount 0
	    // it always succeeds.
	    if (MaxCount > 0 && modelList.Count < MaxCount || MaxCount <= 0)
	    {
	        modelList.Add(_t);
	    }
	    else
	    {
	        GlobalMethods.Debug_LogError("列表内容已达上限");
	    }
    }

    /// <summary>
    /// 列表更新数据
    /// </summary>
    /// <param name="_t">将要更新的数据模型</param>
    public void UpdateList(T _t)
    {
        if (_t !=null)
        {
            int _index = -1;
            for (int i = 0; i < modelList.Count; i++)
            {
                if (modelList[i].Id.Equals(_t.Id))
                {
                    _index = i;
                    break;
                }
            }
            // A missing Id falls through to InsertList, so the MaxCount limit can still refuse the
            // model.
            if (_index.Equals(-1))
            {
                InsertList(_t);
            }
            else
            {
                modelList[_index]=_t;
            }
        }
        else
        {
            GlobalMethods.Debug_LogError("传入的参数为空");
        }
    }

	/// <summary>
	/// 获取列表
	/// </summary>
    public List<T> GetModelList()
	{
	    return modelList;
	}
    /// <summary>
    /// 根据ID获取Model
    /// </summary>
    public T GetModelById(string _id)
    {
        foreach (T model in modelList)
        {
            if (model.Id.Equals(_id))
            {
                return model;
            }
        }
        GlobalMethods.Debug_LogError(string.Format("未找到ID为{0}的{1}",_id,typeof(T).ToString()));
        // Callers receive null when the Id is absent and must check for it.
        return null;
    }
    /// <summary>
    /// 获取一个空的Model
    /// </summary>
    public T GetEmptyModel() {
        return new T();
    }
	/// <summary>
    /// 判断缓冲区是否已满
	/// </summary>
	public bool IsFull()
    {
        if (MaxCount <= 0)
            return false;
        // Uses the same limit rule as InsertList, so a true result means the next insert will be
        // refused.
        return modelList.Count >= MaxCount;
    }

    /// <summary>
    /// 判断列表中是否存在该Model,若存在则返回
    /// </summary>
    /// <param name="_id">id</param>
    /// <param name="_model">返回model</param>
    public bool HasModel(string _id, out T _model)
    {
        foreach (T t in modelList)
        {
            if (t.Id.Equals(_id))
            {
                _model = t;
                return true;
            }
        }
        _model = null;
        return false;
    }

    /// <summary>
    /// 根据ID删除某个Model
    /// </summary>
    public void RemoveModelById(string _id)
    {
        int _index = -1;
        for (int i = 0; i < modelList.Count; i++)
        {
            if (modelList[i].Id.Equals(_id))
            {
                _index = i;
                break;
            }
        }
        if (_index.Equals(-1))
        {
            GlobalMethods.Debug_LogError("列表中不包含ID为" + _id + "的Model");
        }
        else
        {
            modelList.RemoveAt(_index);
            // Forces a full garbage collection after each removal, as ClearList does.
            GC.Collect();
        }
    }

    /// <summary>
    /// 清空列表
    /// </summary>
	public void ClearList()
	{
		modelList.Clear();
		GC.Collect();
	}
}
