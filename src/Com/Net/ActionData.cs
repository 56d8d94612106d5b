using System.IO;

namespace Com.Net
{
    /// <summary>
    /// Body of message 1306 (action) as the server sends it; read in wire order.
    /// </summary>
    public class ActionData
    {
        public uint idUser;
        public uint idTarget;
        // The game-over action (20) carries the player's rank here.
        public uint dwData;
        public ushort usAction;
        public ushort usPosX;
        public ushort usPosY;
        public byte ucDir;

        public void MatchNetData(INetData data)
        {
            MemoryStream stream = data.GetMemoryStream();
            idUser = NetUtils.ReadUInt(stream);
            idTarget = NetUtils.ReadUInt(stream);
            dwData = NetUtils.ReadUInt(stream);
            usAction = NetUtils.ReadUShort(stream);
            usPosX = NetUtils.ReadUShort(stream);
            usPosY = NetUtils.ReadUShort(stream);
            ucDir = NetUtils.ReadUByte(stream);
        }
    }
}
