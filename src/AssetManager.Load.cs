using Com.Core.Loader;
using Object = UnityEngine.Object;

public partial class AssetManager
{
    /// <summary>
    /// Loads one asset (or a scene) from a bundle. A cached asset answers at once; otherwise the
    /// callback waits under the asset key, the bundle's dependencies are loaded and kept first,
    /// and then the loader joins the queue that Update starts.
    /// </summary>
    public AssetBundleLoader LoadAsset<T>(string filePath, string fileName, LoadAssetFinish<T> callback, string assetName, bool cache, bool isScene, bool isAsyncLoad = false) where T : Object
    {
        string assetKey = GetAssetKey(fileName, assetName, typeof(T));
        Object cached;
        if (!isScene && cachedAssetDic.TryGetValue(assetKey, out cached))
        {
            if (callback != null) callback(cached as T);
            return null;
        }

        AssetBundleLoader loader = new AssetBundleLoader(filePath, fileName, assetName, typeof(T), isScene, DownLoadState.Init);
        loader.isCache = cache && !isScene;
        loader.isAsyncLoad = isAsyncLoad;
        if (callback != null) AddCallback(assetKey, callback);

        string[] depends;
        if (!dependDic.TryGetValue(fileName, out depends) || depends.Length == 0)
        {
            AddWaitingLoadAssetBundleLoader(loader);
            return loader;
        }
        int left = depends.Length;
        foreach (string depend in depends)
        {
            LoadAndCacheSharedAsset(depend, obj => { if (--left == 0) AddWaitingLoadAssetBundleLoader(loader); });
        }
        return loader;
    }
}
