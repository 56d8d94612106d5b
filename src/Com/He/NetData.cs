using System;
using System.IO;
using Com.Net;

namespace Com.He
{
    /// <summary>
    /// One received message: body = [i16 cmd][payload]. The stream wraps the body from index 0 and
    /// starts after the cmd, as NetUtils reads GetBuffer()[Position].
    /// </summary>
    public class NetData : INetData
    {
        private readonly MemoryStream stream;

        public bool isHandled { get; set; }

        public int cmd { get; private set; }

        public NetData(byte[] body)
        {
            stream = new MemoryStream(body, 0, body.Length, false, true);
            cmd = NetUtils.Byte2Int16(body, 0);
            stream.Position = 2;
        }

        public MemoryStream GetMemoryStream()
        {
            return stream;
        }

        /// <summary>TCP: [u16 size counting itself][i16 cmd][payload].</summary>
        public static byte[] Encode(MemoryStream msdata, short cmd)
        {
            int len = (int)msdata.Length;
            byte[] data = new byte[4 + len];
            BitConverter.GetBytes((ushort)(4 + len)).CopyTo(data, 0);
            BitConverter.GetBytes(cmd).CopyTo(data, 2);
            Array.Copy(msdata.GetBuffer(), 0, data, 4, len);
            return data;
        }

        /// <summary>UDP: [u32 sequence][u32 reserved][u16 size counting itself][i16 cmd][payload].</summary>
        public static byte[] EncodeUDP(MemoryStream msdata, short cmd, uint sequence)
        {
            byte[] packet = Encode(msdata, cmd);
            byte[] data = new byte[NetUDPDef.UDP_PACKET_HEAD_SIZE + packet.Length];
            BitConverter.GetBytes(sequence).CopyTo(data, 0);
            packet.CopyTo(data, NetUDPDef.UDP_PACKET_HEAD_SIZE);
            return data;
        }
    }
}
