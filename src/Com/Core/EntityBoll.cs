/*
 * Drives a player or thorn ball. Once the model prefab is instantiated, it names the object, picks
 * a layer by ownership and scales the head sprite from weight and config radius. It also stacks
 * the name and the reborn effect above the head in sorting order. Network positions arrive through
 * MoveByCheck, which splits each one into interpolated points queued in moveinfo. MoveStep pops
 * one point per call for the BollController, and once the queue runs dry it keeps extrapolating at
 * the last step rate until a stop arrives. The weight and cfgId setters recompute radius, scale
 * and the model URL, reloading the model if one is already loaded.
 */
using System;
using UnityEngine;
using Com.Net;
using Com.Data;
using System.Collections.Generic;
using System.Linq;

namespace Com.Core
{
    public class EntityBoll : EntityParent
    {
        /// <summary>
        /// Player config looked up in the cfgId setter; its radius is the unit size that scale
        /// divides by.
        /// </summary>
        public TPlayer cfg;
        public bool isSpeedUp;
        public BollController controller;
        public GameObject arrow;
        public GameObject rebornEffect;
        public SpriteRenderer headSpriteRenderer;

        /// <summary>
        /// Only the initial capacity of the queue; the trimming loops in MoveByCheck and MoveStep
        /// bound its real length.
        /// </summary>
        private const int BUFFERD_MOVE_SETP = 20;
        private Queue<EntityMoveInfo> moveinfo = new Queue<EntityMoveInfo>(BUFFERD_MOVE_SETP);
        /// <summary>
        /// Per-step offset reused by MoveStep to keep the ball drifting once the queue is empty;
        /// each snake-path MoveByCheck call resets it.
        /// </summary>
        private float slowDownSpeedX;
        private float slowDownSpeedY;
        /// <summary>
        /// Last raw target received on the snake path: it is the starting point for the next
        /// interpolation and supplies facing and speed for extrapolated steps.
        /// </summary>
        private EntityMoveInfo slowDownMoveInfo;
        /// <summary>
        /// Starts true so nothing is extrapolated before the first move arrives; MoveStep then sets
        /// it from the mode of the last queued point.
        /// </summary>
        private bool bIsStop;

        /// <summary>
        /// Cleared by RemoveEffect, so an effect load that finishes afterwards is ignored in
        /// LoadedEffect.
        /// </summary>
        public bool addEffect = false;

        public EntityBoll(EntityType eType=EntityType.Snake)
        {
            type = eType;
            bIsStop = true;
        }
       
        protected override void LoadResFinishCallback(GameObject prefab)
        {            
            // The entity left before its resource arrived, so no model is built; LeaveWorld also
            // drops any object and controller from an earlier load.
            if (isLeaveWorld)
            {
                LeaveWorld();
                return;
            }
            // Instantiates the prefab, finds head and runs AddScript, so controller exists from
            // here on.
            base.LoadResFinishCallback(prefab);

            if (type == EntityType.Snake)
            {
                GameObject.name = "player_" + cfgId + "_" + id;
            }
            else if (type == EntityType.Thorn)
            {
                GameObject.name = "thorn_" + cfgId + "_" + id;
            }

            // Layer follows ownership: the local player's balls go to Character, friends to Friend
            // and everyone else to Enemy; the head copies it below.
            if (ownerId == World.myself.id)
            {
                GameObject.layer = LayerMask.NameToLayer("Character");
            }
            else if (EntityUtils.IsMyFriend(this))
            {
                GameObject.layer = LayerMask.NameToLayer("Friend");
            }
            else
            {
                GameObject.layer = LayerMask.NameToLayer("Enemy");
            }

            GameObject.tag = "Untagged";
            head.gameObject.layer = GameObject.layer;
            head.name = GameObject.name + "_head";
            if (cfg != null)
            {
                // Example: a radius of 0.754 with a config radius of 0.5 gives a scale of about
                // 1.51.
                scale = radius / cfg.radius;
            }
            headSpriteRenderer = head.GetComponent<SpriteRenderer>();
            headSpriteRenderer.sprite = BodyPool.GetSprite(cfg.spriteName);
            // Sorting order grows with size, so bigger balls draw over smaller ones; a radius of
            // 0.754 gives order 75, the name 76 and the reborn effect 77.
            headSpriteRenderer.sortingOrder = (int)(radius * 100);
            head.localScale = new Vector3(scale, scale, scale);

            nameBoard = Transform.FindChild("name");
            if (nameBoard != null)
            {
                nameText = nameBoard.GetComponent<TextMesh>();
                nameText.text = name;
                nameRenderer = nameBoard.GetComponent<MeshRenderer>();
                nameRenderer.sortingLayerName = headSpriteRenderer.sortingLayerName;
                nameRenderer.sortingOrder = headSpriteRenderer.sortingOrder + 1;
            }

            // An effect attached before this load is resized and pushed above the new head.
            if (rebornEffect)
            {
                var effectRenderer = rebornEffect.gameObject.GetComponent<SpriteRenderer>();
                if (effectRenderer)
                {                    
                    effectRenderer.sortingOrder = headSpriteRenderer.sortingOrder + 2;
                }
                rebornEffect.transform.localScale = Vector3.one * scale * 3.8f;
            }

            if (controller != null)
            {
                // Runs last, after names, layers and scale are set on the new object.
                controller.InitNode();
            }
        }

