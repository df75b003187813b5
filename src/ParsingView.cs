/*
 * Builds the answer-explanation list inside the shared results panel. The first show fetches the
 * explanation for the current case, sending the user's authorization header, and the parsed result
 * fills one scrollable list. Each of the four sections (physical, lab_exam, diagnosis, treatment)
 * adds a header row only when its array is non-empty, then one button row per entry. Physical and
 * lab entries get click handlers that post an Open notice carrying the entry id to a detail view;
 * diagnosis and treatment rows get none. Each section is parsed in its own try block, so a missing
 * or malformed section is logged and the later sections still fill.
 */
using Boomlagoon.JSON;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ParsingView : Mediator
{
    private Transform parsingPanel;

    private Transform resultItem;
    private Transform reportItembutton;
    private CanvasGroup thisCan;
    private Transform content;

    private const string propsExplanationURL = "/api/props/explanation";
    /// <summary>
    /// Set by the first handled response. It gates both the request in ShowOrHide and the early
    /// return in initInfo, so FillData runs at most once per instance.
    /// </summary>
    public bool isInit = false;
    private static ParsingView instance;
    public ParsingView()
    { }
    public override string Name
    {
        get
        {

            return "ParsingView";
        }
    }

    public override List<string> MsgList
    {
        get
        {
            return new List<string>();
        }
    }

    /// <summary>
    /// Returns the single instance, creating it on the first call by adding the component to _go
    /// and building its panel. _go is read only on that first call, so later callers pass nothing.
    /// </summary>
    public static ParsingView GetInstance(GameObject _go=null)
    {
        if (instance==null)
        {
            instance = _go.AddComponent<ParsingView>();
            instance.Initialize();
        }
        return instance;
    }

    private void Initialize()
    {
        Transform _prefab = Resources.Load<Transform>("Prefabs/UI/Panel/ParsingPanel");

        resultItem = Resources.Load<Transform>("Prefabs/UI/Item/resultItem");
        reportItembutton = Resources.Load<Transform>("Prefabs/UI/Item/ReportItem_Button");
        // The panel is made a child of ResultALLView's resultAllPanel, so that view must already
        // exist when this runs, and destroying its panel also destroys this one.
        parsingPanel = Object.Instantiate(_prefab, ResultALLView.GetInstance(null).resultAllPanel, false);
        thisCan = parsingPanel.GetComponent<CanvasGroup>();
        // Every header and button row in FillData and LogInfoHandle is appended under this
        // transform.
        content = parsingPanel.Find("Scroll View/Viewport/Content");
    }

    public override void Excute(INotifier _inotifier)
    {
        switch (_inotifier.Name)
        {
            case "ShowOrHide":
                // The body must be a bool; any other type makes the cast throw.
                ShowOrHide((bool)_inotifier.Body);
                break;
            default:
                break;
        }
    }
    private void ShowOrHide(bool isShow)
    {
        // The download runs only on the first show; isInit is set when the response arrives, so
        // showing again before then sends a second request, whose answer initInfo skips.
        if (isShow&&!isInit)
        {
            DownloadParsing();
        }
        thisCan.alpha = isShow ? 1 : 0;
        thisCan.blocksRaycasts =isShow;
        // The sort-and-search view follows this tab's visibility, with the same flag.
        Facade.Instance.ExcuteToView(new INotifier("SortAndSearchView", "ShowOrHide", isShow, Name));
    }

    private void DownloadParsing()
    {
        Dictionary<string, string> headDic = new Dictionary<string, string>();
        headDic.Add("Authorization", GlobalInformation.G_UserProfile.authorization);
        // For example, a case Id of 42 gives MainUrl followed by "/api/props/explanation/42".
        string URL = GlobalInformation.MainUrl + propsExplanationURL + "/" + GlobalInformation.cur_Case.Id;
        ServerMgr.GetInstance.GetDataFromServer(URL,null,headDic,initInfo);
    }

    private void initInfo(WWW www, params object[] param)
    {
        if (isInit)
        {
            return;
        }
        isInit = true;
        // Only the top-level "result" object is used; its arrays are read by section name in
        // FillData.
        JSONObject json = JSONObject.Parse(www.text).GetObject("result");
        FillData(json);
    }
    private void FillData(JSONObject resultJson)
    {
        // One variable is reused for every row's handler. Each delegate still opens its own entry
        // because it captures id, which is declared fresh inside each loop iteration.
        UnityEngine.Events.UnityAction action = null;
        //身体检查
        try
        {
            JSONArray jsonArray = resultJson.GetArray("physical");
            if (jsonArray.Length>0)
            {
                Object.Instantiate(resultItem, content, false).GetComponent<ResultItemOption>().Option(0,"体检");
            }
            foreach (var item in jsonArray)
            {
                string examName = item.Obj.GetString("name");
                string id = item.Obj.GetString("slug");
                // A type of 1 ends the id with "$0" and any other type with "$1". For example,
                // slug "abc" with type 1 becomes "abc$0", and with type 2 becomes "abc$1".
                bool isNervous = item.Obj.GetNumber("type").Equals(1)?false:true;
                if (isNervous)
                {
                    id += isNervous ? "$1" : "$0";
                }else
                {
                    id += isNervous ? "$1" : "$0";
                }
                action = delegate
                {
                    Facade.Instance.ExcuteToView(new INotifier("CheckResultView", "Open", id, Name));
                };
                // Names are cut to 10 characters before display.
                LogInfoHandle(id, examName, 10, action);
            }
        }
        catch (System.Exception e)
        {
            GlobalMethods.Debug_LogError(e.Message);
        }
        //实验室数据
        try
        {
            JSONArray jsonArray = resultJson.GetArray("lab_exam");
            if (jsonArray.Length > 0)
            {
                // Header icon index 1 marks the lab section; the index follows section order 0 to
                // 3.
                Object.Instantiate(resultItem, content, false).GetComponent<ResultItemOption>().Option(1,"辅检");
            }
            foreach (var item in jsonArray)
            {
                string id = item.Obj.GetString("id");
                action = delegate
                {
                    Facade.Instance.ExcuteToView(new INotifier("ReportResultView", "Open", id, Name));
                };
                LogInfoHandle(id, item.Obj.GetString("name"), 10, action);
            }
        }
        catch (System.Exception e)
        {
            GlobalMethods.Debug_LogError(e.Message);
        }
        //诊断
        try
        {
            // Reset so diagnosis rows are built with a null handler, which LogInfoHandle skips,
            // leaving these buttons without a click listener.
            action = null;
            JSONArray jsonArray = resultJson.GetArray("diagnosis");
            if (jsonArray.Length > 0)
            {
                Object.Instantiate(resultItem, content, false).GetComponent<ResultItemOption>().Option(2,"诊断");
            }
            foreach (var item in jsonArray)
            {
                LogInfoHandle(item.Obj.GetString("id"), item.Obj.GetString("name"), 10, action);
            }
        }
        catch (System.Exception e)
        {
            GlobalMethods.Debug_LogError(e.Message);
        }
        //治疗
        try
        {
            // Same as diagnosis: treatment rows get no click listener.
            action = null;
            JSONArray jsonArray = resultJson.GetArray("treatment");
            if (jsonArray.Length > 0)
            {
                Object.Instantiate(resultItem, content, false).GetComponent<ResultItemOption>().Option(3, "治疗");
            }
            foreach (var item in jsonArray)
            {
                LogInfoHandle(item.Obj.GetString("id"), item.Obj.GetString("name"), 10, action);
            }
        }
        catch (System.Exception e)
        {
            GlobalMethods.Debug_LogError(e.Message);
        }
    }
    /// <summary>
    /// Names longer than _maxLength characters are cut and get an ellipsis; for example, with 10 a
    /// 12-character name shows its first 10 characters followed by "...". The button's GameObject
    /// is renamed to the exam id.
    /// </summary>
    private void LogInfoHandle(string exam_id, string exam_name, int _maxLength, UnityEngine.Events.UnityAction _action)
    {
        Transform item;
        string displayName=exam_name;
        if (exam_name.Length>_maxLength)
        {
            displayName = exam_name.Substring(0, _maxLength) + "...";
        }
        item = Object.Instantiate(reportItembutton, content, false);
        Button button = item.GetComponentInChildren<Button>();
        // Renaming the button to the id lets the row be found by its exam id in the hierarchy.
        button.name = exam_id;
        button.GetComponentInChildren<Text>().text = displayName;
        if (_action != null)
            button.onClick.AddListener(_action);
    }
}
