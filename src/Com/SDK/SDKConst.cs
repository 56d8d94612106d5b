/*
 * Holds SDK mode and channel id numbers, the string codes used to ask the SDK which features it
 * supports, and static flags recording the answers. Every flag starts true.
 * SDKCallback.ReceiveFuncSupport overwrites each flag from the SDK's reply, mapping codes 1 to 8
 * to the flag of the same feature. getSdkName turns a mode number into a short name.
 */
namespace Com.SDK
{
    public class SDKConst
    {
        public const int SDK_DEVELOP = 0;//开发
        public const int SDK_4399 = 1;
        public const int SDK_FN = 2;//飞鸟
        public const int SDK_IOS = 3;
        public const int SDK_IOS_JAILBREAK = 4;
        public static int PLATFORM_4399 = 1;
        public static int PLATFORM_UC = 5;
        public static int PLATFORM_91 = 7;
        public static int PLATFORM_DN = 8;
        public static int PLATFORM_LEDOU = 10;
        public static int PLATFORM_XIAOMI = 14;
        //sdk返回消息码
        public const string FUNC_hideFloatBar = "1";
        public const string FUNC_logout = "2";
        public const string FUNC_showBBS = "3";
        public const string FUNC_showFloatBar = "4";
        public const string FUNC_showGameCenter = "5";
        public const string FUNC_showPlatformExitDialog = "6";
        public const string FUNC_showUserCenter = "7";
        public const string FUNC_switchUser = "8";

        //是否支持显示用户中心
        public static bool isSurportShowUserCenter = true;
        //是否支持显示游戏中心
        public static bool isSurportShowGameCenter = true;
        //是否支持显示浮标
        public static bool isSurportShowFloatBar = true;
        //是否支持隐藏浮标
        public static bool isSurportHideFloatBar = true;
        //是否支持退出登录
        public static bool isSurportLogout = true;
        //是否支持切换账号
        public static bool isSurportSwitchUser = true;
        //是否支持退出平台
        public static bool isSurportPlatformExitDialog = true;
        //是否支持BBS
        public static bool isSurportShowBBS = true;

        /// <summary>
        /// Modes 0 and 1 return the same name, so develop mode is not told apart from mode 1 here.
        /// Any value outside 0 to 4 returns "unknow".
        /// </summary>
        public static string getSdkName(int mode)
        {
            switch (mode)
            {
                case 0:
                    return "4399";
                case 1:
                    return "4399";
                case 2:
                    return "fn";
                case 3:
                    return "ios_cn";
                case 4:
                    return "root_cn";
                default:
                    return "unknow";
            }
        }
    }
}
