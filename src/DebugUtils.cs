/*
 * Three static boolean switches; only DEBUG_OPEN_STAT starts enabled.
 */
using UnityEngine;
using LitJson;

public class DebugUtils
{
    // 测试的时候打开，输出日志信息到屏幕
    public static bool DEBUG_OUTPUT_MSG = false;

    public static bool DEBUG_OPEN_DELAY = false;

    public static bool DEBUG_OPEN_STAT = true;
}
