/*
 * A report list panel driven by notifications: Excute routes Open, Close, Show, Hide and
 * RemovePanel to private handlers. Open adds one button per new report id under the scroll content
 * and registers the view with the controller; clicking a button asks ReportResultView to open that
 * id. Close unregisters the view, hides it, hides SortAndSearchView and shows AXView. The panel,
 * its content root and the item prefab are set up once by Initialize, which GetInstance calls when
 * it first creates the component.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;

public class AXReportView : Mediator
{

	private Transform reportPanel;
	private CanvasGroup thisCan;
	private Transform Content;
	private Transform reportItemBtn;

	private static AXReportView instance;

	/// <summary>
	/// A fresh empty list on each read, so this mediator subscribes to no messages of its own.
	/// </summary>
	public override List<string> MsgList { get { return new List<string>(); } }
	public override string Name { get { return "AXReportView"; } }

	public static AXReportView GetInstance(GameObject _go = null)
	{
		if (instance == null)
		{
			instance = _go.AddComponent<AXReportView>();
			instance.Initialize();
		}
		return instance;
	}

	/// <summary>
	/// Ids whose buttons already exist under Content; it only grows, so reopening with the same
	/// items adds no duplicate buttons.
	/// </summary>
	private List<string> existlist;
	public List<string> Existlist { get { return existlist; } }

	private void Initialize()
	{
		existlist = new List<string>();

		Transform _prefab = Resources.Load<Transform>("Prefabs/UI/Panel/AXReportPanel");
		reportItemBtn = Resources.Load<Transform>("Prefabs/UI/Item/ReportItem_Button");
		reportPanel = Instantiate(_prefab, GameManager.UIRoot, false);
		thisCan = reportPanel.GetComponent<CanvasGroup>();

		reportPanel.Find("TitlePanel/CloseButton").GetComponent<Button>().onClick.AddListener(ClosePanel);

		Content = reportPanel.Find("ListPanel/ScrollRect/LayoutGroup");
	}

	public override void Excute(INotifier _inotifier)
	{
		switch (_inotifier.Name)
		{
		case "Open":
			// Body must be a Dictionary<string,string> mapping a display name to a value whose id
			// is the text before the first ':'.
			OpenPanel((Dictionary<string,string>)_inotifier.Body);
			break;
		case "Close":
			ClosePanel();
			break;
		case "Show":
			ShowOrHide(true);
			break;
		case "Hide":
			ShowOrHide(false);
			break;
		case "RemovePanel":
			RemovePanel();
			break;
		}
	}

	void RemovePanel()
	{
		// The static instance is not cleared here: RemoveView destroys this component too, so
		// instance then compares equal to null and GetInstance builds the view again.
		Destroy(reportPanel.gameObject);
		Facade.Instance.RemoveView(Name);
	}

	/// <summary>
	/// 打开面板
	/// </summary>
	private void OpenPanel(Dictionary<string,string> checkList)
	{
		Reportinit(checkList);

		Facade.Instance.ExcuteToController(new INotifier("UICommand", "AddView", Name, Name));

		ShowOrHide(true);
	}

	/// <summary>
	/// 关闭面板
	/// </summary>
	private void ClosePanel()
	{
		Facade.Instance.ExcuteToController(new INotifier("UICommand", "RemoveView", Name, Name));

		ShowOrHide(false);
		Facade.Instance.ExcuteToView(new INotifier("SortAndSearchView", "ShowOrHide", false, Name));
		Facade.Instance.ExcuteToView(new INotifier("AXView", "ShowOrHide", true, Name));
	}

	
	/// <summary>
	/// 控制面板显示与否
	/// </summary>
	/// <param name="isShow"></param>
	private void ShowOrHide(bool isShow)
	{
		thisCan.alpha = isShow ? 1 : 0;
		thisCan.blocksRaycasts = isShow;
	}

	private void Reportinit(Dictionary<string,string> checkList)
	{
		// Example: key "A" with value "12:x" gives id "12", so a button named "12" and labelled
		// "A" is added; a later open that carries "12" again skips it.
		foreach (KeyValuePair<string, string> item in checkList)
		{
			string name = item.Key;
			string id = item.Value.Split(':')[0];
			if (Existlist.Contains(id))
				continue;
			Transform reportItem = Instantiate(reportItemBtn, Content, false);
			reportItem.name = id;
			reportItem.Find("Text").GetComponent<Text>().text = name;
			// The handler reads the button's name at click time, and that name is the id set just
			// above.
			reportItem.GetComponent<Button>().onClick.AddListener(() => { GetResult(reportItem.name);});
			Existlist.Add(id);
		}
	}

	private void GetResult(string id)
	{
		Facade.Instance.ExcuteToView(new INotifier("ReportResultView", "Open", id, Name));
	}
}
