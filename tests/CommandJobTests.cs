/*
 * Drives the app's registered commands and views with Facade notifications and checks what they
 * answer. A CatchCommand registered in the controller under "TestCommand" collects every reply,
 * and CatchView does the same for a view registered by name. LogCapture redirects Console.Error so
 * that what the engine logs can be asserted. Each test first calls AppHarness.Start, registers its
 * catcher, then sends INotifier messages whose sender is the catcher's name, and the replies
 * arrive there. Host.RunUntilIdle and Host.RunFor advance the engine's loop wherever a scene load
 * or later frames are involved.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>A command of the test's own: registered in the app's Controller, it keeps every answer sent to it.</summary>
public class CatchCommand : ICommand
{
    /// <summary>
    /// Replies in arrival order; the tests index into this list (Take(5), Got[4]), so order
    /// matters.
    /// </summary>
    public readonly List<INotifier> Got = new List<INotifier>();
    public void Excute(INotifier _inotifier) { Got.Add(_inotifier); }
    /// <summary>
    /// Null when nothing has arrived, because it uses LastOrDefault, so reading Last.Name on an
    /// empty list throws.
    /// </summary>
    public INotifier Last { get { return Got.LastOrDefault(); } }
}

/// <summary>A view of the test's own, registered in the app's View by its name and messages.</summary>
public class CatchView : Mediator
{
    /// <summary>
    /// The name the view registers under; a notifier whose sender is "TestView" must match it for
    /// the reply to reach this view.
    /// </summary>
    public string ViewName = "TestView";
    /// <summary>
    /// Handed out as MsgList and left empty by these tests.
    /// </summary>
    public List<string> Messages = new List<string>();
    public readonly List<INotifier> Got = new List<INotifier>();
    public override string Name { get { return ViewName; } }
    public override List<string> MsgList { get { return Messages; } }
    public override void Excute(INotifier _inotifier) { Got.Add(_inotifier); }
}

/// <summary>What the engine logs (Debug writes to stderr) while it is open; the socket threads write too.</summary>
public sealed class LogCapture : TextWriter
{
    /// <summary>
    /// Every member locks this builder, so Text never sees half an append while another thread is
    /// writing.
    /// </summary>
    readonly StringBuilder sink = new StringBuilder();
    /// <summary>
    /// Field initializers run before the constructor body, so this holds the writer that was in
    /// place before SetError; Dispose puts it back.
    /// </summary>
    readonly TextWriter old = Console.Error;
    /// <summary>
    /// From construction until Dispose, everything written to Console.Error lands in sink, which is
    /// why the tests scope a capture with using.
    /// </summary>
    public LogCapture() { Console.SetError(this); }
    public string Text { get { lock (sink) return sink.ToString(); } }
    public override Encoding Encoding { get { return Encoding.UTF8; } }
    public override void Write(char value) { lock (sink) sink.Append(value); }
    public override void Write(string value) { lock (sink) sink.Append(value); }
    public override void Write(char[] buffer, int index, int count) { lock (sink) sink.Append(buffer, index, count); }
    /// <summary>
    /// Ends each line with CoreNewLine (Environment.NewLine by default), so the tests split Text on
    /// Environment.NewLine and get a trailing empty entry after the last line.
    /// </summary>
    public override void WriteLine(string value) { lock (sink) sink.Append(value).Append(CoreNewLine); }
    /// <summary>
    /// Restores the earlier writer before the base dispose; nested captures unwind in reverse
    /// order.
    /// </summary>
    protected override void Dispose(bool disposing) { Console.SetError(old); base.Dispose(disposing); }
}

// Jobs 18-21 and 24: the app's registered commands and views, as the app's own code sends them notifications.
public class CommandJobTests
{
    /// <summary>
    /// Registers a fresh catcher under "TestCommand", which is Send's default sender, so replies to
    /// any plain Send land in it.
    /// </summary>
    static CatchCommand Catch()
    {
        var c = new CatchCommand();
        Facade.Instance.RegisterController("TestCommand", c);
        return c;
    }

    /// <summary>
    /// Builds one INotifier from command, name, body and sender and hands it to the controller; the
    /// tests assert right after the call, so the answers checked here arrive before it returns.
    /// </summary>
    static void Send(string command, string name, object body, string sender = "TestCommand")
    {
        Facade.Instance.ExcuteToController(new INotifier(command, name, body, sender));
    }

    static string TempDir()
    {
        // The "N" format gives 32 hex digits with no dashes, so each call makes a new, empty
        // directory; nothing deletes it afterwards.
        string d = Path.Combine(Path.GetTempPath(), "cmd-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(d);
        return d;
    }

    /// <summary>
    /// Pairs alternate key and value: Json("InFile", a, "OutFile", b) gives {"InFile": a,
    /// "OutFile": b}. An odd count fails on kv[i + 1]. ToString() indents, which is why the failure
    /// test looks for "\"FileName\": \"" with a space after the colon.
    /// </summary>
    static string Json(params string[] kv)
    {
        var o = new JObject();
        for (int i = 0; i < kv.Length; i += 2) o[kv[i]] = kv[i + 1];
        return o.ToString();
    }

    [Fact]
    public void Job18_SundryCommandAnswersTheSenderAndReloadsTheScene()
    {
        AppHarness.Start();
        CatchCommand got = Catch();
        // Eleven digits answers true; the five-digit number answers false.
        Send("SundryCommand", "IsPhoneNum", "13812345678");
        Send("SundryCommand", "IsPhoneNum", "12345");
        // The same digits wrapped in letters answer false, so the whole string has to match.
        Send("SundryCommand", "IsPhoneNum", "x13812345678y");
        Send("SundryCommand", "EncodeJsonStr", "{\"name\":\"\\u5f20\\u4e09\"}");
        Send("SundryCommand", "ToDBC", "ＡＢＣ１２３　ｘ");
        Send("SundryCommand", "IsConnectNet", null);
        // Compares the first five bodies in send order; the network answer is checked only by its
        // type, since its value depends on the machine.
        Assert.Equal(new object[] { true, false, false, "{\"name\":\"张三\"}", "ABC123 x" }, got.Got.Take(5).Select(n => n.Body));
        Assert.Equal("IsConnectNet", got.Last.Name);
        Assert.IsType<bool>(got.Last.Body);
        Assert.All(got.Got, n => Assert.Equal("SundryCommand", n.Sender));

        // References taken before the reload; after the scene load Unity's overloaded == makes a
        // destroyed object compare equal to null, which the next assertion relies on.
        GameObject canvas = GameObject.Find("Canvas"), umeng = GameObject.Find("UmengManager");
        Send("SundryCommand", "LoadSceneByLoading", "1_loading");
        Host.RunUntilIdle();
        Assert.True(canvas == null, "the old scene is gone");
        Assert.True(GameObject.Find("Canvas") != null && GameObject.Find("GameManager") != null, "the scene is built again");
        // The manager object survives the scene load as the same instance.
        Assert.Same(umeng, GameObject.Find("UmengManager"));
        // Runs 1.5 seconds of engine time, then idles, so the reloaded app can get back to its
        // case screen.
        Host.RunFor(1.5f);
        Host.RunUntilIdle();
        Assert.True(AppHarness.Seen("CasePanel/InfoPanel/Button"), "the reloaded app opens its case again");
    }

    [Fact]
    public void Job19_FileCommandDoesTheFileWorkAndAnswers()
    {
        AppHarness.Start();
        CatchCommand got = Catch();
        // The folder is not created yet; a and b are joined to it with "/".
        string folder = Path.Combine(TempDir(), "cache"), a = folder + "/a.txt", b = folder + "/b.txt";
        Send("FileCommand", "CreateFolder", folder);
        // Info holds a newline, and the Path key names the folder.
        Send("FileCommand", "CreateFile", Json("FileName", a, "Info", "病例\nline 2", "Path", folder));
        Send("FileCommand", "FileExists", a);
        Send("FileCommand", "CopyFile", Json("InFile", a, "OutFile", b));
        Send("FileCommand", "LoadFile", b);
        Send("FileCommand", "ReadLines", b);
        Send("FileCommand", "ReadBytes", b);
        Assert.Equal(new[] { "CreateFolder", "CreateFile", "FileExists", "CopyFile", "LoadFile", "ReadLines", "ReadBytes" }, got.Got.Select(n => n.Name));
        // The first four answers (folder, file, exists, copy) all carry true.
        Assert.All(got.Got.Take(4), n => Assert.Equal(true, n.Body));
        Assert.Equal("病例\nline 2", got.Got[4].Body);
        // ReadLines splits the text at its "\n" into two lines.
        Assert.Equal(new[] { "病例", "line 2" }, (string[])got.Got[5].Body);
        // The bytes are exactly the UTF-8 of the text, so CreateFile with a Path writes no
        // trailing newline, unlike the case without Path below.
        Assert.Equal(Encoding.UTF8.GetBytes("病例\nline 2"), (byte[])got.Got[6].Body);
    }

    [Fact]
    public void FileCommandFailuresGoToDebugCommandAndCreateFileWithoutPathWritesText()
    {
        AppHarness.Start();
        CatchCommand got = Catch();
        string dir = TempDir(), missing = dir + "/missing.txt";
        using (var log = new LogCapture())
        {
            // Inside the capture, each of these four requests fails and is only logged, never
            // answered.
            Send("FileCommand", "FileExists", missing);
            Send("FileCommand", "CopyFile", Json("InFile", missing, "OutFile", dir + "/copy.txt"));
            Send("FileCommand", "CreateFolder", dir);
            // FileName names the directory itself, so the file cannot be created.
            Send("FileCommand", "CreateFile", Json("FileName", dir, "Info", "x", "Path", dir));
            Assert.Empty(got.Got);
            Assert.Contains(missing + "不存在！", log.Text);
            Assert.Contains("FileNotFoundException", log.Text);
            Assert.Contains(missing + "缓存失败！", log.Text);
            Assert.Contains(dir + "创建失败！", log.Text);
            Assert.Contains("\"FileName\": \"" + dir + "\"", log.Text); // the CreateFile body in its failure line
            Assert.False(File.Exists(dir + "/copy.txt"));
        }

        // Without a Path key the text is written followed by a newline and no answer is sent.
        Send("FileCommand", "CreateFile", Json("FileName", dir + "/plain.txt", "Info", "文本"));
        Assert.Empty(got.Got);
        Assert.Equal("文本" + Environment.NewLine, File.ReadAllText(dir + "/plain.txt"));
        // A Path to a directory that does not exist yet: it is created, the file gets the text
        // without a newline, and the sender is answered true.
        Send("FileCommand", "CreateFile", Json("FileName", dir + "/new/b.txt", "Info", "b", "Path", dir + "/new"));
        Assert.Equal(true, got.Last.Body);
        Assert.Equal("b", File.ReadAllText(dir + "/new/b.txt"));
        // LoadFile on a missing file still answers, with a null body, unlike FileExists, which
        // only logs.
        Send("FileCommand", "LoadFile", missing);
        Assert.Equal("LoadFile", got.Last.Name);
        Assert.Null(got.Last.Body);
    }

    /// <summary>
    /// Writes the plain bytes first because EncryptFile reads from the path, then overwrites the
    /// same file with the result encrypted with AppConst.FileIv, in a fresh temp directory.
    /// </summary>
    static string EncryptedBundle(byte[] plain)
    {
        string path = Path.Combine(TempDir(), "scene.ms3d");
        File.WriteAllBytes(path, plain);
        File.WriteAllBytes(path, GlobalMethods.EncryptFile(path, AppConst.FileIv));
        return path;
    }

    [Fact]
    public void Job20_AssetCommandLoadsTheDecryptedBundleForTheSendingCommand()
    {
        AppHarness.Start();
        CatchCommand got = Catch();
        byte[] plain = Encoding.ASCII.GetBytes("UnityFS bundle bytes");
        string path = EncryptedBundle(plain);
        // Makes sure the file really changed, so the equality below proves that the command
        // decrypted it.
        Assert.NotEqual(plain, File.ReadAllBytes(path));
        Send("AssetCommand", "LoadAssetBundle", path);
        Assert.Equal("LoadAssetBundle", got.Last.Name);
        // The reply's Sender is the command's own name, not the test's sender.
        Assert.Equal("AssetCommand", got.Last.Sender);
        // The loaded bundle's bytes are the plain bytes from before encryption.
        Assert.Equal(plain, ((AssetBundle)got.Last.Body).bytes);
    }

    [Fact]
    public void AssetCommandAnswersAViewAndAMissingBundleIsOnlyLogged()
    {
        AppHarness.Start();
        CatchCommand got = Catch();
        // The GameObject and the view's default ViewName are both "TestView".
        var view = new GameObject("TestView").AddComponent<CatchView>();
        Facade.Instance.RegisterView(view);
        byte[] plain = { 1, 2, 3, 250 };
        // The sender "TestView" routes the reply to the view instead of the controller's catcher,
        // which stays empty.
        Send("AssetCommand", "LoadAssetBundle", EncryptedBundle(plain), "TestView");
        Assert.Equal("LoadAssetBundle", view.Got.Single().Name);
        Assert.Equal(plain, ((AssetBundle)view.Got.Single().Body).bytes);
        Assert.Empty(got.Got);

        using (var log = new LogCapture())
        {
            // A missing path logs the path followed by "不存在！" and answers neither the catcher nor
            // the view.
            Send("AssetCommand", "LoadAssetBundle", "/nonexistent/none.ms3d");
            Assert.Contains("/nonexistent/none.ms3d不存在！", log.Text);
        }
        Assert.Empty(got.Got);
        Assert.Single(view.Got);
    }

    [Fact]
    public void Job21_DebugCommandWritesTheLogLines()
    {
        AppHarness.Start();
        // The text from before is kept, so only what these sends append is compared.
        Text debugText = GameObject.Find("DebugText").GetComponent<Text>();
        string before = debugText.text;
        using (var log = new LogCapture())
        {
            Send("DebugCommand", "Log", "plain line");
            Send("DebugCommand", "LogWarning", "careful");
            // The exception is never thrown, so it has no stack trace and its ToString is just
            // type and message.
            Send("DebugCommand", "LogError", new InvalidOperationException("broken"));
            // A null body still writes the prefix, with nothing after it.
            Send("DebugCommand", "LogWarning", null);
            Send("DebugCommand", "LogError", null);
            // StringSplitOptions.None keeps the empty entry after the final newline, hence the
            // trailing "" expected.
            string[] lines = log.Text.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
            Assert.Equal(new[] { "plain line", "Warning: careful", "Error: **************System.InvalidOperationException: broken",
                "Warning: ", "Error: **************", "" }, lines);
        }
        string nl = Environment.NewLine;
        // Only the two LogError sends reach the on-screen text, each after "*****:" and the null
        // one empty; Log and LogWarning add nothing there.
        Assert.Equal(before + "*****:System.InvalidOperationException: broken" + nl + "*****:" + nl, debugText.text);
    }

    [Fact]
    public void Job24_SearchViewSearchesThePanelTypesTableAndKeepsTickedIds()
    {
        AppHarness.Start();
        // The panel type chooses which table SearchView searches; finally puts back LibraryCheck
        // even when an assertion fails.
        AppConst.panelType = AppConst.PanelType.Diagnose;
        try
        {
            Facade.Instance.ExcuteToView(new INotifier("SearchView", "Open", "诊断", "DiagnosisView"));
            Facade.Instance.ExcuteToView(new INotifier("SearchView", "Search", "急性", "DiagnosisView"));
            Host.RunUntilIdle();
            Transform root = GameManager.UIRoot.Find("SearchView");
            Assert.Equal(1f, root.GetComponent<CanvasGroup>().alpha);
            string screen = AppHarness.Show();
            Assert.Contains("\"诊断\"", screen);
            // "急性" matches the four names that contain it, and 肠梗阻 stays out.
            foreach (string name in new[] { "急性阑尾炎", "急性胆囊炎", "急性胃肠炎", "急性心肌梗死" }) Assert.Contains(name, screen);
            Assert.DoesNotContain("肠梗阻", screen);

            // Clicking row 201 adds its id to the static SelectedIdList.
            AppHarness.Do("click LayoutGroup/201");
            Assert.Equal(new[] { "201" }, SearchView.SelectedIdList);
            // A different search hides 201 but keeps it selected; searching "急性" again binds its
            // toggle as ticked.
            Facade.Instance.ExcuteToView(new INotifier("SearchView", "Search", "肠梗", "DiagnosisView"));
            Host.RunUntilIdle();
            Assert.DoesNotContain("急性阑尾炎", AppHarness.Show());
            Facade.Instance.ExcuteToView(new INotifier("SearchView", "Search", "急性", "DiagnosisView"));
            Host.RunUntilIdle();
            Assert.True(root.Find("ResultPanel/ScrollRect/LayoutGroup/201").GetComponent<Toggle>().isOn);

            // Close fades the panel to alpha 0 and hides the rows, but the static list keeps its
            // id.
            Facade.Instance.ExcuteToView(new INotifier("SearchView", "Close", null, "DiagnosisView"));
            Host.RunUntilIdle();
            Assert.Equal(0f, root.GetComponent<CanvasGroup>().alpha);
            Assert.DoesNotContain("急性阑尾炎", AppHarness.Show());
            Assert.Equal(new[] { "201" }, SearchView.SelectedIdList);
        }
        finally { AppConst.panelType = AppConst.PanelType.LibraryCheck; }
    }
}
