/*
 * Releases files listed in a manifest named TempFile.txt from a source folder or URL into
 * AppConst.DataPath. Each manifest line has the form "relativePath|md5". CheckLocalData compares
 * the local manifest with the files' current MD5 codes and fills outFileDictionary.
 * SaveFileInDocument then loads the source manifest into inFileDictionary, copies each missing or
 * changed file through the CopyFile coroutine and copies the manifest last. Compare checks a
 * single remote file against its local copy by MD5.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using Object = UnityEngine.Object;
using System;
public class LuaManager : Base
{
    private Dictionary<string, string> inFileDictionary;
    private Dictionary<string, string> outFileDictionary;

    private bool saveSucceed;
    private string sender = "LuaManager";
    /// <summary>
    /// Starts true; CheckUpdateLua clears it, so the update branch in CheckExtractResource and
    /// SaveFileInDocument runs at most once per instance.
    /// </summary>
    private bool needUpdate = true;//是否需要修改

    void Awake()
    {
        inFileDictionary = new Dictionary<string, string>();
        outFileDictionary = new Dictionary<string, string>();
    }

    /// <summary>
    /// CheckLocalData runs first because it fills outFileDictionary, which SaveFileInDocument reads
    /// to find files missing from the local manifest.
    /// </summary>
    public void CheckExtractResource() {
        if (this.CheckLocalData())
        {
            StartCoroutine(SaveFileInDocument(AppConst.AppContentPath));
        }
        else if (needUpdate)
        {
            CheckUpdateLua();
        }
    }

    private IEnumerator SaveFileInDocument(string _path)
    {
        string[] _inFilesName = null;
        if (_path.Contains("http")||Application.platform== RuntimePlatform.Android)
        {
            WWW _www = new WWW(_path + "TempFile.txt");
            yield return _www;
            // Splitting on each newline character turns "a|1\r\nb|2" into "a|1", "" and "b|2"; the
            // empty checks below skip the blank entries.
            _inFilesName = _www.text.Split(Environment.NewLine.ToCharArray());// 按换行符分割所有文件
        }
        else
        {
            _inFilesName = GlobalMethods.ReadLines(_path + "TempFile.txt");
        }
        
        if (_inFilesName != null)
        {
            foreach (string t in _inFilesName)
            {
                // Each non-blank line must contain a '|' and each path must be unique, because the
                // second part is read by index and Dictionary.Add throws on a repeated key.
                if (!string.IsNullOrEmpty(t.Split('|')[0]))
                {
                    inFileDictionary.Add(t.Split('|')[0], t.Split('|')[1]); // 全路径对应Md5码
                }
            }

            foreach (string _line in _inFilesName)
            {
                if (string.IsNullOrEmpty(_line))
                {
                    continue;
                }
                string _key = _line.Split('|')[0];
                // Paths that resolve outside DataPath are logged and never copied.
                if (!IsInsideFolder(AppConst.DataPath, _key))
                {
                    GlobalMethods.Debug_LogError(_key + "不在数据目录内");
                    continue;
                }
                // A file is copied when the local manifest lacks it or its local MD5 differs from
                // the source manifest; each copy finishes before the next one starts.
                if (!outFileDictionary.ContainsKey(_key)||!inFileDictionary[_key].Equals(GlobalMethods.md5file(AppConst.DataPath + _key)))
                {
                    yield return StartCoroutine(CopyFile(_path, AppConst.DataPath, _key));
                }
            }
            // Both dictionaries are cleared so a later run starts empty. The manifest is copied
            // after the files, so the next CheckLocalData reads the new list.
            outFileDictionary.Clear();
            inFileDictionary.Clear();
            yield return StartCoroutine(CopyFile(_path, AppConst.DataPath, "TempFile.txt"));

            DebugShow.Show("更新完成！");
            if (!CheckLocalData() && needUpdate)
            {
                CheckUpdateLua();
            }
        }
    }

    /// <summary>
    /// 判断文件是否位于指定目录内
    /// </summary>
    private static bool IsInsideFolder(string _folder, string _fileName)
    {
        if (string.IsNullOrEmpty(_fileName))
        {
            return false;
        }
        try
        {
            // The root gets a trailing separator. With root /data/, lua/a.lua resolves to
            // /data/lua/a.lua and passes, a name resolving to /data2/x is rejected, and ../x
            // resolves above the root and fails.
            string _root = Path.GetFullPath(string.IsNullOrEmpty(_folder) ? "." : _folder);
            if (!_root.EndsWith(Path.DirectorySeparatorChar.ToString()) && !_root.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
            {
                _root += Path.DirectorySeparatorChar;
            }
            // Folder and name are joined without a separator, so _folder is expected to end with
            // one.
            string _full = Path.GetFullPath(_folder + _fileName);
            return _full.StartsWith(_root, StringComparison.Ordinal);
        }
        catch (Exception)
        {
            // Path errors such as invalid characters count as outside the folder.
            return false;
        }
    }

    /// <summary>
    /// 判断本地资源是否已释放
    /// true为已释放，false为没有释放
    /// </summary>
    bool CheckLocalData()
    {
        // Returns true when files need releasing, that is when no local manifest exists or any
        // listed file's MD5 differs from its recorded code. Along the way it fills
        // outFileDictionary with each listed name and its recorded MD5.
        DebugShow.Show("正在检测是否已释放资源···");
        if (!Directory.Exists(AppConst.DataPath))
        {
            Directory.CreateDirectory(AppConst.DataPath);
        }
        // Creates DataPath and its lua subfolder so later file writes have a target.
        if (!Directory.Exists(AppConst.DataPath+"lua/"))
        {
            Directory.CreateDirectory(AppConst.DataPath + "lua/");
        }
        string _fileName = AppConst.DataPath + "TempFile.txt";
        bool _needRelease = false;
        if (GlobalMethods.FileExists(_fileName))
        {
            DebugShow.Show("资源已释放" + Environment.NewLine + "正在检测是否存在损坏资源···");
            string[] _lines = GlobalMethods.ReadLines(_fileName);
            foreach (var t in _lines)
            {
                string _name = t.Split('|')[0];
                if (!IsInsideFolder(AppConst.DataPath, _name)) continue;// 数据目录外的文件已在释放时跳过，不检查
                string _md5Code = t.Split('|')[1];
                if (outFileDictionary.ContainsKey(_name))
                {
                    outFileDictionary[_name] = _md5Code;
                }
                else
                {
                    outFileDictionary.Add(_name, _md5Code);
                }
                if (!GlobalMethods.md5file(AppConst.DataPath + _name).Equals(_md5Code))
                {
                    _needRelease = true;// 如果Md5码不一致，需要重新释放
                }
            }
        }
        else
        {
           _needRelease = true;// 当文件不存在时，需要重新释放
        }
        DebugShow.Show(_needRelease ? "存在损坏资源,正在修复···" : "太棒啦，资源全都完好无损");
        return _needRelease;
    }

	/// <summary>
	/// Android or http sources are read through WWW, other paths by a direct file copy. The result
	/// goes into the shared saveSucceed field and is only reported through DebugShow, so
	/// SaveFileInDocument continues after a failed copy.
	/// </summary>
	IEnumerator CopyFile(string _inFolder, string _outFolder, string _fileName)
	{
	    DebugShow.Show("正在释放" + _fileName);
		if (Application.platform == RuntimePlatform.Android||_inFolder.Contains("http"))
		{
			WWW _www = new WWW(_inFolder + _fileName);
			yield return _www;
            if (_www.isDone && _www.error == null)
            {
				saveSucceed=GlobalMethods.CreateFile(_outFolder+_fileName,_www.bytes,_outFolder);
            }
            else
            {
                saveSucceed = false;
                GlobalMethods.Debug_LogError(_fileName + _www.error);
            }
		}
		else 
		{
            saveSucceed = GlobalMethods.CopyFile(_inFolder + _fileName, _outFolder + _fileName, true);
		}
        yield return new WaitForEndOfFrame();
        if (saveSucceed)
        {
            DebugShow.Show(_fileName + "释放成功！");
        }
        else
        {
            DebugShow.Show(_fileName + "释放失败！");
        }
        
	}

	void CheckUpdateLua()
	{
	    DebugShow.Show("正在检测是否需要更新···");
	    // Only logs and clears needUpdate; no remote check is made here.
	    needUpdate = false;
	}

    public IEnumerator UpdateLuaFile(bool _needUpdate)
    {
        if (_needUpdate)
	    {
	        DebugShow.Show("正在更新···");
            yield return StartCoroutine(SaveFileInDocument(AppConst.WebUrl));
	        DebugShow.Show("更新结束,准备初始化···");
	    }
    }

    /// <summary>
    /// 比较资源是否需要更新
    /// </summary>
    /// <param name="_fileName">比较的文件名</param>
    /// <param name="_act">返回参数：true；需要更新，false；无需跟新</param>
    IEnumerator Compare(string _fileName,Action<bool> _act)
    {
        // Calls _act only when the request succeeds. An empty body is logged and reported as
        // false, and a request error sends a NetWork Error notification to the view instead of
        // calling _act.
        WWW _www = new WWW(AppConst.WebUrl + _fileName);
        yield return _www;
        if (_www.error == null)
        {
            string _path = AppConst.DataPath + _fileName;
            bool _needUpdate = false;
            if (string.IsNullOrEmpty(_www.text))
            {
                GlobalMethods.Debug_LogError(_fileName+"文件为空");
            }
            else
            {
                // Compares the MD5 of the downloaded text with the MD5 of the local file at
                // DataPath plus the same name.
                if (!GlobalMethods.md5(_www.text).Equals(GlobalMethods.md5file(_path)))
                {
                    _needUpdate = true;// 需要修改
                }
            }
            DebugShow.Show("检测结束，"+(_needUpdate?"准备更新":"已为最新版"));
            _act(_needUpdate);
        }
        else
        {
            GlobalMethods.Debug_LogError(_www.error);
            facade.ExcuteToView(new INotifier("NetWork", "Error",false, sender));
        }
    }

    public void LuaGC()
    {
    }
}
