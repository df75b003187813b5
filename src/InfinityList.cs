/*
 * Keeps a window of OnceCount items inside a ScrollRect for a list of any length. SetData clears
 * the region, builds the first window through the caller's InitializeItem callback and subscribes
 * ValueChangeCheck to scrolling. Near the bottom or top, that handler deactivates the item at the
 * opposite end, asks the callback for the next index past the window and snaps the scroll position
 * back toward the middle. currentTopline and currentBottomline track the index range shown.
 */
using UnityEngine;
using EndlessScroll;
using UnityEngine.UI;
using System.Collections.Generic;

public class InfinityList : MonoBehaviour {
	public ScrollRect ScrollView;//ScrollRect类型的ScrollView
	public int VisibleCount=8;//一页内显示的一级菜单项个数
	public Transform ItemRegion;//存放一级菜单项的区域
	public string ItemName;//一级菜单项的预制体名称

	private int allCount;//实际所有一级菜单项的个数
	private int OnceCount;//一页内实际显示的一级菜单项个数
	private int currentBottomline;//ScrollView显示值3时（最底部）最后显示的一级菜单项下标
	private int currentTopline;//ScrollView显示值1时（最顶部）最顶部的一级菜单项下标
	private int totalline;//总的一级菜单项个数

	private InitializeItem callBack;//初始化（获取需要的）一级菜单项的回调函数
	private delegate void MenuDelegate(Transform menu);

	//输入一级菜单项的总个数（不管显示与否）count，完成初始化相关操作
	public void SetData(int count,InitializeItem _callback=null){
		clearRegion ();

		callBack = _callback;
		// The window is one and a half pages; with VisibleCount 8 it is 8 + 8/2 = 12, covering
		// indices 0 to 11.
		OnceCount = VisibleCount + VisibleCount / 2;
		currentTopline = 0;
		currentBottomline = OnceCount-1;
		// Normalized y of 1 is the top of the content.
		ScrollView.normalizedPosition = new Vector2 (0, 1);

		allCount = count;		
		// clearRegion removed all listeners just before, so calling SetData again does not stack
		// handlers.
		ScrollView.onValueChanged.AddListener(ValueChangeCheck);

		// With fewer items than the window, all are built; e.g. count 5 leaves currentBottomline
		// at 11 but totalline at 4, so downward recycling never starts.
		int getCount=allCount>=OnceCount?OnceCount:allCount;
		for (int i = 0; i < getCount; i++) {	//先生成OnceCount（或allCount,两者中取小）个需要的一级目录项
			Transform bg = callBack (i);	//调用回调函数，获取项
			bg.SetParent (ItemRegion, false);	//加到场景中
		}

		totalline = allCount-1;	//totalline存储总的一级目录项的下标（allCount-1）
	}

	//清空ItemRegion
	public void clearRegion(){
		allCount = 0;
		// Children are copied into a list first because reparenting them inside the foreach would
		// change the child set being enumerated.
		ScrollView.onValueChanged.RemoveAllListeners();
        List<Transform> list = new List<Transform>();
        foreach(Transform t in ItemRegion){
            list.Add(t);
		}

        for (int i = 0; i < list.Count; i++)
        {
            DeactiveItem(list[i]);
            list[i].SetParent(Facade.Instance.transform);
        }
		list.Clear ();
	}

    /// <summary>
    /// Checks the scrollview overflow.
    /// </summary>
    /// <param name="vec">scrollview offset.</param>
	public void ValueChangeCheck(Vector2 vec){
		// Recycles downward only while indices remain past the window; the scroll is moved back to
		// 0.535 and velocity halved so scrolling carries on from a middle position.
		if (vec.y < 0.27 && currentBottomline<totalline&&ItemRegion.childCount>0) {//当滚到最底部
			Vector2 velocity = ScrollView.velocity;
			ScrollView.normalizedPosition = new Vector2 (0, 0.535f);
			ScrollView.velocity = velocity / 2;//惯性为原来的二分之一

			// Child 0 is the topmost item in the window.
			DeactiveItem (ItemRegion.GetChild (0));	//底部时，最顶部显示的一级目录项失活
			Transform bg = callBack (currentBottomline+1);	//调用回调函数，获取项
			bg.SetParent (ItemRegion, false);	//加到Region的最后一个位置
			bg.SetAsLastSibling ();	//调整到兄弟节点中的最后位置

			currentBottomline++;	//bottomline和topline都加1
			currentTopline++;
		}

		if (vec.y > 0.73&&currentTopline>0) {//当滚到最顶部
			Vector2 velocity = ScrollView.velocity;
			ScrollView.normalizedPosition = new Vector2 (0, 0.465f);
			ScrollView.velocity = velocity / 2;//惯性为原来的二分之一

			// Index OnceCount-1 is the last slot of the window, i.e. the bottom item.
			DeactiveItem (ItemRegion.GetChild (OnceCount-1));	//顶部时，最底部显示的一级目录项失活
			Transform bg = callBack (currentTopline-1);	//调用回调函数，获取项
			bg.SetParent (ItemRegion, false);	//加到Region的最后一个位置（AsLastSibling，后面会把它调到第一的位置）
			bg.SetAsFirstSibling ();	//调整到兄弟节点中的第一位置

			currentBottomline--;	//bottomline和topline都减1
			currentTopline--;
		}
	}


	/// <summary>
	/// Deactives the item.
	/// </summary>
	private void DeactiveItem(Transform _tf){
        _tf.gameObject.SetActive(false);
        if(null!=_tf.GetComponent<Toggle>())
        {
            Toggle _toggle = _tf.GetComponent<Toggle>();
            // Listeners are removed before isOn is reset so clearing the toggle does not fire the
            // old handlers.
            _toggle.onValueChanged.RemoveAllListeners();
            _toggle.interactable = true;
            _toggle.isOn = false;
            _toggle.group = null;
        }
        else if(null!=_tf.GetComponent<Button>())
        {
            _tf.GetComponent<Button>().onClick.RemoveAllListeners();
        }
	}




	//回调函数 调用方法：在callBack(int _index)中返回需要实例化的项
	public delegate Transform InitializeItem(int _index);

	}
