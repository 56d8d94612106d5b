using Com.Data;

namespace Com.Data{
	/// <summary>
	/// 升级光圈配置表
	/// </summary>
	public class TLight:TData<TLight>{
		/// <summary>数据名</summary> 
		public static readonly string fileName = "light";
		/// <summary>升级光圈:url</summary>
		public string url {get;protected set;}
		/// <summary>升级光圈:图标</summary>
		public string spriteName {get;protected set;}
		/// <summary>升级光圈:光圈大小</summary>
		public float radius {get;protected set;}
	}
}