        /// <summary>
        /// Called by the base loader right after instantiation; the controller gets a back
        /// reference to this entity, and thorns also get a ThornController on the head.
        /// </summary>
        protected override void AddScript()
        {            
            controller = GameObject.AddComponent<BollController>();
            controller.snake = this;
            controller.isLeave = false;
            if (type == EntityType.Thorn)
            {
                head.gameObject.AddComponent<ThornController>();
            }
        }

        public override void LeaveWorld()
        {
            // Set first so a pending resource callback sees it and skips building the model.
            isLeaveWorld = true;
            if (controller != null)
            {
                controller.isLeave = true;
            }
            if (GameObject != null)
            {
                // The controller component is removed before the object is destroyed, and the
                // reference is cleared so later MoveStep calls do nothing.
                NGUITools.RemoveComponent<BollController>(GameObject);                
                GameObject.Destroy(GameObject);
                controller = null;
            }
        }

        public override string name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;

                // Before the model loads, the name is only stored; LoadResFinishCallback copies it
                // onto the board.
                if (nameText != null)
                {
                    nameText.text = _name;
                }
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

                // Keeps the depth at Z, which is always 0.
                if(Transform)
                    Transform.position = new Vector3(Transform.position.x, Transform.position.y, Z);

                mass = Math.Floor(Math.Pow(_weight / (float)Math.PI, 6) / 130 + 2);
                // Radius grows with the square root of weight. For weight 100: 100/π/2 ≈ 15.92,
                // its square root ≈ 3.99, plus 0.2 is 4.19, times 0.18 is about 0.754.
                radius = (Mathf.Pow(_weight / (float)Math.PI / 2, 0.5f) + 0.2f) * 0.5f * 0.36f;
                // Capped at 85 times World.BOX_WIDTH.
                radius = Mathf.Min(radius, World.BOX_WIDTH * 85);

                if (headSpriteRenderer)
                    headSpriteRenderer.sortingOrder = (int)(radius * 100);
                if (nameRenderer)
                {
                    nameRenderer.sortingOrder = headSpriteRenderer.sortingOrder + 1;
                }
                if (rebornEffect)
                {
                    var effectRenderer = rebornEffect.gameObject.GetComponent<SpriteRenderer>();
                    if (effectRenderer)
                    {                     
                        effectRenderer.sortingOrder = headSpriteRenderer.sortingOrder + 2;
                    }                    
                }
                // Scale follows the new radius and is pushed to the controller.
                updateScale();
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

