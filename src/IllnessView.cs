/*
 * Hosts a case's tabbed screen, where five toggles each switch one sub-view (ConditionView,
 * CheckView, AXView, DiagnosisView, TreatmentView) by sending it ShowOrHide with the toggle's
 * value. Each toggle change also sets the title and rebinds the shared record button. Open selects
 * the condition tab, registers the view with UICommand and shows the panel. The close button asks
 * for confirmation through WarningView. ClosePanel unregisters and hides the view, then Refresh
 * destroys the panel, removes the sub-views and tells the report views to drop their panels.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class IllnessView : Mediator
{
    [HideInInspector]
    public Transform illnessPanel;
    private CanvasGroup thisCan;
    private Text titleText;
    private Text RecordText;
    private Button RecordButton;

    private Toggle ConditionToggle;
    #region Instance
    private static IllnessView instance;
    #endregion
    public override List<string> MsgList
    {
        get { return new List<string>(); }
    }

    public override string Name
    {
        get
        {
            return "IllnessView";
        }
    }
    /// <summary>
    /// Lazy singleton: only the first call uses _go, adding the component to it and building the
    /// panel.
    /// </summary>
    public static IllnessView GetInstance(GameObject _go = null)
    {
        if (instance == null)
        {
            instance = _go.AddComponent<IllnessView>();
            instance.Initialize();
        }
        return instance;
    }


    private void Initialize()
    {
        Transform illnessMould = Resources.Load<Transform>("Prefabs/UI/Panel/IllnessPanel");
        illnessPanel = GameObject.Instantiate(illnessMould, GameManager.UIRoot, false);

        thisCan = illnessPanel.GetComponent<CanvasGroup>();
        Button closeButton = illnessPanel.Find("TitlePanel/CloseButton").GetComponent<Button>();
        // The close button does not close directly; it routes through a confirmation window from
        // WarningView, handing ClosePanel over in the action array.
        closeButton.onClick.AddListener(() =>
        {      
          UnityEngine.Events.UnityAction [] action = new UnityEngine.Events.UnityAction[] {ClosePanel };
          WindowInfo warningWindow = new WindowInfo("病例未完成，确定要离开？",action,null,true);
          INotifier notice=new INotifier("WarningView","ShowWarningView",warningWindow,Name);
          Facade.Instance.ExcuteToView(notice);
        });

        RecordButton = illnessPanel.Find("TitlePanel/RecordButton").GetComponent<Button>();
        // RecordText is the first Text under the record button, and OnValueChange rewrites it on
        // every tab change.
        RecordText = RecordButton.transform.GetComponentInChildren<Text>();
        titleText = illnessPanel.Find("TitlePanel/Text").GetComponent<Text>();


        ConditionToggle = illnessPanel.Find("TottleGroup/ConditionToggle").GetComponent<Toggle>();
        ConditionToggle.onValueChanged.AddListener((bool value) =>
        {
            // A tab that is on cannot be clicked off by the user; when its value turns false it
            // becomes interactable again. The other four toggles below follow the same pattern.
            ConditionToggle.interactable = !value;
            // Both the off and the on change are forwarded, so the view of the tab being left gets
            // false and the new one gets true.
            OnValueChange(value, "ConditionView");
        });
        Toggle CheckToggle = illnessPanel.Find("TottleGroup/CheckToggle").GetComponent<Toggle>();
        CheckToggle.onValueChanged.AddListener((bool value) =>
        {
            CheckToggle.interactable = !value;
            OnValueChange(value, "CheckView");
        });
        Toggle AXToggle = illnessPanel.Find("TottleGroup/AXToggle").GetComponent<Toggle>();
        AXToggle.onValueChanged.AddListener((bool value) =>
        {
            AXToggle.interactable = !value;
            OnValueChange(value, "AXView");
        });
        Toggle DiagnosisToggle = illnessPanel.Find("TottleGroup/DiagnosisToggle").GetComponent<Toggle>();
        DiagnosisToggle.onValueChanged.AddListener((bool value) =>
        {
            DiagnosisToggle.interactable = !value;
            OnValueChange(value, "DiagnosisView");
        });
        Toggle TreatmentToggle = illnessPanel.Find("TottleGroup/TreatmentToggle").GetComponent<Toggle>();
        TreatmentToggle.onValueChanged.AddListener((bool value) =>
        {
            TreatmentToggle.interactable = !value;
            OnValueChange(value, "TreatmentView");
        });

    }


    public override void Excute(INotifier _inotifier)
    {
        switch (_inotifier.Name)
        {
            case "Open":
                // Body must be a string, or the cast throws.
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
        }
    }

    private void ShowOrHide(bool isShow)
    {
        thisCan.alpha = isShow ? 1 : 0;
        thisCan.blocksRaycasts = isShow;
    }

    /// <summary>
    /// Unregistering and hiding come before Refresh, which destroys the panel those steps refer to.
    /// </summary>
    private void ClosePanel()
    {
        Facade.Instance.ExcuteToController(new INotifier("UICommand", "RemoveView", Name,Name));
        ShowOrHide(false);
        Refresh();


    }

    private void OpenPanel(string id)
    {
        // Toggle.OnSubmit flips the toggle only when it is active and interactable: if the
        // condition tab is off, it turns on and its listener shows ConditionView; if it is already
        // on, it is not interactable and nothing changes.
        ConditionToggle.OnSubmit(null);
        Facade.Instance.ExcuteToController(new INotifier("UICommand", "AddView", Name, Name));
        ShowOrHide(true);

    }

    private void OnValueChange(bool check, string name)//check status 
    {
        string titleString = string.Empty;

        // The text and listeners are cleared on every change, so only the current tab's action
        // stays bound; tabs with no record action leave the button blank.
        RecordText.text = string.Empty;
        RecordButton.onClick.RemoveAllListeners();
        switch (name)
        {
            case "ConditionView":
                titleString = "病情";
                break;
            case "CheckView":
                titleString = "体检";
                RecordText.text = "查看记录";
                // In the Check tab, the button sends CheckReport to CheckResultView.
                RecordButton.onClick.AddListener(()=>{ Facade.Instance.ExcuteToView(new INotifier("CheckResultView", "CheckReport" ,null, Name)); });
                break;
            case "AXView":
                RecordText.text = "查看报告";
                titleString = "辅检";
                // In the AX tab, the button opens AXReportView with an empty parameter dictionary.
                RecordButton.onClick.AddListener(() => { Facade.Instance.ExcuteToView(new INotifier("AXReportView", "Open", new Dictionary<string,string>(), Name)); });
                break;
            case "DiagnosisView":
                titleString = "诊断";
                break;
            case "TreatmentView":
                titleString = "治疗";
                break;
            default:
                break;
        }
        titleText.text = titleString;
        // The tab's name doubles as the name of the view that receives the flag.
        Facade.Instance.ExcuteToView(new INotifier(name, "ShowOrHide",check, Name));
    }
    #region Refresh
    /// <summary>
    /// Tears down the whole case screen: the panel object, this view, the five tab views and
    /// SortAndSearchView are removed, and the two report views are told to remove their panels.
    /// </summary>
    private void Refresh()
    {
        Destroy(illnessPanel.gameObject);
        Facade.Instance.RemoveView("IllnessView");
        Facade.Instance.RemoveView("ConditionView");
        Facade.Instance.RemoveView("CheckView");
        Facade.Instance.RemoveView("AXView");
        Facade.Instance.RemoveView("DiagnosisView");
        Facade.Instance.RemoveView("TreatmentView");

        Facade.Instance.RemoveView("SortAndSearchView");
        Facade.Instance.ExcuteToView(new INotifier("CheckRecordView","RemovePanel",null,Name));
        Facade.Instance.ExcuteToView(new INotifier("AXReportView","RemovePanel",null,Name));


        // Forces a full garbage collection after these objects are released.
        System.GC.Collect();
    }
    #endregion
}
