/*
 * Reads and writes the site's configuration values. GetAppSetting reads the root appSettings and
 * reshapes the webpath and homepath keys into fixed slash forms. GetPathAppSetting and
 * GetWebConfigPath start at a web directory and walk up parent by parent toward "/", checking each
 * directory's web.config. GetPathAppSetting remembers each result in the static configlist, which
 * ReSet empties. The save methods change the opened configuration file in place and then refresh
 * the section.
 */
using System;
using System.Configuration;
using System.IO;
using System.Web.Configuration;
using System.Web;

namespace LordaVia.Common
{
    public class FPWebConfig
    {
        /// <summary>
        /// Cache shared by every caller, keyed by the normalised path joined to the key name with
        /// "_", for example "/upload/_upload.size"; it holds the value found or the default that
        /// was used.
        /// </summary>
        private static FPObject configlist;


        /// <summary>
        /// Runs once before any static member is used, so configlist is never null when
        /// GetPathAppSetting reads it.
        /// </summary>
        static FPWebConfig()
        {
            configlist = new FPObject();
            ReSet();
        }

        /// <summary>
        /// 清空配置缓存
        /// </summary>
        public static void ReSet()
        {
            // Replacing the object drops every cached lookup, so the next GetPathAppSetting call
            // reads the web.config files from disk again.
            configlist = new FPObject();
        
        }
        /// <summary>
        /// 读取appSettings元素中的配置文件参数信息
        /// </summary>
        /// <param name="keyName"></param>
        /// <returns></returns>
        public static string GetAppSetting(string keyName)
        {
            // An empty-string default means a missing key yields "" rather than null.
            return GetAppSetting(keyName, "");
        }

        //获取web.config配置文件参数值
        /// <summary>
        /// 读取appSettings元素中的配置文件参数值
        /// </summary>
        /// <param name="keyName"></param>
        /// <param name="defvalue"></param>
        /// <returns></returns>
        public static string GetAppSetting(string keyName, string defvalue)
        {

            // When the key is absent, defvalue comes back exactly as passed, with none of the
            // slash normalisation below.
            if(ConfigurationManager.AppSettings[keyName] !=null)
            {
                defvalue = ConfigurationManager.AppSettings.Get(keyName);

                // Example: "site\sub" becomes "site/sub", then "/site/sub", then "/site/sub/"; an
                // empty value becomes "/".
                if (keyName == "webpath")
                {
                    //保证webpath 一定是斜杠开头和结束

                    if (string.IsNullOrEmpty(defvalue))
                    {
                        defvalue = "/";
                    }

                    defvalue = defvalue.Replace("\\", "/");

                    if (!defvalue.StartsWith("/"))
                    {
                        defvalue = "/" + defvalue;
                    }

                    if (!defvalue.EndsWith("/"))
                    {
                        defvalue = defvalue + "/";
                    }
                }
                else if (keyName == "homepath")
                {
                    //保证homepath 一定是非斜杠开头、非空时斜杠结束
                    if (string.IsNullOrEmpty(defvalue))
                    {
                        defvalue = "";
                    }

                    // Example: "\home\a" becomes "/home/a", then "home/a" after trimming, then
                    // "home/a/"; a value of "/" trims to "" and stays "".
                    defvalue = defvalue.Replace("\\", "/").TrimStart('/');

                    if (!defvalue.EndsWith("/")  && defvalue !="")
                    {
                        defvalue = defvalue + "/";
                    }
                }
            }

            return defvalue;
        }


        /// <summary>
        /// 获取指定web路径下的应用程序有关包含web.config的目录配置的配置参数值
        /// </summary>
        /// <param name="path"></param>
        /// <param name="keyName"></param>
        /// <returns></returns>
        public static string GetPathAppSetting(string path, string keyName)
        {
            return GetPathAppSetting(path, keyName,"");
        }

