/*
 * xUnit facts for the common helpers: config and object parsing, list split and join extensions,
 * DataTable and JSON conversions, license creation and checks, web config settings, and the local
 * cache. Each fact builds its own input. The license fact works in a new temporary folder that is
 * deleted in finally. The cache fact uses the static cache, so it relies on keys that other facts
 * do not use.
 */
using System;
using System.Data;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using LordaVia.Common;
using Xunit;

namespace LordaVia.Tests
{
    /// <summary>
    /// Target type for ToModel. Its property names match the JSON keys a and b.
    /// </summary>
    public class Model
    {
        public string a { get; set; }
        public int b { get; set; }
    }

    public class CommonTests
    {
        [Fact]
        public void ConfigLoadsKeysAndMissingFileGivesEmpty()
        {
            string file = Path.GetTempFileName();
            // The second item has a key but no value and is expected to read as "". The third has
            // no key and is expected to be skipped, which gives the count of 2.
            File.WriteAllText(file, "<config><item key=\"name\" value=\"demo\"/><item key=\"size\"/><item value=\"x\"/></config>");
            FPObject obj = FPConfig.Load(file);
            Assert.Equal("demo", obj["name"]);
            Assert.Equal("", obj["size"]);
            Assert.Equal(2, obj.Count);
            // A config file that does not exist is expected to give an empty object rather than
            // throw.
            Assert.Equal(0, FPConfig.Load(file + ".missing").Count);
        }

        [Fact]
        public void ObjectParsesJsonAndPairs()
        {
            FPObject json = new FPObject("{\"a\":\"x\",\"b\":2}");
            Assert.Equal("x", json["a"]);
            // A missing key is expected to read as "", not null.
            Assert.Equal("", json["missing"]);
            Assert.Equal("{\"a\":\"x\",\"b\":2}", json.ToString());
            Assert.Equal(2, json.ToModel<Model>().b);

            // Pairs are expected to split on both ';' and '|'. The item "c", which has no '=',
            // gets an empty value, and ToString rejoins the pairs with ';'.
            FPObject pairs = new FPObject("a=1;b=2|c");
            Assert.Equal("1", pairs["a"]);
            Assert.Equal("", pairs["c"]);
            Assert.Equal("a=1;b=2;c=", pairs.ToString());
            Assert.Equal("a=1,b=2,c=", pairs.Join(","));
            pairs.Identity = "id";
            // After Identity is set to "id", reading that key is expected to give the number 0.
            Assert.Equal(0, pairs["id"]);
        }

        [Fact]
        public void ExtendSplitsAndJoinsLists()
        {
            // Matches FPArray.SplitString with a length: the last of 2 items keeps the rest,
            // "b,c".
            Assert.Equal(new[] { "a", "b,c" }, "a,b,c".ToArray(2));
            Assert.Equal(new[] { "a", "", "" }, "a".ToArray(",", 3));
            Assert.Equal(new[] { "a", "b" }, "a;;b".ToArray(";"));
            // A null receiver works because extension methods are static calls, and it is expected
            // to give an empty array.
            Assert.Empty(((string)null).ToArray());
            // The non-numeric middle item is expected to become 0 while the item count stays 3.
            Assert.Equal(new[] { 1, 0, 3 }, "1,x,3".ToIntArray());
            Assert.Equal("a,b", "a".Push("b"));
            Assert.Equal("a|b", "a".Append("b", "|"));
            Assert.Equal("b", "".Append("b"));
            Assert.Equal(1, FPArray.InArray("b", "a,b"));
            Assert.Equal(-1, FPArray.InArray("c", "a,b"));
            Assert.Equal("a,c", FPArray.Remove("a,b,c", "b"));
        }

        [Fact]
        public void ExtendConvertsTablesAndText()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("id", typeof(int));
            dt.Columns.Add("price", typeof(decimal));
            dt.Columns.Add("name", typeof(string));
            dt.Rows.Add(5, 1.5m, "x");
            dt.Rows.Add(DBNull.Value, DBNull.Value, DBNull.Value);
            // Each row is expected to become a keyed object that keeps the column types, a boxed
            // int 5 and a decimal 1.5m, with DBNull read as null.
            var list = dt.ToFPList();
            Assert.Equal(5, list[0]["id"]);
            Assert.Equal(1.5m, list[0]["price"]);
            Assert.Equal("x", list[0]["name"]);
            Assert.Null(list[1]["id"]);
            Assert.Null(list[1]["price"]);
            Assert.Null(list[1]["name"]);

            DataTable table = "[{\"id\":1,\"name\":\"a\"},{\"id\":2,\"name\":\"b\"}]".ToTable();
            Assert.Equal(2, table.Rows.Count);
            Assert.Equal("b", table.Rows[1]["name"]);
            // Null JSON is expected to give a null table, not an empty one.
            Assert.Null(((string)null).ToTable());

