using System.IO;

namespace Com.Net
{
    class MsgRoleAtrrib
    {
        /// <summary>
        /// One attribute of a ball (1333). The weight sent for the player's own user id is the
        /// player's total weight.
        /// </summary>
        public static void Get_MsgRoleAttri(INetData data)
        {
            MemoryStream stream = data.GetMemoryStream();
            uint id = NetUtils.ReadUInt(stream);
            AttrType type = (AttrType)NetUtils.ReadUInt(stream);
            uint value1 = NetUtils.ReadUInt(stream);
            uint value2 = NetUtils.ReadUInt(stream);

            SceneManager.Instance.EntityAttrUpdate(id, type, value1, value2);
            if (id == World.myself.id && type == AttrType.Weight)
            {
                World.myself.weight = value1 / 100;
                World.myself.UpdateMass();
            }
        }
    }
}
