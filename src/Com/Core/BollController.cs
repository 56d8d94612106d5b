/*
 * Drives the on-screen head of one EntityBoll. It places the object from server checks and
 * knock-backs, and each frame it eases the arrow heading and the head scale toward their targets.
 * It also fades head and name while invisible, pulses the reborn effect while protected, and shows
 * or hides the name board by zoom. MoveByCheck, KickBack, updateArrow and Update do nothing until
 * InitNode sets bodyInited, or once isLeave is set or snake is null. Callers set the targets
 * (destFace, snake.scale through updateScale), and Update steps toward them.
 */
using UnityEngine;
using Com.Net;

namespace Com.Core
{
    public class BollController : MonoBehaviour
    {
        public EntityBoll snake;
        public bool isLeave = false;

        /// <summary>
        /// 蛇节
        /// </summary>
        protected Transform head;
        private SpriteRenderer headRenderer;
        private CircleCollider2D headCollider;
        /// <summary>
        /// Target heading in degrees; updateArrow plans the turn from lastFace toward it.
        /// </summary>
        public int destFace;
        /// <summary>
        /// Heading the arrow currently shows, in degrees; it can leave 0..359 during a turn and is
        /// wrapped again by updateArrow.
        /// </summary>
        public int lastFace;
        /// <summary>
        /// Scale applied to head, arrow and effect, eased toward snake.scale.
        /// </summary>
        protected float currScale;
        protected bool bodyInited = false;
        protected Vector3 checkPos;

        private void Awake()
        {
            // Needs a child named "head"; if there is none, FindChild gives null and the next line
            // throws.
            head = transform.FindChild("head");
            headRenderer = head.GetComponent<SpriteRenderer>();
        }

        public virtual void InitNode()
        {
            // Heading, scale and position come straight from the entity with no easing.
            destFace = snake.face;
            currScale = snake.scale;
            transform.position = new Vector3(snake.X, snake.Y, snake.Z);
            // Must be set before updateArrow below, or that call would return at once.
            bodyInited = true;
            fastUpdateScale();

            updateArrow();
        }

        /// <summary>
        /// 应用帧校验
        /// </summary>
        public void MoveByCheck(Vector2 checkPos, Vector2 currPos, int cface, int dface, MOVE_MODE ucMode, float speed)
        {
            if (!bodyInited)
            {
                return;
            }
            if (isLeave) {
                return;
            }
            if (snake == null) {
                return;
            }

            if (snake.arrow != null)
            {
                // The arrow jumps to the checked heading here; updateArrow then plans the eased
                // turn from lastFace.
                snake.arrow.transform.localRotation = Quaternion.Euler(0, 0, dface);
            }

            transform.position = new Vector3(checkPos.x, checkPos.y, 0);
            destFace = dface;
            updateArrow();
        }

        void Update()
        {
            if (!bodyInited)
            {
                return;
            }

            if (isLeave) {
                return;
            }
            if (snake == null) {
                return;
            }
            //无敌保护
            if (snake.isProtect)
            {
                // addEffect keeps the reborn effect from being added again on every frame while
                // protection lasts.
                if (!snake.addEffect)
                {
                    snake.AddEffect(EffectResourse.EFFECT_REBORN);
                }
            }
            else
            {
                if (snake.addEffect)
                {
                    snake.RemoveEffect(EffectResourse.EFFECT_REBORN);
                    // Clearing effectInit stops updateRebornEffect until initRebornEffect runs
                    // again for a new effect object.
                    effectInit = false;
                }
            }

            //记忆球显示
            if (snake.isInVisible)
            {
                //自己
                if (snake.ownerId == World.myself.id)
                {
                    // The local player's own invisible snake stays half visible; other players'
                    // invisible snakes become fully transparent.
                    snake.headSpriteRenderer.color = new Color(snake.headSpriteRenderer.color.r,
                                                                   snake.headSpriteRenderer.color.g,
                                                                   snake.headSpriteRenderer.color.b,
                                                                   0.5f);
                    snake.nameRenderer.material.color = new Color(snake.nameRenderer.material.color.r,
                                                                   snake.nameRenderer.material.color.g,
                                                                   snake.nameRenderer.material.color.b,
                                                                   0.5f);
                }
                else
                {
                    //别人不显示
                    snake.headSpriteRenderer.color = new Color(snake.headSpriteRenderer.color.r,
                                                              snake.headSpriteRenderer.color.g,
                                                              snake.headSpriteRenderer.color.b,
                                                                   0);
                    snake.nameRenderer.material.color = new Color(snake.nameRenderer.material.color.r,
                                                                   snake.nameRenderer.material.color.g,
                                                                   snake.nameRenderer.material.color.b,
                                                                   0);
                }
            }
            else
            {
                // Restores only when the head was faded; the name's alpha is reset together with
                // it, keyed on the head's alpha alone.
                if (snake.headSpriteRenderer.color.a != 1)
                {
                    snake.headSpriteRenderer.color = new Color(snake.headSpriteRenderer.color.r,
                                                                snake.headSpriteRenderer.color.g,
                                                                snake.headSpriteRenderer.color.b,
                                                                1);
                    snake.nameRenderer.material.color = new Color(snake.nameRenderer.material.color.r,
                                                                   snake.nameRenderer.material.color.g,
                                                                   snake.nameRenderer.material.color.b,
                                                                   1);
                }
            }

            // Per-frame easing steps; their targets come from updateScale and updateArrow, which
            // Update itself does not call.
            slowUpdateScale();
            slowUpdateArrow();
            updateRebornEffect();
            updateNameScale();
        }

