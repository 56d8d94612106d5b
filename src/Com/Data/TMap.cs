using Com.Data;

namespace Com.Data{
	/// <summary>
	/// 地图配置表
	/// </summary>
	public class TMap:TData<TMap>{
		/// <summary>数据名</summary> 
		public static readonly string fileName = "all_scene";
		/// <summary>地图布局:路径</summary>
		public string layout {get;set;}
		/// <summary>场景坐标x最小值</summary>
		public float minMapX{get;set;}
		/// <summary>场景坐标x最大值</summary>
		public float maxMapX{get;set;}
		/// <summary>场景坐标y最小值</summary>
		public float minMapY{get;set;}
		/// <summary>场景坐标y最大值</summary>
		public float maxMapY{get;set;}
	}
}
