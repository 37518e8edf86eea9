using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using DalvaRix.Caching;
using Xunit;

namespace DalvaRix.Tests
{
    public class ObjectCacheTests
    {
        [Fact]
        public void SetGetContainsRemove_RaisesOnCacheExpired()
        {
            using (var cache = new ObjectCache<string>())
            {
                var expired = new List<string>();
                cache.OnCacheExpired = value => expired.Add(value);
                cache.Set("a", "apple");
                cache.Set("a", "avocado");
                Assert.True(cache.Contains("a"));
                Assert.Equal("avocado", cache.Get("a"));
                Assert.Equal("avocado", cache.Remove("a"));
                Assert.False(cache.Contains("a"));
                Assert.Null(cache.Get("a"));
                Assert.Equal(new[] { "avocado" }, expired);

                // The cache's own thread must not keep the process alive when Dispose is never called.
                var thread = (Thread)typeof(ObjectCache<string>).GetField("checkCacheThread", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(cache);
                Assert.True(thread.IsBackground);
            }
        }

        [Fact]
        public void Get_DropsExpiredAndModifiedItems()
        {
            string file = Path.GetTempFileName();
            try
            {
                using (var cache = new ObjectCache<string>())
                {
                    // The cache's own thread may drop some of them first, in any order.
                    var expired = new ConcurrentBag<string>();
                    cache.OnCacheExpired = value => expired.Add(value);
                    cache.Set("past", "p", DateTime.Now.AddSeconds(-1));
                    cache.Set("future", "f", DateTime.Now.AddMinutes(5));
                    cache.Set("file", "d", new FileCacheDependence("dep", file));
                    cache.Set("both", "b", DateTime.Now.AddMinutes(5), new FileCacheDependence("dep", file));
                    Assert.Equal("d", cache.Get("file"));

                    File.SetLastWriteTime(file, DateTime.Now.AddMinutes(1));

                    Assert.Null(cache.Get("past"));
                    Assert.Equal("f", cache.Get("future"));
                    Assert.Null(cache.Get("file"));
                    Assert.Null(cache.Get("both"));
                    Assert.Equal(new[] { "b", "d", "p" }, expired.OrderBy(value => value));
                }
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void Set_RefusesEmptyKeyNullValueAndUnserializableValue()
        {
            using (var cache = new ObjectCache<object>())
            {
                Assert.Throws<ArgumentNullException>(() => cache.Set("", "x"));
                Assert.Throws<ArgumentNullException>(() => cache.Set("k", null, DateTime.Now));
                Assert.Throws<SerializationException>(() => cache.Set("k", new Thread(() => { })));
                Assert.False(cache.Contains("k"));
            }
        }

        [Fact]
        public void Collect_DropsExpiredAndModifiedItems()
        {
            string file = Path.GetTempFileName();
            try
            {
                using (var cache = new ObjectCache<string>())
                {
                    cache.Set("past", "p", DateTime.Now.AddSeconds(-1));
                    cache.Set("file", "d", new FileCacheDependence("dep", file));
                    cache.Set("plain", "x");
                    File.SetLastWriteTime(file, DateTime.Now.AddMinutes(1));

                    cache.Collect();

                    Assert.False(cache.Contains("past"));
                    Assert.False(cache.Contains("file"));
                    Assert.True(cache.Contains("plain"));
                }
            }
            finally
            {
                File.Delete(file);
            }
        }
    }

    // Each recovery test runs in a domain of its own, with its own config file: once System.Web is in
    // use, Mono reads appSettings from the web configuration instead of the program's config file.
    public class ObjectCacheRecoveryByCountTests
    {
        [Fact]
        public void Collect_RecoversLeastUsedItems_ByCount()
        {
            Assert.Equal("0,1,2,3,4,5,6,7,8,9", TestDomain.Run(ObjectCacheRecoveryByMemoryTests.Config("count", 50), CollectByCount));
        }

        private static void CollectByCount()
        {
            // Sixty items against the floor of 50: the ten least used go.
            AppDomain.CurrentDomain.SetData("result", ObjectCacheRecoveryByMemoryTests.FillWaitAndCollect(60, 10, i => "v" + i));
        }
    }

    public class ObjectCacheRecoveryByMemoryTests
    {
        [Fact]
        public void Collect_RecoversLeastUsedItems_ByMemory()
        {
            Assert.Equal("0,1", TestDomain.Run(Config("Memory", 4), CollectByMemory));
        }

        private static void CollectByMemory()
        {
            // Six items of a million bytes against the 4 MB floor: the two least used go.
            AppDomain.CurrentDomain.SetData("result", FillWaitAndCollect(6, 2, i => new byte[1000 * 1000]));
        }

        internal static string Config(string unit, int size)
        {
            return "<configuration><appSettings><add key=\"CacheMaxUnit\" value=\"" + unit + "\" /><add key=\"CacheMaxSize\" value=\"" + size + "\" /></appSettings></configuration>";
        }

        /// <summary>Adds count items, reads all but the first unread ones, lets them age, collects
        /// and returns the indexes of the items removed, joined by commas.</summary>
        internal static string FillWaitAndCollect<T>(int count, int unread, Func<int, T> value)
        {
            using (var cache = new ObjectCache<T>())
            {
                // The cache checks itself every 10 seconds from its start: adding the items 5 seconds
                // later keeps those checks away from the moment the items turn 40 seconds old.
                Thread.Sleep(5 * 1000);
                for (int i = 0; i < count; i++)
                {
                    cache.Set("k" + i, value(i));
                }
                for (int i = unread; i < count; i++)
                {
                    cache.Get("k" + i);
                }
                // Only items added more than 40 seconds ago may be recovered.
                Thread.Sleep(41 * 1000);
                cache.Collect();
                var removed = new List<string>();
                for (int i = 0; i < count; i++)
                {
                    if (!cache.Contains("k" + i))
                    {
                        removed.Add(i.ToString());
                    }
                }
                return string.Join(",", removed);
            }
        }
    }
}
