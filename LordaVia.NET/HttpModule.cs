/*
 * Rewrites every request's URL at the start of the ASP.NET pipeline. The path is lowercased and
 * blocked if it is inside the runtime cache directory. The "/_reset" and "/_build" commands are
 * handled here. A per-directory "builder" setting then sends extensionless names to generated
 * controller pages and .aspx names to compiled view pages, rebuilding them through FPViews when
 * CheckController or CheckView say the output is stale. rawpath, curpath and sitepath are instance
 * fields written during each request, and both checks read sitepath, so they rely on
 * ReUrl_BeginRequest having set it first. ShowMsg writes a small HTML page and ends the response.
 */
using System;
using System.Web;
using System.IO;
using System.Web.SessionState;
using LordaVia.Common;

namespace LordaVia.NET
{
    /// <summary>
    /// 模块路由控制
    /// </summary>
    public class HttpModule : IHttpModule
    {
        public void Init(HttpApplication context)
        {
            // Rewriting in BeginRequest means every later pipeline stage sees the rewritten path
            // rather than the requested one.
            context.BeginRequest += new EventHandler(ReUrl_BeginRequest);
        }

        /// <summary>
        /// Every path below is built as webpath followed directly by a segment, so the value must
        /// end with a slash, as the default "/" does.
        /// </summary>
        private string webpath = FPWebConfig.GetAppSetting("webpath", "/");
        /// <summary>
        /// Used as sitepath when the request's directory is webpath itself.
        /// </summary>
        private string homepath = FPWebConfig.GetAppSetting("homepath");
        /// <summary>
        /// These three are overwritten on every request and never cleared; sitepath is also read by
        /// CheckView and CheckController.
        /// </summary>
        private string rawpath = "";
        private string curpath = "";
        private string sitepath = "";

