/*
 * Lists examination names with their result texts in a scrolling panel, opened by the dictionary
 * that CheckResultView sends on "CheckReport". Each "Open" message carries a dictionary of names
 * to result texts. Names already listed are skipped, so rows accumulate across openings until
 * "RemovePanel" destroys the panel and unregisters the view.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 检查确认界面，一大模块共用一个界面
/// </summary>
public class CheckRecordView : Mediator
{
    private static CheckRecordView instance;

    public static CheckRecordView GetInstance(GameObject _go = null)
    {
        if (instance == null)
        {
            // The creating call needs a GameObject; later calls may pass null.
            instance = _go.AddComponent<CheckRecordView>();
            instance.Initialize();
        }

        return instance;
    }

    private void Initialize()
    {
        Transform _prefab = Resources.Load<Transform>("Prefabs/UI/Panel/CheckReportPanel");
        checkResultItem = Resources.Load<Transform>("Prefabs/UI/Item/ChectResult_Item");
        checkRecordPanel = Instantiate<Transform>(_prefab, GameManager.UIRoot, false);
        thisCan = checkRecordPanel.GetComponent<CanvasGroup>();
        // Holds the names of rows already built; init checks it so each name gets one row for the
        // life of the panel.
        existList = new List<string>();
        content = checkRecordPanel.Find("ListPanel/ScrollRect/Content");
        checkRecordPanel.Find("TitlePanel/CloseButton").GetComponent<Button>().onClick.AddListener(ClosePanel);
    }

    public override List<string> MsgList
    {
        get
        {
            return new List<string>();
        }
    }

    public override string Name
    {
        get
        {
            return "CheckRecordView";
        }
    }

    public override void Excute(INotifier _inotifier)
    {
        switch (_inotifier.Name)
        {
            case "Open":    //打开
                // The body must be a Dictionary<string, string> of names to result texts.
                OpenPanel((Dictionary<string, string>)_inotifier.Body);
                break;

            case "Close":  //关闭病情
                ClosePanel();
                break;

            case "Show":    //显示病情
                ShowOrHide(true);
                break;

            case "Hide":   //隐藏病情
                ShowOrHide(false);
                break;

            case "RemovePanel":
                RemovePanel();
                break;
        }
    }

    #region 打开关闭

    private void ShowOrHide(bool isShow)
    {
        thisCan.alpha = isShow ? 1 : 0;
        thisCan.blocksRaycasts = isShow;
    }

    #endregion 打开关闭

    #region 开始

    /// <summary>
    /// 关闭界面
    /// </summary>
    private void ClosePanel()
    {
        Facade.Instance.ExcuteToController(new INotifier("UICommand", "RemoveView", Name, Name));
        ShowOrHide(false);
    }

    private void OpenPanel(Dictionary<string, string> data)
    {
        // Rows are built before the view is added and shown, so the list is complete when it
        // appears.
        init(data);
        Facade.Instance.ExcuteToController(new INotifier("UICommand", "AddView", Name, Name));
        ShowOrHide(true);
    }

    #endregion 开始

    #region 模块私有属性

    private Transform checkRecordPanel;
    private CanvasGroup thisCan;
    private Transform checkResultItem;
    private Transform content;
    private List<string> existList;

    #endregion 模块私有属性

    #region 模块使用方法

    private void init(Dictionary<string, string> checkList)
    {
        foreach (var item in checkList)
        {
            if (existList.Contains(item.Key))
            {
                continue;
            }
            Transform tmpItem = Instantiate(checkResultItem, content, false);
            // On a panel exactly 1080 wide the row image keeps its prefab size; at any other width
            // it is sized to the panel width and 100 high, for example 1200 by 100.
            float width = (checkRecordPanel as RectTransform).rect.width;
            if (!width.Equals(1080f))
            {
                ((RectTransform)tmpItem.Find("Image")).sizeDelta = new Vector2(width, 100);
            }
            tmpItem.Find("Image/Text").GetComponent<Text>().text = item.Key;
            tmpItem.Find("Text").GetComponent<Text>().text = item.Value;
            // ContentImmediate is taken from the content object, or else added to this view's
            // GameObject, and asked for its preferred size after each new row.
            ContentImmediate ci = content.GetComponent<ContentImmediate>() == null ? this.gameObject.AddComponent<ContentImmediate>() : content.GetComponent<ContentImmediate>();
            ci.GetPreferredSize();
            existList.Add(item.Key);
        }
        // Runs once more after the loop, so the size is recalculated even when every key was
        // already listed.
        ContentImmediate ct = content.GetComponent<ContentImmediate>() == null ? this.gameObject.AddComponent<ContentImmediate>() : content.GetComponent<ContentImmediate>();
        ct.GetPreferredSize();
    }

    private void RemovePanel()
    {
        // The panel object is destroyed first, then the view is removed from the Facade by its
        // name.
        GameObject.Destroy(checkRecordPanel.gameObject);
        Facade.Instance.RemoveView("CheckRecordView");
    }

    #endregion 模块使用方法
}
