/*
 * Reads a flat XML settings file into an FPObject: each child element of the root gives one entry
 * built from its key and value attributes, and a file that does not exist yields an empty object.
 */
using System.Xml.Linq;

namespace LordaVia.Common
{
    /// <summary>
    /// 解析配置文件类
    /// </summary>
    public class FPConfig
    {
        /// <summary>
        /// 加载配置文件
        /// </summary>
        /// <param name="filename">配置文件名称</param>
        public static FPObject Load(string filename)
        {
            FPObject obj = new FPObject();
            if (FPExtend.FileExists(filename))
            {
                XElement xconfigel = XElement.Load(filename);
                foreach (XElement config in xconfigel.Elements())
                {
                    string key = ""; string value = "";
                    foreach (XAttribute attribute in config.Attributes())
                    {
                        // Name.ToString() includes any namespace in braces, so only unqualified
                        // attributes named exactly key or value match. A missing value attribute
                        // leaves an empty string, and an element without a key is skipped.
                        if (attribute.Name.ToString() == "key")
                        {
                            key = attribute.Value;
                        }
                        else if (attribute.Name.ToString() == "value")
                        {
                            value = attribute.Value;
                        }
                    }
                    if (key != "")
                    {
                        obj[key] = value;
                    }
                }
            }
            return obj;
        }
    }
}
