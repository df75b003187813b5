/*
 * Shows one case record in a panel with two tabs, the case text and its comments, and starts the
 * examination views from it. An "Open" message with a case id stores the id, clears earlier result
 * views, requests the case and shows the panel. The reply callback stores the case in
 * GlobalInformation.cur_Case, resets the tab slider and fills the texts. Comments are requested
 * once per opening, on the first CommentOperate call, which the case callback makes through
 * Option(0). Each comment is then built from a pooled item.
 */
using Boomlagoon.JSON;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CaseView : Mediator
{
    #region 单例

    private static CaseView instance;
    /// <summary>
    /// Only the first call creates the instance, adding it as a component to _go and building its
    /// panel, so that call needs a non-null GameObject; later calls ignore the argument.
    /// </summary>
    public static CaseView GetInstance(GameObject _go = null)
    {
        if (instance == null)
        {
            instance = _go.AddComponent<CaseView>();
            instance.Initialize();
        }
        return instance;
    }

    #endregion 单例

    #region 模块接口

    /// <summary>
    /// 初始化
    /// </summary>
    private void Initialize()
    {
        Transform PrefabCase = Resources.Load<Transform>("Prefabs/UI/Panel/CasePanel");
        CasePanel = Instantiate<Transform>(PrefabCase, GameManager.UIRoot, false);
        thisCan = CasePanel.GetComponent<CanvasGroup>();
        // The slider works as a two-way tab switch; Option reads its value on every change.
        CasePanel.Find("InfoPanel/SelectPanel").GetComponent<Slider>().onValueChanged.AddListener(Option);
        //添加按钮点击

        CasePanel.Find("InfoPanel/Button").GetComponent<Button>().onClick.AddListener(Register);
        CasePanel.Find("TitlePanel/TitlePanel/BackButton").GetComponent<Button>().onClick.AddListener(ClosePanel);
        CasePanel.Find("TitlePanel/TitlePanel/ShareButton").GetComponent<Button>().onClick.AddListener(ShareCase);
        caseText = CasePanel.Find("InfoPanel/Panel/CaseText").GetComponent<CanvasGroup>();
        commentPanel = CasePanel.Find("InfoPanel/Panel/CommentPanel").GetComponent<CanvasGroup>();
        infinitylist = commentPanel.transform.Find("Viewport/Content").GetComponent<InfinityList>();
        Transform commentTrans = commentPanel.transform.Find("Viewport/CommentPrefab");
        // Registers the comment template already in the panel as the "CommentPrefab" pool that
        // CommentOptionInit draws from, with items parented under the UI root.
        Facade.Instance.GetManager<PoolManager>("PoolManager").AddPoolModel("CommentPrefab", string.Empty, GameManager.UIRoot, 10, commentTrans.gameObject);
    }

    private void Update()
    {
        // Runs every frame whether the panel is shown or hidden, so Escape always goes through
        // ClosePanel.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            ClosePanel();
        }
    }

    #endregion 模块接口

    #region 继承父类接口

    public override List<string> MsgList
    {
        get
        {
            // Returns a fresh empty list on each read.
            return new List<string>();
        }
    }

    public override string Name
    {
        get
        {
            // Used as the view key in the AddView and RemoveView commands and as the sender of
            // each notifier.
            return "CaseView";
        }
    }

    public override void Excute(INotifier _inotifier)
    {
        switch (_inotifier.Name)
        {
            case "Open":    //打开病历
                // The body must be the case id string, or the cast throws.
                OpenPanel((string)_inotifier.Body);
                break;

            case "Close":   //隐藏病历
                ClosePanel();
                break;

            case "Show":    //显示病历
                ShowOrHide(true);
                break;

            case "Hide":   //隐藏病历
                ShowOrHide(false);
                break;
        }
    }

    #endregion 继承父类接口

    #region 模块私有方法

    private void ClosePanel()
    {
        // Cleared so the next opening requests comments again for whatever case is loaded then.
        isGetComment = false;
        Facade.Instance.ExcuteToController(new INotifier("UICommand", "RemoveView", Name, Name));
        ShowOrHide(false);
    }

    private void ShowOrHide(bool isShow)
    {
        // Hiding goes through the CanvasGroup and leaves the object active, so this component's
        // Update keeps running.
        thisCan.alpha = isShow ? 1 : 0;
        thisCan.blocksRaycasts = isShow;
    }

    private void Option(float value)
    {
        // Below 0.5 the case text tab shows, otherwise the comments tab: a value of 0.3 shows the
        // text, while 0.5 or 1 shows the comments.
        if (value < 0.5f)
        {
            InfoOperate(true);
            CommentOperate(false);
        }
        else
        {
            InfoOperate(false);
            CommentOperate(true);
        }
    }

    private void InfoOperate(bool isShow)
    {
        if (isShow)
        {
            caseText.alpha = 1;
        }
        else
        {
            caseText.alpha = 0;
        }
        caseText.blocksRaycasts = isShow;
    }

    private void CommentOperate(bool isShow)
    {
        // Runs on every call, including one that hides the comments, so the first Option call
        // after opening starts the download; the flag then keeps later switches from requesting
        // again.
        if (!isGetComment)
        {
            isGetComment = true;
            CommentDownload(GlobalInformation.cur_Case.Id);
        }
        if (isShow)
        {
            commentPanel.alpha = 1;
        }
        else
        {
            commentPanel.alpha = 0;
        }
        commentPanel.blocksRaycasts = isShow;
    }

    #endregion 模块私有方法

    #region 基本信息

    private CanvasGroup thisCan;
    private Transform CasePanel;//基本界面

    //病例
    private const string CaseLevelUrl = @"/api/case_history/getOne";
    //评论
    private const string CommentListURL = @"/api/case_history/commentList";

    private CanvasGroup caseText, commentPanel;
    private string curId;
    private InfinityList infinitylist;
    #endregion 基本信息

    private void OpenPanel(string id)
    {
        curId = id;
        // The results fetched by an earlier examination are dropped here, a frame before the
        // exam button builds the views again, so the result screen keeps them until then.
        Facade.Instance.ExcuteToView(new INotifier("CheckResultView", "RemovePanel", null, Name));
        Facade.Instance.ExcuteToView(new INotifier("ReportResultView", "RemovePanel", null, Name));
        // The panel is shown at once, because CaseDownload only sends the request; initCaseInfo
        // fills the texts when the reply arrives.
        CaseDownload(id);
        Facade.Instance.ExcuteToController(new INotifier("UICommand", "AddView", Name, Name));
        ShowOrHide(true);
    }

    private void CaseDownload(string id)
    {
        Dictionary<string, string> myHeaderDic = new Dictionary<string, string>();
        myHeaderDic.Add("Authorization", GlobalInformation.G_UserProfile.authorization);
        string url = GlobalInformation.MainUrl + CaseLevelUrl + "?history_id=" + id;
        ServerMgr.GetInstance.GetDataFromServer(url, null, myHeaderDic, initCaseInfo);
    }

    private void initCaseInfo(WWW www, params object[] param)
    {
        // Only the "result" object of the reply is read, and CaseProxy turns it into a Case.
        JSONObject jsonO = JSONObject.Parse(www.text).GetObject("result");
        CaseProxy proxy = new CaseProxy();
        Case tmpCase = proxy.InsertCase(jsonO);
        // Stored before Option(0) runs, so the comment request and the examination views read this
        // case's id.
        GlobalInformation.cur_Case = tmpCase;
        // Setting the slider to 0 fires no onValueChanged when it is already 0, so Option(0) is
        // called directly to bring the text tab forward in either case.
        CasePanel.Find("InfoPanel/SelectPanel").GetComponent<Slider>().value = 0;
        Option(0);
        CaseProcess(tmpCase);
    }

    private void CaseProcess(Case _case)
    {
        RectTransform complaintText = CasePanel.Find("TitlePanel/InfoPanel/Text") as RectTransform;
        // The complaint text spans the panel width less 300; for example, a 1080-wide panel gives
        // 780.
        complaintText.sizeDelta = new Vector2((CasePanel as RectTransform).rect.width - 300, complaintText.sizeDelta.y);
        complaintText.GetComponent<Text>().text = _case.complaint;
        CasePanel.Find("TitlePanel/StarPanel").GetComponent<Slider>().value = _case.star;
        // The summary holds its line breaks as the four literal characters backslash r backslash
        // n; these become real newlines, and a leading newline is added.
        caseText.GetComponentInChildren<Text>().text = "\n" + _case.summary.Replace("\\r\\n", "\n");
    }

    private void CommentDownload(string id)
    {
        Dictionary<string, string> myHeaderDic = new Dictionary<string, string>();
        myHeaderDic.Add("Authorization", GlobalInformation.G_UserProfile.authorization);
        // Only the first page is requested, with up to 100 comments on it.
        string url = GlobalInformation.MainUrl + CommentListURL + "?case_history_id=" + id + "&page=1&pageSize=100";
        ServerMgr.GetInstance.GetDataFromServer(url, null, myHeaderDic, CommentProcess);
    }

    private bool isGetComment;
    /// <summary>
    /// Three parallel lists with one entry per comment, in reply order, which CommentOptionInit
    /// reads by the same index.
    /// </summary>
    private List<string> nickName = new List<string>();
    private List<string> creatTime = new List<string>();
    private List<string> comment = new List<string>();

    private void CommentProcess(WWW www, params object[] param)
    {
        nickName.Clear();
        creatTime.Clear();
        comment.Clear();
        JSONObject jsonO = JSONObject.Parse(www.text);
        JSONArray jsonArray = jsonO.GetArray("result");
        int num = jsonArray.Length;
        comment.Clear();
        for (int i = 0; i < num; i++)
        {
            string tmpNickName = jsonArray[i].Obj.GetString("nickname");
            // A nickname sent as a JSON number gives null from GetString, so it is read as a
            // number and turned into text instead.
            if (tmpNickName == null)
            {
                tmpNickName = jsonArray[i].Obj.GetNumber("nickname").ToString();
            }
            nickName.Add(tmpNickName);
            creatTime.Add(jsonArray[i].Obj.GetString("created_at"));
            comment.Add(jsonArray[i].Obj.GetString("comment"));
        }
        // Passes the comment count and CommentOptionInit as the item builder, which is called with
        // indexes into the three lists.
        infinitylist.SetData(num, CommentOptionInit);
    }

    private Transform CommentOptionInit(int index)
    {
        // Items come from the pool registered in Initialize, so their scale and rotation are reset
        // before use.
        Transform item = PoolManager.Instance.GetGameObject("CommentPrefab").transform;
        item.localScale = Vector3.one;
        item.localRotation = Quaternion.identity;
        // Backslashes and all spaces are removed from each text, so "a b" shows as "ab"; the time
        // text loses its spaces too.
        item.Find("CommentText").GetComponent<Text>().text = comment[index].Replace("\\", string.Empty).Replace(" ", string.Empty);
        item.Find("Panel/NameText").GetComponent<Text>().text = nickName[index].Replace("\\", string.Empty).Replace(" ", string.Empty);
        item.Find("Panel/DataText").GetComponent<Text>().text = creatTime[index].Replace("\\", string.Empty).Replace(" ", string.Empty);
        return item;
    }

    #region 病情界面

    /// <summary>
    /// 点击开始检查
    /// </summary>
    private void Register()
    {
        // Each GetInstance call creates its view on this GameObject the first time and returns the
        // existing one afterwards. All views are registered before IllnessView is opened with the
        // current case id.
        Facade.Instance.RegisterView(IllnessView.GetInstance(gameObject));
        Facade.Instance.RegisterView(ConditionView.GetInstance(gameObject));
        Facade.Instance.RegisterView(CheckView.GetInstance(gameObject));
        Facade.Instance.RegisterView(AXView.GetInstance(gameObject));
        Facade.Instance.RegisterView(DiagnosisView.GetInstance(gameObject));
        Facade.Instance.RegisterView(TreatmentView.GetInstance(gameObject));
        Facade.Instance.RegisterView(SortAndSearchView.GetInstance(gameObject));
        Facade.Instance.RegisterView(CheckRecordView.GetInstance(gameObject));
        Facade.Instance.RegisterView(AXReportView.GetInstance(gameObject));
        Facade.Instance.RegisterView(CheckResultView.GetInstance(gameObject));
        Facade.Instance.RegisterView(ReportResultView.GetInstance(gameObject));
        Facade.Instance.ExcuteToView(new INotifier("IllnessView", "Open", curId, Name));
    }
    #endregion 病情界面

    #region 分享
    private void ShareCase()
    {
        // Only the case id is sent to ShareCommand, and the panel stays open.
        Facade.Instance.ExcuteToController(new INotifier("ShareCommand", "ShareCase", curId, Name));
    }

    #endregion 分享
}
