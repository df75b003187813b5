/*
 * Drives the running player through AppHarness and Host and checks the results on disk, in the
 * DebugText label, in captured log text and in the test server's request log. Each test first
 * calls AppHarness.Start, then sends commands or calls managers directly, and advances frames with
 * Host until the coroutines have finished. Some tests change global state: AppConst.SocketPort or
 * the APP_DATA_PATH and APP_PERSISTENT_PATH environment variables. They restore it in a finally
 * block so later tests see the usual paths and port. Work done on other threads is checked by
 * polling with WaitFor rather than by advancing frames.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Jobs 22, 23 and 26-29: the calls other code makes on the app's managers, pools, helpers and registry,
// on the player's scene and loop.
public class PublicCallJobTests
{
    /// <summary>
    /// Looks the label up by name on every use, so it finds the current object even after a scene
    /// reload has replaced the Canvas.
    /// </summary>
    static Text DebugText { get { return GameObject.Find("DebugText").GetComponent<Text>(); } }

    static void Extract()
    {
        // Clears the label first, so the asserts only see messages written during this extraction.
        DebugText.text = "";
        AppHarness.Player.Run("send GameManager CheckExtractResource");
        // Extraction runs as coroutines over several frames, so the helper advances the player
        // until nothing is pending.
        Host.RunUntilIdle();
    }

    static bool WaitFor(Func<bool> done)
    {
        // Polls every 10 ms for up to 5 seconds and then checks once more, so a condition met
        // right at the deadline still passes.
        var sw = Stopwatch.StartNew();
        while (!done() && sw.Elapsed.TotalSeconds < 5) System.Threading.Thread.Sleep(10);
        return done();
    }

    [Fact]
    public void Job22_ExtractsThePackageFilesThenUpdatesFromTheServer()
    {
        AppHarness.Start();
        string data = AppConst.DataPath;
        // Removes the list file and the lua folder from the data path so extraction starts from an
        // empty state.
        File.Delete(data + "TempFile.txt");
        if (Directory.Exists(data + "lua")) Directory.Delete(data + "lua", true);
        Extract();
        // Each extracted file must match its package copy byte for byte.
        Assert.Equal(File.ReadAllBytes(Application.dataPath + "/assets/lua/main.txt"), File.ReadAllBytes(data + "lua/main.txt"));
        Assert.Equal(File.ReadAllText(Application.dataPath + "/assets/TempFile.txt"), File.ReadAllText(data + "TempFile.txt"));
        Assert.Contains("lua/main.txt释放成功！", DebugText.text);
        Assert.Contains("更新完成！", DebugText.text);
        Assert.Contains("太棒啦，资源全都完好无损", DebugText.text);

        var lua = GameObject.Find("GameManager").GetComponent<LuaManager>();
        // Clears the server log so the asserts below only see requests made by this update.
        AppHarness.Server.Log.Clear();
        lua.StartCoroutine(lua.UpdateLuaFile(true));
        Host.RunUntilIdle();
        // The expected contents after the update are the files in the files/lua folder next to the
        // test assembly.
        string files = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "files/lua/");
        foreach (string name in new[] { "main.txt", "util.txt" })
            Assert.Equal(File.ReadAllBytes(files + name), File.ReadAllBytes(data + "lua/" + name));
        // The update must fetch the list file and util.txt from the server's /api path.
        Assert.Contains(AppHarness.Server.Log, l => l.StartsWith("GET ") && l.Contains("/api/TempFile.txt"));
        Assert.Contains(AppHarness.Server.Log, l => l.StartsWith("GET ") && l.Contains("/api/lua/util.txt"));
        Assert.Contains("更新结束,准备初始化···", DebugText.text);
    }

    [Fact]
    public void ExtractionSkipsANameOutsideTheDataPathAndRepairsADamagedFile()
    {
        AppHarness.Start();
        // A unique temporary root keeps runs from sharing or overwriting each other's files.
        string root = Path.Combine(Path.GetTempPath(), "pkg-tests-" + Guid.NewGuid().ToString("N"));
        string pkg = root + "/pkg", data = root + "/data";
        Directory.CreateDirectory(pkg + "/assets/lua");
        File.WriteAllText(pkg + "/assets/lua/a.txt", "print('a')\n");
        File.WriteAllText(pkg + "/outside.txt", "not for the data path\n");
        // Each list line has the form name|md5. The second entry points one level above the data
        // folder.
        File.WriteAllText(pkg + "/assets/TempFile.txt", "lua/a.txt|" + GlobalMethods.md5file(pkg + "/assets/lua/a.txt") +
            "\n../outside.txt|" + GlobalMethods.md5file(pkg + "/outside.txt") + "\n");
        // The old values are saved so the finally block can put them back even when an assert
        // fails.
        string oldPkg = Environment.GetEnvironmentVariable("APP_DATA_PATH"), oldData = Environment.GetEnvironmentVariable("APP_PERSISTENT_PATH");
        // The package and data folders are redirected through these variables, and extraction is
        // expected to read them.
        Environment.SetEnvironmentVariable("APP_DATA_PATH", pkg);
        Environment.SetEnvironmentVariable("APP_PERSISTENT_PATH", data);
        try
        {
            using (var log = new LogCapture())
            {
                Extract();
                // The outside entry is expected to be logged and skipped, with no exception
                // reaching the log.
                Assert.Contains("../outside.txt不在数据目录内", log.Text);
                Assert.DoesNotContain("Exception", log.Text);
            }
            // data/../outside.txt resolves to root/outside.txt, so a missing file there shows the
            // entry was not written.
            Assert.False(File.Exists(root + "/outside.txt"));
            Assert.Equal("print('a')\n", File.ReadAllText(data + "/lua/a.txt"));
            Assert.Contains("太棒啦，资源全都完好无损", DebugText.text);

            // Overwriting the file makes its md5 differ from the list, and the next extraction is
            // expected to repair it from the package.
            File.WriteAllText(data + "/lua/a.txt", "damaged");
            Extract();
            Assert.Contains("存在损坏资源,正在修复···", DebugText.text);
            Assert.Equal("print('a')\n", File.ReadAllText(data + "/lua/a.txt"));
            Assert.Contains("太棒啦，资源全都完好无损", DebugText.text);

            // a file the package lacks stays damaged: one extraction, not an endless round of them
            File.Delete(pkg + "/assets/lua/a.txt");
            File.WriteAllText(data + "/lua/a.txt", "damaged");
            Extract();
            // Splitting on the message gives two parts only when it appears exactly once; because
            // Extract cleared the label, this counts one extraction.
            Assert.Equal(2, DebugText.text.Split(new[] { "更新完成！" }, StringSplitOptions.None).Length);
        }
        finally
        {
            Environment.SetEnvironmentVariable("APP_DATA_PATH", oldPkg);
            Environment.SetEnvironmentVariable("APP_PERSISTENT_PATH", oldData);
        }
    }

    [Fact]
    public void Job23_SocketManagerConnectsToAPeerLogsWhatItReceivesAndSends()
    {
        AppHarness.Start();
        // Port 0 lets the system pick a free port.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int oldPort = AppConst.SocketPort;
        // Gets a free port and then stops listening on it, so a connection attempt to that port is
        // expected to be refused.
        var closed = new TcpListener(IPAddress.Loopback, 0);
        closed.Start();
        AppConst.SocketPort = ((IPEndPoint)closed.LocalEndpoint).Port;
        closed.Stop();
        try
        {
            using (var log = new LogCapture())
            {
                var socket = Facade.Instance.GetManager<SocketManager>("SocketManager");
                // The first attempt goes to the closed port and must log only the failure text.
                socket.Connect("127.0.0.1"); // refused
                Assert.Contains("强链接失败", log.Text);
                Assert.DoesNotContain("强链接成功", log.Text);

                AppConst.SocketPort = ((IPEndPoint)listener.LocalEndpoint).Port;
                socket.Connect("127.0.0.1");
                // Blocks until the manager's connection arrives at the live listener.
                using (TcpClient peer = listener.AcceptTcpClient())
                {
                    Assert.Contains("强链接成功", log.Text);
                    NetworkStream stream = peer.GetStream();
                    byte[] hello = Encoding.UTF8.GetBytes("hello from the peer");
                    stream.Write(hello, 0, hello.Length);
                    // The message is received on the manager's own thread, so the test polls the
                    // log instead of advancing frames; the log text becomes the failure message.
                    Assert.True(WaitFor(() => log.Text.Contains("hello from the peer")), log.Text);

                    socket.StartSendMSG(Encoding.UTF8.GetBytes("ping"));
                    // The two sends may reach the peer in either order, which is why both
                    // concatenations are accepted below.
                    socket.StartSendMSG(Encoding.UTF8.GetBytes("pong"));
                    var buf = new byte[16];
                    // The timeout makes a missing message fail the test instead of hanging it.
                    stream.ReadTimeout = 5000;
                    int n = 0;
                    while (n < 8) n += stream.Read(buf, n, buf.Length - n);
                    Assert.Contains(Encoding.UTF8.GetString(buf, 0, n), new[] { "pingpong", "pongping" });
                    Assert.True(WaitFor(() => log.Text.Contains("发送消息成功")), log.Text);

                    // the peer closes: the manager connects again, with one receiver
                    var field = typeof(SocketManager).GetField("receiveThread", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                    var first = (System.Threading.Thread)field.GetValue(socket);
                    peer.Close();
                    // Closing the peer should make the manager dial again; Pending shows when that
                    // new connection is waiting.
                    Assert.True(WaitFor(() => listener.Pending()), log.Text);
                    using (TcpClient again = listener.AcceptTcpClient())
                    {
                        // The first receive thread must stop, so only one receiver runs on the new
                        // connection.
                        Assert.True(WaitFor(() => !first.IsAlive), log.Text);
                        byte[] more = Encoding.UTF8.GetBytes("hello again");
                        again.GetStream().Write(more, 0, more.Length);
                        Assert.True(WaitFor(() => log.Text.Contains("hello again")), log.Text);
                    }
                }
            }
        }
        finally
        {
            listener.Stop();
            AppConst.SocketPort = oldPort;
        }
    }

    [Fact]
    public void Job26_PoolManagerReusesAndOptimizesPooledObjects()
    {
        AppHarness.Start();
        PoolManager pools = PoolManager.Instance;
        // Registers TestPool with a maximum size of 2 under UIRoot, using the toggle list item
        // prefab.
        pools.AddPoolModel("TestPool", null, GameManager.UIRoot, 2, Resources.Load<GameObject>("Prefabs/UI/Item/ListItem_Toggle"), false, true, 0, 0);
        // Takes the last PoolProxy component on the manager, expecting it to be the one just added
        // for TestPool.
        PoolProxy proxy = pools.GetComponents<PoolProxy>().Last();
        GameObject a = pools.GetGameObject("TestPool");
        Assert.True(a.activeSelf);
        Assert.Same(GameManager.UIRoot, a.transform.parent);
        proxy.CollectGameObject(a);
        // An object handed back to the pool is returned again by the next request instead of a new
        // one being created.
        Assert.Same(a, pools.GetGameObject("TestPool"));

        // Three objects are out at the same time, one more than the maximum size of 2.
        GameObject b = pools.GetGameObject("TestPool"), c = pools.GetGameObject("TestPool"); // past the max size of 2
        proxy.CollectGameObject(a);
        proxy.CollectGameObject(b);
        Host.RunFor(0.2f);
        // Once 0.2 seconds have passed, the two collected objects compare equal to null, meaning
        // they were destroyed.
        Assert.True(a == null && b == null, "the collected objects are optimized away");
        Assert.True(c != null && c.activeSelf);
        GameObject d = pools.GetGameObject("TestPool");
        Assert.True(d != null && d != c && d.activeSelf);
        // Collecting everything deactivates every object still handed out, c and d included.
        proxy.CollectAllObjects();
        Assert.False(c.activeSelf || d.activeSelf);
        Assert.Null(pools.GetGameObject("NoSuchPool"));
    }

    [Fact]
    public void SpawnedPoolsAndModelListRules()
    {
        AppHarness.Start();
        string name = "spawn-" + Guid.NewGuid().ToString("N");
        var prefab = new GameObject("Bullet");
        // The Spawn extension creates a pool model named name with a maximum size of 5 for this
        // prefab.
        PoolModel model = prefab.Spawn(name, null, 5, new List<object>());
        Assert.Same(prefab, model.Prefab);
        BaseProxy<PoolModel>.GetInstance<PoolProxy>().InsertList(model);
        // InsertPool adds the item to the named pool and returns that pool's model.
        Assert.Same(model, "bullet-1".InsertPool(name));
        Assert.Equal(new object[] { "bullet-1" }, model.PoolList);

        // MaxCount 2 makes the third InsertList below be refused.
        var list = new ExampleProxy { MaxCount = 2 };
        ExampleModel a = new ExampleModel { Id = "a" }, b = new ExampleModel { Id = "b" };
        list.InsertList(a);
        list.InsertList(b);
        using (var log = new LogCapture())
        {
            // Spawning again under the same name returns the existing model and logs it; the new
            // size of 9 is ignored, as the check on PoolMaxSize later shows.
            Assert.Same(model, prefab.Spawn(name, null, 9));
            list.InsertList(new ExampleModel { Id = "c" });
            list.RemoveModelById("zz");
            Assert.Null(list.GetModelById("c"));
            Assert.Contains("内存中已含有名称为" + name + "的缓冲池", log.Text);
            Assert.Contains("列表内容已达上限", log.Text);
            Assert.Contains("列表中不包含ID为zz的Model", log.Text);
            Assert.Contains("未找到ID为c的ExampleModel", log.Text);
        }
        Assert.Equal(5, model.PoolMaxSize);
        Assert.True(list.IsFull());
        var a2 = new ExampleModel { Id = "a" };
        // An update whose Id is already in the list replaces that entry in place, so a2 stays in
        // the first slot.
        list.UpdateList(a2);
        Assert.Equal(new[] { a2, b }, list.GetModelList());
        list.RemoveModelById("a");
        ExampleModel found;
        Assert.False(list.HasModel("a", out found));
        Assert.True(list.HasModel("b", out found) && found == b);
        // An update with an unknown Id appends it; the list has room again after a was removed.
        list.UpdateList(new ExampleModel { Id = "c" });
        Assert.Equal(new[] { "b", "c" }, list.GetModelList().Select(m => m.Id));
        var ids = new ExampleProxy();
        ids.InsertList(new ExampleModel { Id = "11" });
        // Id 1 does not match 11, so ids must match exactly and the update appends a second entry.
        ids.UpdateList(new ExampleModel { Id = "1" });
        Assert.Equal(new[] { "11", "1" }, ids.GetModelList().Select(m => m.Id));
    }

    [Fact]
    public void Job27_UIHelperComponents()
    {
        AppHarness.Start(); // the default case opens over the menu
        SelectOption option = GameManager.UIRoot.GetComponentsInChildren<SelectOption>(true).Single();
        // Sliding to 1 sets the label and the sprite at index 1; sliding to 0 restores index 0.
        AppHarness.Do("slide InfoPanel/SelectPanel 1");
        Assert.Equal("评论", option.text.text);
        Assert.Same(option.sprite[1], option.bg.sprite);
        AppHarness.Do("slide InfoPanel/SelectPanel 0");
        Assert.Equal("病例", option.text.text);
        Assert.Same(option.sprite[0], option.bg.sprite);

        // The loading screen's looping pulse (scale to 1.3) and fade, one pass a PlayTime (1 s).
        Particle_UI particle = GameManager.UIRoot.GetComponentsInChildren<Particle_UI>(true).Single();
        Image image = particle.GetComponent<Image>();
        // Tracks the previous scale, the highest scale and the lowest alpha seen over 1.5 seconds,
        // which covers more than one pass.
        float last = particle.transform.localScale.x, top = 0, lowAlpha = 1;
        int restarts = 0;
        var sw = Stopwatch.StartNew();
        while (sw.Elapsed.TotalSeconds < 1.5)
        {
            Host.Frame();
            System.Threading.Thread.Sleep(10);
            float s = particle.transform.localScale.x;
            // A drop in scale of more than 0.1 counts as the pulse starting over.
            if (s < last - 0.1f) restarts++;
            last = s;
            top = Math.Max(top, s);
            lowAlpha = Math.Min(lowAlpha, image.color.a);
        }
        // Frames are sampled every 10 ms or so, so the peak only needs to come near 1.3; the small
        // extra above it allows for float error.
        Assert.InRange(top, 1.2f, 1.3001f);
        Assert.InRange(lowAlpha, 0f, 0.2f);
        Assert.True(restarts >= 1, "the pulse loops");

        var item = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/UI/Item/resultItem"), GameManager.UIRoot).GetComponent<ResultItemOption>();
        // Option takes a sprite index and a label: index 2 selects the sprite at index 2.
        item.Option(2, "实验室检查");
        Assert.Equal("实验室检查", item.text.text);
        Assert.Same(item.sprite[2], item.image.sprite);

        var content = new GameObject("Content", typeof(RectTransform)).AddComponent<ContentImmediate>();
        // Adding ContentImmediate also brings a ContentSizeFitter with it.
        Assert.NotNull(content.GetComponent<ContentSizeFitter>());
        ((RectTransform)content.transform).sizeDelta = new Vector2(300, 420);
        // GetPreferredSize is expected to report the rect's sizeDelta, 300 by 420.
        Assert.Equal(new Vector2(300, 420), content.GetPreferredSize());
    }

    [Fact]
    public void Job28_GlobalHelpers()
    {
        AppHarness.Start();
        string cipher = GlobalMethods.Encrypt("病例 0010", AppConst.TextKey, AppConst.TextIv);
        Assert.NotEqual("病例 0010", cipher);
        // Encrypting with the text key and IV and then decrypting with the same pair must return
        // the original string.
        Assert.Equal("病例 0010", GlobalMethods.Decrypt(cipher, AppConst.TextKey, AppConst.TextIv));
        // The expected value is the MD5 hex digest of abc, which md5file must also produce for a
        // file holding those three bytes.
        Assert.Equal("900150983cd24fb0d6963f7d28e17f72", GlobalMethods.md5("abc"));

        string dir = Path.Combine(Path.GetTempPath(), "gm-tests-" + Guid.NewGuid().ToString("N")) + "/";
        Assert.True(GlobalMethods.CreateFolder(dir));
        // CreateFolder returns false when the folder already exists.
        Assert.False(GlobalMethods.CreateFolder(dir));
        // The third argument names the folder to create before writing, so sub does not need to
        // exist first.
        Assert.True(GlobalMethods.CreateFile(dir + "sub/abc.bin", Encoding.ASCII.GetBytes("abc"), dir + "sub"));
        Assert.Equal("900150983cd24fb0d6963f7d28e17f72", GlobalMethods.md5file(dir + "sub/abc.bin"));
        GlobalMethods.CreateFile(dir + "t.txt", "第一行\nline 2");
        Assert.True(GlobalMethods.FileExists(dir, "t.txt"));
        Assert.True(GlobalMethods.CopyFile(dir + "t.txt", dir + "u.txt"));
        // LoadFile appends Environment.NewLine after the last line, even though the file has no
        // final newline.
        Assert.Equal("第一行\nline 2" + Environment.NewLine, GlobalMethods.LoadFile(dir + "u.txt"));
        Assert.Equal(new[] { "第一行", "line 2" }, GlobalMethods.ReadLines(dir + "u.txt"));
        Assert.Equal(File.ReadAllBytes(dir + "t.txt"), GlobalMethods.ReadBytes(dir + "u.txt"));
        // The capture keeps the expected error messages for missing files out of the test output.
        using (new LogCapture())
        {
            Assert.False(GlobalMethods.CopyFile(dir + "none.txt", dir + "v.txt"));
            Assert.Null(GlobalMethods.LoadAssetBundle(dir + "none.ms3d"));
        }
        Assert.Null(GlobalMethods.LoadFile(dir + "none.txt"));

        Assert.True(GlobalMethods.IsPhoneNum("13912345678"));
        // Both numbers have eleven digits; the test expects 139 to be accepted as a start and 12
        // to be rejected.
        Assert.False(GlobalMethods.IsPhoneNum("12345678901"));
        // Full-width letters, digits and the ideographic space become their half-width forms.
        Assert.Equal("AB1 x", GlobalMethods.ToDBC("ＡＢ１　ｘ"));
        Assert.Equal("你好", GlobalMethods.EncodeJsonStr("\\u4f60\\u597d"));

        File.WriteAllBytes(dir + "b.ms3d", GlobalMethods.EncryptFile(dir + "sub/abc.bin", AppConst.FileIv));
        // LoadAssetBundle decrypts a file written by EncryptFile with AppConst.FileIv back to the
        // original bytes.
        Assert.Equal(Encoding.ASCII.GetBytes("abc"), GlobalMethods.LoadAssetBundle(dir + "b.ms3d").bytes);

        // Keeps the old Canvas so the test can check it is destroyed once the scene loads again.
        GameObject canvas = GameObject.Find("Canvas");
        GlobalMethods.LoadSceneByLoading(PlayerScene.Name);
        Host.RunUntilIdle();
        Assert.True(canvas == null && GameObject.Find("Canvas") != null, "the scene is loaded again");
    }

    [Fact]
    public void Job29_FacadeControllerAndViewRegistries()
    {
        AppHarness.Start();
        Facade facade = Facade.Instance;
        TimeManager time = facade.AddManager<TimeManager>("TimeManager");
        // Adding a manager under a name already in use returns the existing one instead of
        // creating a second.
        Assert.Same(time, facade.AddManager<TimeManager>("TimeManager"));
        Assert.Same(time, facade.GetManager<TimeManager>("TimeManager"));
        Assert.Same(GameObject.Find("GameManager"), time.gameObject);
        facade.RemoveManager("TimeManager");
        // Unity destroys objects at the end of a frame, so a frame must pass before the removed
        // manager compares equal to null.
        Host.Frame();
        Assert.True(time == null, "the removed manager is destroyed");
        // Even after removal, GetManager is expected to return a non-null manager for the name.
        Assert.True(facade.GetManager<TimeManager>("TimeManager") != null);

        CatchCommand one = new CatchCommand(), two = new CatchCommand();
        facade.RegisterController("TestCommand", one);
        // A second registration under the same name leaves the first command in place, so only one
        // receives Ping.
        facade.RegisterController("TestCommand", two);
        facade.ExcuteToController(new INotifier("TestCommand", "Ping"));
        // UpdateCommand replaces the binding, so Pong reaches two; after RemoveCommand, Lost
        // reaches nobody.
        Controller.GetInstance().UpdateCommand("TestCommand", two);
        facade.ExcuteToController(new INotifier("TestCommand", "Pong"));
        Controller.GetInstance().RemoveCommand("TestCommand", two);
        facade.ExcuteToController(new INotifier("TestCommand", "Lost"));
        Assert.Equal(new[] { "Ping" }, one.Got.Select(n => n.Name));
        Assert.Equal(new[] { "Pong" }, two.Got.Select(n => n.Name));

        var view = new GameObject("Views").AddComponent<CatchView>();
        view.Messages.Add("TestMsg");
        view.Messages.Add("TestMsg2");
        // The view is reached both by its name TestView and by each message in its Messages list.
        facade.RegisterView(view);
        facade.ExcuteToView(new INotifier("TestView", "ByName"));
        facade.ExcuteToView(new INotifier("TestMsg", "ByMessage"));
        Assert.Equal(new[] { "ByName", "ByMessage" }, view.Got.Select(n => n.Name));
        View.GetInstance().RemoveMediatorByMsg("TestMsg2");
        // RemoveView also drops the view's TestMsg binding: the new view has no messages and does
        // not receive Lost.
        facade.RemoveView("TestView");
        Host.Frame();
        Assert.True(view == null, "the removed view is destroyed");
        var again = new GameObject("Views").AddComponent<CatchView>();
        facade.RegisterView(again);
        facade.ExcuteToView(new INotifier("TestMsg", "Lost"));
        facade.ExcuteToView(new INotifier("TestView", "Again"));
        Assert.Equal(new[] { "Again" }, again.Got.Select(n => n.Name));
        var updated = new GameObject("Updated").AddComponent<CatchView>();
        // UpdateMediator replaces the mediator registered under the same name, so Update reaches
        // only the new view.
        View.GetInstance().UpdateMediator(updated);
        facade.ExcuteToView(new INotifier("TestView", "Update"));
        Assert.Equal(new[] { "Update" }, updated.Got.Select(n => n.Name));
    }

    [Fact]
    public void RemovingAnotherCommandOrTakenMessageKeepsTheBinding()
    {
        AppHarness.Start();
        CatchCommand bound = new CatchCommand(), other = new CatchCommand();
        Facade.Instance.RegisterController("TestCommand", bound);
        var first = new GameObject("A").AddComponent<CatchView>();
        var second = new GameObject("B").AddComponent<CatchView>();
        first.Messages.Add("TestMsg");
        // A different name lets the second view register while it asks for a message the first
        // view already holds.
        second.ViewName = "OtherView";
        second.Messages.Add("TestMsg");
        Facade.Instance.RegisterView(first);
        using (var log = new LogCapture())
        {
            // Removing a command that is not the one bound logs a warning and leaves the bound
            // command in place.
            Controller.GetInstance().RemoveCommand("TestCommand", other);
            // The taken message stays with the first view and a log entry is written; the second
            // view is still reachable by its own name.
            Facade.Instance.RegisterView(second);
            Assert.Contains("警告：此command与待删除command不同", log.Text);
            Assert.Contains("msgToMediator字典中已包含key为TestMsg的Mediator", log.Text);
        }
        Facade.Instance.ExcuteToController(new INotifier("TestCommand", "Still"));
        Facade.Instance.ExcuteToView(new INotifier("TestMsg", "First"));
        Facade.Instance.ExcuteToView(new INotifier("OtherView", "Second"));
        Assert.Single(bound.Got);
        Assert.Equal(new[] { "First" }, first.Got.Select(n => n.Name));
        Assert.Equal(new[] { "Second" }, second.Got.Select(n => n.Name));
    }
}
