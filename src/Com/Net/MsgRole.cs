using System.IO;

namespace Com.Net
{
    class MsgRole
    {
        /// <summary>Selects the role by index and enters the game under the given name (1111).</summary>
        public static void Send_SlectRoleIdx(int idx, string name)
        {
            MemoryStream stream = new MemoryStream();
            NetUtils.WriteUShort(stream, (ushort)Role_Action.ROLE_SELECT_IDX);
            NetUtils.WriteUShort(stream, (ushort)idx);
            NetUtils.WriteString(stream, name, NetUtils.MAX_NAMESIZE);
            NetUtils.Send(stream, NetworkDef.MSG_ROLE);
        }
    }
}
