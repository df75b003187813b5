/*
 * Performs file-system work on request and, for most operations, replies to the sender under the
 * same Name. Paths arrive in Body as strings, and CopyFile and CreateFile parse Body as a JSON
 * object. On FileExists, CopyFile, CreateFolder and the Path branch of CreateFile, a failure sends
 * a LogError to DebugCommand instead of a reply, so the sender only hears about success. LoadFile
 * replies with null when the file can't be opened, while ReadLines and ReadBytes let their
 * exceptions reach the caller of Excute.
 */
using Boomlagoon.JSON;
using System.IO;
using System.Text;
using System;

/// <summary>
/// 缓存指令用于文件操作（特指缓存）
/// </summary>
public class FileCommand : ICommand
{
	#region 文件创建&写入
	/// <summary>
	/// 创建文件夹
	/// </summary>
	bool CreateFolder(string _folderName)
	{
		// Returns false when the folder already exists, and Excute reports that as a failure.
		if (!Directory.Exists(_folderName))
		{
			Directory.CreateDirectory(_folderName);
			return true;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// 创建文件，文档info
	/// </summary>
	void CreateFile(string _fileName, string _info)
	{
		// File.Delete does nothing for a missing file, but it sits outside the try, so an invalid
		// path or a locked file throws to the caller.
		File.Delete(_fileName);
		try
		{
			FileInfo fileInfo = new FileInfo(_fileName);
			StreamWriter sw = fileInfo.CreateText();
			// WriteLine adds a line terminator, so the file holds the info followed by a newline,
			// unlike the byte overload.
			sw.WriteLine(_info);
			sw.Close();
			sw.Dispose();
		}
		catch (Exception ex)
		{
			GlobalMethods.Debug_LogError("MS3D: " + ex.Message);
		}
	}

	/// <summary>
	/// 创建文件，文档info
	/// </summary>
	bool CreateFile(string _fileName, byte[] _info, string _path = null)
	{
		try
		{
			// CreateDirectory also creates missing parent folders. _fileName is used as given and
			// is not joined with _path.
			if (_path != null) {
				if (!Directory.Exists(_path))
				{
					Directory.CreateDirectory(_path);
				}
			}
			if (File.Exists(_fileName))
			{
				File.Delete(_fileName);
			}
			File.WriteAllBytes(_fileName, _info);
			return true;
		}
		catch (Exception e) {
			Facade.Instance.ExcuteToController(new INotifier("DebugCommand", "LogError", e, "AssetCommand"));
			return false;
		}
	}
	#endregion

	#region 文件加载
	/// <summary>
	/// 加载文件，返回字符串
	/// </summary>
	string LoadFile(string _path)
	{
		StreamReader reader = null;
		try
		{
			// Only opening the file is guarded: a missing or unreadable file returns null, but an
			// error while reading after opening throws.
			reader = File.OpenText(_path);
		}
		catch
		{
			return null;
		}
		string text = reader.ReadToEnd();
		reader.Close();
		reader.Dispose();
		return text;
	}

	/// <summary>
	/// 加载文件，返回字符串数组
	/// </summary>
	string[] ReadLines(string _path)
    {
        return File.ReadAllLines(_path);
    }

	/// <summary>
	/// 加载文件，返回bytes
	/// </summary>
	byte[] ReadBytes(string _path)
	{
		return File.ReadAllBytes(_path);
	}
	#endregion

	#region 文件信息
	/// <summary>
	/// 获取此路径是否存在文件，存在返回true
	/// </summary>
	bool FileExists(string _path, string _name = null)
    {
		// The two parts are joined with no separator, so "data/" + "a.txt" works but "data" +
		// "a.txt" does not. With _name null, only the path is checked. Exists is false for a
		// directory.
		FileInfo fileInfo = new FileInfo(_path + _name);
		return fileInfo.Exists;
    }
	#endregion

	#region 文件功能

	/// <summary>
	/// 复制文件
	/// </summary>
	bool CopyFile(string _inFile, string _outFile, bool _overWrite = true)
    {
		try
		{
			// With _overWrite false, an existing target throws IOException, which is logged and
			// returned as false.
			File.Copy(_inFile, _outFile, _overWrite);
			return true;
		}
		catch (Exception e)
		{
			Facade.Instance.ExcuteToController(new INotifier("DebugCommand", "LogError", e, "AssetCommand"));
			return false;
		}
    }

    #endregion

    /// <summary>
    /// CommandManager对此类的统一入口方法
    /// </summary>
    public void Excute(INotifier _inotifier)
    {
        switch (_inotifier.Name)
        {
			case "FileExists":
				//获取文件是否存在
				bool exists = FileExists(_inotifier.Body.ToString());
				if (exists)
				{
					Facade.Instance.ExcuteToController(new INotifier(_inotifier.Sender, "FileExists", exists, "FileCommand"));
				}
				else
				{
					Facade.Instance.ExcuteToController(new INotifier("DebugCommand", "LogError", _inotifier.Body.ToString() + "不存在！", "FileCommand"));
				}
				break;

			case "CopyFile":
				//复制文件
				JSONObject copyObject = JSONObject.Parse(_inotifier.Body.ToString());
				// For a Body of {"InFile":"a.dat","OutFile":"b.dat"}, the file is copied with
				// overwrite, because OverWrite is absent and defaults to true.
				bool copy = CopyFile(copyObject.GetString("InFile"), copyObject.GetString("OutFile"), copyObject.ContainsKey("OverWrite") ? copyObject.GetBoolean("OverWrite") : true);
				if (copy)
				{
					Facade.Instance.ExcuteToController(new INotifier(_inotifier.Sender, "CopyFile", copy, "FileCommand"));
				}
				else
				{
					Facade.Instance.ExcuteToController(new INotifier("DebugCommand", "LogError", copyObject.GetString("InFile") + "缓存失败！", "FileCommand"));
				}
				break;

			//创建文件
			case "CreateFile":
				JSONObject jsonObject = JSONObject.Parse(_inotifier.Body.ToString());
				// With a "Path" key, Info is encoded as UTF-8, as LoadFile reads it, and the result
				// is reported. Without it, the text overload writes UTF-8 and no reply is sent.
				if (jsonObject.ContainsKey("Path"))
				{
					bool create = CreateFile(jsonObject.GetString("FileName"), Encoding.UTF8.GetBytes(jsonObject.GetString("Info")), jsonObject.GetString("Path"));
					if (create)
					{
						Facade.Instance.ExcuteToController(new INotifier(_inotifier.Sender, "CreateFile", create, "FileCommand"));
					}
					else {
						Facade.Instance.ExcuteToController(new INotifier("DebugCommand", "LogError", _inotifier.Body.ToString() + "创建失败！", "FileCommand"));
					}
				}
				else
				{
					CreateFile(jsonObject.GetString("FileName"), jsonObject.GetString("Info"));//只是简单的存文件名
				}
				break;

			//加载文件
			case "LoadFile":
                // The reply body is null when LoadFile could not open the file.
                Facade.Instance.ExcuteToController(new INotifier(_inotifier.Sender, "LoadFile", LoadFile(_inotifier.Body.ToString()), "FileCommand"));
                break;
			case "CreateFolder":
				//创建文件夹
				bool createFolder = CreateFolder(_inotifier.Body.ToString());
				if (createFolder)
				{
					Facade.Instance.ExcuteToController(new INotifier(_inotifier.Sender, "CreateFolder", createFolder, "FileCommand"));
				}
				else
				{
					// This also fires when the folder already existed, because CreateFolder
					// returns false in that case.
					Facade.Instance.ExcuteToController(new INotifier("DebugCommand", "LogError", _inotifier.Body.ToString() + "创建失败！", "FileCommand"));
				}
				break;
			case "ReadLines":
                //加载文件，返回数组
                Facade.Instance.ExcuteToController(new INotifier(_inotifier.Sender, "ReadLines", ReadLines(_inotifier.Body.ToString()), "FileCommand"));
                break;
			case "ReadBytes":
				//加载文件，返回bytes
				Facade.Instance.ExcuteToController(new INotifier(_inotifier.Sender, "ReadBytes", ReadBytes(_inotifier.Body.ToString()), "FileCommand"));
				break;
		}
    }
}
