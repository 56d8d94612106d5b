/*
 * Decodes a monster message into MonsterInfoData and adds that entity to the scene through
 * SceneManager.
 */
using UnityEngine;

namespace Com.Net
{
    class MsgMonster
    {
        public static void Get_MsgMonster(INetData data)
        {
            MonsterInfoData monsterInfo = new MonsterInfoData();
            monsterInfo.MatchNetData(data);
            SceneManager.Instance.EntityAdd(monsterInfo);
        }
    }
}
