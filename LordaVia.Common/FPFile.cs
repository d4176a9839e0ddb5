/*
 * Creates directories and turns site paths into disk paths, using the web request's mapping when
 * there is one and the application base directory otherwise.
 */
using System;
using System.IO;
using System.Web;

namespace LordaVia.Common
{
    /// <summary>
    /// 文件操作类
    /// </summary>
    public class FPFile
    {
        /// <summary>
        /// 创建目录
        /// </summary>
        public static void CreateDir(string path)
        {
            // Missing parent folders are created as well, and an existing folder is not an error.
            Directory.CreateDirectory(path);
        }

        /// <summary>
        /// 获取站点路径对应的物理路径，不在请求中时取应用程序根目录下的同一路径
        /// </summary>
        public static string GetMapPath(string path)
        {
            if (HttpContext.Current != null)
            {
                return HttpContext.Current.Server.MapPath(path);
            }
            // The leading '~' and '/' are trimmed so Path.Combine does not treat the path as
            // rooted: "~/common/a.aspx" becomes BaseDirectory + "common\a.aspx" on Windows.
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path.TrimStart('~', '/').Replace('/', Path.DirectorySeparatorChar));
        }
    }
}
