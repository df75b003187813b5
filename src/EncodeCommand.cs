/*
 * Decrypts the file whose path arrives in a "DecryptFile" notification's body, using
 * AppConst.FileIv, and sends the bytes back to that notification's sender through the facade;
 * other names do nothing.
 */
using UnityEngine;

/// <summary>
/// 加密解密指令
/// </summary>
public class EncodeCommand : ICommand
{
    /// <summary>
    /// CommandManager对此类的统一入口方法
    /// </summary>
    public void Excute(INotifier _inotifier)
    {
        switch (_inotifier.Name)
        {
            //解密文件，结果回传给发送者
            case "DecryptFile":
                byte[] bytes = GlobalMethods.DecryptFile(_inotifier.Body.ToString(), AppConst.FileIv);
                Facade.Instance.ExcuteToController(new INotifier(_inotifier.Sender, "DecryptFile", bytes, "EncodeCommand"));
                break;
        }
    }
}
