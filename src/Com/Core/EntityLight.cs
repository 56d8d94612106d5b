/*
 * Manages food lights and spores, which are recycled rather than destroyed. LeaveWorld parks a
 * loaded object at collectorPos, deactivates it and queues the entity in a static collector, keyed
 * by cfgId for spores. EnterWorld on an entity that still owns its object only reinitializes it
 * and skips the resource load, while PrepLoad loads a fresh object and sends it straight into the
 * collector. Sprites come from the static LightPools table, and spores follow network positions
 * through a small queue consumed one point per MoveStep call.
 */
using Com.Core;
using Com.Data;
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Com.Core
{

    public class LightPools
    {
        public LightPools()
        {

        }
        /// <summary>
        /// 各种sprite的资源池，直接不需要加载！        
        /// </summary>
        private static Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();

        /// <summary>
        /// 设置指定名称的对应的sprite     
        /// </summary>
        public static void SetSprite(string name, Sprite sp)
        {
            // A second sprite under the same name is rejected with an error, and the first one is
            // kept.
            if(sprites.ContainsKey(name))
            {
                Debug.LogError("ERROR:have contain sprite="+name);
            }
            else
            {
                sprites[name] = sp;
            }
        }

        /// <summary>
        /// 获得指定名称的对应的sprite     
        /// </summary>
        public static Sprite GetSprite(string name)
        {
            if(sprites.ContainsKey(name))
            {
                return sprites[name];
            }
            // A missing name is logged and yields null.
            OutLog.Error(null, "don't contains light sprite:" + name);
            return null;
        }
    }


    public class EntityLight : EntityParent
    {
        /// <summary>
        /// Parked lights waiting for reuse, filled by LeaveWorld.
        /// </summary>
        public static Queue<EntityLight> lightCollector = new Queue<EntityLight>();
        /// <summary>
        /// Parked spores, one queue per cfgId so a reused spore keeps its model.
        /// </summary>
        public static Dictionary<int, Queue<EntityLight>> sporeCollector = new Dictionary<int, Queue<EntityLight>>();
        /// <summary>
        /// Far-away spot where parked objects are moved before being deactivated.
        /// </summary>
        public static Vector3 collectorPos = new Vector3(1000f, 1000f, 1000f);

        /// <summary>
        /// Value 1 makes a light grow in from zero when shown; see ShowReborn.
        /// </summary>
        public int bornType;
        /// <summary>
        /// Set when the entity is queued in a collector; while it is set, LeaveWorld only marks the
        /// entity as left.
        /// </summary>
        public bool inCollector = false;
        public TLight cfg;
        public SpriteRenderer headSpriteRenderer;

        private const int BUFFERD_MOVE_SETP = 20;
        private Queue<Vector2> moveinfo = new Queue<Vector2>(BUFFERD_MOVE_SETP);
        public EntityLight(EntityType eType=EntityType.Light)
        {
            type = eType;            
        }

        protected override void LoadResFinishCallback(GameObject prefab)
        {
            base.LoadResFinishCallback(prefab);
            // The base callback does not stop for lights that have left, which PrepLoad relies on,
            // so the object already exists but has been parked; it is not initialized or shown.
            if(isLeaveWorld)
            {
                return;
            }

            InitLight();
            ShowReborn();            
        }

        private void InitLight()
        {
            // Pooled objects were deactivated on leaving, so they are switched back on.
            if (GameObject.activeInHierarchy == false)
                GameObject.SetActive(true);

            // Points queued before the entity was parked are discarded.
            moveinfo.Clear();

            if (type == EntityType.Light)
            {
                GameObject.name = "light__" + type + "_" + id;
            }
            else if (type == EntityType.Spore)
            {
                GameObject.name = "spore__" + type + "_" + id;
            }
            GameObject.layer = LayerMask.NameToLayer("Light");

            Pos(X, Y);
            headSpriteRenderer = GameObject.transform.GetComponent<SpriteRenderer>();
            if (cfg != null)
            {
                scale = radius / cfg.radius;
                headSpriteRenderer.sprite = LightPools.GetSprite(cfg.spriteName);
            }
            headSpriteRenderer.sortingOrder = (int)(radius * 100);
        }

        public override void LeaveWorld()
        {
            isLeaveWorld = true;
            // Lights and spores are parked only if an object exists and they are not queued
            // already, so an entity never enters a collector twice.
            if (GameObject != null && !inCollector)
            {
                if (type == EntityType.Light)
                {
                    if (GameObject)
                    {
                        GameObject.transform.position = collectorPos;
                        GameObject.SetActive(false);
                    }
                    lightCollector.Enqueue(this);                    
                    inCollector = true;
                }
                else if (type == EntityType.Spore)
                {
                    if (GameObject)
                    {
                        GameObject.transform.position = collectorPos;
                        GameObject.SetActive(false);
                    }
                    if (!sporeCollector.ContainsKey(cfgId))
                    {                        
                        sporeCollector.Add(cfgId, new Queue<EntityLight>());
                    }
                    sporeCollector[cfgId].Enqueue(this);
                    inCollector = true;
                }
                else
                {
                    // Any other type is destroyed outright.
                    GameObject.Destroy(GameObject);
                }
            }
        }

        /// <summary>
        /// Called by the base loader after instantiation; an entity already marked as left, as
        /// PrepLoad does, is parked at once.
        /// </summary>
        protected override void InitAfterScript()
        {
            if (isLeaveWorld == true) {
                LeaveWorld();
            }

        }

        private void ShowReborn()
        {
            if (GameObject != null)
            {
                // Only reborn lights animate: scale starts at zero and tweens to full size over
                // 0.3 seconds with ease-in, while everything else snaps to size.
                if(bornType == 1&&type==EntityType.Light)
                {
                    GameObject.transform.localScale = Vector3.zero;
                    TweenScale.Begin(GameObject, 0.3f, Vector3.one * scale).method = UITweener.Method.EaseIn;
                }
                else
                {
                    GameObject.transform.localScale = Vector3.one * scale;
                }                
            }
        }

        /// <summary>
        /// Marks the entity as left before loading, so the new object is instantiated and then
        /// parked by InitAfterScript without being shown.
        /// </summary>
        public void PrepLoad()
        {
            isLeaveWorld = true;
            base.EnterWorld();
        }

        public override void EnterWorld()
        {            
            isLeaveWorld = false;
            // With no object yet, the model is loaded; otherwise the pooled object is reused and
            // only reinitialized.
            if (GameObject == null)
            {
                base.EnterWorld();                
            }
            else
            {
                InitLight();
                ShowReborn();                
            }
        }

        public override uint weight
        {
            get
            {
                return _weight;
            }
            set
            {
                _weight = value;
                // Same mass and radius formulas as balls but without the radius cap; weight 100
                // gives a radius of about 0.754.
                mass = Math.Floor(Math.Pow(_weight / (float)Math.PI, 6) / 130 + 2);
                radius = (Mathf.Pow(_weight / (float)Math.PI / 2, 0.5f) + 0.2f) * 0.5f * 0.36f;
                if (headSpriteRenderer)
                    headSpriteRenderer.sortingOrder = (int)(radius * 100);

                if(Transform)
                    Transform.position = new Vector3(Transform.position.x, Transform.position.y, Z);

                if (cfg != null)
                {
                    scale = radius / cfg.radius;
                }
            }
        }

        public void MoveByCheck(Vector2 target)
        {
            // Only spores buffer moves; calls for lights are ignored. At most 17 old points are
            // kept, then the midpoint between the current position and the target is queued,
            // followed by the target itself.
            if (type == EntityType.Spore)
            {
                while (moveinfo.Count >= 18)
                {
                    moveinfo.Dequeue();
                }
                Vector2 lastTarget = new Vector2(Transform.position.x, Transform.position.y);
                float stepDistanceX = (target.x - Transform.position.x) / 2;
                float stepDistanceY = (target.y - Transform.position.y) / 2;
                moveinfo.Enqueue(lastTarget + new Vector2(stepDistanceX, stepDistanceY));
                moveinfo.Enqueue(target);
            }
        }

        public void MoveStep()
        {
            if (moveinfo.Count > 0)
            {
                // A backlog above 10 skips one extra point to catch up; each point is applied
                // directly with Pos, with no smoothing.
                if (moveinfo.Count > 10)
                {
                    moveinfo.Dequeue();
                }
                Vector2 target = moveinfo.Dequeue();
                Pos( target);                
            }            
        }

        public override int cfgId
        {
            get
            {
                return _cfgId;
            }

            set
            {
                _cfgId = value;

                cfg = TData<TLight>.GetData(_cfgId);

                // An unknown id is logged and leaves cfg null and modeUrl unchanged.
                if (cfg == null)
                {
                    OutLog.Error(this, "EntiyLight:not exist id=" + _cfgId);
                    return;
                }
                modeUrl = cfg.url + ".assetbundle";
                // Uses the current radius, so if weight is set later, its setter recomputes scale.
                scale = radius / cfg.radius;
            }
        }
        
    }
}
