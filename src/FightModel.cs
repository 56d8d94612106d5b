using UnityEngine;

/// <summary>
/// 战斗model
/// </summary>
public class FightModel : BaseModel<FightModel> {

	/// <summary>
	/// 战斗方式
	/// </summary>
	public FightMode mode{get;set;}
	
	/// <summary>
	/// 蓝队分数
	/// </summary>
	public int blueScore{get;set;}
	
	/// <summary>
	/// 橙队分数
	/// </summary>
	public int redScore{get;set;}
	
	/// <summary>
	/// 服务器结束时间
	/// </summary>
	public uint endTime{get;set;}

	/// <summary>
	/// 离开战斗?
	/// </summary>
	public bool isLeaveFight{get;set;}
	
	/// <summary>
	/// 发送退出战斗
	/// </summary>
	public void ReqLeaveFight() {
		// Only sends the quit request. isLeaveFight and the scores are not touched here.
		Com.Net.MsgAction.Send_QuitGame();
	}

	/// <summary>
	/// 请求开始地图
	/// </summary>
	/// <param name="name">玩家名称</param>
	/// <param name="modelId">球球的id</param>
	public void ReqStartFight(string name, int modelId, int type = 1) {
	}
}
