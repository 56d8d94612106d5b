/*
 * Holds the login session data: account and server fields filled by the login view and read by the
 * login control, the server list, and heartbeat timing. SendHeartbeat and ReceHeartbeat share
 * sendCount and lastSendTime: the first unanswered send stamps the time, later unanswered sends
 * measure from it, and a reply measures the round trip, resets the count and feeds a short queue
 * from which avgDelay is taken. UpdateLoginInfo fills the platform fields and picks the platform
 * tag.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using Com.Net;
/// <summary>
/// 登录数据处理
/// </summary>
public class LoginModel : BaseModel<LoginModel>
{ 


    /// <summary>
    /// 是否开启界面
    /// </summary>
	public bool IsOpenLoginView;

    public string CloseServerReason = "";
	private string _serverId;
    private string _token = "";
    private string _signStr;
	private string _timestamp;
	private string _verifyToken;
	
	/// <summary>
	/// Returned as-is by GetServerList, so callers share this list instance rather than a copy.
	/// </summary>
	public List<ServerInfo> _serverList = new List<ServerInfo>();
	
	public bool isServerLoad;
    public UserInfoData userInfoData;
    public int todayBestLength = 0;

	public string fnsdkuname;
	public string fnsdkuid;
	public string fnsdkext;
    
	public string platform = "4399";
	
	
	public string newServerNotice = "新服公告";
	public string maintainServerNotice = "维护公告";

	/// <summary>
	/// 用于登陆游戏的验证Verify Token
	/// </summary>
	/// <value>The verify token.</value>
	public string verifyToken
	{
		set
		{
			_verifyToken = value;
		}
		get
		{
			return _verifyToken;
		}
	}
	
	/// <summary>
	/// 登入平台账号Token(游戏平台运营商给的账号)  
	/// </summary>
	/// <value>The token.</value>
	public string platformAccount
	{
		set;
		get;
	}
    
    public string token
    {
        set
        {
            _token = value;
        }
        get
        {
            return _token;
        }
    }
    
	public string serverId  
	{
		set
		{
            _serverId = value;
		}
		get
		{
            return _serverId;
		}
	}
	
    public string serverName
    {
        set;
        get;
    }
	
	public string pid  
	{
		set;
		get;
		
	}
	public string userName
	{
		set;
		get;
	}
	

	public string userAccount
	{
		set;
		get;
	}
	public string userAccountPW
	{
		set;
		get;
	}
	public string suid
	{
		set;
		get;
        
	}
	public string ext
	{
		set;
		get;
		
	}	
	public bool loginSuc
	{
		set;
		get;
	}
    /// <summary>
    /// 玩家是否已经尝试点击登入
    /// </summary>
	public bool WaitingLogin
	{
		set;
		get;
	}
	public string todayBestName
	{
		set;
		get;
	}
	private float lastReceiveTime = 0;
	private float lastSendTime = 0;// 上一次发送心跳包时间
	private float lastShowTimeoutTime = 0;// 上一次提示网络超时时间
    /// <summary>
    /// Number of heartbeats sent since the last reply; 0 means none is outstanding.
    /// </summary>
    private uint sendCount = 0;


	/// <summary>
	/// Starts at one frame's length in whole milliseconds by integer division; a target of 30
	/// frames would give 33.
	/// </summary>
	private uint _delay = (uint)(1000 / Main.TAGET_FRAME);
	public uint delay{
		get{
			return _delay;
		}
	}

	/// <summary>
	/// Holds at most seven recent round trips, since ReceHeartbeat drops one before adding whenever
	/// it already holds more than six.
	/// </summary>
	private Queue<uint> delayQueue = new Queue<uint>(10);

	/// <summary>
	/// the avg(exclude max & min) delay 
	/// </summary>
	/// <value>The avg delay.</value>
	public uint avgDelay
	{
		get;
		protected set;
	}
	





	public void StartGame()
	{
	}



    /// <summary>
    /// 发送心跳包请求
    /// </summary>
	public void SendHeartbeat()
	{
        MsgTick.Send_Tick(0, 0, 0);



        float nowTime = Time.realtimeSinceStartup;
        // Only the first unanswered send records lastSendTime, so while replies are missing _delay
        // keeps growing as the time since that send.
        if (sendCount > 0)
        {
            _delay = (uint)((Time.realtimeSinceStartup - lastSendTime) * 1000);

            //连续两次发送心跳包都收不到
            //显示错误信息
            if (Time.timeScale != 0 && sendCount >= 2 && (nowTime - lastShowTimeoutTime) > 10)
            {
                NotifyView.Instance.ShowMiddleAutoClose("网络连接不稳定，请检查网络情况", 2f);
                lastShowTimeoutTime = nowTime;
            }
        }
        else
        {
            lastSendTime = Time.realtimeSinceStartup;
        }
        sendCount++;
	}

    /// <summary>
    /// 收到心跳包请求
    /// </summary>
	public void ReceHeartbeat()
	{
		lastReceiveTime = Time.realtimeSinceStartup;
		// The round trip is measured from the first unanswered send, not the latest one.
		_delay = (uint)((lastReceiveTime - lastSendTime) * 1000);
        sendCount = 0;
		// Samples of 2000 ms or more still set delay but are kept out of the average.
		if (delay < 2000)
		{
			if (delayQueue.Count > 6)
			{
				delayQueue.Dequeue();
			}
			delayQueue.Enqueue(delay);
			avgDelay = GetAvgDelay();
		}
	}

	/// <summary>
	/// Gets the avg delay of in time delay lists.exclude max & min
	/// </summary>
	/// <returns>The avg delay.</returns>
	private uint GetAvgDelay()
	{
		// 10000 starts above any queued value, since only samples under 2000 are queued.
		uint minDelay = 10000;
		uint maxDelay = 0;
		uint[] data = delayQueue.ToArray();
		int minIndex = 0;
		int maxIndex = data.Length - 1;
		for (int i=0;i<data.Length;i++)
		{
			uint ele = data[i];
			if (ele < minDelay)
			{
				minDelay = ele;
				minIndex = i;
			}
			if (ele > maxDelay)
			{
				maxDelay = ele;
				maxIndex = i;
			}
		}
		uint count = 0;
		uint total = 0;
		for (int i=0;i<data.Length;i++)
		{
			// One smallest and one largest sample are dropped by position; example: [100, 200,
			// 300] gives minIndex 0, maxIndex 2 and an average of 200.
			if (i != minIndex && i != maxIndex)
			{
				total += data[i];
				count++;
			}
		}
		// With a single sample, or two different ones, nothing is left and the result is 0.
		if (count <= 0)
			return 0;
		uint avg = total / count;
		return avg;
	}

    /// <summary>
    /// 玩家请求进入游戏
    /// </summary>
	public void ReqEnterGame()
    {
        var value = new MemoryStream();
	}



	
	/// <summary>
	/// 向平台请求账号相关信息 
	/// 更新_timestamp, _signStr,_userId, _verifyToken等属性
	/// 网络收到平台返回消息时重新设置这些属性，设置之前先判断是否登陆成功，再赋值
	/// 网络初始化时将自动调用这个方法
	/// </summary>
	public void UpdateLoginInfo()
	{
		platformAccount = "fn_user_08";
		_timestamp = "1374740944131310";
		_signStr = "dsadasdasd";
		suid = "fnuid0008";
		_verifyToken = "dasdasddddd";
        // In the SDK run mode the tag comes from the numeric SDK platform id; otherwise from the
        // run mode's SDK name.
        if (AppStart.RunMode == AppStart.RunSDKLorreLin)
        {
            platform = getPlatformTag(Com.SDK.SDKManager.fnPlatformId);
        }
        else
        {
            platform = Com.SDK.SDKConst.getSdkName(AppStart.RunMode);
        }
	}
    
    
    //从服务器获取到的服务器列表
    public List<ServerInfo> GetServerList()
    {
        return _serverList;
    }


	/// <summary>
	/// Maps a numeric SDK platform id to its short platform tag; an id not listed is logged
	/// together with platformAccount and falls back to the first case's tag.
	/// </summary>
	private string getPlatformTag(int fnpid){
		switch(fnpid){
			case 0:  return "fn";
			case 1:  return "4399";
			case 5:  return "uc";
			case 7:  return "91";
			case 8:  return "dn";
			case 10:  return "ledou";
			case 14:  return "xiaomi";
			case 15:  return "changwan";
			case 17:  return "360";
			case 19:  return "jifeng";
			case 22:  return "kugou";
			case 24:  return "wdj";
			case 25:  return "pps";
			case 26:  return "huawei";
			case 27:  return "telecom";
			case 28:  return "anzhi";
			case 29:  return "appchina";
			case 36:  return "kupai";
			case 40:  return "5gwan";
			case 43:  return "lenovo";
			case 46:  return "pptv";
			case 51:  return "3gbug";
			case 53:  return "samsung";
			case 56:  return "37wan";
			case 66:  return "keke";
			case 68:  return "vivo";
			case 72:  return "lewan";
			case 82:  return "910app";
			case 83:  return "sogou";
			case 96:  return "youku";
			case 100:  return "snail";
			case 102:  return "49you";
			case 132:  return "bdydyx";
			case 134:  return "muzhiwan";
			case 140:  return "91new";
			case 142:  return "bdsjzs";
			case 148:  return "momoaz";
			case 152:  return "wy";
			case 154:  return "yyb";
			case 156:  return "jinli";
			case 160:  return "sina";
			case 164:  return "ouwan";
			case 174:  return "wo";
			case 176:  return "4399hezi";
			case 178:  return "diyibo";
			case 192:  return "migu";
			case 194:  return "xxguopan";
			case 196:  return "letv";
			case 198:  return "3kwan";
			case 200:  return "meizu";
			case 212:  return "baofeng";
			case 224:  return "jiudu";
			case 226:  return "kuaifa";
			case 234:  return "u1game";
			case 236:  return "7659";
			case 242:  return "tanwan";
			case 248:  return "baidu3";
			case 250:  return "changba";
			case 264:  return "yzz";
			case 266:  return "baidu4";
			default:
				OutLog.Error(this,"game start:unkown fnpid="+fnpid+",platformAccount="+platformAccount);
				return "fn";
		}
	}
}
