/*
 * Reads the best-player message, which holds two weights followed by two names of MAX_NAMESIZE
 * bytes, stores them in RankModel and refreshes BestView.
 */
using UnityEngine;
using System.IO;

namespace Com.Net
{
    class MsgBestInfo
    {
        public static void Get_MsgBestInfo(INetData data)
        {
            MemoryStream stream = data.GetMemoryStream();

            uint todayMaxWeight = NetUtils.ReadUInt(stream);
            uint yesterdayMaxWeight = NetUtils.ReadUInt(stream);
            string strTodayName = NetUtils.ReadString(stream, NetUtils.MAX_NAMESIZE);
            string strStoryName = NetUtils.ReadString(stream, NetUtils.MAX_NAMESIZE);

            Singleton<RankModel>.Instance.todayBestPlayer = strTodayName;
            // Integer division drops the last two digits, so a weight of 12345 is stored as 123;
            // the second weight read goes into storyBestWeight.
            Singleton<RankModel>.Instance.todayBestWeight = todayMaxWeight / 100;
            Singleton<RankModel>.Instance.storyBestPlayer = strStoryName;
            Singleton<RankModel>.Instance.storyBestWeight = yesterdayMaxWeight / 100;

            BestView.Instance.UpdateShow();
        }
    }
}
