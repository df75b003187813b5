/*
 * Keeps one static Text reference, looked up when the component starts, and appends each message
 * to it followed by a newline, so the text only grows. GetInstance attaches the component to a
 * GameObject at most once. Its MsgList is always a new empty list, so View can reach it only
 * through its Name.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Mediator "DebugShowView": writes lines to the canvas's DebugText, from DebugShow.Show or a
/// "ShowMSG" notification.
/// </summary>
public class DebugShow : Mediator
{
    public static Text ShowText;

    public override string Name
    {
        get { return "DebugShowView"; }
    }

    public override List<string> MsgList
    {
        get { return new List<string>(); }
    }

    public static DebugShow GetInstance(GameObject _go)
    {
        DebugShow debugShow = _go.GetComponent<DebugShow>();
        if (debugShow == null)
        {
            debugShow = _go.AddComponent<DebugShow>();
        }
        return debugShow;
    }

    // Use this for initialization
    void Start()
    {
        ShowText = GameObject.Find("DebugText").GetComponent<Text>();
    }

    public static void Show(string _info)
    {
        // Start must have run first; before that ShowText is null and this call throws.
        ShowText.text += _info + System.Environment.NewLine;
    }

    public override void Excute(INotifier _inotifier)
    {
        switch (_inotifier.Name)
        {
            case "ShowMSG":
                Show(_inotifier.Body.ToString());
                break;
        }
    }
}
