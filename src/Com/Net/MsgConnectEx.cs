/*
 * Handles the account server's answer to a login. The reply is kept in World.connectExData and the
 * current socket is closed in every case. An account id of zero means failure, and szInfo then
 * holds the reason; otherwise szInfo and dwPort give the game server address that the socket
 * connects to next.
 */
using UnityEngine;

namespace Com.Net
{
    class MsgConnectEx
    {
        public static void Get_MsgConnectEx(INetData data)
        {
            ConnectExData connecData = new ConnectExData();
            connecData.MatchNetData(data);
            World.connectExData = connecData;
            World.socket.Close();
            if (connecData.idAccount <= 0)
            {
                World.DebugInfo("Account Fail: " + connecData.szInfo);

                // An authentication id of 2 restarts the login flow and reports a failed SDK login
                // to the loading view.
                if (connecData.dwAuthenID == 2)
                {
                    LoginControl.Instance.LoginAgain();
                    LoadingView.Instance.SdkLoginStats(false);
                }

                //登陆参数为空，创建一个临时账户
                if (string.IsNullOrEmpty(PlayerPrefs.GetString(LoginView.Instance.GetUserAccountKey())))
                {
                    // When no account is stored, a guest account with a fresh 32-character random
                    // password is created and saved in PlayerPrefs.
                    LoginModel.Instance.userAccount = "guest";
                    LoginModel.Instance.userAccountPW = MsgAccount.Get_RandomString();
                    PlayerPrefs.SetString(LoginView.Instance.GetUserAccountKey(), LoginModel.Instance.userAccount);
                    PlayerPrefs.SetString(LoginView.Instance.GetUserAccountPWKey(), LoginModel.Instance.userAccountPW);
                }
            }
            else
            {
                World.DebugInfo("Account Succ");
                World.AccountLoginState = AccountLoginState.CONNECTING;

                OutLog.Important("Start Connect Game Server");

                // Only the account name is saved on success, and the CONNECTING state is set
                // before the game server connect starts.
                PlayerPrefs.SetString(LoginView.Instance.GetUserAccountKey(), connecData.szAccount.ToString());

                World.socket.StartConnect(connecData.szInfo, (int)connecData.dwPort);
            }
        }
    }
}
