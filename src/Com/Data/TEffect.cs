using Com.Data;

namespace Com.Data{
	/// <summary>
	/// 特效model配表
	/// </summary>
	public class TEffect:TData<TEffect>{
		/// <summary>数据名</summary> 
		public static readonly string fileName = "effect";
		/// <summary>特效:url</summary>
		public string url {get;protected set;}
		/// <summary>特效缩放大小</summary>
		public float scale{get;protected set;}
		/// <summary>特效持续时间</summary>
		public float time{get;protected set;}
		/// <summary>是否是循环特效</summary>
		public int loop{get;protected set;}
		
		/// <summary>
		/// 是否是循环播放
		/// </summary>
		public bool isLoop{get{ 
				// Only a value of exactly 1 counts as looping. 0 and every other value count as
				// not looping.
				return loop == 1;
			}
		}
	}
}
