using System.IO;

namespace Com.Net
{
    /// <summary>
    /// Body of message 1321 (map info): the map to load.
    /// </summary>
    public class MapInfoData
    {
        public uint idMap;

        public void MatchNetData(INetData data)
        {
            MemoryStream stream = data.GetMemoryStream();
            idMap = NetUtils.ReadUInt(stream);
        }
    }
}
