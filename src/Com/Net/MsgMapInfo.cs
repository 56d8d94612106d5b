/*
 * Decodes the map info message into MapInfoData and tells SceneManager to load the map with that
 * id.
 */
using UnityEngine;

namespace Com.Net
{
    class MsgMapInfo
    {
        public static void Get_MsgMapInfo(INetData data)
        {
            MapInfoData mapInfo = new MapInfoData();
            mapInfo.MatchNetData(data);
            World.DebugInfo("Load Map");

            SceneManager.Instance.LoadMap((int)mapInfo.idMap);
        }
    }
}
