/*
 * Holds the local player's state: the split balls it controls in bollList, its weight and derived
 * mass, and the camera framing computed from those balls. GetCameraView recomputes the view
 * centre, group radius and camera distance from bollList on every call, and writes the centre to
 * x, y and position. Move and stop requests go out through MsgMove only while the scene and
 * resources are loaded and a visible ball exists. Remove clears isLoadedRes and tears down the
 * players when the last ball goes.
 */
using System.Collections.Generic;
using System.Linq;
using Com.Net;
using UnityEngine;
using Com.SDK;

namespace Com.Core
{
    public class MySelf : MonoBehaviour
    {

        /// <summary>
        /// 自己的id
        /// <remarks>默认值：0</remarks>
        /// </summary>
        public uint id { get; set; }

        /// <summary>
        /// id对应的静态表基础外观Aid
        /// </summary>
        public uint baseLook { get; set; }

        /// <summary>
        /// 玩家名字
        /// <remarks>默认值：string.Empty</remarks>
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// 半径
        /// <remarks>默认值：0</remarks>
        /// </summary>
        public float Radius { get; private set; }

        /// <summary>
        /// 重量
        /// <remarks>默认值：0</remarks>
        /// </summary>
        public uint weight { get; set; }

        /// <summary>
        /// 体积
        /// <remarks>默认值：0</remarks>
        /// </summary>
        public double mass { get; protected set; }

        /// <summary>
        /// 阵营
        /// </summary>
        public Camp camp { get; set; }

        /// <summary>
        /// 是否加载完资源
        /// <remarks>默认值：false</remarks>
        /// </summary>
        public bool isLoadedRes { get; set; }

        /// <summary>
        /// 当前位置
        /// </summary>
        public float x
        { get; set; }

        public float y
        { get; set; }

        public Vector3 position
        { get; set; }

        /// <summary>
        /// 吸收体积统计
        /// </summary>
        public int moveCollectCount
        { get; set; }

        /// <summary>
        /// 自己分出的玩家列表
        /// </summary>
        public Dictionary<uint, EntityMyself> bollList = new Dictionary<uint, EntityMyself>();

        #region 摇杆属性

        /// <summary>
        /// 相机远近
        /// </summary>
        private float cameraDistanceSize;
        /// <summary>
        ///  相机高度
        /// </summary>
        private float cameraHeight;
        /// <summary>
        /// 玩家最小视口球半径
        /// </summary>
        private float maxRadius;
        /// <summary>
        /// 球半径
        /// </summary>
        private float radius;
        /// <summary>
        /// 组合球面积
        /// </summary>
        private float viewScore;
        /// <summary>
        /// 玩家列表X落点
        /// </summary>
        private float minX;
        /// <summary>
        /// 玩家列表Y落点
        /// </summary>
        private float minY;
        /// <summary>
        /// 玩家列表X最大落点
        /// </summary>
        private float maxX;
        /// <summary>
        /// 玩家列表Y最大落点
        /// </summary>
        private float maxY;
        /// <summary>
        /// 修改相机Size
        /// </summary>
        private float fixCameraSize;

        /// <summary>
        /// 上次摇杆Face
        /// </summary>
        private int lastStickFace;

        /// <summary>
        /// Speed tier from 1 to 4, set by UpdateSpeedAdj and sent with each normal move message.
        /// </summary>
        public int realAdj = 1;

        /// <summary>
        /// Starts at weight 10 and computes mass immediately, so mass matches the starting weight.
        /// </summary>
        private void Awake()
        {
            weight = 10;
            name = string.Empty;
            isLoadedRes = false;
            UpdateMass();
        }

        public void UpdateMass()
        {
            // mass = floor((weight/π)^6 / 130 + 2). For weight 10, 10/π is about 3.183, its sixth
            // power about 1040.2, divided by 130 about 8.001, and adding 2 gives 10. The view is
            // told only after mass is set.
            mass = System.Math.Floor(System.Math.Pow(weight / Mathf.PI, 6) / 130 + 2);
            Singleton<MainView>.Instance.UpdateUserMass();
        }

