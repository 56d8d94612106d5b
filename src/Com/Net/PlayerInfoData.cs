using System.IO;

namespace Com.Net
{
    /// <summary>
    /// Body of message 1331: one player ball. idOwner is the user it belongs to; positions and
    /// weight are in hundredths, usDir in degrees.
    /// </summary>
    public class PlayerInfoData
    {
        public uint idRole;
        public uint idOwner;
        public uint dwEffect;
        public string name;
        public ushort usPosX;
        public ushort usPosY;
        public uint dwWeight;
        public uint dwBaseLook;
        public ushort usDir;

        public void MatchNetData(INetData data)
        {
            MemoryStream stream = data.GetMemoryStream();
            idRole = NetUtils.ReadUInt(stream);
            idOwner = NetUtils.ReadUInt(stream);
            dwEffect = NetUtils.ReadUInt(stream);
            name = NetUtils.ReadString(stream, NetUtils.MAX_NAMESIZE);
            usPosX = NetUtils.ReadUShort(stream);
            usPosY = NetUtils.ReadUShort(stream);
            dwWeight = NetUtils.ReadUInt(stream);
            dwBaseLook = NetUtils.ReadUInt(stream);
            usDir = NetUtils.ReadUShort(stream);
        }
    }
}
