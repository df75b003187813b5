/*
 * Lets the user rate a case with a star slider and a text comment, and posts the rating to the
 * server. A single instance is built on first use: Initialize creates the panel under
 * ResultALLView's result panel and wires the submit button. Excute handles only "ShowOrHide",
 * which toggles the panel and forwards the same flag to SortAndSearchView. A submit with a comment
 * of at least 10 characters posts it with the current case and level ids, and success reveals the
 * OverPanel. A short comment or a failed request sends a message to WarningView through
 * ErrorCallBack.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class EvaluateView : Mediator {

    #region ConstURL
    /// <summary>
    /// 提交评价参数:
    ///case_history_id：病例ID
    ///level_id：关卡ID
    ///star：评价星级（1-5）
    ///comment：评价内容
    /// </summary>
    private const string CaseHistory_EvaluateURL = "/api/case_history/comment";

    #endregion
    private Transform evaluatePanel;
    private CanvasGroup thisCan;

    private Slider starSlider;
    private InputField inputFiled;
    private Button submitBtn;

    private CanvasGroup OverPanelCanG;


    private static EvaluateView instance;
    public override string Name
    {
        get { return "EvaluateView"; }
    }

    public override List<string> MsgList
    {
        get { return new List<string>(); }
    }

    /// <summary>
    /// Lazy singleton: the first call adds the component to _go and builds the panel, and later
    /// calls return that instance and ignore _go, so _go matters only on the first call.
    /// </summary>
    public static EvaluateView GetInstance(GameObject _go = null)
    {
        if (instance == null)
        {
            instance = _go.AddComponent<EvaluateView>();
            instance.Initialize();
        }
        return instance;


    }
    private void Initialize()
    {


        Transform evaluatePanelMould = Resources.Load<Transform>("Prefabs/UI/Panel/EvaluatePanel");
        // Parenting needs ResultALLView's panel, so ResultALLView.GetInstance() is called here;
        // false keeps the prefab's local layout instead of its world position.
        evaluatePanel = GameObject.Instantiate(evaluatePanelMould, ResultALLView.GetInstance().resultAllPanel, false);

        thisCan = evaluatePanel.GetComponent<CanvasGroup>();

        starSlider = evaluatePanel.Find("StarPanel").GetComponent<Slider>();
        inputFiled = evaluatePanel.Find("InputField").GetComponent<InputField>();
        submitBtn = evaluatePanel.Find("SubButton").GetComponent<Button>();
        submitBtn.onClick.AddListener(EvaluateSubmit);

        OverPanelCanG = evaluatePanel.Find("OverPanel").GetComponent<CanvasGroup>();

    }

    /// <summary>
    /// Any other notifier name is ignored; Body must be a bool, or the cast throws
    /// InvalidCastException.
    /// </summary>
    public override void Excute(INotifier _inotifier)
    {
        switch (_inotifier.Name)
        {
            case "ShowOrHide":
                ShowOrHide((bool)_inotifier.Body);
                break;

        }
    }
    private void ShowOrHide(bool isShow)
    {
        thisCan.alpha = isShow ? 1 : 0;
        thisCan.blocksRaycasts = isShow;
        // SortAndSearchView is shown or hidden together with this panel, with the same flag.
        Facade.Instance.ExcuteToView(new INotifier("SortAndSearchView", "ShowOrHide", isShow, Name));
    }

    /// <summary>
    /// 提交评价内容
    /// </summary>
    private void EvaluateSubmit()
    {        
        // The slider's float value goes out as text, so a value of 4 is sent as "4".
        string star = starSlider.value.ToString();
        string comment = inputFiled.text;

        //文字不少于10个字才提交，否则提示不符合字数限制
        if (comment.Length >= 10)
        {

            Dictionary<string, string> head = new Dictionary<string, string>();
            head.Add("Authorization", GlobalInformation.G_UserProfile.authorization);

            Dictionary<string, string> form = new Dictionary<string, string>();
            // The ids come from GlobalInformation.cur_Case, so a case must be current before the
            // button is pressed.
            form.Add("case_history_id", GlobalInformation.cur_Case.Id);
            form.Add("level_id", GlobalInformation.cur_Case.level_id);
            form.Add("star", star);
            form.Add("comment", comment);

            string tempURL = GlobalInformation.MainUrl + CaseHistory_EvaluateURL;
            // ErrorCallBack is used for both a failed request and a short comment; a failed
            // request shows its own error rather than the word-count warning.
            ServerMgr.GetInstance.GetDataFromServer(tempURL, form, head, initInfo, ErrorCallBack);

        }
        else
        {
            // A null www is what makes ErrorCallBack show the word-count warning instead of a
            // server error.
            ErrorCallBack(null, null);
        }

    }
    /// <summary>
    /// On success only the OverPanel is revealed; the rating panel itself is left as it is.
    /// </summary>
    private void initInfo(WWW www, params object[] param)
    {
        ResetPanel(true);

    }
    private void ErrorCallBack(WWW www, params object[] param)
    {
        // For example, a request whose error is null shows the response text.
        WindowInfo windowInfo = new WindowInfo(www == null ? "不符合规定字数限制" : www.error ?? www.text);
        INotifier notify = new INotifier("WarningView", "ShowWarningView", windowInfo, Name);
        Facade.Instance.ExcuteToView(notify);
    }
    #region Function
    private void ResetPanel(bool isShow)
    {
        OverPanelCanG.alpha = isShow ? 1 : 0;
        OverPanelCanG.blocksRaycasts = isShow;
    }
    #endregion
}
