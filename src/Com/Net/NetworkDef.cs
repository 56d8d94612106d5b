namespace Com.Net
{
	/// <summary>
	/// Message numbers sent with each packet. The ranges are 1000 for login and server list, 1100
	/// for the world service and 1300 for in-game messages.
	/// </summary>
	class NetworkDef
	{
		// 通用
		public const int MSG_NONE = 0;
		/// <summary>
		/// This shares the value 1000 with MSG_BASE and MSG_AS_BEGIN, so it cannot be used to tell
		/// them apart.
		/// </summary>
		public const int MSG_GENERAL = 1000;

		// 基础协议
		public const int MSG_BASE = 1000;
		// 认证的开始
		public const int MSG_AS_BEGIN = 1000;
		// 查看账号状态
		public const int MSG_ACCOUNT = 1001;
		// 一次登录请求
		public const int MSG_ASS_ACCOUNT = 1002;
		// 更多登录数据
		public const int MSG_CONNECT_EX = 1003;
		
		// 随机转向服务器命令
		public const int MSG_SERVER = 1011;
		// 查询单个服务器
		public const int MSG_QUERYSERVER =1012;
		// 获取服务器列表
		public const int MSG_SERVERLIST = 1013;


		// 发往服务器（world service）的开始 
		public const int MSG_WS_BEGIN = 1100;
		// 第二次登录请求, 服务验证账号信息.
		public const int MSG_CONNECT = 1101;
		// 服务器验证通过成功,通知客户端
		public const int MSG_CONNECT_AS = 1102;
		// 发送手机信息给服务器
		public const int MSG_PHONEINFO = 1106;
		// 请求角色数据
		public const int MSG_ROLE = 1111;
		// 角色数据
		public const int MSG_ROLEINFO = 1112;
		// 新建角色
		public const int MSG_NEWROLE = 1113;
		// 查询角色
		public const int MSG_QUERY = 1120;
		// 角色的最佳表现
		public const int MSG_BESTINFO = 1121;
		// 心跳计费
		public const int MSG_FEE = 1131;
		// gm测试后台
		public const int MSG_GMCMD = 1133;




		// 界面
		// 游戏存在的开始
		public const int MSG_APP_BEGIN = 1300;
		// 移动
		public const int MSG_MOVE = 1301;
		// 移动扩展,服务器转发客户端移动
		public const int MSG_MOVE_EX = 1302;
		// 用户播放动画或者功能。
		public const int MSG_ACTION = 1306;
		// 退出游戏
		public const int MSG_TICK = 1309;
		// 名字，可以为NPC，地图，宠物和玩家
		public const int MSG_NAME = 1311;
		// 聊天
		public const int MSG_TALK = 1312;
		// 通知，出**通知
		public const int MSG_NOTIFY = 1313;
		// 地图信息。
		public const int MSG_MAPINFO = 1321;
		// 数组信息
		public const int MSG_DATAARRAY = 1322;
		// 玩家信息，所有角色，玩家，NPC和宠物
		public const int MSG_USERINFO = 1330;
		// 玩家对象角色属性
		public const int MSG_PLAYER = 1331;
		// 怪物对象角色属性
		public const int MSG_MONSTER = 1332;
		// 角色属性
		public const int MSG_ROLEATTRIB = 1333;
		// 对象范围，视野范围内的角色，NPC，地图物品
		public const int MSG_ID_LIST = 1334;
		// 用户当前属性点
		public const int MSG_LIGHTPOINTS = 1335;
		// 游戏内购买通知
		public const int MSG_GAMEORDER = 1341;




		public NetworkDef()
		{
			
		}

	}
}
