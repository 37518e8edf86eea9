/*
 * Keeps values in memory under string keys, each wrapped in a CacheItem inside a Lazy in a
 * ConcurrentDictionary, and prunes them both when read and in the background. The constructor
 * starts a thread that, every 10 seconds, drops expired or dependency-modified items and then
 * trims the cache to a count or memory limit read from appSettings. Get records hits and last-use
 * times, and the trimming uses them to choose which items to remove. Every removal, whether
 * explicit or automatic, goes through Remove, which raises OnCacheExpired with the removed value.
 */
using DalvaRix.Collections;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;

namespace DalvaRix.Caching
{
    public sealed class ObjectCache<T> : IDisposable
    {
        /// <summary>
        /// Values are Lazy so that the ConcurrentDictionaryExtend helpers build an item only for
        /// the entry that is actually stored; readers unwrap them with .Value.
        /// </summary>
        private ConcurrentDictionary<string, Lazy<CacheItem<T>>> cacheDictionary;
        private Thread checkCacheThread;
        /// <summary>
        /// In memory mode CacheMaxSize is given in megabytes and is multiplied by this.
        /// </summary>
        private const long BytesPerMegabyte = 1024 * 1024;
        public delegate void CacheExpired(T obj);

        public ObjectCache()
        {
            cacheDictionary = new ConcurrentDictionary<string, Lazy<CacheItem<T>>>();
            // The thread runs UpdateCache for the lifetime of the object; IsBackground lets the
            // process exit without it being stopped.
            checkCacheThread = new Thread(new ThreadStart(this.UpdateCache));
            checkCacheThread.IsBackground = true;
            checkCacheThread.Start();
        }

        public CacheExpired OnCacheExpired { get; set; }

        public void Dispose()
        {
            // The background thread is stopped before the dictionary is cleared and set to null;
            // the instance cannot be used after Dispose.
            if (checkCacheThread != null && checkCacheThread.IsAlive)
            {
                checkCacheThread.Abort();
            }
            cacheDictionary?.Clear();
            cacheDictionary = null;
        }

        public T Get(string key)
        {
            if (String.IsNullOrEmpty(key))
            {
                return default(T);
            }

            Lazy<CacheItem<T>> cacheValue = null;
            if (cacheDictionary.TryGetValue(key, out cacheValue))
            {
                CacheItem<T> item = cacheValue.Value;
                if (item != null)
                {
                    // Each read raises the hit count and refreshes LastUseTime. Both of these
                    // protect the item from RecoverByMemoryLimit and RecoverByCountLimit, which
                    // remove low-count, long-idle items first.
                    item.Priority++;
                    item.LastUseTime = DateTime.Now;
                    item.CheckStatus();
                    // A stale item is removed by the read that detects it, which raises
                    // OnCacheExpired, and the caller gets default(T) exactly as for a missing key.
                    if (item.IsExpired || item.IsModified)
                    {
                        this.Remove(item.Key);
                        return default(T);
                    }
                }
                return item.Obj;
            }
            return default(T);
        }

        public void Set(string key, T value)
        {
            if (String.IsNullOrEmpty(key) || value == null)
            {
                throw new ArgumentNullException();
            }

            // Only the runtime type of the value is checked for the Serializable attribute,
            // because GetCacheSize measures items with BinaryFormatter. A type without it throws
            // SerializationException before anything is stored.
            if (value.GetType().Attributes.HasFlag(System.Reflection.TypeAttributes.Serializable))
            {
                // Both factories build a fresh CacheItem, so overwriting a key resets Priority to
                // 0 and restarts AddTime, and the replaced item does not raise OnCacheExpired.
                cacheDictionary.AddOrUpdateSafe(key, k => new CacheItem<T>(key, value), (k, oldValue) => new CacheItem<T>(key, value));
            }
            else
            {
                throw new SerializationException("对象不可序列化。");
            }
        }

        public void Set(string key, T value, CacheDependence dependence)
        {
            if (String.IsNullOrEmpty(key) || value == null)
            {
                throw new ArgumentNullException();
            }

            if (value.GetType().Attributes.HasFlag(System.Reflection.TypeAttributes.Serializable))
            {
                cacheDictionary.AddOrUpdateSafe(key, k => new CacheItem<T>(key, value, dependence), (k, oldValue) => new CacheItem<T>(key, value, dependence));
            }
            else
            {
                throw new SerializationException("对象不可序列化。");
            }
        }

