/*
 * Drives a pooled, scrolling pick list for browsing hierarchical SQLite tables of lab exams,
 * diagnoses or treatments, searching them by keyword and collecting selections. Each browse step
 * builds a TableData. DataLoad runs that query, and OptionInit routes the reader to the panel's
 * Option method, which fills the parallel idList, nameList and isLeaf lists, hands them to the
 * InfinityList and appends a breadcrumb button to MenuPanel. Leaf rows become toggles that update
 * the per-panel selection collections, and non-leaf rows become buttons that descend one level
 * through menuDelegate. The number of breadcrumbs in MenuPanel doubles as the current depth.
 * SubmitButton and CloseButton report back to the owning view through Facade notifications.
 */
using Mono.Data.Sqlite;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Created through GetInstance. The three selection collections are built once in Initialize and
/// kept across panel switches and searches, while the row lists are rebuilt on every load.
/// </summary>
public class SortAndSearchView : Mediator {
    private Transform sortAndSearchPanel;
    private CanvasGroup canvasGroup;
    private ScrollRect scrollRect;
    private Transform submitButton;
    private Text submitText;
    private Transform content;
    private GameObject listItemButtonPrefabs;
    private Transform menuButtonPrefabs;
    private Transform MenuPanel;
    private InputField searchInput;
    private static SortAndSearchView instance = null;
    private string preKeywords;
    /// <summary>
    /// Parallel lists: index i of idList, nameList and isLeaf describes the same row, and
    /// idList.Count is the row count given to InfinityList, so every add must touch all three.
    /// </summary>
    private List<string> idList = new List<string>();
    private List<string> nameList = new List<string>();
    private List<bool> isLeaf = new List<bool>();

    private ToggleGroup toggleGroup;

    private delegate void MenuDelegate(Transform menu);
    /// <summary>
    /// OptionInit sets this to the current panel's ButtonProcess, and non-leaf list buttons invoke
    /// it. Breadcrumb buttons capture their own delegate in MenuInit instead.
    /// </summary>
    private MenuDelegate menuDelegate;
    /// <summary>
    /// Name and caption for the next breadcrumb that MenuInit creates. The ButtonProcess for the
    /// clicked button sets them, or an Option method sets root values when MenuPanel is empty.
    /// </summary>
    private string buttonName;
    private string buttonShowName;

    private InfinityList infinitylist;
    private GameObject toggleItem;
    /// <summary>
    /// 选中的筛选界面：检验，诊断
    /// </summary>
    AppConst.PanelType panelType;

    /// <summary>
    /// 选中的检验项目ID列表
    /// </summary>
    private Dictionary<string, string> SelectedAXIdList;
    /// <summary>
    /// 选中的诊断项目ID列表
    /// </summary>
    private List<string> SelectedDiagnosisIDList;
    /// <summary>
    /// 选中的治疗项目ID列表
    /// </summary>
    private List<string> SelectedTreatmentIDList;

    /// <summary>
    /// True while picking the main diagnosis (slot 0 of SelectedDiagnosisIDList), false while
    /// picking secondary ones. It changes how diagnosis toggles are drawn, saved and submitted.
    /// </summary>
    public static bool mainOrMinor = false;
    //单例
    public static SortAndSearchView GetInstance(GameObject _go) {
        // The first caller's GameObject receives the component and Initialize runs once. Later
        // calls ignore _go, so callers may pass null once the instance exists.
        if (instance == null) {
            instance = _go.AddComponent<SortAndSearchView>();
            instance.Initialize();
        }
        return instance;
    }
    public override string Name {
        get { return "SortAndSearchView"; }
    }
    public override List<string> MsgList {
        get { return new List<string>(); }
    }

