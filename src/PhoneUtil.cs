/*
 * Keeps device and network details in static fields and serialises them into a JSON string. Some
 * fields are filled when the class is first touched (operating system, model, screen size such as
 * 1280*720, captured once). Others start as fixed defaults and are refreshed only by
 * GetNetWorkType, GetOperator and GetIPAddress, so those should run before GetPhoneInfoJson when
 * current values matter. deviceID, phoneBrand and phoneType start empty, and nothing here assigns
 * them. Each Android bridge method looks up the current Unity activity and calls a Java method on
 * it by name; on other platforms they do nothing, apart from GetOperator setting mno on iPhone.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using Com.SDK;

public class PhoneUtil
{
	/// <summary>
	/// 操作系统类型
	/// </summary>
	public static string os = SystemInfo.operatingSystem;

	/// <summary>
	/// 系统版本
	/// </summary>
	public static string os_version = "2.3.4";

	/// <summary>
	/// 手机型号
	/// </summary>
	public static string device = SystemInfo.deviceModel;

	/// <summary>
	/// 手机类型
	/// </summary>
	public static string device_type = SystemInfo.deviceType.ToString();

	/// <summary>
	/// 屏幕尺寸
	/// </summary>
	public static string screen = Screen.width + "*" + Screen.height;

	/// <summary>
	/// 运营商代码
	/// </summary>
	public static string mno = "中国移动";

	/// <summary>
	/// 网络类型
	/// </summary>
	public static string nm = "WIFI";

	/// <summary>
	/// ip地址
	/// </summary>
	public static string ip = string.Empty;

	/// <summary>
	/// 进程信息
	/// </summary>
	public static string processInfo = string.Empty;

	/// <summary>
	/// 是否退出游戏，进入到手机后台：如果退出游戏，将不会接受任何进程信息的回调。
	/// </summary>
	public static bool isInBackground = false;

	/// <summary>
	/// ios获取deviceID
	/// </summary>
	public static string deviceID = string.Empty;

	/// <summary>
	/// ios获取手机品牌
	/// </summary>
	public static string phoneBrand = string.Empty;

	/// <summary>
	/// ios获取手机型号
	/// </summary>
	public static string phoneType = string.Empty;

	/// <summary>
	/// 将安卓手机的信息组合成一个Json串
	/// </summary>
	/// <returns></returns>
	public static string GetPhoneInfoJson()
	{
		// Keys are fixed and each is added once, so Add never meets a duplicate; values are read
		// from the static fields, SDKManager and ClientUpdate at call time.
		Dictionary<string, string> result = new Dictionary<string, string>();

		result.Add("deviceID", deviceID);
		result.Add("phoneBrand", phoneBrand);
		result.Add("phoneType", phoneType);
		result.Add("operator", mno);
		result.Add("netType", nm);
		result.Add("os", os);
		result.Add("osVersion", os_version);
		result.Add("screen", screen);
		result.Add("platform", SDKManager.fnPlatformId.ToString()); 
		result.Add("version", ClientUpdate.LatestStreamVersion);
		// The type entry is the literal "android" on every platform.
		result.Add("type", "android"); //安卓系统 
		
		// JsonMapper.ToJson already returns the JSON text; wrapping it in JsonData and calling
		// ToString hands back that same string.
		JsonData strJson = JsonMapper.ToJson(result);
		
		return strJson.ToString();
	}

	/// <summary>
	/// 震动
	/// </summary>
	public static void Vibrate()
	{
		//震动
		Handheld.Vibrate();
	}

	/// <summary>
	/// 设置屏幕不进入休眠
	/// </summary>
	public static void DonotSleep()
	{
		// This stays in force until something else assigns Screen.sleepTimeout.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
	}

	/// <summary>
	///  复制一段文本到手机
	/// </summary>
	/// <param name="text"></param>
	public static void CopyTextToPhone(string text)
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			// The current activity receives the text as the single argument of its CopyTextToPhone
			// method.
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
			jo.Call("CopyTextToPhone", new object[] { text });
		}
	}

	/// <summary>
	/// 获得操作系统版本号
	/// </summary>
	public static void GetOSVersion()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
			// The call returns nothing to C#, and os_version is not changed here.
			jo.Call("getOSVersion");
		}
	}
	
	/// <summary>
	/// 获得客户端版本号
	/// </summary>
	public static void GetAppVersion()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
			// The same one-way call pattern; this method updates no field.
			jo.Call("getAppVersion");
		}
	}
	
	/// <summary>
	/// 获取语言服务是否已经启动
	/// </summary>
	public static void GetSpeechInitState()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
			jo.Call("getSpeechInitSuccess");
		}
	}
	
	/// <summary>
	/// 接受Android端传回的版本信息
	/// </summary>
	/// <param name="str"></param>
	public static void ReceiveAppVersion(string str)
	{
		
	}
	
	/// <summary>
	/// 获得设备的运营商
	/// </summary>
	public static void GetOperator()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
			// On Android mno keeps its previous value here; only iPhone assigns it directly, to
			// "ios".
			jo.Call("getOperator"); 
		}else if (Application.platform == RuntimePlatform.IPhonePlayer){
			mno = "ios";
		}
	}
	
	/// <summary>
	/// 获得设备网络类型
	/// </summary>
	public static void GetNetWorkType()
	{
		// Maps reachability onto three labels. Every carrier data connection is reported as "3G"
		// whatever its generation, and unknown values fall back to "NONE".
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			nm = "NONE";
		}
		else if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
		{
			nm = "WIFI";
		}
		else if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
		{
			nm = "3G";
		}
		else
		{
			nm = "NONE";
		}
	}
	
	/// <summary>
	/// 获取ip地址
	/// </summary>
	public static void GetIPAddress()
	{
		// Network.player is tried first; the DNS lookup below runs only when it yields null or an
		// empty string.
		ip = Network.player.ipAddress;
		
		if (ip == null || ip == string.Empty)
		{
			try
			{
				string hostName = Dns.GetHostName();
				//取第一个可用的ip
				if (hostName != null)
				{
					IPAddress[] adrList = Dns.GetHostAddresses(hostName);
					if (adrList.Length > 0)
					{
						// Takes the first address in resolver order, which may be IPv4 or IPv6;
						// with no addresses ip stays empty.
						ip = adrList[0].ToString();
					}
				}
				else
				{
					ip = string.Empty;
				}
			}
			catch (System.Exception e)
			{
                // Any lookup failure leaves ip empty and logs the message instead of propagating.
                ip = string.Empty;
                Debug.LogError("GetIPAddress error=" + e.Message);
			}
		}
	}
	
	/// <summary>
	/// 获取麦克风权限
	/// </summary>
	public static void StartTalk()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
			// Passes the audio folder under persistentDataPath as the Java method's argument.
			jo.Call("startTalk", Application.persistentDataPath + "/audio");
		}
	}
	
	/// <summary>
	/// 结谈话
	/// </summary>
	public static void StopTalk()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
			jo.Call("stopTalk");
		}
	}
	
	/// <summary>
	/// 语音转换文字成功后
	/// </summary>
	/// <param name="str"></param>
	public static void EndTalk(string str)
	{
		
	}

	public static void PlayTalk(string talkpath)
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
			// talkpath is forwarded unchanged to the Java playTalk method.
			jo.Call("playTalk", talkpath);
		}
	}
	
	/// <summary>
	/// 开始监听手机的活动，waitVigourTime参数没有意义，因为体力的恢复时间是从服务器上获取的，
	/// 定义这个参数是为了日后的扩展，比如，系统活动体力恢复要求的值是从客户端传过去的
	/// </summary>
	public static void StartPopMessage(int waitVigourTime, bool[] setMsgs)
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
			// The bool array is passed as a Java array, together with the streaming-assets path
			// and the wait time.
			jo.Call("openEvent", Application.streamingAssetsPath, waitVigourTime, setMsgs);
		}
	}
	
	/// <summary>
	/// 获取系统的系统进程信息
	/// </summary>
	public static void GetProcessInfo()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
			// Only this method and the two below skip the call when the activity is null; the
			// others call it directly.
			if (jo != null)
			{
				jo.Call("getProcessMenInfo");
			}
		}
	}

	public static void bugAlert(string bugMsg)
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
			if (jo != null)
			{
				// CallStatic invokes a static Java method through the activity object rather than
				// an instance method.
				jo.CallStatic("unityBugAlert", bugMsg);
			}
		} 
	}

	public static void restartGame()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
			if (jo != null)
			{
				// No C# state is reset before the Java restart call.
				jo.Call("restartGame");
			}
		}    
	}
}
