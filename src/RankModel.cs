/*
 * Holds rank data. RankData describes one ranked player, and RankModel keeps a list of them, the
 * player's own entry, the selected rank type and subtype, and today's and all-time best player
 * names and weights, which BestView reads.
 */
using System.Collections.Generic;
using Com.Data;

public struct RankData
{
	public ulong dbid { get; set; }
	/**
     * 名字
	 */
	public string name { get; set; }
    /**
     * 的排名
     */
    public uint rank { get; set; }
    /**
     * 性别
     */
    public int sex { get; set; }
    /**
     * 等级
     */
    public int level{ get; set; }
    /**
     * 地点
     */
	public int location { get; set; }
    /**
     * 积分
     */
	public int score { get; set; }
    /**
     * 段位
     */
	public int grade { get; set; }
}

public class RankModel : BaseModel<RankModel>
{
    public int rankType = 1;
    public int secondType = 1;
    public List<RankData> listRankVo;
    /// <summary>
    /// A struct, so its fields start at their default values.
    /// </summary>
    public RankData myRankVo;
    public string todayBestPlayer = string.Empty;
    public uint todayBestWeight = 0;
    public string storyBestPlayer = string.Empty;
    public uint storyBestWeight = 0;

    public RankModel()
    {
        listRankVo = new List<RankData>();
        myRankVo = new RankData();
    }
}
