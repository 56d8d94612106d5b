/*
 * Reads a typed data array whose header is a type byte, a count byte and a reserved ushort. Only
 * the game-info type is handled: when at least one value is present, its first uint becomes
 * FightModel.endTime and MainView redraws the timer; other types are ignored.
 */
using UnityEngine;
using System.IO;

namespace Com.Net
{
    class MsgDataArray
    {
        public static void Get_MsgDataArray(INetData data)
        {
            MemoryStream stream = data.GetMemoryStream();

            byte ucType = NetUtils.ReadUByte(stream);            
            byte ucCount = NetUtils.ReadUByte(stream);
            NetUtils.ReadUShort(stream);

            switch (ucType)
            {
                case (int)DATAARRAYTYPE.DATAARRAYTYPE_GAME_INFO:
                    if (ucCount >= 1)
                    {
                        uint time = NetUtils.ReadUInt(stream);

						Singleton<FightModel>.Instance.endTime = time;
						Singleton<MainView>.Instance.UpdateTime();
                    }
                    break;
            }
        }
    }
}
