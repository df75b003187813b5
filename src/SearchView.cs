/*
 * A search panel that, as the user types, queries a SQLite table picked by the current panel type
 * and shows the matching id and name rows as pooled toggle items in a virtualized list.
 * GetInstance adds the component and runs Initialize once. After that, Excute routes notifier
 * names to open, close, show, hide or search. Opening the panel opens the database and registers
 * the view, and closing it closes the connection and removes the view. Checked ids collect in the
 * static SelectedIdList, which outlives searches but is replaced whenever Initialize runs.
 */
using Mono.Data.Sqlite;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SearchView : Mediator
{
    #region UI组件
    Transform searchRoot;
    CanvasGroup canvasGroup;
    GraphicRaycaster graphicRaycaster;
    ScrollRect scrollRect;

    Transform submitButton;
    InputField searchField;
    Transform clearButton;

    GameObject toggleItem;
    Transform resultParent;
    InfinityList infinitylist;
    #endregion

    #region 业务数据
    /// <summary>
    /// idList and nameList are parallel: entry i of each comes from the same result row, and
    /// ItemInitialize indexes both with one index.
    /// </summary>
    List<string> idList;
    List<string> nameList;
    /// <summary>
    /// Toggle callbacks add ids to this list and remove them from it.
    /// </summary>
    public static List<string> SelectedIdList;
    #endregion

    public override string Name { get { return "SearchView"; } }

    public override List<string> MsgList
    {
        get
        {
            return new List<string>();
        }
    }

    Text titleText;
    Button backButton;

    public void Initialize()
    {
        searchRoot = GameManager.UIRoot.Find("SearchPanel");
        // An existing panel under UIRoot is reused; only when none is found is the prefab
        // instantiated and renamed to Name.
        if (searchRoot == null)
        {
            searchRoot = Object.Instantiate(Resources.Load<GameObject>("Prefabs/UI/Panel/SearchPanel"), GameManager.UIRoot).transform;
            searchRoot.name = Name;
            searchRoot.SetAsLastSibling();
        }

        canvasGroup = searchRoot.GetComponent<CanvasGroup>();
        graphicRaycaster = searchRoot.GetComponent<GraphicRaycaster>();
        scrollRect = searchRoot.Find("ResultPanel").GetComponent<ScrollRect>();

        submitButton = searchRoot.Find("SubmitButton");
        searchField = searchRoot.Find("SearchBox").GetComponent<InputField>();
        clearButton = searchRoot.Find("SearchBox/ClearButton");
        titleText = searchRoot.Find("TitlePanel/Text").GetComponent<Text>();
        backButton = searchRoot.Find("TitlePanel/CloseButton").GetComponent<Button>();
        clearButton.gameObject.SetActive(false);

        resultParent = searchRoot.Find("ResultPanel/ScrollRect/LayoutGroup");
        toggleItem = Resources.Load<GameObject>("Prefabs/UI/Item/ListItem_Toggle");
        // Registers the pool under the key that ItemInitialize requests, so it must exist before
        // any search builds rows.
        Facade.Instance.GetComponent<PoolManager>().AddPoolModel("ListItem_Toggle", "Prefabs/UI/Item/ListItem_Toggle", resultParent, 10, toggleItem, false, true, 5, 10);
        infinitylist = resultParent.gameObject.AddComponent<InfinityList>();
        infinitylist.ScrollView = scrollRect;
        infinitylist.ItemRegion = resultParent;
        infinitylist.VisibleCount = 13;

        idList = new List<string>();
        nameList = new List<string>();
        SelectedIdList = new List<string>();

        // Every text change runs a fresh query.
        searchField.onValueChanged.AddListener(Search);

        submitButton.GetComponent<Button>().onClick.AddListener(ClosePanel);
        backButton.onClick.AddListener(ClosePanel);

        ShowOrHide(false);

        DataBaseProxy.GetInstance().OpenDB();
    }

    void OpenPanel(string _title)
    {
        DataBaseProxy.GetInstance().OpenDB();
        Facade.Instance.ExcuteToController(new INotifier("UICommand", "AddView", Name, Name));
        titleText.text = _title;
        ShowOrHide(true);
    }

    void ClosePanel()
    {
        DataBaseProxy.GetInstance().CloseSqlConnection();
        Facade.Instance.ExcuteToController(new INotifier("UICommand", "RemoveView", Name, Name));
        ShowOrHide(false);
    }

    void ShowOrHide(bool _show)
    {
        // The panel is hidden by transparency rather than deactivation, so its components and
        // listeners stay live; turning off blocksRaycasts stops the invisible panel from catching
        // clicks.
        canvasGroup.alpha = _show ? 1 : 0;
        graphicRaycaster.ignoreReversedGraphics = !_show;
        canvasGroup.blocksRaycasts = _show;
    }

    public AppConst.PanelType panelType;
    void Search(string _key)
    {
        // Old rows and data are cleared before the empty-key check, so erasing the text leaves an
        // empty list.
        infinitylist.clearRegion();
        idList.Clear();
        nameList.Clear();
        if (string.IsNullOrEmpty(_key)) return;
        // If the panel type matches none of the three cases, tableName stays null and is passed to
        // the query as is.
        string tableName = null;

        panelType = AppConst.panelType;
        switch (panelType)
        {
            case AppConst.PanelType.LibraryCheck:
                tableName = "diag_3d_new_lab_exams";//实验室检查3d
                break;
            case AppConst.PanelType.Diagnose:
                tableName = "diag_3d_new_diagnosis";//诊断3d
                break;
            case AppConst.PanelType.Treatment:
                tableName = "diag_3d_medicines";//药物
                break;
        }
        SqliteDataReader reader = DataBaseProxy.GetInstance().SelectLikeSorted(tableName, new string[] { "id", "name" }, new string[] { "name" }, _key, null, false);
        // A null reader adds no rows, so the list is then given a count of zero.
        if (reader != null)
        {
            while (reader.Read())
            {
                idList.Add(reader.GetString(0));
                nameList.Add(reader.GetString(1));
            }
            reader.Close();
        }

        // The list receives only a count and a factory, and it calls ItemInitialize for each index
        // it needs to show.
        infinitylist.SetData(idList.Count, ItemInitialize);
    }

    Transform ItemInitialize(int _index)
    {
        Transform _tf = PoolManager.Instance.GetGameObject("ListItem_Toggle").transform;
        _tf.SetParent(resultParent, false);
        _tf.localScale = Vector3.one;
        _tf.localRotation = Quaternion.identity;
        // The row is named by its id, so the selection check and the toggle callback work with
        // ids, not labels.
        _tf.name = idList[_index];
        Toggle toggle = _tf.GetComponent<Toggle>();
        // Restores the checked state, so a row selected earlier shows as checked when a later
        // search brings it back.
        toggle.isOn = SelectedIdList.Contains(_tf.name);
        _tf.Find("Label").GetComponent<Text>().text = nameList[_index];
        // Pooled rows keep their earlier listeners, so those are dropped before binding this row's
        // id.
        toggle.onValueChanged.RemoveAllListeners();
        toggle.onValueChanged.AddListener((bool _on) => { ItemValueChange(_on, _tf.name); });
        return _tf;
    }

    void ItemValueChange(bool _on, string _id)
    {
        // Adding an id that is already present stores it twice, and Remove drops only one
        // occurrence.
        if (_on) SelectedIdList.Add(_id);
        else SelectedIdList.Remove(_id);
    }

    void ClearResultList()
    {
        infinitylist.clearRegion();
    }

    static SearchView instance;
    /// <summary>
    /// The component is created on the given GameObject only on the first call; later calls ignore
    /// _go.
    /// </summary>
    public static SearchView GetInstance(GameObject _go)
    {
        if (instance == null)
        {
            instance = _go.AddComponent<SearchView>();
            instance.Initialize();
        }
        return instance;
    }

    public override void Excute(INotifier _inotifier)
    {
        switch (_inotifier.Name)
        {
            // For Open the body becomes the title text, and for Search it becomes the search key.
            case "Open":
                OpenPanel(_inotifier.Body.ToString());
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
            case "Search":
                Search(_inotifier.Body.ToString());
                break;
        }
    }
}
