/*
 * Sends query requests: each public method picks a query type, and Send writes and sends the
 * message body.
 */
using System.IO;

namespace Com.Net
{
    class MsgQuery
    {
        public const int QUERY_BEST = 1;            // answered by 1121
        public const int QUERY_MAP_LEFT_TIME = 2;   // answered by 1322

        public static void Send_QueryBest()
        {
            Send(QUERY_BEST);
        }

        public static void Send_QueryMapLeftTime()
        {
            Send(QUERY_MAP_LEFT_TIME);
        }

        private static void Send(int type)
        {
            MemoryStream stream = new MemoryStream();
            // The body is the type byte, then a zero byte and a zero ushort: four bytes.
            NetUtils.WriteUByte(stream, (byte)type);
            NetUtils.WriteUByte(stream, 0);
            NetUtils.WriteUShort(stream, 0);
            NetUtils.Send(stream, NetworkDef.MSG_QUERY);
        }
    }
}
