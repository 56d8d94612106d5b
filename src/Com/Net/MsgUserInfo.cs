namespace Com.Net
{
    class MsgUserInfo
    {
        /// <summary>The player's own user (1330); its id tells SceneManager which balls are ours.</summary>
        public static void Get_MsgUserInfo(INetData data)
        {
            UserInfoData info = new UserInfoData();
            info.MatchNetData(data);
            LoginModel.Instance.userInfoData = info;

            World.myself.id = info.idUser;
            World.myself.name = info.name;
            World.myself.baseLook = info.dwBaseLook;
            World.myself.weight = info.dwWeight / 100;
            World.myself.UpdateMass();
        }
    }
}
