/*
 * Receives string messages from the native SDK side and turns them into game state: SDK init
 * results, update-check outcomes, login and logout events, feature-support answers, pause and
 * resume, battery level, device details and a process list. Most handlers split a '$'- or
 * '='-delimited payload and write the parts into static state on SDKManager, PhoneUtil, SDKConst
 * or LoginModel. Update-check outcomes that let the game go on all end in AutoUpdateEnd.
 * NotNewVersion also starts SDK login, but only when common loading is done and no login is
 * running. Awake publishes the object through the static Instance field, so Instance is null until
 * an instance has woken.
 */
using System;
using Com.Data;
using Com.Net;
using UnityEngine;

namespace Com.SDK
{
    public class SDKCallback:MonoBehaviour
    {
        public static SDKCallback Instance;
        void Awake()
        {
            Instance = this;
        }
        /// <summary>
        /// Expects at least five '$'-separated fields in this order: channel id (must parse as an
        /// int), channel tag, device id, brand and model. For "12$tag$abc$brand$model",
        /// fnPlatformId becomes 12. With fewer fields, indexing throws before loading and time
        /// scale are restored.
        /// </summary>
        public void FnSdkInitSuccess(string msg) //成功
        {
            OutLog.Important("game start:sdk init complete");
            string[] fields = msg.Split('$');
            SDKManager.isSdkInitFail = false;
            SDKManager.fnPlatformId = int.Parse(fields[0]);//分包渠道ID
            SDKManager.fnPlatformTag = fields[1];//分包渠道SDK常量
            PhoneUtil.deviceID = fields[2];//设备ID
            PhoneUtil.phoneBrand = fields[3];//手机厂商
            PhoneUtil.phoneType = fields[4];//手机型号
            // Resumes the loading view and sets the time scale back to 1, so time-scaled updates
            // run at normal speed again.
            Singleton<LoadingView>.Instance.isStopLoading = false;
            Time.timeScale = 1;

            World.DebugInfo("SdkInitComplete" + msg);
        }
        public void FnSdkInitFailed(string msg) //失败
        {
            World.DebugInfo("sdk init fail!!!" + msg);
            OutLog.Important("game start:sdk init fail!!!");
            // Only the flag records the failure; unlike the success path, loading and time scale
            // are left untouched.
            SDKManager.isSdkInitFail = true;
        }
        public void SdkExitComplete(string msg)
        {
            World.DebugInfo("SdkExitComplete" + msg);
            OutLog.Important("game start:sdk exit complete");
            Application.Quit();
        }
        public void NotNewVersion(string msg)
        {
            OutLog.Important("game start:version is lastest new");
            SDKManager.isUpdateFinish = true;
            // isUpdateFinish is set before this check. Login starts here only if common loading
            // has already finished and no login is in progress.
            if(SDKManager.isCommonLoadingFinish && !SDKManager.isLogining)//自动检查更新完成
            {
                SDKManager.SDKLogin();
                // Queries all eight feature codes. Codes "1" to "8" are the same keys that
                // ReceiveFuncSupport maps back to SDKConst flags.
                SDKManager.isSurportFunc(SDKConst.FUNC_showPlatformExitDialog);
                SDKManager.isSurportFunc(SDKConst.FUNC_hideFloatBar);
                SDKManager.isSurportFunc(SDKConst.FUNC_logout);
                SDKManager.isSurportFunc(SDKConst.FUNC_showBBS);
                SDKManager.isSurportFunc(SDKConst.FUNC_showFloatBar);
                SDKManager.isSurportFunc(SDKConst.FUNC_showGameCenter);
                SDKManager.isSurportFunc(SDKConst.FUNC_showUserCenter);
                SDKManager.isSurportFunc(SDKConst.FUNC_switchUser);
            }
            // Runs whether or not login was started, so the before-login activity log is sent on
            // every no-update result.
            AutoUpdateEnd();
        }

