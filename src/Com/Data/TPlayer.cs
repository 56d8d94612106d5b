using Com.Data;

namespace Com.Data{
	/// <summary>
	/// 玩家配置表
	/// </summary>
	public class TPlayer:TData<TPlayer>{
		/// <summary>数据名</summary> 
		public static readonly string fileName = "player";
		/// <summary>玩家:url</summary>
		public string url {get;protected set;}
		/// <summary>玩家:碰撞体大小</summary>
		public float radius {get;protected set;}
		/// <summary>玩家:球球图标</summary>
		public string spriteName {get;protected set;}
	}
}
