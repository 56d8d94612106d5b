using System;
using System.Collections;
using UnityEngine;

namespace Com.Core.Loader
{
    /// <summary>
    /// Loads one asset bundle, filePath + fileName (filePath is the folder URL from
    /// FileUtils.GetAssetBundlePath), and carries what AssetManager takes out of it.
    /// </summary>
    public class AssetBundleLoader
    {
        private readonly string filePath;
        public string fileName;
        public string assetName;
        public Type assetType;
        public bool isScene;
        public bool isCache;
        /// <summary>Keep the bundle loaded after the asset is taken (e.g. UI prefabs).</summary>
        public bool isDelayUnload;
        public bool isAsyncLoad;
        public DownLoadState state;
        public AssetBundle assetBundle;
        /// <summary>The level load of a scene loader, set by AssetManager.</summary>
        public AsyncOperation loadSceneOperation;

        public AssetBundleLoader(string filePath, string fileName, string assetName, Type assetType, bool isScene, DownLoadState state)
        {
            this.filePath = filePath;
            this.fileName = fileName;
            this.assetName = assetName;
            this.assetType = assetType;
            this.isScene = isScene;
            this.state = state;
        }

        /// <summary>
        /// Coroutine: state is Loaded with assetBundle set, or LoadFailure with the error logged.
        /// </summary>
        public IEnumerator LoadAssetBundle()
        {
            state = DownLoadState.Loading;
            WWW www = new WWW(filePath + fileName);
            yield return www;

            if (!string.IsNullOrEmpty(www.error) || www.assetBundle == null)
            {
                state = DownLoadState.LoadFailure;
                OutLog.Error("AssetBundleLoader", "load " + filePath + fileName + " failed: " + www.error);
            }
            else
            {
                assetBundle = www.assetBundle;
                state = DownLoadState.Loaded;
            }
        }

        /// <summary>
        /// Frees the bundle; true also destroys the assets taken out of it.
        /// </summary>
        public void UnloadAssetBundle(bool unloadAllLoadedObjects)
        {
            if (assetBundle != null)
            {
                assetBundle.Unload(unloadAllLoadedObjects);
                assetBundle = null;
            }
            state = DownLoadState.Init;
        }
    }
}
