/*
 * Runs a single shared modal popup with message text and OK and Cancel buttons, placed under the
 * UI root. Callers can invoke it directly or send "ShowTipWindow", "ShowWarningView" or
 * "HideWarningView" through Excute. Visibility comes from the CanvasGroup's alpha and raycast
 * blocking. Moving the panel to the last sibling draws it above the other UI. ShowWarningView
 * rebinds both buttons' listeners on each call, adding a hide step after the caller's actions.
 * ShowTipWindow hides both buttons, so the tip stays up until a hide is requested. WindowInfo
 * packs ShowWarningView's arguments into one notifier Body.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WarningView : Mediator
{
    private Transform warningPanel;
    private Transform buttons;
    private Text infoText;
    private Button okButton;
    private Button cancleButton;
    private CanvasGroup thisCanGroup;

    private static WarningView instance;

    /// <summary>
    /// A WarningView already attached to _go is reused before a new one is added. Initialize runs
    /// only when the instance is first created.
    /// </summary>
    public static WarningView GetInstance(GameObject _go)
    {
        if (instance == null)
        {
            instance = _go.GetComponent<WarningView>();
            if (instance == null)
            {
                instance = _go.AddComponent<WarningView>();
            }
            instance.Initialize();
        }
        return instance;
    }

    public void Initialize()
    {
        // The prefab is instantiated only once, so calling Initialize again just re-reads the
        // child references.
        if (warningPanel == null)
        {
            Transform _prefab = Resources.Load<Transform>("Prefabs/UI/Panel/WarningPanel");
            warningPanel = Instantiate(_prefab, GameManager.UIRoot, false);
        }
        thisCanGroup = warningPanel.GetComponent<CanvasGroup>();
        // These paths must match the prefab hierarchy. If a child is missing, Find returns null
        // and the next call throws.
        infoText = warningPanel.Find("BackGround/Info/Text").GetComponent<Text>();
        buttons = warningPanel.Find("BackGround/Buttons");
        okButton = buttons.Find("OKButton").GetComponent<Button>();
        cancleButton = buttons.Find("CancleButton").GetComponent<Button>();
    }

    public void ShowOrHide(bool isShow)
    {
        // Turning off blocksRaycasts lets clicks pass through the hidden panel to the UI beneath
        // it.
        thisCanGroup.blocksRaycasts = isShow;
        thisCanGroup.alpha = isShow ? 1 : 0;
        if (isShow)
        {
            // The last sibling is drawn after the others, so the popup appears on top.
            warningPanel.SetAsLastSibling();
        }
    }

    /// <summary>
    /// 设置按钮的样式
    /// </summary>
    private void SetButtons(bool _showOkButton = true, bool _showCancleButton = true, bool _hideOkText = false, bool _hideCancleText = false)
    {
        // When both buttons are off, the whole row is deactivated, so no empty button area
        // remains.
        if ((!_showOkButton) && (!_showCancleButton))
        {
            buttons.gameObject.SetActive(false);
        }
        else
        {
            buttons.gameObject.SetActive(true);
            okButton.gameObject.SetActive(_showOkButton);
            cancleButton.gameObject.SetActive(_showCancleButton);
        }
    }
    /// <summary>
    /// 显示弹窗
    /// </summary>
    /// <param name="_info">提示信息</param>
    public void ShowWarningView(string _info, UnityEngine.Events.UnityAction[] _okAction = null, UnityEngine.Events.UnityAction[] _cancleAction = null,bool _BtnShow = true)
    {
        infoText.text = _info;
        // Clearing first stops actions from earlier popups from firing again.
        okButton.onClick.RemoveAllListeners();
        cancleButton.onClick.RemoveAllListeners();
        if (_okAction != null)
        {
            foreach (var item in _okAction)
            {
                okButton.onClick.AddListener(item);
            }
        }
        // UnityEvent calls listeners in the order they were added, so the caller's OK actions run
        // before the popup hides.
        okButton.onClick.AddListener(delegate { ShowOrHide(false); });
        if (_cancleAction != null)
        {
            foreach (var item in _cancleAction)
            {
                cancleButton.onClick.AddListener(item);
            }
        }
        // When _BtnShow is false, only OK is shown, but any cancel actions are still bound to the
        // hidden button.
        if (_BtnShow)
        {
            SetButtons(_showOkButton: true, _showCancleButton: true);
        }
        else
        {
            SetButtons(_showOkButton: true, _showCancleButton: false);
        }

        cancleButton.onClick.AddListener(delegate { ShowOrHide(false); });
        warningPanel.SetAsLastSibling();
        ShowOrHide(true);
    }

    public void ShowTipWindow(string _tips)
    {
        // Both buttons are hidden, so the tip closes only through HideWarningView or
        // ShowOrHide(false).
        SetButtons(_showOkButton: false, _showCancleButton: false, _hideOkText: false, _hideCancleText: false);
        warningPanel.SetAsLastSibling();
        infoText.text = _tips;
        ShowOrHide(true);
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
            return this.GetType().Name;
        }
    }

    public override void Excute(INotifier _inotifier)
    {
        switch (_inotifier.Name)
        {
            case "ShowTipWindow":
                ShowTipWindow((string)_inotifier.Body);
                break;
            case "ShowWarningView":
                // Body must be a WindowInfo, or the cast throws InvalidCastException.
                WindowInfo _info = (WindowInfo)_inotifier.Body;
                ShowWarningView(_info.Info,_info.OkAction,_info.CancleAction,_info.BtnShow); 
                break;
            case "HideWarningView":
                ShowOrHide(false); 
                break;
        }
    }
}

/// <summary>
/// Carries ShowWarningView's four arguments as one object, with the same defaults. The properties
/// are set only by the constructor.
/// </summary>
public class WindowInfo
{

    public WindowInfo(string _info, UnityEngine.Events.UnityAction[] _okAction = null, UnityEngine.Events.UnityAction[] _cancleAction = null, bool _BtnShow = true)
    {
        Info = _info;
        OkAction = _okAction;
        CancleAction = _cancleAction;
        BtnShow = _BtnShow;
    }
    public string Info { get; private set; }
    public UnityEngine.Events.UnityAction[] OkAction { get; private set; }
    public UnityEngine.Events.UnityAction[] CancleAction { get; private set; }
    public bool BtnShow { get; private set; }
}