        /// <summary>
        /// Snaps to the knock-back position, keeping the entity's Z, and starts an eased turn
        /// toward dir.
        /// </summary>
        public void KickBack(float posX, float posY, int dir)
        {
            if (!bodyInited)
            {
                return;
            }

            if (isLeave)
            {
                return;
            }
            if (snake == null)
            {
                return;
            }

            destFace = dir;
            transform.position = new Vector3(posX, posY, snake.Z);
            updateArrow();
        }

        #region 箭头
        /// <summary>
        /// Signed turn speed in degrees per second; zero means no turn is pending.
        /// </summary>
        private int slowFaceSpeed;
        /// <summary>
        /// Heading the turn ends on; it may be shifted by -360 so the turn takes the short way.
        /// </summary>
        private int slowTargetFace;
        public void updateArrow()
        {
            if (!bodyInited)
            {
                return;
            }

            if (isLeave)
            {
                return;
            }
            if (snake == null)
            {
                return;
            }
            if (snake.arrow == null)
            {
                return;
            }

            // Wraps lastFace into 0..359 for any value above -360; for example, -10 becomes 350.
            lastFace = (lastFace + 360) % 360;

            slowTargetFace = destFace % 360;
            if (slowTargetFace != lastFace)
            {
                // Takes the shorter way round. With lastFace 350 and destFace 10 the gap is 340,
                // so lastFace becomes -10 and the turn is +20 degrees instead of -340.
                if (Mathf.Abs(slowTargetFace - lastFace) > 180)
                {
                    if (slowTargetFace > lastFace)
                    {
                        slowTargetFace -= 360;
                    }
                    else if (lastFace > slowTargetFace)
                    {
                        lastFace -= 360;
                    }
                }
                // Speed is five times the gap per second, so every turn takes about 0.2 s; +20
                // degrees turns at 100 per second.
                slowFaceSpeed = (slowTargetFace - lastFace) * 5;
            }
            else
            {
                slowFaceSpeed = 0;
            }
        }

        /// <summary>
        /// Moves lastFace one frame toward slowTargetFace, clamps any overshoot, and rotates the
        /// arrow to it.
        /// </summary>
        private void slowUpdateArrow()
        {
            if (slowFaceSpeed != 0 && snake.arrow != null)
            {
                // Whole degrees, at least one a frame, so a small gap still closes.
                int step = (int)(slowFaceSpeed * Time.deltaTime);
                // At 0.016 s frames a speed of 100 gives 1.6, truncated to 1; a speed of 5 gives
                // 0, so the forced single degree keeps the turn moving.
                lastFace += step != 0 ? step : (slowFaceSpeed > 0 ? 1 : -1);
                if (slowFaceSpeed > 0 && lastFace >= slowTargetFace)
                {
                    lastFace = slowTargetFace;
                    slowFaceSpeed = 0;
                }
                else if (slowFaceSpeed < 0 && lastFace <= slowTargetFace)
                {
                    lastFace = slowTargetFace;
                    slowFaceSpeed = 0;
                }
                snake.arrow.transform.localRotation = Quaternion.Euler(0, 0, lastFace);
            }
        }
        #endregion

        #region 角色缩放
        /// <summary>
        /// 1 while growing, -1 while shrinking, 0 when idle.
        /// </summary>
        private int slowChangeSizeState = 0;
        private float slowChangeSizeSpeed = 0.0f;
        private float slowChangeTargetSize = 0.0f;

        /// <summary>
        /// Set by initRebornEffect; until then updateRebornEffect does nothing.
        /// </summary>
        private bool effectInit = false;
        private SpriteRenderer effectRenderer;
        private Color effectColor;

        /// <summary>
        /// Reads the SpriteRenderer of snake.rebornEffect, so that object must already exist; it
        /// also resets the pulse phase.
        /// </summary>
        public void initRebornEffect()
        {
            effectInit = true;
            effectRenderer = snake.rebornEffect.GetComponent<SpriteRenderer>();
            effectColor = effectRenderer.color;
            autoAdd = 0;
        }

