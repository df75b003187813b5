/*
 * Handles Log, LogWarning and LogError notifications by writing to the Unity console. Errors are
 * also forwarded to the DebugShowView mediator while the application is playing.
 */
using UnityEngine;

///<summary>
///debug指令用于信息打印
///</summary>
public class DebugCommand : ICommand
{
    #region 信息打印

    void Debug_Log(string _info)
    {
        Debug.Log(_info);
    }

    void Debug_LogWarning(string _info)
    {
        Debug.LogWarning(_info);
    }

    void Debug_LogError(object _info)
    {
        if (Application.isPlaying)
        {
            Facade.Instance.ExcuteToView(new INotifier("DebugShowView", "ShowMSG", "*****:" + _info.ToString(), "DebugCommand"));
        }
        Debug.LogError("**************" + _info.ToString());
    }
    #endregion

    public void Excute(INotifier _inotifier)
    {
        switch (_inotifier.Name)
        {
            //日志
            case "Log":
                Debug_Log(_inotifier.Body.ToString());
                break;
            //警告
            case "LogWarning":
                Debug_LogWarning(System.Convert.ToString(_inotifier.Body));
                break;
            //错误
            case "LogError":
                // A null body is replaced by an empty string, so the later ToString call cannot
                // throw.
                Debug_LogError(_inotifier.Body ?? "");
                break;
        }
    }
}
