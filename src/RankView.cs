/*
 * Shows the player's rank in a popup, then sends them back to login. UpdateMyRank picks a title,
 * rank colour, background sprite, position and sound from the rank, then opens the view. OpenView
 * closes the revive and settings views and resets the widgets to hidden. HanderAfterOpenView
 * bounces the background in, fades the labels in after 200 ms and starts a ten-second countdown. A
 * click on the background, or the countdown reaching zero, sends a quit message and calls
 * LoginAgain.
 */
using UnityEngine;
using Com.Data;
using Com.Net;

public class RankView :BaseView<RankView>
{
    private UILabel lblTitle;
    private UILabel lblRank;
    private UILabel lblNotice;
	private UILabel lblTime;
    private UISprite bg;
    private Vector3 bgPos;
    private Button bgBtn;
    private Color rankColor1 = new Color32(146, 19, 58, 255);
    private Color rankColor2 = new Color32(92, 21, 173, 255);
    private Color rankColor3 = new Color32(22, 25, 124, 255);
    private Color rankColor4 = new Color32(18, 126, 100, 255);
    private int timeCount;
    private uint timeCountTimerId;
    public override string prefabName
    {
        get { return "RankView"; }
    }

    public override ViewLayer layerType
    {
        get { return ViewLayer.UI2; }
    }

    public override ViewType viewType
    {
        get { return ViewType.NormalView; }
    }

    public override bool isFullUI
    {
        get { return false; }
    }

    public override bool isCloseMainUI
    {
        get { return false; }
    }

    protected override void Init()
    {
        base.Init();

        lblTitle = this.FindComponent<UILabel>("LblTitle");
        lblRank = this.FindComponent<UILabel>("LblRank");
        lblNotice = this.FindComponent<UILabel>("LblNotice");
        lblTime = this.FindComponent<UILabel>("LblTime");

        bg = this.FindComponent<UISprite>("ImgBg");
        // Caches the prefab's background position, so ranks 1 to 10 can restore it after lower
        // ranks have moved the background 20 units down.
        bgPos = bg.gameObject.transform.localPosition;

	    bgBtn = this.FindComponent<Button>("BG");
		bgBtn.onClick = OnClickBG;
	}

    void OnClickBG(GameObject go)
    {
        MsgAction.Send_QuitGame();
        Singleton<LoginControl>.Instance.LoginAgain();
    }

    protected override void HanderAfterOpenView()
    {
        TweenScale tween = TweenScale.Begin(bg.gameObject, 0.5f, Vector3.one);
        tween.method = UITweener.Method.BounceIn;
        // The labels start fading in 200 ms into the 0.5 s scale tween. The countdown starts at
        // the same moment, not when the view opens.
        TimerHeap.AddTimer(200, 0, () =>
        {
            TweenAlpha.Begin(lblTitle.gameObject, 0.5f, 1).from = 0;
            TweenAlpha.Begin(lblRank.gameObject, 0.5f, 1).from = 0;
            TweenAlpha.Begin(lblNotice.gameObject, 0.5f, 1).from = 0;
            UpdateTime();
        });
		base.HanderAfterOpenView();

        UpdateMyRank();
	}

    private void ResetShow()
    {
        // Zero-duration tweens make the labels transparent at once, and a zero scale hides the
        // background until the open tween grows it to 1.
        TweenAlpha.Begin(lblTitle.gameObject, 0, 0f);
        TweenAlpha.Begin(lblRank.gameObject, 0, 0f);
        TweenAlpha.Begin(lblNotice.gameObject, 0, 0f);
        bg.gameObject.transform.localScale = Vector3.zero;
    }

    public override void OpenView(float duration = 0)
    {
        Singleton<ReliveView>.Instance.CloseView(0);
        Singleton<SettingView>.Instance.CloseView(0);
        ResetShow();
        base.OpenView(duration);
    }

    public void UpdateTime()
    {
        // Restarts from 10. Any running countdown timer is removed first, so two timers never tick
        // the same counter.
        timeCount = 10;
        if (timeCountTimerId > 0)
        {
            TimerHeap.DelTimer(timeCountTimerId);
        }
        lblTime.text = timeCount.ToString();
        timeCountTimerId = TimerHeap.AddTimer(1000, 1000, timeCountdown);
    }

    private void timeCountdown()
    {
        // Runs every second. After ten ticks the count reaches 0, the timer is removed and its id
        // cleared, and OnClickBG(null) acts as a click would. The label is updated last, so it
        // shows 0.
        timeCount--;
        if (timeCount <= 0)
        {
            timeCount = 0;
            TimerHeap.DelTimer(timeCountTimerId);
            timeCountTimerId = 0;
            OnClickBG(null);
        }
        lblTime.text = timeCount.ToString();
    }

    protected override void HanderBeforeCloseView()
    {
        // Stops the countdown so it cannot call OnClickBG after the view has closed.
        if (timeCountTimerId > 0)
        {
            TimerHeap.DelTimer(timeCountTimerId);
        }
		base.HanderBeforeCloseView();
	}

    public void UpdateMyRank()
    {
        ViewTree.mainui.SetActive(false);
        SoundManager.PlayMusic(0);
        // Titles use bands 1, 2 to 3, 4 to 10 and the rest. Colour, sprite and sound use bands 1
        // to 3, 4 to 10, 11 to 20 and the rest. So rank 15 gets the fourth title but the third
        // background, and rank 0 falls into the last branch of both.
        uint myRank = Singleton<RankModel>.Instance.myRankVo.rank;
        if (myRank == 1)
        {
            lblTitle.text = TLanguage.GetContent(220001);
        }
        else if (myRank >= 2 && myRank <= 3)
        {
            lblTitle.text = TLanguage.GetContent(220002);
        }
        else if (myRank >= 4 && myRank <= 10)
        {
            lblTitle.text = TLanguage.GetContent(220003);
        }
        else
        {
            lblTitle.text = TLanguage.GetContent(220004);
        }

        // Passes the rank text and its digit count to the language entry; for example, rank 12
        // gives "12" and 2.
        lblRank.text = TLanguage.GetContent(220005, myRank.ToString(), myRank.ToString().Length);
        if (myRank >= 1 && myRank <= 3)
        {
            lblRank.effectColor = rankColor1;
            bg.gameObject.transform.localPosition = bgPos;
            bg.spriteName = "rankbg1";
            SoundManager.PlaySound(240006);
        }
        else if (myRank >= 4 && myRank <= 10)
        {
            lblRank.effectColor = rankColor2;
            bg.gameObject.transform.localPosition = bgPos;
            bg.spriteName = "rankbg2";
            SoundManager.PlaySound(240007);
        }
        else if (myRank >= 11 && myRank <= 20)
        {
            lblRank.effectColor = rankColor3;
            bg.gameObject.transform.localPosition = new Vector3(bgPos.x, bgPos.y-20, bgPos.z);
            bg.spriteName = "rankbg3";
            SoundManager.PlaySound(240008);
        }
        else
        {
            lblRank.effectColor = rankColor4;
            bg.gameObject.transform.localPosition = new Vector3(bgPos.x, bgPos.y - 20, bgPos.z);
            bg.spriteName = "rankbg4";
            SoundManager.PlaySound(240009);
        }

        OpenView();
    }
}
