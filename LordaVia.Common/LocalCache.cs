/*
 * Wraps the process-wide MemoryCache.Default as a static two-level store: plain entries under a
 * key, and named nodes whose value is a dictionary of sub-keys. Most writers take one shared
 * ReaderWriterLock in writer mode (500 ms timeout), and most readers take it in reader mode (100
 * ms); a timeout makes the acquire throw ApplicationException. Node writers fetch the cached
 * dictionary, change it in place and then call Cache.Add. A node must be read, written and removed
 * with the same dictionary value type, because each method casts to its own dictionary type.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Caching;
using System.Threading;

namespace LordaVia.Common
{
    /// <summary>
    /// 本地缓存
    /// </summary>
    public class LocalCache
    {
        /// <summary>
        /// 写缓存(不限期,常用作Application变量)
        /// </summary>
        /// <param name="key">键值</param>
        /// <param name="value">数据</param>
        public static void Set(string key, object value)
        {
            // NotRemovable keeps the entry from being evicted under memory pressure, and no
            // expiration is set, so the entry stays until Remove or RemoveAll deletes it.
            // Cache.Set replaces any existing entry together with its policy.
            rwLock.AcquireWriterLock(500);
            CacheItemPolicy Policy = new CacheItemPolicy();
            Policy.Priority = CacheItemPriority.NotRemovable;
            Cache.Set(new CacheItem(key, value), Policy);
            rwLock.ReleaseWriterLock();
        }
        /// <summary>
        /// 写缓存(分钟计算,滑动)
        /// </summary>
        /// <param name="key">键值</param>
        /// <param name="value">数据</param>
        /// <param name="expires">分钟</param>
        public static void Set(string key, object value, int expires)
        {
            rwLock.AcquireWriterLock(500);
            CacheItemPolicy Policy = new CacheItemPolicy();
            Policy.Priority = CacheItemPriority.Default;
            // expires is in minutes: 30 gives a 30-minute sliding window that restarts on each
            // read. A value of 0 equals ObjectCache.NoSlidingExpiration, so the entry then has no
            // time limit and only eviction removes it.
            Policy.SlidingExpiration = new TimeSpan(0, expires, 0);
            Cache.Set(new CacheItem(key, value), Policy);
            rwLock.ReleaseWriterLock();
        }
        /// <summary>
        /// 写缓存(给定时间失效,绝对)
        /// </summary>
        /// <param name="key">键值</param>
        /// <param name="value">数据</param>
        /// <param name="exptime">时间点</param>
        public static void Set(string key, object value, DateTime exptime)
        {
            CacheItemPolicy Policy = new CacheItemPolicy();
            Policy.Priority = CacheItemPriority.Default;
            // DateTime converts implicitly to DateTimeOffset, and a Local or Unspecified value is
            // read as local time. The entry expires at that moment however often it is read.
            Policy.AbsoluteExpiration = exptime;
            Cache.Set(new CacheItem(key, value), Policy);
        }
        /// <summary>  
        /// 设置二级节点缓存
        /// </summary>
        public static void Set2(string name, string key, object value)
        {
            rwLock.AcquireWriterLock(500);
            try
            {
                CacheItemPolicy Policy = new CacheItemPolicy();
                Policy.Priority = CacheItemPriority.NotRemovable;
                Dictionary<string, object> dict = null;
                // Updating an existing node's dictionary in place is what makes the new value
                // visible. Cache.Add then leaves that entry and its original policy alone, because
                // Add does not overwrite a key that is present; only a new node is actually
                // inserted.
                if (Cache.Contains(name))
                {
                    dict = (Dictionary<string, object>)Cache[name];
                    dict[key] = value;
                }
                else
                {
                    dict = new Dictionary<string, object>();
                    dict.Add(key, value);
                }
                Cache.Add(new CacheItem(name, dict), Policy);
            }
            finally
            {
                rwLock.ReleaseWriterLock();
            }
        }
        /// <summary>  
        /// 设置二级节点缓存
        /// </summary>
        /// <param name="expires">分钟</param>
        public static void Set2(string name, string key, object value, int expires)
        {
            rwLock.AcquireWriterLock(500);
            try
            {
                Dictionary<string, object> dict = null;
                if (Cache.Contains(name))
                {
                    dict = (Dictionary<string, object>)Cache[name];
                    dict[key] = value;
                }
                else
                {
                    dict = new Dictionary<string, object>();
                    dict.Add(key, value);
                }
                CacheItemPolicy Policy = new CacheItemPolicy();
                Policy.Priority = CacheItemPriority.Default;
                // The sliding window is set only when the node is first inserted. Later calls on
                // the same node just change the dictionary, so their expires value does not affect
                // when the node expires.
                Policy.SlidingExpiration = new TimeSpan(0, expires, 0);
                Cache.Add(new CacheItem(name, dict), Policy);
            }
            finally
            {
                rwLock.ReleaseWriterLock();
            }

        }
        /// <summary>
        /// 设置二级节点缓存
        /// </summary>
        /// <param name="expires">分钟</param>
        public static void Set2<T>(string name, string key, T value, int expires)
        {
            rwLock.AcquireWriterLock(500);
            try
            {
                Dictionary<string, T> dict = null;
                if (Cache.Contains(name))
                {
                    // The node must have been created with the same T, since a dictionary with
                    // another value type cannot be cast to Dictionary<string, T>. A mismatch
                    // throws InvalidCastException inside the try, and finally still releases the
                    // lock.
                    dict = (Dictionary<string, T>)Cache[name];
                    dict[key] = value;
                }
                else
                {
                    dict = new Dictionary<string, T>();
                    dict.Add(key, value);
                }
                CacheItemPolicy Policy = new CacheItemPolicy();
                Policy.Priority = CacheItemPriority.Default;
                Policy.SlidingExpiration = new TimeSpan(0, expires, 0);
                Cache.Add(new CacheItem(name, dict), Policy);
            }
            finally
            {
                rwLock.ReleaseWriterLock();
            }
        }
        /// <summary>  
        /// 设置二级节点缓存
        /// </summary>
        /// <param name="exptime">时间点</param>
        public static void Set2(string name, string key, object value, DateTime exptime)
        {
            rwLock.AcquireWriterLock(500);
            try
            {
                Dictionary<string, object> dict = null;
                if (Cache.Contains(name))
                {
                    dict = (Dictionary<string, object>)Cache[name];
                    dict[key] = value;
                }
                else
                {
                    dict = new Dictionary<string, object>();
                    dict.Add(key, value);
                }
                CacheItemPolicy Policy = new CacheItemPolicy();
                Policy.Priority = CacheItemPriority.Default;
                // As with the sliding overloads, this time point is set only when the node is
                // created; a node already present keeps its first expiry.
                Policy.AbsoluteExpiration = exptime;
                Cache.Add(new CacheItem(name, dict), Policy);
            }
            finally
            {
                rwLock.ReleaseWriterLock();
            }

        }
        /// <summary>
        /// 依泛型给定时间失效,绝对
        /// </summary>
        /// <param name="exptime">时间点</param>
        public static void Set2<T>(string name, string key, T value, DateTime exptime)
        {
            rwLock.AcquireWriterLock(500);
            try
            {
                Dictionary<string, T> dict = null;
                if (Cache.Contains(name))
                {
                    dict = (Dictionary<string, T>)Cache[name];
                    dict[key] = value;
                }
                else
                {
                    dict = new Dictionary<string, T>();
                    dict.Add(key, value);
                }
                CacheItemPolicy Policy = new CacheItemPolicy();
                Policy.Priority = CacheItemPriority.Default;
                Policy.AbsoluteExpiration = exptime;
                Cache.Add(new CacheItem(name, dict), Policy);
            }
            finally
            {
                rwLock.ReleaseWriterLock();
            }
        }
        /// <summary>
        /// 读缓存
        /// </summary>
        /// <param name="key">键值</param>
        /// <returns>返回缓存值</returns>
        public static object Get(string key)
        {
            // A null or empty key returns null before the lock is taken.
            if (string.IsNullOrEmpty(key))
                return null;
            rwLock.AcquireReaderLock(100);
            object retVal = Cache.Get(key);
            rwLock.ReleaseReaderLock();
            return retVal;
        }
        /// <summary>
        /// 泛型读
        /// </summary>
        public static T Get<T>(string key)
        {
            var result = Cache.Get(key);
            // A missing entry gives default(T). A present one is cast directly, so a boxed int
            // read as long throws InvalidCastException.
            return result != null ? (T)result : default(T);
        }
        /// <summary>
        /// 读二级节点缓存
        /// </summary>
        public static object Get(string name, string key)
        {
            rwLock.AcquireReaderLock(100);
            object result = null;
            try
            {
                if (Cache.Contains(name))
                {
                    // Reads only nodes written by the object overloads. A missing node or sub-key
                    // leaves result null, and finally releases the lock even if the cast fails.
                    Dictionary<string, object> dict = (Dictionary<string, object>)Cache[name];
                    if (dict != null && dict.ContainsKey(key)) result = dict[key];
                }
            }
            finally
            {
                rwLock.ReleaseReaderLock();
            }
            return result;
        }
        /// <summary>  
        /// 泛型读二级结点
        /// </summary>  
        public static T Get<T>(string name, string key)
        {
            rwLock.AcquireReaderLock(100);
            T result = default(T);
            try
            {
                if (Cache.Contains(name))
                {
                    Dictionary<string, T> dict = (Dictionary<string, T>)Cache[name];
                    if (dict != null && dict.ContainsKey(key)) result = dict[key];
                }
            }
            finally
            {
                rwLock.ReleaseReaderLock();
            }
            return result;
        }
        /// <summary>
        /// 移出值
        /// </summary>
        /// <param name="key">键值</param>
        public static void Remove(string key)
        {
            if (!string.IsNullOrEmpty(key))
            {
                // Deletes a whole entry or node at once, including every sub-key of a node.
                Cache.Remove(key);
            }
        }
        /// <summary>
        /// 移出子节点的一个键值
        /// </summary>
        public static void Remove(string name, string key)
        {
            if (!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(key))
            {
                rwLock.AcquireWriterLock(500);
                try
                {
                    if (Cache.Contains(name))
                    {
                        Dictionary<string, object> dict = (Dictionary<string, object>)Cache[name];
                        if (dict != null && dict.ContainsKey(key))
                        {
                            CacheItemPolicy Policy = new CacheItemPolicy();
                            Policy.Priority = CacheItemPriority.NotRemovable;
                            // The sub-key is removed from the cached dictionary itself, so the
                            // change takes effect at once. The Cache.Add that follows neither
                            // replaces the existing node nor changes its policy.
                            dict.Remove(key);
                            Cache.Add(new CacheItem(name, dict), Policy);
                        }
                    }
                }
                finally
                {
                    rwLock.ReleaseWriterLock();
                }
            }
        }
        /// <summary>
        /// 移出子节点的多个键值
        /// </summary>
        public static void Removes(string name, string keys)
        {
            if (!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(keys))
            {
                rwLock.AcquireWriterLock(500);
                try
                {
                    if (Cache.Contains(name))
                    {
                        Dictionary<string, object> dict = (Dictionary<string, object>)Cache[name];
                        if (dict != null)
                        {
                            CacheItemPolicy Policy = new CacheItemPolicy();
                            Policy.Priority = CacheItemPriority.NotRemovable;
                            // keys is split by FPArray.SplitString with its default separator.
                            // Each piece present in the dictionary is removed, and absent ones are
                            // ignored.
                            foreach (string key in FPArray.SplitString(keys))
                            {
                                if (dict.ContainsKey(key))
                                {
                                    dict.Remove(key);
                                }
                            }
                            Cache.Add(new CacheItem(name, dict), Policy);
                        }
                    }
                }
                finally
                {
                    rwLock.ReleaseWriterLock();
                }
            }
        }
        /// <summary>
        /// 移出所有缓存
        /// </summary>
        public static void RemoveAll()
        {
            rwLock.AcquireWriterLock(500);
            // Every entry, plain or node, is deleted through Remove(string). NotRemovable entries
            // go too, because that priority only guards against eviction.
            foreach (KeyValuePair<string, object> entry in Cache) Remove(entry.Key);
            rwLock.ReleaseWriterLock();
        }
        /// <summary>
        /// 判断一级节点是否存在
        /// </summary>
        public static bool Contains(string key)
        {
            return Cache.Contains(key);
        }
        /// <summary>
        /// 子节点中是否存在指定键值
        /// </summary>
        public static bool Contains(string name, string key)
        {
            // A present node is cast to Dictionary<string, object>, so use this only on nodes
            // written by the object overloads. An absent node returns false before the cast
            // because of the short-circuit &&.
            return Cache.Contains(name) && ((Dictionary<string, object>)Cache[name]).ContainsKey(key);
        }

        #region 私有成员

        /// <summary>
        /// One lock for the whole class guards both plain entries and node dictionaries.
        /// ReaderWriterLock lets a thread acquire again a lock it already holds.
        /// </summary>
        static private ReaderWriterLock rwLock = new ReaderWriterLock();
        /// <summary>
        /// MemoryCache.Default is shared across the process, so these entries are visible to any
        /// other code using the default cache, and keys must not clash with theirs.
        /// </summary>
        static private ObjectCache Cache = MemoryCache.Default;
        #endregion
    }
}
