/*
 * Groups small utilities chosen by Name: a phone-number check, Unicode unescaping, a reachability
 * test, full-width to half-width conversion, a scene switch and a memory cleanup. The first four
 * reply to the sender under the same Name with the result. Scene loading and memory cleanup send
 * no reply.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;
using DG.Tweening.Core;
using System.Text.RegularExpressions;
using System;

/// <summary>
/// 杂项指令
/// </summary>
public class SundryCommand : ICommand
{
	#region 1号功能，是否是手机号
	/// <summary>
	/// 1号功能，判断手机号
	/// </summary>
	private bool IsPhoneNum(string _phone)
	{
		//验证电话格式的正则表达式
		string pattern = @"^((13\d|14[57]|15[^4,\D]|17[678]|18\d)\d{8}|170[059]\d{7})$";
		//利用正则格式匹配电话
		return Regex.IsMatch(_phone, pattern);
	}
	#endregion

	#region 2号功能，转码
	/// <summary>
	/// 2号功能，解码，带有Unicode的json串解码成汉语
	/// </summary>
	private string EncodeJsonStr(string _jsonString)
	{
		return Regex.Unescape(_jsonString);
	}
	#endregion

	#region 3号功能，判断网络环境连接情况
	/// <summary>
	/// 3号功能，判断网络环境连接情况
	/// </summary>
	private bool IsConnectNet()
	{
		// Reports only whether carrier data or a local network is available, not whether any host
		// can actually be reached.
		return Application.internetReachability != NetworkReachability.NotReachable;
	}
	#endregion

	#region 4号功能，全角转半角
	/// <summary>
	/// 4号功能，全角转半角
	/// </summary>
	private string ToDBC(string _str)
	{
		char[] c = _str.ToCharArray();
		for (int i = 0; i < c.Length; i++)
		{
			// The full-width space U+3000 (12288) becomes an ordinary space (32).
			if (c[i] == 12288)
			{
				c[i] = (char)32;
				continue;
			}
			// Other full-width forms from 65281 to 65374 shift down by 65248: full-width A at
			// 65313 becomes 65, 'A'. All other characters stay the same.
			if (c[i] > 65280 && c[i] < 65375)
				c[i] = (char)(c[i] - 65248);
		}
		return new string(c);
	}

    #endregion

    #region 5号功能，跳转场景，目前测试板使用
    /// <summary>
    /// 5号功能，跳转场景，目前测试板使用
    /// </summary>
    private void LoadSceneByLoading(string _sceneName)
    {
		// The new scene's AppFacade registers its own managers, commands and views.
		Facade.Instance.Clear();
		// The scene is loaded by the name "1_loading", so it must be included in the build's scene
		// list.
		SceneManager.LoadScene("1_loading");
    }
	#endregion

	#region 6号功能清理内存
	/// <summary>
	/// 6号功能清理内存。目前测试板使用
	/// </summary>
	private void ClearMemory()
	{
		GC.Collect();
		// UnloadUnusedAssets runs asynchronously, so assets may still be in memory when this
		// method returns.
		Resources.UnloadUnusedAssets();
	}
	#endregion

	/// <summary>
	/// CommandManager对此类的统一入口方法
	/// </summary>
	public void Excute(INotifier _inotifier)
    {
        switch (_inotifier.Name)
        {
            //判断是不是手机号
            case "IsPhoneNum":
                // The Body.ToString() calls throw on a null body, so these requests must carry
                // one.
                Facade.Instance.ExcuteToController(new INotifier(_inotifier.Sender, "IsPhoneNum", IsPhoneNum(_inotifier.Body.ToString()), "SundryCommand"));
                break;
            //解码，带有Unicode的json串解码成汉语
            case "EncodeJsonStr":
                Facade.Instance.ExcuteToController(new INotifier(_inotifier.Sender, "EncodeJsonStr", EncodeJsonStr(_inotifier.Body.ToString()), "SundryCommand"));
                break;
            //3号功能，判断网络环境连接情况
            case "IsConnectNet":
                Facade.Instance.ExcuteToController(new INotifier(_inotifier.Sender, "IsConnectNet", IsConnectNet(), "SundryCommand"));
                break;
            //4号功能，全角转半角
            case "ToDBC":
                Facade.Instance.ExcuteToController(new INotifier(_inotifier.Sender, "ToDBC", ToDBC(_inotifier.Body.ToString()), "SundryCommand"));
                break;
            //5号功能跳转新场景（测试板独有）
            case "LoadSceneByLoading":
                LoadSceneByLoading(_inotifier.Body.ToString());
                break;
			//6号功能，清理内存（测试板独有）
            case "ClearMemory":
                ClearMemory();
                break;
        }
    }
}
