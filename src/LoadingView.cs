using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System;

/// <summary>
/// Mediator for the loading screen: a looping spinner plus a progress ring and a percentage text.
/// </summary>
public class LoadingView : Mediator {

    private Transform LoadingPanel;
    private CanvasGroup thisCan;

    private Image circleImg;
    private Image midImg;
    private float curValue;
    private Text loadingText;
    private Tween loopTween, textTween, ringTween;
    #region Instance
    private static LoadingView instance;
    public override string Name
    {
        get
        {
            return "LoadingView";
        }
    }

    public override System.Collections.Generic.List<string> MsgList
    {
        get { return new System.Collections.Generic.List<string>(); }
    }

    /// <summary>
    /// The first call must pass a GameObject to host the component.
    /// </summary>
    public static LoadingView GetInstance(GameObject _go = null)
    {
        if (instance == null)
        {
            instance = _go.AddComponent<LoadingView>();
            instance.Initialize();
        }
        return instance;
    }
    #endregion

    private void Initialize()
    {
        Transform LoadingMould = Resources.Load<Transform>("Prefabs/UI/Panel/LoadingPanel");
        LoadingPanel = GameObject.Instantiate<Transform>(LoadingMould, GameManager.UIRoot, false);
        thisCan = LoadingPanel.GetComponent<CanvasGroup>();
       
        circleImg = LoadingPanel.Find("CirclePanel/Image/Image").GetComponent<Image>();
        midImg = LoadingPanel.Find("MidPanel/Image/Image").GetComponent<Image>();

        loadingText = LoadingPanel.Find("TextPanel/Text (1)").GetComponent<Text>();
        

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
            case "ShowOrHide":
                ShowOrHide((bool)_inotifier.Body);
                break;
            case "Progressvalue":
                Progressvalue((float)_inotifier.Body);
                break;

        }
    }
    private void ClosePanel()
    {   
        Facade.Instance.ExcuteToController(new INotifier("UICommand", "RemoveView", Name,Name));
        ShowOrHide(false);
        loopTween.Kill();
    }
    private void OpenPanel()
    {
        Facade.Instance.ExcuteToController(new INotifier("UICommand", "AddView", Name, Name));
        ShowOrHide(true);
        LoopOption();
    }

    #region Function
    private void ShowOrHide(bool isShow)
    {
        thisCan.alpha = isShow ? 1 : 0;
        thisCan.blocksRaycasts = isShow;
    }

    /// <summary>
    /// Two tweens drive the same curValue with the same timing; one updates the text and the other
    /// the ring, so both stay in step. Each call starts from the current value, so a target of 0.5
    /// tweens from the last shown value to 0.5 over one second. A new target stops the pair of the
    /// last one, so only one pair writes curValue.
    /// </summary>
    private void Progressvalue(float targetValue)
    {
        if (textTween != null) { textTween.Kill(); ringTween.Kill(); }
        textTween = DOTween.To(() => curValue, x => curValue = x, targetValue, 1).SetEase(Ease.Linear).SetDelay(0.2f)
              .OnUpdate(()=> {
                  // Rounding to two places before scaling gives whole percents, so 0.456 is shown
                  // as "46 %".
                  loadingText.text = Math.Round(curValue,2) * 100 + " %";
                  });
        ringTween = DOTween.To(() => curValue, x => curValue = x, targetValue, 1).SetEase(Ease.Linear).SetDelay(0.2f)
            .OnUpdate(()=> {
                 circleImg.fillAmount = curValue;
                    }) ;
    }


    private void LoopOption()
    {

        // A loop of -1 repeats forever; the one of an earlier Open is killed first, and Close
        // kills it.
        if (loopTween != null) loopTween.Kill();
        loopTween = midImg.DOFillAmount(0, 2).SetLoops(-1);

    }
    #endregion
}
