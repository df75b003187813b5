/*
 * Hosts the results screen: one panel under the UI root whose child views are switched by three
 * toggles, each sending ShowOrHide to its view and setting the title. Opening closes IllnessView,
 * triggers the result toggle and asks ResultView to load. The close button goes through a warning
 * dialog. Its action removes this view, closes CaseView, then destroys the panel (and the child
 * panels built inside it) and unregisters all four views.
 */
using Boomlagoon.JSON;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ResultALLView : Mediator
{
    /// <summary>
    /// Public so ResultView and ParsingView can build their panels inside it.
    /// </summary>
    [HideInInspector]public Transform resultAllPanel;
    private CanvasGroup thisCan;
    private Text titleText;

    private Button RecordButton;
    private Toggle resultToggle;
    private static ResultALLView instance;

    public ResultALLView()
    {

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
            return "ResultALLView";
        }
    }

    //单例创建VIEW
    public static ResultALLView GetInstance(GameObject _go = null)
    {
        if (instance == null)
        {
            instance = _go.AddComponent<ResultALLView>();
            //初始化
            instance.Initialize();
        }
        return instance;
    }

    private void Initialize()
    {
        Transform go = Resources.Load<Transform>("Prefabs/UI/Panel/ResultAllPanel");
        resultAllPanel = Object.Instantiate(go, GameManager.UIRoot, false);
        thisCan = resultAllPanel.GetComponent<CanvasGroup>();
        // The close button never closes directly. It posts a warning dialog with ClosePanel as its
        // action.
        resultAllPanel.Find("TitlePanel/CloseButton").GetComponent<Button>().onClick.AddListener(() => {
            UnityEngine.Events.UnityAction[] actions = { ClosePanel };
            WindowInfo windowInfo = new WindowInfo("病例已完成，确定要离开吗？", actions,null,true);
            INotifier _notifier = new INotifier("WarningView", "ShowWarningView", windowInfo, this.Name);
            Facade.Instance.ExcuteToView(_notifier);
            
          
        });

        RecordButton = resultAllPanel.Find("TitlePanel/RecordButton").GetComponent<Button>();
        RecordButton.onClick.AddListener(() =>
        {
            // The share notice carries no body, only this view's name as sender.
            Facade.Instance.ExcuteToController(new INotifier("ShareCommand", "ShareReport",null, Name));
        });
        titleText = resultAllPanel.Find("TitlePanel/Text").GetComponent<Text>();
        resultToggle = resultAllPanel.Find("TottleGroup/ResultToggle").GetComponent<Toggle>();
        resultToggle.onValueChanged.AddListener((bool value) => {
            // A toggle turned on becomes non-interactable, so clicking the active tab again cannot
            // turn it off. It becomes clickable again when another toggle turns it off and the
            // listener sees false.
            resultToggle.interactable = !value;
            OnValueChange(value,"ResultView");
        });
        Toggle parsing = resultAllPanel.Find("TottleGroup/ParsingToggle").GetComponent<Toggle>();
        parsing.onValueChanged.AddListener((bool value) => {
            parsing.interactable=!value;
            OnValueChange(value, "ParsingView");
        });
        Toggle evaluateToggle = resultAllPanel.Find("TottleGroup/EvaluateToggle").GetComponent<Toggle>();
        evaluateToggle.onValueChanged.AddListener((bool value) => {
            evaluateToggle.interactable = !value;
            OnValueChange(value, "EvaluateView");
        });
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
            default:
                break;
        }
    }

    private void ShowOrHide(bool isShow)
    {
        thisCan.alpha = isShow ? 1 : 0;
        thisCan.blocksRaycasts = isShow;
    }

    private void ClosePanel()
    {
        Facade.Instance.ExcuteToController(new INotifier("UICommand", "RemoveView", this.Name, this.Name));
        ShowOrHide(false);
        Facade.Instance.ExcuteToView(new INotifier("CaseView", "Close", null, null));
        Refresh();
    }

    private void OpenPanel()
    {
        Facade.Instance.ExcuteToView(new INotifier("IllnessView", "Close", null, null));
        // Submitting the toggle flips it only while it is active and interactable. When it is off,
        // this turns it on and fires its listener, which shows ResultView and sets the title. When
        // it is already on, it is non-interactable and nothing changes.
        resultToggle.OnSubmit(null);
        Facade.Instance.ExcuteToView(new INotifier("ResultView", "Init", true,Name));
        Facade.Instance.ExcuteToController(new INotifier("UICommand", "AddView", this.Name, this.Name));
        ShowOrHide(true);
    }
    private void OnValueChange(bool check,string name)
    {
        // A name outside the three cases leaves the title empty.
        string title = string.Empty;
        switch (name)
        {
            case "ResultView":
                title = "成绩报告";
                break;
            case "ParsingView":
                title = "答案解析";
                break;
            case "EvaluateView":
                title = "病例评价";
                break;
        }
        titleText.text = title;
        // The toggle's state is forwarded as the bool body the child views expect.
        Facade.Instance.ExcuteToView(new INotifier(name, "ShowOrHide", check,Name));
    }

    /// <summary>
    /// Because the child panels live under resultAllPanel, destroying it removes them too. The four
    /// views are then unregistered by name, and a garbage collection is forced.
    /// </summary>
    private void Refresh()
    {
        Object.Destroy(this.resultAllPanel.gameObject);
        Facade.Instance.RemoveView("ResultALLView");
        Facade.Instance.RemoveView("ResultView");
        Facade.Instance.RemoveView("ParsingView");
        Facade.Instance.RemoveView("EvaluateView");
        System.GC.Collect();
        
    }

}
