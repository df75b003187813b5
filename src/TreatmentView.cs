/*
 * Runs a treatment panel as a single shared mediator component and reacts to "TreatmentSubmit" and
 * "ShowOrHide" messages. Showing the panel also shows the SortAndSearchView and gives it a
 * medicines query to load. Submitting sends the form fields to the server with the user's
 * authorization header. When the response arrives, the returned level_id is stored on the current
 * case, the result views are registered, and ResultALLView is told to open. The first call to
 * GetInstance must pass a GameObject.
 */
using Boomlagoon.JSON;
using System.Collections.Generic;
using UnityEngine;

public class TreatmentView : Mediator
{
    private Transform treatmentPanel;
    private CanvasGroup thisCan;
    const string submitURL = "/api/case_history/upload";

    private static TreatmentView instance;
    public override List<string> MsgList
    {
        get
        {
            return new List<string>() { };
        }
    }

    public override string Name
    {
        get
        {
            return this.GetType().Name;
        }
    }

    /// <summary>
    /// The first call adds the component to _go and builds the panel. Later calls ignore _go and
    /// return the same instance.
    /// </summary>
    public static TreatmentView GetInstance(GameObject _go = null)
    {
        if (instance == null)
        {
            instance = _go.AddComponent<TreatmentView>();
            instance.Initialize();
        }
        return instance;
    }

    private void Initialize()
    {
        Transform _prefab = Resources.Load<Transform>("Prefabs/UI/Panel/TreatmentPanel");
        // The panel is parented under IllnessView's panel, so IllnessView must be able to create
        // its instance first. Passing false keeps the prefab's local layout instead of its world
        // position.
        treatmentPanel = Instantiate(_prefab, IllnessView.GetInstance().illnessPanel, false);
        thisCan = treatmentPanel.GetComponent<CanvasGroup>();
    }

    public override void Excute(INotifier _inotifier)
    {
        switch (_inotifier.Name)
        {
            case "TreatmentSubmit":
                // Body must be a string dictionary of form fields, or the cast throws
                // InvalidCastException.
                TreatmentSubmit((Dictionary<string,string>)_inotifier.Body);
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
        if (isShow)
        {
            // The search view reloads its query each time the panel is shown.
            ResetPanel();
        }
        thisCan.alpha = isShow ? 1 : 0;
        thisCan.blocksRaycasts = isShow;
        // The search view is shown or hidden together with this panel, and this view's Name is
        // passed as the sender.
        Facade.Instance.ExcuteToView(new INotifier("SortAndSearchView", "ShowOrHide", isShow, Name));
    }
    private void ResetPanel()
    {
        // The query asks for id, drug_id, name and is_lower from diag_3d_medicines where level =
        // 1. The clo, operation and value arrays line up by index, one entry per condition.
        TableData _data = new TableData();
        _data.tableName = "diag_3d_medicines";
        _data.items = new string[] { "id", "drug_id", "name", "is_lower" };
        _data.clo = new string[] { "level" };
        _data.operation = new string[] { "=" };
        _data.value = new string[] { "1" };
        _data.orderByItem = string.Empty;
        _data.groupId = string.Empty;
        _data.andOR = string.Empty;
        _data.combined = false;
        Facade.Instance.ExcuteToView(new INotifier("SortAndSearchView", "DataLoad", _data, Name));
    }
    private void TreatmentSubmit(Dictionary<string, string> data)
    {
        Dictionary<string, string> _head = new Dictionary<string, string>();
        _head.Add("Authorization", GlobalInformation.G_UserProfile.authorization);
        string _url = GlobalInformation.MainUrl + submitURL;
        // initInfo runs as the callback when the server response arrives.
        ServerMgr.GetInstance.GetDataFromServer(_url, data, _head, initInfo);
    }
    private void initInfo(WWW www, params object[] param)
    {
        // The response text must hold a "result" object with a "level_id" string.
        GlobalInformation.cur_Case.level_id = JSONObject.Parse(www.text).GetObject("result").GetString("level_id");
        // Registering here, before the "Open" message, makes sure ResultALLView exists when it is
        // told to open.
        Register();
        Facade.Instance.ExcuteToView(new INotifier("ResultALLView", "Open", string.Empty, Name));
    }

    private void Register()
    {
        // Every result view is created as a component on this same GameObject.
        Facade.Instance.RegisterView(ResultALLView.GetInstance(this.gameObject));
        Facade.Instance.RegisterView(ResultView.GetInstance(this.gameObject));
        Facade.Instance.RegisterView(ParsingView.GetInstance(this.gameObject));
        Facade.Instance.RegisterView(EvaluateView.GetInstance(this.gameObject));
        Facade.Instance.RegisterView(CheckResultView.GetInstance(this.gameObject));
        Facade.Instance.RegisterView(ReportResultView.GetInstance(this.gameObject));
    }
}
