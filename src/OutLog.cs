/*
 * Logging component with two paths. The static Debug, Info and Error helpers filter by level and
 * send formatted messages to Unity's log. Outside development run mode, HandleLog also collects
 * every Unity log message into a pending list, and Update writes that list to outlog.txt under
 * persistentDataPath once per frame. If creating or writing the file fails, capture stops and the
 * handler is detached. ViewDebug keeps the latest twelve lines for the main view's debug text.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 日志类
/// </summary>

public class OutLog : MonoBehaviour {
	private string outpath;
	/// <summary>
	/// The list of enabled levels. A helper logs when its own level or ALL is present. The int
	/// overload of AddLevel does not skip duplicates.
	/// </summary>
	private static List<int> levelList = new List<int>();
	
	private const int DEBUG = 1 ;
	private const int INFO = 2 ;
	private const int WARN = 3 ;
	private const int ERROR = 4 ;
	private const int ALL = 5 ;
	private const int CLOSE = 6 ;
	
	//是否报告客户端bug到服务器
	public static bool reportBug = false;
	//是否输出日志
	public static bool outputLog = false;

	public static int errorCount = 0;		//错误打印
	public static int exceptCount = 0;		//异常
	public static int syncNodeNum = 0;

	/// <summary>
	/// Gates both capturing and writing. It is false until InitLogFile succeeds and after any write
	/// error.
	/// </summary>
	private static bool initFileSuccess = false;//初始化无异常
	private static List<string> mWriteTxt = new List<string> ();
	private StreamWriter writer;		//写入器
	private string[] temp;

	public static string Content = string.Empty;
	private static Queue<string> viewDebugList = new Queue<string>();

	// Use this for initialization
    private void Start () {
		InitLogFile ();
		Application.logMessageReceived += HandleLog;
	}
	// Update is called once per frame
    private void Update () {
		// Pending lines are thrown away, not kept, when the file never opened.
		if (mWriteTxt.Count <= 0)
			return;
		if (initFileSuccess == false) {
			mWriteTxt.Clear ();
			return;
		}

		try {
			// Writes from a snapshot and removes each line from the shared list as it goes. An
			// exception partway through leaves the unwritten lines pending.
			temp = mWriteTxt.ToArray ();
			foreach (string t in temp) {
				writer.WriteLine (t);
                mWriteTxt.Remove (t);
			}
			writer.Flush ();
		} catch (Exception e) {
			initFileSuccess = false;
			Application.logMessageReceived -= HandleLog;
			UnityEngine.Debug.LogError ("write outlog.txt error:" + e.Message);
		}
	}

	private void OnDestroy () {
		if (writer != null) {
			writer.Close ();
		}
	}

	/// <summary>
	/// 初始化输出文件
	/// </summary>
	private void InitLogFile() {
		// ALL is added first. On device builds outside development mode the list is then cleared
		// down to INFO and ERROR, which silences Debug output there.
		AddLevel (ALL);
		if (Application.platform != RuntimePlatform.OSXEditor
            && Application.platform != RuntimePlatform.WindowsEditor
            && AppStart.RunMode != AppStart.RunDevelop) {
			ClearLog ();
			AddLevel (INFO);
			AddLevel (ERROR);
		}
		// Development mode logs to the console only: no file is created and initFileSuccess stays
		// false, so HandleLog returns at once.
		if (AppStart.RunMode == AppStart.RunDevelop) {
			return;
		}

		//创建log文件
		outpath = Application.persistentDataPath + "/outlog.txt";
		try {
			// Each launch replaces the previous log file.
			if (File.Exists (outpath)) {
				File.Delete (outpath);
			}
			writer = new StreamWriter (outpath, false, Encoding.UTF8); 
			writer.WriteLine (GetCurrentTime() + "init file success");
			writer.Flush ();
			initFileSuccess = true;
		} catch (Exception e) {
			initFileSuccess = false;
			Application.logMessageReceived -= HandleLog;
			UnityEngine.Debug.LogError ("init outlog.txt error:" + e.Message);
		}
	}

	/// <summary>
	/// 调试信息处理
	/// </summary>
	private void HandleLog(string logString, string stackTrace, LogType type) {
		if (initFileSuccess == false) {
			return;
		}
		// Errors and exceptions increase their counters and store the stack trace followed by a
		// blank line. Other log types store the message only.
		if (type == LogType.Error || type == LogType.Exception) {
			if (type == LogType.Error) {
				errorCount ++;
			} else {
				exceptCount ++;
			}
			mWriteTxt.Add (logString);
			mWriteTxt.Add (stackTrace + "\n");
		} else if (initFileSuccess){
			mWriteTxt.Add (logString );
		}
	}

	/// <summary>
	/// 默认打印，主要打印产品实际需要的Log信息
	/// </summary>
	/// <param name="info">Info.</param>
	public static void Important(string info, bool isShowTime = false) {
		try {
			info = GetCurrentTime() + info;
			if (isShowTime) {
				info = info + ",time=" + UnityEngine.Time.realtimeSinceStartup;
			}
			UnityEngine.Debug.Log(info);
		} catch (Exception e) {
			UnityEngine.Debug.LogError ("error:" + e.Message);
		}
	}

	/// <summary>
	/// Views the debug.
	/// </summary>
	/// <param name="info">Info.</param>
	public static void ViewDebug(string info) {
		info = GetCurrentTime(false) + info;
		viewDebugList.Enqueue (info);
		// The queue is limited to 12 entries: the oldest is dropped when the 13th arrives. The
		// text is built newest first.
		if (viewDebugList.Count > 12) {
			viewDebugList.Dequeue ();
		}

		StringBuilder sb = new StringBuilder ();
		string[] temp = viewDebugList.ToArray ();
		for (int i = temp.Length - 1; i >= 0; i--) {
			sb.Append (temp [i]).Append ("\n");
		}
		MainView.Instance.UpdateDebugText (sb.ToString ());
	}
	
	/// <summary>
	/// 日志类型级别
	/// </summary>
	/// <param name="level">Level.</param>
	public static void AddLevel(int level) {
		if (level > 0) {
			levelList.Add (level);
		}
	}
	
	public static void AddLevel(string format) {
		if (format == null || format.Equals (string.Empty)){
			return;
		}
		string[] levels = format.Split (',');
		if (levels == null || levels.Length < 1) {
			return;
		}
		
		int tempLevel = 0;
		foreach(string level in levels) {
			// A string such as "1,4" enables DEBUG and ERROR and skips levels already present.
			// int.Parse throws on an entry that is not a number.
			tempLevel = int.Parse (level);
			if (levelList.IndexOf (tempLevel) == -1) {
				levelList.Add (tempLevel);
			}
		}
	}
	
	/// <summary>
	/// 清除过滤级别
	/// </summary>
	public static void ClearLog() {
		levelList.Clear ();
	}
	
	public static void Debug(string name, string log) {
		if (levelList.IndexOf (DEBUG) != -1 || levelList.IndexOf (ALL) != -1) {
			Format(name, "DEBUG", log);
		}
	}
	
	public static void Debug(object obj, string log) {
		Debug(obj.GetType().Name, log);
	}
	
	public static void Info(string name, string log) {
		if (levelList.IndexOf (INFO) != -1 || levelList.IndexOf (ALL) != -1) {
			Format(name, "INFO", log);
		}
	}
	
	public static void Info(object obj, string log) {
		Info(obj.GetType().Name, log);
	}
	
	public static void Error(string name, string log) {
		if (levelList.IndexOf (ERROR) != -1 || levelList.IndexOf (ALL) != -1) {
			Format(name, "ERROR", log);
		}
	}
	
	public static void Error(object obj, string log) {
		Error(obj.GetType().Name, log);
	}
	
	/// <summary>
	/// 格式化日志格式
	/// </summary>
	/// <param name="name">Name.</param>
	/// <param name="level">Level.</param>
	/// <param name="log">Log.</param>
	private static void Format(string name, string level, string log) {
		StringBuilder msg = new StringBuilder ();
		// Prefixes the message with an invariant-culture timestamp in month-day and
		// hour:minute:second millisecond form.
		msg.Append ("[" + DateTime.Now.ToString ("MM-dd HH:mm:ss fff", System.Globalization.DateTimeFormatInfo.InvariantInfo) + "]");
		msg.Append (log);
		// Only ERROR is sent to LogError; the other levels go to Log.
		if (level.Equals ("ERROR")) {
			UnityEngine.Debug.LogError (msg);
		} else if (level.Equals ("WARIN")) {
			UnityEngine.Debug.LogWarning (msg);
		} else { //INFO && DEBUG
			UnityEngine.Debug.Log (msg);
		}
	}

	/// <summary>
	/// Gets the current time.
	/// </summary>
	/// <returns>The current time.</returns>
	/// <param name="all">If set to <c>true</c> all.</param>
	private static string GetCurrentTime(bool all = true) {
		DateTime now = DateTime.Now;
		// The full form includes month and day; the short form used by ViewDebug has the time of
		// day only.
		if (all) {
			return now.ToString ("[MM-dd HH:mm:ss fff]", System.Globalization.DateTimeFormatInfo.InvariantInfo);
		}
		return now.ToString ("[HH:mm:ss fff]", System.Globalization.DateTimeFormatInfo.InvariantInfo);
	}
}
