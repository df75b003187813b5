/*
 * Drives the case list screen. Open requests the department list and builds one button per
 * department, then selects the first department, which requests that department's cases. A case
 * list response, from a department or from a search, fills six parallel lists indexed by case
 * position. OptionInit then turns one index into a pooled CaseSunmary item with its text, badges
 * and a button that opens CaseView. Clearing a search restores the layout and reloads the first
 * department. If GlobalInformation.CaseID is set when departments load, CaseView opens on that
 * case straight away.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Boomlagoon.JSON;


public class MenuView : Mediator
{

    //获取所有病人的信息

//URL:/api/case_history/list
//METHOD:GET
//Header：
//Authorization：token
//参数：
//department_id科室ID
//page 页数
//pageSize每页数量
    #region ConstURL
    //科室
    private const string getAllDepartment_URL = "/api/case_history/departmentList";
    /// <summary>
    /// 返回病历列表参数:
    /// /api/case_history/list?department_id=1&page=1&pageSize=100
    /// </summary>
    private const string caseListUrl = "/api/case_history/list";

    /// <summary>
    /// /api/case_history/search
    /// </summary>
    private const string searchUrl = "/api/case_history/search";
    #endregion
    private Transform CaseListPanel;//主面板
    private Transform MenuButtonPrefab;
    private Transform CaseSummaryPrefab;//刷新这个子元素
    private CanvasGroup thisCan;//自身CanvasGroup

    //share
    private Transform ListScrollView;
    private InputField searchInput;//搜索框
    /// <summary>
    /// Holds the department button selected last, so its text can be set back to black when another
    /// is picked.
    /// </summary>
    private Transform lastClickObject;//last cliked object
    /// <summary>
    /// The first department button from the last department load, used for automatic selection and
    /// by SearchRefresh.
    /// </summary>
    private Transform preSelectMenu;//初始化选择的menu

    #region Instance
    private static MenuView instance;
    #endregion

    /// <summary>
    /// These six lists run in parallel, so index i in each one belongs to the same case.
    /// InitCaseList refills them and OptionInit reads them by item index.
    /// </summary>
    private List<string> complaint = new List<string>();
    private List<string> caseID = new List<string>();
    private List<int> is_simple = new List<int>();
    private List<int> is_recommend = new List<int>();
    private List<int> is_hot = new List<int>();
    private List<int> is_new = new List<int>();
    private InfinityList infinitylist;


    public static MenuView GetInstance(GameObject _go = null)
    {
        if (instance == null)
        {
            instance = _go.AddComponent<MenuView>();
            instance.Initialize();
        }
        return instance;
    }
    public override List<string> MsgList
    {
        get { return new List<string>(); }
    }

    public override string Name
    {
        get
        {
            return "MenuView";
        }
    }

    private void Initialize()
    {
        #region UIandButton
        Transform _prefab = Resources.Load<Transform>("Prefabs/UI/Panel/CaseListPanel");
        CaseListPanel = GameObject.Instantiate<Transform>(_prefab, GameManager.UIRoot, false);
        thisCan = CaseListPanel.GetComponent<CanvasGroup>();

        Button BackBtn = CaseListPanel.Find("TitlePanel/Button").GetComponent<Button>();
        BackBtn.onClick.AddListener(GoBackMobile);

        

        // A button inside the panel is used as a template and cloned once per department.
        MenuButtonPrefab = CaseListPanel.Find("MenuScroll View/Viewport/PerfabButton");

        searchInput = CaseListPanel.Find("SearchBox").GetComponent<InputField>();
        // Ending an edit and the search button both search with the typed text; an empty key does
        // nothing.
        searchInput.onEndEdit.AddListener(SearchListIE);
        searchInput.transform.Find("ClearButton").GetComponent<Button>().onClick.AddListener(SearchRefresh);
        searchInput.transform.Find("SearchButton").GetComponent<Button>().onClick.AddListener(() => SearchListIE(searchInput.text));
        ListScrollView = CaseListPanel.Find("ListScroll View");

        // The summary item template sits in the panel and is registered with the pool below.
        CaseSummaryPrefab = ListScrollView.Find("Viewport/CaseSunmary");

        infinitylist = ListScrollView.Find("Viewport/Content").GetComponent<InfinityList>();

        #endregion

        // Registers the summary template with PoolManager under the key "CaseSunmary", which
        // OptionInit draws items from.
        Facade.Instance.GetManager<PoolManager>("PoolManager").AddPoolModel("CaseSunmary", string.Empty, GameManager.UIRoot, 30, CaseSummaryPrefab.gameObject, false, false);
    }


    public override void Excute(INotifier _inotifier)
    {
        switch (_inotifier.Name)
        {
            case "Open":
                OpenPanel();
                break;
            case "Close":
                ClosePanel();
                break;
            case "Show":
                ShowOrHide(true);
                break;
            case "Hide":
                ShowOrHide(false);
                break;
        }
    }
    private void OpenPanel()
    {
        // The department request runs before the panel is shown, and the list fills in when its
        // callback arrives.
        MenuInit();
        Facade.Instance.ExcuteToController(new INotifier("UICommand", "AddView", Name, Name));
        ShowOrHide(true);

    }

    private void ClosePanel()
    {
        Facade.Instance.ExcuteToController(new INotifier("UICommand", "RemoveView", Name, Name));
        ShowOrHide(false);
    }
    #region Function
    private void ShowOrHide(bool isShow)
    {
        thisCan.alpha = isShow ? 1 : 0;
        thisCan.blocksRaycasts = isShow;
    }

    private void MenuInit()
    {
        Dictionary<string, string> head = new Dictionary<string, string>();
        head.Add("Authorization", GlobalInformation.G_UserProfile.authorization);

        string tempURL = GlobalInformation.MainUrl + getAllDepartment_URL;
        ServerMgr.GetInstance.GetDataFromServer(tempURL, null, head, InitDepartmentList);
    }
    /// <summary>
    /// Expects a JSON object whose "result" array holds objects with "department_id" and "name".
    /// </summary>
    private void InitDepartmentList(WWW www, params object[] param)
    {
        JSONObject jsonObj = JSONObject.Parse(www.text);
        JSONArray jsonArr = jsonObj.GetArray("result");

        Transform menuParent = CaseListPanel.Find("MenuScroll View/Viewport/Content");//获取父物体
        // A second Open builds the list again, so the buttons of the first one go.
        foreach (Transform child in menuParent) GameObject.Destroy(child.gameObject);
        //获取到科室列表

        //根据科室列表生成预制物
        for (int i = 0; i < jsonArr.Length; i++)
        {
            string department_id = jsonArr[i].Obj.GetString("department_id");
            string department_name = jsonArr[i].Obj.GetString("name");
            // Each button is named with its department id, which CaseListIE reads back. For
            // example, id "3" gives a request to list?department_id=3&page=1&pageSize=1000.
            Transform department = GameObject.Instantiate(MenuButtonPrefab);
            department.localScale = Vector3.one;
            department.SetParent(menuParent, false);
            department.name = department_id;

            Text departmentText = department.GetComponentInChildren<Text>();
            departmentText.text = department_name;

            if (i == 0)
            {
                preSelectMenu = department;
           
            }
            
            // The department variable is declared inside the loop, so each listener captures its
            // own button.
            department.GetComponent<Button>().onClick.AddListener(() =>
            {
                OnSelectDepartment(department);

            });
        }

        // A set CaseID opens that case's CaseView; the first department is still selected below.
        if (!string.IsNullOrEmpty(GlobalInformation.CaseID)) {
        
        Facade.Instance.ExcuteToView(new INotifier("CaseView", "Open", GlobalInformation.CaseID, Name));
        }
        // Selecting the first department highlights it and requests its cases.
        OnSelectDepartment(preSelectMenu);
        

    }
    /// <summary>
    /// 选中科室并刷新病例列表
    /// </summary>
    /// <param name="clickObject">this object cliked</param>
    private void OnSelectDepartment(Transform clickObject)
    {

        // The previous selection's text goes back to black and the new one takes the highlight
        // colour.
        if (lastClickObject != null)
            lastClickObject.GetComponentInChildren<Text>().color = Color.black;
        clickObject.GetComponentInChildren<Text>().color = new Color(0f,0.275f, 0.785f,1f);
        lastClickObject = clickObject;
        CaseListIE(clickObject);
    }
    private void SearchListIE(string key)
    {
        if (string.IsNullOrEmpty(key)) return;

        Dictionary<string, string> head = new Dictionary<string, string>();
        head.Add("Authorization", GlobalInformation.G_UserProfile.authorization);

        // The key is percent-escaped, so "a b" is sent as search=a%20b.
        string tempURL = GlobalInformation.MainUrl + "/api/case_history/search?search=" + Uri.EscapeDataString(key);
        searchInput.text = key;
        // Clearing CaseID keeps a later department load from reopening CaseView.
        GlobalInformation.CaseID = null;
        ServerMgr.GetInstance.GetDataFromServer(tempURL, null, head, InitSearchList);
    }

    /// <summary>
    /// Undoes the layout change made for search results and reloads the first department's cases.
    /// </summary>
    private void SearchRefresh()
    {
        (ListScrollView as RectTransform).offsetMax = Vector2.zero;
        OnSelectDepartment(preSelectMenu);
    }
    /// <summary>
    /// Search results set the list's top offset to 100, which SearchRefresh resets to zero, then
    /// they go through the same parsing as a department list.
    /// </summary>
    private void InitSearchList(WWW www, params object[] param)
    {
        (ListScrollView as RectTransform).offsetMax = new Vector2(0, 100);

        InitCaseList(www,param);

    }
    private void CaseListIE(Transform clickObject)
    {
        Dictionary<string, string> head = new Dictionary<string, string>();
        head.Add("Authorization", GlobalInformation.G_UserProfile.authorization);

        // A single request with page 1 and pageSize 1000 fetches up to 1000 cases.
        string tempURL = GlobalInformation.MainUrl + "/api/case_history/list?department_id=" + clickObject.name + "&page=1" + "&pageSize=1000";

        ServerMgr.GetInstance.GetDataFromServer(tempURL, null, head, InitCaseList);
    }
    private void InitCaseList(WWW www, params object[] param)
    {
        // All six lists are cleared together, so their indices stay aligned with the new response.
        complaint.Clear();
        caseID.Clear();//清空ID缓存
        is_hot.Clear();
        is_new.Clear();
        is_recommend.Clear();
        is_simple.Clear();

        JSONObject jsonObj = JSONObject.Parse(www.text);
        JSONArray jsonArr = jsonObj.GetArray("result");
        int length = jsonArr.Length;
        for (int i = 0; i < length; i++)
        {
            caseID.Add(jsonArr[i].Obj.GetString("id"));//关卡ID缓存
            complaint.Add(jsonArr[i].Obj.GetString("complaint"));

            // JSON numbers are cast to int; OptionInit shows a badge only when its flag equals 1.
            is_hot.Add((int)jsonArr[i].Obj.GetNumber("is_hot"));
            is_new.Add((int)jsonArr[i].Obj.GetNumber("is_new"));
            is_recommend.Add((int)jsonArr[i].Obj.GetNumber("is_recommend"));
            is_simple.Add((int)jsonArr[i].Obj.GetNumber("is_simple"));


        }
        // Hands the case count and OptionInit, the item builder, to the InfinityList.
        infinitylist.SetData(length , OptionInit);
    }

    private Transform OptionInit(int index)
    {
        // Items come from the pool and may be reused, so scale, rotation, badges and listeners are
        // all reset here.
        Transform go = PoolManager.Instance.GetGameObject("CaseSunmary").transform;
        go.localScale = Vector3.one;
        go.localRotation = Quaternion.identity;
        go.name = caseID[index];
        // Backslashes and spaces are stripped from the complaint, so "a b\c" shows as "abc".
        go.Find("Text").GetComponent<Text>().text = complaint[index].Replace("\\", string.Empty).Replace(" ", string.Empty);
        var badges = go.GetComponentInChildren<ListObject>()._gameObject;
  
        // Badges are found by GameObject name, so the item needs children named is_hot, is_new,
        // is_simple and is_recommend. A duplicate name makes Add throw ArgumentException, and a
        // missing one makes the lookups below throw KeyNotFoundException.
        var badgeByName = new Dictionary<string,GameObject>();
        for (int i = 0; i < badges.Count; i++)
        {
            // Every badge is hidden first; only those whose flag equals 1 are shown again.
            badges[i].SetActive(false);
            badgeByName.Add(badges[i].name,badges[i]);

        }

        badgeByName["is_hot"].SetActive(is_hot[index] == 1);
        badgeByName["is_new"].SetActive(is_new[index] == 1);
        badgeByName["is_simple"].SetActive(is_simple[index] == 1);
        badgeByName["is_recommend"].SetActive(is_recommend[index] == 1);


        Button summaryButton = go.GetComponentInChildren<Button>();
        // A reused item may still carry the listener of its earlier case, so that listener is
        // removed before the new one is added.
        summaryButton.onClick.RemoveAllListeners();
        summaryButton.onClick.AddListener(() =>
        {
          
            // go.name holds the case id set above, read when the button is clicked.
            Facade.Instance.ExcuteToView(new INotifier("CaseView", "Open", go.name, Name));
     
        });
       
        return go;
    }
    /// <summary>
    /// Ends the current Android activity through UnityPlayer, so back only works in an Android
    /// build.
    /// </summary>
    private void GoBackMobile()
    {
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        jo.Call("finish");

    }
    #endregion

}
