/*
 * Manages the main and minor diagnosis lists. Either add button sets
 * SortAndSearchView.mainOrMinor, asks SortAndSearchView to load top categories and show itself,
 * and then hides this panel. The pick comes back as an id list through MainButtonInit or
 * MinorButtonInit, with index 0 as the main id (empty when there is none) and the rest as minor
 * ids. getname reads the names from SQLite, each entry's GameObject name holds its id, and
 * RemoveItem edits both the UI and the stored id list.
 */
using System.Data;
using Mono.Data.Sqlite;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Excute accepts ShowOrHide, AddButtonProcess, MainButtonInit and MinorButtonInit; the two Init
/// messages must carry a List&lt;string&gt; of ids.
/// </summary>
public class DiagnosisView : Mediator
{
    #region 界面组件

    private Transform diagnosisPanel;//问诊界面
    private CanvasGroup thisCan;//界面显示层级
    //主要诊断和次要诊断两侧的界面
    private Transform MainContentPanel, MinorContentPanel; 

    //诊断的按键条目预设
    private Transform diagnosisButtonItem;

    //主要诊断和次要诊断的添加按钮
    private Button MainButton, MinorButton;

    #endregion

    private static DiagnosisView instance = null;

    //存储两种诊断的对应的编号
    private List<string> diagnosisList;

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
            return "DiagnosisView";
        }
    }

    /// <summary>
    /// Only the first call uses the GameObject, adding the component to it and building the panel;
    /// later calls return the same instance.
    /// </summary>
    public static DiagnosisView GetInstance(GameObject _go = null)
    {
        if (instance == null)
        {
            instance = _go.AddComponent<DiagnosisView>();
            instance.Initialize();
        }
        return instance;
    }

    /// <summary>
    /// 初始化
    /// </summary>
    private void Initialize()
    {
        var _prefab = Resources.Load<Transform>("Prefabs/UI/Panel/DiagnosisPanel");
        diagnosisButtonItem = Resources.Load<Transform>("Prefabs/UI/Item/Diagnosis_Button");
        diagnosisPanel = Object.Instantiate(_prefab, IllnessView.GetInstance().illnessPanel, false);
        thisCan = diagnosisPanel.GetComponent<CanvasGroup>();

        MainContentPanel = diagnosisPanel.Find("MainDiagnosisItem/Content");
        MinorContentPanel = diagnosisPanel.Find("MinorDiagnosisItem/Viewport/Content");

        // Each add button sits inside its own content panel. The main one is later hidden by zero
        // scale, not removed, so it keeps its place as a child.
        MainButton = MainContentPanel.Find("AddButton").GetComponent<Button>();
        MainButton.onClick.AddListener(() =>
        {
            // The static flag tells SortAndSearchView which side the pick is for, so it is set
            // before AddButtonProcess opens the form.
            SortAndSearchView.mainOrMinor = true;
            AddButtonProcess();
        });

        MinorButton = MinorContentPanel.Find("AddButton").GetComponent<Button>();
        MinorButton.onClick.AddListener(()=> {
            SortAndSearchView.mainOrMinor = false;
            AddButtonProcess();
        });
    }

    /// <summary>
    /// 抽象方法逻辑处理
    /// </summary>
    /// <param name="_inotifier"></param>
    public override void Excute(INotifier _inotifier)
    {
        // An AddButtonProcess message reuses whatever mainOrMinor value was last set.
        switch (_inotifier.Name)
        {
            case "ShowOrHide":
                ShowOrHide((bool)_inotifier.Body);
                break;
            case "AddButtonProcess":
                AddButtonProcess();
                break;
            case "MainButtonInit":
                MainButtonInit((List<string>)_inotifier.Body);
                break;
            case "MinorButtonInit":
                MinorButtonInit((List<string>)_inotifier.Body);
                break;


        }
    }

    /// <summary>
    /// 显示和隐藏
    /// </summary>
    /// <param name="isShow"></param>
    private void ShowOrHide(bool isShow)
    {
        thisCan.alpha = isShow ? 1 : 0;
        thisCan.blocksRaycasts = isShow;

        // Hiding this panel also hides the search form, so the form cannot stay open alone.
        if (!isShow)
        {
            Facade.Instance.ExcuteToView(new INotifier("SortAndSearchView", "ShowOrHide", isShow, Name));
        }
    }

    /// <summary>
    /// 数据刷新
    /// </summary>
    private void ResetPanel()
    {

    }



    #region 逻辑
    /// <summary>
    /// 点击添加按钮进行的操作
    /// </summary>
    private void AddButtonProcess()
    {

        //这里的操作和问诊面板的是一样的，区别只是在于点击不同的添加按钮，
        //新生成的diagnosisButtonItem条目加到的地方就不一样了
        //而且主要诊断里面只能有一个条目，添加了第二个就替换了

        //唤起SortAndSearchView开始初始化表单选项，这面板由诊断页面的点击调出，
        //并且调出面板的时候把目前界面的视图隐藏掉

        //查询条件
        TableData condition = new TableData();
        // Asks for the top_category_name column with no conditions, grouped on that same column.
        condition.tableName = "diag_3d_new_diagnosis";
        condition.items = new string[] { "top_category_name" };
        condition.clo = new string[0];
        condition.operation = new string[0];
        condition.groupId = "top_category_name";
        condition.value = new string[0];
        condition.combined = true;

        // The form is sent its data and then told to show, and this panel is hidden in place
        // without being deactivated.
        Facade.Instance.ExcuteToView(new INotifier("SortAndSearchView", "DataLoad", condition, Name));
        Facade.Instance.ExcuteToView(new INotifier("SortAndSearchView", "ShowOrHide", true, Name));
        thisCan.alpha = 0;
        thisCan.blocksRaycasts = false;
    }

    /// <summary>
    /// 主诊断的数据添加
    /// </summary>
    /// <param name="ids"></param>
    private void MainButtonInit(List<string> ids)
    {

        // Stored by reference, so RemoveItem later edits the same list object that came in the
        // message body.
        diagnosisList = ids;

        // ids must have at least one element, because the main id always sits at index 0.
        string mainId = ids[0];
        // With no main diagnosis nothing is written, but the screen comes back and the search form
        // closes, as after a pick.
        if (string.IsNullOrEmpty(mainId))
        {
            ShowOrHide(true);
            Facade.Instance.ExcuteToView(new INotifier("SortAndSearchView", "ShowOrHide", false, Name));
            return;
        }

        //把搜索到的主诊断数据写到UI上面去
        List<string> idList;

        idList = new List<string>();
        idList.Add(mainId);
        // getname returns names in the order of the ids given, here a single name.
        idList = getname(idList);

        int count = MainContentPanel.childCount;
        //这里判断UI上是否没有添加数据条目
        //如果没有就生成，作为content里面的第一个子级
        //如果有那么说明是替换就直接在上面改动数据
        
        //只有添加按钮时子级数量等于1
        if (count.Equals(1))
        {
            // Placed first so the add button becomes child 1, the index RemoveItem uses to bring
            // it back.
            Transform entry = Object.Instantiate(diagnosisButtonItem, MainContentPanel, false);
            entry.SetAsFirstSibling();
            entry.GetComponentInChildren<Text>().text = idList[0];
            entry.name = mainId;
            // The remove listener clears the main slot; the replace branch below keeps the
            // listener added here.
            entry.GetComponentInChildren<Button>().onClick.AddListener(()=> {

                RemoveItem(entry, true);
            });
        }
        else
        {
            // A later pick rewrites the existing entry's text and id instead of adding one, so the
            // main side holds at most one entry.
            Transform entry = MainContentPanel.GetChild(0);
            entry.GetComponentInChildren<Text>().text = idList[0];
            entry.name = mainId;
        }
        //然后把添加按钮缩小，这样就能替换掉添加的表面上看起来的效果
        MainButton.transform.localScale = Vector3.zero;
        //恢复面板的显示
        thisCan.alpha = 1;
        thisCan.blocksRaycasts = true;

        //通知隐藏掉表单选项
        Facade.Instance.ExcuteToView(new INotifier("SortAndSearchView", "ShowOrHide", false, Name));


    }

    private void MinorButtonInit(List<string> ids)
    {

        diagnosisList = ids;

        //次诊断是可以往下增加的
        //传回来的数据为编号数据
        //根据编号数列查询对应的诊断名称
        //第一个是主要诊断，先去掉第一个

        List<string> idList = new List<string>();
        // Starts at 1 to skip the main id, so ids [a, b, c] give minor ids [b, c].
        for (int i = 1; i < ids.Count; i++)
        {
            idList.Add(ids[i]);
        }


        int counts = idList.Count;

        // With no minor ids the old entries go, all but the add button (the last child), and the
        // screen comes back and the search form closes, as after a pick.
        if (counts.Equals(0))
        {
            // Starts at childCount - 2 so the last child, the add button, survives.
            for (int i = MinorContentPanel.childCount - 2; i >= 0; i--)
            {
                Object.Destroy(MinorContentPanel.GetChild(i).gameObject);
            }
            ShowOrHide(true);
            Facade.Instance.ExcuteToView(new INotifier("SortAndSearchView", "ShowOrHide", false, Name));
            return;
        }

        //列表里面从id到name
        List<string> names = getname(idList);

        #region 写数据

        //倒序清空缓存
        int max = MinorContentPanel.childCount;
        // The decrement both takes the last child as the add button and leaves max as the number
        // of old entries to destroy.
        Transform addButton = MinorContentPanel.GetChild(--max);
        for (int i = max - 1; i >= 0; i--)
        {
            Transform oldEntry = MinorContentPanel.GetChild(i);
            Object.Destroy(oldEntry.gameObject);
        }

        //实例预制体，然后赋值
        for (int i = 0; i < counts; i++)
        {
            // New entries are appended after the old ones, which Destroy removes only at the end
            // of the frame; SetAsLastSibling below then moves the add button after them.
            Transform child = Object.Instantiate(diagnosisButtonItem, MinorContentPanel, false);
            child.GetComponentInChildren<Button>().onClick.AddListener(()=> {
                RemoveItem(child);
            });
            child.GetComponentInChildren<Text>().text = names[i];
            // The GameObject name holds the id so that RemoveItem can remove it from
            // diagnosisList.
            child.name = idList[i];
        }
        addButton.SetAsLastSibling();
        #endregion

        //恢复面板的显示
        thisCan.alpha = 1;
        thisCan.blocksRaycasts = true;

        //通知隐藏掉表单选项
        Facade.Instance.ExcuteToView(new INotifier("SortAndSearchView", "ShowOrHide", false, Name));
    }

    /// <summary>
    /// 通过获取编号查询数据库得到对应诊断的名称
    /// </summary>
    /// <param name="ids"></param>
    /// <returns></returns>
    private List<string> getname(List<string> ids)
    {
        List<string> names = new List<string>();
        int count = ids.Count;
        // An empty id list returns an empty name list without opening the database.
        if (count == 0) return names;

        TableData tableData = new TableData();
        tableData.tableName = "diag_3d_new_diagnosis";
        tableData.items = new string[] { "id", "name" };
        // Builds one id = condition per id, joined with OR, so ids [12, 7] give two conditions on
        // id with values 12 and 7.
        tableData.clo = new string[count];
        tableData.operation = new string[count];
        for (int i = 0; i < count; i++)
        {
            tableData.clo[i] = "id";
            tableData.operation[i] = "=";
        }
        tableData.value = ids.ToArray();
        tableData.groupId = "id";
        tableData.andOR = " OR ";
        tableData.combined = true;

        var dataBase = DataBaseProxy.GetInstance();
        var reader = dataBase.SelectWhere(tableData.tableName, tableData.items, tableData.clo, tableData.operation, tableData.value, tableData.orderByItem, tableData.groupId, tableData.andOR, tableData.combined);

        // Rows come back one per id, not in the order asked for, so each name is matched to its id,
        // not to its position; two ids may share a name.
        Dictionary<string, string> idToName = new Dictionary<string, string>();
        while (reader.Read())
        {
            idToName[reader.GetString(0)] = reader.GetString(1);
        }
        // The reader is read through before the connection is closed.
        dataBase.CloseSqlConnection();
        foreach (string item in ids)
        {
            names.Add(idToName[item]);
        }
        return names;
    }

    /// <summary>
    /// 移除条目响应方法
    /// </summary>
    /// <param name="item"></param>
    /// <param name="main"></param>
    private void RemoveItem(Transform item,bool main = false)
    {
        //清掉存储
        var id = item.name;

        if (main)
        {
            // The main slot is set to an empty string rather than removed, so the minor ids keep
            // their positions after index 0.
            diagnosisList.RemoveAt(0);
            diagnosisList.Insert(0, string.Empty);
            // Child 1 is the add button. Destroy below takes effect only at the end of the frame,
            // so the entry is still child 0 at this point.
            MainContentPanel.GetChild(1).localScale = Vector3.one;
        }
        else
        {
            // List.Remove drops only the first matching id, so a duplicate id would stay in the
            // list.
            diagnosisList.Remove(id);
        }

        //清掉UI
        Object.Destroy(item.gameObject);
    }

    #endregion
}
