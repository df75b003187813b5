/*
 * Static helpers used across the app: DES string encryption, XOR file encoding, MD5 hashing, file
 * and folder IO, AssetBundle loading from XOR-encoded files, input checks and Unity logging. Many
 * failures are caught, logged through Debug_LogError and reported as null or false. DecryptFile,
 * DecryptLuaFile, ReadLines and ReadBytes let exceptions through, and md5file rethrows them.
 * LoadAssetBundle chains FileExists, DecryptFile and AssetBundle.LoadFromMemory.
 */
using UnityEngine;
using System.Security.Cryptography;
using System.IO;
using System.Text;
using System;
using System.Text.RegularExpressions;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// 游戏中全局静态方法
/// </summary>
public class GlobalMethods
{
    private static Text showText;
    private static Text ShowText
    {
        get
        {
            return showText ?? GameManager.UIRoot.Find("DebugText").GetComponent<Text>();
        }
    }

    #region 加解密方法

    /// <summary>
    /// 加密字符串(替换)
    /// </summary>
    /// <param name="_data"></param>
    /// <param name="_encryptKey"></param>
    /// <param name="_encryptIV"></param>
    /// <returns></returns>
    public static string Encrypt(string _data, string _encryptKey, string _encryptIV)
    {
        try
        {
            // DES needs an 8-byte key and IV; ASCII strings of another length make CreateEncryptor
            // throw, which ends in a null return here.
            byte[] key = Encoding.ASCII.GetBytes(_encryptKey);
            byte[] iv = Encoding.ASCII.GetBytes(_encryptIV);
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            MemoryStream ms = new MemoryStream();
            // With the provider's default CBC mode and PKCS7 padding, the text is UTF-8 encoded by
            // the StreamWriter and encrypted into ms.
            CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(key, iv), CryptoStreamMode.Write);
            StreamWriter sw = new StreamWriter(cs);
            sw.Write(_data);
            sw.Flush();
            // FlushFinalBlock writes the padded last block; without it the final bytes would be
            // missing from ms.
            cs.FlushFinalBlock();
            sw.Flush();
            // GetBuffer can be larger than the data written, so only the first ms.Length bytes are
            // Base64-encoded.
            return Convert.ToBase64String(ms.GetBuffer(), 0, (int)ms.Length);
        }
        catch (Exception ex)
        {
            Debug_LogError(ex.Message);
            return null;
        }
    }

    /// <summary>
    /// 解密字符串(替换)
    /// </summary>
    /// <param name="_data"></param>
    /// <param name="_decryptKey"></param>
    /// <param name="_decryptIV"></param>
    /// <returns></returns>
    public static string Decrypt(string _data, string _decryptKey, string _decryptIV)
    {
        try
        {
            byte[] key = Encoding.ASCII.GetBytes(_decryptKey);
            byte[] iv = Encoding.ASCII.GetBytes(_decryptIV);
            // Invalid Base64, a wrong key or IV, or bad padding all throw here or while reading,
            // and the method then returns null.
            byte[] byEnc = Convert.FromBase64String(_data);
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            MemoryStream ms = new MemoryStream(byEnc);
            CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(key, iv), CryptoStreamMode.Read);
            StreamReader sr = new StreamReader(cs);
            return sr.ReadToEnd();
        }
        catch (Exception ex)
        {
            Debug_LogError(ex.Message);
            return null;
        }
    }

    /// <summary>
    /// 加密文件
    /// </summary>
    /// <param name="_path"></param>
    /// <param name="_password"></param>
    /// <returns></returns>
    public static byte[] EncryptFile(string _path, string _password)
    {
        try
        {
            FileStream sFile = new FileStream(_path, FileMode.Open, FileAccess.ReadWrite);
            byte[] fileContents = new byte[sFile.Length];
            sFile.Read(fileContents, 0, (int)sFile.Length);
            // XORs each byte with the password characters, cycling back to the first after the
            // last; password "ab" XORs bytes 0, 1 and 2 with 'a', 'b', 'a'. Only the low 8 bits of
            // each character survive the byte cast, and an empty password throws, giving null.
            int passwordbyte = 0;
            for (long i = 0; i < fileContents.Length; i++)
            {
                if (passwordbyte >= _password.Length) passwordbyte = 0;
                fileContents[i] = (byte)(fileContents[i] ^ _password[passwordbyte]);
                passwordbyte++;
            }
            sFile.Close();
            // Returns the transformed bytes; the file on disk is left as it was read.
            return fileContents;
        }
        catch (System.Exception ex)
        {
            Debug_LogError(ex.Message);
            return null;
        }
    }

    /// <summary>
    /// 解密文件(预制体)
    /// </summary>
    /// <param name="_path"></param>
    /// <param name="_password"></param>
    /// <returns></returns>
    public static byte[] DecryptFile(string _path, string _password)
    {
        // Applies the same XOR as EncryptFile, so running it on an encoded file restores the
        // original bytes. There is no try/catch here, so a missing file throws to the caller.
        FileStream decFile = new FileStream(_path, FileMode.Open);
        byte[] decFileContents = new byte[decFile.Length];
        decFile.Read(decFileContents, 0, (int)decFile.Length);
        decFile.Close();

        int passwordbyte = 0;
        for (long i = 0; i < decFileContents.Length; i++)
        {
            if (passwordbyte >= _password.Length) passwordbyte = 0;
            decFileContents[i] = (byte)(decFileContents[i] ^ _password[passwordbyte]);

            passwordbyte++;
        }

        return decFileContents;
    }

    /// <summary>
    /// 解密Lual函数
    /// </summary>
    /// <param name="_path"></param>
    /// <param name="_password"></param>
    /// <returns></returns>
    public static byte[] DecryptLuaFile(string _path, string _password)
    {

        FileStream decFile = new FileStream(_path, FileMode.Open);
        byte[] decFileContents = new byte[decFile.Length];
        decFile.Read(decFileContents, 0, (int)decFile.Length);
        decFile.Close();

        int passwordbyte = 0;
        for (long i = 0; i < decFileContents.Length; i++)
        {
            if (passwordbyte >= _password.Length) passwordbyte = 0;
            decFileContents[i] = (byte)(decFileContents[i] ^ _password[passwordbyte]);

            passwordbyte++;
        }
        // After the XOR, the bytes are decoded as UTF-8, trimmed of surrounding whitespace and
        // re-encoded, so the returned length can differ from the file length.
        string luaStr = Encoding.UTF8.GetString(decFileContents).Trim();
        decFileContents = Encoding.UTF8.GetBytes(luaStr);
        // The decoded script is written to the error log on every load.
        Debug_LogError("加载的Lua函数为：" + System.Environment.NewLine + luaStr);
        return decFileContents;
    }

    /// <summary>
    /// md5加密字符串
    /// </summary>
    /// <param name="source"></param>
    /// <returns></returns>
    public static string md5(string source)
    {
        MD5CryptoServiceProvider md5Hasher = new MD5CryptoServiceProvider();
        byte[] data = Encoding.UTF8.GetBytes(source);
        byte[] md5Data = md5Hasher.ComputeHash(data, 0, data.Length);
        md5Hasher.Clear();

        string destString = "";
        for (int i = 0; i < md5Data.Length; i++)
        {
            // Each byte becomes lowercase hex padded to two digits, so 0x0a gives "0a" and the 16
            // hash bytes give 32 characters.
            destString += Convert.ToString(md5Data[i], 16).PadLeft(2, '0');
        }
        destString = destString.PadLeft(32, '0');

        return destString;
    }

    /// <summary>
    /// md5加密文件
    /// </summary>
    /// <param name="file"></param>
    /// <returns></returns>
    public static string md5file(string file)
    {
        try
        {
            FileStream fs = new FileStream(file, FileMode.Open);
            System.Security.Cryptography.MD5 md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
            byte[] retVal = md5.ComputeHash(fs);
            fs.Close();

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < retVal.Length; i++)
            {
                // Uses the same lowercase two-digit hex as md5, so both produce comparable
                // strings.
                sb.Append(retVal[i].ToString("x2"));
            }

            return sb.ToString();
        }
        catch (System.Exception ex)
        {
            // Any open or read failure is rethrown as a plain Exception that carries the original
            // message.
            throw new System.Exception("md5file() fail, error:" + ex.Message);
        }
    }
    #endregion

    #region 文件夹函数
    /// <summary>
    /// 创建新文件夹
    /// </summary>
    /// <param name="_folderName"></param>
    /// <returns></returns>
    public static bool CreateFolder(string _folderName)
    {
        // Returns true only when the folder was created by this call; an existing folder gives
        // false.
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
    #endregion


    #region 文件操作
    /// <summary>
    /// 创建新文件并且写入,自动覆盖
    /// </summary>
    /// <param name="_fileName"></param>
    /// <param name="_info"></param>
    public static void CreateFile(string _fileName, string _info)
    {
        // Any existing file is removed first, and WriteLine adds a line break after _info; write
        // errors are logged, not thrown.
        File.Delete(_fileName);
        try
        {
            FileInfo f = new FileInfo(_fileName);
            StreamWriter writer = f.CreateText();
            writer.WriteLine(_info);
            writer.Close();
            writer.Dispose();
        }
        catch (Exception e)
        {
            Debug_LogError("MS3D: " + e.Message);
        }
    }

    /// <summary>
    /// 创建新文件并写入
    /// </summary>
    /// <param name="_fileName"></param>
    /// <param name="_info"></param>
    /// <returns></returns>
    public static bool CreateFile(string _fileName, byte[] _info, string _path = null)
    {
        try
        {

            // _path is only the folder to create, so _fileName must still be a complete path of
            // its own.
            if (_path != null && !Directory.Exists(_path))
            {
                System.IO.Directory.CreateDirectory(_path);
            }
            if (File.Exists(_fileName))
            {
                File.Delete(_fileName);
            }
            File.WriteAllBytes(_fileName, _info);
            return true;
        }
        catch (Exception e)
        {
            Debug_LogError(e);
            return false;
        }
    }

    /// <summary>
    /// 加载文件
    /// </summary>
    /// <param name="_path"></param>
    /// <returns></returns>
    public static string LoadFile(string _path)
    {
        StreamReader reader = null;
        try
        {
            // Only opening is guarded: a missing or locked file gives null, while an error during
            // the read afterwards propagates.
            reader = File.OpenText(_path);
        }
        catch
        {
            return null;
        }
        string info = reader.ReadToEnd();
        reader.Close();
        reader.Dispose();
        return info;
    }

    /// <summary>
    /// 读取文本里的数据
    /// </summary>
    /// <param name="_path"></param>
    /// <returns></returns>
    public static string[] ReadLines(string _path)
    {
        return File.ReadAllLines(_path);
    }

    /// <summary>
    /// 读取文件的所有字节
    /// </summary>
    /// <param name="_path"></param>
    /// <returns></returns>
    public static byte[] ReadBytes(string _path)
    {
        return File.ReadAllBytes(_path);
    }

    /// <summary>
    /// 查看文件是否存在
    /// </summary>
    /// <param name="_path"></param>
    /// <returns></returns>
    public static bool FileExists(string _path, string _name = null)
    {
        // _path and _name are concatenated directly, so _path needs its own trailing separator; a
        // null _name checks _path alone.
        FileInfo f = new FileInfo(_path + _name);
        return f.Exists;
    }


    /// <summary>
    /// 复制文件
    /// </summary>
    /// <param name="_inFile"></param>
    /// <param name="_outFile"></param>
    /// <param name="_overWrite"></param>
    /// <returns></returns>
    public static bool CopyFile(string _inFile, string _outFile, bool _overWrite = true)
    {
        try
        {
            // Overwrites an existing target by default; any failure is logged and reported as
            // false.
            File.Copy(_inFile, _outFile, _overWrite);
            return true;
        }
        catch (Exception e)
        {
            Debug_LogError(e);
            return false;
        }
    }
    #endregion

    #region 加载AssetBundle
    /// <summary>
    /// 加载一个AssetBUndle  在公共包基础上加载
    /// </summary>
    /// <param name="_path"></param>      文件路径+名称(  _path + ".ms3d")
    /// <returns></returns>
    public static AssetBundle LoadAssetBundle(string _path)
    {
        // The file is XOR-decoded with AppConst.FileIv as the password. A missing file, or an
        // exception from LoadFromMemory, is logged and gives null.
        if (FileExists(_path))
        {
            byte[] bytes = DecryptFile(_path, AppConst.FileIv);
            if (bytes != null)
            {
                try
                {
                    return AssetBundle.LoadFromMemory(bytes);
                }
                catch (Exception e)
                {
                    Debug_LogError(e);
                    return null;
                }
            }
        }
        Debug_LogError(_path + " is not exist!");
        return null;
    }
    #endregion

    /// <summary>
    /// 检查手机是否连接网络
    /// </summary>
    /// <returns></returns>
    public static bool IsConnectNet()
    {
        // True for both carrier data and local-network reachability.
        return !(Application.internetReachability == NetworkReachability.NotReachable);
    }

    #region 检查手机号码
    /// <summary>
    /// 检查手机号码
    /// </summary>
    /// <param name="_phone"></param>
    /// <returns></returns>
    public static bool IsPhoneNum(string _phone)
    {
        // Matches 11-digit numbers starting with 13x, 145/147, 15x except 154, 176-178, 18x, or
        // 1700/1705/1709; "13812345678" matches and "15412345678" does not.
        string pat = @"^((13\d|14[57]|15[^4,\D]|17[678]|18\d)\d{8}|170[059]\d{7})$";
        return Regex.IsMatch(_phone, pat);
    }
    #endregion

    #region js编码
    /// <summary>
    /// js转义方法
    /// </summary>
    /// <param name="_jsonString"></param>
    /// <returns></returns>
    public static string EncodeJsonStr(string _jsonString)
    {
        return Regex.Unescape(_jsonString);
    }
    #endregion

    /// <summary>
    /// 全角转半角
    /// </summary>
    /// <param name="_str"></param>
    /// <returns></returns>
    public static string ToDBC(string _str)
    {
        char[] chars = _str.ToCharArray();
        for (int i = 0; i < chars.Length; i++)
        {
            // 12288 (U+3000) is the full-width space. 65281-65374 (U+FF01-U+FF5E) are full-width
            // forms of ASCII 33-126, so subtracting 65248 maps them back: 'Ａ' (65313) becomes 'A'
            // (65).
            if (chars[i] == 12288)
            {
                chars[i] = ' ';
            }
            else if (chars[i] > 65280 && chars[i] < 65375)
            {
                chars[i] = (char)(chars[i] - 65248);
            }
        }
        return new string(chars);
    }

    #region 加载新场景
    /// <summary>
    /// 通过loading界面加载场景
    /// </summary>
    /// <param name="_sceneName"></param>
    public static void LoadSceneByLoading(string _sceneName)
    {
        // Passes the name straight to SceneManager.LoadScene, which replaces the current scene.
        SceneManager.LoadScene(_sceneName);
    }
    #endregion

    #region Debug方法
    /// <summary>
    /// 消息输出
    /// </summary>
    /// <param name="_info"></param>
    public static void Debug_Log(string _info)
    {
        Debug.Log(_info);
    }

    /// <summary>
    /// 警告输出
    /// </summary>
    /// <param name="_info"></param>
    public static void Debug_LogWarning(string _info)
    {
        Debug.LogWarning(_info);
    }

    /// <summary>
    /// 错误输出
    /// </summary>
    /// <param name="_info"></param>
    public static void Debug_LogError(object _info)
    {
        // Prefixes a run of asterisks so errors stand out in the log; a null _info throws on
        // ToString.
        Debug.LogError("**************" + _info.ToString());
    }
    #endregion

    /// <summary>
    /// 回收没有用的资源
    /// </summary>
    public static void ClearMemory()
    {
        // Runs a managed garbage collection first, then asks Unity to unload assets that are no
        // longer referenced.
        GC.Collect();
        Resources.UnloadUnusedAssets();
    }
}
