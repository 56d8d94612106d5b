using System.IO;

namespace Com.Net
{
    class MsgRoleInfo
    {
        /// <summary>
        /// Role data (1112), the answer to the game connect: the login is ready. A start clicked
        /// while connecting goes on now; otherwise the waiting view closes.
        /// </summary>
        public static void Get_MsgRole(INetData data)
        {
            MemoryStream stream = data.GetMemoryStream();
            uint idRole = NetUtils.ReadUInt(stream);
            string name = NetUtils.ReadString(stream, NetUtils.MAX_NAMESIZE);

            LoginView.Instance.UpdateUserName(name);
            if (LoginModel.Instance.WaitingLogin)
            {
                LoginView.Instance.QuickLogin();
            }
            else
            {
                // Deferred by the same 30 ms as LoginView.ReconnectServer defers opening it: on a
                // fast link the role data can come first, and an earlier close would leave it open.
                TimerHeap.AddTimer(30, 0, () => WaitingView.Instance.CloseView());
            }
        }
    }
}
