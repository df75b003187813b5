/*
 * Sets up the scene: caches the Canvas transform as the UI root, keeps the screen awake and opens
 * the loading view. It then either enables AppFacade when a user profile already exists, or calls
 * the Android activity's send method and starts analytics. SetPersonInfo parses profile data into
 * GlobalInformation and enables AppFacade. LoadSelf, invoked one second later, falls back to an
 * empty profile when SetPersonInfo has not run yet.
 */
using UnityEngine;
public class GameManager : Base {

	[HideInInspector]
	public static Transform UIRoot;

    private bool isLoading=false;
    
    #region Unity Function
	void Awake(){
        UIRoot = GameObject.Find("Canvas").transform;
		Screen.sleepTimeout=SleepTimeout.NeverSleep;
        AndroidStatusBar.statusBarState = AndroidStatusBar.States.TranslucentOverContent;
    }
    /// <summary>
    /// Refreshes UIRoot after each scene load, because the cached Canvas transform belonged to the
    /// previous scene.
    /// </summary>
    void OnLevelWasLoaded(int level)
    {
        UIRoot = GameObject.Find("Canvas").transform;
    }

    void Start () {
        LoadingView.GetInstance(this.gameObject).Excute(new INotifier("LoadingView", "Open", null, null));// Loading画面表示

        if (GlobalInformation.G_UserProfile != null){// 设置游戏基本信息
            this.GetComponent<AppFacade>().enabled = true;
        }else {
            this.Invoke("LoadSelf", 1f);
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    jo.Call("send");
                }
            }
            Umeng.Analytics.Start("YOUR_UMENG_APP_KEY", "Android");
            Umeng.GA.StartLevel("OpenDoctor2D");
        }
    }
    #endregion

    private void LoadSelf()
    {
        // isLoading is set by SetPersonInfo, so this fallback is skipped when profile data arrived
        // within the one-second delay.
        if (!isLoading)
        {
            SetPersonInfo(string.Empty);
            GlobalInformation.CaseID = "782671c0019800ea";
        }
    }
    public void SetPersonInfo(string info)
    {
        isLoading = true;
        // Expects "token,uid,authorization" with an optional fourth case id; "t,u,a,c" fills all
        // four, while the empty string from LoadSelf splits into one field and leaves the profile
        // empty.
        string[] args = info.Split(new char[] { ',' });
        UserProfile userProfile = new UserProfile();
        if (args.Length >2)
        {
            userProfile.token = args[0];
            userProfile.uid=args[1];
            userProfile.authorization=args[2];
            if (args.Length > 3)
            {
                GlobalInformation.CaseID = args[3];
            }
        }
        GlobalInformation.G_UserProfile = userProfile;///G_UserProfile赋值

        // When AppFacade is already enabled, the case view is opened directly with the current
        // CaseID; otherwise AppFacade is only enabled.
        if (this.GetComponent<AppFacade>().enabled)
        {
            Facade.Instance.ExcuteToView(new INotifier("CaseView", "Open", GlobalInformation.CaseID, "GameManager"));
        }
        else {
            this.GetComponent<AppFacade>().enabled = true;
        }
    }
}