        public void NotSDCard(string msg)
        {
            OutLog.Important("check update:no sdcard");
            // Only records the flag; the update flow is not ended here.
            SDKManager.isNoSdcard = true;
        }
        public void CancelForceUpdate(string msg) //用户拒绝强制更新
        {
            // Refusing a mandatory update quits at once, while refusing an optional one
            // (CancelNormalUpdate) carries on through AutoUpdateEnd.
            OutLog.Important("check update:cancel force update");
            ForceQuitGame();
        }
        public void CancelNormalUpdate(string msg) //用户拒绝非强制更新
        {
            OutLog.Important("check update:cancel normal update");
            AutoUpdateEnd();
        }
        public void CheckVersionFailure(string msg) //检查版本失败
        {
            OutLog.Important("check update:check version failure");
            // A failed check is shown to the player and flagged, but the flow continues as if the
            // check had ended normally.
            Singleton<NotifyView>.Instance.ShowFlow(("版本检测失败"));
            SDKManager.isCheckVersionFail = true;
            AutoUpdateEnd();
        }

        /// <summary>
        /// Shared end point for the update outcomes that let the game continue; it logs and sends
        /// the SDK's before-login activity log.
        /// </summary>
        private void AutoUpdateEnd()
        {
             OutLog.Important("AutoUpdateEnd");
             SDKManager.SDKActivityBeforeLoginLog();
        }

        public void NetWorkError(string msg)
        {
            OutLog.Important("check update:network error");
            // A network error during the update check leaves the player only a confirm dialog, and
            // its button quits the game.
            Singleton<ConfirmView>.Instance.ShowSure("网络链接错误", ConfirmBtnType.Sure, ForceQuitGame);
        }
        public void SsjjsyException(string msg)
        {
            OutLog.Important("check update:SsjjsyException:" + msg);
        }
        public void LoginComplete(string msg)//登陆成功的处理
        {
            OutLog.Important("game start:login complete=" + msg);
            // Payload is "name$uid$ext". isLoginComplete is set before splitting, so a payload
            // with fewer than three fields throws with the flag already true. The three values are
            // stored on LoginModel before PlatformServerLogin is called.
            SDKManager.isLoginComplete = true;
            string[] str = msg.Split('$');
            Singleton<LoginModel>.Instance.fnsdkuname = str[0];
            Singleton<LoginModel>.Instance.fnsdkuid = str[1];
            Singleton<LoginModel>.Instance.fnsdkext = str[2];
            World.DebugInfo("LoginComplete" + msg);
            World.main.PlatformServerLogin();
        }

        public void LoginFailed(string msg)//登陆失败
        {
            OutLog.Important("game start:login LoginFailed="+msg);
            string[] str = msg.Split('$');
            World.DebugInfo("LoginFailed" + msg);
            // Reports the failed SDK login to the loading view after a 500 ms delay; LoginError
            // and LoginCancel take the same path.
            TimerHeap.AddTimer(500, 0, () =>
            {
                Singleton<LoadingView>.Instance.SdkLoginStats(false);
            });
        }
        public void LoginSwitchUserComplete(string msg)//切换账号登陆成功
        {
            OutLog.Important("game start:login switch user complete");
            string[] str = msg.Split('$');
            // Leaves any current fight before logging the new account in to the game server.
            Singleton<FightModel>.Instance.ReqLeaveFight();
            World.main.PlatformServerLogin();
        }

        public void LogoutComplete(string msg)//成功退出登录到初始化游戏界面
        {
            OutLog.Important("game start:logout complete");
            // Unlike the switch-user path, this returns to the login flow and shows a re-login
            // message, and the fight-leave request comes last.
            Singleton<LoginControl>.Instance.LoginAgain();
            Singleton<LoadingView>.Instance.UpdateConfirmText("账号已注销，请重新登录");
            Singleton<FightModel>.Instance.ReqLeaveFight();
        }
        public void LoginError(string errmsg)//登录出错
        {
            World.DebugInfo("LoginError" + errmsg);
            OutLog.Important("LoginError");
            TimerHeap.AddTimer(500, 0, () =>
            {
                Singleton<LoadingView>.Instance.SdkLoginStats(false);
            });
        }
        public void LoginCancel(string msg)//登录取消
        {
            World.DebugInfo("LoginCancel" + msg);
            OutLog.Important("LoginCancel");
            TimerHeap.AddTimer(500, 0, () =>
            {
                Singleton<LoadingView>.Instance.SdkLoginStats(false);
            });
        }
        public void LoginException(string msg)//登录出错
        {
            // Only logs; unlike LoginError it does not report to the loading view.
            World.DebugInfo("LoginException" + msg);
            OutLog.Important("LoginException");
        }

