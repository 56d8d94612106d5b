/*
 * Specializes the ball for the local player. After the shared model setup, it renames and tags the
 * object as the player, signals the loading view and attaches a direction arrow loaded from its
 * own asset.
 */
using UnityEngine;

namespace Com.Core
{
    public class EntityMyself : EntityBoll
    {
        public uint avgDelay
        {
            get;
            protected set;
        }

        /// <summary>
        /// The base constructor runs with Snake, and the type is then switched to Myself.
        /// </summary>
        public EntityMyself():base(EntityType.Snake)
        {
            type = EntityType.Myself;
        }

        protected override void LoadResFinishCallback(GameObject prefab)
        {
            base.LoadResFinishCallback(prefab);
            GameObject.name = "myself_" + cfgId + "_" + id;
            GameObject.tag = "Player";
            head.name = GameObject.name + "_head";
            controller.InitNode();            
            // Loading finish is reported only once the scene itself is loaded.
            if (SceneManager.Instance.IsSceneLoaded)
            {
                LoadingView.Instance.LoadFinish(1);
            }

            // The arrow survives model reloads; it is loaded only once and moves to the new model.
            if (arrow == null)
            {
                LoadArrowRes();
            }
            else
            {
                arrow.transform.parent = GameObject.transform;
            }
        }

        protected virtual void LoadArrowRes()
        {
            // Loaded through the asset manager when asset bundles are enabled, otherwise
            // synchronously from the Resources model folder; a missing prefab is logged and no
            // arrow is made.
            string url = "arrow.assetbundle";
            if (AppStart.UseAssetbundle)
            {
                AssetManager.Instance.LoadAsset<GameObject>(url, LoadArrowFinishCallback, null, true, true);
            }
            else
            {
                GameObject prefab = ResManager.Instance.Load("AssetBundle/Model/" + url) as GameObject;
                if (prefab == null)
                {
                    OutLog.Error(this, "res not exist:" + url);
                    return;
                }

                LoadArrowFinishCallback(prefab);
            }
        }

        protected virtual void LoadArrowFinishCallback(GameObject prefab)
        {
            // The arrow takes the player's layer and scale and becomes a child of the model, so it
            // moves with it; updateScale then refreshes the controller.
            arrow = GameObject.Instantiate(prefab) as GameObject;
            arrow.tag = "Untagged";

            arrow.layer = GameObject.layer;
            arrow.name = GameObject.name + "_arrow" ;
            arrow.transform.localScale = new Vector3(scale, scale, scale);
            arrow.transform.position = GameObject.transform.localPosition;
            arrow.transform.parent = GameObject.transform;
            updateScale();
        }
    }
}
