/*
 * Runs the login screen: it lists up to three servers from LoginModel, restores the saved name,
 * server and guest account from PlayerPrefs, connects the socket to the chosen server and, once
 * the network is up, saves the choice and sends the role-select message. Init finds the widgets
 * and wires the buttons; each open runs HanderAfterOpenView, which refreshes the server buttons,
 * loads settings and may start a connection at once. selectServerIndex and selectServerInfo are
 * the shared selection: LoadSetting, the server buttons and SelectServerHandle set them, and
 * Login, SaveSetting and ReconnectServer read them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Com.Net;
using Com.SDK;
/// <summary>
/// 加载界面
/// </summary>
public class LoginView : BaseView<LoginView>
{
	/// <summary>
	/// 服务器组的最大数量
	/// </summary>
	public const int MAX_SERVER = 3;
	private GameObject goServerList;
	private GameObject goLogin;
	
	private Button btnStart;
	private Button btnDefaultServer;
    
    private Button btnServer1;
    private Button btnServer2;
    private Button btnServer3;

    private Button btnSet;
    private Button btnNameRefresh;
	
	private Button btnServerList;

	private Button btnServices;
    private Button btnSwitchUser;
	private Button btnRank;

	
	private UILabel lblName;
	private UIInput inputName;
	
	private UILabel lblVersion;


	/// <summary>
	/// Filled in Init in the order of the MAX_SERVER slots, so index i here shows serverList[i].
	/// </summary>
	private List<Button> serverBtnList = new List<Button>();
	/// <summary>
	/// Replaced by LoginModel's list on each InitServerList that gets past its guard.
	/// </summary>
	private List<ServerInfo> serverList = new List<ServerInfo>();
	

	private int selectServerIndex;
	public ServerInfo selectServerInfo;
    public override string prefabName
    {
        get
        {
            return "LoginView";
        }
    }
    
    public override ViewLayer layerType
    {
        get
        {
			return ViewLayer.UI2;
        }
    }

	public override ViewType viewType
	{
		get
		{
			return ViewType.NormalView;
		}
	}
	public override bool isFullUI
	{
		get
		{
			return true;
		}
	}
    

	protected override void Init()
	{
		goLogin = FindTransform("Login").gameObject;
		goServerList = FindTransform ("ServerList").gameObject;
		// The server dropdown starts hidden; ClickBtnDefaultServer toggles it.
		goServerList.SetActive (false);
		
		btnStart = FindComponent<Button>("btnStart");
		btnStart.onClick += ClickBtnStart;
        

        btnServer1 = FindComponent<Button>("btnServer1");
        btnServer2 = FindComponent<Button>("btnServer2");
        btnServer3 = FindComponent<Button>("btnServer3");


		serverBtnList.Add(btnServer1);
		serverBtnList.Add(btnServer2);
		serverBtnList.Add(btnServer3);
		
		
		btnDefaultServer = FindComponent<Button>("btnDefaultServer");
        btnNameRefresh = FindComponent<Button>("btnRefresh");

		btnServerList = FindComponent<Button>("btnServerList");
        // The list button shares the default-server handler, so both toggle the dropdown.
        btnServerList.onClick += ClickBtnDefaultServer;

        
		btnServices = FindComponent<Button>("btnServices");
        btnSet = FindComponent<Button>("btnSet");
		btnRank = FindComponent<Button>("btnRank");
		btnSwitchUser = FindComponent<Button>("btnSwitchUser");

        // The switch-user button shows only where the SDK supports it, and the services button
        // only for one platform id.
        btnSwitchUser.SetActive(Com.SDK.SDKConst.isSurportSwitchUser);

        btnServices.SetActive(Com.SDK.SDKManager.fnPlatformId == Com.SDK.SDKConst.PLATFORM_4399);
        btnServices.onClick += ClickBtnServices;
        btnSet.onClick += ClickBtnSet;
		btnRank.onClick += ClickBtnRank;
        btnSwitchUser.onClick += ClickBtnSwitchUser;

        btnServer1.onClick += ClickBtnServer1;
        btnServer2.onClick += ClickBtnServer2;
        btnServer3.onClick += ClickBtnServer3;
        btnDefaultServer.onClick += ClickBtnDefaultServer;
        btnNameRefresh.onClick += ClickBtnnameRefresh;



		lblName = FindComponent<UILabel>("lblName");
		inputName = FindComponent<UIInput>("inputName");

		lblVersion = FindComponent<UILabel>("lblVersion");
		lblVersion.text = "";

        // Does nothing unless the view is already opened and inited; HanderAfterOpenView calls it
        // again on each open.
        InitServerList();
	}


    /// <summary>
    /// 服务器列表有变动
    /// </summary>
    public void LoadedServerList()
    {
        // Ignored while the view is closed; a list that arrives then is picked up on the next
        // open.
        if (!isOpened || !isInited)
        {
            return;
        }
        HanderAfterOpenView();
    }
	
	public void QuickLogin()
	{
		Login ();
	}

    public void InitServerList()
    {
        if (!isOpened || !isInited)
        {
            return;
        }

        serverList = LoginModel.Instance.GetServerList();
        
        // The dropdown button shows only with more than one server. Example: two servers fill
        // slots 0 and 1 and hide slot 2 with an empty label.
        btnServerList.SetActive(serverList.Count > 1);
        for (int i = 0; i < MAX_SERVER; i++)
        {
            if (serverList.Count > i)
            {
                serverBtnList[i].gameObject.SetActive(true);
                serverBtnList[i].label.text = serverList[i].name;
            }
            else
            {
                serverBtnList[i].gameObject.SetActive(false);
                serverBtnList[i].label.text = "";
            }
        }

    }

	protected override void HanderAfterOpenView()
	{
		base.HanderAfterOpenView ();
		
		LoginModel.Instance.WaitingLogin = false;
        // Must run before LoadSetting, which looks up the saved server id in this list to set
        // selectServerIndex.
        InitServerList();
		LoadSetting ();


		// selectServerIndex is 0 when the saved server is missing; an empty list leaves the label
		// blank.
		if (serverList.Count > selectServerIndex && serverList[selectServerIndex] != null) {
			btnDefaultServer.label.text = serverList[selectServerIndex].name;
		}
		else{
			btnDefaultServer.label.text = "";
		}
		
		
		SoundManager.PlayMusic (0);

		goLogin.SetActive (true);
		
        if (selectServerIndex < serverList.Count)
		    selectServerInfo = serverList[selectServerIndex];
        else
            selectServerInfo = null;
		//如果当前选择的服务器未连接
		//如果连接连接失败或者为连接状态下振动网络重新重新连接
		if(!World.socket.IsConnected() || (World.socket.IsConnected() && World.AccountLoginState < AccountLoginState.CONNECTED)){

            // With no socket, or a socket not yet at the CONNECTED login state, a selected server
            // with state 0 is connected to at once and the waiting view below is skipped.
            if (selectServerInfo != null)
            {
                    if (selectServerInfo.state == 0)
                    {
                        ReconnectServer();
                        return;
                    }
            }
            
		}

        //修正所有界面入口,如果摩天主界面未接收到服务器信息,修正进入游戏第二界面,弹滑动窗口提示
        if (!LoginModel.Instance.isServerLoad)
        {
            // Shown only while LoginModel.isServerLoad is false; LoadedServerList reruns this
            // handler when the list changes.
            WaitingView.Instance.OpenView();
        }
		
	}

    /// <summary>
    /// 本地获取是否需要初始化
    /// </summary>
    private void LoadSetting()
    {
        //随机名字修复 u3d原生接口修改
        string userName = PlayerPrefs.GetString(GetUserNameKey());
        // An empty saved name is replaced by a random one; the name ends up in LoginModel.userName
        // either way.
        if (string.IsNullOrEmpty(userName))
        {
            inputName.value =  Com.Data.TRandomName.GetRandomName();
            
        }
        else
        {
            inputName.value = PlayerPrefs.GetString(GetUserNameKey());
        }
        LoginModel.Instance.userName = inputName.value;

        // Defaults to the first server; a saved id that matches no server keeps 0.
        selectServerIndex = 0;
        string preServerId = PlayerPrefs.GetString(GetServerKey());
        for (int i = 0; i < serverList.Count; i++)
        {
            if (serverList[i].serverId == preServerId)
            {
                selectServerIndex = i;
                break;
            }
        }

        //本地获取账号信息
        LoginModel.Instance.userAccount = PlayerPrefs.GetString(GetUserAccountKey());
        LoginModel.Instance.userAccountPW = PlayerPrefs.GetString(GetUserAccountPWKey());

        //判断账号密码，如果不通过，全部设置为默认账号密码，不然会报请绑定的BUG
        if (string.IsNullOrEmpty(LoginModel.Instance.userAccount) || 
            string.IsNullOrEmpty(LoginModel.Instance.userAccountPW))
        {
            // If either saved value is empty both are replaced by a guest account with a random
            // password and written back, so the next open reads them.
            LoginModel.Instance.userAccount = "guest";
            LoginModel.Instance.userAccountPW = MsgAccount.Get_RandomString();
            PlayerPrefs.SetString(GetUserAccountKey(), LoginModel.Instance.userAccount);
            PlayerPrefs.SetString(GetUserAccountPWKey(), LoginModel.Instance.userAccountPW);
        }
        

		//如果为单机则由用户输入的账号充当平台账号
		if(AppStart.RunMode == AppStart.RunDevelop){
			LoginModel.Instance.platformAccount = inputName.value;
		}
    }


	/// <summary>
	/// 保存账号和服务器
	/// </summary>
	private void SaveSetting()
	{
			
		// Relies on selectServerIndex being inside serverList, which Login has checked just before
		// calling this.
		PlayerPrefs.SetString (GetUserNameKey (), inputName.value);
		PlayerPrefs.SetString (GetServerKey (), serverList[selectServerIndex].serverId);
		PlayerPrefs.SetString (GetServerIPKey (), serverList[selectServerIndex].ip);
		PlayerPrefs.SetInt (GetServerPortKey (), serverList[selectServerIndex].port);
	}
    #region 账号和服务器保存的key
	private string GetUserNameKey()
	{
		// Every key is prefixed with Application.dataPath, so installs at different paths keep
		// separate saved values.
		return Application.dataPath + ":UserName";
	}

    public string GetUserIDKey()
    {
        return Application.dataPath + ":UserID";
    }

    public string GetUserAccountKey()
    {
        return Application.dataPath + ":Account";
    }
    public string GetUserAccountPWKey()
    {
        return Application.dataPath + ":AccountPW";
    }

	private string GetServerKey()
	{
        return Application.dataPath + ":ServerId";
	}
	
	private string GetServerIPKey()
	{
		return Application.dataPath + ":IP";
	}
	
	private string GetServerPortKey()
	{
		return Application.dataPath + ":Port";
	}
    #endregion
	
	private void ClickBtnStart (GameObject obj)
	{
		Login ();
	}
	#region 右上角按扭

    private void ClickBtnServices(GameObject go)
    {
        SDKManager.SDKOpenQQServices();
    }

    private void ClickBtnSet(GameObject go)
    {
        SettingView.Instance.OpenView(0);
    }

	private void ClickBtnRank(GameObject go)
	{
		BestView.Instance.OpenView(0);
	}
    

    private void ClickBtnSwitchUser(GameObject go)
    {
        SDKManager.SDKAccountSet();
    }
    #endregion

    private void Login(){
        // Checks the label text, not inputName.value.
        if (string.IsNullOrEmpty(lblName.text))
        {
            NotifyView.Instance.ShowMiddleAutoClose("请输入角色名", 2f);
            return;
        }

        // An out-of-range selection counts as no server.
        selectServerInfo = selectServerIndex < serverList.Count ? serverList[selectServerIndex] : null;
        if (selectServerInfo == null)
        {
            NotifyView.Instance.ShowMiddleAutoClose("无服务器信息", 2f);
            return;
        }

        // State 2 and state 1 each show their notice from LoginModel, ask Main to reload the
        // server list and stop; only other states go on to log in.
        if (selectServerInfo.state == 2)
        {
            ConfirmView.Instance.ShowSure(LoginModel.Instance.newServerNotice, ConfirmBtnType.Sure,null);
			World.main.LoadServerList();
            return;
        }
        else if (selectServerInfo.state == 1)
        {
            ConfirmView.Instance.ShowSure(LoginModel.Instance.maintainServerNotice, ConfirmBtnType.Sure,null);
			World.main.LoadServerList();
            return;
        }

		LoginModel.Instance.WaitingLogin = true;
        // Not linked, failed or timed out starts a connection; linking asks the player to wait;
        // any other status is taken as connected: the choice is saved, the name taken from the
        // label and role slot 0 selected with it.
        switch (NetManager.Instance.status)
        {
            case NetStatus.None:
            case NetStatus.LinkFail:
            case NetStatus.LinkTimeout:
                ReconnectServer();
                break;
            case NetStatus.Linking:
                NotifyView.Instance.ShowMiddleAutoClose("正在连接服务器中，请稍后", 2f);
                break;
            default:
                SaveSetting();
                LoginModel.Instance.userName = lblName.text;
				// SDK,进入游戏记录日志
				SDKManager.SDKLoginServerLog("1", LoginModel.Instance.fnsdkuname, LoginModel.Instance.serverId);
                WaitingView.Instance.OpenView();
                MsgRole.Send_SlectRoleIdx(0, LoginModel.Instance.userName);
                break;
        }
	}
	
	/// <summary>
	/// Does nothing with one or no server, so the server buttons then leave the dropdown as it is.
	/// </summary>
	private void ClickBtnDefaultServer(GameObject obj){
        if (serverList.Count <= 1)
            return;
		goServerList.SetActive (!goServerList.activeInHierarchy);
	}

	private void ClickBtnnameRefresh(GameObject obj)
	{
        string randomName = Com.Data.TRandomName.GetRandomName();
        if (!string.IsNullOrEmpty(randomName))
        {
            inputName.value = randomName;
        }
	}
	
	private void ClickBtnServer1(GameObject go){
        // Toggles the dropdown, closing it when it was opened to pick this server, then selects.
        ClickBtnDefaultServer(null);
        SelectServerHandle(0);
	}

    private void ClickBtnServer2(GameObject go)
    {
        ClickBtnDefaultServer(null);
        SelectServerHandle(1);
    }
    private void ClickBtnServer3(GameObject go)
    {
        ClickBtnDefaultServer(null);
        SelectServerHandle(2);
    }

    public void SelectServerHandle(int serverIndex)
    {

        // An index past the list is ignored; a valid one updates the label and reconnects even if
        // it was already selected.
        if (serverIndex >= serverList.Count)
            return;
        selectServerIndex = serverIndex;
        selectServerInfo = serverList[selectServerIndex];
        FightModel.Instance.isLeaveFight = false;

        btnDefaultServer.label.text = serverList[serverIndex].name;

        ReconnectServer();
    }

    private void ReconnectServer()
    {
        // Reads serverList by selectServerIndex directly, so callers keep that index within the
        // list.
        selectServerInfo = serverList[selectServerIndex];
        if (selectServerInfo == null)
        {
            NotifyView.Instance.ShowMiddleAutoClose("无服务器信息", 2f);
            return;
        }
        TimerHeap.AddTimer(30, 0, () =>
        {
            WaitingView.Instance.OpenView();
        });

        // Resets the login state and closes the current socket before connecting, and records the
        // server id and name in LoginModel for the account message.
        World.AccountLoginState = AccountLoginState.NONE;
        World.socket.Close(false);
        LoginModel.Instance.serverId = selectServerInfo.serverId;
		LoginModel.Instance.serverName = selectServerInfo.name;
        World.DebugInfo("ConnectServer IP = " + selectServerInfo.ip + " Port = " + selectServerInfo.port);
        World.socket.StartConnect(selectServerInfo.ip, selectServerInfo.port, true, 5f);
    }
    
    public void UpdateUserName(string name){
        // An empty name gets a random one instead.
        if (string.IsNullOrEmpty(name))
        {
            inputName.value = Com.Data.TRandomName.GetRandomName();
        }
        else
        {
            inputName.value = name;
        }
    }
}
