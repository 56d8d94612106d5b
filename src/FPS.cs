/*
 * Builds a debug readout when World.isDebug is set and the config enables it. It shows the frame
 * rate averaged over windows of just over half a second, network delay, pool and entity counts,
 * camera size in world units, the local player's state, UDP counters and the error count. The text
 * is rebuilt every frame and handed to MainView.
 */
using UnityEngine;
using System;
using System.Text;
using Com.Net;
using Com.Core;


public class FPS : MonoBehaviour {

    private int frame;
    private readonly StringBuilder fps = new StringBuilder();
    private float fpsnum;
    private float timeNow;
    private float lastInterval;
    private static readonly float UPDATE_TICK = 0.5f;
    public bool isVisible;
    int freeCount;

    private void Start()
    {
        frame = 0;
        lastInterval = UnityEngine.Time.realtimeSinceStartup;
    }

    private void Update()
    {
		// Frames are counted only while debug mode and the config switch are both on.
		if (!World.isDebug) {
			return;
		}

        if (World.cfg == null || World.cfg.isOpenFps == 0)
        {
            return;
        }

        frame++;
        timeNow = UnityEngine.Time.realtimeSinceStartup;
        // Each window ends on the first frame past 0.5 s; for example, 31 frames in 0.51 s gives
        // about 60.8.
        if (timeNow > lastInterval + UPDATE_TICK)
        {
            fpsnum = frame / (timeNow - lastInterval);
            frame = 0;
            lastInterval = timeNow;
        }
        UpdateFpsInfo();
    }

    void UpdateFpsInfo()
    {
        if (World.cfg == null || World.cfg.isOpenFps == 0)
        {
            return;
        }

        StringBuilder _fpsInfo = new StringBuilder();
        _fpsInfo.AppendFormat("帧数：{0}\n", fpsnum.ToString("f2"));
        _fpsInfo.AppendFormat("延时：{0}/{1}\n", Singleton<LoginModel>.Instance.avgDelay, Singleton<LoginModel>.Instance.delay);
        _fpsInfo.AppendFormat("光点：{0}/{1}\n", SceneManager.Instance.lightCount, EntityLight.lightCollector.Count);

        // Sums the spores held in every list of sporeCollector.
        freeCount = 0;
        foreach (var kv in EntityLight.sporeCollector)
        {
            freeCount += kv.Value.Count;
        }
        _fpsInfo.AppendFormat("孢子：{0}/{1}\n", SceneManager.Instance.sporeCount, freeCount);
        _fpsInfo.AppendFormat("角色：{0}\n", SceneManager.Instance.playerCount);
        // The camera, player and network lines are left out until the camera exists.
        if (MainCamera.Instance != null)
        {
            // World width is twice the orthographic size times the aspect ratio: size 5 at 16:9
            // gives 17.78.
            _fpsInfo.AppendFormat("屏宽：{0}px -- {1}m\n", Screen.width, (MainCamera.Instance.mainCamera.orthographicSize * 2f * MainCamera.Instance.mainCamera.aspect).ToString("f2"));
            _fpsInfo.AppendFormat("屏高：{0}px -- {1}m\n", Screen.height, (MainCamera.Instance.mainCamera.orthographicSize * 2f).ToString("f2"));
            _fpsInfo.AppendFormat("积分：{0}\n", World.myself.weight.ToString());
            _fpsInfo.AppendFormat("半径：{0}\n", World.myself.Radius.ToString("f2"));
            _fpsInfo.AppendFormat("中心坐标：{0},{1}\n", World.myself.x.ToString("f2"), World.myself.y.ToString("f2"));
            _fpsInfo.AppendFormat("自己球数：{0}\n", World.myself.Count);
            _fpsInfo.AppendFormat("移动消息缓存：{0}\n", World.myself.moveCollectCount);
            if (World.socket != null)
            {
                _fpsInfo.AppendFormat("UDP：{0}/{1}/{2}/{3}/{4}\n",
                                  World.socket.msgReceCountUDPPF,
                                  World.socket.msgReceCountUDP,
                                  World.socket.msgReceErrorCountUDP,
                                  World.socket.msgSendCountUDP,
                                  World.socket.msgAbandonCountUDP);
            }
            _fpsInfo.AppendFormat("ping：{0} ms\n", MsgEcho.Get_Ping());
        }

        _fpsInfo.AppendFormat("报错：{0}\n", OutLog.exceptCount);
        if (Singleton<MainView>.Instance != null)
        {
            Singleton<MainView>.Instance.UpdateFps(_fpsInfo.ToString());
        }
    }

}
