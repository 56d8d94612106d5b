/*
 * Drives the connect and reconnect flow for the account and game servers. NetListener registers
 * the message handlers and subscribes NetLinkOk, NetLinkFail and NetTryReconnect to the link
 * events. NetLinkOk sends the account or connect message depending on World.AccountLoginState.
 * NetLinkFail resets that state to SERVERLIST and tells the player. NetTryReconnect starts a
 * countdown timer that ends in LoginAgain unless a full reconnect cancels it. These handlers share
 * isStepTwoReConnect, tryTime and tryConnectTimerId.
 */
using Com.Net;
/// <summary>
/// Login业务逻辑
/// 处理服务器消息通知事件
/// </summary>
public class LoginControl : BaseControl<LoginControl>{
    /// <summary>
    /// 二次重连标志
    /// </summary>
    private bool isStepTwoReConnect;
    /// <summary>
    /// 自动重试连接次数
    /// </summary>
    private int tryTime;
    private uint tryConnectTimerId;

	/**
	 * 注册网络事件
	 **/
    protected override void NetListener()
	{
		base.NetListener ();

		// 账号验证
		NetManager.Instance.AddCmd (NetworkDef.MSG_ACCOUNT, MsgAccount.Get_MsgAccount);

		// 请求角色信息
		NetManager.Instance.AddCmd (NetworkDef.MSG_CONNECT_EX, MsgConnectEx.Get_MsgConnectEx);

		// 请求搭档信息
		NetManager.Instance.AddCmd (NetworkDef.MSG_ROLEINFO, MsgRoleInfo.Get_MsgRole);

		// 请求战力信息
		NetManager.Instance.AddCmd (NetworkDef.MSG_USERINFO, MsgUserInfo.Get_MsgUserInfo);

		// 请求动作信息
		NetManager.Instance.AddCmd (NetworkDef.MSG_ACTION, MsgAction.Get_MsgAction);

		// 排行榜
		NetManager.Instance.AddCmd (NetworkDef.MSG_BESTINFO, MsgBestInfo.Get_MsgBestInfo);
		
		// 心跳包
		NetManager.Instance.AddCmd (NetworkDef.MSG_TICK, MsgTick.Get_MsgTick);

		// 网络
		NetManager.Instance.AddCmd (NetUDPDef.INNERMSG_SOCKET, MsgSocket.Get_MsgSocket);

        // Both link events carry a flag telling whether the attempt was a reconnect; the reconnect
        // event carries none.
        EventDispatcher.AddEventListener<bool>(NetEvent.NetLinkOk, NetLinkOk);
        EventDispatcher.AddEventListener<bool>(NetEvent.NetLinkFail, NetLinkFail);
        EventDispatcher.AddEventListener(NetEvent.NetTryReconnect, NetTryReconnect);
	}
    

    /// <summary>
    /// 发送用户账号信息/发送游戏连接信息
    /// </summary>
    /// <param name="isReconnect">If set to <c>true</c> is reconnect.</param>
	private void NetLinkOk(bool isReconnect)
	{
        World.DebugInfo("NetLinkOk");

        if (World.AccountLoginState == AccountLoginState.SERVERLIST)
		{
            OutLog.Important("Connect Account Server Ok",false);

            World.DebugInfo("Send_Account");

            // In the SDK run mode the account message carries the server name and SDK user fields
            // kept in LoginModel; other modes send the plain account message.
            if (AppStart.RunMode == AppStart.RunSDKLorreLin)
            {

                MsgAccount.Send_AssAccount(LoginModel.Instance.serverName, LoginModel.Instance.fnsdkuname, LoginModel.Instance.fnsdkuid, LoginModel.Instance.fnsdkext);
            }
            else
            {
                MsgAccount.Send_Account();
            }            
            // Marks the first half of a reconnect, so the next game-server link in this method
            // counts as the reconnect finishing.
            if(isReconnect == true){
                isStepTwoReConnect = true;
            }
		}
		else if (World.AccountLoginState == AccountLoginState.CONNECTING)
		{
            

            OutLog.Important("Connect Game Server Ok",false);

			World.DebugInfo("Connect Game Server Ok");
		    
            // The state moves to CONNECTED before the connect message is sent, so a later link-ok
            // event matches neither branch of this method.
            World.AccountLoginState = AccountLoginState.CONNECTED;
			MsgConnect.Send_Connect (World.connectExData.idAccount, World.connectExData.dwAuthenID, 0, 1);


            // Set only by a reconnect that reached the account server; NetLinkFail clears it
            // again, and so does the success below, so only a full two-step reconnect counts as
            // success here, once.
            if (isStepTwoReConnect) {
                TimerHeap.DelTimer(tryConnectTimerId);
                World.isReconnect = true;
                isStepTwoReConnect = false;
                TimerHeap.AddTimer(30, 0, () =>
                {
                    ReConnectView.Instance.CloseView();
                    NotifyView.Instance.ShowMiddleAutoClose("重连成功", 2f);
                });
            }
		}
	}


