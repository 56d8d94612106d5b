/*
 * Base record for data tables. GetDataMap loads a type's XML table into a dictionary keyed by id,
 * and SetData fills one record's properties from one parsed row.
 */
using System;
using System.Collections.Generic;

namespace Com.Data
{
    public class TData
    {
        public int id { get; protected set; }
        public string name { get; set; }
        public string desc { get; set; }

        protected static Dictionary<int,T> GetDataMap<T>() where T : TData, new()
        {
            Type type = typeof (T);
            // The table file name comes from a public static field named fileName on T; a type
            // without that field gets an empty map and nothing is loaded.
            var fi = type.GetField ("fileName");
            if (fi != null) {
                var url = fi.GetValue (null) as string;
                url = "AssetBundle/Data/xml/" + url;
                OutLog.Debug (null, "Load xml:" + url);
                var dic = TDataController.Instance.FormatXmlData<T> (url);

                // A missing XML is logged and also gives an empty map, so callers never receive
                // null.
                if (dic == null) {
                    OutLog.Error (null, "can't find xml:" + url);
                    return new Dictionary<int,T> ();
                } else {
                    return dic;
                }
            } else {
                return new Dictionary<int,T> ();
            }
        }

        public virtual void SetData(System.Reflection.PropertyInfo[] props, KeyValuePair<int,Dictionary<string,string>> item)
        {
            foreach (var prop in props) {
                // id takes the row's key, not a column; other properties are converted from their
                // string column, and properties with no column keep their current value.
                if (prop.Name == "id") {
                    prop.SetValue (this,item.Key,null);
                } else if (item.Value.ContainsKey (prop.Name)) {
                    var val = CommonUtils.GetValue(item.Value [prop.Name], prop.PropertyType);
                    prop.SetValue (this, val, null);
                }

            }
        }
    }
}
