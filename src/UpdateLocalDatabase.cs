/*
 * Syncs four local SQLite reference tables with lists from the server while reporting progress to
 * LoadingView. GetVersion reads each list's server version and download URL; UpdateLocalDB
 * compares them with the versions stored in VersionTable and, for each one that differs, downloads
 * the JSON array and hands it to UpdateLocalTableHuge2. That method dispatches to one of four
 * DataProcess methods, which empty or create the target table and bulk insert the rows, then
 * records the new version. When the coroutine finishes, it closes LoadingView and opens MenuView.
 */
using UnityEngine;
using System.Collections;
using Boomlagoon.JSON;
using System;
using Mono.Data.Sqlite;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DG.Tweening;

public class UpdateLocalDatabase : MonoBehaviour
{
	/// <summary>
	/// Member names equal the keys of both version dictionaries and the Name values in
	/// VersionTable, because a member's ToString() is used as that key.
	/// </summary>
	public enum VersionType
	{
		TiJianVersion = 1,
		FuZhuJianChaVersion = 2,
		ZhenDuanVersion = 3,
		ZhiLiaoVersion = 4
	}

	private string TiJianListUrl = string.Empty;  // 体检列表url  
	private string FuZhuJianChaListUrl = string.Empty;    // 辅助检查列表url
	private string ZhiLiaoListUrl = string.Empty; // 治疗列表url
	private string ZhenDuanListUrl = string.Empty;    // 诊断列表url

	private string VersionPath = "http://3d.api.example/api/other/v2/json";    // 版本号路径  

	/// <summary>
	/// Local versions: "-1" until read from VersionTable, then set to the server version just
	/// before each download, so UpdateLocalTableHuge2 stores that value.
	/// </summary>
	public Dictionary<string,string> TableVersionDic = new Dictionary<string,string>();
	/// <summary>
	/// Server versions filled by GetVersion; fewer than four entries means the version request did
	/// not fully succeed.
	/// </summary>
	public Dictionary<string,string> TableVersionDicStatic = new Dictionary<string,string>();

	/// <summary>
	/// 开始更新本地数据库
	/// </summary>
	public void StartUpdateLocalDB()
	{
		Facade.Instance.ExcuteToView(new INotifier("LoadingView", "Open", null, null));
		// UpdateLocalDB adds fixed keys to TableVersionDic with Add, so it runs once per
		// component.
		StartCoroutine(UpdateLocalDB());
	}

