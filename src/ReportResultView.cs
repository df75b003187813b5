/*
 * Shows lab exam results in a standalone panel under the UI root. Every downloaded result is
 * cached in downData by exam id, so reopening an exam fills from the cache without a new request.
 * Open either fills at once from the cache or requests the result for the current case and that
 * id. InitList then caches the answer and fills the panel only if that id is still awaited.
 * Closing hides the panel and destroys every row. DataFill draws either a numbered table, built
 * from an array or from a single table object, or a block of text.
 */
using Boomlagoon.JSON;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ReportResultView : Mediator
{
    private Transform reportResultPanel;
    private CanvasGroup thisCan;

    private const string labURL = "/api/lab_exam/result";

    /// <summary>
    /// Result objects keyed by exam id. Entries are added or replaced in InitList and never removed
    /// in this class.
    /// </summary>
    private Dictionary<string, JSONObject> downData=null;

    private static ReportResultView instance;
    private Transform content;
    private Transform resultListItem;
    private Transform resultTextItem;
    private Text titleText;
    // The uncached id the open panel waits for; only its answer is filled in.
    private string waitingID;
    public ReportResultView()
    { }
    //单例创建VIEW
    public static ReportResultView GetInstance(GameObject _go = null)
    {
        if (instance == null)
        {
            instance = _go.AddComponent<ReportResultView>();
            //初始化
            instance.Initialize();
        }
        return instance;
    }

    public override List<string> MsgList
    {
        get
        {
            return new List<string>();
        }
    }

    public override string Name
    {
        get
        {
            return "ReportResultView";
        }
    }

    private void Initialize()
    {
        Transform panel = Resources.Load<Transform>("Prefabs/UI/Panel/ReportResultPanel");
        downData = new Dictionary<string, JSONObject>();
        // Parented to the UI root rather than the results panel, so it can sit above the results
        // screen and outlives its destruction.
        reportResultPanel = UnityEngine.Object.Instantiate(panel, GameManager.UIRoot, false);
        thisCan = reportResultPanel.GetComponent<CanvasGroup>();
        resultListItem = Resources.Load<Transform>("Prefabs/UI/Item/ListResult_Item");
        resultTextItem = Resources.Load<Transform>("Prefabs/UI/Item/TextResult_item");
        titleText = reportResultPanel.Find("TitlePanel/Text").GetComponent<Text>();
        // The close button takes the same path as a "Close" notice.
        reportResultPanel.Find("TitlePanel/CloseButton").GetComponent<Button>().onClick.AddListener(ClosePanel);
        content= reportResultPanel.Find("ListPanel/ScrollRect/LayoutGroup");
    }

    public override void Excute(INotifier _inotifier)
    {
        switch (_inotifier.Name)
        {
            case "Open":
                // The body must be the exam id string.
                OpenPanel((string)_inotifier.Body);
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
            // Destroys the panel GameObject and unregisters the view by name.
            case "RemovePanel":
                UnityEngine.Object.Destroy(reportResultPanel.gameObject);
                Facade.Instance.RemoveView(Name);
                break;
            default:
                break;
        }
    }
    private void OpenPanel(string checkID)
    {
        if (downData.ContainsKey(checkID))
        {
            // A cached id fills synchronously, before the panel is shown below.
            DataFill(downData[checkID], checkID);
        }else
        {
            waitingID = checkID;
            // The panel is shown empty at once and filled when the answer for waitingID arrives.
            ReportResultInit(checkID);
        }
        Facade.Instance.ExcuteToController(new INotifier("UICommand", "AddView", this.Name, this.Name));
        ShowOrHide(true);
    }

   
    private void ClosePanel()
    {
        Facade.Instance.ExcuteToController(new INotifier("UICommand", "RemoveView", this.Name, this.Name));
        ShowOrHide(false);
        // Clearing the awaited id means a response that arrives after closing only updates the
        // cache and draws nothing.
        waitingID = null;
        ListClear();
    }
    private void ShowOrHide(bool isShow)
    {
        thisCan.alpha = isShow ? 1 : 0;
        thisCan.blocksRaycasts = isShow;
    }
    private void ReportResultInit(string checkID)
    {
        Dictionary<string, string> headDic = new Dictionary<string, string>();
        headDic.Add("Authorization", GlobalInformation.G_UserProfile.authorization);
        // For example, case Id 7 and exam id 12 give MainUrl +
        // "/api/lab_exam/result?history_id=7&lab_exam_id=12".
        string URL = GlobalInformation.MainUrl + labURL + "?history_id=" + GlobalInformation.cur_Case.Id + "&lab_exam_id=" + checkID;
        // The id travels with the request because InitList reads it back as param[0] to know which
        // exam the answer belongs to.
        ServerMgr.GetInstance.GetDataFromServer(URL, null, headDic, InitList,null,checkID);

    }
    private void InitList(WWW www,params object[] param)
    {
        JSONObject json = JSONObject.Parse(www.text).GetObject("result");
        string id = (string)param[0];
        // A second request for the same id may return after the first, so the cache entry is set,
        // not added; an answer the panel no longer waits for is only cached.
        downData[id] = json;
        if (id == waitingID)
        {
            waitingID = null;
            DataFill(json, id);
        }
    }

    /// <summary>
    /// The entry under key id is either an array of rows or an object whose data_type selects the
    /// layout. Rows are appended after whatever content already holds; only ListClear removes them.
    /// </summary>
    public void DataFill(JSONObject _JSONObject,string id)
    {

        if (_JSONObject[id].Type == JSONValueType.Array)
        {
            // The header row uses the same five-column row prefab as the data rows.
            TextFill("序列","项目名称","检查结果","单位","参考范围");
            JSONArray jsonArray = _JSONObject[id].Array;
            int length = jsonArray.Length;
            // The title comes from the first row; an empty array leaves only the header row.
            if (length > 0)
                titleText.text = jsonArray[0].Obj.GetString("name");
            for (int i = 0; i < length; i++)
            {
                string number = (i + 1).ToString();
                string name = jsonArray[i].Obj.GetString("lab_exam_name");
                if (name != null)
                {
                    // Backslashes and spaces are stripped from each text; for example "12 .5"
                    // becomes "12.5".
                    name = name.Replace("\\", string.Empty).Replace(" ", string.Empty);
                }
                // The value is read as a generic JSON value and turned into text, so both numeric
                // and string values display. Quote characters are removed from that text.
                string result= jsonArray[i].Obj.GetValue("value").ToString();
                if (result!=null)
                {
                    result = result.Replace("\\", string.Empty).Replace(" ", string.Empty).Replace("\"",string.Empty);
                }
                string unit = jsonArray[i].Obj.GetString("unit");
                if (unit!=null)
                {
                    unit = unit.Replace("\\", string.Empty).Replace(" ", string.Empty).Replace("\"", string.Empty);
                }
                string range= jsonArray[i].Obj.GetString("standard_value");
                if (range != null)
                {
                    range = range.Replace("\\", string.Empty).Replace(" ", string.Empty).Replace("\"", string.Empty);
                }
                // Rows are numbered from 1 in array order.
                TextFill(number,name, result, unit, range);
            }
        }
        else
        {
            // An unknown data_type draws nothing and leaves the title as it was.
            switch (_JSONObject[id].Obj.GetString("data_type"))
            {
                case "table":
                    TextFill("序列", "项目名称", "检查结果", "单位", "参考范围");
                    string name = _JSONObject[id].Obj.GetString("name").Replace("\\", string.Empty).Replace(" ", string.Empty);
                    titleText.text = name;
                    string result = _JSONObject[id].Obj.GetValue("value").ToString().Replace("\\", string.Empty).Replace(" ", string.Empty).Replace("\"", string.Empty);
                    string unit = _JSONObject[id].Obj.GetString("unit");
                    if (unit!=null)
                    {
                        unit = unit.Replace("\\", string.Empty).Replace(" ", string.Empty).Replace("\"", string.Empty);
                    }
                    string range= _JSONObject[id].Obj.GetString("standard_value");
                    if (range!=null)
                    {
                        range = range.Replace("\\", string.Empty).Replace(" ", string.Empty).Replace("\"", string.Empty);
                    }
                    // A single-row table is numbered "1", as in the array branch.
                    TextFill("1", name,result,unit,range);
                    break;
                case "text":
                    titleText.text = _JSONObject[id].Obj.GetString("name");
                    Transform textItem= UnityEngine.Object.Instantiate<Transform>(resultTextItem, content, false);
                    // Backslashes and spaces are removed, each "<n>" marker becomes a line break,
                    // and a leading newline is added before the text.
                    textItem.GetComponent<Text>().text = "\n" + _JSONObject[id].Obj.GetValue("value").ToString().Replace("\\", string.Empty).Replace(" ", string.Empty).Replace("<n>","\n");
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Adds one row. Any part left null keeps whatever text the row prefab already has in that
    /// cell.
    /// </summary>
    private void TextFill(string number,string name=null, string result = null, string unit = null, string range = null)
    {
        Transform row = UnityEngine.Object.Instantiate<Transform>(resultListItem, content, false);
        row.Find("Number").GetComponent<Text>().text = number;
        if (name != null)
        {
            row.transform.Find("Name/Text").GetComponent<Text>().text = name;
        }
        if (result != null)
        {
            row.transform.Find("Result").GetComponent<Text>().text = result;
        } 
        if (unit != null)
        {
            row.transform.Find("Unit/Text").GetComponent<Text>().text = unit;
        }
        if (range != null)
        {
            row.transform.Find("Range").GetComponent<Text>().text = range;
        }
    }

    private void ListClear()
    {
        titleText.text = string.Empty;
        int itemCount = content.childCount;
        // The loop walks from the last child down. Destroy takes effect at the end of the frame,
        // so the children stay in place while it runs.
        for (int i = itemCount - 1; i >= 0; i--)
        {
            UnityEngine.Object.Destroy(content.GetChild(i).gameObject);
        }
    }
}