    public void Initialize() {
        //存储选中的界面
        SelectedAXIdList = new Dictionary<string, string>();
        // Slot 0 is reserved for the main diagnosis and starts as the empty string; RemoveAt(0)
        // and SelectedDiagnosisIDList[0] elsewhere depend on this list never being empty.
        SelectedDiagnosisIDList = new List<string>() { String.Empty };
        SelectedTreatmentIDList = new List<string>();
        //初始化界面
        sortAndSearchPanel = Instantiate(Resources.Load<GameObject>("Prefabs/UI/Panel/SortAndSearchPanel"), IllnessView.GetInstance(null).illnessPanel).transform;
        //界面默认为检验界面
        panelType = AppConst.PanelType.LibraryCheck;

        canvasGroup = sortAndSearchPanel.GetComponent<CanvasGroup>();
        sortAndSearchPanel.Find("CheakButton").GetComponent<Button>().onClick.AddListener(SubmitButton);
        scrollRect = sortAndSearchPanel.Find("Scroll View").GetComponent<ScrollRect>();

        //提交按钮
        submitButton = sortAndSearchPanel.Find("CheakButton");
        // OptionInit rewrites this label to match the panel type whenever data loads.
        submitText = submitButton.GetComponentInChildren<Text>();
        //筛选内容Panel
        content = sortAndSearchPanel.Find("Scroll View/Viewport/Content");
        toggleGroup = content.GetComponent<ToggleGroup>();

        // The list component on Content receives the row count and the ListInit factory from
        // dataFill and Search.
        infinitylist = content.GetComponent<InfinityList>();
        //按钮预制体
        menuButtonPrefabs = sortAndSearchPanel.Find("TopPanel/Button");
        //菜单界面
        MenuPanel = sortAndSearchPanel.Find("TopPanel/MenuPanel");
        //搜索输入框
        searchInput = sortAndSearchPanel.Find("TopPanel/SearchBox").GetComponent<InputField>();
        // Search runs both when editing ends and when the search button is pressed. An empty field
        // is ignored inside Search.
        searchInput.onEndEdit.AddListener(Search);
        searchInput.transform.Find("SearchButton").GetComponent<Button>().onClick.AddListener(() => Search(searchInput.text));
        // The clear button does more than clear the text: CloseButton empties the row data and
        // hands control back to the owning view.
        searchInput.transform.Find("ClearButton").GetComponent<Button>().onClick.AddListener(CloseButton);
        //按钮预制体
        listItemButtonPrefabs = Resources.Load<GameObject>("Prefabs/UI/Item/ListItem_Button");
        // Two pools are registered, one for category buttons and one for leaf toggles. ListInit
        // draws from them by these exact keys, so the names must match.
        Facade.Instance.GetComponent<PoolManager>().AddPoolModel("ListItem_Button", string.Empty, GameManager.UIRoot, 20, listItemButtonPrefabs, false, true, 5, 10);
        toggleItem = Resources.Load<GameObject>("Prefabs/UI/Item/ListItem_Toggle");
        Facade.Instance.GetComponent<PoolManager>().AddPoolModel("ListItem_Toggle", "Prefabs/UI/Item/ListItem_Toggle", GameManager.UIRoot, 10, toggleItem, false, true, 5, 10);
        //隐藏筛选界面
        ShowOrHide(false);
    }

    private void ShowOrHide(bool _show) {
        canvasGroup.alpha = _show ? 1 : 0;
        canvasGroup.blocksRaycasts = _show;
        if (!_show) {
            // childCount is read once and child 0 is destroyed on each pass, because
            // DestroyImmediate removes the child at once and shifts the rest down. Hiding
            // therefore discards the whole breadcrumb trail.
            int _maxIndex = MenuPanel.childCount;
            for (int i = 0; i < _maxIndex; i++) {
                DestroyImmediate(MenuPanel.GetChild(0).gameObject);
            }
        }
    }

    /// <summary>
    /// Clears the search box, runs the query, and closes the connection only after OptionInit has
    /// read every row it needs.
    /// </summary>
    private void DataLoad(TableData data, string panelName) {
        searchInput.text = string.Empty;
        DataBaseProxy dataBase = DataBaseProxy.GetInstance();
        SqliteDataReader reader = dataBase.SelectWhere(data.tableName, data.items, data.clo, data.operation, data.value, data.orderByItem, data.groupId, data.andOR, Combined: data.combined);
        OptionInit(panelName, reader);
        dataBase.CloseSqlConnection();
    }

