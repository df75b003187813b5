/*
 * Keeps its object alive across scene loads and forwards app pause, resume and quit to Umeng
 * analytics.
 */
using UnityEngine;

public class UmengManager : MonoBehaviour
{
	
	
	
	void Awake(){
		DontDestroyOnLoad(transform.gameObject);//切换场景时不销毁
	}
	
	void OnApplicationPause(bool isPause)
	{
		if(isPause)
		{
			Umeng.Analytics.onPause();
		}
		else
		{
			Umeng.Analytics.onResume();
		}
	}
	
	void OnApplicationQuit()
	{
		Umeng.Analytics.onKillProcess();
	}
}
