/*
 * Plays the examination through the app's UI with AppHarness actions (click, type, slide, scroll)
 * and checks the screen text, the server's request log and the data the server stored. Rows turns
 * a node's visible children into one string per row, so a list can be compared as a string array.
 * Exam, Pick, Examine and Submit build an examination step by step, each calling the one before
 * it. Tests record AppHarness.Server.Log.Count before an action and read Since(mark) for the
 * requests made after it. Case is the history id of the case opened by default.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static AppHarness;

// The examination's jobs of ../shared/JOBS.md (9-15) through the player's scene and loop.
public class ExaminationJobTests
{
    const string Case = "782671c0019800ea";
    /// <summary>
    /// Panel paths reused by the tests; Rows and AppHarness match them against visible node paths.
    /// </summary>
    const string Tree = "SortAndSearchPanel/Scroll View/Viewport/Content", Log = "ResultPanel/BottomPanel/Scroll View/Viewport/Content";
    const string Parsing = "ParsingPanel/Scroll View/Viewport/Content", Report = "ReportResultPanel/ListPanel/ScrollRect/LayoutGroup";
    const string CheckResult = "CheckResultPanel/Panel/", Warning = "WarningPanel/BackGround/";

    // ---- what the screen shows ----

    /// <summary>The visible children of the node at PATH, one a row: "name [x]/[ ] locked text text..."
    /// (the child's name without "(Clone)", its toggle, then every visible Text under it).</summary>
    static List<string> Rows(string path)
    {
        // Rows relies on this list putting each node after its parent, so a Text always extends
        // the latest row that was started.
        var all = PlayerCommands.Visible();
        // When several visible nodes match the path, the last one is used.
        var parent = all.Last(n => PlayerCommands.PathMatches(n.Path, path));
        var rows = new List<string>();
        foreach (var n in all.Where(n => n.Path.StartsWith(parent.Path + "/", StringComparison.Ordinal)))
        {
            if (n.Depth == parent.Depth + 1)
            {
                Toggle toggle = n.Go.GetComponent<Toggle>();
                // With a toggle the row reads e.g. "201 [x]", or "201 [x] locked" when the toggle
                // is not interactable; without one it is only the name.
                rows.Add(n.Go.name.Replace("(Clone)", "") + (toggle == null ? "" : (toggle.isOn ? " [x]" : " [ ]") + (toggle.interactable ? "" : " locked")));
            }
            Text t = n.Go.GetComponent<Text>();
            // Every enabled Text in the child's subtree is appended after a space, e.g. "111"
            // becomes "111 血常规".
            if (t != null && t.enabled) rows[rows.Count - 1] += " " + t.text;
        }
        return rows;
    }

    /// <summary>
    /// Transform.Find also finds inactive children, so this checks that a panel exists, not that it
    /// is shown.
    /// </summary>
    static bool Exists(string name) { return GameObject.Find("Canvas").transform.Find(name) != null; }

    /// <summary>The "result" of a GET to the server stand-in, with the fallback profile's authorization.</summary>
    static JToken Get(string path)
    {
        var request = (HttpWebRequest)WebRequest.Create("http://3d.api.example" + path);
        request.Headers["Authorization"] = "Basic YOUR_CREDENTIALS";
        // Sends a GET with a basic Authorization header and returns the "result" field of the JSON
        // answer.
        using (var reader = new StreamReader(request.GetResponse().GetResponseStream())) return JObject.Parse(reader.ReadToEnd())["result"];
    }

    static void Click(string path) { AppHarness.Do("click " + path); }

    // ---- flows ----

    static void Exam()
    {
        AppHarness.Start(); // the fallback profile opens the default case
        Click("CasePanel/InfoPanel/Button");
    }

    /// <summary>A lab or treatment item found by the search box, ticked.</summary>
    static void Pick(string search, params string[] ids)
    {
        // Each id must be a row bound by the search just typed for its click to land.
        AppHarness.Do("type SortAndSearchPanel/TopPanel/SearchBox " + search);
        foreach (string id in ids) Click(Tree + "/" + id);
    }

    /// <summary>An examination up to its treatment: 腹部.触诊, nerve 腱反射, labs 111 and 161, main diagnosis 201.</summary>
    static void Examine()
    {
        Exam();
        // Physical exam: abdomen palpation, then the nerve test 腱反射, closing each result panel.
        Click("TottleGroup/CheckToggle");
        Click("FrontPanel/腹部");
        Click("LiftPanel/Panel/触诊");
        Click(CheckResult + "CloseButton");
        Click("RightPanel/Toggle");
        Click("RightPanel/Scroll View/Viewport/Content/腱反射");
        Click(CheckResult + "CloseButton");
        // Lab items 111 and 161 are ticked, then CheakButton turns them into reports, whose panel
        // is closed.
        Click("TottleGroup/AXToggle");
        Pick("血常规", "111");
        Pick("B超", "161");
        Click("SortAndSearchPanel/CheakButton");
        Click("AXReportPanel/TitlePanel/CloseButton");
        // Main diagnosis 201, confirmed through the same search panel.
        Click("TottleGroup/DiagnosisToggle");
        Click("MainDiagnosisItem/Content/AddButton");
        Pick("阑尾", "201");
        Click("SortAndSearchPanel/CheakButton");
    }

    /// <summary>The examination submitted with treatment 341.</summary>
    static void Submit()
    {
        Examine();
        Click("TottleGroup/TreatmentToggle");
        // Confirming treatment submits the examination, as Job12 shows with the upload POST.
        Pick("阑尾", "341");
        Click("SortAndSearchPanel/CheakButton");
    }

    // ---- jobs ----

    [Fact]
    public void Job09_PhysicalExam_RegionsMethodsTopBarNerveTests_RecordListsEveryResult()
    {
        Exam();
        Click("TottleGroup/CheckToggle");
        Assert.Equal("体检", TextAt("IllnessPanel/TitlePanel/Text"));
        Assert.Equal("查看记录", TextAt("IllnessPanel/TitlePanel/RecordButton/Text"));
        Assert.True(Seen("MidPanel/FrontPanel/腹部"));
        // The front figure opens first; the back one is hidden until the slider moves.
        Assert.False(Seen("MidPanel/BackPanel"));

        Click("FrontPanel/腹部");
        Assert.Equal("腹部", TextAt("LiftPanel/Panel/Title"));
        // Skip(1) passes over the title row; the four methods follow.
        Assert.Equal(new[] { "视诊 视诊", "听诊 听诊", "触诊 触诊", "叩诊 叩诊" }, Rows("LiftPanel/Panel").Skip(1).Take(4));
        // 5 × 0.143 = 0.715, compared to three decimal places.
        Assert.Equal(5 * 0.143f, GameObject.Find("Canvas").transform.Find("IllnessPanel(Clone)/CheckPanel(Clone)/LiftPanel/Panel").GetComponent<Image>().fillAmount, 3);
        Click("LiftPanel/Panel/触诊");
        Assert.Equal("腹部.触诊", TextAt(CheckResult + "TitleText"));
        Assert.Equal("右下腹麦氏点压痛（+），反跳痛（+）\n右下腹轻度肌紧张", TextAt(CheckResult + "Scroll View/Viewport/Content"));
        Click(CheckResult + "CloseButton");
        Assert.False(Seen("CheckResultPanel"));

        Click("TopPanel/ButtonPanel/一般状态");
        Assert.Equal("急性病容，神志清楚，被动屈曲体位", TextAt(CheckResult + "Scroll View/Viewport/Content"));
        Click(CheckResult + "CloseButton");

        int mark = AppHarness.Server.Log.Count;
        Click("RightPanel/Toggle");
        // Opening the nerve list makes no request.
        Assert.Empty(Since(mark)); // the nerve tests come from the local table
        Assert.Equal(new[] { "肌力 肌力", "肌张力 肌张力", "腱反射 腱反射", "巴宾斯基征 巴宾斯基征", "脑膜刺激征 脑膜刺激征" }, Rows("RightPanel/Scroll View/Viewport/Content"));
        Click("RightPanel/Scroll View/Viewport/Content/腱反射");
        // The result request carries the case id and the slug escaped for the URL.
        Assert.Contains(Since(mark), l => l.Contains("/api/nerve_exam/result?history_id=" + Case + "&slug=" + Uri.EscapeDataString("腱反射")));
        Assert.Equal("双侧膝腱反射正常对称", TextAt(CheckResult + "Scroll View/Viewport/Content"));
        Click(CheckResult + "CloseButton");

        // Sliding to 1 switches to the back figure.
        AppHarness.Do("slide LiftPanel/SelectPanel 1");
        Assert.Equal("背面", TextAt("LiftPanel/SelectPanel/Label"));
        Assert.False(Seen("MidPanel/FrontPanel"));
        Click("BackPanel/肛门直肠");
        Assert.Equal(new[] { "检查 检查" }, Rows("LiftPanel/Panel").Skip(1).Take(1));
        Click("LiftPanel/Panel/检查");
        Assert.Equal("肛门直肠", TextAt(CheckResult + "TitleText"));
        Assert.Equal("直肠指检右前方触痛", TextAt(CheckResult + "Scroll View/Viewport/Content"));
        Click(CheckResult + "CloseButton");

        Click("IllnessPanel/TitlePanel/RecordButton");
        // The record lists every result in the order examined.
        Assert.Equal(new[] {
            "ChectResult_Item 腹部.触诊 右下腹麦氏点压痛（+），反跳痛（+）\n右下腹轻度肌紧张",
            "ChectResult_Item 一般状态 急性病容，神志清楚，被动屈曲体位",
            "ChectResult_Item 腱反射 双侧膝腱反射正常对称",
            "ChectResult_Item 肝门直肠 直肠指检右前方触痛" }, Rows("CheckReportPanel/ListPanel/ScrollRect/Content"));
    }

    [Fact]
    public void Job10_LabExams_TreeByLevels_PickedItemsListedAsReports_TableOrText_Search()
    {
        Exam();
        Click("TottleGroup/AXToggle");
        Assert.Equal("辅检", TextAt("IllnessPanel/TitlePanel/Text"));
        Assert.Equal("检查", TextAt("SortAndSearchPanel/CheakButton/Text"));
        // Top-level rows are "id:code name"; none has a toggle, since they are categories.
        Assert.Equal(new[] { ":dbx 常规检查", "102:02 生化检查", "103:03 影像及特殊检查" }, Rows(Tree));

        Click(Tree + "/:dbx");
        Assert.Equal(new[] { "111:dbx001 [ ] 血常规", "112:dbx002 [ ] 尿常规", "113:dbx003 [ ] 粪常规" }, Rows(Tree));
        Click(Tree + "/111:dbx001");
        // The root breadcrumb goes back to the top level; 111 stays ticked.
        Click("MenuPanel/:");
        Click(Tree + "/102:02");
        Assert.Equal(new[] { ": 目录", "102:02 生化检查" }, Rows("SortAndSearchPanel/TopPanel/MenuPanel"));
        // Rows without a toggle open a level, rows with one are items that can be picked.
        Assert.Equal(new[] { "121:0201 肝功能", "122:0202 心肌及炎症标志物", "123:020001 [ ] 血糖", "124:020000001 [ ] 血淀粉酶" }, Rows(Tree));
        Click(Tree + "/122:0202");
        Assert.Equal(new[] { "151:020201 [ ] C反应蛋白", "152:020202 [ ] 肌钙蛋白I" }, Rows(Tree));
        Click(Tree + "/151:020201");
        Click("MenuPanel/:");
        Click(Tree + "/103:03");
        Click(Tree + "/161:030001");

        Click("SortAndSearchPanel/CheakButton");
        const string list = "AXReportPanel/ListPanel/ScrollRect/LayoutGroup";
        // The three ticked items become reports, listed by id.
        Assert.Equal(new[] { "111 血常规", "151 C反应蛋白", "161 腹部B超" }, Rows(list));
        Click(list + "/111");
        Assert.Equal("血常规", TextAt("ReportResultPanel/TitlePanel/Text"));
        var table = Rows(Report);
        // A header row plus four result rows.
        Assert.Equal(5, table.Count);
        Assert.Equal("ListResult_Item 序列 项目名称 检查结果 单位 参考范围", table[0]);
        Assert.Equal("ListResult_Item 1 白细胞计数 15.6 10^9/L 4.0-10.0", table[1]);
        Assert.Equal("ListResult_Item 2 中性粒细胞比例 86 % 50-70", table[2]);
        Click("ReportResultPanel/TitlePanel/CloseButton");
        Click(list + "/151");
        Assert.Equal("ListResult_Item 1 C反应蛋白 56 mg/L 0-8", Rows(Report).Last());
        Click("ReportResultPanel/TitlePanel/CloseButton");
        Click(list + "/161");
        Assert.Equal("腹部B超", TextAt("ReportResultPanel/TitlePanel/Text"));
        // A text report shows up as one row holding the whole text.
        Assert.Contains("右下腹可见一管状低回声结构，直径约9mm，\n加压不可压缩，周围少量积液。\n提示：急性阑尾炎。", Rows(Report).Single());
        Click("ReportResultPanel/TitlePanel/CloseButton");
        Click("AXReportPanel/TitlePanel/CloseButton");
        Assert.False(Seen("AXReportPanel"));

        AppHarness.Do("type SortAndSearchPanel/TopPanel/SearchBox 蛋白");
        // The search keeps 151 ticked from earlier.
        Assert.Equal(new[] { "134 [ ] 白蛋白", "151 [x] C反应蛋白", "152 [ ] 肌钙蛋白I" }, Rows(Tree));
        Click("IllnessPanel/TitlePanel/RecordButton");
        Assert.Equal(new[] { "111 血常规", "151 C反应蛋白", "161 腹部B超" }, Rows(list));

        // An emptied search box keeps the list, and a scroll that binds a further row still works.
        Click("AXReportPanel/TitlePanel/CloseButton");
        // Only two rows are bound at first, so the scroll has to bind the third for it to be
        // listed.
        At(Tree).Last().Go.GetComponent<InfinityList>().VisibleCount = 2;
        AppHarness.Do("type SortAndSearchPanel/TopPanel/SearchBox 常规");
        // Typing with no text empties the search box.
        AppHarness.Do("type SortAndSearchPanel/TopPanel/SearchBox");
        AppHarness.Do("scroll SortAndSearchPanel/Scroll View 0");
        Assert.Equal(new[] { "110 [ ] 常规检查", "111 [x] 血常规", "112 [ ] 尿常规" }, Rows(Tree));
    }

    [Fact]
    public void Job11_Diagnosis_CategoriesToDiagnoses_MainAndMinors_Removable_Search()
    {
        Exam();
        Click("TottleGroup/DiagnosisToggle");
        Assert.Equal("诊断", TextAt("IllnessPanel/TitlePanel/Text"));
        Click("MainDiagnosisItem/Content/AddButton");
        Assert.Equal("诊断", TextAt("SortAndSearchPanel/CheakButton/Text"));
        // Diagnoses open category by category until items with toggles appear.
        Assert.Equal(new[] { "内科疾病 内科疾病", "外科疾病 外科疾病" }, Rows(Tree));
        Click(Tree + "/外科疾病");
        Assert.Equal(new[] { "普通外科 普通外科" }, Rows(Tree));
        Click(Tree + "/普通外科");
        Assert.Equal(new[] { "急腹症 急腹症", "腹外疝 腹外疝" }, Rows(Tree));
        Click(Tree + "/急腹症");
        Assert.Equal(new[] { "目录 目录", "外科疾病 外科疾病", "普通外科 普通外科", "急腹症 急腹症" }, Rows("SortAndSearchPanel/TopPanel/MenuPanel"));
        Assert.Equal(new[] { "201 [ ] 急性阑尾炎", "202 [ ] 急性胆囊炎", "203 [ ] 肠梗阻" }, Rows(Tree));
        Click(Tree + "/201");
        Click("SortAndSearchPanel/CheakButton");
        Assert.False(Seen("SortAndSearchPanel"));
        Assert.Equal(new[] { "201 急性阑尾炎" }, Rows("MainDiagnosisItem/Content"));
        // SortAndSearchView's message for a main pick with the entry in place rewrites the entry.
        Facade.Instance.ExcuteToView(new INotifier("DiagnosisView", "MainButtonInit", new List<string> { "201" }, "SortAndSearchView"));
        Assert.Equal(new[] { "201 急性阑尾炎" }, Rows("MainDiagnosisItem/Content"));

        Click("MinorDiagnosisItem/Viewport/Content/AddButton");
        AppHarness.Do("type SortAndSearchPanel/TopPanel/SearchBox 急性");
        // As the main diagnosis, 201 shows ticked and locked in the minor picker.
        Assert.Equal(new[] { "201 [x] locked 急性阑尾炎", "202 [ ] 急性胆囊炎", "212 [ ] 急性胃肠炎", "221 [ ] 急性心肌梗死" }, Rows(Tree));
        Click(Tree + "/212");
        Click(Tree + "/221");
        Click("SortAndSearchPanel/CheakButton");
        Assert.Equal(new[] { "212 急性胃肠炎", "221 急性心肌梗死", "AddButton" }, Rows("MinorDiagnosisItem/Viewport/Content"));

        Click("MinorDiagnosisItem/Viewport/Content/212/DeleteButton");
        Assert.Equal(new[] { "221 急性心肌梗死", "AddButton" }, Rows("MinorDiagnosisItem/Viewport/Content"));
        Click("MainDiagnosisItem/Content/201/DeleteButton");
        Assert.Equal(new[] { "AddButton" }, Rows("MainDiagnosisItem/Content"));

        // Confirmed with nothing picked: back to the diagnosis screen, the last minor gone.
        Click("MinorDiagnosisItem/Viewport/Content/AddButton");
        // 221 is already a minor, so this click unticks it and nothing stays picked.
        Pick("急性", "221");
        Click("SortAndSearchPanel/CheakButton");
        Assert.Equal(new[] { "AddButton" }, Rows("MinorDiagnosisItem/Viewport/Content"));
        Click("MainDiagnosisItem/Content/AddButton");
        Click("SortAndSearchPanel/CheakButton");
        Assert.False(Seen("SortAndSearchPanel"));
        Assert.Equal(new[] { "AddButton" }, Rows("MainDiagnosisItem/Content"));

        // Two diagnoses of one name keep an entry each.
        DataBaseProxy db = DataBaseProxy.GetInstance();
        // A second 肠梗阻 with id 205; finally deletes it by id.
        db.InsertInto("diag_3d_new_diagnosis", new[] { "205", "肠梗阻", "急腹症", "K56.7", "外科疾病", "1", "普通外科", "cgz" });
        db.CloseSqlConnection();
        try
        {
            Click("MinorDiagnosisItem/Viewport/Content/AddButton");
            Pick("肠梗阻", "203", "205");
            Click("SortAndSearchPanel/CheakButton");
            Assert.Equal(new[] { "203 肠梗阻", "205 肠梗阻", "AddButton" }, Rows("MinorDiagnosisItem/Viewport/Content"));
        }
        finally
        {
            db = DataBaseProxy.GetInstance();
            db.DeleteInfoByOR("diag_3d_new_diagnosis", new[] { "id" }, new[] { "205" });
            db.CloseSqlConnection();
        }
    }

    [Fact]
    public void Job12_Treatment_GroupsAndMedicines_SubmitPostsEveryChosenItem_ResultOpens()
    {
        Examine();
        Click("TottleGroup/TreatmentToggle");
        Assert.Equal("治疗", TextAt("IllnessPanel/TitlePanel/Text"));
        Assert.Equal("治疗", TextAt("SortAndSearchPanel/CheakButton/Text"));
        Assert.Equal(new[] { "A1 抗感染药物", "A2 消化系统用药", "A3 心血管系统用药", "A4 手术及介入治疗" }, Rows(Tree));
        Click(Tree + "/A1");
        // One level can mix a subgroup (A11) with items that have toggles.
        Assert.Equal(new[] { "A11 头孢菌素类", "313 [ ] 甲硝唑", "314 [ ] 左氧氟沙星" }, Rows(Tree));
        Click(Tree + "/A11");
        Assert.Equal(new[] { "311 [ ] 头孢曲松", "312 [ ] 头孢呋辛" }, Rows(Tree));
        Click(Tree + "/311");
        Click(Tree + "/312");
        Click(Tree + "/312"); // unticked again: not posted
        Click("MenuPanel/目录");
        Click(Tree + "/A4");
        Click(Tree + "/341");

        // The upload is looked up among the requests made after this mark.
        int mark = AppHarness.Server.Log.Count;
        Click("SortAndSearchPanel/CheakButton");
        Assert.Contains(Since(mark), l => l.StartsWith("POST ") && l.Contains("/api/case_history/upload"));
        // The examination panel is destroyed once it is submitted.
        Assert.False(Exists("IllnessPanel(Clone)"));
        Assert.Equal("成绩报告", TextAt("ResultAllPanel/TitlePanel/Text"));
        // The server scored what it received: the case and its hash accepted, every chosen item logged.
        Assert.Equal(new[] {
            "resultItem 体检", "腱反射 腱反射", "腹部.触诊 腹部.触诊", "resultItem 辅检", "111 血常规", "161 腹部B超",
            "resultItem 诊断", "201 急性阑尾炎", "resultItem 治疗", "311 头孢曲松", "341 阑尾切除术" }, Rows(Log));
        Assert.Equal("73<size=50>分</size>", TextAt("ResultPanel/TopPanel/ScorePanel/Text")); // 15 + 30 + 20 + 2 + 6 of 100
    }

    [Fact]
    public void Job13_ResultAndExplanation_ScoresGroupedLogWithLinks_CloseAsksThenMenu()
    {
        Submit();
        // Compared with Job12's 73, the 2 points are missing, along with 311.
        Assert.Equal("71<size=50>分</size>", TextAt("ResultPanel/TopPanel/ScorePanel/Text")); // 15 + 30 + 20 + 6 of 100
        // Each part shows its weight in brackets and its score beneath.
        Assert.Equal(new[] { "AX 体检(15)", "AXText 得分：30分", "Dia 辅检(30)", "DiaText 得分：40分", "Tre 诊断(20)", "TreText 得分：20分" },
            Rows("ResultPanel/TopPanel/Panel"));
        Assert.Equal(new[] {
            "resultItem 体检", "腱反射 腱反射", "腹部.触诊 腹部.触诊", "resultItem 辅检", "111 血常规", "161 腹部B超",
            "resultItem 诊断", "201 急性阑尾炎", "resultItem 治疗", "341 阑尾切除术" }, Rows(Log));
        Click(Log + "/腱反射");
        Assert.Equal("双侧膝腱反射正常对称", TextAt(CheckResult + "Scroll View/Viewport/Content"));
        Click(CheckResult + "CloseButton");
        Click(Log + "/161");
        Assert.Equal("腹部B超", TextAt("ReportResultPanel/TitlePanel/Text"));
        Click("ReportResultPanel/TitlePanel/CloseButton");

        Click("TottleGroup/ParsingToggle");
        Assert.Equal("答案解析", TextAt("ResultAllPanel/TitlePanel/Text"));
        Assert.False(Seen("ResultPanel"));
        // The explanation lists the expected answers; exam items carry a "$0" suffix.
        Assert.Equal(new[] {
            "resultItem 体检", "腹部.触诊$0 腹部.触诊", "腹部.听诊$0 腹部.听诊", "腹部.叩诊$0 腹部.叩诊", "一般状态$0 一般状态",
            "resultItem 辅检", "111 血常规", "151 C反应蛋白", "161 腹部B超", "resultItem 诊断", "201 急性阑尾炎",
            "resultItem 治疗", "341 阑尾切除术", "311 头孢曲松", "313 甲硝唑" }, Rows(Parsing));
        Click(Parsing + "/腹部.听诊$0"); // not examined: fetched now
        Assert.Equal("腹部.听诊", TextAt(CheckResult + "TitleText"));
        Assert.Equal("肠鸣音减弱，约2次/分", TextAt(CheckResult + "Scroll View/Viewport/Content"));
        Click(CheckResult + "CloseButton");
        Click(Parsing + "/111");
        Assert.Equal("ListResult_Item 4 血小板计数 236 10^9/L 100-300", Rows(Report).Last());
        Click("ReportResultPanel/TitlePanel/CloseButton");

        // Closing a finished case asks for confirmation; OK goes back to the case list.
        Click("ResultAllPanel/TitlePanel/CloseButton");
        Assert.Equal("病例已完成，确定要离开吗？", TextAt(Warning + "Info/Text"));
        Click(Warning + "Buttons/OKButton");
        Assert.False(Seen("ResultAllPanel"));
        Assert.False(Seen("CasePanel"));
        Assert.True(Seen("CaseListPanel/ListScroll View/Viewport/Content/" + Case));
    }

    [Fact]
    public void Job14_Evaluation_TenCharactersPostedAndShownInComments_ShorterWarns()
    {
        // A case of its own (department 2, no comments), so the comment added stays out of other tests' way.
        const string other = "b2f7c4e1a8d03965";
        // A profile of four comma-separated fields, the last naming the case to open.
        AppHarness.Start("tok,uid,Basic abc," + other);
        Click("CasePanel/InfoPanel/Button");
        Click("TottleGroup/TreatmentToggle");
        // Confirming treatment with nothing picked submits at once, so the evaluation tab is open.
        Click("SortAndSearchPanel/CheakButton");
        Click("TottleGroup/EvaluateToggle");
        Assert.Equal("病例评价", TextAt("ResultAllPanel/TitlePanel/Text"));
        const string comment = "查体要点清楚很典型！"; // 10 characters
        AppHarness.Do("slide EvaluatePanel/StarPanel 3");
        // Substring(1) leaves nine characters: a warning appears and nothing is posted.
        AppHarness.Do("type EvaluatePanel/InputField " + comment.Substring(1));
        int mark = AppHarness.Server.Log.Count;
        Click("EvaluatePanel/SubButton");
        Assert.Equal("不符合规定字数限制", TextAt(Warning + "Info/Text"));
        Assert.Empty(Since(mark));
        Assert.False(Seen("EvaluatePanel/OverPanel"));
        Click(Warning + "Buttons/OKButton");

        AppHarness.Do("type EvaluatePanel/InputField " + comment);
        Click("EvaluatePanel/SubButton");
        Assert.Contains(Since(mark), l => l.StartsWith("POST ") && l.Contains("/api/case_history/comment"));
        Assert.False(Seen("WarningPanel"));
        Assert.True(Seen("EvaluatePanel/OverPanel"));

        Click("ResultAllPanel/TitlePanel/CloseButton");
        Click(Warning + "Buttons/OKButton");
        Click("MenuScroll View/Viewport/Content/2");
        Click("ListScroll View/Viewport/Content/" + other);
        // Sliding to 1 shows the case's comments, the new one first.
        AppHarness.Do("slide CasePanel/InfoPanel/SelectPanel 1");
        Assert.Equal(comment, At("CommentPanel/Viewport/Content/CommentPrefab/CommentText").First().Go.GetComponent<Text>().text);

        // The stars and the level went with it: the server's answers, as the app requests them.
        JToken stored = Get("/api/case_history/commentList?case_history_id=" + other)[0];
        Assert.Equal(comment, (string)stored["comment"]);
        Assert.Equal(3, (int)stored["star"]);
        // The stored level_id is the id of the case's level_info.
        Assert.Equal((string)Get("/api/case_history/getOne?history_id=" + other)["level_info"]["id"], (string)stored["level_id"]);
    }

    [Fact]
    public void Job15_LeaveExamination_CancelStays_OKReturnsAndTearsDown_AnotherCaseStartsAfresh()
    {
        const string Other = "5a1c3e0f2b7d4c11", Record = "CheckReportPanel/ListPanel/ScrollRect/Content", Labs = "AXReportPanel/ListPanel/ScrollRect/LayoutGroup";
        Exam();
        Click("TottleGroup/CheckToggle");
        Click("FrontPanel/腹部");
        Click("LiftPanel/Panel/触诊");
        Click(CheckResult + "CloseButton");
        Click("TottleGroup/AXToggle");
        Pick("血常规", "111");
        Click("SortAndSearchPanel/CheakButton");
        Click(Labs + "/111");
        Click("ReportResultPanel/TitlePanel/CloseButton");
        Click("AXReportPanel/TitlePanel/CloseButton");

        Click("IllnessPanel/TitlePanel/CloseButton");
        Assert.Equal("病例未完成，确定要离开？", TextAt(Warning + "Info/Text"));
        // Cancel closes the warning and keeps the examination open.
        Click(Warning + "Buttons/CancleButton");
        Assert.False(Seen("WarningPanel"));
        Assert.True(Seen("IllnessPanel/TottleGroup/AXToggle"));

        Click("IllnessPanel/TitlePanel/CloseButton");
        // OK goes back to the case info and destroys the examination panels.
        Click(Warning + "Buttons/OKButton");
        Assert.Equal("转移性右下腹痛1天", TextAt("CasePanel/TitlePanel/InfoPanel/Text"));
        foreach (string panel in new[] { "IllnessPanel(Clone)", "AXReportPanel(Clone)", "CheckReportPanel(Clone)" })
            Assert.False(Exists(panel), panel);

        Click("CasePanel/TitlePanel/TitlePanel/BackButton");
        Click("MenuScroll View/Viewport/Content/2");
        Click("ListScroll View/Viewport/Content/" + Other);
        int mark = AppHarness.Server.Log.Count;
        Click("CasePanel/InfoPanel/Button");
        Transform canvas = GameObject.Find("Canvas").transform;
        // After the second case opens, each result panel exists once, not twice.
        foreach (string panel in new[] { "CheckResultPanel(Clone)", "ReportResultPanel(Clone)" })
            Assert.Single(Enumerable.Range(0, canvas.childCount), i => canvas.GetChild(i).name == panel);
        Assert.Equal("病情", TextAt("IllnessPanel/TitlePanel/Text"));
        // A new examination opens on the condition tab.
        Assert.Contains("ConditionToggle [x]", AppHarness.Show());
        Click("TottleGroup/CheckToggle");
        Click("IllnessPanel/TitlePanel/RecordButton");
        // The new case starts with an empty record.
        Assert.Empty(Rows(Record));
        Click("CheckReportPanel/TitlePanel/CloseButton");
        Click("FrontPanel/腹部");
        Click("LiftPanel/Panel/触诊");
        Assert.Equal("剑突下轻压痛，无反跳痛，肝脾肋下未触及", TextAt(CheckResult + "Scroll View/Viewport/Content"));
        // Results are now fetched for the other case's id.
        Assert.Contains(Since(mark), l => l.Contains("/api/physical_exam/result?history_id=" + Other + "&slug="));
        Click(CheckResult + "CloseButton");
        Click("IllnessPanel/TitlePanel/RecordButton");
        Assert.Equal(new[] { "ChectResult_Item 腹部.触诊 剑突下轻压痛，无反跳痛，肝脾肋下未触及" }, Rows(Record));
        Click("CheckReportPanel/TitlePanel/CloseButton");

        Click("TottleGroup/AXToggle");
        Assert.Equal(new[] { ":dbx 常规检查", "102:02 生化检查", "103:03 影像及特殊检查" }, Rows(Tree));
        Click("IllnessPanel/TitlePanel/RecordButton");
        Assert.Empty(Rows(Labs));
        Click("AXReportPanel/TitlePanel/CloseButton");
        Pick("血常规", "111");
        Click("SortAndSearchPanel/CheakButton");
        Click(Labs + "/111");
        Assert.Contains("未见明显异常。", Rows(Report).Single());
        Assert.Contains(Since(mark), l => l.Contains("/api/lab_exam/result?history_id=" + Other + "&lab_exam_id=111"));
        Click("ReportResultPanel/TitlePanel/CloseButton");
        Click("AXReportPanel/TitlePanel/CloseButton");
        Click("TottleGroup/DiagnosisToggle");
        // The earlier case's diagnosis is not carried over.
        Assert.Equal(new[] { "AddButton" }, Rows("MainDiagnosisItem/Content"));
    }

    // ---- rules the jobs rest on ----

    [Fact]
    public void DiagnosisRules_NewMainPickReplaces_MinorsLockedAsMain_RemovalsReachThePost()
    {
        Exam();
        Click("TottleGroup/AXToggle");
        Pick("尿常规", "112"); // ticked but never examined ("检查"): not posted
        Click("TottleGroup/DiagnosisToggle");
        Click("MainDiagnosisItem/Content/AddButton");
        // In the main picker a later tick replaces an earlier one, so only 201 stays ticked.
        Pick("急性", "202", "201");
        Assert.Equal(new[] { "201 [x] 急性阑尾炎", "202 [ ] 急性胆囊炎", "212 [ ] 急性胃肠炎", "221 [ ] 急性心肌梗死" }, Rows(Tree));
        Click("SortAndSearchPanel/CheakButton");
        Assert.Equal(new[] { "201 急性阑尾炎" }, Rows("MainDiagnosisItem/Content"));

        Click("MinorDiagnosisItem/Viewport/Content/AddButton");
        Pick("急性", "202", "212");
        Click("SortAndSearchPanel/CheakButton");
        Assert.Equal(new[] { "202", "212", "AddButton" }, Rows("MinorDiagnosisItem/Viewport/Content").Select(r => r.Split(' ')[0]));

        Click("MainDiagnosisItem/Content/201/DeleteButton");
        Click("MainDiagnosisItem/Content/AddButton");
        Pick("急性", "221");
        // With the main diagnosis removed, the minors show ticked and locked in the main picker.
        Assert.Equal(new[] { "201 [ ] 急性阑尾炎", "202 [x] locked 急性胆囊炎", "212 [x] locked 急性胃肠炎", "221 [x] 急性心肌梗死" }, Rows(Tree));
        Click("SortAndSearchPanel/CheakButton");
        Assert.Equal(new[] { "221 急性心肌梗死" }, Rows("MainDiagnosisItem/Content"));

        Click("MinorDiagnosisItem/Viewport/Content/212/DeleteButton");
        Click("MinorDiagnosisItem/Viewport/Content/AddButton");
        Pick("急性");
        // 221, now main, is locked; the deleted minor 212 is no longer ticked.
        Assert.Equal(new[] { "201 [ ] 急性阑尾炎", "202 [x] 急性胆囊炎", "212 [ ] 急性胃肠炎", "221 [x] locked 急性心肌梗死" }, Rows(Tree));
        Click("SortAndSearchPanel/CheakButton");

        Click("TottleGroup/TreatmentToggle");
        Click("SortAndSearchPanel/CheakButton");
        // Only the diagnosis part is posted: main 221, then minor 202.
        Assert.Equal(new[] { "resultItem 诊断", "221 急性心肌梗死", "202 急性胆囊炎" }, Rows(Log));
        Assert.Equal("0<size=50>分</size>", TextAt("ResultPanel/TopPanel/ScorePanel/Text"));
    }
}
