/*
 * Drives the game's startup and per-frame loop from one MonoBehaviour. Update does nothing until
 * AppStart.AssetbundleUpdateOk turns true, then runs GameStart once, which sets up components, the
 * World references and socket, modules and the SDK in that order, and starts the first asset load.
 * When that load finishes, the server list is fetched over HTTP and SDK login is checked; the
 * loading view closes once both the login and the assets are done, and PlatformLoginFinish opens
 * the login view. From then on each frame ticks timers, views, the scene and the socket, and
 * watches for quit requests.
 */
using System;
using UnityEngine;
using System.IO;
using Com.Core;
using Com.SDK;
using LitJson;
using Com.Net;
using Fastbuild.Res;
using Object = UnityEngine.Object;

public class Main : MonoBehaviour
{
    /// <summary>
    /// Turns true in FirstLoadFinish; until then Update skips CheckQuitClick and
    /// checkCloseLoadingView keeps the loading view open.
    /// </summary>
    public bool assetInit;
    /// <summary>
    /// Set once in Update right before GameStart, so the startup sequence runs a single time.
    /// </summary>
    public bool AssetbundleUpdateComplete;
    /// <summary>
    /// Id of the pending SDK login timeout timer, kept so a later CheckLogin or PlatformServerLogin
    /// can delete it.
    /// </summary>
    private uint checkLoginTimeId;
    /// <summary>
    /// Guards the one-time device setup in LoginInit.
    /// </summary>
    private bool isLoginInit;

    /// <summary>
    /// Frame rate applied in GameStart through Application.targetFrameRate.
    /// </summary>
    public static int TAGET_FRAME = 60;

    /// <summary>
    /// RegisterSocket sends a UDP registration only when this is above 0, so the default -1 sends
    /// nothing.
    /// </summary>
    public int regsock = -1;
    private void Start()
    {
        World.main = this;
    }
    private void OnDestroy()
    {
        // The socket is closed only when it exists and reports a connection.
        if (World.socket != null && World.socket.IsConnected())
        {
            World.socket.Close(false);
        }
    }
    private void Update()
    {
        // The per-frame managers run only after startup; on the frame GameStart runs they are
        // skipped, because this check comes before the flag is set below.
        if (AssetbundleUpdateComplete == true)
        {
            TimerHeap.Tick();
            ViewManager.Update();
            SceneManager.Instance.Update();
            NetManager.Instance.HandleSocket();
            // CheckQuitClick waits until assetInit, which is set when the first asset load
            // finishes.
            if (assetInit)
            {
                CheckQuitClick();
            }
        }
        if (AssetbundleUpdateComplete == false && AppStart.AssetbundleUpdateOk == true)
        {
            AssetbundleUpdateComplete = true;
            GameStart();
        }
    }

