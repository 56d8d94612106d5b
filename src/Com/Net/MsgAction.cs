/*
 * Decodes MSG_ACTION packets from the server and sends the player's own actions. Get_MsgAction
 * fills an ActionData from the packet and switches on its action code. Leaving or disappearing
 * entities are removed from the scene, knockback moves an entity, game over clears the players and
 * refreshes the rank view, and the remaining handled codes play sound effects. The Send methods
 * build fixed-size action records and pass them to NetUtils.Send.
 */
using UnityEngine;
using System.IO;

namespace Com.Net
{
    class MsgAction
    {
        public static void Get_MsgAction(INetData data) {
            ActionData act = new ActionData();
            act.MatchNetData(data);

            // Action codes without a case here, and actionEnterMap, are read and otherwise
            // ignored.
            switch (act.usAction)
            {
                case (int)Action_Type.actionEnterMap:
                    break;
                case (int)Action_Type.actionLeaveMap:
                    SceneManager.Instance.EntityLeave(act.idUser);
                    break;
                case (int)Action_Type.actionKickBack:
                    // Server positions arrive in hundredths of a unit, so 1250 becomes 12.5; the
                    // direction byte is doubled before it is passed on.
                    SceneManager.Instance.EntityKickBack(act.idUser, new Vector3(act.usPosX / 100f, act.usPosY / 100f, 0), act.ucDir * 2);
                    break;
                case (int)Action_Type.actionDisappear:
                    SceneManager.Instance.EntityLeave(act.idUser);
                    break;
                case (int)Action_Type.actionGameOver://区排行榜推送
                    // Game over removes every player, closes the settings and relive windows, then
                    // stores the rank sent in dwData and redraws the player's own rank.
                    SceneManager.Instance.RemoveAllPlayer();
                    SettingView.Instance.CloseView();
                    ReliveView.Instance.CloseView();
                    RankModel.Instance.myRankVo.rank = act.dwData;
                    RankView.Instance.UpdateMyRank();
                    break;
                case (int)Action_Type.actionBeKill:
                    SoundManager.PlaySound(240000);//主角合并
                    break;
                case (int)Action_Type.actionKill:
                    // A kill where user and target share an id plays a different sound from a kill
                    // between two entities.
                    if (act.idUser == act.idTarget)
                    {
                        SoundManager.PlaySound(240013);//主角吐孢
                    }
                    else
                    {
                        SoundManager.PlaySound(240001);//主角吃孢子
                    }
                    
                    break;
                case (int)Action_Type.actionExplode:
                    SoundManager.PlaySound(240001);//panic
                    break;
                case (int)Action_Type.actionSplit:
                    SoundManager.PlaySound(240002);//主角分裂
                    break;
                case (int)Action_Type.actionSpit:
                    SoundManager.PlaySound(240003);//主角吐毒
                    break;
                default:

                    break;
            }
                
        }

        /// <summary>
        /// Split, spit, reborn and quit share one 16-byte layout: three zero uints, the action code
        /// as a ushort and a zero ushort.
        /// </summary>
        public static void Send_ActionSplit()
        {
            MemoryStream stream = new MemoryStream();

            NetUtils.WriteUInt(stream, 0);
            NetUtils.WriteUInt(stream, 0);
            NetUtils.WriteUInt(stream, 0);
            NetUtils.WriteUShort(stream, (ushort)Action_Type.actionSplit);
            NetUtils.WriteUShort(stream, 0);

            NetUtils.Send(stream, NetworkDef.MSG_ACTION);
        }

        public static void Send_ActionSpit()
        {
            MemoryStream stream = new MemoryStream();

            NetUtils.WriteUInt(stream, 0);
            NetUtils.WriteUInt(stream, 0);
            NetUtils.WriteUInt(stream, 0);
            NetUtils.WriteUShort(stream, (ushort)Action_Type.actionSpit);
            NetUtils.WriteUShort(stream, 0);

            NetUtils.Send(stream, NetworkDef.MSG_ACTION);
        }

        public static void Send_Reborn()
        {
            MemoryStream stream = new MemoryStream();

            NetUtils.WriteUInt(stream, 0);
            NetUtils.WriteUInt(stream, 0);
            NetUtils.WriteUInt(stream, 0);
            NetUtils.WriteUShort(stream, (ushort)Action_Type.actionReborn);
            NetUtils.WriteUShort(stream, 0);

            NetUtils.Send(stream, NetworkDef.MSG_ACTION);
        }

        public static void Send_QuitGame()
        {
            MemoryStream stream = new MemoryStream();

            NetUtils.WriteUInt(stream, 0);
            NetUtils.WriteUInt(stream, 0);
            NetUtils.WriteUInt(stream, 0);
            NetUtils.WriteUShort(stream, (ushort)Action_Type.actionQuitGame);
            NetUtils.WriteUShort(stream, 0);

            NetUtils.Send(stream, NetworkDef.MSG_ACTION);
        }

        /// <summary>
        /// Entering and leaving the map use a shorter 8-byte layout that starts with the player's
        /// own id from World.myself instead of three zero uints.
        /// </summary>
        public static void Send_EnterMap()
        {
            MemoryStream stream = new MemoryStream();

            NetUtils.WriteUInt(stream, World.myself.id);
            NetUtils.WriteUShort(stream, (ushort)Action_Type.actionEnterMap);
            NetUtils.WriteUShort(stream, 0);

            NetUtils.Send(stream, NetworkDef.MSG_ACTION);
        }

        public static void Send_LeaveMap()
        {
            MemoryStream stream = new MemoryStream();

            NetUtils.WriteUInt(stream, World.myself.id);
            NetUtils.WriteUShort(stream, (ushort)Action_Type.actionLeaveMap);
            NetUtils.WriteUShort(stream, 0);

            NetUtils.Send(stream, NetworkDef.MSG_ACTION);
        }
    }
}
