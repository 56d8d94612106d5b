/*
 * Tracks the open views, their panel depths and the shared background. Register, called when a
 * view opens, hides other full-screen views, sets the background and main UI, and gives the view's
 * panels depths above the others in its layer. UnRegister removes a view and recomputes the
 * background from the views still open. Update calls each open view's Update, and isOpenMutexUI is
 * the flag BaseView uses to let only one mutex view be open at a time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class ViewManager {
    public static GameObject background;

    private static List<IView> openViewList = new List<IView>();
    public static bool isOpenMutexUI = false;

	/// <summary>
	/// 尽量避免调用ViewManager类型方法，Register/UnRegister交由BaseView管理.
	/// </summary>
	public static void Register(IView view) {
		lock (openViewList) {
			// A full view hides the full views already open before it is added to the list.
			if (view.isFullUI) {
				HidePrevFullUI (view);
			}
			//判断是不是关机UI或者(图表UI和是否打开主界面)
			if (view.isCloseMainUI && !view.isFullUI) {
				SetBackgroundActive (true);
			}
			if (view is MainView) {
				ViewTree.mainui.SetActive (true);
                SetBackgroundActive(false);
			}

            if(view is RankView)
            {
                SetBackgroundActive(false);
            }
			AddView (view);
		}
	}

    /// <summary>
    /// Does nothing while no background object has been assigned.
    /// </summary>
    static void SetBackgroundActive(bool active)
    {
        if(background)
        {
            background.SetActive(active);
        }
    }

    public static bool IsOpenFullUI()
    {
        foreach(var v in openViewList)
        {
            if(v.isFullUI)
            {
                return true;
            }
        }
        return false;
    }

	public static void UnRegister(IView view) {
		lock (openViewList) {
            bool needBackground = false; //判断是否已经有不是背包和全屏的UI
			openViewList.Remove (view);
			// The scan stops at the first remaining view with isCloseMainUI, so only views before
			// it in open order can ask for the background.
			foreach (var item in openViewList) {
				if (item.isCloseMainUI) {
					break;	//遍历已经有不可关闭的ui
				} else if(!item.isFullUI && !(item is MainView) && item.layerType != ViewLayer.MessageUI && item.layerType != ViewLayer.BaseUI){
                    needBackground = true;
                }
			}
            // The background is off whenever the main UI is active, even if a remaining view asked
            // for it.
            if (ViewTree.mainui.activeInHierarchy)//显示mainui不显示背景
			{
                SetBackgroundActive(false);
            } else if (needBackground) //大于1不显示,只有一个界面的时候不关闭
            {
                SetBackgroundActive(true);
            } else
            {
                SetBackgroundActive(false);
            }
		}
	}

    
	public static void  Update() {
        lock (openViewList)
        {
            // The count is read again after every Update because a view may open or close views
            // from inside it. When views were removed, the index steps back by that many, never
            // below 0: with three views, if the second closes itself, the index falls back to 0
            // and the next step runs the view that was third.
            for (int i = openViewList.Count, ii = 0; ii < i; ii++)
            {
                int oldCount = openViewList.Count;
                openViewList[ii].Update();
                i = openViewList.Count;      //有可能在Update里被释放或增加 
                int dis = (oldCount - i);
                if (dis > 0)
                {
                    ii -= dis;
                    ii = ii < 0 ? 0 : ii;
                }
            }
        }
	}

    /// <summary>
    /// 隐藏打开着的全屏View
    /// </summary>
    /// <param name="topView"></param>
    private static void HidePrevFullUI(IView topView) {
		// Only views parented directly under ViewTree.go or ViewTree.mainui count as full views
		// here, and LoadingView is never hidden.
		foreach (IView view in openViewList) {
			if (view != null && view != topView && CheckIsFullInCloseOrOpen(view)) {
				view.gameObject.SetActive(false);
				view.HideCallback();
			}

		}
	}
	
	private static bool CheckIsFullInCloseOrOpen(IView view) {
		if (view !=null && view.gameObject != null && view.gameObject.transform != null && view.gameObject.transform.parent != null) {
			GameObject parentObj = view.gameObject.transform.parent.gameObject;
			if(parentObj == ViewTree.go || parentObj == ViewTree.mainui) {
				return view is LoadingView ? false : true;
			}
		}
		return false;
	}

    private static void AddView(IView view) {
		// BaseUI views keep their own depths; views in other layers get depths above everything
		// open in their layer.
		if (view.layerType != ViewLayer.BaseUI) {
            int maxDepth = GetMaxDepth(view.layerType);
			maxDepth ++;
			UIPanel[] panels = view.gameObject.GetComponentsInChildren<UIPanel>(true);
			// Panels are sorted by their prefab depth so their relative order survives. Distinct
			// depths get values 3 apart and panels that share a depth share a value: with
			// GetMaxDepth returning 150 and depths 0, 2, 2 and 5, they become 151, 154, 154 and
			// 157.
			Array.Sort(panels, DepthCompare);
			int topDepth = -9999; //+3安全距离
			foreach (UIPanel p in panels) {
				if (p.depth == topDepth) {
					p.depth = maxDepth - 3;
				} else {
					topDepth = p.depth;
					p.depth = maxDepth;
					maxDepth += 3;
				}
            }
        }
        // A view already in the list is not added twice, though its depths are still reassigned.
        if (!openViewList.Contains(view))
            openViewList.Add(view);
    }
	
	/// <summary>
	/// dep比较
	/// </summary>
	private static int DepthCompare(UIPanel left, UIPanel right)
	{
		if (left.depth == right.depth)
		{
			return 0;
        }
		else if (left.depth > right.depth)
		{
			return 1;
        }
		else
		{
			return -1;
		}
	}
	
	/// <summary>
	/// Shifts every panel of this layer's open views so the lowest sits at bandStart, 100 times the
	/// layer value, and returns the shifted highest depth, never less than bandStart. For example
	/// in band 200, panels at 230 and 260 become 200 and 230, and 230 is returned; with no open
	/// views in the layer the formula gives -600, so 200 is returned.
	/// </summary>
	private static int GetMaxDepth(ViewLayer layer) {
		int bandStart = 100 * (int) layer;
		int minDepth = 1000;		//界面搜索的最初深度
		int maxDepth = bandStart;		//让深度顺着正常UI走.
		//找到最小和最大的深度
		foreach (IView view in openViewList) {
			if (view.layerType == layer) {
				UIPanel[] panels = view.gameObject.GetComponentsInChildren<UIPanel>(true);
				foreach (UIPanel p in panels) {
					if (maxDepth < p.depth) {
						maxDepth = p.depth;
					}
					if (minDepth > p.depth) {
						minDepth = p.depth;
					}
				}
			}
		}
		//重设最小深度
		foreach (IView view in openViewList) {
			if (view.layerType == layer) {
				UIPanel[] panels = view.gameObject.GetComponentsInChildren<UIPanel>(true);
				foreach (UIPanel p in panels) {
					p.depth = p.depth - minDepth + bandStart;
				}
			}
		}
		return (maxDepth - minDepth + bandStart) < bandStart ? bandStart : maxDepth - minDepth + bandStart;
	}
}
