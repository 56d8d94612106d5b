using Com.Data;

namespace Com.Data{
	/// <summary>
	/// 音乐配置表
	/// </summary>
	public class TSound:TData<TSound>{
		/// <summary>数据名</summary> 
		public static readonly string fileName = "music";
		/// <summary>音乐:路径</summary>
		public string path {get;protected set;}
	}
}
