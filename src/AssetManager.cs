/*
 * Loads Unity AssetBundles through coroutines running on a component that is created on first
 * access. FirstLoad runs a fixed startup chain in which each shared bundle's finish callback
 * starts the next step. Along the way it fills the sprite pools and the bundle dependency table,
 * loads the views, and finally calls the caller's callback. Queued loads go from
 * waitingLoadAssetBundleList into loadingAssetsBundleDic in Update, which starts
 * LoadAssetInAssetBundle for each one. Results reach callers through delegates stored per asset
 * key in cachedAssetsCallbackDic. ResManager is a separate loader for Resources paths that checks
 * ResPool first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Com.Core;
using Com.Core.Loader;
using Com.SDK;
using UnityEngine;
using Object = UnityEngine.Object;

public partial class AssetManager : MonoBehaviour
{
    public AssetManager()
    {
    }

    #region 第一次加载资源

    /// <summary>
    /// Set by FirstLoad and invoked with null by Step6_Over when the chain ends; a second FirstLoad
    /// before then replaces it.
    /// </summary>
    private LoadAssetFinish<Object> firstLoadCallback;

    /// <summary>
    /// FIFO queue read by Update. Update takes its lock before the lock on loadingAssetsBundleDic.
    /// </summary>
    private List<AssetBundleLoader> waitingLoadAssetBundleList = new List<AssetBundleLoader>();

    /// <summary>
    /// 读取完成，执行回调。
    /// </summary>
    private Dictionary<string, Delegate> cachedAssetsCallbackDic = new Dictionary<string, Delegate>();

    /// <summary>
    /// 已经下载的资源。
    /// <remarks>key =文件名，value = 已经下载的AB包。</remarks>
    /// </summary>
    private Dictionary<string, AssetBundleLoader> sharedAssetDic = new Dictionary<string, AssetBundleLoader>();
    /// <summary>
    /// 缓存的资源。
    /// <remarks>key= filename+assetname</remarks>
    /// <remarks>value=已经下载的资源，不能缓存场景</remarks>
    /// </summary>
    private Dictionary<string, Object> cachedAssetDic = new Dictionary<string, Object>();

    /// <summary>
    /// 正在下载的资源包。
    ///<remarks>key = AB包名，value =资源加载器</remarks>
    /// </summary>
    private Dictionary<string, AssetBundleLoader> loadingAssetsBundleDic = new Dictionary<string, AssetBundleLoader>();

    /// <summary>
    /// Maps each bundle name to its dependency list from the manifest; it stays empty until
    /// Step5_LoadSound has run.
    /// </summary>
    private Dictionary<string, string[]> dependDic = new Dictionary<string, string[]>();

    /// <summary>
    /// 是否加载AB包
    /// </summary>
    private bool isLoadAssetBundel = true;

    /// <summary>
    /// Update starts a queued loader only while fewer than this many are in flight, so with 1 the
    /// queued loads run one at a time.
    /// </summary>
    private int maxLoadingNum = 1;
    public static AssetManager Instance
    {
        get
        {
            // Unity's overloaded == also treats a destroyed component as null, so a destroyed
            // instance is replaced by a new component added to World.driver's GameObject.
            if (instance == null)
            {
                instance =World.driver.gameObject.AddComponent<AssetManager>();
                instance.maxLoadingNum = 1;
            }
            return instance;
        }
    }
    private static volatile AssetManager instance = null;
    
    /// <summary>
    /// Starts at most one queued loader per frame. If the head loader's file is already in flight,
    /// that loader is dropped from the queue without starting a second coroutine.
    /// </summary>
    void Update()
    {
        lock (waitingLoadAssetBundleList)
        {
            lock (loadingAssetsBundleDic)
            {
                if (waitingLoadAssetBundleList.Count > 0)
                {
                    if (loadingAssetsBundleDic.Count < maxLoadingNum)
                    {
                        AssetBundleLoader loader = waitingLoadAssetBundleList[0];

                        if (!loadingAssetsBundleDic.ContainsKey(loader.fileName))
                        {
                            loadingAssetsBundleDic.Add(loader.fileName, loader);
                            StartCoroutine(LoadAssetInAssetBundle(loader));
                        }

                        // The head is removed in both branches, so a duplicate at the head cannot
                        // stall the queue.
                        waitingLoadAssetBundleList.RemoveAt(0);
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Each step runs from the previous step's load callback, so the order is: common atlas, font,
    /// config, manifest, sound, and then the remaining views and firstLoadCallback.
    /// </summary>
    public void FirstLoad(LoadAssetFinish<UnityEngine.Object> callback)
    {
        firstLoadCallback = callback;

        Step1_LoadCommon();
    }

    private void Step1_LoadCommon()
    {
   
        LoadAndCacheSharedAsset("commonatlas.assetbundle", Step2_LoadFont);
    }

    //第2阶段。字体加载
    private void Step2_LoadFont(UnityEngine.Object obj)
    {
        OutLog.Important("game start:loading common finish");

        LoadAndCacheSharedAsset("fzyt.assetbundle", Step3_LoadCfg);
    }
    //第3阶段。加载配置表
    private void Step3_LoadCfg(UnityEngine.Object obj)
    {
        // The loading view opens only after the atlas and font loads have called back.
        Singleton<LoadingView>.Instance.OpenView();

        OutLog.Important("game start:loading font finish");

        LoadAndCacheSharedAsset("cfgdata.assetbundle", Step4_LoadManifest);
    }

    //第4阶段.加载界面上的元素和manifest
    private void Step4_LoadManifest(Object obj)
    {
        OutLog.Important("game start:loading cfgdata finish");
        // When bundle loading is switched off, each step receives null, so this assigns null.
        Com.Data.TDataController.Instance.assetbundle = (AssetBundle)obj;

        // The manifest load starts first, and the chain continues in Step5_LoadSound while the
        // sprite bundles below load in their own coroutines.
        LoadAndCacheSharedAsset("StreamingAssets", Step5_LoadSound);

        Singleton<WaitingView>.Instance.LoadView();
        Singleton<ConfirmView>.Instance.LoadView();
        Singleton<NotifyView>.Instance.LoadView();
        Singleton<LoginView>.Instance.LoadView();
        // With AppStart.UseAssetbundle, the sprite sheets come from bundles and are pooled in
        // callbacks that are not part of the chain. Otherwise the same sheets load synchronously
        // from Resources. Spore sprites go to LightPools in both paths.
        if (AppStart.UseAssetbundle)
        {
            LoadAndCacheSharedAsset("boll_sprite1.assetbundle", LoadSnakeFinish);
            LoadAndCacheSharedAsset("light_sprite2.assetbundle", LoadLightFinish);
            LoadAndCacheSharedAsset("spore_sprite1.assetbundle", LoadLightFinish);
        }
        else
        {
            Sprite[] bodySprites = Resources.LoadAll<Sprite>("AssetBundle/Image/boll_sprite1");
            foreach (var item in bodySprites)
            {
                BodyPool.SetSprite(item.name, item);
            }
            Sprite[] lightSprites = Resources.LoadAll<Sprite>("AssetBundle/Image/light_sprite2");
            foreach (var item in lightSprites)
            {
                LightPools.SetSprite(item.name, item);
            }
            Sprite[] sporeSprites = Resources.LoadAll<Sprite>("AssetBundle/Image/spore_sprite1");
            foreach (var item in sporeSprites)
            {
                LightPools.SetSprite(item.name, item);
            }
        }
    }

    private void LoadSnakeFinish(Object obj)
    {
        AssetBundle snakeAssetBundle = (AssetBundle)obj;
        // Every sprite in the bundle is pooled under its own name; a later sprite with the same
        // name goes to SetSprite again.
        Sprite[] spriteArr = snakeAssetBundle.LoadAllAssets<Sprite>();

        foreach (var sprite in spriteArr)
        {
            BodyPool.SetSprite(sprite.name, sprite);
        }
    }

    private void LoadLightFinish(Object obj)
    {
        AssetBundle lightAssetBundle = (AssetBundle)obj;
        Sprite[] spriteArr = lightAssetBundle.LoadAllAssets<Sprite>();

        foreach (var sprite in spriteArr)
        {
            LightPools.SetSprite(sprite.name, sprite);
        }
    }

    //第5阶段.加载音乐,加载清单文件
    private void Step5_LoadSound(UnityEngine.Object obj)
    {
        OutLog.Important("game start:loading manifest finish");

        // The manifest asset inside the StreamingAssets bundle is looked up by this fixed name.
        AssetBundleManifest manifest = (AssetBundleManifest)((AssetBundle)obj).LoadAsset("assetbundlemanifest");
        string[] bundleNames = manifest.GetAllAssetBundles();

        for (int i = 0; i < bundleNames.Length; i++)
        {
            // GetAllDependencies returns both direct and indirect dependencies of the bundle.
            dependDic[bundleNames[i]] = manifest.GetAllDependencies(bundleNames[i]);
        }

        LoadAndCacheSharedAsset("sound.assetbundle", Step6_Over);
    }

    //第6阶段.加载完成，增加到流程管理里
    private void Step6_Over(Object obj)
    {
        OutLog.Important("game start:loading sound finish");
        SoundManager.assetBundle = (AssetBundle)obj;

        Singleton<ReliveView>.Instance.LoadView();
        Singleton<SettingView>.Instance.LoadView();
        Singleton<RankView>.Instance.LoadView();
        Singleton<MainView>.Instance.LoadView();
        Singleton<BestView>.Instance.LoadView();
        Singleton<ReConnectView>.Instance.LoadView();
        Singleton<BackgroundView>.Instance.LoadView();

        // Marks common loading as finished before the caller's callback runs.
        SDKManager.isCommonLoadingFinish = true;

        if (firstLoadCallback != null)
        {
            firstLoadCallback(null);
        }
    }

    #endregion


    /// <summary>
    /// 加载资源并缓存。
    /// <remarks>加载依赖的AB包，任何资源都要用AB包缓存。</remarks>
    /// </summary>
    /// <param name="fileName"></param>
    /// <param name="callback"></param>
    public void LoadAndCacheSharedAsset(string fileName, LoadAssetFinish<UnityEngine.Object> callback)
    {
        // If loading is disabled, the callback runs at once with null. A file already in
        // sharedAssetDic calls back synchronously with its cached bundle; otherwise the callback
        // runs later from a coroutine, so callers see both timings.
        if (!isLoadAssetBundel)
        {
            callback(null);
            return;
        }

        string filePath = FileUtils.GetAssetBundlePath(fileName);
        AssetBundleLoader loader = new AssetBundleLoader(filePath, fileName, null, null, false, DownLoadState.Init);

        // Two requests for a file not yet cached each start a coroutine; LoadAndCacheAllAsset
        // keeps only the first loader that finishes.
        if (!sharedAssetDic.ContainsKey(fileName))
        {
            StartCoroutine(LoadAndCacheAllAsset(loader, callback));
        }
        else if (callback != null)
        {
            callback(sharedAssetDic[fileName].assetBundle);
        }
    }
    /// <summary>
    /// 加载关卡
    /// </summary>
    /// <param name="mapId"></param>
    /// <param name="callback">加载完成回调函数</param>
    public void LoadSceneLevel(int mapId, LoadAssetFinish<GameObject> callback)
    {
        // When loading is disabled, this returns without invoking callback.
        if (!isLoadAssetBundel)
        {
            return;

        }
        // For example, mapId 7 gives the file map_7.assetbundle and the scene name 7.
        string fileName = "map_" + mapId + ".assetbundle";
        string asssetName = mapId.ToString();
        LoadSceneLevel(fileName, asssetName, callback);
    }

    public void LoadSceneLevel(string fileName, string assetName, LoadAssetFinish<GameObject> callback)
    {
        // Only the file name is lower-cased; assetName keeps its case.
        fileName = fileName.ToLower();
        string filePath = FileUtils.GetAssetBundlePath(fileName);

        LoadAsset<GameObject>(filePath, fileName, callback, assetName, false, true);
    }

    /// <summary>
    /// 加载 普通不是场景的资源，回调里面的T可以是Object类型
    /// </summary>
    /// <param name="fileName"></param>
    /// <param name="assetName"></param>
    /// <param name="callback"></param>
    public AssetBundleLoader LoadAsset<T>(string fileName, LoadAssetFinish<T> callback, string assetName = null, bool cache = false, bool isAsyncLoad = false) where T : Object
    {
        fileName = fileName.ToLower();
        string filePath = FileUtils.GetAssetBundlePath(fileName);
        return LoadAsset(filePath, fileName, callback, assetName, cache, false, isAsyncLoad);
    }
    /// <summary>
    /// 从AB包中加载资源协程
    /// </summary>
    /// <param name="loader"></param>
    /// <returns></returns>
    private IEnumerator LoadAssetInAssetBundle(AssetBundleLoader loader)
    {
        // Handles one dequeued loader. It waits for the bundle, then loads either a scene or one
        // asset, unloads the bundle unless unloading is delayed, frees the file's slot, and fires
        // the callbacks stored under the asset key.
        List<AssetBundleLoader> dependLoaderList = new List<AssetBundleLoader>(); //关卡需要的依赖文件加载器集合。

        yield return StartCoroutine(loader.LoadAssetBundle());
        // The key is built from the same three loader fields that callbacks are registered under;
        // if it differs, no callback fires.
        string assetKey = GetAssetKey(loader.fileName, loader.assetName, loader.assetType);
        if (loader.isScene)
        {
            yield return StartCoroutine(LoadSceneLevel(loader, loader.assetName));
            // Scene callbacks always receive null.
            Callback(assetKey, null);

            // Passing false frees the bundle but keeps objects already loaded from it alive.
            loader.UnloadAssetBundle(false);

            foreach (AssetBundleLoader abLoader in dependLoaderList)
            {
                abLoader.UnloadAssetBundle(false);
            }

            lock (loadingAssetsBundleDic)
            {
                loadingAssetsBundleDic.Remove(loader.fileName);
            }

            // A full garbage collection runs after each scene load.
            GC.Collect();

            yield break;

        }
        else
        {
            Object asset = null;

            if (loader.isAsyncLoad)
            {
                // A null request, which happens when the bundle is not loaded, leaves asset null
                // and skips the wait.
                AssetBundleRequest request = LoadAssetAsync(loader, loader.assetName, loader.assetType);

                if (request != null)
                {
                    yield return request;

                    asset = request.asset;
                }
            }
            else
            {
                asset = LoadAsset(loader, loader.assetName, loader.assetType);
            }

            if (loader.isCache)
            {
                // A failed load also stores null under the key.
                cachedAssetDic[assetKey] = asset;
            }

            // Only a loaded bundle is unloaded here; with isDelayUnload the bundle stays loaded
            // after this coroutine ends.
            if (loader.state == DownLoadState.Loaded)
            {
                if (!loader.isDelayUnload) //非立即卸载，一般是GUI中的prefab
                {
                    loader.UnloadAssetBundle(false);
                    foreach (AssetBundleLoader abloader in dependLoaderList)
                    {
                        abloader.UnloadAssetBundle(false);
                    }
                }
            }

            // The slot is freed before the callbacks run, so a callback that queues the same file
            // again can have it started on a later frame.
            lock (loadingAssetsBundleDic)
            {
                loadingAssetsBundleDic.Remove(loader.fileName);
            }

            Callback(assetKey, asset);
        }
    }

    /// <summary>
    /// 异步加载AB包。
    /// </summary>
    /// <param name="loader"></param>
    /// <param name="assetName"></param>
    /// <param name="assetType"></param>
    /// <returns></returns>
    private AssetBundleRequest LoadAssetAsync(AssetBundleLoader loader, string assetName, Type assetType)
    {
        AssetBundleRequest request = null;

        if (loader.state == DownLoadState.Loaded)
        {
            if (string.IsNullOrEmpty(assetName))
            {
                // With no asset name, the file's base name is used. For example,
                // ui/login.assetbundle gives start 2 and end 8, so Substring(3, 5) is login. A
                // name without a dot gives a negative length, and Substring throws.
                int start = loader.fileName.LastIndexOf('/');
                int end = loader.fileName.LastIndexOf('.');

                assetName = loader.fileName.Substring(start + 1, end - start - 1);
            }

            request = loader.assetBundle.LoadAssetAsync(assetName, assetType);
        }

        return request;
    }

    /// <summary>
    /// 从AB包中加载场景
    /// </summary>
    /// <param name="sceneName"></param>
    /// <returns></returns>
    private IEnumerator LoadSceneLevel(AssetBundleLoader loader, string sceneName)
    {
        // The operation is stored on the loader before the coroutine waits on it.
        AsyncOperation loadLevel = Application.LoadLevelAsync(sceneName);
        loader.loadSceneOperation = loadLevel;
        yield return loadLevel;
    }

    /// <summary>
    /// 增加需要下载的AB包
    /// </summary>
    /// <param name="loader"></param>
    private void AddWaitingLoadAssetBundleLoader(AssetBundleLoader loader)
    {
        // Duplicates are detected by fileName alone, so a loader that differs only in assetName is
        // not queued while an earlier one for that file waits.
        lock (waitingLoadAssetBundleList)
        {
            foreach (AssetBundleLoader aLoader in waitingLoadAssetBundleList)
            {
                if (aLoader.fileName.Equals(loader.fileName)) //重名，不用增加
                {
                    return;
                }
            }

            waitingLoadAssetBundleList.Add(loader);
        }
    }

    /// <summary>
    /// 缓存回调函数（资源读取完成）
    /// </summary>
    /// <param name="assetKey"></param>
    /// <param name="callback"></param>
    private void AddCallback<T>(string assetKey, LoadAssetFinish<T> callback) where T : Object
    {
        // Requests for the same key share one entry, and each new callback is appended to the
        // multicast delegate, so targets run in registration order. If the stored delegate is not
        // a LoadAssetFinish<T>, the as cast yields null and the entry becomes the new callback
        // alone.
        lock (cachedAssetsCallbackDic)
        {
            if (!cachedAssetsCallbackDic.ContainsKey(assetKey))
            {
                cachedAssetsCallbackDic[assetKey] = callback;
            }
            else
            {
                LoadAssetFinish<T> tmpDelegate = cachedAssetsCallbackDic[assetKey] as LoadAssetFinish<T>;
                tmpDelegate += callback;
                cachedAssetsCallbackDic[assetKey] = tmpDelegate;
            }
        }
    }

    /// <summary>
    /// 执行回调函数，执行完，把这个回调函数移除
    /// </summary>
    /// <param name="assetKey"></param>
    /// <param name="obj"></param>
    private void Callback(string assetKey, Object obj)
    {
        // The entry is removed under the lock and invoked after the lock is released, so callbacks
        // registered for this key during invocation go into a new entry. If a target throws,
        // DynamicInvoke wraps the exception in TargetInvocationException and the remaining targets
        // are skipped.
        Delegate cachedDelegate = null;

        lock (cachedAssetsCallbackDic)
        {
            if (cachedAssetsCallbackDic.ContainsKey(assetKey))
            {
                cachedDelegate = cachedAssetsCallbackDic[assetKey];
                cachedAssetsCallbackDic.Remove(assetKey);
            }
        }

        if (cachedDelegate != null)
        {
            foreach (Delegate d in cachedDelegate.GetInvocationList())
            {
                d.DynamicInvoke(obj);
            }
        }
    }

    /// <summary>
    /// 根据文件名和资源名从AB包中加载资源。注意：不能加载场景！
    /// </summary>
    /// <param name="loader"></param>
    /// <param name="assetName"></param>
    /// <param name="assetType"></param>
    private Object LoadAsset(AssetBundleLoader loader, string assetName, Type assetType)
    {
        Object obj = null;

        if (loader.state == DownLoadState.Loaded)
        {
            // A null or empty name selects the bundle's main asset. A typed request accepts it
            // only when its runtime type equals assetType exactly, so a subclass does not match.
            if (string.IsNullOrEmpty(assetName))
            {
                //从AB包中加载主资源
                Object mainObj = loader.assetBundle.mainAsset;

                if (mainObj != null)
                {
                    if (assetType == typeof(Object))
                    {
                        obj = mainObj;
                    }
                    else
                    {
                        if (mainObj.GetType() == assetType)
                        {
                            obj = mainObj;
                        }
                    }

                }
            }
            else
            {
                //从AB包中加载一般资源
                Object o = loader.assetBundle.LoadAsset(assetName, assetType);

                if (o != null)
                {
                    obj = o;
                }
            }
        }

        return obj;
    }

    /// <summary>
    /// 资源缓存KEY = 文件名 + 资源名 + 资源类型
    /// </summary>
    /// <param name="fileName"></param>
    /// <param name="assetName"></param>
    /// <param name="assetType"></param>
    /// <returns></returns>
    private string GetAssetKey(string fileName, string assetName, Type assetType)
    {
        // For example, ui.assetbundle with a null name and GameObject gives
        // ui.assetbundlemainGameObject, while an empty name gives ui.assetbundleGameObject, a
        // different key. Only the short type name is used.
        string assetKey;

        if (assetName != null)
        {
            assetKey = fileName + assetName;
        }
        else
        {
            assetKey = fileName + "main";
        }

        assetKey += assetType.Name;
        return assetKey;
    }

    private IEnumerator LoadAndCacheAllAsset(AssetBundleLoader loader, LoadAssetFinish<UnityEngine.Object> callback)
    {
        // The loader is cached only when the bundle reached Loaded, and a duplicate file keeps its
        // first entry. The callback runs even after a failure, receiving loader.assetBundle in
        // whatever state the load left it.
        yield return StartCoroutine(loader.LoadAssetBundle());

        if (loader.state == DownLoadState.Loaded)
        {
            lock (sharedAssetDic)
            {
                if (!sharedAssetDic.ContainsKey(loader.fileName))
                {
                    sharedAssetDic.Add(loader.fileName, loader);
                }
            }
        }
        else
        {
            OutLog.Error(this, "loading error: state=" + loader.state + ", file=" + loader.fileName);
        }

        if (null != callback)
        {
            callback(loader.assetBundle);
        }
    }
}


/// <summary>
/// Loads objects from Resources by path, returning an object ResPool already holds when there is
/// one.
/// </summary>
public class ResManager
{
    public static ResManager Instance = new ResManager();
    public UnityEngine.Object Load(string url, Type type = null)
    {
        if (StringUtils.isEmpty(url)) {
            return null;
        }

        // The path is cut at its first dot, so AssetBundle/Effect/fire.prefab becomes
        // AssetBundle/Effect/fire; a dot in a folder name cuts there too.
        if (url.IndexOf(".") > -1) {
            url = url.Substring(0, url.IndexOf("."));
        }

        if ( Com.Core.Loader.ResPool.instance.hasLoadedRes( url ) ) {
            return Com.Core.Loader.ResPool.instance.getLoaedRes( url );
        }

        // A null type uses the untyped Resources.Load overload.
        return type != null ? Resources.Load(url, type) : Resources.Load(url);
    }

    public UnityEngine.Object LoadEffect(string name)
    {
        // Prepends the effect folder; Load then strips any extension from name.
        string url = "AssetBundle/Effect/" + name;
        return Load(url);
    }

    public UnityEngine.Object LoadSound(string name) {
        string url = "AssetBundle/Sound/" + name;
        return Load(url);
    }
}