    /// <param name="name">数据接收的面板 用于区分不同功能界面和界面下的不同操作</param>
    private void OptionInit(string name, SqliteDataReader childReader) {
        // The sender name picks the panel type, the submit label and the button handler together,
        // so later clicks route to the matching ButtonProcess. Unknown names leave all state
        // untouched.
        switch (name) {
            case "AXView":
                panelType = AppConst.PanelType.LibraryCheck;
                menuDelegate = AXButtonProcess;
                submitText.text = "检查";
                AXOption(childReader);
                break;
            case "DiagnosisView":
                panelType = AppConst.PanelType.Diagnose;
                menuDelegate = DiagnosisButtonProcess;
                submitText.text = "诊断";
                DiagnosisOption(childReader);
                break;
            case "TreatmentView":
                menuDelegate = TreatmentButtonProcess;
                panelType = AppConst.PanelType.Treatment;
                submitText.text = "治疗";
                TreatmentOption(childReader);
                break;
            default:
                break;
        }
    }
    //搜索的方法
    private void Search(string _key) {
        var _childCount = MenuPanel.childCount;
        // An empty key returns before the lists are cleared, so the list view, its lists and the
        // menu bar stay as they are.
        if (_key == null || _key.Equals(string.Empty))
            return;
        else {
            // Destroy takes effect later in the frame, so the indices stay valid while the
            // breadcrumb trail is cleared from the last child down.
            for (int i = _childCount - 1; i >= 0; i--) {
                Destroy(MenuPanel.GetChild(i).gameObject);

            }
        }
        //清空现有列表
        idList.Clear();
        nameList.Clear();
        isLeaf.Clear();
        string tableName = null;
        // Search uses the flat table for the current panel. Every match is added as a leaf toggle,
        // so results can be selected without navigating the categories.
        switch (panelType) {
            case AppConst.PanelType.LibraryCheck:
                tableName = "diag_3d_new_lab_exams";
                break;
            case AppConst.PanelType.Diagnose:
                tableName = "diag_3d_new_diagnosis";
                break;
            case AppConst.PanelType.Treatment:
                tableName = "diag_3d_medicines";
                break;
        }
        DataBaseProxy dbx = DataBaseProxy.GetInstance();
        // Columns id and name come back at positions 0 and 1, which the loop below reads.
        SqliteDataReader reader = dbx.SelectLikeSorted(tableName, new string[] { "id", "name" }, new string[] { "name" }, _key, "name", true);
        //返回列表
        while (reader.Read()) {
            idList.Add(reader.GetString(0));
            nameList.Add(reader.GetString(1));
            isLeaf.Add(true);
        }
        dbx.CloseSqlConnection();
        infinitylist.SetData(idList.Count, ListInit);
    }

    private Transform ItemInitialize(int _index) {
        Transform _go = PoolManager.Instance.GetGameObject("ListItem_Toggle").transform;
        _go.localScale = Vector3.one;
        _go.localRotation = Quaternion.identity;
        string _tfName = idList[_index];
        string _tfTextShow = nameList[_index];
        _go.name = _tfName;
        var _toggle = _go.GetComponent<Toggle>();
        switch (panelType) {
            case AppConst.PanelType.LibraryCheck:
                _toggle.interactable = !SelectedAXIdList.ContainsKey(_go.name);
                break;
            case AppConst.PanelType.Diagnose:
                _toggle.interactable = !SelectedDiagnosisIDList.Contains(_go.name);
                break;
            case AppConst.PanelType.Treatment:
                _toggle.interactable = !SelectedTreatmentIDList.Contains(_go.name);
                break;
            default:
                break;
        }
        _go.Find("Label").GetComponent<Text>().text = nameList[_index];
        _toggle.onValueChanged.AddListener((bool _on) => { ItemValueChange(_on, _tfName, _tfTextShow); });
        return _go;
    }

