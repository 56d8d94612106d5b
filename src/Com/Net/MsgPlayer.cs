/*
 * Parses a player message and adds that player to the scene as an entity.
 */
namespace Com.Net
{
    class MsgPlayer
    {
        public static void Get_MsgPlayer(INetData data)
        {
            PlayerInfoData player = new PlayerInfoData();
            player.MatchNetData(data);
            SceneManager.Instance.EntityAdd(player);
        }
    }
}
