/*
 * Sends the player's movement input as an 8-byte record: a zero uint, the move mode, the speed
 * step and the direction, in that order.
 */
using UnityEngine;
using System.IO;

namespace Com.Net
{
    class MsgMove
    {
        public static void Send_MsgMove(byte mode, byte speedStep, ushort dir)
        {
            MemoryStream stream = new MemoryStream();
            NetUtils.WriteUInt(stream, 0);
            NetUtils.WriteUByte(stream, mode);
            NetUtils.WriteUByte(stream, speedStep);
            NetUtils.WriteUShort(stream, dir);
            
            NetUtils.Send(stream, NetworkDef.MSG_MOVE);
        }
    }
}
