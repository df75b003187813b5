// Stand-in of the engine's player (the host program that loads the app's scene and passes taps to it): the scene "1_loading".
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>What the app's one scene holds, built the way the engine loads it.</summary>
public static class PlayerScene
{
    public const string Name = "1_loading";

    /// <summary>Registers the scene with the host (SceneManager.LoadScene(Name) builds it).</summary>
    public static void Register() { Host.RegisterScene(Name, Build); }

    /// <summary>Registers (again) and loads the scene.</summary>
    public static void Load() { Register(); SceneManager.LoadScene(Name); }

    /// <summary>Creates the scene objects. Each object is filled while inactive and then
    /// activated, as the engine does on load: every component wakes (a disabled one too), and
    /// only the enabled ones get OnEnable. Objects come up in order: Canvas, GameManager, UmengManager.</summary>
    public static void Build()
    {
        GameObject canvas = Node("Canvas", null);
        ((RectTransform)canvas.transform).sizeDelta = new Vector2(1080, 1920);
        Node("DebugText", canvas.transform).AddComponent<Text>();
        GameObject qr = Node("QRCodeImage", canvas.transform);
        qr.AddComponent<Image>().enabled = false;
        canvas.SetActive(true);

        GameObject gm = new GameObject("GameManager");
        gm.SetActive(false);
        gm.AddComponent<GameManager>();
        gm.AddComponent<AppFacade>().enabled = false; // GameManager enables it once the profile is known
        gm.AddComponent<ServerMgr>();
        gm.AddComponent<UpdateLocalDatabase>();
        gm.AddComponent<cn.sharesdk.unity3d.ShareSDK>();
        gm.AddComponent<LuaManager>();
        gm.AddComponent<DebugShow>();
        gm.SetActive(true);

        GameObject umeng = new GameObject("UmengManager");
        umeng.SetActive(false);
        umeng.AddComponent<UmengManager>();
        umeng.SetActive(true);
    }

    static GameObject Node(string name, Transform parent)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        if (parent == null) go.SetActive(false); // filled first, activated by the caller
        else go.transform.SetParent(parent, false);
        return go;
    }
}
