/*
 * A lazily created singleton that maps a message name to one ICommand. ExcuteCommand hands an
 * INotifier to the command registered under its Receiver, and drops notifiers with no match
 * without notice. Registration keeps the first command for a name, and UpdateCommand replaces it.
 */
using System.Collections.Generic;

/// <summary>
/// 指令管理器
/// </summary>
public class Controller
{
    public Dictionary<string, ICommand> MsgToCommand;
    private Controller()
    {
        MsgToCommand = new Dictionary<string, ICommand>();
    }

    /// <summary>
    /// 指令管理器建立的单例
    /// </summary>
    private static Controller instance;
    public static Controller GetInstance()
    {
		if (instance == null)
		{
			instance = new Controller();
		}
		return instance;
    }

    /// <summary>
    /// 添加command。
    /// 若未添加，则添加
    /// 若已存在这个指令，则不做处理
    /// </summary>
    public void RegisterCommand(string _msg, ICommand _command)
    {
        // A duplicate name is ignored: registering a second instance under "FileCommand" keeps the
        // first one.
        if (!MsgToCommand.ContainsKey(_msg)) {
            MsgToCommand.Add(_msg, _command);
        }
    }

    /// <summary>
    /// 移除指定command。
    /// 未指定command或与已注册的相同时移除
    /// </summary>
    public void RemoveCommand(string _msg,  ICommand _command = null)
    {
        if (!MsgToCommand.ContainsKey(_msg)) {
            return;
        }
        // This is a reference comparison. The entry is removed when no command is given or the
        // given one is the registered instance; a different instance only logs an error and leaves
        // the entry in place.
        if (_command == null || _command == MsgToCommand[_msg])
        {
			MsgToCommand.Remove(_msg);
		}
		else {
            GlobalMethods.Debug_LogError("警告：此command与待删除command不同");
		}
    }

    /// <summary>
    /// 更新command
    /// </summary>
    public void UpdateCommand(string _msg, ICommand _command)
    {
        if (MsgToCommand.ContainsKey(_msg))
        {
            MsgToCommand[_msg] = _command;
        }
        else {
            RegisterCommand(_msg, _command);
        }
    }

    /// <summary>
    /// 获取现有Command指令列表
    /// </summary>
    public Dictionary<string, ICommand> GetCommandList()
    {
        // Returns the live dictionary, so changes made by callers alter dispatch directly.
        return MsgToCommand;
    }

    /// <summary>
    /// 移除所有Command指令
    /// </summary>
    public void ClearCommand()
    {
        MsgToCommand.Clear();
    }

    /// <summary>
    /// 执行command
    /// </summary>
    /// <param name="_inotifier">通行证，含接收方（Receiver），发送方，以及此消息所携带的消息（Body）</param>
    public void ExcuteCommand(INotifier _inotifier)
    {
        if (MsgToCommand.ContainsKey(_inotifier.Receiver))
        {
            MsgToCommand[_inotifier.Receiver].Excute(_inotifier);
        }
    }
}
