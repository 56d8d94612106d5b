/*
 * Drives the in-battle HUD: a joystick, split and spore buttons whose size, place and opacity
 * follow SettingModel, team scores, a one-second countdown that asks the server for the time left
 * every 30 seconds, a live rank list parsed from binary network records, a scrolling notice, ping
 * and battery icons, and a chat box that doubles as a command line. Rank data that arrives before
 * Init, or that has no list, is cached in my and data and shown when the view opens. Update moves
 * the notice and refreshes the ping icon every frame. The whole view hides while a full-screen UI
 * is open and shows again when it closes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Com.Data;
using Com.Net;
using Com.Core;

public class MainView : BaseView<MainView>
{
	private GameObject goDebug;
	private ControlStick controlStick;
	private Button btnSplit;
	private Button btnSpore;
	private GameObject btnSplitGo;
	private GameObject btnSporeGo;
	private UISprite btnSplitSprite;
	private UISprite btnSporeSprite;
	private Button btnSet;
	private Button btnChat;
	private UILabel lblBlueScore;
	private UILabel lblRedScore;
	private UILabel lblTime;
	private UILabel lblChat;
	private UILabel lblInputChat;
	private UILabel lblDebugLog;
	private UILabel lblDebugFps;
	private UIInput inputChat;
	private UILabel lblMass;
	private UISprite imgDelay;
	private UISprite imgDebugFps;
	private UISprite imgBattery1;
	private UISprite imgBattery2;
	private UISprite imgBattery3;
	private UISprite imgBattery4;
	private UISprite imgBattery5;

	// 排行榜相关
	private UISprite rankBg;
	/// <summary>
	/// Vertical spacing in units between rank rows: row i sits at y = -i * 30, and the player's own
	/// row sits at -10 * 30 - 5 = -305.
	/// </summary>
	private int RANK_HIG = 30;
	private MainRankItem myselfRankItem;
	private List<MainRankItem> rankList = new List<MainRankItem>();

	// 走马灯
	private GameObject goNotice;
	private UILabel lblNotice;
	/// <summary>
	/// Marquee state: noticeX is the label's current x, notceEndX is the x at which it has fully
	/// scrolled out, and isNotice gates the per-frame movement.
	/// </summary>
	private float noticeBgWidth;
	private float noticeX;
	private float notceEndX;
	private bool isNotice;

	// 技能相关
	private Vector3 sporeBtnDefaultPos;
	private Vector3 splitBtnDefaultPos;
	private float sporeBtnDefaultRadius;
	private float splitBtnDefaultRadius;
	/// <summary>
	/// Free horizontal gap between the edges of the two skill buttons at default size;
	/// UpdateBtnsPos keeps this gap whatever scales are chosen.
	/// </summary>
	private float btnDistance;

	/// <summary>
	/// Seconds left as shown. The two ids are TimerHeap handles, and a zero timeCountTimerId means
	/// no countdown is running.
	/// </summary>
	private int timeCount;
	private uint timeCountTimerId;
	private uint serverCkeckTimeId;

	// 节操大按钮相关
	private float sporeBtnNowScale;
	private float splitBtnNowScale;
	private float sporeBtnNowPosX;
	private float sporeBtnNowPosY;
	private float splitBtnNowPosX;
	private float splitBtnNowPosY;
	/// <summary>
	/// Handle of the repeating spit timer while the spore button is held; it is zero when the
	/// button is not held.
	/// </summary>
	private uint sporeTimerId;

	// 数据
	private MainRankData my;
	/// <summary>
	/// Latest rank data, kept so it can be shown once the view is initialised and opened.
	/// </summary>
	private List<MainRankData> data;

	#region 功能函数
	public override string prefabName
	{
		get
		{
			return "MainView";
		}
	}

	public override ViewLayer layerType
	{
		get
		{
			return ViewLayer.BaseUI;
		}
	}

	public override ViewType viewType
	{
		get
		{
			return ViewType.MainView;
		}
	}

	public override bool isFullUI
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

	protected override void Init()
	{
		goDebug = FindTransform("Debug").gameObject;
		// The debug panel starts visible only when debug mode is on, the config's FPS switch is 1
		// and the server type is not 1.
		goDebug.SetActive(World.isDebug && World.cfg.isOpenFps == 1 && AppStart.ServerType != 1);

		// 摇杆
		controlStick = FindTransform("Joystick").gameObject.AddComponent<ControlStick>();

		// 瓜分按钮
		btnSplitGo = FindTransform("BtnShoot").gameObject;
		btnSplit = btnSplitGo.GetComponent<Button>();
		// This is a plain assignment, so it replaces any handler already on the split button,
		// unlike the += used for the other buttons.
		btnSplit.onClick = PressBtnSplit;
		UIButton btn1 = btnSplitGo.GetComponent<UIButton>();
		btn1.soundType = ButtonClickSoundType.None;
		btnSplitSprite = btnSplitGo.GetComponent<UISprite>();

		// 喷孢子按钮
		btnSporeGo = FindTransform("BtnSpore").gameObject;
		btnSpore = btnSporeGo.GetComponent<Button>();
		// The spore button listens to press and release rather than click, so holding it keeps
		// spitting.
		btnSpore.onPress += PressBtnSpore;
		UIButton btn2 = btnSporeGo.GetComponent<UIButton>();
		btn2.soundType = ButtonClickSoundType.None;
		btnSporeSprite = btnSporeGo.GetComponent<UISprite>();

		// 设置按钮
		btnSet = FindComponent<Button>("BtnSet");
		btnSet.onClick += ClickBtnSet;

		sporeBtnDefaultPos = btnSporeGo.transform.localPosition;
		splitBtnDefaultPos = btnSplitGo.transform.localPosition;
		// Both button radii are fixed at 65 units here rather than read from the sprites.
		sporeBtnDefaultRadius = splitBtnDefaultRadius = 65f;
		// Example: split at x = 500 and spore at x = 300 give 500 - 300 - 65 - 65 = 70 units
		// between the edges.
		btnDistance = splitBtnDefaultPos.x - sporeBtnDefaultPos.x - splitBtnDefaultRadius - sporeBtnDefaultRadius;

		// 功能按钮
		btnChat = FindComponent<Button>("BtnChat");
		btnChat.onClick += ClickBtnChat;

		lblBlueScore = FindComponent<UILabel>("lblScore1");
		lblRedScore = FindComponent<UILabel>("lblScore2");
		lblTime = FindComponent<UILabel>("lblTime");
		lblChat = FindComponent<UILabel>("lblChat");
		lblInputChat = FindComponent<UILabel>("lblInputChat");
		lblDebugLog = this.FindComponent<UILabel>("LblDebug");
		lblDebugLog.text = string.Empty;
		lblDebugFps = this.FindComponent<UILabel>("LblFps");

		lblMass = this.FindComponent<UILabel>("lblmass");
		lblMass.text = string.Empty;

		inputChat = FindComponent<UIInput>("InputChat");
		inputChat.gameObject.SetActive(false);

		imgDebugFps = FindComponent<UISprite>("ImgDebug");

		imgDelay = this.FindComponent<UISprite>("imgDelay");

		imgBattery1 = this.FindComponent<UISprite>("level1");
		imgBattery2 = this.FindComponent<UISprite>("level2");
		imgBattery3 = this.FindComponent<UISprite>("level3");
		imgBattery4 = this.FindComponent<UISprite>("level4");
		imgBattery5 = this.FindComponent<UISprite>("level5");

		// 排行榜
		GameObject cloneItem = FindTransform("infoClone").gameObject;
		Transform itemList = FindTransform("RankList");
		rankBg = FindComponent<UISprite>("rankBg");
		// The template row is hidden; only its clones are shown.
		cloneItem.SetActive(false);
		// myself
		myselfRankItem = new MainRankItem(itemList, GameObject.Instantiate(cloneItem) as GameObject, true);
		myselfRankItem.transform.name = "rank_my";
		// At -305 the player's own row sits five units below the slot an eleventh list row would
		// take.
		myselfRankItem.transform.localPosition = new Vector3(0, -10 * RANK_HIG - 5, 0f);
		myselfRankItem.transform.localScale = Vector3.one;
		myselfRankItem.SetActive(true);
		// rank
		for (int i = 0; i < World.cfg.realTimeRankNum; i++)
		{
			MainRankItem item = new MainRankItem(itemList, GameObject.Instantiate(cloneItem) as GameObject, false);
			item.transform.name = "rank_" + (i + 1);
			item.transform.localScale = Vector3.one;
			item.transform.localPosition = new Vector3(0, 0 - i * RANK_HIG, 0f);
			item.SetActive(true);
			rankList.Add(item);
		}

		// 走马灯
		goNotice = FindTransform("Notice").gameObject;
		goNotice.SetActive(false);

		lblNotice = FindComponent<UILabel>("lblNotice");
		NGUITools.SetActive(FindComponent<UISprite>("noticeBg"), false);
		// The width is read even though the background is hidden; it fixes the marquee's start and
		// end points.
		noticeBgWidth = FindComponent<UISprite>("noticeBg").width;

		// listener
		EventDispatcher.AddEventListener(UIEvent.OpenFullUI, EventOpenFullUI);
		EventDispatcher.AddEventListener(UIEvent.CloseFullUI, EventCloseFullUI);

		// These refresh calls run last because they use the labels and button sprites found above.
		UpdateUserMass();
		UpdateBtnsAlpha();
		UpdateBtnsPos();
	}

	void EventOpenFullUI()
	{
		gameObject.SetActive(false);
	}

	void EventCloseFullUI()
	{
		gameObject.SetActive(true);
	}

	protected override void HanderAfterOpenView()
	{
		base.HanderAfterOpenView();
		// Shows rank data that was cached while the view was not yet initialised.
		UpdateRankList(my, data);
		UpdateBtnsAlpha();
		UpdateBtnsPos();
	}

	public override void Update()
	{
		base.Update();
		UpdateNoticePos();
		// The ping is read and shown on every frame.
		UpdateDelay((uint)MsgEcho.Get_Ping());
	}

	public void UpdateBattery(int percent)
	{
		// Calls before Init return without effect, since the battery sprites have not been looked
		// up yet.
		if (!isInited)
		{
			return;
		}
		// Each level turns on above its own threshold: 50 shows levels 1 to 3, and a negative
		// percent hides all five.
		NGUITools.SetActive(imgBattery5, percent > 80);
		NGUITools.SetActive(imgBattery4, percent > 60);
		NGUITools.SetActive(imgBattery3, percent > 40);
		NGUITools.SetActive(imgBattery2, percent > 20);
		NGUITools.SetActive(imgBattery1, percent >= 0);
	}

	public void UpdateDelay(uint delay)
	{
		if (imgDelay == null)
		{
			return;
		}
		// The debug label is overwritten with the ping on every call, so text set by
		// UpdateDebugText lasts only until the next frame.
		lblDebugLog.text = ColorUtils.GetColorStr(delay + "ms", "[89f64f]");

		// Example: 800 ms is above 700 but not above 1500, so it gives type 3 and shows wifi2; 150
		// ms or less shows wifi4.
		switch (getDelayType(delay))
		{
			case 1:
				imgDelay.spriteName = "wifi4";
				break;
			case 2:
				imgDelay.spriteName = "wifi3";
				break;
			case 3:
				imgDelay.spriteName = "wifi2";
				break;
			case 4:
				imgDelay.spriteName = "wifi1";
				break;
			default:
				imgDelay.spriteName = "wifi4";
				break;
		}
	}

	private int getDelayType(uint delay)
	{
		if (delay > 1500)
		{
			return 4;
		}
		else if (delay > 700)
		{
			return 3;
		}
		else if (delay > 150)
		{
			return 2;
		}
		else
		{
			return 1;
		}
	}

	#region 冲刺战相关
	public void UpdateScore()
	{
		// lblBlueScore always shows the player's own camp and lblRedScore the other, so a red
		// player sees the red score in the blue label.
		if (World.myself.camp == Camp.Blue)
		{
			lblBlueScore.text = FightModel.Instance.blueScore.ToString();
			lblRedScore.text = FightModel.Instance.redScore.ToString();
		}
		else
		{
			lblBlueScore.text = FightModel.Instance.redScore.ToString();
			lblRedScore.text = FightModel.Instance.blueScore.ToString();
		}
	}

	public void UpdateTime()
	{
		// Restarts the countdown from the model's end time, first cancelling the timers from an
		// earlier call so only one pair ticks.
		timeCount = (int)FightModel.Instance.endTime;
		if (timeCountTimerId > 0)
		{
			TimerHeap.DelTimer(timeCountTimerId);
			TimerHeap.DelTimer(serverCkeckTimeId);
		}
		lblTime.text = CommonUtils.GetTimeForMS(timeCount);
		timeCountTimerId = TimerHeap.AddTimer(1000, 1000, timeCountdown);
		// Every 30 seconds the server is asked for the remaining map time.
		serverCkeckTimeId = TimerHeap.AddTimer(30000, 30000, ServerCheckTime);
	}

	private void ServerCheckTime()
	{
		MsgQuery.Send_QueryMapLeftTime();
	}

	private void timeCountdown()
	{
		// At zero both timers stop, and the id is cleared so a later UpdateTime does not delete
		// them again.
		timeCount--;
		if (timeCount <= 0)
		{
			timeCount = 0;
			TimerHeap.DelTimer(timeCountTimerId);
			TimerHeap.DelTimer(serverCkeckTimeId);
			timeCountTimerId = 0;
		}
		lblTime.text = CommonUtils.GetTimeForMS(timeCount);
	}
	#endregion

	#region 技能按钮相关
	public void UpdateBtnsAlpha()
	{
		// Maps the setting linearly: 0 gives 0.2, 0.5 gives 0.6 and 1 gives 1.0.
		btnSporeSprite.alpha = (SettingModel.Instance.BtnAlpha * 0.8f + 0.2f);
		btnSplitSprite.alpha = (SettingModel.Instance.BtnAlpha * 0.8f + 0.2f);
	}

	public void UpdateBtnsPos()
	{
		// Scale is 0.5 plus the setting. Above 1 the button moves left and up by (scale - 1) * 65,
		// which keeps its right and bottom edges where the default-size button had them.
		splitBtnNowScale = 0.5f + SettingModel.Instance.SplitSize;
		btnSplitGo.transform.localScale = Vector3.one * splitBtnNowScale;
		if (splitBtnNowScale > 1)
		{
			// Example: SplitSize 0.7 gives scale 1.2, so x drops by 13 and y rises by 13.
			splitBtnNowPosX = splitBtnDefaultPos.x + (1 - splitBtnNowScale) * splitBtnDefaultRadius;
			splitBtnNowPosY = splitBtnDefaultPos.y + (splitBtnNowScale - 1) * splitBtnDefaultRadius;
		}
		else
		{
			splitBtnNowPosX = splitBtnDefaultPos.x;
			splitBtnNowPosY = splitBtnDefaultPos.y;
		}

		sporeBtnNowScale = 0.5f + SettingModel.Instance.SporeSize;
		btnSporeGo.transform.localScale = Vector3.one * sporeBtnNowScale;
		// Places the spore button left of the split button so the edge gap stays btnDistance. With
		// split at x 487 and scale 1.2, a gap of 70 and a spore scale of 1.0, x = 487 - 78 - 70 -
		// 65 = 274.
		sporeBtnNowPosX = splitBtnNowPosX - splitBtnNowScale * splitBtnDefaultRadius - btnDistance - sporeBtnNowScale * sporeBtnDefaultRadius;
		if (sporeBtnNowScale > 1)
		{
			sporeBtnNowPosY = sporeBtnDefaultPos.y + (sporeBtnNowScale - 1) * sporeBtnDefaultRadius;
		}
		else
		{
			sporeBtnNowPosY = sporeBtnDefaultPos.y;
		}

		btnSplitGo.transform.localPosition = new Vector3(splitBtnNowPosX, splitBtnNowPosY, 0f);
		btnSporeGo.transform.localPosition = new Vector3(sporeBtnNowPosX, sporeBtnNowPosY, 0f);
	}
	#endregion

	public void UpdateUserMass()
	{
		if (lblMass == null)
		{
			return;
		}
		lblMass.text = "质量:" + CommonUtils.GetUserMass(World.myself.mass);
	}

	private void PressBtnSplit(GameObject go)
	{
		MsgAction.Send_ActionSplit();
	}

	private void PressBtnSpore(GameObject go, bool isPress)
	{
		if (isPress)
		{
			// A second press while the timer runs is ignored, so only one repeating timer exists.
			if (sporeTimerId > 0)
			{
				return;
			}
			// One spit fires 100 ms after the press. From 200 ms a repeating timer spits every 100
			// ms, but only while the SettingModel check passes.
			TimerHeap.AddTimer(100, 0, () =>
			{
				MsgAction.Send_ActionSpit();
			});
			sporeTimerId = TimerHeap.AddTimer(200, 100, () =>
			{
				if (SettingModel.Instance.IsSporeCheck())
				{
					MsgAction.Send_ActionSpit();
				}
			});
		}
		else
		{
			// Releasing stops the repeat. The single 100 ms spit is not cancelled, so it still
			// fires after a quick tap.
			if (sporeTimerId > 0)
			{
				TimerHeap.DelTimer(sporeTimerId);
				sporeTimerId = 0;
			}
		}
	}

	private void ClickBtnSet(GameObject go)
	{
		SettingView.Instance.OpenView();
	}

	private void ClickBtnChat(GameObject go)
	{
		// The chat button toggles the input: closing it hands the typed text to DealGm, and
		// opening it hides the chat label.
		if (inputChat.gameObject.activeInHierarchy)
		{
			inputChat.gameObject.SetActive(false);
			NGUITools.SetActive(lblChat, true);

			string value = inputChat.value;
			DealGm(value);
		}
		else
		{
			inputChat.gameObject.SetActive(true);
			NGUITools.SetActive(lblChat, false);
		}
	}

	private void LeaveFight()
	{
		FightModel.Instance.ReqLeaveFight();
	}

	private void DealGm(string text)
	{
		string[] sArray = text.Split(' ');
		// Only an exact match toggles the debug panel, while #robot only needs to start the text.
		if (text == "#open_debug")
		{
			goDebug.SetActive(!goDebug.activeInHierarchy);
		}
		else if (text.StartsWith("#robot"))
		{
			byte amount = 10;
			if (sArray.Length > 1)
			{
				// Text that is not a number from 0 to 255 gives 0.
				byte.TryParse(sArray[1], out amount);
			}
		}
	}

	public void UpdateDebugText(string text)
	{
		lblDebugLog.text = text;
	}

	public void UpdateFps(string text)
	{
		if (lblDebugFps == null)
		{
			return;
		}
		lblDebugFps.text = text;
		// The debug background is sized to the label, with 10 units of horizontal padding.
		imgDebugFps.width = lblDebugFps.width + 10;
		imgDebugFps.height = lblDebugFps.height;
	}
	#endregion

	#region 排行榜
	/// <summary>
	/// Until Init has run, or when no list is given, the arguments are only stored;
	/// HanderAfterOpenView shows them later.
	/// </summary>
	public void UpdateRankList(MainRankData my, List<MainRankData> data)
	{
		if (!isInited || data == null)
		{
			this.my = my;
			this.data = data;
			return;
		}
		myselfRankItem.SetData(my);
		// Rows beyond the data are hidden, and data beyond the rows is not shown.
		int dataLen = Mathf.Min(data.Count, rankList.Count);
		for (int i = 0; i < dataLen; i++)
		{
			rankList[i].SetActive(true);
			rankList[i].SetData(data[i]);
		}
		for (int i = dataLen; i < rankList.Count; i++)
		{
			rankList[i].SetActive(false);
		}
	}

	public void UpdateRankData_my(System.IO.MemoryStream msdata)
	{
		// Each rank record is a uint id, a byte rank, a byte previous rank, a skipped ushort and a
		// name of at most MAX_NAMESIZE; the three list readers below parse the same layout.
		MainRankData item = new MainRankData();
		item.id = NetUtils.ReadUInt(msdata);
		item.rank = NetUtils.ReadUByte(msdata);
		item.lastRank = NetUtils.ReadUByte(msdata);
		NetUtils.ReadUShort(msdata);
		item.name = NetUtils.ReadString(msdata, NetUtils.MAX_NAMESIZE);

		this.my = item;

		UpdateRankList(my, this.data);
	}

	/// <summary>
	/// Replaces the whole list with ucAmount records. When a record has the player's id, the
	/// player's own rank and previous rank are updated from it.
	/// </summary>
	public void UpdateRankData_list(byte ucAmount, System.IO.MemoryStream msdata)
	{
		if (data == null)
		{
			data = new List<MainRankData>();
		}
		data.Clear();
		for (int i = 0; i < ucAmount; i++)
		{
			MainRankData item = new MainRankData();
			item.id = NetUtils.ReadUInt(msdata);
			item.rank = NetUtils.ReadUByte(msdata);
			item.lastRank = NetUtils.ReadUByte(msdata);
			NetUtils.ReadUShort(msdata);
			item.name = NetUtils.ReadString(msdata, NetUtils.MAX_NAMESIZE);

			data.Add(item);
			if (my != null && item.id == my.id)
			{
				my.rank = item.rank;
				my.lastRank = item.lastRank;
			}
		}

		UpdateRankList(my, data);
	}

	/// <summary>
	/// Adds the records after the current ones without clearing the list.
	/// </summary>
	public void UpdateRankData_append(byte ucAmount, System.IO.MemoryStream msdata)
	{
		if (data == null)
		{
			data = new List<MainRankData>();
		}
		for (int i = 0; i < ucAmount; i++)
		{
			MainRankData item = new MainRankData();
			item.id = NetUtils.ReadUInt(msdata);
			item.rank = NetUtils.ReadUByte(msdata);
			item.lastRank = NetUtils.ReadUByte(msdata);
			NetUtils.ReadUShort(msdata);
			item.name = NetUtils.ReadString(msdata, NetUtils.MAX_NAMESIZE);

			data.Add(item);
			if (my != null && item.id == my.id)
			{
				my.rank = item.rank;
				my.lastRank = item.lastRank;
			}
		}

		UpdateRankList(my, data);
	}

	public void UpdateRankData_change(byte ucAmount, System.IO.MemoryStream msdata)
	{
		if (data == null)
		{
			data = new List<MainRankData>();
		}
		// Replaces the tail: with 10 entries and ucAmount 3, entries 7 to 9 are removed and the 3
		// new records appended. If ucAmount exceeds the count, every entry is removed.
		int removeCount = Mathf.Min(ucAmount, data.Count);
		data.RemoveRange(data.Count - removeCount, removeCount);
		for (int i = 0; i < ucAmount; i++)
		{
			MainRankData item = new MainRankData();
			item.id = NetUtils.ReadUInt(msdata);
			item.rank = NetUtils.ReadUByte(msdata);
			item.lastRank = NetUtils.ReadUByte(msdata);
			NetUtils.ReadUShort(msdata);
			item.name = NetUtils.ReadString(msdata, NetUtils.MAX_NAMESIZE);

			data.Add(item);
			if (my != null && item.id == my.id)
			{
				my.rank = item.rank;
				my.lastRank = item.lastRank;
			}
		}

		UpdateRankList(my, data);
	}
	#endregion

	#region 走马灯
	public void UpdateNotice(string notice)
	{
		isNotice = true;
		goNotice.SetActive(true);
		lblNotice.text = notice;
		// The label starts at the background's right edge and scrolls until it lies fully past the
		// left edge plus 10 units.
		noticeX = noticeBgWidth / 2;
		notceEndX = -(noticeBgWidth / 2 + lblNotice.width + 10);
		lblNotice.transform.localPosition = new Vector3(noticeX, 0, 0);
	}

	private void UpdateNoticePos()
	{
		if (!isNotice)
		{
			return;
		}
		// Moves left by noticeSpeed units per second whatever the frame rate; once past the end
		// the notice hides and the movement stops.
		noticeX -= World.cfg.noticeSpeed * Time.deltaTime;
		lblNotice.transform.localPosition = new Vector3(noticeX, 0, 0);
		if (noticeX < notceEndX)
		{
			isNotice = false;
			goNotice.SetActive(false);
		}
	}
	#endregion
}
