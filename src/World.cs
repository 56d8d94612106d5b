using System;
using System.Xml.Serialization;
using UnityEngine;
using Com.Core;
using Com.Net;
using Object = UnityEngine.Object;

/// <summary>
/// 全局数据，可以在任何的UI以及游戏对象之间直接访问的数据
/// 底层的引擎相关的数据.
/// </summary>
public class World
{
    public static readonly float BOX_WIDTH = 0.36f;

    // 游戏主体
    // 游戏游戏控制器（根）
    public static Transform parent;
    // 自由移动的物体 
    public static Transform driver;
    // 普通替身
    public static Transform bodyFree;
    // 频繁克隆的替身
    public static Transform bodyClone;

    // 主体控制
    public static Main main;
    // 当前玩家
    public static MySelf myself;
    // 摄影机（在底层的UI摄影机）
    public static Camera cameraUI2;
    // 通讯socket
    public static ISocket socket;
    // 游戏配置问题
    public static TCfg cfg;

    // 游戏变量 
    // 退出游戏
    public static bool isLogout = false;
    // 调试
    public static bool isDebug = false;
    // 主动重连
    public static bool isReconnect = false;

    /// <summary>
    /// The login step, one of the AccountLoginState values; it is 0 (NONE) until a login
    /// starts.
    /// </summary>
    public static int AccountLoginState = 0;

    public static bool isWifi = true;
    public static bool bPhoneInfoSent = false;


    // 服务器分配的数据
    public static ConnectExData connectExData;
    public static float FRAME_PER_SEC = 30.0f;

    public static float pauseTime = 0;
    public static float backTime = 0;

    //调试信息
    public static string debugInfo = string.Empty;
    

    public static int debugInfoNum = 0;

    /// <summary>
    /// 调试信息
    /// </summary>
    /// <param name="info"></param>
    public static void DebugInfo(string info)
    {
        if (!isDebug)
        {
            return;
        }
        if (cfg != null)
        {
            // The buffer is cleared after 19 lines when the FPS display is on and after 31
            // otherwise, to match the smaller screen area used in Main.OnGUI. Without cfg the
            // buffer keeps growing.
            if (debugInfoNum > (World.cfg.isOpenFps == 1 ? 18 : 30))
            {
                debugInfo = string.Empty;
                debugInfoNum = 0;
            }
        }
        
        debugInfo = debugInfo + info + "\n";
        debugInfoNum++;
    }
}
