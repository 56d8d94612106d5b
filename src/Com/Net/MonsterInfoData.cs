using System.IO;

namespace Com.Net
{
    /// <summary>
    /// Body of message 1332 (thorn, light point or spore). ucTypeType holds an EntityType value;
    /// for a spore idOwner is its config id. Positions and weight are in hundredths.
    /// </summary>
    public class MonsterInfoData
    {
        public uint id;
        public uint idOwner;
        public byte ucTypeType;
        public ushort usPosX;
        public ushort usPosY;
        public ushort usDir;
        public uint weight;

        public void MatchNetData(INetData data)
        {
            MemoryStream stream = data.GetMemoryStream();
            id = NetUtils.ReadUInt(stream);
            idOwner = NetUtils.ReadUInt(stream);
            ucTypeType = NetUtils.ReadUByte(stream);
            usPosX = NetUtils.ReadUShort(stream);
            usPosY = NetUtils.ReadUShort(stream);
            usDir = NetUtils.ReadUShort(stream);
            weight = NetUtils.ReadUInt(stream);
        }
    }
}
