using System.Collections.Generic;
using System.Globalization;
using System.Security;
using System.Text;
using System.Xml;

namespace AssUtils
{
    /// <summary>
    /// Reads the config tables. A table is a root element with one child per row; a row's children
    /// are its columns, and the "id" column is the row's int key:
    /// &lt;root&gt;&lt;item&gt;&lt;id&gt;110001&lt;/id&gt;&lt;name&gt;xx&lt;/name&gt;&lt;/item&gt;&lt;/root&gt;
    /// </summary>
    public class XMLParser
    {
        /// <summary>
        /// Parsed with System.Xml (entities, character references and CDATA resolved) into a
        /// SecurityElement tree whose Text gives back the plain text. Attributes, comments and
        /// whitespace between elements are dropped.
        /// </summary>
        public static SecurityElement LoadXML(string xml)
        {
            XmlDocument doc = new XmlDocument();
            // A byte-order mark left at the start of the text is not XML.
            doc.LoadXml(xml.TrimStart('\uFEFF'));
            return ToSecurityElement(doc.DocumentElement);
        }

        private static SecurityElement ToSecurityElement(XmlElement node)
        {
            SecurityElement element = new SecurityElement(node.Name);
            StringBuilder text = new StringBuilder();
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child is XmlElement)
                {
                    element.AddChild(ToSecurityElement((XmlElement)child));
                }
                else if (child is XmlText || child is XmlCDataSection)
                {
                    text.Append(child.Value);
                }
            }
            if (text.Length > 0)
            {
                element.Text = SecurityElement.Escape(text.ToString());
            }
            return element;
        }

        /// <summary>
        /// Rows by id; each row maps column name to text ("" for an empty cell). Rows without an
        /// int id, and repeated ids, are logged with fileName and skipped.
        /// </summary>
        public static Dictionary<int, Dictionary<string, string>> LoadIntMap(SecurityElement xml, string fileName)
        {
            Dictionary<int, Dictionary<string, string>> map = new Dictionary<int, Dictionary<string, string>>();
            if (xml == null || xml.Children == null)
            {
                return map;
            }
            foreach (SecurityElement row in xml.Children)
            {
                Dictionary<string, string> columns = new Dictionary<string, string>();
                if (row.Children != null)
                {
                    foreach (SecurityElement column in row.Children)
                    {
                        columns[column.Tag] = column.Text ?? string.Empty;
                    }
                }
                int id;
                string idText;
                if (!columns.TryGetValue("id", out idText) || !int.TryParse(idText, NumberStyles.Integer, CultureInfo.InvariantCulture, out id))
                {
                    OutLog.Error("XMLParser", fileName + ": row without an int id");
                    continue;
                }
                if (map.ContainsKey(id))
                {
                    OutLog.Error("XMLParser", fileName + ": repeated id " + id);
                    continue;
                }
                map.Add(id, columns);
            }
            return map;
        }
    }
}