        /// <summary>
        /// 获得摄像机视口
        /// </summary>
        /// <returns></returns>
        public Vector3 GetCameraView()
        {
            // With no balls, or before resources load, the camera uses a fixed height of 20 box
            // widths at half that distance. Before loading it centres on the map; with resources
            // loaded but no balls, the previous x and y are kept.
            if (Count == 0 || isLoadedRes == false)
            {
                cameraHeight = 20 * World.BOX_WIDTH;
                cameraDistanceSize = cameraHeight * 0.5f;

                if (isLoadedRes == false)
                {
                    x = (MainCamera.Instance.maxMapX + MainCamera.Instance.minMapX) * 0.5f;
                    y = (MainCamera.Instance.maxMapY + MainCamera.Instance.minMapY) * 0.5f;
                }

                this.Radius = 0f;
            }
            else
            {
                // One ball: centre on it. If its entry is null, the previous centre and Radius are
                // kept.
                if (Count == 1)
                {
                    EntityMyself e = bollList.Values.ElementAt(0);

                    if (e != null)
                    {
                        x = e.GameObject.transform.position.x;
                        y = e.GameObject.transform.position.y;
                        this.Radius = e.nowRadius;
                    }

                    // maxRadius is the radius in box widths, capped at 85.
                    maxRadius = this.Radius / World.BOX_WIDTH;
                    maxRadius = Mathf.Min(maxRadius, 85);
                    // The height is (log3 weight)^2, floored at 20 and otherwise raised to 2.2 ×
                    // maxRadius. For example, weight 243 gives 25, and with maxRadius 15 it
                    // becomes 33. The floor test runs first, so a value of 20 or less stays 20
                    // whatever maxRadius is.
                    cameraHeight = Mathf.Pow(Mathf.Log(weight, 3), 2);

                    if (cameraHeight <= 20)
                    {
                        cameraHeight = 20;
                    }
                    else if (cameraHeight < maxRadius * 2.2f)
                    {
                        cameraHeight = maxRadius * 2.2f;
                    }
                    cameraDistanceSize = cameraHeight * 0.5f * World.BOX_WIDTH;
                }
                else
                {
                    // Several balls: a bounding box over every ball's edge is seeded from the
                    // first ball and grown by the loop.
                    EntityMyself ptmp = this.bollList.Values.ElementAt(0);
                    minX = ptmp.GameObject.transform.position.x - ptmp.nowRadius;
                    maxX = ptmp.GameObject.transform.position.x + ptmp.nowRadius;
                    minY = ptmp.GameObject.transform.position.y - ptmp.nowRadius;
                    maxY = ptmp.GameObject.transform.position.y + ptmp.nowRadius;

                    //取得最大和最小点位置
                    foreach (EntityMyself p in bollList.Values)
                    {
                        if (minX > p.GameObject.transform.position.x - p.nowRadius)
                        {
                            minX = p.GameObject.transform.position.x - p.nowRadius;
                        }
                        if (maxX < p.GameObject.transform.position.x + p.nowRadius)
                        {
                            maxX = p.GameObject.transform.position.x + p.nowRadius;
                        }
                        if (minY > p.GameObject.transform.position.y - p.nowRadius)
                        {
                            minY = p.GameObject.transform.position.y - p.nowRadius;
                        }
                        if (maxY < p.GameObject.transform.position.y + p.nowRadius)
                        {
                            maxY = p.GameObject.transform.position.y + p.nowRadius;
                        }
                    }

                    x = (minX + maxX) / 2;
                    y = (minY + maxY) / 2;

                    // The box width is scaled by Screen.height/Screen.width so it can be compared
                    // with the box height; the larger of the two, in box widths, drives the view.
                    fixCameraSize = Mathf.Max(Mathf.Abs(maxY - minY) / World.BOX_WIDTH, Mathf.Abs(maxX - minX) / World.BOX_WIDTH * Screen.height / Screen.width);

                    //取得得到最大半径
                    maxRadius = 0f;
                    foreach (EntityMyself p in bollList.Values)
                    {
                        // Radius becomes the farthest ball edge from the box centre in world
                        // units, before conversion to box widths.
                        radius = Vector3.Distance(new Vector2(x, y), new Vector2(p.GameObject.transform.position.x, p.GameObject.transform.position.y)) + p.nowRadius;

                        if (radius > maxRadius)
                        {
                            maxRadius = radius;
                        }
                    }
                    this.Radius = maxRadius;

                    maxRadius = maxRadius / World.BOX_WIDTH;
                    maxRadius = Mathf.Min(maxRadius, 85);
                    // viewScore = 2π(fixCameraSize - 0.2)^2, which then takes the place of weight
                    // in the same log-squared height rule used for one ball.
                    viewScore = Mathf.Pow(fixCameraSize - 0.2f, 2) * 2 * Mathf.PI;
                    cameraHeight = Mathf.Pow(Mathf.Log(viewScore, 3), 2);
                    if ( cameraHeight <= 20 ) {
                        cameraHeight = 20;
                    }
                    else if(cameraHeight < maxRadius *2.2f) {
                        cameraHeight = maxRadius *2.2f;
                    }

                    cameraDistanceSize = cameraHeight * 0.5f * World.BOX_WIDTH;
                }
            }

            // position keeps z at 0, while the returned vector carries the camera distance in z.
            this.position = new Vector3(x, y, 0);
            return new Vector3(x, y, cameraDistanceSize);
        }

