/*
 * The app's user jobs are checked end to end here: each test restarts the app with
 * AppHarness.Start, usually passing a profile string, then acts through player commands or facade
 * notifications. It then asserts on what is visible, the server's request log, the SQLite database
 * and what reached stderr. The server log, the database file and WebRequest.DefaultWebProxy are
 * shared by every test. Tests mark the log's length before acting and restore any proxy they swap,
 * and they rely on running one at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using cn.sharesdk.unity3d;
using Mono.Data.Sqlite;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;
using static AppHarness;

// The jobs of ../shared/JOBS.md (1-8, 16, 17, 25) through the player's scene and loop.
public class AppJobTests
{
    /// <summary>
    /// Comma-separated profile handed to GameManager's SetPersonInfo; Job02 shows the third field
    /// becomes the value each API request's log line ends with, and an optional fourth field names
    /// a case to open at start.
    /// </summary>
    const string Profile = "tok,uid,Basic abc";
    /// <summary>
    /// The case the fallback profile opens, and the only case department 1 lists.
    /// </summary>
    const string DefaultCase = "782671c0019800ea";
    /// <summary>
    /// The same data.json the harness's server is built from, so expected counts and texts match
    /// what is served.
    /// </summary>
    static readonly JObject Data = JObject.Parse(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json")));

    // ---- what the screen shows ----

    /// <summary>The menu's case rows in order: "id: complaint badge..." from what is visible.</summary>
    static List<string> Rows()
    {
        // Every node path containing this prefix belongs to the case list; the part after it is
        // the row name, then an optional child.
        const string list = "ListScroll View/Viewport/Content/";
        var rows = new List<string>();
        // Relies on drawing order placing a row before its children, so each child line appends to
        // the most recent row.
        foreach (var n in PlayerCommands.Visible())
        {
            int i = n.Path.IndexOf(list, StringComparison.Ordinal);
            if (i < 0) continue;
            string[] rest = n.Path.Substring(i + list.Length).Split('/');
            // A bare row name starts a new entry, e.g. "782671c0019800ea:"; a child Text appends
            // its text (the complaint), any other child appends its own name, such as "is_hot".
            if (rest.Length == 1) rows.Add(rest[0] + ":");
            else rows[rows.Count - 1] += " " + (rest[1] == "Text" ? n.Go.GetComponent<Text>().text : rest[1]);
        }
        return rows;
    }

    /// <summary>
    /// transform.Find also reaches inactive children, so the colour can be read whether or not the
    /// node is visible.
    /// </summary>
    static Color TextColor(string path) { return GameObject.Find("Canvas").transform.Find(path).GetComponentInChildren<Text>().color; }

    /// <summary>What Debug.Log (stderr) received while the action ran: where the analytics stand-in reports.</summary>
    static string Logged(Action action)
    {
        // Swaps Console.Error for the action's run only; finally restores it even when an
        // assertion inside the action throws.
        TextWriter old = Console.Error;
        var sw = new StringWriter();
        Console.SetError(sw);
        try { action(); } finally { Console.SetError(old); }
        return sw.ToString();
    }

    /// <summary>
    /// Notify sends a named notification with a body to a view; UI sends an
    /// AddView/RemoveView/ClearUIStack order to the UICommand controller with the view name as
    /// body; both then run frames until idle.
    /// </summary>
    static void Notify(string view, string name, object body) { Facade.Instance.ExcuteToView(new INotifier(view, name, body)); Host.RunUntilIdle(); }
    static void UI(string name, string view) { Facade.Instance.ExcuteToController(new INotifier("UICommand", name, view)); Host.RunUntilIdle(); }

    // ---- jobs ----

    [Fact]
    public void Job01_StartStoresTheFourListsThenMenu_SecondStartDownloadsNothing()
    {
        // Marking the log length first lets Since(mark) see only this start's requests.
        int mark = AppHarness.Server.Log.Count;
        // Without a database every list is missing, so the first start must download all four.
        if (File.Exists(AppConst.DatabaseFilePath)) File.Delete(AppConst.DatabaseFilePath);
        AppHarness.Start(Profile);

        // One request per list: physical, lab_exam, diagnosis and treatment.
        Assert.Equal(4, Since(mark).Count(l => l.Contains("/api/other/v2/list/")));
        // The panel is found even though hidden, so its final progress can still be read.
        Transform loading = GameObject.Find("Canvas").transform.Find("LoadingPanel(Clone)");
        Assert.Equal("100 %", loading.Find("TextPanel/Text (1)").GetComponent<Text>().text);
        Assert.Equal(1f, loading.Find("CirclePanel/Image/Image").GetComponent<Image>().fillAmount);
        Assert.False(Seen("LoadingPanel"));
        Assert.Equal("普通外科", TextAt("CaseListPanel/MenuScroll View/Viewport/Content/1/Text"));

        // The host is never resolved: the request goes through DefaultWebProxy to the in-process
        // server, whose "result" holds each list's version.
        var request = (HttpWebRequest)WebRequest.Create("http://3d.api.example/api/other/v2/json");
        request.Headers["Authorization"] = "Basic abc";
        JObject served;
        using (var reader = new StreamReader(request.GetResponse().GetResponseStream())) served = (JObject)JObject.Parse(reader.ReadToEnd())["result"];
        // Maps each list key in data.json and in the served JSON to its table and its row name in
        // VersionTable.
        var tables = new Dictionary<string, string[]> {
            { "physical", new[] { "diag_3d_new_physical_exam_normals", "TiJianVersion" } },
            { "lab_exam", new[] { "diag_3d_new_lab_exams", "FuZhuJianChaVersion" } },
            { "diagnosis", new[] { "diag_3d_new_diagnosis", "ZhenDuanVersion" } },
            { "treatment", new[] { "diag_3d_medicines", "ZhiLiaoVersion" } } };
        using (var db = new SqliteConnection("Data Source=" + AppConst.DatabaseFilePath))
        {
            db.Open();
            foreach (var t in tables)
            {
                // COUNT(*) comes back from SQLite as a 64-bit integer, hence the long casts on
                // both sides.
                Assert.Equal((long)Data["lists"][t.Key].Count(), (long)new SqliteCommand("SELECT COUNT(*) FROM " + t.Value[0], db).ExecuteScalar());
                var version = new SqliteCommand("SELECT Version FROM VersionTable WHERE Name = '" + t.Value[1] + "'", db).ExecuteScalar();
                Assert.Equal((string)served[t.Key]["version"], version);
            }
        }

        // Second start with the database in place: versions match, so only the version JSON is
        // fetched.
        mark = AppHarness.Server.Log.Count;
        AppHarness.Start(Profile);
        Assert.Contains(Since(mark), l => l.Contains("/api/other/v2/json"));
        Assert.DoesNotContain(Since(mark), l => l.Contains("/api/other/v2/list/"));
        Assert.True(Seen("CaseListPanel/MenuScroll View"));

        // A list that fails to download keeps its rows and old version; a failed version request still ends at the menu.
        using (var db = new SqliteConnection("Data Source=" + AppConst.DatabaseFilePath))
        {
            db.Open();
            // A version that differs from the served one makes the physical list stale, so the
            // next start tries to download it.
            new SqliteCommand("UPDATE VersionTable SET Version = 'old' WHERE Name = 'TiJianVersion'", db).ExecuteNonQuery();
        }
        IWebProxy proxy = WebRequest.DefaultWebProxy;
        try
        {
            // List URLs are sent to port 1 on loopback, so every list download fails while the
            // version request still succeeds.
            WebRequest.DefaultWebProxy = new Unreachable("/api/other/v2/list/");
            AppHarness.Start(Profile);
            Assert.False(Seen("LoadingPanel"));
            using (var db = new SqliteConnection("Data Source=" + AppConst.DatabaseFilePath))
            {
                db.Open();
                // After the failed download the old rows stay and the version remains 'old', so a
                // later start would try again.
                Assert.Equal((long)Data["lists"]["physical"].Count(), (long)new SqliteCommand("SELECT COUNT(*) FROM diag_3d_new_physical_exam_normals", db).ExecuteScalar());
                Assert.Equal("old", new SqliteCommand("SELECT Version FROM VersionTable WHERE Name = 'TiJianVersion'", db).ExecuteScalar());
            }
            // Now the version request itself fails; the start must still reach the menu.
            WebRequest.DefaultWebProxy = new Unreachable("/api/other/v2/json");
            AppHarness.Start(Profile);
            Assert.False(Seen("LoadingPanel"));
            Assert.True(Seen("CaseListPanel/MenuScroll View"));
        }
        finally
        {
            // Restoring the proxy keeps later tests pointed at the in-process server.
            WebRequest.DefaultWebProxy = proxy;
        }
    }

    [Fact]
    public void Job02_ProfileFromAndroidSideAuthorizesRequestsAndOpensItsCase_ElseFallback()
    {
        int mark = AppHarness.Server.Log.Count;
        // A fourth field opens that case directly: CasePanel shows its complaint and the case list
        // never appears.
        AppHarness.Start(Profile + ",5a1c3e0f2b7d4c11");
        Assert.Equal("反复上腹痛伴反酸2月", TextAt("CasePanel/TitlePanel/InfoPanel/Text"));
        Assert.False(Seen("CaseListPanel"));
        var api = Since(mark).Where(l => !l.Contains("/api/other/v2/list/")).ToList(); // the list files go without a header
        Assert.Contains(api, l => l.Contains("getOne?history_id=5a1c3e0f2b7d4c11"));
        // Every remaining API log line ends with the profile's third field.
        Assert.All(api, l => Assert.EndsWith("| Basic abc", l));

        mark = AppHarness.Server.Log.Count;
        // No profile: after the one-second wait GameManager uses its own, whose value is what the
        // log line for the default case ends with.
        AppHarness.Start();
        Assert.Equal("转移性右下腹痛1天", TextAt("CasePanel/TitlePanel/InfoPanel/Text"));
        Assert.Contains(Since(mark), l => l.Contains("getOne?history_id=" + DefaultCase) && l.EndsWith("| Basic YOUR_CREDENTIALS"));

        mark = AppHarness.Server.Log.Count;
        AppHarness.Start("tok,uid"); // too short a profile: GameManager's own
        // With only two fields the profile is ignored, so even the department request carries
        // GameManager's own value.
        Assert.Contains(Since(mark), l => l.Contains("departmentList") && l.EndsWith("| Basic YOUR_CREDENTIALS"));
    }

    [Fact]
    public void Job03_DepartmentsFirstSelected_AnotherListsItsCasesWithBadges()
    {
        AppHarness.Start(Profile);
        // Department names come from each menu entry's Text, in the order 1, 2, 3.
        Assert.Equal(new[] { "普通外科", "消化内科", "心血管内科" },
            new[] { "1", "2", "3" }.Select(d => TextAt("MenuScroll View/Viewport/Content/" + d + "/Text")));
        Color selected = new Color(0f, 0.275f, 0.785f, 1f);
        // On start the first department is selected, and its one case carries three badges.
        Assert.Equal(selected, TextColor("CaseListPanel(Clone)/MenuScroll View/Viewport/Content/1"));
        Assert.Equal(new[] { DefaultCase + ": 转移性右下腹痛1天 is_hot is_simple is_recommend" }, Rows());

        // Clicking department 2 lists its two cases and moves the selected colour from entry 1 to
        // entry 2, which turns black.
        AppHarness.Do("click MenuScroll View/Viewport/Content/2");
        Assert.Equal(new[] { "5a1c3e0f2b7d4c11: 反复上腹痛伴反酸2月 is_new is_simple", "b2f7c4e1a8d03965: 乏力、食欲减退伴皮肤黄染1周 is_new is_recommend" }, Rows());
        Assert.Equal(selected, TextColor("CaseListPanel(Clone)/MenuScroll View/Viewport/Content/2"));
        Assert.Equal(Color.black, TextColor("CaseListPanel(Clone)/MenuScroll View/Viewport/Content/1"));

        Notify("MenuView", "Open", null); // opened again: each department once
        // The newest-drawn Content must hold exactly the three department entries, so reopening
        // adds no duplicates.
        Assert.Equal(new[] { "1", "2", "3" }, At("MenuScroll View/Viewport/Content").Last().Go.transform.Cast<Transform>().Select(t => t.name));
    }

    [Fact]
    public void Job03_LongCaseListRecyclesRowsWhenScrolled()
    {
        AppHarness.Start(Profile);
        InfinityList list = GameObject.Find("Canvas").transform.Find("CaseListPanel(Clone)/ListScroll View/Viewport/Content").GetComponent<InfinityList>();
        // Integer arithmetic: with VisibleCount 6 the list keeps 6 + 3 = 9 rows; with 5 it keeps 5
        // + 2 = 7.
        int page = list.VisibleCount + list.VisibleCount / 2; // the rows the list keeps
        var ids = Data["cases"].Where(c => (string)c["department_id"] == "3").Select(c => (string)c["id"]).ToList();
        // With no more cases than kept rows nothing would be recycled, so the test demands a
        // longer department.
        Assert.True(ids.Count > page, "department 3 has " + ids.Count + " cases; recycling needs more than " + page);
        Func<List<string>> shown = () => Rows().Select(r => r.Substring(0, r.IndexOf(':'))).ToList();

        AppHarness.Do("click MenuScroll View/Viewport/Content/3");
        Assert.Equal(ids.Take(page), shown());
        // Scrolling to position 0 leaves the kept rows starting at the second case; position 1
        // brings back the first page.
        AppHarness.Do("scroll ListScroll View 0");
        Assert.Equal(ids.Skip(1).Take(page), shown());
        AppHarness.Do("scroll ListScroll View 1");
        Assert.Equal(ids.Take(page), shown());
    }

    [Fact]
    public void Job04_SearchShowsMatchingCases_EmptyIgnored_ClearReturnsToDepartment()
    {
        AppHarness.Start(Profile);
        // The two cases whose complaint contains 腹痛.
        string[] found = { DefaultCase, "5a1c3e0f2b7d4c11" };
        Func<IEnumerable<string>> shown = () => Rows().Select(r => r.Substring(0, r.IndexOf(':')));

        AppHarness.Do("type SearchBox 腹痛");
        Assert.Equal(found, shown());
        // Clearing returns to the selected department's list; the search button then runs the
        // search again with the text still in the box.
        AppHarness.Do("click SearchBox/ClearButton");
        Assert.Equal(new[] { DefaultCase }, shown());
        AppHarness.Do("click SearchBox/SearchButton");
        Assert.Equal(found, shown());

        int mark = AppHarness.Server.Log.Count;
        // A blank search sends no request and leaves the results as they were.
        AppHarness.Do("type SearchBox ");
        Assert.Empty(Since(mark));
        Assert.Equal(found, shown());
        AppHarness.Do("click SearchBox/ClearButton");
        Assert.Equal(new[] { DefaultCase }, shown());
    }

    [Fact]
    public void Job05_TitleButtonFinishesTheActivity_AnalyticsGetsTheQuit()
    {
        AppHarness.Start(Profile);
        // The click must end the run (Host.Running false) and log the analytics quit line.
        string log = Logged(() => AppHarness.Do("click CaseListPanel/TitlePanel/Button"));
        Assert.False(Host.Running);
        Assert.Contains("Umeng: kill process", log);
    }

    [Fact]
    public void Job06_CaseDetailAndComments_BackAndEscapeReturnToMenu()
    {
        AppHarness.Start(Profile);
        // Rows are named by case id, so clicking one opens that case.
        AppHarness.Do("click ListScroll View/Viewport/Content/" + DefaultCase);
        Assert.Equal("转移性右下腹痛1天", TextAt("CasePanel/TitlePanel/InfoPanel/Text"));
        Assert.Contains("StarPanel slider=4", AppHarness.Show());
        // The case text begins with a newline, and the comments panel stays hidden until selected.
        Assert.Equal("\n青年男性，急性起病。\n转移性右下腹痛伴发热，右下腹麦氏点压痛、反跳痛。\n请完成查体、辅助检查、诊断与治疗。",
            TextAt("CasePanel/InfoPanel/Panel/CaseText"));
        Assert.False(Seen("CommentPanel"));

        // Sliding the selector to 1 switches to comments; the case text is then no longer visible,
        // so TextAt returns null.
        AppHarness.Do("slide CasePanel/InfoPanel/SelectPanel 1");
        Assert.Null(TextAt("CasePanel/InfoPanel/Panel/CaseText"));
        Func<string, string[]> comments = f => At("CommentPanel/Viewport/Content/CommentPrefab/" + f).Select(n => n.Go.GetComponent<Text>().text).ToArray();
        Assert.Equal(new[] { "张医生", "13800" }, comments("Panel/NameText")); // the second nickname is a JSON number
        Assert.Equal(new[] { "典型的转移性右下腹痛，查体很关键。", "诊断做对了，治疗还要加强。" }, comments("CommentText"));
        // Date and time arrive joined with no separator.
        Assert.Equal("2017-05-0209:30:00", comments("Panel/DataText")[0]);

        // Back returns to the menu with the default case still the first row; Escape is then
        // checked to do the same.
        AppHarness.Do("click CasePanel/TitlePanel/TitlePanel/BackButton");
        Assert.False(Seen("CasePanel"));
        Assert.Equal(DefaultCase + ":", Rows()[0].Split(' ')[0]);

        AppHarness.Do("click ListScroll View/Viewport/Content/" + DefaultCase);
        Assert.True(Seen("CasePanel"));
        AppHarness.Do("key Escape");
        Assert.False(Seen("CasePanel"));
        Assert.True(Seen("CaseListPanel/ListScroll View"));
    }

    [Fact]
    public void Job07_ShareCaseWithQRCodeScreenshot_ShareApp_SuccessDialog()
    {
        AppHarness.Start(); // the fallback profile opens the default case
        // LastContent is the last share the GameManager's ShareSDK component received.
        ShareSDK sdk = GameObject.Find("GameManager").GetComponent<ShareSDK>();
        AppHarness.Do("click CasePanel/TitlePanel/TitlePanel/ShareButton");

        ShareContent content = sdk.LastContent;
        string image = (string)content.Params["imagePath"];
        // The screenshot lands in persistentDataPath as "report" plus 14 digits, and QQ and QZone
        // get the same image path.
        Assert.Matches("^" + System.Text.RegularExpressions.Regex.Escape(Application.persistentDataPath) + "/report[0-9]{14}\\.png$", image);
        Assert.True(File.Exists(image));
        Assert.EndsWith("&case_id=" + DefaultCase, (string)content.Params["titleUrl"]);
        Assert.Equal(image, content.Customized[PlatformType.QQ].Params["imagePath"]);
        Assert.Equal(image, content.Customized[PlatformType.QZone].Params["imagePath"]);
        Transform qr = GameObject.Find("Canvas").transform.Find("QRCodeImage");
        Assert.False(qr.GetComponent<Image>().enabled); // shown for the capture, hidden and sent back after it
        // Sibling index 0 puts the QR code first among Canvas's children, drawn beneath the rest.
        Assert.Equal(0, qr.GetSiblingIndex());
        Assert.Equal("分享 成功!", TextAt("WarningPanel/BackGround/Info/Text"));
        AppHarness.Do("click WarningPanel/BackGround/Buttons/OKButton");
        Assert.False(Seen("WarningPanel"));

        // Sharing the app goes straight to ShareCommand; it must record a new content of type
        // Image whose url also ends with the case id.
        Facade.Instance.ExcuteToController(new INotifier("ShareCommand", "ShareAPP"));
        Host.RunUntilIdle();
        Assert.NotSame(content, sdk.LastContent);
        Assert.Equal(ContentType.Image, sdk.LastContent.Params["type"]);
        Assert.EndsWith("&case_id=" + DefaultCase, (string)sdk.LastContent.Params["url"]);
        Assert.Equal("分享 成功!", TextAt("WarningPanel/BackGround/Info/Text"));
    }

    [Fact]
    public void Job08_StartExamination_ConditionTabShowsTheCase()
    {
        AppHarness.Start();
        // Starting the examination opens the illness panel with the condition tab on.
        AppHarness.Do("click CasePanel/InfoPanel/Button");
        JObject c = Data["cases"].Cast<JObject>().First(x => (string)x["id"] == DefaultCase);

        Assert.Equal("病情", TextAt("IllnessPanel/TitlePanel/Text"));
        Assert.Contains("ConditionToggle [x]", AppHarness.Show());
        const string info = "ConditionPanel/Viewport/Content/JBXXPanel/";
        // Sex and age, with the unit inside rich-text size tags.
        Assert.Equal("男    23<size=20>周岁</size>", TextAt(info + "Panel/Text (1)"));
        Assert.StartsWith("38", TextAt(info + "InfoPanel/LeftTPanel/Text (1)")); // data 38.2: Case.temperature is an int
        Assert.Equal("120/80<size=30>mmHg</size>", TextAt(info + "InfoPanel/RightTPanel/Text (1)"));
        Assert.Equal("20<size=25>次/分</size>", TextAt(info + "InfoPanel/LeftBPanel/Text (1)"));
        Assert.Equal("96<size=25>次/分</size>", TextAt(info + "InfoPanel/RightBPanel/Text (1)"));
        // Maps each history panel to the case field its Text must show unchanged.
        var sections = new Dictionary<string, string> {
            { "ZSPanel", "complaint" }, { "XDSPanel", "present_illness" }, { "JWSPanel", "past_illness" }, { "GRSPanel", "personal_history" },
            { "HYSPanel", "marriage_history" }, { "YJJSYSPanel", "obsterical_history" }, { "JZSPanel", "family_history" } };
        foreach (var s in sections)
            Assert.Equal((string)c[s.Value], TextAt("ConditionPanel/Viewport/Content/" + s.Key + "/Text"));
    }

    [Fact]
    public void Job16_WarningDialog_TipAndPromptRunTheirActionsAndClose()
    {
        AppHarness.Start(Profile);
        const string text = "WarningPanel/BackGround/Info/Text", buttons = "WarningPanel/BackGround/Buttons/";
        // A tip window shows text but no buttons.
        Notify("WarningView", "ShowTipWindow", "正在加载");
        Assert.Equal("正在加载", TextAt(text));
        Assert.False(Seen("WarningPanel/BackGround/Buttons"));
        Notify("WarningView", "HideWarningView", null);
        Assert.False(Seen("WarningPanel"));

        // The factory builds a new WindowInfo for each show, with one OK action and one cancel
        // action counting their calls.
        int ok = 0, cancel = 0;
        Func<WindowInfo> prompt = () => new WindowInfo("确定要离开？", new UnityAction[] { () => ok++ }, new UnityAction[] { () => cancel++ });
        Notify("WarningView", "ShowWarningView", prompt());
        Assert.Equal("确定要离开？", TextAt(text));
        // OK runs only the OK action, then closes the dialog; cancel below does the same for its
        // own action.
        AppHarness.Do("click " + buttons + "OKButton");
        Assert.Equal(new[] { 1, 0 }, new[] { ok, cancel });
        Assert.False(Seen("WarningPanel"));

        Notify("WarningView", "ShowWarningView", prompt());
        AppHarness.Do("click " + buttons + "CancleButton");
        Assert.Equal(new[] { 1, 1 }, new[] { ok, cancel });
        Assert.False(Seen("WarningPanel"));

        // Passing false as the fourth argument leaves only the OK button.
        Notify("WarningView", "ShowWarningView", new WindowInfo("只有确定", null, null, false));
        Assert.True(Seen(buttons + "OKButton"));
        Assert.False(Seen(buttons + "CancleButton"));
    }

    [Fact]
    public void Job17_UIStack_CoveredViewHidden_NewTopShownAgain()
    {
        AppHarness.Start(Profile);
        AppHarness.Do("click ListScroll View/Viewport/Content/" + DefaultCase); // stack: MenuView, CaseView
        Assert.False(Seen("CaseListPanel"));

        // Adding MenuView on top of the stack hides CaseView; removing it shows CaseView again,
        // and removing CaseView shows the menu.
        UI("AddView", "MenuView");
        Assert.False(Seen("CasePanel"));
        UI("RemoveView", "MenuView");
        Assert.True(Seen("CasePanel"));
        UI("RemoveView", "CaseView");
        Assert.True(Seen("CaseListPanel"));

        // After clearing, an added view has nothing below it to hide, so the menu stays visible.
        UI("ClearUIStack", null);
        UI("AddView", "CaseView"); // nothing is left to cover
        Assert.True(Seen("CaseListPanel"));
    }

    [Fact]
    public void Job25_PauseResumeQuitReachAnalytics()
    {
        AppHarness.Start(Profile);
        string log = Logged(() =>
        {
            // Player.Run directly, not Do, so all three commands are issued without waiting for
            // idle in between.
            AppHarness.Player.Run("pause");
            AppHarness.Player.Run("resume");
            AppHarness.Player.Run("quit");
        });
        // Only analytics lines are kept; Trim drops a trailing carriage return so the exact order
        // can be compared.
        var umeng = log.Split('\n').Where(l => l.StartsWith("Umeng: ")).Select(l => l.Trim()).ToArray();
        Assert.Equal(new[] { "Umeng: pause", "Umeng: resume", "Umeng: kill process" }, umeng);
        Assert.False(Host.Running);
    }
}