	/// <summary>
	/// 更新本地数据库
	/// </summary>
	/// <returns></returns>
	IEnumerator UpdateLocalDB()
	{
		Facade.Instance.ExcuteToView(new INotifier("LoadingView", "Progressvalue", 0.2f, null));
		string defaultVersion = "-1";
		// Server versions and list URLs must be fetched before comparing; if that request fails,
		// nothing can be compared, so the stored lists are kept and the menu opens.
		yield return StartCoroutine(GetVersion());
		if(TableVersionDicStatic.Count < 4)
		{
			Facade.Instance.ExcuteToView(new INotifier("LoadingView", "Close", null, null));
			Facade.Instance.ExcuteToView(new INotifier("MenuView", "Open", null, null));
			yield break;
		}
		TableVersionDic.Add("TiJianVersion", defaultVersion);
		TableVersionDic.Add("FuZhuJianChaVersion", defaultVersion);
		TableVersionDic.Add("ZhenDuanVersion", defaultVersion);
		TableVersionDic.Add("ZhiLiaoVersion", defaultVersion);

		DataBaseProxy db = DataBaseProxy.GetInstance();
		// A missing database file or a missing VersionTable gets a new table seeded with "-1" for
		// all four lists, which differs from any other server version and so forces a full
		// download.
		if(!File.Exists(AppConst.DatabaseFilePath) || !db.HasTable("VersionTable"))
		{
			db.CreateTable("VersionTable", new string[]{ "Name", "Version", "Date"}, new string[]{ "text", "text", "text"});
			db.InsertInto("VersionTable", new string[]{ "TiJianVersion", defaultVersion, DateTime.Parse("2013/06").ToString()});
			db.InsertInto("VersionTable", new string[]{ "FuZhuJianChaVersion", defaultVersion, DateTime.Parse("2013/06").ToString()});
			db.InsertInto("VersionTable", new string[]{ "ZhenDuanVersion", defaultVersion, DateTime.Parse("2013/06").ToString()});
			db.InsertInto("VersionTable", new string[]{ "ZhiLiaoVersion", defaultVersion, DateTime.Parse("2013/06").ToString()});
		}

		// Yielding a plain value resumes on the next frame, which spreads the work so the loading
		// view can redraw.
		yield return 1;

		try
		{
			List<string> versionNames = new List<string>(TableVersionDic.Keys);
			foreach(string item in versionNames)
			{
				SqliteDataReader reader = db.SelectWhere("VersionTable", new string[]{ "Version"}, 
				                                         new string[]{ "Name"}, new string[]{ "="}, 
				                                         new string[]{ item}, null, null, "OR ");
				// If several rows share a name the last one read wins; with no row, "-1" stays.
				while(reader.Read())
				{
					TableVersionDic[item] = reader.GetString(0);
				}
			}
		}
		catch (Exception e)
		{
			GlobalMethods.Debug_LogError(e.Message);
		}
		//关闭数据库连接
		db.CloseSqlConnection();
		yield return 1;

		// The four lists are checked and fetched one after another in this order, and each
		// progress value is sent before its check, not after the download.
		Facade.Instance.ExcuteToView(new INotifier("LoadingView", "Progressvalue", 0.4f, null));

		// Example: stored "-1" against server "5" differ, so the list is downloaded and "5" is
		// written if the load succeeds; equal strings skip the download.
		if(!TableVersionDicStatic["TiJianVersion"].Equals(TableVersionDic["TiJianVersion"]))
		{
			TableVersionDic["TiJianVersion"] = TableVersionDicStatic["TiJianVersion"];
			WWW www = new WWW(TiJianListUrl);
			yield return www;
			UpdateLocalTableHuge2(VersionType.TiJianVersion, JSONArray.Parse(www.text));
		}

		Facade.Instance.ExcuteToView(new INotifier("LoadingView", "Progressvalue", 0.6f, null));

		if(!TableVersionDicStatic["FuZhuJianChaVersion"].Equals(TableVersionDic["FuZhuJianChaVersion"]))
		{
			TableVersionDic["FuZhuJianChaVersion"] = TableVersionDicStatic["FuZhuJianChaVersion"];
			WWW www = new WWW(FuZhuJianChaListUrl);
			yield return www;
			UpdateLocalTableHuge2(VersionType.FuZhuJianChaVersion, JSONArray.Parse(www.text));
		}

		Facade.Instance.ExcuteToView(new INotifier("LoadingView", "Progressvalue", 0.8f, null));

		if(!TableVersionDicStatic["ZhiLiaoVersion"].Equals(TableVersionDic["ZhiLiaoVersion"]))
		{
			TableVersionDic["ZhiLiaoVersion"] = TableVersionDicStatic["ZhiLiaoVersion"];
			WWW www = new WWW(ZhiLiaoListUrl);
			yield return www;
			UpdateLocalTableHuge2(VersionType.ZhiLiaoVersion, JSONArray.Parse(www.text));
		}

		Facade.Instance.ExcuteToView(new INotifier("LoadingView", "Progressvalue", 1.0f, null));

		if(!TableVersionDicStatic["ZhenDuanVersion"].Equals(TableVersionDic["ZhenDuanVersion"]))
		{
			TableVersionDic["ZhenDuanVersion"] = TableVersionDicStatic["ZhenDuanVersion"];
			WWW www = new WWW(ZhenDuanListUrl);
			yield return www;
			UpdateLocalTableHuge2(VersionType.ZhenDuanVersion, JSONArray.Parse(www.text));
		}

		yield return 1;
		Facade.Instance.ExcuteToView(new INotifier("LoadingView", "Close", null, null));
		Facade.Instance.ExcuteToView(new INotifier("MenuView", "Open", null, null));
	}



	/// <summary>
	/// 获取服务器版本信息
	/// </summary>
	/// <returns></returns>
	IEnumerator GetVersion()
	{
		Dictionary<string, string> _header = new Dictionary<string, string>();

		// G_UserProfile must already hold the authorization value when the update starts.
		_header.Add("Authorization", GlobalInformation.G_UserProfile.authorization);

		WWW www = new WWW(VersionPath, null, _header);
		yield return www;

		try
		{
			// Indexing throws when the header is missing; the catch below logs it and leaves
			// TableVersionDicStatic short.
			string headCode = www.responseHeaders["SERVER-RESPONSE-CODE"].ToString();
			if(headCode.Equals("200"))
			{
				// 获取接口中的版本号
				JSONObject _result = JSONObject.Parse(www.text).GetObject("result");
				// An exception partway through leaves fewer than four entries, which UpdateLocalDB
				// treats as failure.
				TableVersionDicStatic.Add("TiJianVersion", _result.GetObject("physical").GetString("version"));
				TableVersionDicStatic.Add("FuZhuJianChaVersion", _result.GetObject("lab_exam").GetString("version"));
				TableVersionDicStatic.Add("ZhenDuanVersion", _result.GetObject("diagnosis").GetString("version"));
				TableVersionDicStatic.Add("ZhiLiaoVersion", _result.GetObject("treatment").GetString("version"));

				// Replace rewrites any "\/" left in the string as "/".
				TiJianListUrl = _result.GetObject("physical").GetString("src").Replace("\\/","/");
				FuZhuJianChaListUrl = _result.GetObject("lab_exam").GetString("src").Replace("\\/","/");
				ZhenDuanListUrl = _result.GetObject("diagnosis").GetString("src").Replace("\\/","/");
				ZhiLiaoListUrl = _result.GetObject("treatment").GetString("src").Replace("\\/","/");
			}
		}
		catch (Exception e)
		{
			GlobalMethods.Debug_LogError(e.Message);
		}
	}

