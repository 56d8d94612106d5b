using System.Collections.Generic;
using UnityEngine;

namespace Com.Core.Loader
{
    /// <summary>
    /// Resources already loaded, by their Resources-style path (no extension), which
    /// ResManager.Load prefers over Resources. Nothing puts anything in the pool, so
    /// every lookup falls through to Resources.
    /// </summary>
    public class ResPool
    {
        public static ResPool instance = new ResPool();

        private Dictionary<string, Object> resDic = new Dictionary<string, Object>();

        public bool hasLoadedRes(string url)
        {
            return resDic.ContainsKey(url) && resDic[url] != null;
        }

        public Object getLoaedRes(string url)
        {
            Object res;
            resDic.TryGetValue(url, out res);
            return res;
        }
    }
}
