using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The app as a user starts it: the server stand-in in-process on a free loopback port (reached
/// as the HTTP proxy), and the player's own scene and frame loop. One engine per process, so every
/// test starts the app afresh.
/// </summary>
public static class AppHarness
{
    public static readonly Server Server;
    public static readonly string PersistentPath;
    public static readonly StringWriter Output = new StringWriter();
    public static readonly PlayerCommands Player = new PlayerCommands(Output);

    static AppHarness()
    {
        string dir = AppDomain.CurrentDomain.BaseDirectory;
        Server = new Server(Path.Combine(dir, "data.json"), Path.Combine(dir, "files"));
        int port = Server.Start(0);
        WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + port);
        PersistentPath = Path.Combine(Path.GetTempPath(), "app-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(PersistentPath);
        Environment.SetEnvironmentVariable("APP_PERSISTENT_PATH", PersistentPath);
        // AppConst keeps the database's path from its first use, which may come before this.
        AppConst.DatabaseFilePath = AppConst.DataPath + Path.GetFileName(AppConst.DatabaseFilePath);
    }

    /// <summary>A new start of the app, as a new process would have it: the registries and the
    /// app's static state emptied, every object gone, then the scene loaded. With
    /// <paramref name="personInfo"/> the Android side answers at once; without it GameManager falls
    /// back to its own profile after its one second.</summary>
    public static void Start(string personInfo = null)
    {
        if (!ReferenceEquals(Facade.Instance, null)) Facade.Instance.Clear();
        Host.Reset();
        SetStatic(typeof(GlobalInformation), "G_UserProfile", null);
        SetStatic(typeof(GlobalInformation), "CaseID", null);
        SetStatic(typeof(GlobalInformation), "cur_Case", null);
        SetStatic(typeof(GlobalInformation), "isNeedUpdateDB", true);
        Output.GetStringBuilder().Clear();
        PlayerScene.Load();
        Host.Frame();
        if (personInfo != null) Player.Run("send GameManager SetPersonInfo " + personInfo);
        else Host.RunFor(1.2f);
        Host.RunUntilIdle();
        Host.RunFor(1.5f); // the loading screen's progress tweens
        Host.RunUntilIdle();
    }

    static void SetStatic(Type type, string name, object value)
    {
        type.GetField(name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).SetValue(null, value);
    }

    /// <summary>Runs one player command, then the frames until the app is idle again.</summary>
    public static void Do(string command)
    {
        Output.GetStringBuilder().Clear();
        Player.Run(command);
        Host.RunUntilIdle();
        Assert.DoesNotContain("no match:", Output.ToString());
    }

    public static string Show()
    {
        return Player.Show();
    }

    /// <summary>The visible nodes whose path ends with PATH, in drawing order.</summary>
    public static IEnumerable<PlayerCommands.Node> At(string path)
    {
        return PlayerCommands.Visible().Where(n => PlayerCommands.PathMatches(n.Path, path));
    }

    public static bool Seen(string path) { return At(path).Any(); }

    /// <summary>The Text of the visible node at PATH (the last drawn), or null when none is visible.</summary>
    public static string TextAt(string path)
    {
        return At(path).Select(n => n.Go.GetComponent<Text>()).LastOrDefault(t => t != null)?.text;
    }

    /// <summary>The server's request log since MARK.</summary>
    public static List<string> Since(int mark) { return Server.Log.Skip(mark).ToList(); }
}

/// <summary>The server stand-in as proxy, except that URLs containing PART go to a closed port: those requests fail (AppJobTests.Job01).</summary>
class Unreachable : IWebProxy
{
    readonly IWebProxy server = WebRequest.DefaultWebProxy;
    readonly string part;
    public Unreachable(string part) { this.part = part; }
    public ICredentials Credentials { get; set; }
    public Uri GetProxy(Uri uri) { return uri.AbsoluteUri.Contains(part) ? new Uri("http://127.0.0.1:1") : server.GetProxy(uri); }
    public bool IsBypassed(Uri uri) { return false; }
}
