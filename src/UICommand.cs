/*
 * Keeps a stack of view names so that only the top view is shown. AddView hides the current top
 * before pushing the new name, and RemoveView pops and then shows whatever is now on top.
 * ClearUIStack drops all entries without sending Hide or Show to any view.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UICommand : ICommand
{
    /// <summary>
    /// UI堆栈。
    /// </summary>
    Stack<string> uiStack = new Stack<string>();

    public UICommand()
    {

    }

    /// <summary>
    /// 加入显示窗口。
    /// </summary>
    /// <param name="_name">窗口名称.</param>
    void addView(string _name)
    {
        if (uiStack.Count > 0)
        {
            Facade.Instance.ExcuteToView(new INotifier(uiStack.Peek(), "Hide", null, "UICommand"));
        }
        uiStack.Push(_name);
    }


    void removeView()
    {
        // Popping an empty stack throws InvalidOperationException, so RemoveView needs a matching
        // earlier AddView.
        uiStack.Pop();
        if (uiStack.Count > 0)
        {
            Facade.Instance.ExcuteToView(new INotifier(uiStack.Peek(), "Show", null, "UICommand"));
        }
    }

    void clearUIStack()
    {
        uiStack = new Stack<string>();
    }

    public void Excute(INotifier _inotifier)
    {
        switch (_inotifier.Name)
        {
            case "AddView":
                addView((string)_inotifier.Body);
                break;
            case "RemoveView":
                removeView();
                break;
            case "ClearUIStack":
                clearUIStack();
                break;
            default:
                break;
        }
    }
}
