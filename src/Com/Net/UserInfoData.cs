using System.IO;

namespace Com.Net
{
    /// <summary>
    /// Body of message 1330: the player's own user (World.myself). Weight is in hundredths, like
    /// the other weights the server sends.
    /// </summary>
    public class UserInfoData
    {
        public uint idUser;
        public string name;
        public uint dwBaseLook;
        public uint dwWeight;

        public void MatchNetData(INetData data)
        {
            MemoryStream stream = data.GetMemoryStream();
            idUser = NetUtils.ReadUInt(stream);
            name = NetUtils.ReadString(stream, NetUtils.MAX_NAMESIZE);
            dwBaseLook = NetUtils.ReadUInt(stream);
            dwWeight = NetUtils.ReadUInt(stream);
        }
    }
}
