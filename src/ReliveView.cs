/*
 * Shows a message with two choices, a rebirth request or quitting and logging in again, under a
 * five-second countdown on the OK button that closes the view when it ends. ShowReliveInfo fills
 * the text and starts a one-second timer, and each path to closing, the CloseView override
 * included, deletes that timer.
 */
using UnityEngine;
using Com.Core;
using Com.Data;
using Com.Net;

public class ReliveView : BaseView<ReliveView>
{
	#region define
	private Button btnOk;
	private Button btnHall;
	private UILabel lblText;
	private UILabel btnText;

	private float closeDuration;
	private uint timeCountTimerId;

	#endregion

	#region function
	public override string prefabName
	{
		get
		{
			return "ReliveView";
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
			return ViewLayer.TopUI;
		}
	}

	protected override void Init()
	{
		base.Init();
		btnOk = this.FindComponent<Button>("BtnOk");
		btnHall = this.FindComponent<Button>("BtnHall");
		lblText = this.FindComponent<UILabel>("LblText");
		btnText = this.FindComponent<UILabel>("label");

		btnHall.onClick += ClickBtnHall;
		btnOk.onClick += ClickBtnOk;
	}

	public void ShowReliveInfo(string content)
	{
		// Deleting any earlier timer first keeps a repeated call from running two countdowns.
		TimerHeap.DelTimer(timeCountTimerId);
		lblText.text = TLanguage.GetContent(230602, content, content.Length);

		closeDuration = 5;
		string secondsText = ((int)closeDuration).ToString();
		btnOk.label.text = TLanguage.GetContent(230603, secondsText, secondsText.Length);
		OpenView();

		timeCountTimerId = TimerHeap.AddTimer(1000, 1000, timeCountdown);
	}

	private void timeCountdown()
	{
		// The button counts 5, 4, 3, 2, 1 and the view closes on the fifth tick without ever
		// showing 0.
		closeDuration--;
		if (closeDuration <= 0)
		{
			closeDuration = 0;
			TimerHeap.DelTimer(timeCountTimerId);
			CloseView();
		}
		else
		{
			string secondsText = ((int)closeDuration).ToString();
			btnOk.label.text = TLanguage.GetContent(230603, secondsText, secondsText.Length);
		}
	}

	public override void CloseView(float duration = 0)
	{
		// Deleting the timer here also covers closes started from outside this class.
		TimerHeap.DelTimer(timeCountTimerId);
		base.CloseView(duration);
	}

	private void ClickBtnOk(GameObject go)
	{
		MsgAction.Send_Reborn();
		TimerHeap.DelTimer(timeCountTimerId);
		closeDuration = 0;
		CloseView();
	}

	private void ClickBtnHall(GameObject go)
	{
		MsgAction.Send_QuitGame();
		LoginControl.Instance.LoginAgain();
		TimerHeap.DelTimer(timeCountTimerId);
		closeDuration = 0;
		CloseView();
	}

	#endregion
}