    /// <summary>
    /// Applies one toggle change to the current panel's selection. Lab exams are keyed by display
    /// name with the id as the value, which is why ListInit also looks them up by name.
    /// </summary>
    private void ItemValueChange(bool _on, string _id, string name = null) {
        if (_on) {
            switch (panelType) {
                case AppConst.PanelType.LibraryCheck:
                    SelectedAXIdList.Add(name, _id);
                    break;
                case AppConst.PanelType.Diagnose:
                    if (mainOrMinor) {

                        // Main mode keeps a single main diagnosis: the slot-0 id is replaced
                        // rather than added, so the list length does not change here.
                        SelectedDiagnosisIDList.RemoveAt(0);
                        SelectedDiagnosisIDList.Insert(0, _id);
                    }
                    else {
                        // Guards against duplicates: switching a toggle on for an id that is
                        // already present leaves the list unchanged.
                        if (!SelectedDiagnosisIDList.Contains(_id)) {
                            SelectedDiagnosisIDList.Add(_id);
                        }
                    }
                    break;
                case AppConst.PanelType.Treatment:
                    if (!SelectedTreatmentIDList.Contains(_id)) {
                        SelectedTreatmentIDList.Add(_id);
                    }
                    break;
                default:
                    break;
            }
        }
        else {
            switch (panelType) {
                case AppConst.PanelType.LibraryCheck:
                    SelectedAXIdList.Remove(name);
                    break;
                case AppConst.PanelType.Diagnose:
                    if (mainOrMinor) {
                        // Unselecting the main diagnosis puts the empty placeholder back, so slot
                        // 0 still exists for diaOption and SubmitButton.
                        SelectedDiagnosisIDList.RemoveAt(0);
                        SelectedDiagnosisIDList.Insert(0, string.Empty);
                    }
                    else {
                        // In minor mode the main diagnosis is kept even if its id arrives here.
                        // List.Remove drops only the first match.
                        if (!SelectedDiagnosisIDList[0].Equals(_id))

                            SelectedDiagnosisIDList.Remove(_id);
                    }
                    break;
                case AppConst.PanelType.Treatment:
                    SelectedTreatmentIDList.Remove(_id);
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// 按钮中关闭操作
    /// </summary>
    private void CloseButton() {
        // Empties the rows, then hands control to the owning view. The diagnosis view receives
        // AddButtonProcess with an empty string, and the other two receive ShowOrHide true.
        ContentDataClear();
        switch (panelType) {
            case AppConst.PanelType.LibraryCheck:
                Facade.Instance.ExcuteToView(new INotifier("AXView", "ShowOrHide", true, this.Name));
                break;
            case AppConst.PanelType.Diagnose:
                Facade.Instance.ExcuteToView(new INotifier("DiagnosisView", "AddButtonProcess", string.Empty, this.Name));
                break;
            case AppConst.PanelType.Treatment:
                Facade.Instance.ExcuteToView(new INotifier("TreatmentView", "ShowOrHide", true, this.Name));
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Rows whose first column is null are skipped. Every other row is added with its name stripped
    /// of backslashes and spaces, e.g. "a \b c" shows as "abc".
    /// </summary>
    private void TreatmentOption(SqliteDataReader childReader) {
        ContentDataClear();
        if ((MenuPanel.childCount.Equals(0))) {
            buttonName = "目录";
            buttonShowName = "目录";
        }
        while (childReader.Read()) {
            if (!childReader.IsDBNull(0)) {
                // Column 3 is is_lower in TreatmentButtonProcess's query, read through ToString so
                // a numeric or text 1 both match. A match becomes a leaf keyed by id; any other
                // value makes a category keyed by drug_id, which later becomes the parent_id
                // filter.
                if (childReader.GetValue(3).ToString() == "1") {
                    idList.Add(childReader.GetString(0));
                    nameList.Add(childReader.GetString(2).Replace("\\", string.Empty).Replace(" ", string.Empty));
                    isLeaf.Add(true);
                }
                else {
                    idList.Add(childReader.GetValue(1).ToString());
                    nameList.Add(childReader.GetString(2).Replace("\\", string.Empty).Replace(" ", string.Empty));
                    isLeaf.Add(false);
                }
            }
        }
        dataFill();
        MenuInit(TreatmentButtonProcess);
    }

    /// <summary>
    /// Finds the clicked button's position in MenuPanel. A list button is not in MenuPanel, so the
    /// loop runs out and i equals the breadcrumb count.
    /// </summary>
    private void TreatmentButtonProcess(Transform _go) {
        buttonName = _go.name;
        buttonShowName = _go.GetComponentInChildren<Text>().text;
        int _childCount = MenuPanel.childCount;
        int i = 0;
        for (; i < _childCount; i++) {
            Transform _child = MenuPanel.GetChild(i);
            if (_child.name.Equals(_go.name)) {
                break;
            }
        }
        TableData data = new TableData();
        data.tableName = "diag_3d_medicines";
        data.items = new string[] { "id", "drug_id", "name", "is_lower" };
        data.orderByItem = string.Empty;
        data.groupId = string.Empty;
        data.andOR = string.Empty;
        data.combined = false;
        // Only the first breadcrumb (i == 0) reloads the top level (level = 1). Any other click
        // loads the rows whose parent_id is the clicked name, e.g. a category named "42" lists the
        // rows with parent_id = "42".
        if (i != 0) {
            data.clo = new string[] { "parent_id" };
            data.operation = new string[] { "=" };
            data.value = new string[] { buttonName };
        }
        else {
            data.clo = new string[] { "level" };
            data.operation = new string[] { "=" };
            data.value = new string[] { "1" };
        }
        DataLoad(data, "TreatmentView");
    }

    /// <summary>
    /// Builds the diagnosis rows for the current depth and appends the breadcrumb for it.
    /// </summary>
    private void DiagnosisOption(SqliteDataReader childReader) {
        ContentDataClear();
        int _childCount = MenuPanel.childCount;
        bool _canLoadData = false;
        if (_childCount.Equals(0)) {
            buttonName = "目录";
            buttonShowName = "目录";
        }
        while (childReader.Read()) {
            // A null second column marks a grouped category row, whose single value is both id and
            // label. Otherwise column 0 is the id and column 1 is the name.
            if (childReader.IsDBNull(1)) {
                // With exactly one breadcrumb, a category equal to buttonName loads that
                // department's diagnoses directly through DiagnosisButtonProcess(). That nested
                // DataLoad runs DiagnosisOption again and handles the breadcrumb, so _canLoadData
                // stops this call from adding another.
                if ((childReader.GetString(0) == buttonName && _childCount.Equals(1))) {
                    DiagnosisButtonProcess();
                    _canLoadData = true;
                }
                else {
                    idList.Add(childReader.GetString(0));
                    isLeaf.Add(false);
                    nameList.Add(childReader.GetString(0));
                }
            }
            else {
                idList.Add(childReader.GetString(0));
                isLeaf.Add(true);
                nameList.Add(childReader.GetString(1));
            }
        }
        dataFill();
        if (!_canLoadData)
            MenuInit(DiagnosisButtonProcess);
    }
    /// <summary>
    /// Builds the diagnosis query from the depth of the clicked button, or from buttonName alone
    /// when no button is given.
    /// </summary>
    private void DiagnosisButtonProcess(Transform _go = null) {
        preKeywords = null;
        TableData data = new TableData();
        data.tableName = "diag_3d_new_diagnosis";
        if (_go != null) {
            buttonName = _go.name;
            buttonShowName = _go.GetComponentInChildren<Text>().text;
            int _childCount = MenuPanel.childCount;
            int i = 0;
            for (; i < _childCount; i++) {
                Transform _child = MenuPanel.GetChild(i);
                if (_child.name.Equals(_go.name)) {
                    break;
                }
                // preKeywords ends as the name of the breadcrumb just before the match, or as the
                // last breadcrumb when a list button was clicked. It supplies the parent filter
                // for depths 2 and 3.
                preKeywords = _child.name;
            }
            // Depth is the number of breadcrumbs before the clicked button. E.g. with breadcrumbs
            // root and CatA, clicking the list button DeptX gives i = 2 and preKeywords = CatA, so
            // the query groups clinical values where top_category_name = CatA AND department_name
            // = DeptX.
            switch (i) {//跳转的级数
                // Root level: distinct top_category_name values, grouped, with no filter.
                case 0:
                    data.items = new string[] { "top_category_name" };
                    data.clo = new string[] { };
                    data.operation = new string[] { };
                    data.groupId = "top_category_name";
                    data.value = new string[] { };
                    data.combined = true;
                    break;
                case 1:
                    data.items = new string[] { "department_name" };
                    data.clo = new string[] { "top_category_name" };
                    data.operation = new string[] { " = " };
                    data.value = new string[] { buttonName };
                    data.groupId = "department_name";
                    data.combined = true;
                    break;
                case 2:
                    data.andOR = "AND ";
                    data.items = new string[] { "clinical" };
                    data.clo = new string[] { "top_category_name", "department_name" };
                    data.operation = new string[] { " = ", " = " };
                    data.value = new string[] { preKeywords, buttonName };
                    data.groupId = "clinical";
                    data.combined = true;
                    break;
                // The deepest level returns id and name pairs, which DiagnosisOption turns into
                // selectable leaves.
                case 3:
                    data.andOR = "AND ";
                    data.items = new string[] { "id", "name" };
                    data.clo = new string[] { "department_name", "clinical" };
                    data.operation = new string[] { " = ", " = " };
                    data.value = new string[] { preKeywords, buttonName };
                    break;
            }
        }
        else {
            // Without a button, lists the diagnoses of the department held in buttonName. The
            // shortcut in DiagnosisOption relies on this.
            data.items = new string[] { "id", "name" };
            data.clo = new string[] { "department_name" };
            data.operation = new string[] { " = " };
            data.value = new string[] { buttonName };
        }
        DataLoad(data, "DiagnosisView");
    }

    private void AXOption(SqliteDataReader childReader) {
        ContentDataClear();
        // The first row is read only to test its slug in column 2, and the loop below starts from
        // the next row. A two-character slug adds a synthetic category with id ":dbx" and sets the
        // breadcrumb to the root name ":".
        if (childReader.Read()) {
            if (childReader.GetString(2).Length.Equals(2)) {
                idList.Add(":dbx");
                nameList.Add("常规检查");
                isLeaf.Add(false);
                buttonName = ":";
                buttonShowName = "目录";
            }
        }
        while (childReader.Read()) {
            // Ids are built as "id:slug" so AXButtonProcess can recover the slug by splitting on
            // ':'. An is_leaf value of "1" makes the row a toggle.
            idList.Add(childReader.GetString(0) + ":" + childReader.GetString(2));
            nameList.Add(childReader.GetString(1));
            isLeaf.Add(childReader.GetString(3).Equals("1"));
        }

        dataFill();
        MenuInit(AXButtonProcess);
    }

    /// <summary>
    /// Takes the slug after the colon and picks SQL LIKE patterns by its length. The patterns are
    /// joined with OR and ordered by id, and each underscore matches exactly one character.
    /// </summary>
    private void AXButtonProcess(Transform _go) {
        buttonName = _go.name;
        buttonShowName = _go.GetComponentInChildren<Text>().text;
        string showType = _go.name.Split(':')[1];
        TableData data = new TableData();
        data.tableName = "diag_3d_new_lab_exams";
        data.items = new string[] { "id", "name", "slug", "is_leaf" };
        data.orderByItem = "id";
        data.andOR = "OR ";
        // Slug length 6: children are the 9-character slugs that begin with it.
        if (showType.Length + 3 == 9) {
            data.clo = new string[] { "slug" };
            data.operation = new string[] { " Like " };
            data.value = new string[] { showType + "___" };

        }
        else if (showType.Length + 4 == 8) {
            // Slug length 4: two depths at once, e.g. "ABCD" matches "ABCD__" and "ABCD00___".
            data.clo = new string[] { "slug", "slug" };
            data.operation = new string[] { " Like ", " Like " };
            data.value = new string[] { showType + "__", showType + "00___" };
        }
        else if (showType.Length + 5 == 8) {
            // Slug length 3: 6-character slugs that begin with it, e.g. the synthetic ":dbx" gives
            // "dbx___".
            data.clo = new string[] { "slug" };
            data.operation = new string[] { " Like " };
            data.value = new string[] { showType + "___" };
        }
        else if (showType.Length == 2) {
            // Slug length 2: three depths at once, e.g. "AB" matches "AB__", "AB00__" and
            // "AB0000___".
            data.clo = new string[] { "slug", "slug", "slug" };
            data.operation = new string[] { " Like ", " Like ", " Like " };
            data.value = new string[] { showType + "__", showType + "00__", showType + "0000___" };
        }
        else {
            // Any other length appends "__". The root ":" splits into two empty strings, so its
            // pattern is "__", which matches every two-character slug.
            data.clo = new string[] { "slug" };
            data.operation = new string[] { " Like " };
            data.value = new string[] { showType + "__" };
        }

        DataLoad(data, panelName: "AXView");
    }

    /// <summary>
    /// Rebuilds the list view from the current rows. InfinityList gets the count and calls ListInit
    /// for each index.
    /// </summary>
    private void dataFill() {
        infinitylist.SetData(idList.Count, ListInit);
    }

    /// <summary>
    /// Builds the row at an index from pooled objects. Leaves become toggles that show the saved
    /// selection; other rows become buttons that run menuDelegate with this row's transform.
    /// </summary>
    private Transform ListInit(int index) {
        Transform _go;
        string _id = idList[index];
        string nameShow = nameList[index];
        if (isLeaf[index]) {
            _go = PoolManager.Instance.GetGameObject("ListItem_Toggle").transform;
            Toggle _toggle = _go.GetComponent<Toggle>();
            // The group is cleared first, so a reused toggle joins toggleGroup only when diaOption
            // puts it there in main-diagnosis mode.
            _toggle.group = null;
            switch (panelType) {
                case AppConst.PanelType.LibraryCheck:
                    // Lab selections are keyed by display name, matching ItemValueChange.
                    _toggle.isOn = SelectedAXIdList.ContainsKey(nameShow);
                    break;
                case AppConst.PanelType.Diagnose:
                    diaOption(_id, _toggle);
                    break;
                case AppConst.PanelType.Treatment:
                    _toggle.isOn = SelectedTreatmentIDList.Contains(_id);
                    break;
            }
            // isOn is restored before this listener is attached, so setting it does not pass
            // through the new listener.
            _toggle.onValueChanged.AddListener((bool value) => { ItemValueChange(value, _id, nameShow); });
        }
        else {
            _go = PoolManager.Instance.GetGameObject("ListItem_Button").transform;
            Button button = _go.GetComponent<Button>();
            // Pooled buttons are reused, so old listeners are dropped before the new one is added.
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() => { menuDelegate(_go); });

        }
        _go.localScale = Vector3.one;
        _go.localRotation = Quaternion.identity;
        // The id becomes the object name, and the ButtonProcess methods read it back as the next
        // query key.
        _go.name = _id;
        _go.GetComponentInChildren<Text>().text = nameShow;
        return _go;
    }

    private void ContentDataClear() {
        idList.Clear();
        nameList.Clear();
        isLeaf.Clear();
    }

    /// <summary>
    /// Appends a breadcrumb named buttonName and captioned buttonShowName, colored by position.
    /// Positions 1 to 4 get distinct colors, and deeper ones reuse the first.
    /// </summary>
    private void MenuInit(MenuDelegate menudelegate) {
        Transform menu = Instantiate(menuButtonPrefabs, MenuPanel, false);
        menu.gameObject.SetActive(true);
        menu.GetComponentInChildren<Text>().text = buttonShowName;
        menu.name = buttonName;
        Image menuImage = menu.GetComponent<Image>();
        switch (MenuPanel.childCount) {
            case 1:
                menuImage.color = new Color(0.31f, 0.61f, 0.89f, 1);
                break;
            case 2:
                menuImage.color = new Color(0.98f, 0.55f, 0.55f, 1);
                break;
            case 3:
                menuImage.color = new Color(0.647f, 0.6f, 0.784f, 1);
                break;
            case 4:
                menuImage.color = new Color(0.314f, 0.812f, 0.49f, 1);
                break;
            default:
                menuImage.color = new Color(0.31f, 0.61f, 0.89f, 1);
                break;
        }
        menu.GetComponent<Button>().onClick.RemoveAllListeners();
        // Order matters here. The delegate reloads and appends a new breadcrumb, then
        // RemoveMenuButtonsAfter drops everything after the clicked one, including that new one,
        // so the clicked breadcrumb ends up last.
        menu.GetComponent<Button>().onClick.AddListener(() => {
            menudelegate(menu);
            RemoveMenuButtonsAfter(menu);
        });
    }

    /// <summary>
    /// Matches by name, so the first breadcrumb with the clicked name is the cut point. Destroy
    /// takes effect later, so childCount and the indices stay valid during the loop.
    /// </summary>
    private void RemoveMenuButtonsAfter(Transform menu) {
        int childCount = MenuPanel.childCount;
        bool start = false;
        for (int i = 0; i < childCount; i++) {
            GameObject child = MenuPanel.GetChild(i).gameObject;
            if (!start) {
                if (child.name.Equals(menu.name))
                    start = true;
            }
            else
                Destroy(child);
        }
    }

    /// <summary>
    /// In main mode, a diagnosis already chosen as secondary is locked and the rest join
    /// toggleGroup so only one can be on. In minor mode, the main diagnosis is locked. isOn shows
    /// whether the id is anywhere in the list.
    /// </summary>
    private void diaOption(string id, Toggle toggle) {
        bool _first = SelectedDiagnosisIDList[0].Equals(id);
        bool _exist = SelectedDiagnosisIDList.Contains(id);
        if (mainOrMinor) {
            if (!_first && _exist) {
                toggle.group = null;
                toggle.interactable = false;
            }
            else {
                toggle.group = toggleGroup;
            }
        }
        else {
            if (_first) {
                toggle.interactable = false;
            }
        }
        toggle.isOn = _exist;
    }

    /// <summary>
    /// Sends the current panel's selection to the matching view. The diagnosis list goes out whole,
    /// with slot 0 as the main entry, and mainOrMinor chooses the message name.
    /// </summary>
    private void SubmitButton() {
        switch (panelType) {
            case AppConst.PanelType.LibraryCheck:
                Facade.Instance.ExcuteToView(new INotifier("AXReportView", "Open", SelectedAXIdList, this.Name));
                break;
            case AppConst.PanelType.Diagnose:
                if (mainOrMinor)
                    Facade.Instance.ExcuteToView(new INotifier("DiagnosisView", "MainButtonInit", SelectedDiagnosisIDList, this.Name));
                else
                    Facade.Instance.ExcuteToView(new INotifier("DiagnosisView", "MinorButtonInit", SelectedDiagnosisIDList, this.Name));

                break;
            case AppConst.PanelType.Treatment:
                // For treatments, builds form fields from the current case plus lists gathered by
                // other views, adding each list only when it has entries.
                Dictionary<string, string> postData = new Dictionary<string, string>();
                postData.Add("history_id", GlobalInformation.cur_Case.Id.Trim());
                postData.Add("post_hash", GlobalInformation.cur_Case.postHash);
                List<string> _axList = AXReportView.GetInstance(null).Existlist; //检验回传
                List<string> _nerousSetting = CheckResultView.GetInstance(null).NervousList;  //神经肌肉检查回传
                List<string> _physicalSetting = CheckResultView.GetInstance(null).PhysicalList; //体格检查回传
                if (_axList.Count != 0) {
                    postData.Add("lab_exam_ids", string.Join(",", _axList.ToArray()));
                }
                // Diagnoses are left out only when the list is just the empty main placeholder.
                // Otherwise all ids are joined, e.g. ["d3", "d7"] sends "d3,d7".
                if (SelectedDiagnosisIDList.Count != 1 || !string.IsNullOrEmpty(SelectedDiagnosisIDList[0])) {
                    postData.Add("diagnosis_ids", string.Join(",", SelectedDiagnosisIDList.ToArray()));
                }
                if (SelectedTreatmentIDList.Count != 0) {
                    postData.Add("treatment_ids", string.Join(",", SelectedTreatmentIDList.ToArray()));
                }
                if (_nerousSetting.Count != 0) {
                    postData.Add("physical_ids", string.Join(",", _nerousSetting.ToArray()));
                }
                if (_physicalSetting.Count != 0) {
                    postData.Add("nerve_ids", string.Join(",", _physicalSetting.ToArray()));
                }
                Facade.Instance.ExcuteToView(new INotifier("TreatmentView", "TreatmentSubmit", postData, this.Name));
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// The body type depends on the message name: a bool for ShowOrHide and a TableData for
    /// DataLoad, whose Sender picks the branch in OptionInit.
    /// </summary>
    public override void Excute(INotifier _inotifier) {
        switch (_inotifier.Name) {
            case "ShowOrHide":
                ShowOrHide((bool)_inotifier.Body);
                break;
            case "Search":

                break;
            case "DataLoad":
                DataLoad((TableData)_inotifier.Body, _inotifier.Sender);
                break;
            default:
                break;
        }
    }
}

/// <summary>
/// Query description passed to DataBaseProxy.SelectWhere. clo, operation and value are parallel
/// arrays with one entry per condition.
/// </summary>
public struct TableData {
    /// <summary>
    /// 表名
    /// </summary>
    public string tableName;
    /// <summary>
    /// 字段名
    /// </summary>
    public string[] items;
    /// <summary>
    /// where字段
    /// </summary>
    public string[] clo;
    /// <summary>
    /// 运算符
    /// </summary>
    public string[] operation;
    /// <summary>
    /// 值
    /// </summary>
    public string[] value;
    /// <summary>
    /// 组ID
    /// </summary>
    public string groupId;
    /// <summary>
    /// 排序项
    /// </summary>
    public string orderByItem;
    /// <summary>
    /// 条件连接符
    /// </summary>
    public string andOR;
    /// <summary>
    /// 是否联合 默认为false
    /// </summary>
    public bool combined;
    /// <summary>
    /// The constructor defaults andOR to "or " and groupId to empty, whereas new TableData() leaves
    /// every field null or false until it is assigned.
    /// </summary>
    public TableData(string tableName, string[] items, string[] clo, string[] operation, string[] value, string orderByItem, string groupId = "", string andOR = "or ", bool combined = false) {
        this.tableName = tableName;
        this.items = items;
        this.clo = clo;
        this.operation = operation;
        this.value = value;
        this.groupId = groupId;
        this.orderByItem = orderByItem;
        this.andOR = andOR;
        this.combined = combined;
    }

}