        private void ReUrl_BeginRequest(object sender, EventArgs e)
        {
            HttpContext context = ((HttpApplication)sender).Context;
            // Lowercasing makes all later prefix and suffix tests case-insensitive, and every
            // derived path is lowercase too.
            string rawUrl = context.Request.Path.ToLower();

            //目录首页
            if (rawUrl.EndsWith("/"))
            {
                // A directory request such as "/news/" is treated as "/news/index.aspx".
                rawUrl += "index.aspx";
            }

            //禁止访问运行缓存目录
            if (rawUrl.StartsWith(webpath + "common/runtime/"))
            {
                // The runtime directory holds compiled output, so direct requests are sent to the
                // forbidden page with the query string kept.
                context.RewritePath(webpath + "common/error/forbidden.aspx", string.Empty, context.Request.QueryString.ToString());
            }
            else
            {
                //系统命令
                if (rawUrl.EndsWith("/_reset"))
                {
                    // ShowMsg calls Response.End, which stops this request, so nothing below runs
                    // after a reset.
                    FPWebConfig.ReSet();
                    ShowMsg(context, "系统重置成功！");
                }

                //当前页面名称
                string pagename = FPRequest.GetPageName();
                // An empty page name falls back to index.aspx, matching the directory default
                // above.
                if (pagename == "")
                {
                    pagename = "index.aspx";
                }

                //当前页面目录
                rawpath = Path.GetDirectoryName(rawUrl).Replace("\\", "/");
                // Path.GetDirectoryName("/news/list.aspx") gives "\news", which becomes "/news"
                // and then "/news/"; at the root it gives "\", which becomes "/" and already ends
                // with a slash.
                if (!rawpath.EndsWith("/"))
                {
                    rawpath += "/";
                }

                //当前常规目录
                curpath = rawpath.StartsWith(webpath) ? rawpath.Substring(webpath.Length) : "";
                // With webpath "/" and rawpath "/news/", curpath is "news/" and becomes sitepath;
                // at the root curpath is "", so homepath is used. A path outside webpath also
                // yields "".
                if (curpath == "")
                {
                    sitepath = homepath;
                }
                else
                {
                    sitepath = curpath;
                }

                //目录编译设置
                //-1没有访问权限 0不编译 1动态编译 2重新编译
                int bflag = 0;
                // The "null" default tells a missing setting apart from an empty one; with no
                // setting the directory stays at 0, running pages as they are.
                string builder = LordaVia.Common.FPWebConfig.GetPathAppSetting(webpath + sitepath, "builder", "null");
                if (builder != "null")
                {
                    // A value that cannot be parsed is passed 1 as the StrToInt fallback, which
                    // means dynamic compilation.
                    bflag = LordaVia.Common.FPUtils.StrToInt(builder, 1);
                }

                //编译视图
                if (rawUrl.EndsWith("/_build"))
                {
                    // ShowMsg ends the response, so a directory with mode 0 or -1 never reaches
                    // BuildPath.
                    if (bflag <= 0)
                    {
                        ShowMsg(context, "对不起，该目录不允许编译!");
                    }

                    // The decoded query string is passed as the build argument for the whole site
                    // directory.
                    string query = LordaVia.Common.FPUtils.UrlDecode(context.Request.QueryString.ToString());
                    FPViews.BuildPath(sitepath, query);
                    ShowMsg(context, "视图编译成功!");
                }

                //禁止访问当前目录
                if (bflag == -1)
                {
                    // Mode -1 blocks every page in the directory, including ones that would
                    // otherwise be compiled.
                    context.RewritePath(webpath + "common/error/forbidden.aspx", string.Empty, context.Request.QueryString.ToString());
                }
                else
                {
                    string controllerpath = "";//控制器路径
                    string viewfilepath = "";//最终执行的页面

                    // In compiled modes the output mirrors the source under common/runtime/: with
                    // webpath "/", sitepath "news/" and page "list.aspx", the source is
                    // "/news/list.aspx" and the output is "/common/runtime/news/list.aspx". In
                    // mode 0 both paths are the source itself.
                    if (bflag > 0)
                    {
                        controllerpath = webpath + sitepath + pagename;
                        viewfilepath = webpath + "common/runtime/" + sitepath + pagename;
                    }
                    else
                    {
                        controllerpath = webpath + sitepath + pagename;
                        viewfilepath = webpath + sitepath + pagename;
                    }

                    //禁止用下划线开头的文件访问
                    if (rawUrl.StartsWith(webpath))
                    {
                        // Names starting with "_" are include files or commands; ShowMsg ends the
                        // response, so they are never rewritten or run.
                        if (pagename.StartsWith("_"))
                        {
                            if (pagename.EndsWith(".aspx"))
                            {
                                ShowMsg(context, "对不起，包含文件类型不能访问！");
                            }
                            else
                            {
                                ShowMsg(context, "对不起，系统命令关键字不允许运行！");
                            }
                        }

                        //如果没后缀就当作页面来处理
                        if (pagename.IndexOf(".") < 0)
                        {
                            // An extensionless name such as "list" runs "list_controller.aspx";
                            // the controller source checked below is controllerpath plus the same
                            // suffix.
                            viewfilepath += "_controller.aspx";
                            if (bflag == 1)
                            {
                                // Mode 1 rebuilds whenever CheckController reports the output
                                // missing or older than its source or the directory config.
                                if (CheckController(controllerpath, viewfilepath))
                                {
                                    string runcon = LordaVia.Common.FPWebConfig.GetPathAppSetting(webpath + sitepath, "controller");
                                    //对检查一个目录是否有控制器进行检测
                                    if (runcon == "" && !File.Exists(FPFile.GetMapPath(controllerpath + "_controller.aspx")))
                                    {
                                        context.RewritePath(webpath + "common/error/controller_404.aspx", string.Empty, context.Request.QueryString.ToString());
                                        return;
                                    }
                                    FPViews.BuildController(runcon, controllerpath, viewfilepath);
                                }
                            }
                            else if (bflag == 2)
                            {
                                // Mode 2 builds only when no output exists, so later source edits
                                // are not picked up until the output is removed.
                                if (!File.Exists(FPFile.GetMapPath(viewfilepath)))
                                {
                                    string runcon = LordaVia.Common.FPWebConfig.GetPathAppSetting(webpath + sitepath, "controller");
                                    //对检查一个目录是否有控制器进行检测
                                    if (runcon == "" && !File.Exists(FPFile.GetMapPath(controllerpath + "_controller.aspx")))
                                    {
                                        context.RewritePath(webpath + "common/error/controller_404.aspx", string.Empty, context.Request.QueryString.ToString());
                                        return;
                                    }
                                    FPViews.BuildController(runcon, controllerpath, viewfilepath);
                                }
                            }

                            // Reached in every mode: if no build ran or the build produced
                            // nothing, the request goes to the controller error page.
                            if (!File.Exists(FPFile.GetMapPath(viewfilepath)))
                            {
                                context.RewritePath(webpath + "common/error/controller_error.aspx", string.Empty, context.Request.QueryString.ToString());
                                return;
                            }
                            context.RewritePath(viewfilepath, string.Empty, context.Request.QueryString.ToString());
                        }

                        //正常aspx页面访问
                        else if (pagename.EndsWith(".aspx"))
                        {
                            // The source page must exist in every mode, because CheckView and
                            // BuildView read it and mode 0 runs it directly.
                            if (!File.Exists(FPFile.GetMapPath(controllerpath)))
                            {
                                context.RewritePath(webpath + "common/error/page_404.aspx", string.Empty, context.Request.QueryString.ToString());
                                return;
                            }

                            if (bflag == 1)
                            {
                                if (CheckView(controllerpath, viewfilepath))
                                {
                                    string runcon = LordaVia.Common.FPWebConfig.GetPathAppSetting(webpath + sitepath, "controller");
                                    string importpath = LordaVia.Common.FPWebConfig.GetPathAppSetting(webpath + sitepath, "import");
                                    // When no pathtype is set, 1 is passed as the StrToInt
                                    // fallback.
                                    int rootflag = FPUtils.StrToInt(LordaVia.Common.FPWebConfig.GetPathAppSetting(webpath + sitepath, "pathtype"), 1);
                                    FPViews.BuildView(runcon, importpath, rootflag, controllerpath, viewfilepath);
                                }
                            }
                            else if (bflag == 2)
                            {
                                if (!File.Exists(FPFile.GetMapPath(viewfilepath)))
                                {
                                    string runcon = LordaVia.Common.FPWebConfig.GetPathAppSetting(webpath + sitepath, "controller");
                                    string importpath = LordaVia.Common.FPWebConfig.GetPathAppSetting(webpath + sitepath, "import");
                                    int rootflag = FPUtils.StrToInt(LordaVia.Common.FPWebConfig.GetPathAppSetting(webpath + sitepath, "pathtype"), 1);
                                    FPViews.BuildView(runcon, importpath, rootflag, controllerpath, viewfilepath);
                                }
                            }

                            // If no output file exists after the optional build, the request goes
                            // to the page error page rather than a missing file.
                            if (!File.Exists(FPFile.GetMapPath(viewfilepath)))
                            {
                                context.RewritePath(webpath + "common/error/page_error.aspx", string.Empty, context.Request.QueryString.ToString());
                                return;
                            }
                            context.RewritePath(viewfilepath, string.Empty, context.Request.QueryString.ToString());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 检查视图是否需要重新编译
        /// </summary>
        private bool CheckView(string viewpath, string aspxpath)
        {
            // Returns true when the view must be rebuilt. A missing output forces a rebuild, and a
            // missing source returns false because there is nothing to compile. Otherwise the
            // output is stale if the directory config, the source page or any included file was
            // written after it.
            string mappath = FPFile.GetMapPath(aspxpath);
            if (!File.Exists(mappath))
            {
                return true;
            }
            DateTime asptime = File.GetLastWriteTime(mappath);
            string viewmap = FPFile.GetMapPath(viewpath);
            if (!File.Exists(viewmap))
            {
                return false;
            }
            string settmap = FPFile.GetMapPath(FPWebConfig.GetWebConfigPath(webpath + sitepath));
            if (File.Exists(settmap))
            {
                DateTime tagtime = File.GetLastWriteTime(settmap);
                if (tagtime > asptime)
                {
                    return true;
                }
            }
            DateTime vtime = File.GetLastWriteTime(viewmap);
            if (vtime > asptime)
            {
                return true;
            }

            ViewConfig vc = ViewConfigs.GetViewInfo(viewpath);
            // An empty path from ViewConfigs means the view's include list is unknown, so a
            // rebuild is forced.
            if (vc.path == "")
            {
                return true;
            }
            foreach (string _vs in vc.include.Split(';'))
            {
                // Each include entry is mapped under webpath after removing leading slashes, so
                // "/common/head.aspx" and "common/head.aspx" both resolve to webpath +
                // "common/head.aspx".
                DateTime incview = File.GetLastWriteTime(FPFile.GetMapPath(webpath + _vs.TrimStart('/')));
                if (incview > asptime)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 检查控制器是否需要重新编译
        /// </summary>
        private bool CheckController(string viewpath, string aspxpath)
        {
            // Same staleness rule as CheckView, except that the config time is compared before the
            // source's existence is checked. The source here is viewpath plus "_controller.aspx".
            string mappath = FPFile.GetMapPath(aspxpath);
            if (!File.Exists(mappath))
            {
                return true;
            }
            DateTime asptime = File.GetLastWriteTime(mappath);
            //取得webconfig文件修改时间
            string settmap = FPFile.GetMapPath(FPWebConfig.GetWebConfigPath(webpath + sitepath));
            if (File.Exists(settmap))
            {
                DateTime tagtime = File.GetLastWriteTime(settmap);
                if (tagtime > asptime)
                {
                    return true;
                }
            }

            string viewmap = FPFile.GetMapPath(viewpath + "_controller.aspx");
            if (!File.Exists(viewmap))
            {
                return false;
            }
            DateTime vtime = File.GetLastWriteTime(viewmap);
            if (vtime > asptime)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 编译视图
        /// </summary>
        private void BuildView(string controller, string viewpath, string aspxpath, string pagename)
        {
            // Resolves the page under viewpath and returns early when the file does not exist.
            string aspxMap = FPFile.GetMapPath(viewpath + pagename);
            if (!File.Exists(aspxMap))
            {
                return;
            }
        }

        /// <summary>
        /// Writes a minimal UTF-8 HTML page holding the message. Response.End stops the request,
        /// which is what lets callers treat ShowMsg as a final step.
        /// </summary>
        public void ShowMsg(HttpContext context, string msg)
        {
            context.Response.Write("<html>");
            context.Response.Write("<head>\r\n");
            context.Response.Write("<meta content=\"text/html; charset=utf-8\" http-equiv=Content-Type>\r\n");
            context.Response.Write("<body style=\"font-size:14px;\">");
            context.Response.Write(msg);
            context.Response.Write("</body></html>");
            context.Response.End();
        }

        /// <summary>
        /// The module holds no resources to release.
        /// </summary>
        public void Dispose()
        {

        }
    }
}
