using System.IO;

namespace Com.Net
{
    /// <summary>
    /// Body of message 1003, the account server's answer: the account id (0 = refused) and the
    /// game server to connect to next.
    /// </summary>
    public class ConnectExData
    {
        public uint idAccount;
        public uint dwAuthenID;
        // Game server address on success, the reason on failure.
        public string szInfo;
        public uint dwPort;
        public string szAccount;

        public void MatchNetData(INetData data)
        {
            MemoryStream stream = data.GetMemoryStream();
            idAccount = NetUtils.ReadUInt(stream);
            dwAuthenID = NetUtils.ReadUInt(stream);
            szInfo = NetUtils.ReadString(stream, NetUtils.MAX_NAMESIZE);
            dwPort = NetUtils.ReadUInt(stream);
            szAccount = NetUtils.ReadString(stream, NetUtils.MAX_NAMESIZE);
        }
    }
}