    /// <summary>
    /// 连接账户服务器/连接游戏服务器失败
    /// </summary>
    /// <param name="isReconnect">If set to <c>true</c> is reconnect.</param>
	private void NetLinkFail(bool isReconnect)
	{
        // Any failure, on either server, sends the flow back to the server-list step and stops a
        // running retry countdown.
        World.AccountLoginState = AccountLoginState.SERVERLIST;

        SettingView.Instance.CloseView(0);
		World.DebugInfo("NetLinkFail");

        TimerHeap.DelTimer(tryConnectTimerId);

        //核心问题在于一旦成功登入，就不会关闭白屏界面。在连续断网的情况下，  插入这样一个判断，排除问题。  需求容许。
        if (LoadingView.Instance.isLogin == false)
        {
            return;
        }

        // A failure during a reconnect, while the login screen is not showing, ends in a confirm
        // dialog whose button runs LoginAgain; any other failure only shows a brief notice. Both
        // act only if the loading view is closed when the timer fires.
        if ((isReconnect || isStepTwoReConnect) && !LoginView.Instance.isOpened)
        {
            TimerHeap.AddTimer(30, 0, () =>
            {
                NotifyView.Instance.HideMiddle();

                //如果是游戏中点退出按扭
                if (!LoadingView.Instance.isOpened)
                {
                    ReConnectView.Instance.CloseView();

                    ConfirmView.Instance.ShowSure("网络已断开，返回登录界面重新进入", ConfirmBtnType.Sure, () =>
                    {
                        LoginAgain();
                    });
                }
            });
        }
        else
        {
            TimerHeap.AddTimer(30, 0, () =>
            {

                //如果是游戏中点退出按扭
                if (!LoadingView.Instance.isOpened)
                {
                    WaitingView.Instance.CloseView();
                    NotifyView.Instance.ShowMiddleAutoClose("无法连接到服务器", 2);
                }
            });
        }
        // Cleared on every path that reaches here, so a later game-server link is not taken as a
        // finished reconnect.
        isStepTwoReConnect = false;
	}





    /// <summary>
    /// 断线重连后从登录界面重连
    /// </summary>
    public void LoginAgain()
    {
        // Tears down the in-game players and each overlay the reconnect flow may have opened, then
        // opens the login view, whose open handler reloads saved settings and may start a fresh
        // connection.
        SceneManager.Instance.RemoveAllPlayer();

        // Stops a countdown still running, so its tick cannot show the failure dialog again over
        // the login view.
        TimerHeap.DelTimer(tryConnectTimerId);

        ReConnectView.Instance.CloseView();
        ConfirmView.Instance.CloseView();
        NotifyView.Instance.CloseView();

        LoadingView.Instance.CloseView();

        SettingView.Instance.CloseView();
        RankView.Instance.CloseView();
        BestView.Instance.CloseView();
        BackgroundView.Instance.CloseView();

        LoginView.Instance.OpenView();
    }





    /// <summary>
    /// 运行中断网;每秒循环重连.
    /// 重连到游戏服
    /// </summary>
    private void NetTryReconnect()
    {
        SettingView.Instance.CloseView(0);

        if (World.isLogout)//当玩家从游戏中退出时，立即拒绝任何重连信号
            return;

        //核心问题在于一旦成功登入，就不会关闭白屏界面。在连续断网的情况下，  插入这样一个判断，排除问题。  需求容许。
        if (LoadingView.Instance.isLogin == false)
        {
            return;
        }
        //当玩家在主菜单界面处理断网状态时，不接受视图刷新。 排除问题，  原因一样存在。
        if (LoginView.Instance.isOpened)
        {
            return;
        }
        // Example: with netTryConnectTime 5, Reconnect(5) is called and tryTime is 4 before the
        // first tick; ticks show 4, 3, 2, 1 and the fifth tick sees 0 and gives up.
        tryTime = World.cfg.netTryConnectTime;

        World.socket.Reconnect(tryTime);

        // Any earlier countdown is cancelled so only one timer decrements tryTime.
        TimerHeap.DelTimer(tryConnectTimerId);
        NotifyView.Instance.ShowMiddleDontClose("网络已断开，正在帮您重连中");
        tryTime--;


        SceneManager.Instance.RemoveAllPlayer();
        // Fires first after 2000 and then every 1000; a two-step reconnect in NetLinkOk or any
        // NetLinkFail deletes it.
        tryConnectTimerId = TimerHeap.AddTimer(2000, 1000, () =>
        {

            if (tryTime <= 0)
            {
                TimerHeap.DelTimer(tryConnectTimerId);

                // Setting isLogout makes later reconnect events return at once, so no new
                // countdown starts behind the dialog.
                World.isLogout = true;

                ReConnectView.Instance.CloseView();

                ConfirmView.Instance.ShowSure("重连失败，返回登录界面重新进入", ConfirmBtnType.Sure, () =>
                {
                    LoginAgain();
                });
            }
            else
            {


                NotifyView.Instance.CloseView();
                ReConnectView.Instance.ShowMiddleDontClose(string.Format("正在尝试重连中...剩余 {0} 秒", tryTime));
                tryTime--;
            }

        });
    }





}
