/*
 * Reads a server notify message and routes its text by type: a notice goes to the main view, a
 * killer's name to the relive view.
 */
using System.IO;

namespace Com.Net
{
    class MsgNotify
    {
        public const int NOTIFY_NOTICE = 1;     // text = the notice
        public const int NOTIFY_KILLED = 2;     // text = the name of who ate the player

        public static void Get_MsgNotify(INetData data)
        {
            MemoryStream stream = data.GetMemoryStream();
            byte ucType = NetUtils.ReadUByte(stream);
            // These two reads only move the stream past the fields before the text.
            NetUtils.ReadUByte(stream);
            NetUtils.ReadUShort(stream);
            string text = NetUtils.ReadFloatString(stream);

            switch (ucType)
            {
                case NOTIFY_NOTICE:
                    MainView.Instance.UpdateNotice(text);
                    break;
                case NOTIFY_KILLED:
                    ReliveView.Instance.ShowReliveInfo(text);
                    break;
            }
        }
    }
}
