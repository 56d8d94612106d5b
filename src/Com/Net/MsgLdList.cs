/*
 * Reads and writes id-list messages, whose header is a type byte, a count byte and a reserved
 * ushort, followed by count uint ids. Incoming lists of the role-disappear type remove each id
 * from the scene. The two senders report a batch of kills, with the killer or thorn id placed
 * before the victims.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

namespace Com.Net
{
    class MsgLdList
    {
        public const int MAX_LIST_ID_NUM = 200;

        public static void Get_MsgIdList(INetData data)
        {
            MemoryStream stream = data.GetMemoryStream();

            byte ucType = NetUtils.ReadUByte(stream);
            byte ucCount = NetUtils.ReadUByte(stream);
            NetUtils.ReadUShort(stream);
            for (int i = 0; i < ucCount; ++i)
            {
                // Ids are read only for the disappear type, so for other types the loop reads
                // nothing.
                if (ucType == (int)IDLISTTYPE.IDLISTTYPE_ROLE_DISAPPEAR)
                {
                    SceneManager.Instance.EntityLeave(NetUtils.ReadUInt(stream));
                }
            }
        }

        public static void Send_BatchKill(uint idUser, List<uint> ids)
        {
            MemoryStream stream = new MemoryStream();

            NetUtils.WriteUByte(stream, (byte)IDLISTTYPE.IDLISTTYPE_BATCH_KILL);
            // The count includes the leading id, so three victims give a count of 4; because it is
            // cast to a byte, it equals the true total only while ids holds at most 254 entries.
            NetUtils.WriteUByte(stream, (byte)(ids.Count + 1));
            NetUtils.WriteUShort(stream, 0);

            NetUtils.WriteUInt(stream, idUser);

            for (int i = 0; i < ids.Count; ++i)
            {
                NetUtils.WriteUInt(stream, ids[i]);
            }

            NetUtils.Send(stream, NetworkDef.MSG_ID_LIST);
        }

        public static void Send_ThornsBatchKill(uint idThorn, List<uint> ids)
        {
            MemoryStream stream = new MemoryStream();

            NetUtils.WriteUByte(stream, (byte)IDLISTTYPE.IDLISTTYPE_THORNS_BATCH_KILL);
            NetUtils.WriteUByte(stream, (byte)(ids.Count + 1));
            NetUtils.WriteUShort(stream, 0);

            NetUtils.WriteUInt(stream, idThorn);

            for (int i = 0; i < ids.Count; ++i)
            {
                NetUtils.WriteUInt(stream, ids[i]);
            }

            NetUtils.Send(stream, NetworkDef.MSG_ID_LIST);
        }
    }
}