    /// <summary>
    /// 游戏入口
    /// </summary>
    void GameStart()
    {
        OutLog.Important("game start");
        Application.targetFrameRate = TAGET_FRAME;
        // In the Windows editor the run mode is forced to develop before InitSDK and
        // FirstLoadFinish read it, which skips SDK init and logs in directly.
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            AppStart.RunMode = AppStart.RunDevelop;
        }
        // InitUIRoot must run before InitModule and InitSDK because it fills the World references
        // and creates World.socket; it also starts the asset load whose callback continues
        // startup.
        InitScript();
        InitUIRoot();
        InitModule();
        InitSDK();
    }
    private void InitScript()
    {
        gameObject.AddComponent<FPS>();
        gameObject.AddComponent<OutLog>();
        gameObject.AddComponent<SDKCallback>();
    }
    private void InitUIRoot()
    {
        // 全局缓存
        DontDestroyOnLoad(this.gameObject);
        gameObject.AddComponent<ShadowGroup>();

        World.parent = this.gameObject.transform.parent;
        World.driver = this.gameObject.transform;
        World.bodyFree = UIUtils.Find(this.gameObject, "body_free").transform;
        World.bodyClone = UIUtils.Find(this.gameObject, "body_clone").transform;
        World.cameraUI2 = UIUtils.Find(this.gameObject, "uiroot/camera_ui").GetComponent<Camera>();
        // The socket's status and data callbacks all go to NetManager, whose HandleSocket is
        // polled from Update. The heartbeat below starts after 2 seconds and repeats every 2; it
        // is invoked by method name, so renaming SendHeartbeat stops it.
        World.socket = new NetSocket();
        World.socket.SetStatusListener(NetManager.Instance.ReceiveNetStatus);
        World.socket.SetDataListenner(NetManager.Instance.ReceiveNetData);
        World.socket.SetDataListennerUDP(NetManager.Instance.ReceiveNetDataUDP);
        World.myself = this.gameObject.AddComponent<MySelf>();
        // 发送心跳包
        InvokeRepeating("SendHeartbeat", 2f, 2f);

        // ViewTree gets the UI camera root and its two child containers, looked up by path under
        // this object, so renaming them in the scene breaks these lookups.
        ViewTree.go = UIUtils.Find(this.gameObject, "uiroot/camera_ui");
        ViewTree.mainui = UIUtils.Find(this.gameObject, "uiroot/camera_ui/main_ui");
        ViewTree.defaultui = UIUtils.Find(this.gameObject, "uiroot/camera_ui/default_ui");
        ViewTree.defaultui.SetActive(false);
        NGUITools.RemoveComponent<UpdateView>(ViewTree.defaultui);

        UIUtils.Find(this.gameObject, "uiroot/camera_ui").SetActive(true);
        UIUtils.Find(this.gameObject, "uiroot/camera_billboard").SetActive(true);
        UIUtils.Find(this.gameObject, "uiroot/camera_ui_model").SetActive(true);
        UIUtils.Find(this.gameObject, "uiroot/camera_ui_model").AddComponent<UIModel>();

        // Only a carrier data connection counts as non-wifi; no connection at all also leaves
        // isWifi true.
        if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)// 移动数据连接
        {
            World.isWifi = false;
        }
        else
        {
            World.isWifi = true;
        }

        // Called last so the World fields and socket are ready when FirstLoadFinish runs.
        LoadAsset();
    }
    private void InitModule()
    {
        SoundManager.Init();

        // ToString is called only to force each singleton to be created now.
        Singleton<LoginControl>.Instance.ToString();
        Singleton<FightControl>.Instance.ToString();
    }
    private void InitSDK()
    {
        // Run modes other than these three skip SDK init; the auto-update and phone info calls
        // below run in every mode.
        switch (AppStart.RunMode)
        {
            case AppStart.RunDevelop:
                OutLog.Important("game start 21:develop mode");
                OutLog.reportBug = true;
                break;
            case AppStart.RunSDK4399:
                OutLog.Important("game start 21:4399 mode");
                SDKManager.SDKInit();
                SDKManager.SDKActivityOpenLog();
                break;
            case AppStart.RunSDKLorreLin:
                OutLog.Important("game start 21:lorrelin mode");
                SDKManager.SDKInit();
                break;
        }
        SDKManager.SDKAutoUpdate();
        SDKManager.GetPhoneInfo();
    }

    private void LoadAsset()
    {
        OutLog.Important("game start:LoadAsset");
        AssetManager.Instance.FirstLoad(new LoadAssetFinish<Object>(FirstLoadFinish));
    }
    private void FirstLoadFinish(Object obj)
    {
        OutLog.Important("game start:load asset finish");
        // Set before the calls below so checkCloseLoadingView sees the assets as ready.
        assetInit = true;
        LoadServerList();
        CheckLogin();
        // In develop mode isLoginComplete is still false here, so the loading view stays open
        // until PlatformLoginFinish calls this again.
        checkCloseLoadingView();
        if (AppStart.RunMode == AppStart.RunDevelop)
        {
            // Develop mode has no platform login, so login is marked complete and continues at
            // once; the isLogin check right after is always true.
            SDKManager.isLoginComplete = true;
            Singleton<LoadingView>.Instance.isLogin = true;
            if (Singleton<LoadingView>.Instance.isLogin)
            {
                PlatformLoginFinish();
            }
        }
    }

    public void LoadServerList()
    {
        OutLog.Important("LoadServerList:" + Application.platform);
        string url = HttpUtils.SERVER_LIST_URLX;
        OutLog.Important("LoadServerList:" + url);
        // The response counts as success only when code is "1". isServerLoad is set true after a
        // list is built, on any other code and on an HTTP error.
        StartCoroutine(HttpUtils.GetServerList(url, (resp) =>
        {
            JsonData json = JsonMapper.ToObject(resp);
            if (json["code"].ToString() == "1")
            {
                // The tips arrive with literal backslash-n sequences, which are turned into real
                // newlines here.
                Singleton<LoginModel>.Instance.newServerNotice = json["open_tips"].ToString().Replace("\\n", "\n");
                Singleton<LoginModel>.Instance.maintainServerNotice = json["update_tips"].ToString().Replace("\\n", "\n");

                if (json["server_list"].IsArray)
                {
                    // The old list is cleared before refilling, so a reload replaces it rather
                    // than appending; int.Parse throws on a non-numeric port, bgp_port or state.
                    Singleton<LoginModel>.Instance._serverList.Clear();
                    for (int i = 0; i < json["server_list"].Count; i++)
                    {
                        ServerInfo info = new ServerInfo();
                        info.serverId = json["server_list"][i]["server_id"].ToString();
                        info.name = json["server_list"][i]["server_name"].ToString();
                        info.ip = json["server_list"][i]["ip"].ToString();
                        info.port = int.Parse(json["server_list"][i]["port"].ToString());
                        info.bgpIp = json["server_list"][i]["bgp_ip"].ToString();
                        info.bgpPort = int.Parse(json["server_list"][i]["bgp_port"].ToString());
                        info.state = int.Parse(json["server_list"][i]["state"].ToString());
                        Singleton<LoginModel>.Instance._serverList.Add(info);
                    }
                    Singleton<LoginModel>.Instance.isServerLoad = true;
                    Singleton<LoginView>.Instance.LoadedServerList();
                }
            }
            else
            {
                Singleton<LoginModel>.Instance.isServerLoad = true;
                OutLog.Error(null, "HttpGetUrl  error: " + json["error"].ToString());
                Singleton<NotifyView>.Instance.ShowMiddleAutoClose("获取服务器列表失败, err:" + json["error"].ToString(), 2f);
            }
        }, (errodCode) =>
        {
            Singleton<LoginModel>.Instance.isServerLoad = true;
            OutLog.Error(null, "HttpGetUrl  err: " + errodCode);
        }));
    }

    public void CheckLogin()
    {
        if (AppStart.RunMode == AppStart.RunSDKLorreLin)
        {
            // Runs only in the LorreLin mode, once the SDK's loading has finished and no login is
            // in progress.
            if (SDKManager.isCommonLoadingFinish && !SDKManager.isLogining)
            {
                SDKManager.SDKLogin();
                SDKManager.isSurportFunc(SDKConst.FUNC_showPlatformExitDialog);
                SDKManager.isSurportFunc(SDKConst.FUNC_hideFloatBar);
                SDKManager.isSurportFunc(SDKConst.FUNC_logout);
                SDKManager.isSurportFunc(SDKConst.FUNC_showBBS);
                SDKManager.isSurportFunc(SDKConst.FUNC_showFloatBar);
                SDKManager.isSurportFunc(SDKConst.FUNC_showGameCenter);
                SDKManager.isSurportFunc(SDKConst.FUNC_showUserCenter);
                SDKManager.isSurportFunc(SDKConst.FUNC_switchUser);
                // Deleting the previous timer first keeps at most one pending timeout. If the SDK
                // has not reported login by the time it fires, the player is told to quit and
                // retry.
                TimerHeap.DelTimer(checkLoginTimeId);
                checkLoginTimeId = TimerHeap.AddTimer(5000, 0, () =>
                {
                    if (!SDKManager.isLoginComplete)
                    {
                        Singleton<ConfirmView>.Instance.ShowSure("SDK登录失败，请按‘确定’退出游戏重试！", ConfirmBtnType.Sure, () =>
                        {
                            Application.Quit();
                        });
                    }
                });
            }
        }
    }

    public void PlatformServerLogin()
    {
        OutLog.Important("PlatformServerLogin");
        // Cancels the login timeout armed in CheckLogin so its failure dialog never appears.
        TimerHeap.DelTimer(checkLoginTimeId);
        PlatformLoginFinish();
    }
    public void PlatformLoginFinish()
    {
        OutLog.Important("game start 28:平台登录完成");
        Singleton<LoadingView>.Instance.isLogin = true;
        // Both conditions for closing the loading view may now hold, so it is checked again here.
        checkCloseLoadingView();
        LoginInit();
    }
    private void LoginInit()
    {
        // The login view opens on every call; only the device setup below is done once.
        Singleton<LoginView>.Instance.OpenView();
        if (isLoginInit)
        {
            return;
        }
        isLoginInit = true;
        // 网络类型信息
        PhoneUtil.GetNetWorkType();
        // 本地ip信息
        PhoneUtil.GetIPAddress();
        // 一直发光
        PhoneUtil.DonotSleep();
        // 删除audio录音文件
        deleteSoundFile();
    }
    private void deleteSoundFile()
    {
        // Only files directly inside persistentDataPath/audio are deleted, and subfolders stay.
        // The folder is then created if missing, and a creation error is logged rather than
        // thrown.
        string path = Application.persistentDataPath + "/audio";
        if (Directory.Exists(path))
        {
            string[] files = Directory.GetFiles(path);
            foreach (string file in files)
            {
                File.Delete(file);
            }
        }

        if (!Directory.Exists(path))
        {
            try
            {
                Directory.CreateDirectory(path);
            }
            catch (Exception e)
            {
                OutLog.Error(this, "create audio fail:" + e);
            }
        }
    }
    /// <summary>
    /// 发送心跳包
    /// </summary>
    private void SendHeartbeat()
    {
        NetManager.Instance.SendHeartbeat();
    }
    private void RegisterSocket()
    {
        if (regsock > 0)
        {
            MsgSocket.Send_MsgSocket_UDP(regsock);
        }
    }
    public void checkCloseLoadingView()
    {
        OutLog.Info(this, "isLoginComplete=" + SDKManager.isLoginComplete + ",assetInit=" + assetInit + ",isOpened=" + Singleton<LoadingView>.Instance.isOpened + ",isStopLoading=" + Singleton<LoadingView>.Instance.isStopLoading);
        // Called from both FirstLoadFinish and PlatformLoginFinish, so whichever of asset loading
        // and login finishes last closes the view.
        if (SDKManager.isLoginComplete && assetInit && Singleton<LoadingView>.Instance.isOpened)
        {
            Singleton<LoadingView>.Instance.CloseView(0.5f);
        }
    }
    public void CheckQuitClick()
    {
        // More than 100 logged exceptions pauses the game with timeScale 0 and offers only a quit
        // button; the return skips the Escape handling.
        if (OutLog.exceptCount > 100)
        {
            Time.timeScale = 0;
            Singleton<ConfirmView>.Instance.ShowSure("异常有点多，重新登录游戏吧", ConfirmBtnType.Sure, QuitClick);
            return;
        }
        if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape))
        {
            // The platform's own exit dialog is used when the LorreLin SDK supports it. Otherwise
            // the game pauses and its own dialog either quits or, through ContinueClick, restores
            // timeScale 1.
            if (AppStart.RunMode == AppStart.RunSDKLorreLin && SDKConst.isSurportPlatformExitDialog)
            {
                SDKManager.showPlatformExitDialog();
            }
            else
            {
                Time.timeScale = 0;
                Singleton<ConfirmView>.Instance.ShowSureCancel("是否要退出游戏？", ConfirmBtnType.Sure, QuitClick, ConfirmBtnType.Cancel, ContinueClick);
            }
        }
        if (Application.platform == RuntimePlatform.WindowsEditor && Input.GetKeyDown(KeyCode.Escape))
        {

        }
    }
    public void QuitClick()
    {
        OutLog.Important("exit game");
        SDKCallback.Instance.QuitGame();
    }
    public void ContinueClick()
    {
        Time.timeScale = 1;
    }
    private void OnGUI()
    {
        // The debug text sits in the lower half when the FPS display is on and near the top
        // otherwise; in that same case World.DebugInfo clears it after more than 18 lines instead
        // of 30.
        if (World.isDebug)
        {
            if (World.debugInfo != null)
            {
                if (World.cfg != null && World.cfg.isOpenFps == 1)
                {

                    GUI.Label(new Rect(10, Screen.height * .5f, 1200, 1000), World.debugInfo + string.Empty);
                }
                else
                {
                    GUI.Label(new Rect(10, 30, 1200, 1000), World.debugInfo + string.Empty);
                }
            }
        }
    }
}
