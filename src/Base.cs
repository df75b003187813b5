/*
 * Gives MonoBehaviour subclasses cached access to the Facade singleton and to managers fetched by
 * name through it, plus shortcuts that register and remove commands on the Controller singleton.
 * Each property resolves on first read and stores the result in its private field; GetManager adds
 * the manager component when it is not yet registered.
 */
using UnityEngine;
using DG.Tweening;

/// <summary>
/// 用于继承常用功能
/// </summary>
public class Base : MonoBehaviour
{
    protected Facade facade
    {
        // Facade.Instance is set in Facade.Awake; a read before that stores null, and the ?? makes
        // the next read try again.
        get { return m_facade ?? (m_facade = Facade.Instance); }
    }
    protected GameManager gameManager
    {
        get { return m_gameManager ?? (m_gameManager = facade.GetManager<GameManager>("GameManager")); }
    }
    protected PoolManager poolManager
    {
        get { return m_poolManager ?? (m_poolManager = facade.GetManager<PoolManager>("PoolManager")); }
    }
    protected SocketManager SocketManager
    {
        get { return m_SocketManager ?? (m_SocketManager = facade.GetManager<SocketManager>("SocketManager")); }
    }
    protected ThreadManager threadManager
    {
        get { return m_threadManager ?? (m_threadManager = facade.GetManager<ThreadManager>("ThreadManager")); }
    }
    protected TimeManager timeManager
    {
        get { return m_timeManager ?? (m_timeManager = facade.GetManager<TimeManager>("TimeManager")); }
    }

    /// <summary>
    /// 注册指令
    /// </summary>
    protected void RegisterMessage(string _msg, ICommand _command)
    {
        Controller.GetInstance().RegisterCommand(_msg, _command);
    }

    /// <summary>
    /// 移除指令
    /// </summary>
    protected void RemoveMessage(string _msg, ICommand _command)
    {
        Controller.GetInstance().RemoveCommand(_msg, _command);
    }

    private Facade m_facade;
    private GameManager m_gameManager;
    private PoolManager m_poolManager;
    private SocketManager m_SocketManager;
    private ThreadManager m_threadManager;
    private TimeManager m_timeManager;
}