	/// <summary>
	/// 更新本地数据表格
	/// </summary>
	/// <param name="versiontype"></param>
	/// <param name="_jobj"></param>
	private void UpdateLocalTableHuge2(VersionType versiontype, JSONArray _jobj)
	{
		// A failed download parses to no array: the stored table and its version are kept.
		if(_jobj == null)
		{
			return;
		}
		DataBaseProxy db = DataBaseProxy.GetInstance();  // 获取数据库数据

		try
		{
			switch(versiontype)
			{
			case VersionType.TiJianVersion:
				TiJianDataProcess(db, _jobj);
				break;
			case VersionType.FuZhuJianChaVersion:
				FuJianDataProcess(db, _jobj);
				break;
			case VersionType.ZhiLiaoVersion:
				ZhiliaoDataProcess(db, _jobj);
				break;
			case VersionType.ZhenDuanVersion:
				ZhenduanDataProcess(db, _jobj);
				break;
			}

			// Reached only if the table load did not throw, so a failed load keeps the old stored
			// version and the list is downloaded again on the next run.
			db.UpdateInto("VersionTable", new string[]{ "Version" }, 
			              new string[]{ TableVersionDic[versiontype.ToString()] }, "Name", versiontype.ToString());
		}
		catch (Exception e)
		{
			GlobalMethods.Debug_LogError(e.Message);
		}

		// Closed after both success and failure, because the catch does not rethrow.
		db.CloseSqlConnection();

		// Forces a collection after each table so the large row strings and JSON built for it can
		// be reclaimed.
		GC.Collect();

		GlobalMethods.Debug_Log("更新完成 -> " + versiontype.ToString());
	}

	/// <summary>
	/// 处理检查数据
	/// </summary>
	/// <param name="db"></param>
	/// <param name="_jobj"></param>
	private void FuJianDataProcess(DataBaseProxy db, JSONArray _jobj)
	{
		// Each element becomes one "$$"-joined string, in the order of the column list created
		// below.
		List<string> zhenduanlist = new List<string>();

		// An existing table is only emptied, so its columns stay as they were; the column list
		// below applies only when the table is created.
		if(db.HasTable("diag_3d_new_lab_exams"))
		{
			db.DeleteContents("diag_3d_new_lab_exams");
		}
		else
		{
			db.CreateTable("diag_3d_new_lab_exams", new string[] {"id", "name", "slug", "is_leaf", "name_spell_cn"}, 
			               new string[]{"text", "text", "text", "text", "text"});
		}
		for(int i=0; i<_jobj.Length; i++)
		{
			string id = _jobj[i].Obj.GetString("id");
			string name = _jobj[i].Obj.GetString("name");
			string slug = _jobj[i].Obj.GetString("slug");
			string is_leaf = _jobj[i].Obj.GetString("is_leaf");
            string name_spell_cn = _jobj[i].Obj.GetString("name_spell_cn");
			// Example: id "7", name "A", slug "ab", is_leaf "1" and name_spell_cn "a" give
			// "7$$A$$ab$$1$$a".
			zhenduanlist.Add(id+"$$"+name+"$$"+slug+"$$"+is_leaf + "$$" + name_spell_cn);
		}
		// All rows go to InsertIntoHuge2 in one call after the table is emptied; if it throws, the
		// emptied table keeps its old version number and is downloaded again on the next run.
		db.InsertIntoHuge2("diag_3d_new_lab_exams", zhenduanlist.ToArray());
	}

