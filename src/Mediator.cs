/*
 * Base class for MonoBehaviour handlers that View registers by Name and by each MsgList message,
 * then invokes through Excute.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 工具中介者接口(一个方法多处调用)
/// </summary>
public abstract class Mediator : MonoBehaviour
{
    #region 属性
    public abstract string Name { get; }
    public abstract List<string> MsgList { get; }
    #endregion

    #region 方法

    public abstract void Excute(INotifier _inotifier);

    #endregion
}
