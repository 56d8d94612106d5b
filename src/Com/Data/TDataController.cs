/*
 * Loads configuration XML and turns it into objects by matching XML tag names against public
 * property names through reflection. The XML comes from the assigned asset bundle or through
 * ResManager, depending on AppStart.UseAssetbundle. Setting the assetbundle property at once
 * parses the system config into World.cfg, so in bundle mode the bundle must be assigned before
 * FormatXmlData is called. FormatXmlData builds an id-keyed map of table rows for any TData
 * subclass.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;
using Com.Data;
using System;
using System.Security;

using AssUtils;

namespace Com.Data{
	public class TDataController {
        private AssetBundle _assetBundle;
		/// <summary>
		/// 构造方法
		/// </summary>
		public TDataController(){
		}
		
		/// <summary>数据控制器单例实体</summary>
		public static TDataController Instance{get;private set;}
		/// <summary>
		/// 静态构造方法
		/// </summary>
		static TDataController(){
			Instance = new TDataController();
		}
		/// <summary>
		/// 资源包，设置时加载系统配置
		/// </summary>
		public AssetBundle assetbundle {
            get{
                return _assetBundle;
            }
            set{
                _assetBundle = value;

                // In bundle mode the config is read by asset name from the bundle just assigned;
                // otherwise it is read by resource path.
                if (AppStart.UseAssetbundle) {
                    World.cfg = LoadCfg(assetbundle.LoadAsset<TextAsset>("systemcfg").text);
                } else {
                    World.cfg = LoadCfg(((ResManager.Instance.Load("AssetBundle/Data/xml/SystemCfg") as TextAsset)).text);
                }
            }
		}

        private TCfg LoadCfg(string xmlText)
        {
            SecurityElement xml = XMLParser.LoadXML(xmlText);
            TCfg cfg = new TCfg();

            //获得统一模块属性
            PropertyInfo[] ps = typeof(TCfg).GetProperties();
            foreach (SecurityElement child in xml.Children)
            {
                foreach (PropertyInfo p in ps)
                {
                    // Each child tag is compared with every property, so a tag that matches no
                    // property is ignored.
                    if (p != null && p.Name == child.Tag)
                    {
                        // Empty text leaves the property at its default value, and a value that
                        // CommonUtils returns as null is skipped as well.
                        if (string.IsNullOrEmpty(child.Text)) continue;
                        object value = CommonUtils.GetValue(child.Text, p.PropertyType);
                        if (value != null)
                        {
                            p.SetValue(cfg, value, null);
                        }
                    }
                }
            }

            return cfg;
        }
		
		/// <summary>
		/// 加载模块配表
		/// </summary>
		/// <param name="fileName">文件路径</param>
		/// <returns>以int为id的模块配表数据</returns>
		public Dictionary<int,T> FormatXmlData<T>(string fileName) where T:TData,new(){
			Dictionary<int,T> map = new Dictionary<int, T>();
			
			Dictionary<int,Dictionary<string, string>> dict;

            TextAsset textAsset;
            if (AppStart.UseAssetbundle) {
                // Bundle assets are looked up by file name only. For "AssetBundle/Data/xml/effect"
                // the substring after the final '/' is "effect". A path with no slash gives
                // lastSlash -1, so the whole string is used.
                int lastSlash = fileName.LastIndexOf('/');
                string assetName = fileName.Substring(lastSlash + 1, fileName.Length - 1 - lastSlash);

                textAsset = assetbundle.LoadAsset<TextAsset>(assetName);
            } else {
                textAsset = ResManager.Instance.Load(fileName) as TextAsset;
            }
            // A missing asset returns null rather than an empty map, so callers must check the
            // result.
            if (textAsset == null)
            {
                return null;
            }
            else
            {

                SecurityElement xml = XMLParser.LoadXML(textAsset.text);
                dict = XMLParser.LoadIntMap(xml, fileName);

                //获得统一模块属性
                PropertyInfo[] ps = typeof(T).GetProperties();

                // The property array is fetched once per call and shared by every row. Each row
                // gets a fresh T, filled by SetData.
                foreach (KeyValuePair<int, Dictionary<string, string>> kvp in dict)
                {
                    T data = new T();
                    data.SetData(ps, kvp);
                    map.Add(kvp.Key, data);
                }
            }
			
			return map;
		}
	}
}
