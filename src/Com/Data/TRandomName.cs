/*
 * Supplies random player names from the random_name table. On first use, every row's name is
 * cached in a static list. If the table has no rows, a name is generated instead.
 */
using System.Collections.Generic;

using Com.Data;

namespace Com.Data{
	/// <summary>
	/// 随机名称配表
	/// </summary>
	public class TRandomName:TData<TRandomName>{		
		private static List<string> nameList;
		
		/// <summary>数据名</summary> 
		public static readonly string fileName = "random_name";
		/// <summary>随机名称:名称</summary>
		public string name {get;protected set;}

		private static List<string> GetNameList(){
			if (nameList == null) {
				nameList = new List<string> ();
				foreach(TRandomName random in data.Values) {
					nameList.Add (random.name);
				}
			}
			return nameList;
		}
		
		public static string GetRandomName(){
			if (nameList == null) {
				GetNameList ();
			}
			int count = nameList.Count;
			if(count==0){
				// With an empty table the result is "name1_" followed by a number from
				// RandomUtils.
				return "name1_" + RandomUtils.GetRandomInt (0, 10000);
			}
			int rndId = RandomUtils.GetRandomInt (0, count);
			return nameList[rndId];
		}
	}
}
