/*
 * Runs HTTP requests as coroutines on this MonoBehaviour and reports each outcome through
 * callbacks supplied by the caller. Success depends only on a custom SERVER-RESPONSE-CODE response
 * header equal to "200", not on the HTTP status; a missing header or any other value goes to the
 * error callback. The Get variant hands the WWW object to its callbacks, while the Post variant
 * passes only the caller's extra parameters. The static instance is whichever component ran Awake
 * last and is null until then.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>  
/// Http请求服务类  
/// </summary>  
public class ServerMgr : MonoBehaviour
{
	#region 接受http请求回调函数委托  
	/// <summary>
	/// The trailing params array is the one given to the public request method, handed back
	/// unchanged.
	/// </summary>
	public delegate void GetCompleteDelegate(WWW wwwObj, params object[] param);
	public delegate void GetErrorDelegate(WWW wwwObj, params object[] param);
	public delegate void PostCompleteDelegate(params object[] param);
	public delegate void PostErrorDelegate(params object[] param);
	#endregion

	private static ServerMgr instance;
	public static ServerMgr GetInstance
	{
		get
		{
			return instance;
		}
	}

	// Use this for initialization  
	void Awake()
	{
		instance = this;
	}

	#region Get请求服务器获取数据函数  

	/// <summary>  
	/// 向服务器获取数据(get请求) 支持对方发送session  
	/// </summary>  
	/// <param name="url">url</param>  
	/// <param name="post">POST表单数据</param>  
	/// <param name="header">http请求头</param>  
	/// <param name="callBack">客户端成功回调函数</param>  
	/// <param name="errorCallBack">客户端失败回调函数</param>  
	/// <param name="param">传递给客户端回调函数的参数数组</param>  
	public void GetDataFromServer(string url, Dictionary<string, string> post, Dictionary<string, string> header, GetCompleteDelegate callBack = null, GetErrorDelegate errorCallBack = null, params object[] param)
	{
		// Returns at once; a callback runs on a later frame once the download ends, and neither
		// runs if this GameObject is deactivated or destroyed first.
		this.StartCoroutine(LinkServer(url, post, header, callBack, errorCallBack, param));
	}

	/// <summary>  
	/// 请求服务器下载数据(get请求) 支持对方发送session  
	/// </summary>  
	/// <param name="url">url</param>  
	/// <param name="post">POST表单数据</param>  
	/// <param name="header">http请求头</param>  
	/// <param name="callBack">客户端成功回调函数</param>  
	/// <param name="errorCallBack">客户端失败回调函数</param>  
	/// <param name="param">传递给客户端回调函数的参数数组</param>  
	/// <returns></returns>  
	IEnumerator LinkServer(string url, Dictionary<string, string> post, Dictionary<string, string> header, GetCompleteDelegate callBack = null, GetErrorDelegate errorCallBack = null, params object[] param)
	{
		WWWForm form = new WWWForm();
		WWW www;
		// With form data WWW sends a POST; with null data it sends a GET that carries only the
		// header dictionary.
		if(post!=null)
		{
			foreach(KeyValuePair<string, string> post_arg in post)
			{
				form.AddField(post_arg.Key, post_arg.Value);
			}
			www = new WWW(url, form.data, header);
		}
		else
		{
			www = new WWW(url,null, header);
		}
		// Suspends until the download completes or fails; a network failure still goes through the
		// header check below.
		yield return www;

		// 开始取Http的响应头，SERVER-RESPONSE-CODE字段就是我们扩展的添加的，你也可以自定义，比如加上SERVER-RESPONSE-MSG用来表示错误原因  
		string headCode;
		// A null header dictionary and a missing custom code both become an empty code, which
		// takes the error path.
		if (www.responseHeaders == null || !www.responseHeaders.TryGetValue("SERVER-RESPONSE-CODE", out headCode))
		{
			headCode = string.Empty;
		}

		if(headCode.Equals("200"))
		{
			if (callBack != null)
			{
				callBack(www, param);
			}
		}
		else
		{
			if (errorCallBack != null)
			{
				errorCallBack(www, param);
			}
		}
	}

	#endregion

	#region 推送数据到服务器函数  

	/// <summary>  
	/// 推送数据到服务器(post请求)  
	/// </summary>  
	/// <param name="url">url</param>  
	/// <param name="post">POST表单数据</param>  
	/// <param name="header">http请求头</param>  
	/// <param name="callBack">客户端成功回调函数</param>  
	/// <param name="errorCallBack">客户端失败回调函数</param>  
	/// <param name="param">传递给客户端回调函数的参数数组</param>  
	public void SaveDataToServer(string url, Dictionary<string, string> post, Dictionary<string, string> header, PostCompleteDelegate callBack = null, PostErrorDelegate errorCallBack = null, params object[] param)
	{
		this.StartCoroutine(PostDataToServer(url, post, header, callBack, errorCallBack, param));
	}

	/// <summary>  
	/// 推送数据到服务器(post请求)  
	/// </summary>  
	/// <param name="url">url</param>  
	/// <param name="post">POST表单数据</param>  
	/// <param name="header">http请求头</param>  
	/// <param name="callBack">客户端成功回调函数</param>  
	/// <param name="errorCallBack">客户端失败回调函数</param>  
	/// <param name="param">传递给客户端回调函数的参数数组</param>  
	/// <returns></returns>  
	IEnumerator PostDataToServer(string url, Dictionary<string, string> post, Dictionary<string, string> header, PostCompleteDelegate callBack = null, PostErrorDelegate errorCallBack = null, params object[] param)
	{
		WWWForm form = new WWWForm();
		if (post != null)
		{
			foreach (KeyValuePair<string, string> post_arg in post)
			{
				form.AddField(post_arg.Key, post_arg.Value);
			}
		}
		// Unlike the Get path, form.data is passed here even when post is null.
		WWW www = new WWW(url, form.data, header);
		yield return www;

		// 开始取Http的响应头，SERVER-RESPONSE-CODE字段就是我们扩展的添加的，你也可以自定义，比如加上SERVER-RESPONSE-MSG用来表示错误原因  
		string headCode;
		if (www.responseHeaders == null || !www.responseHeaders.TryGetValue("SERVER-RESPONSE-CODE", out headCode))
		{
			headCode = string.Empty;
		}

		// Same header rule as LinkServer; neither callback receives the WWW, so the response text
		// and error are not passed on.
		if (headCode.Equals("200"))
		{
			if (callBack != null)
			{
				callBack(param);
			}
		}
		else
		{
			if (errorCallBack != null)
			{
				errorCallBack(param);
			}
		}
	}

	#endregion
}