        private void ComputeAddVigourTime()
        {
        }

        //游戏退出
        public void QuitGame()
        {
            OutLog.Important("Application quit called");
            // In the Windows editor or in develop run mode the app quits directly. Everywhere
            // else, quitting goes through SDKManager.SDKBeforeQuitGame instead of
            // Application.Quit.
            if(Application.platform == RuntimePlatform.WindowsEditor || AppStart.RunMode == AppStart.RunDevelop)
            {
                Application.Quit();
            }
            else
            {
                SDKManager.SDKBeforeQuitGame();
            }
        }

        //游戏退出
        public void ForceQuitGame()
        {
            OutLog.Important("Application force quit called");
             // Quits without the SDK step used by QuitGame. It is the path for a refused mandatory
             // update, a network error and cheat detection.
             Application.Quit();
        }

        public void ReceiveTalkText(string text)
        {
        }

        public void PlayEndTalk(string text)
        {
        }
        public void ReceiveSpeechInitError(string text)
        {
        }
        /***
         * 返回方法是否支持
         **/
        public void ReceiveFuncSupport(string text)
        {
            OutLog.Important("ReceiveFuncSupport:" + text);
            // Payload is "code=flag". For example, "3=1" sets isSurportShowBBS to true and "3=0"
            // sets it to false. Any flag other than exactly "1" counts as unsupported, and codes
            // outside 1 to 8 change nothing. A non-integer code, or a payload without '=', throws.
            string[] strs = text.Split('=');
            int type = int.Parse(strs[0]);
            bool isSupported = strs[1] == "1";
            switch(type)
            {
                case 1:
                    SDKConst.isSurportHideFloatBar = isSupported;
                    break;
                case 2:
                    SDKConst.isSurportLogout = isSupported;
                    break;
                case 3:
                    SDKConst.isSurportShowBBS = isSupported;
                    break;
                case 4:
                    SDKConst.isSurportShowFloatBar = isSupported;
                    break;
                case 5:
                    SDKConst.isSurportShowGameCenter = isSupported;
                    break;
                case 6:
                    SDKConst.isSurportPlatformExitDialog = isSupported;
                    break;
                case 7:
                    SDKConst.isSurportShowUserCenter = isSupported;
                    break;
                case 8:
                    SDKConst.isSurportSwitchUser = isSupported;
                    break;
            }
        }
        //设备挂起和销毁会调用
        public void ReceiveOnPause(string text)
        {
            OutLog.Important("ReceiveOnPause");
            PhoneUtil.isInBackground = true;
            // Stores the real time of going to the background so ReceiveOnResume can measure the
            // absence. realtimeSinceStartup is not affected by Time.timeScale.
            World.pauseTime = Time.realtimeSinceStartup;
        }
        //游戏返回时调用
        public void ReceiveOnResume(string text)
        {
            PhoneUtil.isInBackground = false;
            World.backTime = Time.realtimeSinceStartup;
            // Example: pausing at 100 s and resuming at 2000 s gives 1900, which is over 1800 and
            // forces a full re-login. An absence of 400 s only triggers a reconnect attempt, and
            // anything up to 300 s does nothing.
            float backgroundSeconds = World.backTime - World.pauseTime;
            OutLog.Important("ReceiveOnResume:time=" + CommonUtils.GetTimeForHMS((int)backgroundSeconds));
            if (backgroundSeconds > 1800)
            {
                // After more than 1800 seconds the socket is closed and the player is sent back to
                // login, rather than trying to reconnect.
                World.socket.Close(false);
                Singleton<LoginControl>.Instance.LoginAgain();
            }
            else if (backgroundSeconds > 300)
            {
                EventDispatcher.TriggerEvent(NetEvent.NetTryReconnect);
            }
        }
        public void Batterychanged(string text)
        {
            // The level must parse as an integer and is clamped to 0..100, so "-5" shows 0 and
            // "120" shows 100. Non-numeric text throws.
            int battery = int.Parse(text);
            battery = Mathf.Max(0,battery);
            battery = Mathf.Min(100, battery);
            Singleton<MainView>.Instance.UpdateBattery(battery);
        }
        
