/*
 * Shows two kinds of notice: flow messages, which are queued, shown one at a time and then faded
 * out, and a middle message that either stays or hides itself after a delay. Update drives the
 * flow queue with an elapsed-time counter compared against World.cfg.flowMsgTime. Each flow
 * message stays at least that long, and once the queue is empty the message on screen fades over
 * one second. Calling a show method opens the view first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Com.Core;
using Com.Data;
using Com.Net;

public class NotifyView : BaseView<NotifyView>
{
	#region define
	// UI
	private UILabel lblMiddleText;
	private UILabel lblFlowText;
	private GameObject goMiddleNofity;
	private GameObject goFlowNofity;
	private UIPanel goFlowPanel;
	private UISprite imgFlowBg;
	private UISprite imgMiddleBg;

	private System.Action actionSure;

	private bool isShowFlow;
	private bool isShowMiddle;

	/// <summary>
	/// Flow messages wait here until Update takes them, so a burst is shown one per interval
	/// instead of each overwriting the last.
	/// </summary>
	private Queue<string> flowQueue = new Queue<string>();

	private uint hideMiddleTimerId;
	private uint hideFlowTimerId;
	private float flowTime;

	protected TweenAlpha tweenAlpha;

	#endregion

	#region function
	public override string prefabName
	{
		get
		{
			return "NotifyView";
		}
	}

	public override bool isFullUI
	{
		get
		{
			return false;
		}
	}

	public virtual bool isMutexUI
	{
		get
		{
			return true;
		}
	}

	public override bool isCloseMainUI
	{
		get
		{
			return false;
		}
	}

	public override ViewType viewType
	{
		get
		{
			return ViewType.NormalView;
		}
	}

	public override ViewLayer layerType
	{
		get
		{
			return ViewLayer.MessageUI;
		}
	}

	protected override void Init()
	{
		goMiddleNofity = FindTransform("Middle").gameObject;
		goFlowNofity = FindTransform("Flow").gameObject;
		goFlowPanel = goFlowNofity.GetComponent<UIPanel>();
		goMiddleNofity.SetActive(false);
		goFlowNofity.SetActive(false);

		lblMiddleText = this.FindComponent<UILabel>("LblMiddleText");
		lblFlowText = this.FindComponent<UILabel>("LblFlowText");
		imgFlowBg = this.FindComponent<UISprite>("ImgFLowBg");
		imgMiddleBg = this.FindComponent<UISprite>("ImgMiddleBg");
	}

	public override void Update()
	{
		base.Update();

		// flowTime is not reset when a fade starts, so a message queued afterwards shows on the
		// next frame.
		flowTime += Time.deltaTime;
		if (flowTime >= World.cfg.flowMsgTime)
		{
			if (flowQueue.Count > 0)
			{
				flowTime = 0;
				ShowFlowText(flowQueue.Dequeue());
			}
			else if (isShowFlow)
			{
				// Once per message: a fade begun again on every frame would never get anywhere.
				HideFlow();
			}
		}
	}

	public void ShowFlow(string content, float duration = 1.0f)
	{
		if (!isOpened)
		{
			OpenView();
		}
		flowQueue.Enqueue(content);
	}

	private void ShowFlowText(string content)
	{
		if (tweenAlpha != null)
		{
			// A fade that is still running is reset and stopped so a new message shows at full
			// opacity.
			tweenAlpha.ResetToBeginning();
			tweenAlpha.enabled = false;
		}
		goFlowPanel.alpha = 1;
		isShowFlow = true;
		goFlowNofity.SetActive(true);
		lblFlowText.text = content;
		// The background is at least 400 units wide and otherwise follows the label plus 30 units
		// of padding.
		imgFlowBg.width = Mathf.Max(lblFlowText.width + 30, 400);
	}

	private void HideFlow()
	{
		isShowFlow = false;
		tweenAlpha = TweenAlpha.Begin(goFlowNofity, 1, 0);
	}

	public void ShowMiddleDontClose(string content)
	{
		OpenView();
		isShowMiddle = true;
		goMiddleNofity.SetActive(true);
		lblMiddleText.text = content;
		imgMiddleBg.width = Mathf.Max(lblMiddleText.width + 80, 400);
		// Cancels any pending auto-hide so an earlier timed message cannot hide this one.
		TimerHeap.DelTimer(hideMiddleTimerId);
	}

	public void ShowMiddleAutoClose(string content, float duration = 2.0f)
	{
		OpenView();
		isShowMiddle = true;
		goMiddleNofity.SetActive(true);
		lblMiddleText.text = content;
		imgMiddleBg.width = Mathf.Max(lblMiddleText.width + 80, 400);
		TimerHeap.DelTimer(hideMiddleTimerId);
		// duration is in seconds; the default 2.0 gives a one-shot 2000 ms timer.
		hideMiddleTimerId = TimerHeap.AddTimer((uint)(duration * 1000), 0, HideMiddle);
	}

	public void HideMiddle()
	{
		isShowMiddle = false;
		goMiddleNofity.SetActive(false);
	}
	#endregion
}
