/*
 * Base for every world entity: it keeps logical coordinates, weight, config id and status bits,
 * and manages the Unity object that shows them. EnterWorld or UpdateRes calls LoadRes, which takes
 * the prefab from a per-entity cache, from asset bundles or from Resources, and passes it to
 * LoadResFinishCallback. That callback replaces any old object, finds the head child, applies the
 * stored position, then calls AddScript and InitAfterScript so subclasses can hook in. Subclasses
 * override the weight and cfgId setters to derive radius, scale and the model URL.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Com.Core
{
    public class EntityParent
    {
        public Transform head;
        public SpriteRenderer headRenderer;
        public Transform nameBoard;
        public TextMesh nameText;
        public MeshRenderer nameRenderer;      

        public GameObject GameObject
        {
            get;
            protected set;
        }

        public uint ownerId
        {
            get;
            set;
        }

        public Transform Transform
        {
            get;
            protected set;
        }

        /// <summary>
        /// Prefabs this entity has already loaded, keyed by model URL, so reloading a known URL
        /// skips the load.
        /// </summary>
        private Dictionary<string, GameObject> prefabList;
        protected Camp _camp;
        protected string _name;
        protected int _cfgId;
        protected Int32 _face;
        protected UInt32 _weight;
        /// <summary>
        /// Starts as Vector2.one, which marks the direction as not yet computed.
        /// </summary>
        private Vector2 _direction;
        private UInt32 _state;
        protected bool _isInVisible;
        protected bool _isProtect;
        public bool isLoadedRes
        {
            get;
            protected set;
        }
        public bool isLeaveWorld
        {
            get;
            protected set;
        }

        public EntityParent()
        {
            _name = string.Empty;
            _direction = Vector2.one;
            prefabList = new Dictionary<string, GameObject>();
            type = EntityType.Parent;
        }

        protected virtual void AddScript()
        {

        }

        protected virtual void InitAfterScript()
        {

        }

        public virtual void EnterWorld()
        {
            if (string.IsNullOrEmpty(modeUrl))
            {
                OutLog.Error(this, "model url is null:type=" + type + ",id=" + id);
                return;
            }
            LoadRes(modeUrl);
        }

        public virtual void LeaveWorld()
        {
            isLeaveWorld = true;
            if (GameObject != null)
            {
                GameObject.Destroy(GameObject);
            }
        }

        public virtual void UpdateRes()
        {
            if (modeUrl == null)
            {
                OutLog.Error(this, "modeurl is null:cfgId=" + cfgId + ",this=" + this);
                return;
            }
            LoadRes(modeUrl);
        }

        protected virtual void LoadRes(string url)
        {
            // A cached prefab is used right away without going through the loaders.
            if (prefabList.ContainsKey(url))
            {
                LoadResFinishCallback(prefabList[url]);
                return;
            }

            if (AppStart.UseAssetbundle)
            {
                // With asset bundles, the result arrives later through the same callback.
                AssetManager.Instance.LoadAsset<GameObject>(url, LoadResFinishCallback, null, true, true);
            }
            else
            {
                GameObject prefab = ResManager.Instance.Load("AssetBundle/Model/" + url) as GameObject;
                if (prefab == null)
                {
                    OutLog.Error(this, "res not exist:" + url);
                    return;
                }

                LoadResFinishCallback(prefab);
            }
        }

        protected virtual void LoadResFinishCallback(GameObject prefab)
        {
            // Cached under modeUrl, the URL current when the prefab arrives, even if the entity
            // has already left.
            if (!prefabList.ContainsKey(modeUrl))
            {
                prefabList.Add(modeUrl, prefab);
            }

            // Lights are exempt so a preloaded light still gets its object and can be parked by
            // its own InitAfterScript.
            if (isLeaveWorld == true && !(this is EntityLight) )
            {//防止返回类型可能已经释放了
                if (GameObject != null)
                {
                    GameObject.Destroy(GameObject);
                }
                return;
            }

            isLoadedRes = true;

            // Loading any entity owned by the local player also marks the local player as loaded.
            if (this.ownerId == World.myself.id)
            {
                World.myself.isLoadedRes = true;
            }

            // The previous model, if any, is replaced, as happens when cfgId changes on a loaded
            // entity.
            if (GameObject != null)
            {
                GameObject.Destroy(GameObject);
            }

            GameObject = GameObject.Instantiate(prefab) as GameObject;

            if (GameObject == null)
                return;

            Transform = GameObject.transform;
            head = Transform.FindChild("head");
            // The stored X and Y are applied before the subclass hooks run.
            Pos(X, Y);
            AddScript();
            InitAfterScript();
        }

        public void Pos()
        {
            if (Transform != null)
            {
                Transform.position = new Vector3(X, Y, Z);
            }
        }
        /// <summary>
        /// Reading this refreshes X and Y from the object, so it also syncs the stored coordinates
        /// to where the object has moved.
        /// </summary>
        public Vector2 PosVector2
        {
            get
            {
                if(Transform)
                {
                    X = Transform.position.x;
                    Y = Transform.position.y;
                }
                return new Vector2(X, Y);
            }
        }

        public void Pos(Vector2 pos)
        {
            X = pos.x;
            Y = pos.y;
            Pos();
        }

        /// <summary>
        /// Builds a new vector from the stored coordinates, not from the object's transform.
        /// </summary>
        public Vector3 ClonePos()
        {
            if (type == EntityType.Light)
            {
                return new Vector3(X, Y, Z);
            }
            else
            {
                return new Vector3(X, Y, Z);
            }
        }

        public void Pos(float x, float y)
        {
            X = x;
            Y = y;
            Pos();
        }
        public bool canBeTarget()
        {
            // Targets exclude the Myself entity and anything with no object or that is invisible,
            // and they must pass EntityUtils.IsMyEnemy.
            return type != EntityType.Myself
                && Transform != null
                && !isInVisible
                && EntityUtils.IsMyEnemy(this);
        }

        public virtual uint id
        {
            get;
            set;
        }

        public virtual EntityType type
        {
            get;
            protected set;
        }

        public virtual Camp camp
        {
            get
            {
                return _camp;
            }
            set
            {
                _camp = value;
                // Changing the local player's camp refreshes the score view.
                if (this is EntityMyself)
                {
                    MainView.Instance.UpdateScore();                                        
                }
            }
        }

        public virtual string name
        {
            get;
            set;
        }

        public virtual string modeUrl
        {
            get;
            set;
        }

        public Single X
        {
            get;
            set;
        }

        public Single Y
        {
            get;
            set;
        }

        /// <summary>
        /// Depth is always 0, so every Pos call flattens the object onto that plane.
        /// </summary>
        public Single Z
        {
            get
            {
                return 0;
            }
        }

        public float scale
        {
            get;
            set;
        }

        public virtual int cfgId
        {
            get
            {
                return _cfgId;
            }
            set
            {
                _cfgId = value;
            }
        }

        public Int32 face
        {
            get
            {
                return _face;
            }
            set
            {
                _face = value;
            }
        }

        public virtual UInt32 weight
        {
            get
            {
                return _weight;
            }

            set
            {
                _weight = value;
            }
        }

        public Double mass
        {
            get;
            protected set;
        }

        public float radius
        {
            get;
            protected set;
        }

        public virtual Gender gender
        {
            get;
            set;
        }

        public float nowRadius
        {
            get;
            set;
        }

        public void UpdateAttr(AttrType type, UInt32 value1, UInt32 value2)
        {
            switch (type)
            {
                // Length updates are accepted and ignored.
                case AttrType.Len:
                    {
                        break;
                    }
                case AttrType.Weight:
                    {
                        // Weight arrives scaled by 100 and is cut by integer division, so 12345
                        // becomes 123, which then runs the subclass weight setter.
                        weight = value1 / 100;
                        break;
                    }
                case AttrType.Status:
                    {
                        state = value1;
                        break;
                    }
                default:
                    {
                        OutLog.Error(this, "unknow attr:" + type);
                        break;
                    }
            }
        }

        public Vector3 direction
        {
            get
            {
                // Computed from face in degrees on the first read and kept afterwards: x is the
                // sine and y the cosine, so 0 gives (0,1) and 90 gives (1,0). Both parts are
                // rounded to three decimals by formatting and parsing, and a rounded unit vector
                // can never be (1,1), so the sentinel is unambiguous.
                if (_direction == Vector2.one)
                {
                    Single sin = Mathf.Sin(face * Mathf.PI / 180);
                    Single cos = Mathf.Cos(face * Mathf.PI / 180);
                    float thsin = float.Parse(sin.ToString("f3"));
                    float thcos = float.Parse(cos.ToString("f3"));
                    _direction = new Vector2(thsin, thcos);
                }
                return _direction;
            }
        }

        public uint state
        {
            get
            {
                return _state;
            }
            set
            {
                _state = value;

                // Each flag is read from its own status bit, so one state value updates both
                // invisibility and protection.
                _isInVisible = (MathUtils.BitTest(_state, (int)STATUSTYPE.STATUS_INVISIBLE) == 1);
                _isProtect = (MathUtils.BitTest(_state, (int)STATUSTYPE.STATUS_PROTECT) == 1);
            }
        }


        public virtual bool isInVisible
        {
            get
            {
                return _isInVisible;
            }
        }

        public virtual bool isProtect
        {
            get
            {
                return _isProtect;
            }
        }
    }
}
