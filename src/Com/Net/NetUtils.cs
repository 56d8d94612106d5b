/*
 * Serializes and parses the binary message bodies exchanged with the server, and hands finished
 * bodies to World.socket for TCP or UDP sending. Readers take values straight from the
 * MemoryStream's underlying buffer at Position and then advance Position by the value's size, so
 * calls must follow the exact field order the message was written in. Writers append to the stream
 * in matching layouts: fixed-size numbers, fixed-width zero-padded strings, length-prefixed
 * strings and lists prefixed by a 16-bit count. Most numbers go through BitConverter and so follow
 * the machine's byte order, while WriteULong, Number2Bytes and UNumber2Bytes always put the low
 * byte first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace Com.Net
{
    /// <summary>
    /// Only static members are used; the protected constructor keeps the class from being created
    /// outside derived types.
    /// </summary>
    public class NetUtils
    {
        // 名字长度限制
        public const int MAX_NAMESIZE = 64;

        protected NetUtils()
        {
        }

        /// <summary>
        /// 发送数据给服务器
        /// </summary>
        /// <param name="msdata">数据字节流</param>
        /// <param name="cmd">消息号</param>
        public static void Send(MemoryStream msdata, short cmd)
        {
            // When no socket has been created yet, the message is dropped silently and the caller
            // gets no error.
            if (World.socket != null)
            {
                World.socket.Send(msdata, cmd);
            }
        }

        /// <summary>
        /// UDP方式发送数据给服务器
        /// </summary>
        /// <param name="msdata">数据字节流</param>
        /// <param name="cmd">消息号</param>
        public static void SendUDP(MemoryStream msdata, short cmd)
        {
            // Same null check as Send; the body goes through the socket's UDP path instead.
            if (World.socket != null)
            {
                World.socket.SendUDP(msdata, cmd);
            }
        }

        // 字节转数字
        // 2字节转换为short
        public static Int32 Byte2Int16(byte[] data, int idx = 0)
        {
            // The short is widened to Int32 with its sign, so bytes FF FF at idx give -1, not
            // 65535.
            return BitConverter.ToInt16(data, idx);
        }

        // 4字节转换为long
        public static Int32 Byte2Int32(byte[] data, int idx = 0)
        {
            // Reads four bytes from idx in the machine's byte order; BitConverter throws if fewer
            // than four bytes remain after idx.
            return BitConverter.ToInt32(data, idx);
        }

        // 4字节转换为无符号long
        public static UInt32 Byte2UInt32(byte[] data, int idx = 0)
        {
            return BitConverter.ToUInt32(data, idx);
        }

        // 将数字转换为字节数组
        // 转换字节的长度为len
        // 字节数组低位在低地址（小端序）
        public static byte[] Number2Bytes(Int32 src, Int32 len)
        {
            // Example: src 300 with len 2 puts 300 % 256 = 44 in bytes[0], then src becomes 1 and
            // bytes[1] is 1, giving {44, 1}. A len smaller than the value needs drops the high
            // bytes, and a larger len pads positive values with 0.
            byte[] bytes = new byte[len];
            for (short index = 0; index < len; index++)
            {
                // For a negative src the C# remainder is negative, but masking with 0xFF still
                // gives the two's complement byte, and the arithmetic shift keeps the sign, so -1
                // gives 0xFF in every position.
                Int32 temp = src % 256;
                bytes[index] = (byte)(temp & 0xFF);
                src >>= 8;
            }
            return bytes;
        }

        // 将数字转换为字节数组
        // 转换字节的长度为len
        // 字节数组低位在低地址（小端序）
        public static byte[] UNumber2Bytes(UInt32 src, Int32 len)
        {
            // Same low-byte-first layout for unsigned values: 0x1234 with len 3 gives {0x34, 0x12,
            // 0x00}.
            byte[] bytes = new byte[len];
            for (short index = 0; index < len; index++)
            {
                UInt32 temp = src % 256;
                bytes[index] = (byte)(temp & 0xFF);
                src /= 256;
            }
            return bytes;
        }

        // 根据偏移偏移量
        private static void ReadStream(MemoryStream oldStream, uint offset)
        {
            // Every reader calls this after decoding, so the stream is left positioned at the
            // start of the next field.
            oldStream.Position = oldStream.Position + offset;
        }

        // 读取消息体中的字节
        public static sbyte ReadByte(MemoryStream data)
        {
            // GetBuffer returns the whole backing array, so the byte is read at Position without
            // going through Stream.Read; the cast keeps the bit pattern, so 0xFF reads as -1.
            sbyte value = (sbyte)data.GetBuffer()[data.Position];
            ReadStream(data, 1);
            return value;
        }

        // 读取消息体中的无符号字节
        public static byte ReadUByte(MemoryStream data)
        {
            byte value = data.GetBuffer()[data.Position];
            ReadStream(data, 1);
            return value;
        }

        // 读取消息体中16位数据
        public static short ReadShort(MemoryStream data)
        {
            // Used as the count prefix by every ReadLoop method and as the length prefix of
            // ReadFloatString.
            short value = BitConverter.ToInt16(data.GetBuffer(), (int)data.Position);
            ReadStream(data, 2);
            return value;
        }

        // 读取消息体中无符号16位数据
        public static ushort ReadUShort(MemoryStream data)
        {
            ushort value = BitConverter.ToUInt16(data.GetBuffer(), (int)data.Position);
            ReadStream(data, 2);
            return value;
        }

        // 读取消息体中32位数据
        public static Int32 ReadInt(MemoryStream data)
        {
            Int32 value = BitConverter.ToInt32(data.GetBuffer(), (int)data.Position);
            ReadStream(data, 4);
            return value;
        }

        // 读取消息体中无符号32位数据
        public static UInt32 ReadUInt(MemoryStream data)
        {
            UInt32 value = BitConverter.ToUInt32(data.GetBuffer(), (int)data.Position);
            ReadStream(data, 4);
            return value;
        }

        // 读取消息体中64位数据
        public static UInt64 ReadULong(MemoryStream data)
        {
            // On a little-endian machine this matches the low-byte-first layout WriteULong
            // produces.
            UInt64 value = BitConverter.ToUInt64(data.GetBuffer(), (int)data.Position);
            ReadStream(data, 8);
            return value;
        }

        // 读取被UTF8编码的字符串
        public static string ReadString(MemoryStream data, Int32 Len = MAX_NAMESIZE)
        {
            // The field always occupies Len bytes: the text ends at the first zero byte, or fills
            // all Len bytes if no zero is found. Example: Len 64 with bytes 'a','b','c',0,...
            // gives idx 3 and "abc".
            int idx = Len;
            byte[] dataBytes = data.GetBuffer();
            for (int i = 0; i < Len; i++)
            {
                if (dataBytes[data.Position + i] == 0)
                {
                    idx = i;
                    break;
                }
            }
            string value = Encoding.UTF8.GetString(dataBytes, (int)data.Position, idx);
            // Advancing by Len rather than idx skips the zero padding, so the next field is read
            // from the right place.
            ReadStream(data, (uint)Len);
            return value;
        }
        public static string ReadFloatString(MemoryStream data)
        {
            // Layout is a signed 16-bit byte count followed by that many UTF-8 bytes with no
            // padding, as written by WriteFloatString; a prefix of 3 followed by "abc" returns
            // "abc" and moves Position by 5.
            Int32 len = NetUtils.ReadShort(data);
            string value = Encoding.UTF8.GetString(data.GetBuffer(), (int)data.Position, len);
            ReadStream(data, (uint)len);
            return value;
        }

        // 读取一个bool值
        public static bool ReadBool(MemoryStream data)
        {
            // Any nonzero byte counts as true, not just the 1 that WriteBool writes.
            byte v = ReadUByte(data);
            if (v > 0)
            {
                return true;
            }
            return false;
        }

        // 读取一个bool数组
        public static void ReadLoopBool(MemoryStream data, List<bool> _list)
        {
            // Each ReadLoop method reads a 16-bit count and then that many elements, appending to
            // the caller's list without clearing it; a count of zero or below adds nothing.
            Int32 count = ReadShort(data);
            for (int i = 0; i < count; i++)
            {
                _list.Add(ReadBool(data));
            }
        }

        // 读取一个无符号字节数组
        public static void ReadLoopUByte(MemoryStream data, List<byte> _list)
        {
            Int32 count = ReadShort(data);
            for (int i = 0; i < count; i++)
            {
                _list.Add(ReadUByte(data));
            }
        }

        // 读取一个字节数组
        public static void ReadLoopByte(MemoryStream data, List<sbyte> _list)
        {
            Int32 count = ReadShort(data);
            for (int i = 0; i < count; i++)
            {
                _list.Add(ReadByte(data));
            }
        }

        // 读取一个无符号两字节数组
        public static void ReadLoopUShort(MemoryStream data, List<ushort> _list)
        {
            Int32 count = ReadShort(data);
            for (int i = 0; i < count; i++)
            {
                _list.Add(ReadUShort(data));
            }
        }

        // 读取一个两字节数组
        public static void ReadLoopShort(MemoryStream data, List<short> _list)
        {
            Int32 count = ReadShort(data);
            for (int i = 0; i < count; i++)
            {
                _list.Add(ReadShort(data));
            }
        }

        // 读取一个无符号四字节数组
        public static void ReadLoopUInt(MemoryStream data, List<UInt32> _list)
        {
            Int32 count = ReadShort(data);
            for (int i = 0; i < count; i++)
            {
                _list.Add(ReadUInt(data));
            }
        }

        // 读取一个无符号八字节数组
        public static void ReadLoopULong(MemoryStream data, List<UInt64> _list)
        {
            Int32 count = ReadShort(data);
            for (int i = 0; i < count; i++)
            {
                _list.Add(ReadULong(data));
            }
        }

        // 读取一个四字节数组
        public static void ReadLoopInt(MemoryStream data, List<Int32> _list)
        {
            Int32 count = ReadShort(data);
            for (int i = 0; i < count; i++)
            {
                _list.Add(ReadInt(data));
            }
        }

        // 读取一个UTF8字符串数组
        public static void ReadLoopString(MemoryStream data, List<string> _list)
        {
            Int32 count = ReadShort(data);
            for (int i = 0; i < count; i++)
            {
                // Each string takes a fixed MAX_NAMESIZE (64) bytes, so a count of n consumes 2 +
                // 64·n bytes.
                _list.Add(ReadString(data, MAX_NAMESIZE));
            }
        }

        // 写入一个字节byte
        public static void WriteByte(MemoryStream data, sbyte tmpvalue)
        {
            // The cast keeps the bit pattern, so -1 is written as 0xFF, the inverse of ReadByte.
            byte[] bytes = new byte[1];
            bytes[0] = (byte)tmpvalue;
            data.Write(bytes, 0, 1);
        }

        // 写入一个无符号字节unsigned byte
        public static void WriteUByte(MemoryStream data, byte tmpvalue)
        {
            // Only the first of the two bytes BitConverter produces is written; on a little-endian
            // machine that byte is the value itself.
            byte[] bytes = BitConverter.GetBytes((Int16)tmpvalue);
            data.Write(bytes, 0, 1);
        }

        // 写入一个2字节short
        public static void WriteShort(MemoryStream data, short tmpvalue)
        {
            byte[] bytes = BitConverter.GetBytes(tmpvalue);
            data.Write(bytes, 0, 2);
        }

        // 写入一个无符号2字节unsigned short
        public static void WriteUShort(MemoryStream data, ushort tmpvalue)
        {
            byte[] bytes = BitConverter.GetBytes(tmpvalue);
            data.Write(bytes, 0, 2);
        }

        // 写入一个4字节int
        public static void WriteInt(MemoryStream data, Int32 tmpvalue)
        {
            byte[] bytes = BitConverter.GetBytes(tmpvalue);
            data.Write(bytes, 0, 4);
        }

        // 写入一个无符号4字节unsigned long
        public static void WriteUInt(MemoryStream data, UInt32 tmpvalue)
        {
            byte[] bytes = BitConverter.GetBytes(tmpvalue);
            data.Write(bytes, 0, 4);
        }

        // 写入一个无符号8字节unsigned long long
        public static void WriteULong(MemoryStream data, UInt64 tmpvalue)
        {
            // Example: 0x0102 is written as 02 01 00 00 00 00 00 00 whatever the machine's byte
            // order, unlike the BitConverter-based writers.
            byte[] bytes = new byte[8];
            for(int i = 0; i < 8; i++)
            {
                // Each byte holds the next higher 8 bits, low byte first.
                bytes[i] = (byte)(tmpvalue >> (8 * i));
            }
            data.Write(bytes, 0, 8);
        }


        // 写入一个false或true
        public static void WriteBool(MemoryStream data, bool tmpvalue)
        {
            // Writes 1 for true and 0 for false as a single byte through WriteUByte.
            byte value = 0;
            if (tmpvalue)
            {
                value = 1;
            }
            WriteUByte(data, value);
        }

        // 循环写入一个bool表
        public static void writeLoopBool(MemoryStream data, List<bool> list)
        {
            // The count is cast to a 16-bit short to match the ReadShort prefix the ReadLoop
            // methods expect; the elements follow with no separator.
            WriteShort(data, (short)list.Count);
            foreach (bool i in list)
            {
                WriteBool(data, i);
            }
        }

        // 循环写入一个无符号byte表
        public static void WriteLoopUByte(MemoryStream data, List<byte> list)
        {
            WriteShort(data, (short)list.Count);
            foreach (byte i in list)
            {
                WriteUByte(data, i);
            }
        }

        // 循环写入一个byte表
        public static void WriteLoopByte(MemoryStream data, List<sbyte> list)
        {
            WriteShort(data, (short)list.Count);
            foreach (sbyte i in list)
            {
                WriteByte(data, i);
            }
        }

        // 循环写入一个无符号short表
        public static void WriteLoopUShort(MemoryStream data, List<ushort> list)
        {
            WriteShort(data, (short)list.Count);
            foreach (ushort i in list)
            {
                WriteUShort(data, i);
            }
        }

        // 循环写入一个short表
        public static void WriteLoopShort(MemoryStream data, List<short> list)
        {
            WriteShort(data, (short)list.Count);
            foreach (short i in list)
            {
                WriteShort(data, i);
            }
        }
        
        // 循环写入一个无符号int表
        public static void WriteLoopUInt(MemoryStream data, List<UInt32> list)
        {
            // A null list is written as an empty one, a count of 0 with no elements;
            // WriteLoopULong does the same.
            if (list == null)
            {
                WriteShort(data, 0);
                return;
            }
            WriteShort(data, (short)list.Count);
            foreach (uint i in list)
            {
                WriteUInt(data, i);
            }
        }

        // 循环写入一个int表
        public static void WriteLoopInt(MemoryStream data, List<Int32> list)
        {
            WriteShort(data, (short)list.Count);
            foreach (int i in list)
            {
                WriteInt(data, i);
            }
        }

        // 循环写入一个无符号ulong表
        public static void WriteLoopULong(MemoryStream data, List<ulong> list)
        {
            if (list == null)
            {
                WriteShort(data, 0);
                return;
            }
            WriteShort(data, (short)list.Count);
            foreach (ulong i in list)
            {
                WriteULong(data, i);
            }
        }

        // 循环写入一个UTF8字符串表
        public static void WriteLoopString(MemoryStream data, List<string> list)
        {
            WriteShort(data, (short)list.Count);
            foreach (string i in list)
            {
                // Each string is padded or cut to exactly MAX_NAMESIZE bytes so ReadLoopString can
                // step through them at a fixed width.
                WriteString(data, i, MAX_NAMESIZE);
            }
        }

        // 写入一个字符串，末尾用0来填充
        public static void WriteString(MemoryStream data, string _src, Int32 len = MAX_NAMESIZE)
        {
            MemoryStream tmpStream = new MemoryStream();
            byte[] dataBytes = new byte[0];
            // Null and empty strings both produce zero text bytes, so the whole field is written
            // as zeros.
            if (!string.IsNullOrEmpty(_src))
            {
                dataBytes = Encoding.UTF8.GetBytes(_src);
            }
            tmpStream.Write(dataBytes, 0, dataBytes.Length);
            // The staging buffer is grown to at least len, and newly added capacity is
            // zero-filled, so shorter text is followed by the zero bytes ReadString stops at.
            // Example: "abc" with len 64 writes 'a','b','c' and then 61 zeros.
            if (tmpStream.Capacity < len)
            {
                tmpStream.Capacity = len;
            }
            // Exactly len bytes are always written. Text longer than len keeps only its first len
            // encoded bytes, and text of exactly len bytes has no terminating zero, which
            // ReadString handles by decoding the whole field.
            data.Write(tmpStream.GetBuffer(), 0, len);
        }
        public static void WriteFloatString(MemoryStream data, string _src)
        {
            MemoryStream tmpStream = new MemoryStream();
            byte[] dataBytes = new byte[0];
            if (!string.IsNullOrEmpty(_src))
            {
                dataBytes = Encoding.UTF8.GetBytes(_src);
            }
            tmpStream.Write(dataBytes, 0, dataBytes.Length);
            // The prefix is the encoded byte count, not the character count, so "é" gets a prefix
            // of 2.
            NetUtils.WriteShort(data, (short)dataBytes.Length);
            // tmpStream.Length is used rather than the buffer size, so no padding follows the
            // text.
            data.Write(tmpStream.GetBuffer(), 0, (int)tmpStream.Length);
        }
    }
}
