/*
 * Keeps the last compile record for each view path, for the life of the process. FPViews.BuildView
 * writes records through SetViewInfo and callers read them through GetViewInfo, and the concurrent
 * dictionary lets both happen from several threads.
 */
using System.Collections.Concurrent;

namespace LordaVia.NET
{
    /// <summary>
    /// 视图编译记录：视图路径及其包含文件(相对webpath，以;分隔)
    /// </summary>
    public class ViewConfig
    {
        public string path = "";
        public string include = "";
    }

    /// <summary>
    /// 已编译视图的记录
    /// </summary>
    public class ViewConfigs
    {
        /// <summary>
        /// Static, so records are lost when the process restarts. Keys are compared
        /// case-sensitively.
        /// </summary>
        private static ConcurrentDictionary<string, ViewConfig> viewlist = new ConcurrentDictionary<string, ViewConfig>();

        /// <summary>
        /// 视图最近一次编译的记录，未编译时path为空字符串
        /// </summary>
        public static ViewConfig GetViewInfo(string viewpath)
        {
            ViewConfig vc;
            // A miss returns a new empty record without storing it, so its path is "".
            return viewlist.TryGetValue(viewpath, out vc) ? vc : new ViewConfig();
        }

        internal static void SetViewInfo(ViewConfig vc)
        {
            // The last write for a path wins, with no merging of include lists.
            viewlist[vc.path] = vc;
        }
    }
}
