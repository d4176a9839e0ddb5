/*
 * Returns the last segment of the current request path in lowercase, so "/site/Index.aspx" gives
 * "index.aspx". It requires a current HttpContext.
 */
using System.Web;

namespace LordaVia.Common
{
    /// <summary>
    /// 当前请求操作类
    /// </summary>
    public class FPRequest
    {
        /// <summary>
        /// 当前页面名称(小写)，目录时为空字符串
        /// </summary>
        public static string GetPageName()
        {
            string path = HttpContext.Current.Request.Path;
            return path.Substring(path.LastIndexOf('/') + 1).ToLower();
        }
    }
}