        public void Set(string key, T value, DateTime expirationTime)
        {
            if (String.IsNullOrEmpty(key) || value == null)
            {
                throw new ArgumentNullException();
            }
            if (value.GetType().Attributes.HasFlag(System.Reflection.TypeAttributes.Serializable))
            {
                cacheDictionary.AddOrUpdateSafe(key, k => new CacheItem<T>(key, value, expirationTime), (k, oldValue) => new CacheItem<T>(key, value, expirationTime));
            }
            else
            {
                throw new SerializationException("对象不可序列化。");
            }
        }

        public void Set(string key, T value, DateTime expirationTime, CacheDependence dependence)
        {
            if (String.IsNullOrEmpty(key) || value == null)
            {
                throw new ArgumentNullException();
            }

            if (value.GetType().Attributes.HasFlag(System.Reflection.TypeAttributes.Serializable))
            {
                cacheDictionary.AddOrUpdateSafe(key, k => new CacheItem<T>(key, value, expirationTime, dependence), (k, oldValue) => new CacheItem<T>(key, value, expirationTime, dependence));
            }
            else
            {
                throw new SerializationException("对象不可序列化。");
            }
        }

        public T Remove(string key)
        {
            if (String.IsNullOrEmpty(key))
            {
                return default(T);
            }

            Lazy<CacheItem<T>> oldValue = null;
            if (cacheDictionary.TryRemove(key, out oldValue))
            {
                // The callback fires for explicit removals as well as for expiry and trimming, and
                // it receives the removed value.
                if (this.OnCacheExpired != null)
                {
                    this.OnCacheExpired(oldValue.Value.Obj);
                }
                return oldValue.Value.Obj;
            }
            return default(T);
        }

        public bool Contains(string key)
        {
            return cacheDictionary.ContainsKey(key);
        }

        /// <summary>
        /// Runs the same two passes as the background thread, in the same order, on the caller's
        /// thread.
        /// </summary>
        public void Collect()
        {
            this.RemoveExpiredAndModified();
            this.RecoverLeastUsed();
        }

        private void UpdateCache()
        {
            while (true)
            {
                // Stale items go first, so the limit check that follows counts only live items.
                this.RemoveExpiredAndModified();
                this.RecoverLeastUsed();
                Thread.Sleep(10 * 1000);
            }
        }

        private void RemoveExpiredAndModified()
        {
            if (cacheDictionary.Count > 0)
            {
                List<string> _removeList = new List<string>();
                CacheItem<T> item;

                foreach (var kvPar in this.cacheDictionary)
                {
                    item = kvPar.Value.Value;
                    if (item != null)
                    {
                        item.CheckStatus();
                        if (item.IsExpired || item.IsModified)
                        {
                            _removeList.Add(item.Key);
                        }
                    }
                }

                if (_removeList.Count > 0)
                {
                    foreach (string key in _removeList)
                    {
                        this.Remove(key);
                    }
                }
            }
        }

        private void RecoverLeastUsed()
        {
            // A missing CacheMaxUnit makes AppSettings return null, ToLower then throws, and the
            // empty catch keeps the "count" default.
            string limitUnit = "count";
            string maxSizeStr = string.Empty;

            try
            {
                limitUnit = ConfigurationManager.AppSettings["CacheMaxUnit"].ToLower();
            }
            catch
            {
            }

            try
            {
                maxSizeStr = ConfigurationManager.AppSettings["CacheMaxSize"];
            }
            catch
            {
            }

            // The unit is lower-cased first, so it matches without regard to case; any value other
            // than "memory" selects the count limit.
            if (limitUnit == "memory")
            {
                this.RecoverByMemoryLimit(maxSizeStr);
            }
            else
            {
                this.RecoverByCountLimit(maxSizeStr);
            }
        }

