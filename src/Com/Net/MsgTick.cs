/*
 * Builds the heartbeat from three uints, written in the order idUser, dwData, dwTime and sent as
 * MSG_TICK, and hands the answer to LoginModel.
 */
using System.IO;

namespace Com.Net
{
    class MsgTick
    {
        /// <summary>The heartbeat answer (1309) ends the wait that LoginModel measures.</summary>
        public static void Get_MsgTick(INetData data)
        {
            LoginModel.Instance.ReceHeartbeat();
        }

        public static void Send_Tick(uint idUser, uint dwData, uint dwTime)
        {
            MemoryStream stream = new MemoryStream();
            NetUtils.WriteUInt(stream, idUser);
            NetUtils.WriteUInt(stream, dwData);
            NetUtils.WriteUInt(stream, dwTime);
            NetUtils.Send(stream, NetworkDef.MSG_TICK);
        }
    }
}
