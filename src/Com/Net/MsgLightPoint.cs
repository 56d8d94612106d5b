/*
 * Adds food points sent by the server to the scene. After a header of a count byte, an unused byte
 * and a reserved ushort, each 8-byte record holds a uint id and ushort x and y positions. The
 * positions are stored unscaled in a new MonsterInfoData for each point, which is passed to
 * SceneManager.EntityAdd.
 */
using UnityEngine;
using System.IO;

namespace Com.Net
{
    class MsgLightPoint
    {
        public const int MAX_LIST_POINT_NUM = 100;

        public static void Get_MsgLightList(INetData data)
        {
            MemoryStream stream = data.GetMemoryStream();

            byte ucCount = NetUtils.ReadUByte(stream);//过度保护
            NetUtils.ReadUByte(stream);
            NetUtils.ReadUShort(stream);

            uint ucID;            
            ushort usX;
            ushort usY;
            MonsterInfoData monster = null;

            for (int i = 0; i < ucCount; ++i)
            {
                ucID = NetUtils.ReadUInt(stream);
                usX = NetUtils.ReadUShort(stream);
                usY = NetUtils.ReadUShort(stream);
                monster = new MonsterInfoData();
                monster.id = ucID;
                monster.usPosX = usX;
                monster.usPosY = usY;
                monster.ucTypeType = (byte)Com.Core.EntityType.Light;
                // Food points use a fixed weight of 100 and the light entity type.
                monster.weight = 100;
                SceneManager.Instance.EntityAdd(monster);
            }
        }
    }
}
