using System.Collections.Generic;

namespace Com.Data{
	/// <summary>
	/// 中文表
	/// </summary>
	public class TLanguage : TData<TLanguage>{
		/// <summary>数据名</summary> 
		public static readonly string fileName = "chinese";
		/// <summary>中文内容</summary>
		public string content{get;protected set;}

		private static List<int> idList;

		/// <summary>
		/// 根据ID,替换参数，获取内容
		/// </summary>
		/// <returns>The content.</returns>
		/// <param name="id">Identifier.</param>
		/// <param name="param">Parameter.</param>
		public static string GetContent(int id,params object[] param){
			if (TLanguage.Contains (id)) {
				// The content is a composite format string, and {0}, {1}... are filled from param.
				// Literal braces in the table text must be doubled.
				string languageString = string.Format (TLanguage.GetData (id).content, param);
				// The table stores line breaks as the two characters backslash and n.
				languageString =languageString.Replace ("\\n", "\n");
				return languageString;
			}
			return "unknown chinese id=" + id;
		}

		/// <summary>
		/// 根据ID获取内容
		/// </summary>
		/// <returns>The content.</returns>
		/// <param name="id">Identifier.</param>
		public static string GetContent(int id){
			// Returns the raw content with no formatting and no "\n" conversion.
			if (TLanguage.Contains (id)) {
				string languageString = TLanguage.GetData (id).content;
				return languageString;
			}
			return "unknown chinese id=" + id;
		}

		/// <summary>
		/// 获取随机的文字内容
		/// </summary>
		/// <returns>The random content.</returns>
		public static string GetRandomContent(){
			int randomId = GetRandomId ();
			return GetContent (randomId);
		}

		/// <summary>
		/// 获取随机的文字id
		/// </summary>
		/// <returns>The random identifier.</returns>
		public static int GetRandomId(){
			// Built once from the keys present at first call. Later changes to data are not
			// reflected.
			if (idList == null) {
				idList = new List<int> ();
				foreach (int key in data.Keys) {
					idList.Add (key);
				}
			}
			int total = idList.Count;
			int index = RandomUtils.GetRandomInt (total);

			return idList[index];
		}
	}
}
