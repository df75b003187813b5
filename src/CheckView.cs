/*
 * Runs the physical-examination panel. A slider swaps between front and back body views, and a
 * click on a body region writes the region as the title and fills up to six method buttons. A
 * click on a method, a top-bar button or a neurological item sends an Open message to
 * CheckResultView with a name ending in $0, or in $1 for neurological items. The panel is built
 * once under IllnessView's panel and is shown or hidden through its CanvasGroup rather than
 * deactivated. Neurological items are read from SQLite on the first toggle-on, cached in
 * NeuralOptions, and shown in an InfinityList through pooled button items.
 */
using System.Data;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Mono.Data.Sqlite;

/// <summary>
/// GetInstance creates a single instance, and Excute answers only ShowOrHide, whose message body
/// must be a bool.
/// </summary>
public class CheckView : Mediator
{

    #region 界面组件

    private Transform checkPanel;//检查界面
    private CanvasGroup thisCan;//界面显示层级

    private CanvasGroup FrontPanel, BackPanel;//正反面
    private Image LeftFillImage;//左侧选项填充
    private Toggle nervousButton;//神经性
    private Transform content;//神经性列表打开面板
    private Text titleText;//标题
    /// <summary>
    /// Six method buttons, children 1 to 6 of the fill image. A click passes on the GameObject
    /// name, not the label, and an empty name makes the click do nothing.
    /// </summary>
    private Button[] partButton;//检查主题部分
    /// <summary>
    /// Neurological option names from the database, filled once and kept while the panel lives, so
    /// reopening the list does not query again.
    /// </summary>
    private List<string> NeuralOptions;//神经性检查选项
    private Transform checkButtonItem;//检查旋转面板选项

    #endregion


    private static CheckView instance = null;

    private InfinityList infinitylist;


