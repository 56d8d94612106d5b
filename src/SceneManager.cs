/*
 * Keeps the scene's entities in one map keyed by id and feeds that map from server AOI records.
 * Records that arrive before the scene has loaded are buffered. LoadMap starts the load and
 * LoadMapCallback sets IsSceneLoaded; from then on, Update drains the buffers, preloads lights and
 * advances light and boll movement every frame. Every entity enters through
 * EntityAdd(EntityParent) and leaves through EntityLeave, which keep the per-type counters and
 * World.myself in step and call EnterWorld and LeaveWorld. Light and spore entities are reused
 * from the EntityLight pools when possible.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Com.Net;
using Com.Core;
using Com.Data;

public class SceneManager
{
    private static volatile SceneManager instance = null;
    public static SceneManager Instance
    {
        get
        {
            if (instance == null) {
                instance = new SceneManager ();
            }
            return instance;
        }
    }

    public int mapId;
    public TMap tmap;
    public bool IsSceneLoaded = false;  //是否加载了场景
    public bool IsCleanUp = false;     // 是否已经清理

    //sprite 管理
    public int playerCount = 0;
    /// <summary>
    /// These counters change only in EntityAdd and EntityLeave, so they follow entityList;
    /// lightCount also decides when Update preloads lights.
    /// </summary>
    public int lightCount = 0;
    public int sporeCount = 0;

    /// <summary>
    /// Budget for the preload loop in Update; that loop spends it down to zero, and it is reset to
    /// 10 at the end of each loaded frame.
    /// </summary>
    private int prepCreateLightPerFrame = 10;           //每帧 预生成光子数
    private List<PlayerInfoData> aoiInfoList = new List<PlayerInfoData> ();         // 玩家列表
    private List<MonsterInfoData> aoiLightList = new List<MonsterInfoData>();     // 光子列表
    /// <summary>
    /// Holds each live entity once by id; adding an id that is already present does nothing.
    /// </summary>
    private Dictionary<uint, EntityParent> entityList = new Dictionary<uint, EntityParent>();           // 全部实体列表

    public Dictionary<uint, EntityParent> EntityList
    {
        get { return entityList; }
    }

    public SceneManager ()
    {
    }

    // 每帧循环
    public void Update ()
    {
        if (IsSceneLoaded) { // 添加玩家 及 光子
            // Buffered players are taken from the end, so they enter in reverse arrival order;
            // with the scene loaded, each call creates the entity instead of buffering it again.
            while (aoiInfoList.Count > 0) {
                EntityAdd (aoiInfoList[aoiInfoList.Count - 1]);
                aoiInfoList.RemoveAt (aoiInfoList.Count - 1);
            }
            // Preloads only while no light records are pending and the pool holds fewer than a
            // fifth of the live lights: lightCount 120 gives 24, so a pool of 10 triggers up to 10
            // preloads this frame.
            if (aoiLightList.Count == 0 && (int)(lightCount * 0.2f) > EntityLight.lightCollector.Count) {
                while (prepCreateLightPerFrame > 0) {
                    // Random.Range with int bounds excludes the upper one, so cfgId lies in
                    // 150001..150009.
                    new EntityLight (EntityType.Light) { id = 0, weight = 1, cfgId = UnityEngine.Random.Range(150001, 150010), bornType = 1, X = 1000, Y = 1000 }.PrepLoad();
                    prepCreateLightPerFrame--;
                }
            }
            while (aoiLightList.Count > 0) {
                EntityAdd (aoiLightList[aoiLightList.Count - 1]);
                aoiLightList.RemoveAt (aoiLightList.Count - 1);
            }
            // 每帧追加移动
            foreach (EntityParent entity in entityList.Values) {
                if(entity is EntityLight)
                {
                    (entity as EntityLight).MoveStep();          //=====每帧追加移动非贝兹线路程
                }
                else if(entity is EntityBoll)
                {
                    (entity as EntityBoll).MoveStep();          //=====每帧追加移动非贝兹线路程
                }
            }
            prepCreateLightPerFrame = 10;
        }
    }

    //缓存AOI信息  
    private void AddAoiInfo (PlayerInfoData player)
    {
        aoiInfoList.Add (player);
    }
    private void AddAoiInfo (MonsterInfoData light)
    {
        aoiLightList.Add (light);
    }

    public void EntityAdd (PlayerInfoData player)
    {
        // Before the scene is loaded the record is only queued; Update replays it once
        // IsSceneLoaded is set.
        if (!IsSceneLoaded) {    //未加载地图
            AddAoiInfo (player);
            return;
        }
        // Ids already in the scene are dropped, so a repeated enter message has no effect.
        if (entityList.ContainsKey (player.idRole)) {
            return;
        }
        // Positions arrive scaled by 100, so usPosX 12345 becomes X 123.45. The local player's own
        // role becomes EntityMyself; every other role becomes a Snake EntityBoll.
        if (player.idOwner == World.myself.id) { // 本机
            EntityMyself entity = new EntityMyself ();
            entity.id = player.idRole;
            entity.ownerId = player.idOwner;
            entity.state = player.dwEffect;
            entity.name = player.name;
            entity.X = player.usPosX / 100f;
            entity.Y = player.usPosY / 100f;
            entity.weight = player.dwWeight / 100;
            entity.cfgId = (int)player.dwBaseLook;
            entity.face = player.usDir;
            EntityAdd(entity);
        } else { // 其它玩家
            EntityBoll entity = new EntityBoll(EntityType.Snake);
            entity.id = player.idRole;
            entity.ownerId = player.idOwner;
            entity.state = player.dwEffect;
            entity.name = player.name;
            entity.X = player.usPosX / 100f;
            entity.Y = player.usPosY / 100f;
            entity.weight = player.dwWeight / 100;
            entity.cfgId = (int)player.dwBaseLook;
            entity.face = player.usDir;
            EntityAdd(entity);
        }
    }

    public void EntityAdd (MonsterInfoData monster)
    {
        if (!IsSceneLoaded) {    //未加载地图 缓存数据 等待主角加载完开始生产
            AddAoiInfo (monster);
            return;
        }
        if (entityList.ContainsKey (monster.id)) {
            return;
        }
        // Thorns get the fixed cfgId 130001 and use their own id as owner.
        if (monster.ucTypeType == (int)EntityType.Thorn) {
            EntityBoll entity = new EntityBoll(EntityType.Thorn);
            entity.id = monster.id;
            entity.ownerId = monster.id;
            entity.X = monster.usPosX / 100f;
            entity.Y = monster.usPosY / 100f;
            entity.weight = monster.weight / 100;
            entity.cfgId = 130001;
            entity.face = monster.usDir;
            EntityAdd(entity);
        } else if (monster.ucTypeType == (int)EntityType.Light) {
            // A pooled light keeps the cfgId it had, so a random one is drawn only when cfgId is
            // still 0.
            EntityLight entity = NewEntityLight();
            entity.id = monster.id;
            // Weight is truncated after scaling: 250 becomes 2.5, stored as 2.
            entity.weight = (uint)(monster.weight / 100f);
            entity.bornType = 1;
            if (entity.cfgId == 0)
            {
                entity.cfgId = UnityEngine.Random.Range(150001, 150010);
            }
            entity.X = monster.usPosX / 100f;
            entity.Y = monster.usPosY / 100f;
            EntityAdd(entity);
        } else if (monster.ucTypeType == (int)EntityType.Spore) {
            // Spores are pooled per config id, which the record carries in idOwner; record types
            // other than thorn, light and spore are ignored.
            EntityLight entity = NewEntitySpore((int)monster.idOwner);
            entity.id = monster.id;
            entity.cfgId = (int)monster.idOwner; // 孢子 IdOwner 存储

            entity.weight = (uint)(monster.weight / 100f);

            entity.X = monster.usPosX / 100f;
            entity.Y = monster.usPosY / 100f;
            EntityAdd(entity);
        }
    }

    public void EntityAdd (EntityParent entity)
    {
        // The only place entities are inserted into entityList. Counters and World.myself are
        // updated before EnterWorld runs, and any add clears IsCleanUp. Types outside the switch,
        // such as Thorn, are stored but counted nowhere.
        if (!entityList.ContainsKey(entity.id)) {
            IsCleanUp = false;
            entityList[entity.id] = entity;
            switch (entity.type) {
                case EntityType.Myself:
                    World.myself.Add(entity.id, (EntityMyself)entity);
                    playerCount++;
                    break;
                case EntityType.Snake:
                    playerCount++;
                    break;
                case EntityType.Light:
                    lightCount++;
                    break;
                case EntityType.Spore:
                    sporeCount++;
                    break;
            }
            entity.EnterWorld();
        }
    }

    public void EntityLeave(uint id)
    {
        // Mirrors EntityAdd: the counters and World.myself entry are undone, LeaveWorld runs
        // before the entry is removed, and SoundManager is then told the id left.
        if (entityList.ContainsKey(id)) {
            EntityParent entity = entityList[id];
            switch (entity.type) {
                case EntityType.Myself:
                    World.myself.Remove(entity.id);
                    playerCount--;
                    break;
                case EntityType.Snake:
                    playerCount--;
                    break;
                case EntityType.Light:
                    lightCount--;
                    break;
                case EntityType.Spore:
                    sporeCount--;
                    break;
            }
            entity.LeaveWorld();
            entityList.Remove(id);
            SoundManager.EntityLeave(id);
        } else { // 主机在 加载场景之前收到的aoi信息，"离去"状态
            {
                PlayerInfoData player;
                // An unknown id may still be waiting in a buffer; the first matching player record
                // and the first matching light record are dropped so Update never spawns them.
                for (int i = 0; i < aoiInfoList.Count; i++) {
                    player = aoiInfoList[i];
                    if (player.idRole == id) {
                        aoiInfoList.RemoveAt(i);
                        break;
                    }
                }
            }
            {
                for (int i = 0; i < aoiLightList.Count; i++)
                {
                    var light = aoiLightList[i];
                    if(light.id == id)
                    {
                        aoiLightList.RemoveAt(i);
                        break;
                    }
                }
            }
        }
    }

    public void EntityMoveByCheck(uint id, ulong serverTick, 
        Vector2 curPos, Vector2 checkPos, 
        int currFace, int destFace, MOVE_MODE ucMode, float speed)
    {
        // Spores take only the checked position; any other id is looked up as an EntityBoll and
        // ignored if that gives null.
        var light = GetEntity<EntityLight>(id);
        if (light != null && light.type == EntityType.Spore)
        {
            light.MoveByCheck(checkPos);
        }
        else
        {
            var boll = GetEntity<EntityBoll>(id);
            if (boll == null)
            {
                return;
            }
            boll.MoveByCheck(checkPos, curPos, currFace, destFace, ucMode,speed);
        }
    }

    public void EntityKickBack(uint id, Vector3 target,int destFace)
    {
        var boll = GetEntity<EntityBoll>(id);
        if (boll == null)
        {
            return;
        }
        // Only x and y of target are used.
        boll.controller.KickBack(target.x,target.y, destFace);
    }

    public void EntityAttrUpdate (uint id, AttrType type, uint value1, uint value2)
    {
        // Updates for ids not in the scene are ignored.
        if (entityList.ContainsKey (id)) {
            entityList[id].UpdateAttr (type, value1, value2);
        }
    }

    private EntityLight NewEntityLight ()
    {
        // Reuses a queued pooled light and clears its inCollector flag; otherwise a new Light
        // entity is made.
        if (EntityLight.lightCollector.Count > 0) {
            EntityLight entity = EntityLight.lightCollector.Dequeue ();
            entity.inCollector = false;
            return entity;
        } else {
            return new EntityLight (EntityType.Light);
        }
    }

    private EntityLight NewEntitySpore (int cfgId)
    {
        // The spore pool is looked up by config id; a missing key or an empty queue falls back to
        // a new Spore entity.
        if (EntityLight.sporeCollector.ContainsKey(cfgId) && EntityLight.sporeCollector[cfgId].Count > 0) {
            EntityLight entity = EntityLight.sporeCollector[cfgId].Dequeue ();
            entity.inCollector = false;
            return entity;
        } else {
            return new EntityLight (EntityType.Spore);
        }
    }

    public void LoadMap(int mapId)
    {
        IsCleanUp = false;
        // The argument is replaced by the fixed id 110001, so the comparison and load below always
        // use that map.
        mapId = 110001;
        SoundManager.RemoveEnityAudio();
        Singleton<LoginView>.Instance.CloseView(0);
        Singleton<BestView>.Instance.CloseView(0);
        // The loading view opens only while the player's resources are not yet loaded.
        if (!World.myself.isLoadedRes)
        {
            Singleton<LoadingView>.Instance.OpenView(0f);

        }
        SoundManager.PlayMusic(0);
        // Asking for the map already loaded only restarts the music and shows the main UI;
        // IsSceneLoaded and the entities stay as they are.
        if (mapId == this.mapId) {
            SoundManager.PlayMusic(240005);
            ViewTree.mainui.SetActive(true);
            return;
        }
        this.mapId = mapId;
        // Cleared so that AOI records arriving during the load are buffered until LoadMapCallback
        // sets it again.
        IsSceneLoaded = false;
        tmap = TData<TMap>.GetData(mapId);
        if (MainCamera.Instance != null) {
            MainCamera.Instance.UpdateMapBound();
        }

        // Both paths end in LoadMapCallback: either through the asset manager, or through a
        // TimerHeap delay of 500 after loading the scene by name.
        if (AppStart.UseAssetbundle)
        {
            AssetManager.Instance.LoadSceneLevel(mapId, LoadMapCallback);
        }
        else
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene(mapId.ToString());
            TimerHeap.AddTimer(500, 0, () => {
                LoadMapCallback(null);
            });
        }
    }

    /// <summary>
    /// obj is not read. Setting IsSceneLoaded lets the next Update spawn everything buffered during
    /// the load; the camera and the music start later on timers of 100 and 1000.
    /// </summary>
    private void LoadMapCallback(GameObject obj)
    {
        if (World.myself.isLoadedRes)
        {
            Singleton<LoadingView>.Instance.LoadFinish(1f);

        }

        IsSceneLoaded = true;
        Singleton<ConfirmView>.Instance.CloseView(0);
        Singleton<MainView>.Instance.OpenView(0);

        TimerHeap.AddTimer(100, 0, () => {
            LoadMainCamera();
        });
        TimerHeap.AddTimer(1000, 0, () => {
            SoundManager.PlayMusic(240005);
        });

    }

    private bool hasLoadMainCamera = false;
    /// <summary>
    /// 加载镜头控制器
    /// </summary>
    private void LoadMainCamera()
    {
        // This flag makes repeated map loads create only one main camera, which is placed under
        // World.driver.
        if (hasLoadMainCamera)
        {
            return;
        }
        hasLoadMainCamera = true;

        var go = ResManager.Instance.Load("Default/Main_Camera", null) as GameObject;
        var camera = GameObject.Instantiate(go) as GameObject;
        camera.name = "camera_main";
        camera.AddComponent<Com.Core.MainCamera>();
        camera.transform.parent = World.driver;
    }

    /// <summary>
    /// 获取实体
    /// </summary>
    /// <returns>The entity.</returns>
    /// <param name="id">Identifier.</param>
    public EntityParent GetEntity(uint id)
    {
        if (entityList.ContainsKey(id)) {
            return entityList[id];
        }
        return null;
    }

    /// <summary>
    /// 获取实体
    /// </summary>
    /// <returns>The entity.</returns>
    /// <param name="id">Identifier.</param>
    public T GetEntity<T>(uint id) where T:EntityParent
    {
        // Null both when the id is unknown and when the entity is not a T.
        return GetEntity(id) as T;
    }

    public void RemoveAllPlayer()
    {
        // Removes every entity, not only players, and empties both buffers so nothing pending
        // spawns later.
        IsCleanUp = true;

        // Keys are copied first because EntityLeave removes from entityList, and removing while
        // enumerating it would throw.
        List<uint> keys = new List<uint>();
        aoiInfoList.Clear();
        aoiLightList.Clear();
        foreach (uint id in entityList.Keys)
        {
            keys.Add(id);
        }
        foreach(uint id in keys)
        {
            this.EntityLeave(id);
        }
        ControlStick.Instance.Reset();
    }
}
