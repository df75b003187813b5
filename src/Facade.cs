/*
 * A scene MonoBehaviour that acts as the hub of the program. Awake publishes the instance as
 * Instance and binds the Controller and View singletons. After that, ExcuteToController routes
 * notifiers to commands and ExcuteToView routes them to mediators. It also keeps a static registry
 * of managers by name, whose components are added on demand to the GameObject named "GameManager".
 * Clear empties the mediators, the manager registry and the commands together. Code that reads
 * Facade.Instance must run after this Awake.
 */
using System.Collections.Generic;
using UnityEngine;

public class Facade : MonoBehaviour
{
	public static Facade Instance;                                                  //Facade单例
	protected static GameObject gameManager;                                        //所有manager装载的主体
	#region Manager管理系统。可以在此添加Get的工具
	/// <summary>
	/// Static, so entries outlive any single Facade instance until RemoveManager or Clear removes
	/// them.
	/// </summary>
	protected static Dictionary<string, object> managerDictionary = new Dictionary<string, object>();
	#endregion

	public static readonly Queue<INotifier> ExecuteOnMainThread = new Queue<INotifier>();       //构建一个线程队列，用于解决多线程无法调用Unity原生方法问题

	private Controller controller;
	private View view;

	//manager管理组件
	protected GameObject AppGameManager
	{
		get
		{
			if (gameManager == null)
			{
				// The object is looked up by name and then cached. If the scene has no such
				// object, Find returns null and every later access searches again.
				gameManager = GameObject.Find("GameManager");
			}
			return gameManager;
		}
	}

	void Awake()
	{
		Instance = this;
		controller = Controller.GetInstance();
		view = View.GetInstance();
	}

	#region controller相关功能
	/// <summary>
	/// 绑定指令
	/// </summary>
	public void RegisterController(string _msg, ICommand _command)
	{
		controller.RegisterCommand(_msg, _command);
	}
	#endregion

	#region view相关功能
	/// <summary>
	/// 绑定UI
	/// </summary>
	public void RegisterView(Mediator _mediator)
	{
		view.RegisterMediator(_mediator);
    }

	/// <summary>
	/// 组件通过通行证来传递信息
	/// </summary>
	/// <param name="_inotifier">通行证</param>
	public void ExcuteToView(INotifier _inotifier)
	{
		if (!_inotifier.Equals(null))
		{
			view.ExcuteMediator(_inotifier);
		}
	}
    #endregion

    #region 各大控制器组件通信相关
    /// <summary>
    /// 指令通行证
    /// </summary>
    public void ExcuteToController(INotifier _inotifier)
    {
        if(!_inotifier.Equals(null))
        {
			controller.ExcuteCommand(_inotifier);
		}
    }
    #endregion

    #region manager管理工具

    /// <summary>
    /// 添加manager系统
    /// </summary>
    public void AddManager(string _managerName, object _manager)
    {
        if (!managerDictionary.ContainsKey(_managerName))
        {
            managerDictionary.Add(_managerName, _manager);
        }
    }

    /// <summary>
    /// 添加manager系统
    /// </summary>
    public T AddManager<T>(string _managerName) where T : Component
    {
        object manager;
        // TryGetValue leaves manager null when the name is absent, and a new component is then
        // added. A stored object is cast to T, which throws InvalidCastException when it is
        // another type.
        managerDictionary.TryGetValue(_managerName, out manager);
        if (manager != null)
        {
            return (T)manager;
        }
        var managerObject = AppGameManager.AddComponent<T>();
        managerDictionary.Add(_managerName, managerObject);
        return managerObject;
    }

    /// <summary>
    /// 获取manager系统，如果没有直接获取到，则添加
    /// </summary>
    public T GetManager<T>(string _managerName) where T : Component
	{
		if (!managerDictionary.ContainsKey(_managerName))
		{
			return AddManager<T>(_managerName);
		}
		object manager;
		managerDictionary.TryGetValue(_managerName, out manager);
		return (T)manager;
	}

	/// <summary>
	/// 删除manager系统
	/// </summary>
	public void RemoveManager(string _managerName)
	{
		if (!managerDictionary.ContainsKey(_managerName))
		{
			return;
		}
		// Destroys only the manager component; the GameManager GameObject itself stays.
		GameObject.Destroy((managerDictionary[_managerName] as Component));
		managerDictionary.Remove(_managerName);
	}

    /// <summary>
    /// 移除此Component
    /// </summary>
    public void RemoveView(string viewName)
    {
        Mediator mediator = view.RemoveMediatorByName(viewName);
        if (mediator != null)
        {
			GameObject.Destroy(mediator);
		}
    }

	/// <summary>
	/// 清除整个CEV框架
	/// </summary>
	public void Clear()
    {
        view.ClearMediatorList();
        // Clear drops the registry entries but does not destroy the manager components.
        managerDictionary.Clear();
        controller.ClearCommand();
    }

    #endregion
}
