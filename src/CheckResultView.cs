/*
 * Shows the result of one examination in a pop-up and keeps every result fetched for the current
 * case. An "Open" message names the examination and its kind. A cached result is shown at once;
 * otherwise the physical or nerve examination endpoint is queried, and ResultProcess caches and
 * shows the reply. The whole cache goes to CheckRecordView on "CheckReport". NervousList and
 * PhysicalList expose which names came from which endpoint.
 */
using Boomlagoon.JSON;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CheckResultView : Mediator
{
    #region 单例

    private static CheckResultView instance;

    public static CheckResultView GetInstance(GameObject _go = null)
    {
        if (instance == null)
        {
            // The first call must pass a GameObject; the component is added to it and the panel is
            // built once.
            instance = _go.AddComponent<CheckResultView>();
            instance.Initialize();
        }
        return instance;
    }

    private void Initialize()
    {
        CheckParts = new Dictionary<string, string>();
        nervousList = new List<string>();
        physicalList = new List<string>();
        Transform _prefab = Resources.Load<Transform>("Prefabs/UI/Panel/CheckResultPanel");
        CheckResultPanel = Instantiate<Transform>(_prefab, GameManager.UIRoot, false);
        thisCan = CheckResultPanel.GetComponent<CanvasGroup>();
        CheckResultPanel.Find("Panel/CloseButton").GetComponent<Button>().onClick.AddListener(ClosePanel);
        titleText = CheckResultPanel.Find("Panel/TitleText").GetComponent<Text>();
        content = CheckResultPanel.Find("Panel/Scroll View/Viewport/Content").GetComponent<Text>();
    }

    #endregion 单例

    #region 继承父类接口

    public override List<string> MsgList
    {
        get
        {
            return new List<string>();
        }
    }

    public List<string> NervousList { get { return nervousList; } }
    public List<string> PhysicalList { get { return physicalList; } }

    public override string Name
    {
        get
        {
            return "CheckResultView";
        }
    }

    public override void Excute(INotifier _inotifier)
    {
        switch (_inotifier.Name)
        {
            case "Open":    //打开病情
                OpenPanel((string)_inotifier.Body);
                break;

            case "Close":  //关闭病情
                ClosePanel();
                break;

            case "Show":    //显示病情
                ShowOrHide(true);
                break;

            case "Hide":   //隐藏病情
                ShowOrHide(false);
                break;

            case "CheckReport":
                CheckReport();
                break;

            case "RemovePanel":
                // The panel is destroyed and the view removed from the Facade by Name.
                Destroy(CheckResultPanel.gameObject);
                Facade.Instance.RemoveView(Name);
                break;
        }
    }

    #endregion 继承父类接口

    #region 模块接口

    private void OpenPanel(string check)
    {
        // The body has the form name$flag, and a flag of "1" selects the nerve examination. For
        // example, "abc$1" asks the nerve endpoint for abc, and "abc$0" asks the physical one. The
        // body must contain a '$'.
        bool isNervous = check.Split(new char[] { '$' })[1].Equals("1");
        string name = check.Split(new char[] { '$' })[0];
        if (CheckParts.ContainsKey(name))
        {
            ShowResult(name, CheckParts[name]);
        }
        else
        {
            OnCheckButtonClick(name, isNervous);
        }
        // Moved to the last sibling so the pop-up draws above the other panels under the same
        // parent.
        CheckResultPanel.SetAsLastSibling();
        ShowOrHide(true);
    }

    private void ClosePanel()
    {
        // Both texts are cleared, so a reopened panel stays blank until ShowResult fills it.
        titleText.text = string.Empty;
        content.text = string.Empty;
        ShowOrHide(false);
    }

    #endregion 模块接口

    #region 模块私有方法

    private void ShowOrHide(bool isShow)
    {
        thisCan.alpha = isShow ? 1 : 0;
        thisCan.blocksRaycasts = isShow;
    }

    private void ShowResult(string title, string value)
    {
        // One exact title string is swapped for another for display; every other title is shown as
        // given.
        titleText.text = title.Equals("肝门直肠") ? "肛门直肠" : title;
        content.text = value;
    }

    #endregion 模块私有方法

    #region 基本信息

    private CanvasGroup thisCan;
    private Transform CheckResultPanel;//基本界面

    private Text content;
    private Text titleText;
    private Dictionary<string, string> CheckParts;
    private List<string> nervousList;
    private List<string> physicalList;
    //体检
    private const string TiJianURL = @"/api/physical_exam/result";

    //神经检查
    private const string ShenJingURL = @"/api/nerve_exam/result";

    #endregion 基本信息

    private void OnCheckButtonClick(String name, bool nervous = false)
    {
        // An empty name sends no request, and the panel still opens with whatever text it holds.
        if (string.IsNullOrEmpty(name)) return;
        string url = string.Empty;
        if (nervous)
        {
            url = GlobalInformation.MainUrl + ShenJingURL + "?history_id=";
        }
        else
        {
            url = GlobalInformation.MainUrl + TiJianURL + "?history_id=";
        }

        // The name is URL-escaped to form the slug. The case id comes from
        // GlobalInformation.cur_Case, which CaseView sets when the case loads.
        string slug = WWW.EscapeURL(name);
        url += GlobalInformation.cur_Case.Id + "&slug=" + slug;
        Dictionary<string, string> myHeaderDic = new Dictionary<string, string>();
        myHeaderDic.Add("Authorization", GlobalInformation.G_UserProfile.authorization);
        // The name and kind ride along as extra parameters, which ResultProcess reads as param[0]
        // and param[1].
        ServerMgr.GetInstance.GetDataFromServer(url, null, myHeaderDic, ResultProcess, null, name, nervous);
    }

    private void ResultProcess(WWW wwwObj, params object[] param)
    {
        string name = (string)param[0];
        bool isNervous = (bool)param[1];

        // Checked again because two requests for the same name can both go out before the first
        // reply is cached; a later reply is then ignored and the cached text is shown.
        if (!CheckParts.ContainsKey(name))
        {
            JSONObject json = JSONObject.Parse(wwwObj.text);
            // Only the first element of the result array is used. Its value has backslashes
            // removed and each "<n>" marker turned into a newline.
            JSONObject firstResult = json.GetArray("result")[0].Obj;
            string resultText = firstResult.GetString("value").Replace("\\", string.Empty).Replace("<n>", "\n");
            CheckParts.Add(name, resultText);
            if (isNervous)
            {
                nervousList.Add(name);
            }
            else
            {
                physicalList.Add(name);
            }
        }
        ShowResult(name, CheckParts[name]);
    }

    private void CheckReport()
    {
        // The dictionary itself is sent, so CheckRecordView reads the same entries this view
        // caches.
        Facade.Instance.ExcuteToView(new INotifier("CheckRecordView", "Open", CheckParts, Name));
    }
}
