/*
 * Measures round-trip time over UDP. Send_MsgEcho_UDP sends the current UTC time in milliseconds
 * since 1970, masked to its low 28 bits. Get_MsgEcho_UDP subtracts the echoed value from a fresh
 * reading to get the ping. The last six results are kept in pingList under a lock, and Get_Ping
 * returns their average.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System;
using System.Security.Cryptography;

namespace Com.Net
{
    class MsgEcho
    {
        public static List<int> pingList = new List<int>();

        private static readonly object _syncPingObj = new object();



        private static DateTime JanFirst1970 = new DateTime(1970, 1, 1);

        
        // 处理UDP回继
        public static void Get_MsgEcho_UDP(INetData data) {

            MemoryStream stream = data.GetMemoryStream();
            int sentTime = NetUtils.ReadInt(stream);

            // Adding .5 before the cast rounds to the nearest millisecond, and the mask puts this
            // reading in the same 28-bit range as the sent value.
            long milisecond = (long)((DateTime.Now.ToUniversalTime() - JanFirst1970).TotalMilliseconds + .5);


            int currentTime = (int)(milisecond & 0X0FFFFFFF);

            int ping = currentTime - sentTime;


            lock (_syncPingObj)
            {
                // Removing before adding once more than five entries are stored caps the list at
                // six.
                if (pingList.Count > 5)
                {
                    pingList.RemoveAt(0);
                }
                pingList.Add(ping);
            }
        }
        /// <summary>
        /// 取得玩家当前Ping值
        /// </summary>
        public static int Get_Ping()
        {
            int nCount = 0;
            int nSum = 0;
            lock (_syncPingObj)
            {
                if (pingList.Count > 0)
                {
                    pingList.ForEach(ping =>
                    {
                        nSum += ping;
                        nCount++;
                    });
                    // The average is rounded up: samples of 40 and 41 give 81 / 2 = 40.5, returned
                    // as 41; with no samples the result is 0.
                    nSum = (int)(Math.Ceiling((double)nSum / (double)nCount));
                }
                else
                {
                    nSum = 0;
                }
            }
            return nSum;
        }

        public static void Send_MsgEcho_UDP()
        {
            long milisecond = (long)((DateTime.Now.ToUniversalTime() - JanFirst1970).TotalMilliseconds + .5);

            int sentTime = (int)(milisecond & 0X0FFFFFFF);

            MemoryStream stream = new MemoryStream();

            NetUtils.WriteInt(stream, sentTime);

            NetUtils.SendUDP(stream, NetUDPDef.INNERMSG_ECHO);
        }
    }
}
