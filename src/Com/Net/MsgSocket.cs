/*
 * Registers the client's UDP channel with the game server. The TCP reply gives a registration id
 * and a UDP port: the id is stored in World.main.regsock, UDP is opened to the same server
 * address, and RegisterSocket is invoked on World.main every 0.3 seconds. When the server's UDP
 * reply arrives, regsock is cleared and the repeating call stops.
 */
using UnityEngine;
using System.IO;

namespace Com.Net
{
    class MsgSocket
    {
        protected static int regsock = 0;

        public static void Get_MsgSocket(INetData data) // 游戏服务器返回注册信息
        {
            MemoryStream stream = data.GetMemoryStream();

            int sock = NetUtils.ReadInt(stream);
            int port = NetUtils.ReadInt(stream);

            World.main.regsock = sock;

            World.socket.ConnectUDP(World.socket.ip, port);

            World.main.regsock = sock;

            World.main.InvokeRepeating("RegisterSocket", 0.3f, 0.3f);
        }

        public static void Get_MsgSocket_UDP(INetData data) // UDP协议已收到，停止发注册信息
        {
            MemoryStream stream = data.GetMemoryStream();

            int sock = NetUtils.ReadInt(stream);

            int port = NetUtils.ReadInt(stream);

            OutLog.Important("UDP recv MsgSocket，注册成功");
            World.main.regsock = 0;
            World.main.CancelInvoke("RegisterSocket");
        }

        /// <summary>
        /// Writes the registration id followed by a zero int and sends them over UDP.
        /// </summary>
        public static void Send_MsgSocket_UDP(int sock)
        {
            MemoryStream stream = new MemoryStream();

            NetUtils.WriteInt(stream, sock);
            NetUtils.WriteInt(stream, 0);

            NetUtils.SendUDP(stream, NetUDPDef.INNERMSG_SOCKET);
        }
    }
}
