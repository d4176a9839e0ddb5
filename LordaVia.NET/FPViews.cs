/*
 * Compiles view templates into aspx pages. A view is read with its include directives expanded
 * recursively, relative src and href values can be rewritten to the view's folder, and Page and
 * Import directives are put in front. The page is written to disk and the list of included files
 * is recorded in ViewConfigs. BuildPath and BuildController reach BuildView through Build, which
 * reads the import and pathtype settings of the view's folder. Paths are site paths under the
 * webpath setting.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using LordaVia.Common;

namespace LordaVia.NET
{
    /// <summary>
    /// 视图编译：把视图及其包含文件生成到common/runtime/下的aspx页面
    /// </summary>
    public class FPViews
    {
        /// <summary>
        /// Captures the text inside include(...) lazily. Surrounding quotes are removed later in
        /// ReadView.
        /// </summary>
        private static readonly Regex IncludeRegex = new Regex(@"<%\s*include\((.+?)\)\s*%>", RegexOptions.IgnoreCase);
        //相对路径的src、href属性(不以/、#、~、<%或协议开头)
        private static readonly Regex LinkRegex = new Regex(@"(\s(?:src|href)\s*=\s*[""']?)(?![""'/#~<]|[a-z][a-z0-9+.-]*:)", RegexOptions.IgnoreCase);

        /// <summary>
        /// 编译视图
        /// </summary>
        /// <param name="controller">页面继承的控制器类，为空时为System.Web.UI.Page</param>
        /// <param name="importpath">引入的命名空间，逗号分隔</param>
        /// <param name="rootflag">大于0时相对路径转为站点根路径</param>
        /// <param name="viewpath">视图的站点路径</param>
        /// <param name="aspxpath">生成页面的站点路径</param>
        public static void BuildView(string controller, string importpath, int rootflag, string viewpath, string aspxpath)
        {
            string webpath = FPWebConfig.GetAppSetting("webpath", "/");
            List<string> includes = new List<string>();
            // Includes are expanded before links are rewritten, so relative links inside included
            // files are resolved against the outer view's folder, not their own.
            string content = ReadView(viewpath, webpath, includes);
            if (rootflag > 0)
            {
                string folder = GetFolder(viewpath);
                content = LinkRegex.Replace(content, m => m.Groups[1].Value + folder);
            }
            WritePage(controller, importpath, content, aspxpath);
            // The record is keyed by viewpath and replaces any earlier one, with included files
            // joined by ';'.
            ViewConfigs.SetViewInfo(new ViewConfig { path = viewpath, include = string.Join(";", includes) });
        }

        /// <summary>
        /// 编译控制器页面：有name_controller.aspx时按视图编译，否则生成只继承控制器的页面
        /// </summary>
        public static void BuildController(string controller, string controllerpath, string aspxpath)
        {
            // For example, controllerpath "/site/user" looks for "/site/user_controller.aspx".
            string viewpath = controllerpath + "_controller.aspx";
            if (File.Exists(FPFile.GetMapPath(viewpath)))
            {
                Build(controller, viewpath, aspxpath);
            }
            else
            {
                // Without a controller view the page holds only the Page directive, with no
                // imports or content.
                WritePage(controller, "", "", aspxpath);
            }
        }

        /// <summary>
        /// 编译目录下的视图，query不为空时只编译其中列出的页面(逗号分隔)
        /// </summary>
        public static void BuildPath(string sitepath, string query)
        {
            string webpath = FPWebConfig.GetAppSetting("webpath", "/");
            string controller = FPWebConfig.GetPathAppSetting(webpath + sitepath, "controller");
            // query must not be null, because ToLower is called on it. An empty string gives no
            // names, which means every page is compiled.
            string[] pages = FPArray.SplitString(query.ToLower());
            // Only the folder itself is searched, so aspx files in subfolders are not compiled.
            foreach (string file in Directory.GetFiles(FPFile.GetMapPath(webpath + sitepath), "*.aspx"))
            {
                string name = Path.GetFileName(file);
                // Skips names starting with '_' and controller views, and when a list is given,
                // names not in it. Both sides are lowercased, so the list ignores case.
                if (name.StartsWith("_") || name.EndsWith("_controller.aspx") || (pages.Length > 0 && Array.IndexOf(pages, name.ToLower()) < 0))
                {
                    continue;
                }
                // The output mirrors the site path under common/runtime/. With webpath "/" and
                // sitepath "user/", list.aspx goes to "/common/runtime/user/list.aspx", so
                // sitepath must end with '/'.
                Build(controller, webpath + sitepath + name, webpath + "common/runtime/" + sitepath + name);
            }
        }

        /// <summary>
        /// 以视图所在目录的import、pathtype设置编译视图
        /// </summary>
        private static void Build(string controller, string viewpath, string aspxpath)
        {
            string folder = GetFolder(viewpath);
            string importpath = FPWebConfig.GetPathAppSetting(folder, "import");
            // A missing or non-numeric pathtype gives 1, so link rewriting is on by default.
            int rootflag = FPUtils.StrToInt(FPWebConfig.GetPathAppSetting(folder, "pathtype"), 1);
            BuildView(controller, importpath, rootflag, viewpath, aspxpath);
        }

        /// <summary>
        /// 写入页面：Page指令、各命名空间的Import指令，然后是内容
        /// </summary>
        private static void WritePage(string controller, string importpath, string content, string aspxpath)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("<%@ Page Language=\"C#\" Inherits=\"{0}\" %>\r\n", string.IsNullOrEmpty(controller) ? "System.Web.UI.Page" : controller);
            foreach (string import in FPArray.SplitString(importpath))
            {
                sb.AppendFormat("<%@ Import Namespace=\"{0}\" %>\r\n", import.Trim());
            }
            sb.Append(content);
            string aspxmap = FPFile.GetMapPath(aspxpath);
            // The folder is created first because File.WriteAllText does not create missing
            // directories.
            FPFile.CreateDir(Path.GetDirectoryName(aspxmap));
            // Encoding.UTF8 makes WriteAllText put a byte-order mark at the start of the page.
            File.WriteAllText(aspxmap, sb.ToString(), Encoding.UTF8);
        }

        /// <summary>
        /// 读取视图并放入包含文件的内容，includes记录包含文件(相对webpath)
        /// </summary>
        private static string ReadView(string viewpath, string webpath, List<string> includes)
        {
            string content = File.ReadAllText(FPFile.GetMapPath(viewpath));
            return IncludeRegex.Replace(content, m =>
            {
                // Whitespace is trimmed before the quotes, so include("head.aspx") and include(
                // head.aspx ) name the same file.
                string file = m.Groups[1].Value.Trim().Trim('"', '\'');
                // Paths starting with '/' are taken from webpath, and others from the including
                // file's folder. The recursive call passes incpath, so nested includes resolve
                // against their own folder.
                string incpath = file.StartsWith("/") ? webpath + file.TrimStart('/') : GetFolder(viewpath) + file;
                // The recorded path drops webpath by length, so with webpath "/site/" the include
                // "/site/inc/head.aspx" is stored as "inc/head.aspx". This requires viewpath to
                // start with webpath.
                includes.Add(incpath.Substring(webpath.Length));
                // Nested includes are expanded depth first, and each file is added to the list
                // when it is reached, with repeats kept.
                return ReadView(incpath, webpath, includes);
            });
        }

        private static string GetFolder(string path)
        {
            // Keeps everything up to and including the last '/'. A path with no '/' gives "",
            // because LastIndexOf returns -1.
            return path.Substring(0, path.LastIndexOf('/') + 1);
        }
    }
}
