/*
 * Sends the game-server login as four uints in the order account id, data, server id and version,
 * logs it and sends it as MSG_CONNECT; the field order must match what the server reads.
 */
using UnityEngine;
using System.IO;

namespace Com.Net
{
    class MsgConnect
    {
        public static void Send_Connect(uint cs_idAccount,uint cs_dwData,uint cs_serverId, uint cs_version)
        {
            MemoryStream stream = new MemoryStream();
            NetUtils.WriteUInt(stream, cs_idAccount);
            NetUtils.WriteUInt(stream, cs_dwData);
            NetUtils.WriteUInt(stream, cs_serverId);
            NetUtils.WriteUInt(stream, cs_version);

            OutLog.Important("Send Game Login idAccount = " + cs_idAccount + " Data = " + cs_dwData);

            NetUtils.Send(stream, NetworkDef.MSG_CONNECT);
        }
    }
}