                // An id with no config falls back to 140001 and that config.
                cfg = TData<TPlayer>.GetData(_cfgId);
                if (cfg == null)
                {
                    _cfgId = 140001;
                    cfg = TData<TPlayer>.GetData(_cfgId);
                }
                // The model URL follows the config; if a model is already loaded, it is reloaded
                // so the look matches the new id.
                modeUrl = cfg.url + ".assetbundle";
                updateScale();
                if (isLoadedRes)
                {
                    UpdateRes();
                }
            }
        }

        /// <summary>
        /// 检查目标坐标，是否越阶
        /// </summary>
        public void MoveByCheck(Vector2 target, Vector2 currPos, Int32 currFace, Int32 destFace, MOVE_MODE usMode, float speed)
        {
            // For snakes and the local player, the span from the previous target (or the current
            // position if nothing is queued) to the new target is split into sixths. This queues
            // five intermediate points and then the target. Example: from (0,0) to (6,3) the step
            // is (1,0.5), and the queue gets (1,0.5), (2,1) up to (5,2.5), then (6,3).
            if (type == EntityType.Snake || type == EntityType.Myself)
            {
                // Oldest points are dropped until at most 13 remain, so the queue stays under 20
                // after the six new ones.
                while (moveinfo.Count >= 2 + 12)
                {
                    moveinfo.Dequeue();
                }
                Vector2 lastTarget = moveinfo.Count > 0 ? slowDownMoveInfo.target : new Vector2(Transform.position.x, Transform.position.y);
                float stepDistanceX = (target.x - (moveinfo.Count > 0 ? slowDownMoveInfo.target.x : Transform.position.x)) / 6f;
                float stepDistanceY = (target.y - (moveinfo.Count > 0 ? slowDownMoveInfo.target.y : Transform.position.y)) / 6f;
                // With an empty queue, the drift speed is measured from the reported current
                // position rather than the local one.
                slowDownSpeedX = moveinfo.Count > 0 ? stepDistanceX : (target.x - currPos.x) / 6;
                slowDownSpeedY = moveinfo.Count > 0 ? stepDistanceY : (target.y - currPos.y) / 6;
                for (int i = 1; i < 6; i++)
                {
                    moveinfo.Enqueue(new EntityMoveInfo(lastTarget + new Vector2(stepDistanceX, stepDistanceY) * i, currPos, currFace, destFace, usMode, speed));
                }
                moveinfo.Enqueue(new EntityMoveInfo(target, currPos, currFace, destFace, usMode, speed));
                // Remembered as the next call's starting point and for extrapolation in MoveStep.
                slowDownMoveInfo = new EntityMoveInfo(target, currPos, currFace, destFace, usMode, speed);
            }
            else
            {
                // Other types keep at most 17 old points and queue only the midpoint between the
                // current position and the target, then the target; from (0,0) to (4,2) that is
                // (2,1) then (4,2).
                while (moveinfo.Count >= 18)
                {
                    moveinfo.Dequeue();
                }
                Vector2 lastTarget = new Vector2(Transform.position.x, Transform.position.y);
                float stepDistanceX = (target.x - Transform.position.x) / 2;
                float stepDistanceY = (target.y - Transform.position.y) / 2;
                moveinfo.Enqueue(new EntityMoveInfo(lastTarget + new Vector2(stepDistanceX, stepDistanceY), currPos, currFace, destFace, usMode, speed));
                moveinfo.Enqueue(new EntityMoveInfo(target, currPos, currFace, destFace, usMode, speed));
                
            }
            if (type == EntityType.Myself)
            {
                // Publishes the backlog size for the local player.
                World.myself.moveCollectCount = moveinfo.Count;
            }
        }

        public void MoveStep()
        {
            if (controller != null)
            {
                if (moveinfo.Count > 0)
                {
                    // With a backlog above 10, an extra point is skipped so the ball catches up.
                    if (moveinfo.Count > 10)
                    {
                        moveinfo.Dequeue();
                    }

                    EntityMoveInfo info = moveinfo.Dequeue();
                    if (type == EntityType.Myself)
                    {
                        World.myself.moveCollectCount = moveinfo.Count;
                    }
                    controller.MoveByCheck(info.target, info.currPos, info.currFace, info.destFace, info.usMode, info.speed);
                    // When the last queued point is consumed, the ball counts as stopped only if
                    // that point carried the stop mode.
                    if (moveinfo.Count <= 0)
                    {
                        if (type == EntityType.Snake || type == EntityType.Myself)
                        {
                            bIsStop = (info.usMode == MOVE_MODE.MOVEMODE_STOP);
                        }
                    }
                }
                else
                {
                    // Queue empty and not stopped: the ball keeps moving from where it stands by
                    // the last per-step offset, in normal mode, with the remembered facing and
                    // speed, until new points arrive.
                    if (!bIsStop && slowDownMoveInfo != null)
                    {
                        Vector2 lastTarget = new Vector2(Transform.position.x, Transform.position.y);
                        controller.MoveByCheck(lastTarget + new Vector2(slowDownSpeedX, slowDownSpeedY), slowDownMoveInfo.currPos, slowDownMoveInfo.currFace, slowDownMoveInfo.destFace, MOVE_MODE.MOVEMODE_NORMAL, slowDownMoveInfo.speed);
                    }
                }
            }
        }
        
        /// <summary>
        /// Does nothing until a config is set; scale is radius over the config radius.
        /// </summary>
        public void updateScale()
        {
            if (cfg == null)
                return;
            scale = radius / cfg.radius;
            if (controller != null)
                controller.updateScale();
        }

        public void AddEffect(string effect)
        {
            addEffect = true;
            // The effect object is built in LoadedEffect once the resource is ready.
            EffectResourse.Instance.LoadEffectRes(effect, LoadedEffect);
        }

        public void RemoveEffect(string effect)
        {
            addEffect = false;
            if (rebornEffect)
            {
                // The field is cleared either way, so the weight setter and later loads skip the
                // effect.
                GameObject.Destroy(rebornEffect);
            }
            rebornEffect = null;
        }

        private void LoadedEffect(string effect)
        {
            // RemoveEffect ran before this callback, so nothing is built.
            if (!addEffect)
            {
                return;
            }
            // The effect is a child sprite 3.8 times the entity scale, offset to local z -0.1 and
            // sorted two above the head.
            rebornEffect = new GameObject();
            rebornEffect.name = effect;
            rebornEffect.tag = "Untagged";
            rebornEffect.layer = GameObject.layer;
            rebornEffect.transform.parent = Transform;
            rebornEffect.transform.localScale = Vector3.one * scale * 3.8f;
            rebornEffect.transform.localPosition = new Vector3(0, 0, -0.1f);
            SpriteRenderer sr = rebornEffect.gameObject.AddComponent<SpriteRenderer>();
            // Uses frame 0 of the reborn effect sprites, whatever effect name was requested.
            sr.sprite = EffectResourse.Instance.GetSprite(EffectResourse.EFFECT_REBORN,0);
            sr.sortingLayerName = headSpriteRenderer.sortingLayerName;
            sr.sortingOrder = headSpriteRenderer.sortingOrder+2;

            if (controller)
            {
                // The controller is told once the effect object exists.
                controller.initRebornEffect();
            }
            
            
        }
    }
}
