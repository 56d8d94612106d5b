/*
 * Dispatches the in-game leaderboard message after reading its header of type, count and a
 * reserved ushort. The rest of the stream goes to MainView, which reads the records itself: the
 * player's own entry, the full list sent first, appended players or changed players.
 */
using UnityEngine;
using System.IO;

namespace Com.Net
{
    class MsgGameOrder
    {
        public static void Get_MsgGameOrder(INetData data)
        {
            MemoryStream stream = data.GetMemoryStream();

            byte ucType = NetUtils.ReadUByte(stream);            
            byte ucCount = NetUtils.ReadUByte(stream);
            NetUtils.ReadUShort(stream);//reserve

            switch(ucType)
            {
                case (int)GAMEORDERTYPE.GAMEORDER_MYORDER://己方属性                   
                    // The own-entry update needs at least one record, so a message with a count of
                    // zero is dropped.
                    if (ucCount < 1)
                        return;
                    
                    MainView.Instance.UpdateRankData_my(stream);
                    
                    break;
                case (int)GAMEORDERTYPE.GAMEORDER_LIST://第一次下发
                    MainView.Instance.UpdateRankData_list(ucCount,stream);
                    break;
                case (int)GAMEORDERTYPE.GAMEORDER_APPEND://新增玩家
                    MainView.Instance.UpdateRankData_append(ucCount, stream);
                    break;
                case (int)GAMEORDERTYPE.GAMEORDER_CHANGE://变更玩家
                    MainView.Instance.UpdateRankData_change(ucCount, stream);
                    break;
            }
        }
    }
}