	/// <summary>
	/// 处理体检数据
	/// </summary>
	/// <param name="db"></param>
	/// <param name="_jobj"></param>
	private void TiJianDataProcess(DataBaseProxy db, JSONArray _jobj)
	{
		List<string> zhenduanlist = new List<string>();
		// Unlike the other tables, this one has no id column, so each row carries six fields.
		if(db.HasTable("diag_3d_new_physical_exam_normals"))
		{
			db.DeleteContents("diag_3d_new_physical_exam_normals");
		}
		else
		{
			db.CreateTable("diag_3d_new_physical_exam_normals", new string[] {"name", "name_en", "slug", "is_leaf", "type", "name_spell_cn"}, 
			               new string[]{"text", "text", "text", "text", "text", "text"});
		}
        for (int i = 0; i < _jobj.Length; i++)
        {
			string name = _jobj[i].Obj.GetString("name");
			string name_en = _jobj[i].Obj.GetString("name_en");
			string slug = _jobj[i].Obj.GetString("slug");
			string is_leaf = _jobj[i].Obj.GetString("is_leaf");
			string type = _jobj[i].Obj.GetString("type");
			string name_spell_cn = _jobj[i].Obj.GetString("name_spell_cn");
			
			zhenduanlist.Add(name + "$$" + name_en + "$$" + slug + "$$" + is_leaf + "$$" 
				+ type + "$$" + name_spell_cn);
        }

		db.InsertIntoHuge2("diag_3d_new_physical_exam_normals", zhenduanlist.ToArray());
	}

	/// <summary>
	/// 处理诊断数据
	/// </summary>
	/// <param name="db"></param>
	/// <param name="_jobj"></param>
	private void ZhenduanDataProcess(DataBaseProxy db, JSONArray _jobj)
	{
		List<string> zhenduanlist = new List<string>();
		if(db.HasTable("diag_3d_new_diagnosis"))
		{
			db.DeleteContents("diag_3d_new_diagnosis");
		}
		else
		{
			db.CreateTable("diag_3d_new_diagnosis", new string[] {"id", "name", "clinical", "icd10", 
				"top_category_name", "department_id", "department_name", "name_spell_cn"}, 
			               new string[]{"text", "text", "text", "text", "text", "text", "text", "text"});
		}
		for (int i = 0; i < _jobj.Length; i++)
		{
			string id = _jobj[i].Obj.GetString("id");
			string name = _jobj[i].Obj.GetString("name");
			string clinical = _jobj[i].Obj.GetString("clinical");
			string icd10 = _jobj[i].Obj.GetString("icd10");
			string top_category_name = _jobj[i].Obj.GetString("top_category_name");
			string department_id = _jobj[i].Obj.GetString("department_id");
			string department_name = _jobj[i].Obj.GetString("department_name");
            string name_spell_cn = _jobj[i].Obj.GetString("name_spell_cn");

			// Eight fields, in the same order as the diagnosis columns above.
			zhenduanlist.Add(id+"$$"+name+"$$"+clinical+"$$"+icd10 + "$$" 
				+ top_category_name + "$$" + department_id + "$$" + department_name + "$$" + name_spell_cn);
		}
		db.InsertIntoHuge2("diag_3d_new_diagnosis", zhenduanlist.ToArray());
	}

	/// <summary>
	/// 处理治疗数据
	/// </summary>
	/// <param name="db"></param>
	/// <param name="_jobj"></param>
	private void ZhiliaoDataProcess(DataBaseProxy db, JSONArray _jobj)
	{
		List<string> zhenduanlist = new List<string>();
		if(db.HasTable("diag_3d_medicines"))
		{
			db.DeleteContents("diag_3d_medicines");
		}
		else
		{
			db.CreateTable("diag_3d_medicines", new string[] {"id", "drug_id", "parent_id", "is_lower", "level", "name", "name_spell_cn"}, 
			               new string[]{"text", "text", "text", "text", "text", "text", "text"});
		}
		for (int i = 0; i < _jobj.Length; i++)
		{
			string id = _jobj[i].Obj.GetString("id");
			string drug_id = _jobj[i].Obj.GetString("drug_id");
			string parent_id = _jobj[i].Obj.GetString("parent_id");
			string is_lower = _jobj[i].Obj.GetString("is_lower");
			string level = _jobj[i].Obj.GetString("level");
			string name = _jobj[i].Obj.GetString("name");
            string name_spell_cn = _jobj[i].Obj.GetString("name_spell_cn");

			// Seven fields, in the same order as the medicines columns above.
			zhenduanlist.Add(id+"$$"+drug_id+"$$"+parent_id+"$$"+is_lower+"$$" + level + "$$" 
				+ name + "$$" + name_spell_cn);
		}
		db.InsertIntoHuge2("diag_3d_medicines", zhenduanlist.ToArray());
	}

}
