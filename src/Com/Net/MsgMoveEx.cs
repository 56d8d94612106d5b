/*
 * Applies server movement updates. After a header of a count byte, an unused byte and a reserved
 * ushort, each 20-byte record gives an entity id, move mode, speed, server speed, direction,
 * target position and source position. Each record is passed on to SceneManager.EntityMoveByCheck.
 */
using UnityEngine;
using System.IO;

namespace Com.Net
{
    class MsgMoveEx
    {
        public static void Get_MsgMoveEx(INetData data)
        {
            MemoryStream stream = data.GetMemoryStream();

            byte ucCount = NetUtils.ReadUByte(stream);//过度保护,现在的move协议有时会发来两个id
            NetUtils.ReadUByte(stream);
            NetUtils.ReadUShort(stream);
            for (int i = 0; i < ucCount; ++i)
            {
                uint ucID = NetUtils.ReadUInt(stream);
                MOVE_MODE ucMode = (MOVE_MODE)NetUtils.ReadUByte(stream);
                NetUtils.ReadUByte(stream);
                ushort usSpeed = NetUtils.ReadUShort(stream);
                ushort usServerSpeed = NetUtils.ReadUShort(stream);
                ushort usRecvDir = NetUtils.ReadUShort(stream);//save for kickback process

                ushort usTargetX = NetUtils.ReadUShort(stream);//move target position            
                ushort usTargetY = NetUtils.ReadUShort(stream);
                ushort usSourceX = NetUtils.ReadUShort(stream);//server pos, rcv current pos            
                ushort usSourceY = NetUtils.ReadUShort(stream);

                // Positions and speed are sent in hundredths, so a target x of 5000 becomes 50.0;
                // server speed and direction are passed unscaled.
                SceneManager.Instance.EntityMoveByCheck(ucID, 0, new Vector2(usTargetX / 100.0f, usTargetY / 100.0f), new Vector2(usSourceX / 100.0f, usSourceY / 100.0f), usServerSpeed, usRecvDir, ucMode, usSpeed / 100.0f);
            }
        }
    }
}
