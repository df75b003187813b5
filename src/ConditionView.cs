/*
 * Shows the current case's summary: sex and age, four vital signs, and seven history sections, all
 * read from GlobalInformation.cur_Case. The panel is built once under IllnessView's panel and is
 * shown or hidden through its CanvasGroup. The case text is written only on the first ShowOrHide
 * call, so later calls show the same text even if the current case changes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Excute handles only ShowOrHide, whose body must be a bool.
/// </summary>
public class ConditionView : Mediator
{
    #region 界面组件

    private Transform conditionPanel;//病情简介界面
    private Transform content;

    private CanvasGroup thisCan;//界面显示层级

    /// <summary>
    /// Set to true once ResetPanel has filled the panel; nothing here sets it back to false.
    /// </summary>
    private bool isInit;
    private Text
    agePanel,//性别年龄
    bloodPanel,//血压
    breathPanel,//呼吸
    heartPanel,//心率
    temperaturePanel;//体温

    private Text 
    zsPanel,//主诉
    xdsPanel,//现代史
    jwsPanel,//既往史
    grsPanel,//个人史
    hysPanel,//婚育史
    yjjsysPanel,//月经及生育史
    jzsPanel;//家族史

    private Transform lins;


    #endregion

    private static ConditionView instance = null;

    public override List<string> MsgList
    {
        get
        {
            return new List<string>()
            {
            };
        }
    }

    public override string Name
    {
        get
        {
            return "ConditionView";
        }
    }

    /// <summary>
    /// The first call must pass a GameObject to receive the component; later calls return the same
    /// instance.
    /// </summary>
    public static ConditionView GetInstance(GameObject _go = null)
    {
        if (instance == null)
        {
            instance = _go.AddComponent<ConditionView>();
            instance.Initialize();
        }
        return instance;
    }

    /// <summary>
    /// 初始化
    /// </summary>
    private void Initialize()
    {
        var _prefab = Resources.Load<Transform>("Prefabs/UI/Panel/ConditionPanel");
        conditionPanel = Object.Instantiate(_prefab, IllnessView.GetInstance().illnessPanel, false);
        thisCan = conditionPanel.GetComponent<CanvasGroup>();
        content = conditionPanel.Find("Viewport/Content");

        // Child paths inside the prefab are fixed, so a renamed child makes Find return null here.
        agePanel = content.Find("JBXXPanel/Panel/Text (1)").GetComponent<Text>();

        Transform infoPanel = content.Find("JBXXPanel/InfoPanel");

        temperaturePanel = infoPanel.Find("LeftTPanel/Text (1)").GetComponent<Text>();
        bloodPanel = infoPanel.Find("RightTPanel/Text (1)").GetComponent<Text>();
        breathPanel = infoPanel.Find("LeftBPanel/Text (1)").GetComponent<Text>();
        heartPanel = infoPanel.Find("RightBPanel/Text (1)").GetComponent<Text>();

        // Kept as the template for the copy made at the end of ResetPanel.
        lins = content.Find("ZSPanel");

        //主诉
        zsPanel = content.Find("ZSPanel/Text").GetComponent<Text>();

        //现代史
        xdsPanel = content.Find("XDSPanel/Text").GetComponent<Text>();

        //既往史
        jwsPanel = content.Find("JWSPanel/Text").GetComponent<Text>();

        //个人史
        grsPanel = content.Find("GRSPanel/Text").GetComponent<Text>();

        //婚育史
        hysPanel = content.Find("HYSPanel/Text").GetComponent<Text>();

        //月经及生育史
        yjjsysPanel = content.Find("YJJSYSPanel/Text").GetComponent<Text>();

        //家族史
        jzsPanel = content.Find("JZSPanel/Text").GetComponent<Text>();


    }

    /// <summary>
    /// 抽象方法逻辑处理
    /// </summary>
    /// <param name="_inotifier"></param>
    public override void Excute(INotifier _inotifier)
    {
        switch (_inotifier.Name)
        {
            case "ShowOrHide":
                ShowOrHide((bool)_inotifier.Body);
                break;
        }
    }

    #region 逻辑

    /// <summary>
    /// 面板显示和隐藏
    /// </summary>
    /// <param name="isShow"></param>
    private void ShowOrHide(bool isShow)
    {
        // The first call fills the panel whether it is showing or hiding.
        if (!isInit)
        {
            ResetPanel();
        }

        thisCan.alpha = isShow ? 1 : 0;
        thisCan.blocksRaycasts = isShow;

    }

    /// <summary>
    /// 数据刷新
    /// </summary>
    private void ResetPanel()
    {
        float panelWidth = (conditionPanel as RectTransform).rect.width;

        // At any width other than 1080, each section's Panel is resized to the panel width and a
        // height of 80; at exactly 1080 the prefab sizes stay.
        if (!panelWidth.Equals(1080))
        {
            (content.Find("ZSPanel/Panel")as RectTransform).sizeDelta = new Vector2(panelWidth, 80);
            (content.Find("XDSPanel/Panel")as RectTransform).sizeDelta = new Vector2(panelWidth, 80);
            (content.Find("JWSPanel/Panel")as RectTransform).sizeDelta = new Vector2(panelWidth, 80);
            (content.Find("GRSPanel/Panel")as RectTransform).sizeDelta = new Vector2(panelWidth, 80);
            (content.Find("HYSPanel/Panel")as RectTransform).sizeDelta = new Vector2(panelWidth, 80);
            (content.Find("YJJSYSPanel/Panel")as RectTransform).sizeDelta = new Vector2(panelWidth, 80);
            (content.Find("JZSPanel/Panel")as RectTransform).sizeDelta = new Vector2(panelWidth, 80);
        }

        Case curCase = GlobalInformation.cur_Case;

        // Rich-text size tags shrink the units, so a temperature of 36.5 reads 36.5°C with °C
        // drawn at size 30.
        agePanel.text = curCase.sex + "    " + curCase.age + "<size=20>周岁</size>";

        temperaturePanel.text = curCase.temperature + "<size=30>°C</size>";
        bloodPanel.text = curCase.blood + "<size=30>mmHg</size>";
        breathPanel.text = curCase.respiratory_rate + "<size=25>次/分</size>";
        heartPanel.text = curCase.heartrate + "<size=25>次/分</size>";


        //主诉
        zsPanel.text = curCase.complaint;

        //现代史
        xdsPanel.text = curCase.present_illness;

        //既往史
        jwsPanel.text = curCase.past_illness;

        //个人史
        grsPanel.text = curCase.personal_history;

        //婚育史
        hysPanel.text = curCase.marriage_history;

        //月经及生育史
        yjjsysPanel.text = curCase.obsterical_history;

        //家族史
        jzsPanel.text = curCase.family_history;

        int count = content.childCount;
        
        //从第八个开始全部销毁
        for (int i = count - 1; i >= 8; i--)
        {
            // Children from index 8 upward are destroyed, working back from the last, so the first
            // eight stay; Destroy takes effect at the end of the frame.
            Object.Destroy(content.GetChild(i).gameObject);
        }

        // A copy of the complaint section is appended last under content at zero scale, so it
        // takes no visible space.
        Transform complaintCopy = Object.Instantiate(lins,content);
        complaintCopy.localScale = Vector3.zero;

        isInit = true;
    }

    #endregion

}
