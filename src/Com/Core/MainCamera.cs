/*
 * Follows the local player's camera view. Each LateUpdate moves the camera to the view's x and y
 * and eases the orthographic size toward the view's z. Start sets the static Instance that other
 * code reads, loads map bounds and the configured distance, and hides the camera object while a
 * full-screen UI is open. It listens for the UI open and close events until destroyed. The camera
 * does not move before the scene is loaded.
 */
using UnityEngine;
using Com.Net;

namespace Com.Core
{
    public class MainCamera : MonoBehaviour
    {
        public static MainCamera Instance;
        public Camera mainCamera;
        public Vector3 traceTargetPos = Vector3.one;
        public float m_distance = 3.5f;

        public float minMapX = 0.6f;
        public float maxMapX = 5.0f;
        public float minMapY = 1.0f;
        public float maxMapY = 2.3f;

		private bool firstUpdate = true;
        void Start()
        {
            Instance = this;
            mainCamera = this.GetComponent<Camera>();

            //修改镜头范围
            UpdateMapBound();
            //最好自己输入镜头大小
            m_distance = World.cfg.cameraDistance;
            // This size lasts only until the first LateUpdate, which snaps to the view's z.
            mainCamera.orthographicSize = m_distance;      

            EventDispatcher.AddEventListener(UIEvent.OpenFullUI, EventOpenFullUI);
            EventDispatcher.AddEventListener(UIEvent.CloseFullUI, EventCloseFullUI);
            // A full UI opened before Start raised no event here, so its state is checked
            // directly.
            if (ViewManager.IsOpenFullUI())
            {
                EventOpenFullUI();
            }
        }

        void OnDestroy()
        {
            EventDispatcher.RemoveEventListener(UIEvent.OpenFullUI, EventOpenFullUI);
            EventDispatcher.RemoveEventListener(UIEvent.CloseFullUI, EventCloseFullUI);
        }

        void EventOpenFullUI()
        {
            // An inactive object gets no LateUpdate, so the camera stops following until the UI
            // closes.
            gameObject.SetActive(false);
        }
        void EventCloseFullUI()
        {
            gameObject.SetActive(true);
        }

        public void UpdateMapBound()
        {
            // Without a map, the default bounds above are kept.
            if (SceneManager.Instance.tmap != null)
            {
                minMapX = SceneManager.Instance.tmap.minMapX;
                maxMapX = SceneManager.Instance.tmap.maxMapX;
                minMapY = SceneManager.Instance.tmap.minMapY;
                maxMapY = SceneManager.Instance.tmap.maxMapY;
            }
        }

        void LateUpdate()
        {
            if (transform == null) {
                return;
            }
            if (!SceneManager.Instance.IsSceneLoaded)
            {
                return;
            }

            var viewPos = World.myself.GetCameraView();

            //直接赋值
            transform.position = new Vector3(viewPos.x, viewPos.y, transform.position.z);

            slowChangeTargetSize = viewPos.z;
			// The first frame snaps to the target size with no easing.
			if (firstUpdate) {
				firstUpdate = false;
				mainCamera.orthographicSize = slowChangeTargetSize;
			} else {
	            updateSize();
	            slowUpdateSize();
			}
        }

        private int slowChangeSizeState = 0;
        private float slowChangeSizeSpeed = 0.0f;
        private float slowChangeTargetSize = 0.0f;

        /// <summary>
        /// Called every frame, so the speed is recomputed from the remaining gap and the size slows
        /// as it nears the target. From 4 toward 6 at 0.02 s frames, speed 4 gives 4.08, then speed
        /// 3.84 gives about 4.157.
        /// </summary>
        public void updateSize()
        {
            //逐帧更新镜头Size
            if (slowChangeTargetSize != mainCamera.orthographicSize)
            {
                //增减的速度，慢慢增加，也就是越接近目标点，速度越慢
                //速度数值越大，方向变化越快
                slowChangeSizeSpeed = (slowChangeTargetSize - mainCamera.orthographicSize) * 2;
                slowChangeSizeState = (slowChangeSizeSpeed > 0.0f) ? 1 : (-1);
            }
            else
            {
                slowChangeSizeState = 0;
            }
        }

        void slowUpdateSize()
        {
            if (slowChangeSizeState != 0)
            {
                mainCamera.orthographicSize += (slowChangeSizeSpeed * Time.deltaTime);
                // Overshoot is clamped so the size never passes the target.
                if (slowChangeSizeState > 0 && mainCamera.orthographicSize >= slowChangeTargetSize)
                {
                    mainCamera.orthographicSize = slowChangeTargetSize;
                    slowChangeSizeState = 0;
                }
                else if (slowChangeSizeState < 0 && mainCamera.orthographicSize <= slowChangeTargetSize)
                {
                    mainCamera.orthographicSize = slowChangeTargetSize;
                    slowChangeSizeState = 0;
                }
            }
        }
    }
}
