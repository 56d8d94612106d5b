/*
 * Keeps one process-wide name-to-sprite table. Registering a name twice logs an error and keeps
 * the first sprite, and looking up an unknown name logs an error and returns null.
 */
using UnityEngine;
using Com.Net;
using System.Collections.Generic;

namespace Com.Core
{
    /// <summary>
    /// 蛇身图片容器
    /// </summary>
    public class BodyPool
    {
        private static Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();

        public static void SetSprite(string name, Sprite sp)
        {
            if (sprites.ContainsKey(name))
            {
                OutLog.Error(null, "ERROR:have contain sprite=" + name);
                return;
            }
            sprites[name] = sp;
        }

        public static Sprite GetSprite(string name)
        {
            if (!sprites.ContainsKey(name))
            {
                OutLog.Error(null, "ERROR:not contain sprite=" + name);
                return null;
            }
            return sprites[name];
        }
    }
}
