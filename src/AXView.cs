/*
 * A lab-exam panel placed inside IllnessView's illness panel and shown or hidden by a ShowOrHide
 * notification. Showing it first sends SortAndSearchView a DataLoad for the lab exam table, then
 * forwards the same visibility flag to SortAndSearchView, so the two panels are shown and hidden
 * together.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;

public class AXView : Mediator
{
	private Transform AXPanel;
	private CanvasGroup thisCan;
	private static AXView instance;
	public override string Name { get { return "AXView"; } }

	public override List<string> MsgList { get { return new List<string>(); } }


	public static AXView GetInstance(GameObject _go = null)
	{
		if (instance == null)
		{
			instance = _go.AddComponent<AXView>();
			instance.Initialize();
		}
		return instance;
	}

	private void Initialize()
	{
		Transform _prefab = Resources.Load<Transform>("Prefabs/UI/Panel/AXPanel");
		AXPanel = Instantiate(_prefab, IllnessView.GetInstance(null).illnessPanel, false);
		thisCan = AXPanel.GetComponent<CanvasGroup>();
	}

	public override void Excute(INotifier _inotifier)
	{
		switch (_inotifier.Name)
		{
		case "ShowOrHide":
			// Body must be a bool; any other notification name is ignored.
			ShowOrHide((bool)_inotifier.Body);
			break;
		}
	}

	private void ShowOrHide(bool isShow)
	{
		if (isShow)
		{
			ResetPanel();
		}
		thisCan.alpha = isShow ? 1 : 0;
		thisCan.blocksRaycasts = isShow;
		Facade.Instance.ExcuteToView(new INotifier("SortAndSearchView", "ShowOrHide", isShow, Name));
	}

	private void ResetPanel()
	{
		// Selects id, name, slug and is_leaf, filtering slug with ' like ' and "__"; under SQL
		// LIKE each underscore matches one character, so this selects two-character slugs.
		TableData tableData = new TableData("diag_3d_new_lab_exams", new string[]{ "id", "name", "slug", "is_leaf" }, 
		                                    new string[]{ "slug" }, new string[]{ " like " }, new string[]{ "__" }, 
		                                    "id", string.Empty, "or ", false);
		Facade.Instance.ExcuteToView(new INotifier("SortAndSearchView", "DataLoad", tableData, Name));
	}

}