            // The leading UTF-8 byte-order mark is expected to be dropped, leaving only "A".
            Assert.Equal("A", new byte[] { 0xef, 0xbb, 0xbf, 0x41 }.FromUtf8Bytes());
            // Traced through FPUtils: "xyxyabxy" loses both leading "xy" and then the trailing
            // one, giving "ab".
            Assert.Equal("ab", "xyxyabxy".Trims("xy"));
            Assert.Equal("abxy", "xyabxy".TrimsStart("xy"));
            Assert.Equal("xyab", "xyabxyxy".TrimsEnd("xy"));
        }

        [Fact]
        public void LicenseVerifiesSignatureAndExpiry()
        {
            // Called first so the fact starts from a reset license state.
            FPLicense.ReSet();
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            try
            {
                LicenseKey free = FPLicense.VerifyLicense(Path.Combine(dir, "none.lic"), "site");
                // A license file that does not exist is expected to give status 1 with the Free
                // type.
                Assert.Equal(1, free.status);
                Assert.Equal(LicenseType.Free, free.Type);

                // Today has no time part, so converting to whole seconds and back is exact.
                int past = FPUtils.GetTimeInt(DateTime.Today.AddDays(-2));
                Assert.Equal(DateTime.Today.AddDays(-2), FPUtils.ToDateTime(past));
                string ok = Path.Combine(dir, "ok.lic"), service = Path.Combine(dir, "service.lic"), expired = Path.Combine(dir, "expired.lic");
                FPLicense.CreateLicense(new LicenseKey { Ref = "R1", Name = "n" }, "site", ok);
                FPLicense.CreateLicense(new LicenseKey { Ref = "R2", LimitTime = 1, Expiry = past }, "site", service);
                // Both keys are past expiry. The expected statuses are 2 for LimitTime 1 and -1
                // for LimitTime 2, and a key without LimitTime gives 1.
                FPLicense.CreateLicense(new LicenseKey { Ref = "R3", LimitTime = 2, Expiry = past }, "site", expired);

                LicenseKey valid = FPLicense.VerifyLicense(ok, "site");
                Assert.Equal(1, valid.status);
                Assert.Equal("R1", valid.Ref);
                Assert.Equal(2, FPLicense.VerifyLicense(service, "site").status);
                Assert.Equal(-1, FPLicense.VerifyLicense(expired, "site").status);
                // A license checked against a site name other than the one it was created for is
                // expected to give status 0.
                Assert.Equal(0, FPLicense.VerifyLicense(ok, "other site").status);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void WebConfigShapesPathSettings()
        {
            // The expected values must be present in the app settings the test run loads. A
            // missing key falls back to the given default.
            Assert.Equal("/site/sub/", FPWebConfig.GetAppSetting("webpath", "/"));
            Assert.Equal("home/main/", FPWebConfig.GetAppSetting("homepath"));
            Assert.Equal("dflt", FPWebConfig.GetAppSetting("missing", "dflt"));
        }

        [Fact]
        public async Task LocalCacheKeepsPlainAndGroupEntries()
        {
            LocalCache.Set("plain", "v");
            Assert.Equal("v", LocalCache.Get("plain"));
            // An empty key is expected to give null.
            Assert.Null(LocalCache.Get(""));
            LocalCache.Remove("plain");
            Assert.False(LocalCache.Contains("plain"));

            // Set2 stores entries under a group name. Get, Contains and Removes take the group
            // plus a key or a comma list of keys.
            LocalCache.Set2("group", "a", 1);
            LocalCache.Set2("group", "b", 2);
            LocalCache.Set2("group", "c", 3);
            Assert.Equal(2, LocalCache.Get("group", "b"));
            LocalCache.Removes("group", "a,b");
            Assert.False(LocalCache.Contains("group", "a"));
            Assert.True(LocalCache.Contains("group", "c"));

            // A group of another value type is refused, and the lock is given back for the next caller.
            LocalCache.Set2<int>("typed", "a", 1, 5);
            Assert.Throws<InvalidCastException>(() => LocalCache.Get("typed", "a"));
            Assert.Throws<InvalidCastException>(() => LocalCache.Set2<int>("group", "d", 4, 5));
            Assert.Throws<InvalidCastException>(() => LocalCache.Remove("typed", "a"));
            await Task.Run(() => LocalCache.Set2("group", "d", 4));
            Assert.Equal(4, LocalCache.Get("group", "d"));

            // Expires after 300 ms. The 1500 ms sleep leaves room in case expiry is not checked at
            // the exact moment.
            LocalCache.Set("short", "v", DateTime.Now.AddMilliseconds(300));
            Assert.Equal("v", LocalCache.Get<string>("short"));
            Thread.Sleep(1500);
            Assert.Null(LocalCache.Get("short"));
        }
    }
}