    /// <summary>
    /// No messages are listed, and each read returns a new empty list.
    /// </summary>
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
            return "CheckView";
        }
    }

    /// <summary>
    /// The first call must pass a GameObject, because the component is added to it and Initialize
    /// builds the whole panel there; later calls ignore the argument and return the same instance.
    /// </summary>
    public static CheckView GetInstance(GameObject _go = null)
    {
        if (instance == null)
        {
            instance = _go.AddComponent<CheckView>();
            instance.Initialize();
        }
        return instance;
    }

    /// <summary>
    /// 初始化
    /// </summary>
    private void Initialize()
    {


        // Both prefabs are loaded from Resources, and the panel is instantiated under
        // IllnessView's panel without keeping its world position.
        var _go = Resources.Load<Transform>("Prefabs/UI/Panel/CheckPanel");
        checkButtonItem = Resources.Load<Transform>("Prefabs/UI/Item/CheckButton_Item");
        partButton = new Button[6];
        NeuralOptions = new List<string>();
        checkPanel = Object.Instantiate(_go, IllnessView.GetInstance().illnessPanel, false);
        thisCan = checkPanel.GetComponent<CanvasGroup>();

        FrontPanel = checkPanel.Find("MidPanel/FrontPanel").GetComponent<CanvasGroup>();
        BackPanel = checkPanel.Find("MidPanel/BackPanel").GetComponent<CanvasGroup>();

        // Slider values below 0.5 show the front view and any other value shows the back; see
        // Option.
        checkPanel.Find("LiftPanel/SelectPanel").GetComponent<Slider>().onValueChanged.AddListener(Option);



        LeftFillImage = checkPanel.Find("LiftPanel/Panel").GetComponent<Image>();

        Transform fillTransform = LeftFillImage.transform;

        // The fill image's first child holds the title text and the next six hold the method
        // buttons, so this child order is relied on by index.
        titleText = fillTransform.GetChild(0).GetComponentInChildren<Text>();
        partButton[0] = fillTransform.GetChild(1).GetComponent<Button>();
        partButton[1] = fillTransform.GetChild(2).GetComponent<Button>();
        partButton[2] = fillTransform.GetChild(3).GetComponent<Button>();
        partButton[3] = fillTransform.GetChild(4).GetComponent<Button>();
        partButton[4] = fillTransform.GetChild(5).GetComponent<Button>();
        partButton[5] = fillTransform.GetChild(6).GetComponent<Button>();

        foreach (var item in partButton)
        {
            // The listener reads item.name at click time, not when it is added, so the names that
            // RefreshCheckOption writes decide what a click sends.
            item.onClick.AddListener(() =>
            {
                OnCheckButtonClick(item.name);
            });
        }

        // Each front and back region button passes its own GameObject name to SelectOption, so
        // those names must match the region names SelectOption tests.
        foreach (Transform item in FrontPanel.transform)
        {
            item.GetComponent<Button>().onClick.AddListener(()=> {
                SelectOption(item.name);
            });
        }

        foreach (Transform item in BackPanel.transform)
        {
            item.GetComponent<Button>().onClick.AddListener(() => {
                SelectOption(item.name);
            });
        }

        Transform topButtonPanel = checkPanel.Find("TopPanel/ButtonPanel");

        // Top-bar buttons skip the title and send their own name with $0 appended, so a button
        // named X sends X$0.
        foreach (Transform item in topButtonPanel)
        {
            item.GetComponent<Button>().onClick.AddListener(()=> {
                var _name = item.name + "$0";
                Facade.Instance.ExcuteToView(new INotifier("CheckResultView", "Open", _name,Name));
            });
        }

        nervousButton = checkPanel.Find("RightPanel/Toggle").GetComponent<Toggle>();
        // Toggling on loads or reuses the neurological list; toggling off only hides it.
        nervousButton.onValueChanged.AddListener(NervousClick);

        content = checkPanel.Find("RightPanel/Scroll View/Viewport/Content");
        infinitylist = content.GetComponent<InfinityList>();

        // Registers the pool that ListInit draws from under the same key, checkButtonItem,
        // parented to the UI root rather than to this panel.
        Facade.Instance.GetManager<PoolManager>("PoolManager").AddPoolModel("checkButtonItem", string.Empty, GameManager.UIRoot, 10, checkButtonItem.gameObject, false, false, 5, 10);

    }

    /// <summary>
    /// 抽象方法逻辑处理
    /// </summary>
    /// <param name="_inotifier"></param>
    public override void Excute(INotifier _inotifier)
    {
        // Only ShowOrHide is handled; any other message name is ignored.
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
        // Showing always resets the panel first, so a region picked before is forgotten; hiding
        // leaves the state as it is.
        if (isShow)
        {
            ResetPanel();
        }


        thisCan.alpha = isShow ? 1 : 0;
        thisCan.blocksRaycasts = isShow;
    }

    /// <summary>
    /// 界面缓存的重置
    /// </summary>
    private void ResetPanel()
    {
        // Clears the neurological list before the panel shows again, and turns its toggle off so
        // the list opens afresh when toggled on.
        infinitylist.clearRegion();
        nervousButton.isOn = false;
        // Setting the slider raises Option only when the value changes, so Option(0) is also
        // called directly to restore the front view and an empty fill when the slider already sat
        // at 0.
        checkPanel.Find("LiftPanel/SelectPanel").GetComponent<Slider>().value = 0;
        Option(0);

    }

    /// <summary>
    /// 选择正面或者反面
    /// </summary>
    /// <param name="value"></param>
    private void Option(float value)
    {
        //正面
        bool show = value < 0.5f;
        // Front and back are swapped by alpha and raycast blocking, so only the visible side takes
        // clicks; every side change also empties the method fill.
        FrontPanel.alpha = show ? 1 : 0;
        FrontPanel.blocksRaycasts = show;
        BackPanel.alpha = show ? 0 : 1;
        BackPanel.blocksRaycasts = !show;
        LeftFillImage.fillAmount = 0;
    }

    /// <summary>
    /// 选择相应的检查内容
    /// </summary>
    /// <param name="name"></param>
    private void SelectOption(string name)
    {
        int _count;
        // Each region gets a button count. These four names get the single generic check button,
        // limbs get two, head and neck get six, and every other name gets four: inspection,
        // auscultation, palpation and percussion.
        if (name.Equals("胸部") ||  name.Equals("外生殖器") || name.Equals("肝门直肠") || name.Equals("肛门直肠"))
        {
            _count = 1;
        }
        else if (name.Equals("四肢"))
        {
            _count = 2;
        }
        else if(name.Equals("头颈部"))
        {
            _count = 6;
        }
        else
        {
            _count = 4;
        }

        RefreshCheckOption(_count, name);
    }

    /// <summary>
    /// 刷新添加上选择的内容
    /// </summary>
    /// <param name="count"></param>
    private void RefreshCheckOption(int count,string name)
    {
        // Only the first count buttons get new names; SelectOption only ever passes 1, 2, 4 or 6.
        switch (count)
        {
            case 1:
                //不用对标题进行赋值，直接就是外部点击的名称
                partButton[0].name = "检查";
                partButton[0].GetComponentInChildren<Text>().text = "检查";
                break;

            case 2:
                partButton[0].name = "视诊";
                partButton[0].GetComponentInChildren<Text>().text = "视诊";
                partButton[1].name = "触诊";
                partButton[1].GetComponentInChildren<Text>().text = "触诊";
                break;
            case 4:
                partButton[0].name = "视诊";
                partButton[0].GetComponentInChildren<Text>().text = "视诊";
                partButton[1].name = "听诊";
                partButton[1].GetComponentInChildren<Text>().text = "听诊";
                partButton[2].name = "触诊";
                partButton[2].GetComponentInChildren<Text>().text = "触诊";
                partButton[3].name = "叩诊";
                partButton[3].GetComponentInChildren<Text>().text = "叩诊";
                break;
            case 6:
                partButton[0].name = "头颅";
                partButton[0].GetComponentInChildren<Text>().text = "头颅";
                
                partButton[1].name = "颈部";
                partButton[1].GetComponentInChildren<Text>().text = "颈部";
                partButton[2].name = "耳";
                partButton[2].GetComponentInChildren<Text>().text = "耳";
                partButton[3].name = "鼻";
                partButton[3].GetComponentInChildren<Text>().text = "鼻";
                partButton[4].name = "口腔";
                partButton[5].name = "眼";
                break;
            default:
                break;
        }

        //从count开始之后的按钮名字全部清空
        for (int i = count; i < 6; i++)
        {
            // Buttons from index count up to 5 get an empty name, so OnCheckButtonClick ignores
            // them; for example, count 2 clears buttons 2 to 5.
            partButton[i].name = string.Empty;
        }

        // The title keeps the clicked region's name, which OnCheckButtonClick later puts in front
        // of method names.
        titleText.text = name;

        // The fill grows by 0.143 per button plus one extra step. Count 1 gives 0.286, count 4
        // gives 0.715, and count 6 gives 1.001, which the Image holds at 1.
        LeftFillImage.fillAmount = (count + 1) * 0.143f;
    }

    /// <summary>
    /// 检查按钮点击
    /// 普通按钮和神经性弹出点击
    /// </summary>
    /// <param name="name"></param>
    private void OnCheckButtonClick(string name,bool nervous = false)
    {
        // Empty names come from buttons cleared by RefreshCheckOption.
        if (string.IsNullOrEmpty(name))
        {
            return;
        }

        if (!nervous)
        {
            // The generic button sends the region title alone, with the title 肛门直肠 sent as 肝门直肠.
            // Any other method is joined to the title with a dot, so title 四肢 with button 触诊 gives
            // 四肢.触诊$0.
            if (name.Equals("检查"))
            {
                name = titleText.text.Equals("肛门直肠") ? "肝门直肠" : titleText.text;
            }
            else
            {
                name = titleText.text + "." + name;
            }
        }

        // Neurological items keep their bare name and get $1; region methods get $0.
        name += nervous ? "$1" : "$0";

        // The last argument of the message is this view's Name, naming the sender.
        Facade.Instance.ExcuteToView(new INotifier("CheckResultView", "Open", name,Name));
    }

    /// <summary>
    /// 神经性检查
    /// </summary>
    /// <param name="isShow"></param>
    private void NervousClick(bool isShow)
    {
        if (isShow)
        {
            //检查是否重复获取
            if (NeuralOptions.Count > 0)
            {
                // Cached names are reused, and the database is read only while the cache is empty.
                infinitylist.SetData(NeuralOptions.Count, ListInit);
            }
            else
            {
                DownLoadData();
            }
            
        }
        NeuralShowOrHide(isShow);
    }

    /// <summary>
    /// 神经性检查UI显示控住
    /// 用透明度控制显隐
    /// </summary>
    /// <param name="isShow"></param>
    private void NeuralShowOrHide(bool isShow)
    {
        // The scroll view is looked up on each call and shown or hidden by alpha and raycast
        // blocking, so its items stay in place.
        CanvasGroup _cgroup = checkPanel.Find("RightPanel/Scroll View").GetComponent<CanvasGroup>();

        _cgroup.alpha = isShow ? 1 : 0;
        _cgroup.blocksRaycasts = isShow;
    }

    /// <summary>
    /// 数据库获取数据
    /// </summary>
    private void DownLoadData()
    {
        TableData tableData = new TableData();
        // Selects the slug column from rows where type equals 2 and is_leaf equals 1, joined by
        // AND, with no ordering or grouping.
        tableData.tableName = "diag_3d_new_physical_exam_normals";
        tableData.items = new string[] { "slug" };
        tableData.clo = new string[] { "type", "is_leaf" };
        tableData.operation = new string[] { "=", "=" };
        tableData.value = new string[] { "2", "1" };
        tableData.orderByItem = string.Empty;
        tableData.groupId = string.Empty;
        tableData.andOR = "AND ";
        tableData.combined = false;
        var dataBase = DataBaseProxy.GetInstance();
        var reader = dataBase.SelectWhere(tableData.tableName, tableData.items, tableData.clo, tableData.operation, tableData.value, tableData.orderByItem, tableData.groupId, tableData.andOR, tableData.combined);
        // OptionInit reads the reader to the end before the connection is closed, so this order
        // must stay.
        OptionInit(reader);
        dataBase.CloseSqlConnection();

    }

    /// <summary>
    /// 接受返回的数据库中神经性检查的数据
    /// 读取完成后用列表重载的方法初始化
    /// </summary>
    /// <param name="childReader"></param>
    private void OptionInit(SqliteDataReader childReader)
    {
        // Appends the first column of each row; on an empty result the list is given zero items.
        while (childReader.Read())
        {
            NeuralOptions.Add(childReader.GetString(0));
        }
 
        infinitylist.SetData(NeuralOptions.Count, ListInit);
    }

    /// <summary>
    /// Item builder handed to InfinityList. The index reads NeuralOptions, so it must be below
    /// NeuralOptions.Count.
    /// </summary>
    private Transform ListInit(int index)
    {
        // Items come from the pool registered in Initialize, and scale and rotation are reset
        // because a pooled object may keep values from its last use.
        Transform go = PoolManager.Instance.GetGameObject("checkButtonItem").transform;
        go.localScale = Vector3.one;
        go.localRotation = Quaternion.identity;
        go.name = NeuralOptions[index];
        go.GetComponentInChildren<Text>().text = NeuralOptions[index];
        Button _button = go.GetComponent<Button>();
        _button.onClick.AddListener(() =>
            {
                // go.name is read at click time, so the item sends the option name written above,
                // marked as neurological.
                OnCheckButtonClick(go.name, true);
            });
        return go;
    }
    #endregion

}
