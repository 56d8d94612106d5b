using UnityEngine;

namespace Com.SDK
{
    /// <summary>
    /// Requests to the phone's SDK. Each one calls the method of the same name on the Unity player
    /// activity, on Android only (elsewhere there is no SDK and nothing happens); the SDK answers
    /// later by UnitySendMessage to SDKCallback, which sets the state fields below.
    /// </summary>
    public static class SDKManager
    {
        public static int fnPlatformId;
        public static string fnPlatformTag = string.Empty;
        public static int fnRawPlatformId;
        public static bool isSdkInitFail;
        public static bool isUpdateFinish;
        public static bool isNoSdcard;
        public static bool isCheckVersionFail;
        /// <summary>Set by AssetManager when the start-up assets are loaded.</summary>
        public static bool isCommonLoadingFinish;
        /// <summary>Set once SDKLogin has asked for the platform login.</summary>
        public static bool isLogining;
        public static bool isLoginComplete;

        /// <summary>Answered by FnSdkInitSuccess("platformId$tag$deviceId$brand$model") or FnSdkInitFailed.</summary>
        public static void SDKInit()
        {
            CallSDK("SDKInit");
        }

        public static void SDKActivityOpenLog()
        {
            CallSDK("SDKActivityOpenLog");
        }

        /// <summary>Answered by NotNewVersion, CancelNormalUpdate, CancelForceUpdate, CheckVersionFailure, NotSDCard or NetWorkError.</summary>
        public static void SDKAutoUpdate()
        {
            CallSDK("SDKAutoUpdate");
        }

        /// <summary>Answered by ReceiveDeviceID, ReceiveOperator, ReceiveNetWorkType, ReceiveOSVersion and the like.</summary>
        public static void GetPhoneInfo()
        {
            CallSDK("GetPhoneInfo");
        }

        /// <summary>Answered by LoginComplete("name$id$ext"), LoginFailed, LoginError or LoginCancel.</summary>
        public static void SDKLogin()
        {
            isLogining = true;
            CallSDK("SDKLogin");
        }

        /// <summary>Only asks; the answer comes to ReceiveFuncSupport as "func=1" or "func=0" (SDKConst.FUNC_*).</summary>
        public static void isSurportFunc(string func)
        {
            CallSDK("isSurportFunc", func);
        }

        public static void SDKActivityBeforeLoginLog()
        {
            CallSDK("SDKActivityBeforeLoginLog");
        }

        /// <summary>Answered by SdkExitComplete.</summary>
        public static void SDKBeforeQuitGame()
        {
            CallSDK("SDKBeforeQuitGame");
        }

        /// <summary>Account settings / switch user; answered by LoginSwitchUserComplete or LogoutComplete.</summary>
        public static void SDKAccountSet()
        {
            CallSDK("SDKAccountSet");
        }

        public static void SDKOpenQQServices()
        {
            CallSDK("SDKOpenQQServices");
        }

        public static void SDKLoginServerLog(string type, string userName, string serverId)
        {
            CallSDK("SDKLoginServerLog", type, userName, serverId);
        }

        /// <summary>Answered by SdkExitComplete when the player confirms.</summary>
        public static void showPlatformExitDialog()
        {
            CallSDK("showPlatformExitDialog");
        }

        private static void CallSDK(string method, params object[] args)
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
                jo.Call(method, args);
            }
        }
    }
}
