using Com.Data;
/// <summary>
/// 主界面排行榜--单个数据排名
/// </summary>
public class MainRankData
{
	/// <summary>
	/// 玩家ID
	/// 
	/// </summary>
	public uint id;
	
	/// <summary>
	/// 當前排名
	/// 
	/// </summary>
	public int rank;
	
	/// <summary>
	/// 上一次排名
	/// 
	/// </summary>
	public int lastRank;
	
	/// <summary>
	/// 玩家名
	/// 
	/// </summary>
	public string name;
	
	/// <summary>
	/// 玩家分數
	/// 
	/// </summary>
	public uint score;
}
