/*
 * Provides the shared open, load and close cycle for UI windows, with each subclass a singleton
 * through Singleton<T>. OpenView goes through ShowView, which either starts a foreground LoadView
 * when no GameObject exists yet or reactivates the existing one, optionally fading it in. LoadView
 * fetches the prefab from an asset bundle or from ResManager and hands it to LoadViewCallback. The
 * callback instantiates it, indexes its descendants by name, runs Init and shows it only when an
 * open was requested. Showing and closing register and unregister the view with ViewManager, and
 * subclasses steer all of this by overriding the virtual properties and hooks.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 可视化界面基类,处理自动生成视图关系，只需要继承这个类，不用关建视图关系.
/// </summary>
public class BaseView<T> : Singleton<T>, IView where T : new()
{
    /// <summary>
    /// Decides in LoadViewCallback whether the freshly loaded object is activated; LoadView sets it
    /// true for a foreground load and false for a background preload.
    /// </summary>
    protected bool isFirstOpen = true;   //第一次就打开的
    /// <summary>
    /// Set by ShowView before any loading starts, so a second open request during an async load
    /// returns early.
    /// </summary>
    public bool isOpened = false;   //单独给窗口控制
    /// <summary>
    /// True from the moment a load is requested, not when it finishes, so LoadView never starts a
    /// second load; a failed load and DestoryHelp reset it.
    /// </summary>
    protected bool isLoaded = false;    //加载资源中
    protected bool isInited = false; // 完成初始化
    /// <summary>
    /// Set when LoadView is called in the foreground while a load is already pending;
    /// LoadViewCallback then shows the object even if the load began as a background preload.
    /// </summary>
    protected bool isSecondOpen = false; // 如果再资源还没有加载前就再次请求打开

    /// <summary>
    /// Holds the asset path built by the last LoadView.
    /// </summary>
    protected string path = null;
    protected UIPanel panel;
    protected TweenAlpha tweenAlpha;

    public Transform transform { get; private set; }

    /// <summary>
    /// Maps each descendant's name to its Transform; FillNameData fills it once per loaded object
    /// and the Find helpers read it.
    /// </summary>
    protected Dictionary<string, Transform> m_name2transform = new Dictionary<string, Transform>();
    private GameObject mGameObject;
    /// <summary>
    /// 打开UI是否为全屏,true的话，打开时会隐藏其他全屏UI
    /// </summary>
    public virtual bool isFullUI { get { return false; } }

    /// <summary>
    /// While a mutex view is open, ViewManager.isOpenMutexUI blocks ShowView on every other
    /// mutex view.
    /// </summary>
    public virtual bool isMutexUI { get { return false; } }

    public virtual bool isAssetBundle { get { return true; } }

    /// <summary>
    /// 异步加载,减轻其它UI卡顿
    /// </summary>
    public virtual bool isAsyncLoad
    {
        get
        {
            return true;
        }
    }
    /// <summary>
    /// 界面关闭时销毁面板
    /// </summary>
    public virtual bool isDestory
    {
        get { return false; }
    }

    /// <summary>
    /// 打开UI是否隐藏主界面
    /// </summary>
    public virtual bool isCloseMainUI { get { return true; } }

    /// <summary>
    /// 子界面需要加载的prefab的名称
    /// </summary>
    public virtual string prefabName { get { return null; } }   //UI的名字

    /// <summary>
    /// 子界面的名称
    /// </summary>
    public virtual string viewName { get { return null; } }

    /// <summary>
    /// UI的类型
    /// </summary>
    public virtual ViewType viewType  
    {
        get
        {
            return ViewType.NormalView;
        }
    }

    /// <summary>
    /// 界面所属的层类型
    /// </summary>
    public virtual ViewLayer layerType
    {
        get { return ViewLayer.UI2; }
    }

    /// <summary>
    /// 界面所属的GameObject
    /// </summary>
    public GameObject gameObject
    {
        get { return mGameObject; }
        set
        {
            // Accepts only the first non-null object and ignores later assignments while it
            // exists; after DestoryHelp destroys it, Unity's null comparison reports it as null,
            // so the next load can assign a new object.
            if (mGameObject == null && value != null)
            {
                mGameObject = value;
                // Caches the transform together with the object so the public transform property
                // stays in step.
                transform = mGameObject.transform;
            }
        }
    }

    public virtual void Update() { } //windows的Update，可实现子界面的Update

    /// <summary>
    /// 窗口销毁
    /// </summary>
    public virtual void Destory() { }
    public virtual void SetActiveCallback() { }

    public virtual void HideCallback() { }
    public virtual void RegisterUpdateHandler() { }

    public virtual void CancelUpdateHandler() { }


    public virtual void DataUpdate(object sender, int code) { }

    /// <summary>
    /// 打开界面
    /// </summary>
    public virtual void OpenView(float duration = 0f)
    {
        // Overrides of OpenView must still reach ShowView, which holds the mutex check, the
        // already-open check and the load logic.
        ShowView(duration);
    }
    /// <summary>
    /// 关闭界面
    /// </summary>
    /// <param name="duration">关闭时的动画时间，引擎自带动态计数的功能。</param>
    public virtual void CloseView(float duration = 0f)
    {
        // Returns early only when the view is both closed and initialised; before Init has run,
        // the close still goes through and clears isOpened and the mutex flag even though there is
        // no object to hide.
        if (!isOpened && (isInited == true))
            return;
        isOpened = false;
        if (isMutexUI)
            ViewManager.isOpenMutexUI = false;


        // The hooks, the handler cancel, UnRegister and the hiding run only when an object exists;
        // a view that is still loading just has its flags cleared.
        if (gameObject != null)
        {
            HanderBeforeCloseView();
            CancelUpdateHandler();
            ViewManager.UnRegister(this);   //预先取消界面, 以防在关闭动画的途中再次被触发打开	

            CloseViewHelp(duration);
        }
      
    }


    /// <summary>
    /// 加载界面资源
    /// </summary>
    public virtual void LoadView(bool isInBackground = true)
    {
        // A load is already pending or done, so a foreground request only records that the result
        // must be shown.
        if (isLoaded)
        {
            isSecondOpen = !isInBackground;
        }
        else
        {
            // isInBackground true is a preload: the object will be created inactive and not
            // registered.
            isFirstOpen = !isInBackground;
            isLoaded = true;
            // The source is chosen by the global AppStart.UseAssetbundle switch; the bundle route
            // may call back later when isAsyncLoad is true, while the ResManager route calls
            // LoadViewCallback before LoadView returns.
            if (AppStart.UseAssetbundle)
            {
                // For example a prefabName of "BagView" gives "BagView.assetbundle" here and
                // "AssetBundle/UI/BagView" on the resource route.
                path = this.prefabName + ".assetbundle";
                AssetManager.Instance.LoadAsset<GameObject>(path, LoadViewCallback, this.viewName, false, isAsyncLoad);
            }
            else
            {
                path = "AssetBundle/UI/" + this.prefabName;
                LoadViewCallback(ResManager.Instance.Load(path) as GameObject);

            }

        }
    }

    protected virtual void Init()
    {
    }

    protected virtual void HanderAfterOpenView()
    {
        if(this.isFullUI == true)
        {
            World.cameraUI2.clearFlags = CameraClearFlags.Depth;
            EventDispatcher.TriggerEvent(UIEvent.OpenFullUI);
        }
   
    }

    protected virtual void HanderBeforeCloseView()
    {
         if (this.isFullUI == true)
         {
          World.cameraUI2.clearFlags = CameraClearFlags.Depth;
         EventDispatcher.TriggerEvent(UIEvent.CloseFullUI);
         }
       
    }

    /// <summary>
    /// 窗口加载在本类中弄成虚函数，可根据外部自行修改处理加载函数
    /// </summary>
    protected virtual void LoadViewCallback(GameObject prefab)
    {
        // A failed load is forgotten, so a later open tries the load again.
        if (prefab == null)
        {
            // Clearing isOpened also lets the next ShowView get past its already-open check.
            this.isLoaded = false;
            this.isOpened = false;
            return;
        }

        // Instantiates the prefab under the parent that ViewTree returns for this viewType.
        gameObject = NGUITools.AddChild(ViewTree.GetParentObject(viewType), prefab);

        // The prefab root must carry a UIPanel, because ShowView and CloseViewHelp drive the fades
        // through this panel.
        panel = gameObject.GetComponent<UIPanel>();
        panel.alpha = 1;

        UIUtils.SetLayer(gameObject, layerType);
        // Names are indexed before Init, so overrides of Init can use FindTransform and the other
        // Find helpers.
        FillNameData(gameObject.transform);
        Init();
        this.isInited = true;
        // Worked case: a background preload set isFirstOpen false, then ShowView asked again
        // before the callback and set isSecondOpen, so the object is now shown and registered.
        if (this.isSecondOpen == true)
        {
            this.isFirstOpen = true;
        }
     
        // A preloaded object stays inactive and unregistered until ShowView activates it.
        gameObject.SetActive(isFirstOpen);

        if (isFirstOpen == true)
        {
            OpenViewHelp();
        }
    }

    /// <summary>
    /// Opens the view unless another mutex view is open or this one is already open; both flags are
    /// set before loading, so repeated calls during an async load do nothing.
    /// </summary>
    void ShowView(float alphaDuration = 0)
    {
        //当有互斥界面打开时，便不再创建界面
        if ((ViewManager.isOpenMutexUI == true) && (this.isMutexUI == true))
            return;

        //当窗口已经打开，并且是普通窗口则不管理
        if ((this.isOpened == true))
        {
            return;
        }

        this.isOpened = true;
        if (isMutexUI)
            ViewManager.isOpenMutexUI = true;
        if (gameObject == null)
        {
            LoadView(false);
        }
        else
        {
            // An inactive object is shown again either with an eased alpha tween from 0 to 1 over
            // alphaDuration seconds, or at once at full alpha and unit scale.
            if (!gameObject.activeInHierarchy)
            {
                if (alphaDuration > 0)
                {
                    panel.alpha = 0f;
                    tweenAlpha = TweenAlpha.Begin(gameObject, alphaDuration, 1f);  //TweenAlpha会自动一开始就隐藏了物体...需要效调
                    tweenAlpha.method = UITweener.Method.EaseInOut;
                }
                else
                {
                    panel.alpha = 1;
                    gameObject.transform.localScale = Vector3.one;
                }

                gameObject.SetActive(true);

            }
            else
            {
                // When the object is already active, only the alpha and scale are reset, without a
                // tween.
                panel.alpha = 1;
                gameObject.transform.localScale = Vector3.one;
            }

            // A loaded object is registered here; a freshly loaded one is registered from
            // LoadViewCallback.
            OpenViewHelp();
        }
    }

    /// <summary>
    /// Registers with ViewManager first, which hides other full-screen views and assigns panel
    /// depths, then attaches the update handler and runs the after-open hook.
    /// </summary>
    void OpenViewHelp()
    {	

        ViewManager.Register(this);

        RegisterUpdateHandler();

        HanderAfterOpenView();
    }

    /// <summary>
    /// Destroys the loaded object, asks Unity to unload unused assets and clears the name map so
    /// the next load rebuilds it.
    /// </summary>
    void DestoryHelp()
    {
        if (gameObject != null)
        {
            GameObject.Destroy(gameObject);
            Resources.UnloadUnusedAssets();
            // The next load fills the name map from the new object.
            m_name2transform.Clear();

            this.isLoaded = false;
        }
    }

    /// <summary>
    /// Hides the object either by tweening the panel alpha from 1 to 0 over duration seconds or by
    /// deactivating it at once; views with isDestory then also run the Destory hook and are torn
    /// down, so the next open reloads the prefab.
    /// </summary>
    protected virtual void CloseViewHelp(float duration = 0f)
    {
        if (gameObject)
        {
            if (duration > 0)
            {
                panel.alpha = 1f;
                tweenAlpha = TweenAlpha.Begin(gameObject, duration, 0f);
                tweenAlpha.method = UITweener.Method.EaseInOut;
            }
            else
            {
                gameObject.SetActive(false);
            }
        }

        if (this.isDestory == true)
        {
            Destory();
            DestoryHelp();
            this.isLoaded = false;
        }

    }

    /// <summary>
    /// Walks all descendants depth first, excluding the root itself, and on duplicate names keeps
    /// the first one met: for a root with children A and B that each hold a child named Label, the
    /// Label under A is kept.
    /// </summary>
    void FillNameData(Transform rootTransform)
    {
        int childCount = rootTransform.childCount;

        for (int i = 0; i < childCount; i++)
        {
            Transform childTransform = rootTransform.GetChild(i);

            string key = childTransform.name;
            if (m_name2transform.ContainsKey(key) == false)
            {
                m_name2transform.Add(key, childTransform);

            }
            FillNameData(childTransform);
        }
    }

    /// <summary>
    /// Logs an error and returns null when the name was not indexed, so callers must check the
    /// result.
    /// </summary>
    protected Transform FindTransform(string transformName)
    {
        if (m_name2transform.ContainsKey(transformName))
            return m_name2transform[transformName];

        OutLog.Error(this, "cannot find " + transformName);
        return null;
    }

    protected V FindComponent<V>(string name) where V : Component
    {
        var transform = FindTransform(name);
        if (transform == null)
            return null;

        return transform.GetComponent<V>();
    }

    /// <summary>
    /// Searches the named transform and its descendants, inactive ones included, and returns the
    /// first match or null.
    /// </summary>
    protected V FindComponentInChildren<V>(string name) where V : Component
    {
        var transform = FindTransform(name);
        if (transform == null)
            return null;

        var components = transform.GetComponentsInChildren<V>(true);
        if (components.Length == 0)
            return null;

        return components[0];
    }
}

/// <summary>
/// Gives list or grid items the same name lookups as BaseView, without the view lifecycle; the map
/// stays empty until a subclass calls FillNameData, and lookups before that only log errors.
/// </summary>
public class ItemView
{
    /// <summary>
    /// 界面所属的Transform
    /// </summary>
    public Transform transform;

    protected Dictionary<string, Transform> m_name2transform = new Dictionary<string, Transform>();
    protected void FillNameData(Transform rootTransform)
    {
        int childCount = rootTransform.childCount;

        for (int i = 0; i < childCount; i++)
        {
            Transform childTransform = rootTransform.GetChild(i);

            string key = childTransform.name;
            if (m_name2transform.ContainsKey(key) == false)
            {
                m_name2transform.Add(key, childTransform);

            }
            FillNameData(childTransform);
        }
    }

    protected Transform FindTransform(string transformName)
    {
        if (m_name2transform.ContainsKey(transformName))
            return m_name2transform[transformName];

        OutLog.Error(this, "cannot find " + transformName);
        return null;
    }

    protected V FindComponent<V>(string name) where V : Component
    {
        var transform = FindTransform(name);
        if (transform == null)
            return null;

        return transform.GetComponent<V>();
    }

    protected V FindComponentInChildren<V>(string name) where V : Component
    {
        var transform = FindTransform(name);
        if (transform == null)
            return null;

        var components = transform.GetComponentsInChildren<V>(true);
        if (components.Length == 0)
            return null;

        return components[0];
    }
    /// <summary>
    /// Both position setters keep the current z so only x and y change; SetLocalPos works relative
    /// to the parent and SetPos in world space.
    /// </summary>
    public void SetLocalPos(float x, float y)
    {
        transform.localPosition = new Vector3(x, y, transform.localPosition.z);
    }

    public void SetPos(float x, float y)
    {
        transform.position = new Vector3(x, y, transform.position.z);
    }

    public void SetActive(bool active)
    {

        transform.gameObject.SetActive(active);

    }
}
