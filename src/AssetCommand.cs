/*
 * Loads an AssetBundle through a chain of notifications. A LoadAssetBundle request stores the
 * sender and path, then asks FileCommand whether the file exists. A true reply asks EncodeCommand
 * to decrypt that path. The DecryptFile reply turns the returned bytes into a bundle and sends it
 * back to the stored sender. Because receiver and path are kept in fields between these calls, a
 * second request before the chain finishes overwrites them.
 */
using UnityEngine;

/// <summary>
/// 资源指令用于资源包操作
/// </summary>
public class AssetCommand : ICommand
{
    private string receiver;
    private string path;
	#region 加载AssetBundle
	/// <summary>
	/// Returns null after logging through DebugCommand when the bytes are null or LoadFromMemory
	/// throws, so the receiver gets a null bundle in those cases.
	/// </summary>
	AssetBundle LoadAssetBundle(byte[] _bytes) {
        if (_bytes != null)
        {
            try
            {
                return AssetBundle.LoadFromMemory(_bytes);
            }
            catch (System.Exception e)
            {
                Facade.Instance.ExcuteToController(new INotifier("DebugCommand", "LogError", e, "AssetCommand"));
                return null;
            }
        }
        else
        {
            Facade.Instance.ExcuteToController(new INotifier("DebugCommand", "LogError", "未获取到资源文件，请重试", "AssetCommand"));
            return null;
        }
    }
	#endregion

	/// <summary>
	/// CommandManager对此类的统一入口方法
	/// </summary>
	public void Excute(INotifier _inotifier)
    {
        switch (_inotifier.Name)
        {
            case "LoadAssetBundle":
                receiver = _inotifier.Sender;
                path = _inotifier.Body.ToString();
                Facade.Instance.ExcuteToController(new INotifier("FileCommand", "FileExists", _inotifier.Body, "AssetCommand"));
                break;
            case "FileExists":
                if ((bool)_inotifier.Body)
                {
                    Facade.Instance.ExcuteToController(new INotifier("EncodeCommand", "DecryptFile", path, "AssetCommand"));
                }
                else
                {
                    Facade.Instance.ExcuteToView(new INotifier("WarningView", "DoubleButton", "资源文件不存在，请重试···", "AssetCommand"));
                }
                break;
            case "DecryptFile":
                // Receiver names containing "Command" are treated as commands and get the bundle
                // through the controller; every other name goes to the view as a mediator.
                if (receiver.Contains("Command"))
                {
                    Facade.Instance.ExcuteToController(new INotifier(receiver, "LoadAssetBundle", LoadAssetBundle((byte[])_inotifier.Body), "AssetCommand"));
                }
                else
                {
                    Facade.Instance.ExcuteToView(new INotifier(receiver, "LoadAssetBundle", LoadAssetBundle((byte[])_inotifier.Body), "AssetCommand"));
                }
                break;
        }
    }
}