        public void UpdateSpeedAdj(float adj)
        {
            // Tiers: 25 or less gives 1, up to 50 gives 2, up to 75 gives 3, and above 75 gives 4;
            // for example, 30 gives 2.
            if (adj <= 25)
            {
                realAdj = 1;
            }
            else if (adj > 25 && adj <= 50)
            {
                realAdj = 2;
            }
            else if (adj > 50 && adj <= 75)
            {
                realAdj = 3;
            }
            else
            {
                realAdj = 4;
            }
        }

        public void UpdateStickFace(int stickFace)
        {
            // The face is recorded before the guard, so ReqStop later sends the latest direction
            // even when this move was not sent.
            lastStickFace = stickFace;

            // Nothing is sent before the scene and resources load, with no balls, with a single
            // invisible ball, or while the revive view is open.
            if (SceneManager.Instance == null || SceneManager.Instance.IsSceneLoaded == false || isLoadedRes == false || Count == 0 || (Count == 1 && this.bollList.Values.ElementAt(0).isInVisible) || Singleton<ReliveView>.Instance.isOpened)
            {
                return;
            }

            // stickFace is narrowed to ushort and realAdj to byte.
            MsgMove.Send_MsgMove((byte)MOVE_MODE.MOVEMODE_NORMAL, (byte)this.realAdj, (ushort)stickFace);
        }

        public void ReqStop()
        {
            if (SceneManager.Instance == null || SceneManager.Instance.IsSceneLoaded == false || isLoadedRes == false || Count == 0 || (Count == 1 && this.bollList.Values.ElementAt(0).isInVisible) || Singleton<ReliveView>.Instance.isOpened)
            {
                return;
            }

            // Uses the same guard as UpdateStickFace; the stop message carries speed 0 and the
            // last recorded face.
            MsgMove.Send_MsgMove((byte)MOVE_MODE.MOVEMODE_STOP, 0, (ushort)lastStickFace);
        }

        /// <summary>
        /// 重置
        /// </summary>
        public void Reset()
        {
            // Only the ball table is cleared; weight, isLoadedRes and the camera fields keep their
            // values.
            this.bollList.Clear();
        }

        public bool IsMyself(uint id)
        {
            return bollList.ContainsKey(id);
        }

        public int Count
        {
            get
            {
                return bollList.Count;
            }
        }

        public void Add(uint id, EntityMyself em)
        {
            // A duplicate id is ignored, keeping the first entity.
            if (bollList.ContainsKey(id) == false)
            {
                bollList.Add(id, em);
            }
        }

        public void Remove(uint id)
        {
            if (bollList.ContainsKey(id) == true)
            {
                bollList.Remove(id);

                // Losing the last ball marks resources unloaded, which makes GetCameraView fall
                // back to the map centre.
                if (bollList.Count == 0)
                {
                    isLoadedRes = false;
                }

                // Player teardown and the stick reset are skipped while the scene is already
                // cleaning up.
                if (bollList.Count == 0 && SceneManager.Instance != null && !SceneManager.Instance.IsCleanUp)
                {
                    SceneManager.Instance.RemoveAllPlayer();
                    ControlStick.Instance.Reset();
                }
            }
        }

        #endregion
    }

}