        //获取指定web路径下的应用程序有关包含web.config的目录配置的配置参数值
        /// <summary>
        /// 获取指定web路径下的应用程序有关包含web.config的目录配置的配置参数值
        /// </summary>
        /// <param name="path"></param>
        /// <param name="keyName"></param>
        /// <param name="defvalue"></param>
        /// <returns></returns>
        public static string GetPathAppSetting(string path, string keyName,string defvalue)
        {
            string value = defvalue;

            //获取到appSettings.path不为空,则直接给value值

            if (path.StartsWith("~"))
            {
                if (ConfigurationManager.AppSettings[keyName] != null)
                {

                    value = ConfigurationManager.AppSettings[keyName];
                }
            }
            else
            {
                // Both ends get a slash so that "upload" and "/upload/" share one cache key.
                if (!path.StartsWith("/"))
                {
                    path = "/" + path;
                }

                if (!path.EndsWith("/"))
                {
                    path = path + "/";
                }


                // The cache is keyed on the path as given, so the walk runs only once per path and
                // key until ReSet.
                if (!configlist.ContainsKey(path + "_" + keyName))
                {

                    string pathTemp = path;


                    // Each pass checks one directory; for "/a/b/" the order is /a/b/web.config,
                    // /a/web.config, then /web.config. The walk stops at the first file that
                    // defines the key, or after the root.
                    while (true)
                    {

                        if (!pathTemp.EndsWith("/"))
                        {
                            pathTemp = pathTemp + "/";
                        }

                        if (System.IO.File.Exists(FPFile.GetMapPath(pathTemp + "web.config")))
                        {
                            Configuration config = WebConfigurationManager.OpenWebConfiguration(pathTemp);



                            if (config.AppSettings.Settings[keyName] != null) //比如：upload.size,upload.path,upload.allowfile
                            {
                                value = config.AppSettings.Settings[keyName].Value;

                                // The nearest web.config that defines the key wins, so a
                                // subdirectory value overrides one higher up.
                                configlist[path + "_" + keyName] = value;

                                break;

                            }
                        }

                        // When the root is reached without a match, the default is cached. A null
                        // default is not cached, so the next call walks the directories again.
                        if (pathTemp == "/")
                        {
                            if (value != null)
                            {
                                configlist[path + "_" + keyName] = value;
                            }
                            break;
                        }
                        else
                        {
                            if (pathTemp.EndsWith("/"))
                            {

                                pathTemp = pathTemp.TrimEnd('/');
                            }

                            // The trailing slash was removed first so that GetDirectoryName
                            // returns the parent, for example "/a/b" gives "/a". Any backslashes
                            // it returns become slashes again.
                            pathTemp = System.IO.Path.GetDirectoryName(pathTemp).Replace("\\", "/");

                        }

                    }
                }
                else
                {
                    // Cache hit: the stored value is returned without touching the disk.
                    value = configlist[path + "_" + keyName].ToString();
                }

            }
            return value;
        }


        /// <summary>
        /// 获取指定web路径下的应用程序有关web.config的路径
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string GetWebConfigPath(string path)
        {
            #region



            // Unlike GetPathAppSetting, the path is not normalised here and nothing is cached, so
            // each call checks the disk.
            string value = "";

            string pathTemp = path;


            while (true)
            {

                if (!pathTemp.EndsWith("/"))
                {
                    pathTemp = pathTemp + "/";
                }

                if (System.IO.File.Exists(FPFile.GetMapPath(pathTemp + "web.config")))
                {
                    value = pathTemp +  "web.config";
                    break;
                }

                // When no directory up to the root has a web.config, the result is still
                // "/web.config", whether or not that file exists.
                if (pathTemp == "/")
                {

                    value = pathTemp+ "web.config";
                   
                    break;
                }
                else
                {

                    if (pathTemp.EndsWith("/"))
                    {

                        pathTemp = pathTemp.TrimEnd('/');
                    }

                    pathTemp = System.IO.Path.GetDirectoryName(pathTemp).Replace("\\", "/");

                }

            }
            return value;
            #endregion


        }


        /// <summary>
        /// 判断节点是否存在
        /// </summary>
        /// <param name="strKey"></param>
        /// <param name="config"></param>
        /// <returns></returns>
        private static bool AppSettingsKeyExists(string strKey, Configuration config)
        {
            // Exact, case-sensitive match against the keys currently in the opened file's
            // appSettings.
            string[] keys = config.AppSettings.Settings.AllKeys;

            foreach (string keyName in keys)
            {
                if (keyName == strKey)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 保存、修改appSettings元素中的配置文件参数值
        /// </summary>
        /// <param name="strKey"></param>
        /// <param name="newValue"></param>
        public static void AppSettingsSave(string strKey, string newValue)
        {

            // Under Mono's web host, the one start.sh runs, this opens the site's web.config. Save with
            // Modified writes the changed setting and keeps the file's other sections. RefreshSection
            // does not reach the settings the running site has read: its ConfigurationManager reads
            // keep the old value until the application restarts.
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

            // Both branches write the file and refresh the section; they differ only in whether
            // the key is updated or added.
            if (AppSettingsKeyExists(strKey, config))
            {

                config.AppSettings.Settings[strKey].Value = newValue;
                config.Save(ConfigurationSaveMode.Modified);
                ConfigurationManager.RefreshSection("appSettings");
            }
            else
            {

                // New keys are appended to the appSettings of the opened configuration.
                config.AppSettings.Settings.Add(strKey, newValue);
                config.Save(ConfigurationSaveMode.Modified);
                ConfigurationManager.RefreshSection("appSettings");
            }
        }


        /// <summary>
        /// 读取connectionStrings元素中的配置文件参数值
        /// </summary>
        /// <param name="ConnectionStringsName"></param>
        public static string GetConnectionStringsElementValue(string ConnectionStringsName)
        {

            ConnectionStringSettings db = ConfigurationManager.ConnectionStrings[ConnectionStringsName];

            // The name must exist in connectionStrings; the indexer gives null for an unknown
            // name.
            return db.ConnectionString;
        }



        /// <summary>
        /// 保存、修改connectionStrings元素中的配置文件参数值
        /// </summary>
        /// <param name="ConnectionStringsName"></param>
        public static void ConnectionStringsSave(string ConnectionStringsName,string elementValue)
        {

            // As in AppSettingsSave, this opens the site's web.config under Mono's web host.
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

            // Only an existing entry can be changed here; this method never adds a new connection
            // string.
            config.ConnectionStrings.ConnectionStrings[ConnectionStringsName].ConnectionString = elementValue;


            config.Save(ConfigurationSaveMode.Modified);

            ConfigurationManager.RefreshSection("connectionStrings");

        }

    }
}
