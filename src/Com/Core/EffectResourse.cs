/*
 * Caches effect animation frames per effect name and hands them out by frame index. LoadEffectRes
 * fills the cache either at once from Resources or, when asset bundles are in use, through a
 * bundle load that ends in LoadEffectFinish. The callback fires once the frames are cached. The
 * cache dictionaries are created only when Instance is first read, so every call must go through
 * Instance.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Com.Core
{
    /// <summary>
    /// 特效资源管理
    /// </summary>
    public class EffectResourse
    {
        public const string EFFECT_REBORN = "effectreborn";

        private static volatile EffectResourse instance = null;
        public static EffectResourse Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new EffectResourse();
                    resoursePool = new Dictionary<string, Dictionary<string, Sprite>>();
                    callBackPool = new Dictionary<string, EffectCallBack>();
                }
                return instance;
            }
        }

        private static Dictionary<string, Dictionary<string, Sprite>> resoursePool;
        private static Dictionary<string, EffectCallBack> callBackPool;

        public EffectResourse()
        {
        }

        public Sprite GetSprite(string effect, int index)
        {
            if (resoursePool.ContainsKey(effect))
            {
                // Frames are keyed as effect name, underscore, index, e.g. effectreborn_3; an
                // index with no frame throws KeyNotFoundException.
                return resoursePool[effect][effect + "_" + index];
            }
            return null;
        }

        public int GetSpriteCount(string effect)
        {
            if (resoursePool.ContainsKey(effect))
            {
                return resoursePool[effect].Count;
            }
            return 0;
        }

        public void LoadEffectRes(string effect, EffectCallBack callback)
        {
            string bundleName = effect + ".assetbundle";
            // Already cached: the callback runs at once, before this method returns.
            if (resoursePool.ContainsKey(effect))
            {
                if (callback != null)
                {
                    callback(effect);
                }
            }
            else
            {
                if (AppStart.UseAssetbundle)
                {
                    // A second request before the bundle finishes joins the first one's callback
                    // and does not load the bundle again.
                    if (callBackPool.ContainsKey(effect))
                    {
                        callBackPool[effect] += callback;
                    }
                    else
                    {
                        // A null callback is stored too; LoadEffectFinish skips invoking it.
                        callBackPool.Add(effect, callback);
                        AssetManager.Instance.LoadAndCacheSharedAsset(bundleName, LoadEffectFinish);
                    }
                }
                else
                {
                    // This path loads and caches the frames before calling back, all within this
                    // call.
                    Sprite[] sprites = Resources.LoadAll<Sprite>("AssetBundle/Effect/" + effect);
                    Dictionary<string, Sprite> _sprites = new Dictionary<string, Sprite>();
                    foreach (Sprite sp in sprites)
                    {
                        _sprites.Add(sp.name, sp);
                    }
                    resoursePool.Add(effect, _sprites);
                    if (callback != null)
                    {
                        callback(effect);
                    }
                }
            }
        }

        private void LoadEffectFinish(UnityEngine.Object obj)
        {
            //缓存特效图片
            Dictionary<string, Sprite> _sprites = new Dictionary<string, Sprite>();
            AssetBundle ab = (AssetBundle)obj;
            Sprite[] sprites = ab.LoadAllAssets<Sprite>();
            string effect = null;
            foreach (Sprite sp in sprites)
            {
                if (effect == null)
                {
                    // The cache key is the first sprite's name up to its first underscore, so
                    // sprite names must start with the effect name for the waiting callbacks to be
                    // found.
                    effect = sp.name.Split('_')[0];
                }
                _sprites.Add(sp.name, sp);
            }
            resoursePool.Add(effect, _sprites);

            if (callBackPool.ContainsKey(effect) && callBackPool[effect] != null)
            {
                // Runs every callback joined for this effect, in the order they were added.
                callBackPool[effect](effect);
            }
        }
    }
}
