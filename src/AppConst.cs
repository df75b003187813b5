/*
 * Holds app-wide settings as constants and static fields, plus properties that build per-platform
 * file paths from Unity's Application paths. The mutable statics (user, role, group, open view
 * names, server addresses) are shared session state that any code can read or overwrite.
 * DatabaseFilePath is built from DataPath, and DatabasePath wraps it in the connection-string
 * prefix that DataBaseProxy passes to SqliteConnection.
 */
using UnityEngine;

/// <summary>
/// 存放应用程序的常用字段
/// </summary>
public class AppConst
{
    public const bool DebugMode = true;                        //调试模式
    public const bool UpdateMode = false;                       //更新模式-默认关闭 
    public const int TimerInterval = 1;                         //游戏网络消息的获取间隔事件 
    public const int GameFrameRate = 30;                        //游戏帧频											
    public const string AppName = "BaiErDuoJiMei";              //应用程序名称
    public const string LuaTempDir = "Lua/";
    /// <summary>
    /// Concatenated at compile time, giving "BaiErDuoJiMei_".
    /// </summary>
    public const string AppPrefix = AppName + "_";              //应用程序前缀
    public const string ExtName = ".renvanex";                     //资源扩展名
    public const string AssetDir = "StreamingAssets";           //素材目录 
    public const string MainXluaFile = "TempFile.txt";          //用于xLua字符串缓存加载
    public enum PanelType
    {
        LibraryCheck,//图片库审核
        Diagnose,//诊断
        Treatment,//治疗方案
    }
    /// <summary>
    /// Which of the three panel modes is active; it starts as LibraryCheck and any code may switch
    /// it.
    /// </summary>
    public static PanelType panelType = PanelType.LibraryCheck;

    private static string webUrl = "http://3d.api.example/api/";

    /// <summary>
    /// Reads and writes go straight to the backing field, so a base address set at runtime affects
    /// every later read.
    /// </summary>
    public static string WebUrl
    {
        get
        {
            return webUrl;
        }
        set
        {
            webUrl = value;
        }
    }
    /// <summary>
    /// 用户Id
    /// </summary>
    public static string UserId = string.Empty;

    public static string ClientId = string.Empty;

    /// <summary>
    /// 当前医生在群组中的角色. 1=创建者; 2=统筹者; 3=参与者
    /// </summary>
    public static int Role = 0;

    /// <summary>
    /// 医生当前账户所拥有的群组
    /// </summary>
    public static int Group = 0;

    /// <summary>
    /// 最后打开view的名字
    /// </summary>
    public static string LastOpenViewName = string.Empty;

    /// <summary>
    /// 当前打开的view的名字
    /// </summary>
    public static string CurOpenViewName = string.Empty;

    /// <summary>
    /// 设备ID
    /// </summary>
    public static string DeviceID = string.Empty;

    public static int SocketPort = 8282;

    private static string socketAddress = "ws://203.0.113.10:7272";
    /// <summary>
    /// Settable at runtime like WebUrl; the stored value uses the ws: WebSocket scheme.
    /// </summary>
    public static string SocketAddress
    {
        get
        {
            return socketAddress;
        }
        set
        {
            socketAddress = value;
        }
    }

    /// <summary>
    /// load 的加密
    /// </summary>
	public static string FileKey = "FILE_KEY";

    /// <summary>
    /// load 的加密
    /// </summary>
	public static string FileIv = "FILE_IV_";

    /// <summary>
    /// 数据库的解密
    /// </summary>
    public static string TextKey = "TEXT_KEY";

    /// <summary>
    /// 数据库的解密
    /// </summary>
    public static string TextIv = "TEXT_IV_";

    /// <summary>
    /// 数据库位置
    /// </summary>
    public static string DatabaseFilePath = DataPath + "RenvanexDoctor3D.renvanex";

    /// <summary>
    /// Unity's asset folder joined with AppName, such as &lt;dataPath&gt;/BaiErDuoJiMei, with no
    /// trailing slash, unlike DataPath.
    /// </summary>
    public static string FrameworkRoot
    {
        get
        {
            return Application.dataPath + "/" + AppName;
        }
    }
    /// <summary>
    /// 更新下来的文件地址
    /// </summary>
    public static string DataPath
    {
        get
        {
            // On mobile the writable persistentDataPath is used; desktop and the editor use the
            // StreamingAssets folder under dataPath. Both results end in '/' so a file name can be
            // appended directly.
            if (Application.isMobilePlatform)
            {
                return Application.persistentDataPath + "/";
            }
            else
            {
                return Application.dataPath + "/" + AssetDir + "/";
            }
        }
    }

    /// <summary>
    /// 验证要读取的文件路径
    /// </summary>
    public static string AppContentPath
    {
        get
        {
            string path = string.Empty;
            // On Android, StreamingAssets live inside the APK, so the result is a jar:file URL
            // rather than a plain file path; iOS keeps them under Raw.
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    path = "jar:file://" + Application.dataPath + "!/assets/";
                    break;
                case RuntimePlatform.IPhonePlayer:
                    path = Application.dataPath + "/Raw/";
                    break;
                default:
                    path = Application.dataPath + "/" + AssetDir + "/";
                    break;
            }
            return path;
        }
    }

    /// <summary>
    /// 能被检查到的数据库地址
    /// </summary>
    public static string DatabasePath
    {
        get
        {
            string path = string.Empty;
            // Android gets a "URI=file:" connection string and other platforms a "Data Source="
            // one, both pointing at DatabaseFilePath. That static field is initialised once, when
            // the type is first used, so DataPath is read only at that moment.
            if (Application.platform == RuntimePlatform.Android)
            {
                path = "URI=file:" + DatabaseFilePath;
            }
            else
            {
                path = "Data Source=" + DatabaseFilePath;
            }
            return path;
        }
    }
}
