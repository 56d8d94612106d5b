using UnityEngine;
using System.IO;

namespace Com.Net
{
    class MsgAction
    {
        public static void Get_MsgAction(INetData data) {
            ActionData act = new ActionData();
            act.MatchNetData(data);

            // Action codes come from the server; unknown codes are ignored.
            switch (act.usAction)
            {
                case 1:
                    break;
                case 2:
                    SceneManager.Instance.EntityLeave(act.idUser);
                    break;
                case 3:
                    // Positions arrive in hundredths of a unit; the direction byte is doubled.
                    SceneManager.Instance.EntityKickBack(act.idUser, new Vector3(act.usPosX / 100f, act.usPosY / 100f, 0), act.ucDir * 2);
                    break;
                case 4:
                    SceneManager.Instance.EntityLeave(act.idUser);
                    break;
                case 20://区排行榜推送
                    // Rank push: clears the scene and closes the setting and relive views before
                    // showing the player's rank.
                    SceneManager.Instance.RemoveAllPlayer();
                    SettingView.Instance.CloseView();
                    ReliveView.Instance.CloseView();
                    RankModel.Instance.myRankVo.rank = act.dwData;
                    RankView.Instance.UpdateMyRank();
                    break;
                case 12:
                    SoundManager.PlaySound(240000);//主角合并
                    break;
                case 11:
                    // The same user as source and target means the player spat; otherwise
                    // something was eaten.
                    if (act.idUser == act.idTarget)
                    {
                        SoundManager.PlaySound(240013);//主角吐孢
                    }
                    else
                    {
                        SoundManager.PlaySound(240001);//主角吃孢子
                    }
                    
                    break;
                case 15:
                    SoundManager.PlaySound(240001);//panic
                    break;
                case 13:
                    SoundManager.PlaySound(240002);//主角分裂
                    break;
                case 14:
                    SoundManager.PlaySound(240003);//主角吐毒
                    break;
                default:

                    break;
            }
                
        }

        public static void Send_ActionSplit()
        {
            MemoryStream stream = new MemoryStream();

            // Three zero ids, then the action code and a zero; split, spit, reborn and quit share
            // this layout on message 1306.
            NetUtils.WriteUInt(stream, 0);
            NetUtils.WriteUInt(stream, 0);
            NetUtils.WriteUInt(stream, 0);
            NetUtils.WriteUShort(stream, 13);
            NetUtils.WriteUShort(stream, 0);

            NetUtils.Send(stream, 1306);
        }

        public static void Send_ActionSpit()
        {
            MemoryStream stream = new MemoryStream();

            NetUtils.WriteUInt(stream, 0);
            NetUtils.WriteUInt(stream, 0);
            NetUtils.WriteUInt(stream, 0);
            NetUtils.WriteUShort(stream, 14);
            NetUtils.WriteUShort(stream, 0);

            NetUtils.Send(stream, 1306);
        }

        public static void Send_Reborn()
        {
            MemoryStream stream = new MemoryStream();

            NetUtils.WriteUInt(stream, 0);
            NetUtils.WriteUInt(stream, 0);
            NetUtils.WriteUInt(stream, 0);
            NetUtils.WriteUShort(stream, 21);
            NetUtils.WriteUShort(stream, 0);

            NetUtils.Send(stream, 1306);
        }

        public static void Send_QuitGame()
        {
            MemoryStream stream = new MemoryStream();

            NetUtils.WriteUInt(stream, 0);
            NetUtils.WriteUInt(stream, 0);
            NetUtils.WriteUInt(stream, 0);
            NetUtils.WriteUShort(stream, 22);
            NetUtils.WriteUShort(stream, 0);

            NetUtils.Send(stream, 1306);
        }

        public static void Send_EnterMap()
        {
            MemoryStream stream = new MemoryStream();

            // Enter and leave send only the player's id, without the three-id prefix used by the
            // other actions.
            NetUtils.WriteUInt(stream, World.myself.id);
            NetUtils.WriteUShort(stream, 1);
            NetUtils.WriteUShort(stream, 0);

            NetUtils.Send(stream, 1306);
        }

        public static void Send_LeaveMap()
        {
            MemoryStream stream = new MemoryStream();

            NetUtils.WriteUInt(stream, World.myself.id);
            NetUtils.WriteUShort(stream, 2);
            NetUtils.WriteUShort(stream, 0);

            NetUtils.Send(stream, 1306);
        }
    }
}
