/*
 * Serves a throwaway copy of the site on a free loopback port and tests it over HTTP. SiteHost
 * finds the directory that holds start.sh, copies site/ without its bin and runtime folders, lets
 * a caller change the copy, adds the test build's assemblies, starts the script and polls "/"
 * until it answers. SiteTests shares a single host through IClassFixture, so its tests see each
 * other's file changes, such as the rebuilt header or the deleted build output. SiteSettingsTests
 * starts its own host with the file watch off.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace LordaVia.Tests
{
    /// <summary>
    /// Serves a copy of site/ through start.sh (fastcgi-mono-server4 behind nginx) on 127.0.0.1.
    /// </summary>
    public class SiteHost : IDisposable
    {
        /// <summary>
        /// A fresh GUID gives each host its own directory, so parallel or leftover copies cannot
        /// collide.
        /// </summary>
        public readonly string Site = Path.Combine(Path.GetTempPath(), "lordavia-" + Guid.NewGuid().ToString("N"));
        private readonly Process server;
        private readonly int port;

        public SiteHost() : this(null, true)
        {
        }

        /// <param name="prepare">Changes the copy of the site before it is served.</param>
        /// <param name="watchFiles">False serves it without the host's file watch, so a changed web.config restarts nothing.</param>
        internal SiteHost(Action<string> prepare, bool watchFiles)
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "start.sh"))) root = Path.GetDirectoryName(root.TrimEnd('/'));
            CopyDir(Path.Combine(root, "site"), Site);
            if (prepare != null) prepare(Site);
            // bin is created after prepare runs and is filled from the test output, because
            // CopyDir skips the source bin.
            Directory.CreateDirectory(Path.Combine(Site, "bin"));
            foreach (string dll in new[] { "LordaVia.NET.dll", "LordaVia.Common.dll", "Newtonsoft.Json.dll" })
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, dll), Path.Combine(Site, "bin", dll));
            // Port 0 asks the OS for a free port, and the listener is stopped at once so the
            // script can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var start = new ProcessStartInfo("bash", string.Format("\"{0}\" \"{1}\" {2}", Path.Combine(root, "start.sh"), Site, port)) { UseShellExecute = false };
            // Setting this variable before the process starts turns off Mono's managed file
            // watcher in the server.
            if (!watchFiles) start.EnvironmentVariables["MONO_MANAGED_WATCHER"] = "disabled";
            server = Process.Start(start);
            // Retries up to 121 times at 500 ms, about a minute, and then rethrows the last
            // WebException.
            for (int i = 0; ; i++)
            {
                try { Get("/"); break; }
                catch (WebException) { if (i == 120) throw; Thread.Sleep(500); }
            }
        }

        public string Get(string path)
        {
            // UTF-8 decoding is needed for the Chinese messages that the tests match.
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
                return client.DownloadString("http://127.0.0.1:" + port + path);
        }

        private static void CopyDir(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from)) File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            foreach (string dir in Directory.GetDirectories(from))
                if (Path.GetFileName(dir) != "bin" && Path.GetFileName(dir) != "runtime") CopyDir(dir, Path.Combine(to, Path.GetFileName(dir)));
        }

        public void Dispose()
        {
            // SIGTERM goes to the bash process that start.sh runs in; the copy is deleted only
            // after waiting up to 30 s for it to exit.
            Process.Start("kill", "-TERM " + server.Id).WaitForExit();
            server.WaitForExit(30000);
            Directory.Delete(Site, true);
        }
    }

    public class SiteTests : IClassFixture<SiteHost>
    {
        private readonly SiteHost host;

        public SiteTests(SiteHost host)
        {
            this.host = host;
        }

        [Fact]
        public void ViewIsCompiledWithItsIncludeAndRebuiltWhenTheIncludeChanges()
        {
            string page = host.Get("/demo/");
            Assert.Contains("<h1>Demo header</h1>", page);
            Assert.Contains("Extension: .txt", page);
            Assert.Contains("href=\"/demo/about\"", page);
            // The first request writes the compiled page, with its include merged in, under
            // common/runtime.
            Assert.True(File.Exists(Path.Combine(host.Site, "common/runtime/demo/index.aspx")));

            string header = Path.Combine(host.Site, "demo/_header.aspx");
            File.WriteAllText(header, "<h1>Changed header</h1>");
            // Pushing the timestamp 5 s ahead keeps the include newer than the compiled page even
            // when file times are coarse.
            File.SetLastWriteTime(header, DateTime.Now.AddSeconds(5));
            // This request only triggers the rebuild; the rebuilt file is then checked on disk
            // directly.
            host.Get("/demo/index.aspx");
            Assert.Contains("<h1>Changed header</h1>", File.ReadAllText(Path.Combine(host.Site, "common/runtime/demo/index.aspx")));
            // The host notices the rebuilt page through its own file watch, a moment later.
            for (int i = 0; i < 40 && !host.Get("/demo/index.aspx").Contains("Changed header"); i++) Thread.Sleep(500);
            Assert.Contains("<h1>Changed header</h1>", host.Get("/demo/index.aspx"));
        }

        [Fact]
        public void RequestsAreRoutedToPagesOrRefused()
        {
            Assert.Contains("The page was not found.", host.Get("/demo/missing.aspx"));
            // The compiled output, include files and private/ are all refused over HTTP, while
            // extensionless paths go to controllers.
            Assert.Contains("Access to this path is forbidden.", host.Get("/common/runtime/demo/index.aspx"));
            Assert.Contains("包含文件类型不能访问", host.Get("/demo/_header.aspx"));
            Assert.Contains("About page from its controller view", host.Get("/demo/about"));
            Assert.Contains("No controller was found for this page.", host.Get("/demo/nothing"));
            Assert.Contains("Access to this path is forbidden.", host.Get("/private/"));
        }

        [Fact]
        public void CommandsBuildAndReset()
        {
            string built = Path.Combine(host.Site, "common/runtime/demo/index.aspx");
            // The built page is removed first, so only the _build command can recreate it.
            if (File.Exists(built)) File.Delete(built);
            Assert.Contains("视图编译成功", host.Get("/demo/_build?index.aspx"));
            Assert.Contains("<h1>", File.ReadAllText(built));
            Assert.Contains("该目录不允许编译", host.Get("/private/_build"));
            // The expected text reports a successful reset.
            Assert.Contains("系统重置成功", host.Get("/_reset"));
        }
    }

    public class SiteSettingsTests
    {
        [Fact]
        public void PageSavesSettingsAndKeepsTheOtherSection()
        {
            // Mono's host truncates web.config before it holds back the restart that the change sets off, so that
            // restart can cut a save short. This copy is served on its own, without the file watch that restarts it.
            using (var host = new SiteHost(site =>
            {
                string config = Path.Combine(site, "web.config");
                // Adds a connectionStrings section, so the save has to keep both sections rather
                // than rewrite one.
                File.WriteAllText(config, File.ReadAllText(config).Replace("</appSettings>",
                    "</appSettings>\n  <connectionStrings>\n    <add name=\"main\" connectionString=\"Data Source=shop.db\" />\n  </connectionStrings>"));
                // The page calls both save methods inline and prints a marker that the test waits
                // for.
                File.WriteAllText(Path.Combine(site, "demo/save.aspx"), "<% LordaVia.Common.FPWebConfig.AppSettingsSave(\"title\", \"New title\"); " +
                    "LordaVia.Common.FPWebConfig.ConnectionStringsSave(\"main\", \"Data Source=other.db\"); %>settings saved");
            }, false))
            {
                Assert.Contains("settings saved", host.Get("/demo/save.aspx"));
                string saved = File.ReadAllText(Path.Combine(host.Site, "web.config"));
                // webpath is never saved, so finding it shows the rest of appSettings survived.
                Assert.Contains("key=\"webpath\"", saved);
                Assert.Contains("value=\"New title\"", saved);
                Assert.Contains("Data Source=other.db", saved);
            }
        }
    }
}
