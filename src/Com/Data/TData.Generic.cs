using System.Collections.Generic;

namespace Com.Data{
	/// <summary>
	/// 模块配表Data基类
	/// </summary>
	public abstract class TData<T> : TData where T : TData<T>, new(){
		/// <summary>数据列表。key=Id编号，value=模块配表元素数据</summary>
		static Dictionary<int,T> _data;
		
		/// <summary>
		/// 构造方法
		/// </summary>
		protected TData(){
		}

		/// <summary>
		/// 数据列表
		/// </summary>
		protected static Dictionary<int,T> data{
			get{
				// Loaded on the first read and cached for each T. Assigning null makes the next
				// read load the table again.
				return _data ?? (_data = GetDataMap<T>());
			}
			set{
				_data = value;
			}
		}
		
		/// <summary>
		/// 根据id编号，获得统一的模块配表数据
		/// </summary>
		public static T GetData(int id){
			// Unknown ids give null rather than an exception, so callers must check the result.
			if(data.ContainsKey(id)){
				return data[id];
			}
			return null;
		}
		
		/// <summary>
		/// 是否包含指定的模块配表信息
		/// </summary>
		public static bool Contains(int id){
			return data.ContainsKey(id);
		}
	}
}