        //在线时长到达，做退出操作
        public void ReceiveQuitGame(string text)
        {
            Application.Quit();
        }
        public void ReceiveDeviceID(string str)
        {
            OutLog.Important("game start:ReceiveDeviceID="+str);
            // Each of these handlers stores one device detail in PhoneUtil and overwrites any
            // earlier value. The device id, brand and model are also written by FnSdkInitSuccess.
            PhoneUtil.deviceID = str;
        }
        public void ReceiveOperator(string str)
        {
            OutLog.Important("game start:ReceiveOperator="+str);
            PhoneUtil.mno = str;
        }
        public void ReceiveNetWorkType(string str)
        {
            OutLog.Important("game start:ReceiveNetWorkType="+str);
            PhoneUtil.nm = str;
        }
        public void ReceiveWeithAndHeight(string str)
        {
            OutLog.Important("game start:ReceiveWeithAndHeight="+str);
            PhoneUtil.screen = str;
        }
        public void ReceiveOSVersion(string str)
        {
            OutLog.Important("game start:ReceiveOSVersion="+str);
            PhoneUtil.os_version = str;
        }
        public void ReceiveOSName(string str)
        {
            OutLog.Important("game start:ReceiveOSName="+str);
            PhoneUtil.os = str;
        }
        public void ReceivePhoneBrand(string str)
        {
            OutLog.Important("game start:ReceivePhoneBrand="+str);
            PhoneUtil.phoneBrand = str;
        }
        public void ReceivePhoneType(string str)
        {
            OutLog.Important("game start:ReceivePhoneType="+str);
            PhoneUtil.phoneType = str;
        }

        public void ReceiveProcessInfo(string str)
        {
            // Keeps the raw text before it is lowercased for parsing.
            PhoneUtil.processInfo = str;

            bool isHaveCheatTool = false;
            string cheatToolProcess = string.Empty;
            // Lowercasing makes matching case-insensitive. Each line is split on '|'. Lines with
            // fewer than two parts, or whose first field is not "0", are skipped. The second field
            // is checked with TCheatTool.CheckIsCheatTool. Scanning stops at the first line that
            // contains "splitline".
            str = str.ToLower();//全部转换为小写
            string[] processArr = str.Split('\n');
            string[] checkTmpArr;
            string key;
            TCheatTool tmpValue;
            System.Text.StringBuilder sbWarnMsg = new System.Text.StringBuilder();
            foreach (string item in processArr)
            {
                if (item.IndexOf("splitline") > -1) // 快速遍历
                { break; }

                checkTmpArr = item.Split('|');
                if (checkTmpArr == null || checkTmpArr.Length < 2)
                { continue; }

                //0：用户程序 1：服务
                if(checkTmpArr[0] != "0")
                { continue; }

                key = checkTmpArr[1]; // 用包名来验证

                tmpValue = TCheatTool.CheckIsCheatTool(key);
                if (tmpValue != null)
                {
                    isHaveCheatTool = true;
                    sbWarnMsg.AppendFormat("{0}（{1}）\n", tmpValue.name, item);
                }
            }

            if (isHaveCheatTool)
            {
                int openCheakCount = 0;
                // Keeps a per-account count in PlayerPrefs under "OpenCheakCount=" plus the
                // platform account. A missing or empty value counts as 0, so the first detection
                // stores "1".
                string checkCountKey = string.Format("OpenCheakCount={0}", Singleton<LoginModel>.Instance.platformAccount);
                string ckCount = PlayerPrefs.GetString(checkCountKey);
                if (ckCount != null && !ckCount.Equals(string.Empty))
                {
                    openCheakCount = int.Parse(ckCount);
                }

                openCheakCount++;
                PlayerPrefs.SetString(checkCountKey, openCheakCount.ToString());
                Debug.LogError("检测到玩家开启作弊软件（累计" + openCheakCount + "次）：\n" + sbWarnMsg.ToString());

                string cwmsg = "检测到作弊软件运行，您的账号已被列入黑名单，请卸载相关软件后再重新登录";

                // After the matches are logged, a dialog is shown whose only button quits the
                // game.
                Singleton<ConfirmView>.Instance.ShowSure(cwmsg, ConfirmBtnType.Sure, () => ForceQuitGame());
            }
        }
    }
}