        private float currAlpha;
        private float autoAdd;
        private void updateRebornEffect()
        {
            if (snake.addEffect && snake.rebornEffect != null && effectInit)
            {
                if (snake.isInVisible)
                {
                    // While invisible, the effect is hidden for every viewer.
                    effectRenderer.color = new Color(effectColor.r, effectColor.g, effectColor.b, 0);
                }
                else
                {
                    // Alpha pulses between 0.2 and 0.7. autoAdd grows by 0.1 per frame, not per
                    // second, so one pulse (a span of pi) lasts about 31 frames.
                    currAlpha = (Mathf.Abs(Mathf.Cos(autoAdd)) * 1.0f / 2 + 0.2f);
                    autoAdd += 0.1f;
                    effectRenderer.color = new Color(effectColor.r, effectColor.g, effectColor.b, currAlpha);
                }

            }
        }

        /// <summary>
        /// Takes a new target from snake.scale and fixes the speed at twice the current gap.
        /// Without another call the gap closes in about half a second: scale 1 to 2 moves at 2 per
        /// second.
        /// </summary>
        public void updateScale()
        {
            //逐帧更新大小
            slowChangeTargetSize = snake.scale;
            if (slowChangeTargetSize != currScale)
            {
                //增减的速度，慢慢增加，也就是越接近目标点，速度越慢
                //速度数值越大，方向变化越快
                slowChangeSizeSpeed = (slowChangeTargetSize - currScale) * 2;
                slowChangeSizeState = (slowChangeSizeSpeed > 0.0f) ? 1 : (-1);
            }
            else
            {
                slowChangeSizeState = 0;
            }
        }

        void slowUpdateScale()
        {
            if (slowChangeSizeState != 0)
            {
                // The speed stays fixed until updateScale runs again; overshoot is clamped below.
                currScale += (slowChangeSizeSpeed * Time.deltaTime);
                if (slowChangeSizeState > 0 && currScale >= slowChangeTargetSize)
                {
                    currScale = slowChangeTargetSize;
                    slowChangeSizeState = 0;
                }
                else if (slowChangeSizeState < 0 && currScale <= slowChangeTargetSize)
                {
                    currScale = slowChangeTargetSize;
                    slowChangeSizeState = 0;
                }

                if (snake.arrow != null)
                {
                    snake.arrow.transform.localScale = new Vector3(currScale, currScale, currScale);
                }
                if (snake.rebornEffect)
                {
                    // The effect sprite is drawn at 3.8 times the head scale.
                    snake.rebornEffect.transform.localScale = (Vector3.one * currScale) * 3.8f;
                }
                snake.head.localScale = new Vector3(currScale, currScale, currScale);
                // nowRadius follows the eased scale times the configured radius; updateNameScale
                // uses it to place the name board.
                snake.nowRadius = currScale * snake.cfg.radius;
                updateNameScale();
            }
        }

        /// <summary>
        /// Applies currScale at once and cancels any easing in progress.
        /// </summary>
        void fastUpdateScale()
        {
            slowChangeSizeState = 0;
            snake.head.localScale = new Vector3(currScale, currScale, currScale);
            if (snake.arrow != null)
            {
                snake.arrow.transform.localScale = new Vector3(currScale, currScale, currScale);
            }
            if (snake.rebornEffect)
            {
                snake.rebornEffect.transform.localScale = (Vector3.one * currScale) * 3.8f;
            }
            snake.nowRadius = currScale * snake.cfg.radius;
            updateNameScale();
        }
        #endregion

        private float fitBollSize;
        private float hideSize;
        /// <summary>
        /// The name shows only when zoomed in far enough. fitBollSize grows with log base 3 of
        /// weight: weight 81 gives 1 box width, capped at 2 from weight 6561. hideSize is the
        /// orthographic size over 30, so at size 30 names with a fit size of 1 or less are hidden.
        /// </summary>
        public void updateNameScale()
        {
            // The camera sets Instance in its Start; until then this does nothing.
            if (MainCamera.Instance == null)
            {
                return;
            }

            fitBollSize = Mathf.Min(Mathf.Log(snake.weight, 3) / 4, 2) * World.BOX_WIDTH;
            hideSize = MainCamera.Instance.mainCamera.orthographicSize / 30;
            if (hideSize < fitBollSize)
            {
                //控制合并后有动态的放大缩小效果
                snake.nameBoard.localScale = Vector3.one * (fitBollSize / 5.1f);
                // The board sits at the head's top edge, using the eased radius.
                snake.nameBoard.localPosition = new Vector3(0, snake.nowRadius, 0);
                snake.nameBoard.gameObject.SetActive(true);
            }
            else
            {
                snake.nameBoard.gameObject.SetActive(false);
            }
        }
    }
}
