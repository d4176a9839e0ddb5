/*
 * Thin wrappers over Json.NET's JsonConvert with default settings: one turns any object into JSON
 * text, the other reads JSON text back into a T.
 */
using Newtonsoft.Json;

namespace LordaVia.Common
{
    /// <summary>
    /// Json转换类
    /// </summary>
    public class FPJson
    {
        /// <summary>
        /// 对象转换成Json字符串
        /// </summary>
        public static string ToJson(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        /// <summary>
        /// Json字符串转换成对象
        /// </summary>
        public static T ToObject<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