        /// <summary>
        /// The limit defaults to 20 MB when CacheMaxSize is missing or unparseable. A value of 0
        /// turns trimming off, and any value under 4, negatives included, becomes 4 MB. Example:
        /// CacheMaxSize 30 with items measuring 32 MB in total gives needRemoveSize of 2 MB.
        /// </summary>
        private void RecoverByMemoryLimit(string maxSizeStr)
        {
            long maxSize = 20 * BytesPerMegabyte;
            long parsedSize;
            if (long.TryParse(maxSizeStr, out parsedSize))
            {
                maxSize = parsedSize * BytesPerMegabyte;
                if (maxSize == 0)
                {
                    return;
                }

                if (maxSize < 4 * BytesPerMegabyte) //最小为4M
                {
                    maxSize = 4 * BytesPerMegabyte;
                }
            }

            // Every item is serialized to measure the total, so each pass costs one full
            // serialization of the cache.
            var cacheSize = this.cacheDictionary.Sum(t => this.GetCacheSize(t.Value.Value));
            var needRemoveSize = cacheSize - maxSize;

            if (needRemoveSize > 0)
            {
                long removeSize = 0;
                // First pass: only items idle for more than 10 minutes, lowest hit count first,
                // removed until the removed bytes reach the excess. OrderBy buffers the whole
                // sequence, so removing entries inside the loop does not disturb the enumeration.
                var removeList = this.cacheDictionary.Where(t => t.Value.Value.LastUseTime.AddMinutes(10) < DateTime.Now).OrderBy(t => t.Value.Value.Priority);

                foreach (var item in removeList)
                {
                    // The size is read before Remove, so the bytes of the item being dropped are
                    // counted.
                    removeSize += this.GetCacheSize(item.Value.Value);
                    this.Remove(item.Key);
                    if (removeSize >= needRemoveSize)
                    {
                        break;
                    }
                }

                if (removeSize < needRemoveSize)
                {
                    // The second pass re-queries the live dictionary and takes items added more
                    // than 40 seconds ago, lowest hit count first and then least recently used.
                    // Items younger than 40 seconds are never trimmed, so the cache can stay above
                    // the limit.
                    removeList = this.cacheDictionary.Where(t => t.Value.Value.AddTime.AddSeconds(40) < DateTime.Now).OrderBy(t => t.Value.Value.Priority).ThenBy(t => t.Value.Value.LastUseTime);
                    foreach (var item in removeList)
                    {
                        removeSize += this.GetCacheSize(item.Value.Value);
                        this.Remove(item.Key);
                        if (removeSize >= needRemoveSize)
                        {
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The limit defaults to 500 items. A value of 0 turns trimming off, and values under 50,
        /// negatives included, become 50. Example: a limit of 50 with 60 items gives needRemoveSize
        /// 10; the first pass removes up to 10 idle items and the second pass removes the rest.
        /// </summary>
        private void RecoverByCountLimit(string maxSizeStr)
        {
            long maxSize = 500;
            long parsedSize;
            if (long.TryParse(maxSizeStr, out parsedSize))
            {
                maxSize = parsedSize;
                if (maxSize == 0)
                {
                    return;
                }

                if (maxSize < 50) //最小为50
                {
                    maxSize = 50;
                }
            }

            var cacheSize = this.cacheDictionary.Count;
            var needRemoveSize = cacheSize - maxSize;

            if (needRemoveSize > 0)
            {
                long removeSize = 0;
                var removeList = this.cacheDictionary.Where(t => t.Value.Value.LastUseTime.AddMinutes(10) < DateTime.Now).OrderBy(t => t.Value.Value.Priority);

                foreach (var item in removeList)
                {
                    removeSize++;
                    this.Remove(item.Key);
                    if (removeSize >= needRemoveSize)
                    {
                        break;
                    }
                }

                if (removeSize < needRemoveSize)
                {
                    removeList = this.cacheDictionary.Where(t => t.Value.Value.AddTime.AddSeconds(40) < DateTime.Now).OrderBy(t => t.Value.Value.Priority).ThenBy(t => t.Value.Value.LastUseTime);
                    foreach (var item in removeList)
                    {
                        removeSize++;
                        this.Remove(item.Key);
                        if (removeSize >= needRemoveSize)
                        {
                            break;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Returns the BinaryFormatter length of the whole CacheItem, which covers the value plus
        /// the key, timestamps and dependence. Any serialization failure counts as 0 bytes, so such
        /// an item adds nothing to the measured total.
        /// </summary>
        private long GetCacheSize(object obj)
        {
            try
            {
                using (MemoryStream fs = new MemoryStream())
                {
                    BinaryFormatter binFormat = new BinaryFormatter();
                    binFormat.Serialize(fs, obj);
                    fs.Position = 0;

                    return fs.Length;
                }
            }
            catch
            {
                return 0;
            }
        }
    }
}
