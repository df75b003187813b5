/*
 * Keeps a process-wide registry of Mediator components keyed two ways: by each mediator's Name and
 * by every message name in its MsgList. ExcuteMediator routes an INotifier by its Receiver, trying
 * the name table first and the message table second, and ignores notifiers that match neither.
 * Registration, update and removal by name change both dictionaries, with at most one mediator per
 * message name.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// UI事件管理中心
/// </summary>
public class View
{

    private static View instance;

    /// <summary>
    /// 记录对象的字典，通过对象名索引对象
    /// </summary>
    private Dictionary<string, Mediator> nameToMediator;

    /// <summary>
    /// 消息名对应的Mediator
    /// </summary>
    private Dictionary<string, Mediator> msgToMediator;

    private View()
    {     
        if (nameToMediator == null)
        {
            nameToMediator = new Dictionary<string, Mediator>();
        }
        if (msgToMediator == null)
        {
            msgToMediator = new Dictionary<string, Mediator>();
        }
    }

    public static View GetInstance()
    {
        // Created lazily on the first call and shared by every caller after that.
        return instance ?? (instance = new View());
    }

    /// <summary>
    /// 记录对象
    /// </summary>
    /// <param name="_mediator"></param>
    public void RegisterMediator(Mediator _mediator)
    {
        // A mediator whose Name is already registered is ignored entirely, including its message
        // names.
        if (!ContainsValue(_mediator))
        {
            foreach (string meg in _mediator.MsgList)
            {
                // The first mediator to claim a message keeps it; a later claimant is logged under
                // its GameObject name and skipped for that message only.
                if (msgToMediator.ContainsKey(meg))
                {
                    GlobalMethods.Debug_LogError("msgToMediator字典中已包含key为" + meg + "的Mediator，name为：" + _mediator.name);
                }
                else
                {
                    msgToMediator.Add(meg, _mediator);
                }
            }
            nameToMediator.Add(_mediator.Name, _mediator);
        }

    }

    /// <summary>
    /// 判断要添加的物体否已经记录
    /// </summary>
    /// <param name="_mediator"></param>
    /// <returns></returns>
    private bool ContainsValue(Mediator _mediator)
    {
        bool containsValue = false;
        // A linear scan comparing Name strings, which gives the same answer as checking the name
        // table's keys.
        foreach (Mediator item in nameToMediator.Values)
        {
            if (item.Name.Equals(_mediator.Name))
            {
                containsValue = true;
                break;
            }
        }
        return containsValue;
    }

    /// <summary>
    /// 通过对象名删除一个物体
    /// </summary>
    /// <param name="_name"></param>
    public Mediator RemoveMediatorByName(string _name)
    {
        if (!nameToMediator.ContainsKey(_name))
        {
            return null;//删除失败
        }
        Mediator mediator = nameToMediator[_name];
        foreach (string meg in mediator.MsgList)
        {
            // Message entries now owned by a different mediator are left in place.
            if (msgToMediator.ContainsKey(meg) && msgToMediator[meg].Equals(mediator))
            {
                msgToMediator.Remove(meg);
            }
        }
        nameToMediator.Remove(_name);
        return mediator;//删除成功
    }

    /// <summary>
    /// 通过消息名删除一个物体
    /// </summary>
    /// <param name="_msg"></param>
    public void RemoveMediatorByMsg(string _msg)
    {
        if (msgToMediator.ContainsKey(_msg))
        {
            // Only the message route is removed; the mediator stays reachable by its Name.
            msgToMediator.Remove(_msg);
        }
    }

    /// <summary>
    /// 更新一个物体
    /// </summary>
    /// <param name="_mediator"></param>
    public void UpdateMediator(Mediator _mediator)
    {
        if (nameToMediator.ContainsKey(_mediator.Name))
        {
            foreach (string meg in _mediator.MsgList)
            {
                if (msgToMediator.ContainsKey(meg))
                {
                    // Unlike RegisterMediator, an update takes over message names that other
                    // mediators own.
                    msgToMediator[meg] = _mediator;
                }
                else
                {
                    msgToMediator.Add(meg, _mediator);
                }
            }
            nameToMediator[_mediator.Name] = _mediator;
        }
        else
        {
            RegisterMediator(_mediator);
        }
    }

    /// <summary>
    /// 清空物体列表
    /// </summary>
    public void ClearMediatorList()
    {
        msgToMediator.Clear();
        nameToMediator.Clear();
    }

    /// <summary>
    /// 按对象名或者消息名搜索到Mediator并执行
    /// </summary>
    /// <param name="_inotifier"></param>
    public void ExcuteMediator(INotifier _inotifier)
    {
        // A Receiver that is both a mediator name and a message name goes to the named mediator.
        if (nameToMediator.ContainsKey(_inotifier.Receiver))
        {
            nameToMediator[_inotifier.Receiver].Excute(_inotifier);
        }
        else if (msgToMediator.ContainsKey(_inotifier.Receiver))
        {
            msgToMediator[_inotifier.Receiver].Excute(_inotifier);
        }
    }
}
