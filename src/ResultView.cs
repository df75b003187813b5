/*
 * Shows the score report and the action log of the current level in a panel inside the results
 * panel. Init requests the level log, sending the user's authorization header; the answer's result
 * object supplies a list of log entries and the score fields. Log entries become button rows
 * grouped under section headers, with a new header whenever the event type differs from the
 * previous entry. The score fields fill a ring image and per-section texts. Physical and lab_exam
 * rows open the matching detail view when clicked.
 */
using Boomlagoon.JSON;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ResultView : Mediator
{
    private Transform resultPanel;
    private CanvasGroup thisCan;

    private const string leveldetailURL = "/api/level/log";

    private Transform resultItem;
    private Transform reportItembutton;
    private Transform content;
    private static ResultView instance;
    public ResultView()
    { }
    public override string Name
    {
        get
        {

            return "ResultView";
        }
    }

    public override List<string> MsgList
    {
        get
        {
            return new List<string>();
        }
    }

    //单例创建VIEW
    public static ResultView GetInstance(GameObject _go = null)
    {
        if (instance == null)
        {
            instance = _go.AddComponent<ResultView>();
            //初始化
            instance.Initialize();
        }
        return instance;
    }

    private void Initialize()
    {
        Transform _prefab = Resources.Load<Transform>("Prefabs/UI/Panel/ResultPanel");
        // Like ParsingView, the panel is a child of ResultALLView's resultAllPanel, so that view
        // must exist first and its destruction removes this panel.
        resultPanel = Object.Instantiate(_prefab, ResultALLView.GetInstance(null).resultAllPanel, false);
        thisCan = resultPanel.GetComponent<CanvasGroup>();
        resultItem = Resources.Load<Transform>("Prefabs/UI/Item/resultItem");
        reportItembutton = Resources.Load<Transform>("Prefabs/UI/Item/ReportItem_Button");
        content = resultPanel.Find("BottomPanel/Scroll View/Viewport/Content");
    }

    public override void Excute(INotifier _inotifier)
    {
        switch (_inotifier.Name)
        {
            case "Init":
                // ResultALLView sends Init on every open, and each Init sends a new request.
                InitPanel();
                break;
            case "ShowOrHide":
                ShowOrHide((bool)_inotifier.Body);
                break;
            default:
                break;
        }
    }
    private void ShowOrHide(bool isShow)
    {
        thisCan.alpha = isShow ? 1 : 0;
        thisCan.blocksRaycasts = isShow;
    }
    private void InitPanel()
    {
        Dictionary<string, string> headDic = new Dictionary<string, string>();
        headDic.Add("Authorization", GlobalInformation.G_UserProfile.authorization);
        // For example, level_id 5 gives MainUrl followed by "/api/level/log/5".
        string url = GlobalInformation.MainUrl + leveldetailURL + "/" + GlobalInformation.cur_Case.level_id;
        ServerMgr.GetInstance.GetDataFromServer(url,null,headDic,initInfo);
    }

    private void initInfo(WWW www, params object[] param)
    {
        JSONObject json = JSONObject.Parse(www.text).GetObject("result");
        JSONArray logArray = json.GetArray("list");
        // Rows are built before the scores are filled. The log comes from "list", and the scores
        // come from the same result object.
        LogListInit(logArray);
        ScoreInit(json);
    }

    //初始化分数
    private void ScoreInit(JSONObject resultJson)
    {
        ResultRecordProxy recordProxy = new ResultRecordProxy();
        ResultRecordModel resultModel = recordProxy.InsertResultScore(resultJson);
        Transform scorePanel = resultPanel.Find("TopPanel/ScorePanel");
        // The ring is filled in proportion to the score out of 100; a score of 85 gives a fill of
        // 0.85.
        scorePanel.Find("Image").GetComponent<Image>().fillAmount = resultModel.score/100f;
        // The unit suffix is drawn smaller through a rich-text size tag.
        scorePanel.Find("Text").GetComponent<Text>().text = resultModel.score + "<size=50>分</size>";
        Transform sectionPanel = resultPanel.Find("TopPanel/Panel");
        sectionPanel.Find("AX").GetComponent<Text>().text = "体检(" + resultModel.tigeScore + ")";
        sectionPanel.Find("AXText").GetComponent<Text>().text = "得分：" + resultModel.tigeTotalScore + "分";
        sectionPanel.Find("Dia").GetComponent<Text>().text = "辅检(" + resultModel.fujianScore + ")";
        sectionPanel.Find("DiaText").GetComponent<Text>().text = "得分："+resultModel.fujianTotalScore+"分";
        sectionPanel.Find("Tre").GetComponent<Text>().text = "诊断(" + resultModel.zhenduanScore + ")";
        sectionPanel.Find("TreText").GetComponent<Text>().text ="得分："+resultModel.zhenduanTotalScore+"分";

       
    }
    /// <summary>
    /// 根据返回结果，构建UI模块化item
    /// </summary>
    /// <param name="resultJson"></param>
    private void LogListInit(JSONArray resultJson)
    {
        // Starts empty, so the first entry always gets a header unless its event is empty. Events
        // physical, physical, lab_exam, physical give headers before entries 1, 3 and 4, so one
        // type can appear under two headers when its entries are not contiguous.
        string lastEvent = string.Empty;
        int length = resultJson.Length;
        // The proxy is sized from the array, and the loop below reads that many entries from its
        // model list.
        LevelDetailProxy detailProxy = new LevelDetailProxy(length);
        detailProxy.InsertLevelDetail(resultJson);
        List<LevelDetail> levelDetails=detailProxy.GetModelList();
     

        for (int j = 0; j < length ; j++)
        {
            bool change = false;
            if (!lastEvent.Equals(levelDetails[j]._event))
            {
                lastEvent = levelDetails[j]._event;
                change = true;
              
            }
            AddItemToLogPanel(levelDetails[j], change);
        }
 
    }

    private void AddItemToLogPanel(LevelDetail detail,bool change=false)
    {
        string eventType = detail._event;
        string exam_id = detail.value;
        string exam_name = detail.exam_name;
        UnityEngine.Events.UnityAction action = null;
        int iconIndex = 0;
        string optionName = string.Empty;
        switch (eventType)
        {
            case "physical":
                // Here a type of 2 ends the id with "$1" and any other type with "$0". For
                // example, exam 9 with type 2 opens "9$1".
                string id = exam_id + (detail.type.Equals(2) ? "$1" : "$0");
                action = delegate
                {
                    Facade.Instance.ExcuteToView(new INotifier("CheckResultView", "Open", id, Name));
                };
                iconIndex = 0;
                optionName = "体检";
                break;
            case "lab_exam":
                action = delegate
                {
                    // The exam id is passed through unchanged to the lab report view.
                    Facade.Instance.ExcuteToView(new INotifier("ReportResultView", "Open", exam_id, Name));
                };
                iconIndex = 1;
                optionName = "辅检";
                break;
            case "diagnosis":
                // Diagnosis and treatment rows get a listener that does nothing, unlike the
                // default case, whose null handler adds no listener.
                action = delegate
                {
                 };
                iconIndex = 2;
                optionName = "诊断";
                break;
            case "treatment":
                action = delegate
                {
                };
                iconIndex = 3;
                optionName = "治疗";
                break;
            // An unknown event type keeps iconIndex 0 and an empty header name, and its row has no
            // handler.
            default:
                break;
        }
        if (change)
        {
            // The header icon index and label come from the case chosen above.
            Object.Instantiate(resultItem, content, false).GetComponent<ResultItemOption>().Option(iconIndex,optionName);
        }
        LogInfoHandle(exam_id, exam_name, 10, action);
    }

    private void LogInfoHandle(string exam_id, string exam_name, int _maxLength, UnityEngine.Events.UnityAction _action)
    {
        Transform item;
        // This one exam name is replaced before display, but the truncation below starts again
        // from the original name, so the replacement is lost when the name is longer than _maxLength.
        string displayName = exam_name.Equals("肝门直肠")?"肛门直肠":exam_name;
        // For example, with a limit of 10, a 15-character name shows its first 10 characters
        // followed by "...", and a 10-character name is kept whole.
        if (exam_name.Length > _maxLength)
        {
            displayName = exam_name.Substring(0, _maxLength) + "...";
        }
        item = Object.Instantiate(reportItembutton, content, false);
        Button button = item.GetComponentInChildren<Button>();
        // Renaming the button to the exam id lets the row be found by that id in the hierarchy.
        button.name = exam_id;
        button.GetComponentInChildren<Text>().text = displayName;
        if (_action != null)
            button.onClick.AddListener(_action);
    }
}
