/*
 * Wraps one cached value with its key, a use counter, timestamps, an optional absolute expiration
 * time and an optional CacheDependence. CheckStatus tests the expiration time and the dependency
 * and sets the IsExpired and IsModified flags, which readers check afterwards. The flags are never
 * cleared, so once an item is marked stale it stays stale. The class is Serializable, and
 * ObjectCache serializes whole items to measure them, so every field, including the dependence,
 * counts toward that size.
 */
using System;

namespace DalvaRix.Caching
{
    [Serializable]
    public sealed class CacheItem<T>
    {
        private T _obj = default(T);
        private string _key = null;
        private int _priority = 0;
        private DateTime _addTime = DateTime.MinValue;
        private DateTime _lastUseTime = DateTime.MinValue;
        /// <summary>
        /// MinValue means the item has no expiration, because CheckStatus tests expiry only when
        /// this is later than MinValue.
        /// </summary>
        private DateTime _expirationTime = DateTime.MinValue;
        private CacheDependence _dependence = null;
        private bool _isModified = false;
        private bool _isExpired = false;

        /// <summary>
        /// Leaves AddTime and LastUseTime at MinValue, so such an item is older than any age
        /// threshold that ObjectCache applies to them.
        /// </summary>
        public CacheItem()
        {
        }

        public CacheItem(string key, T obj)
        {
            _key = key;
            _obj = obj;
            _addTime = DateTime.Now;
            _lastUseTime = DateTime.Now;
        }

        public CacheItem(string key, T obj, DateTime expirationTime)
        {
            _key = key;
            _obj = obj;
            _addTime = DateTime.Now;
            _lastUseTime = DateTime.Now;
            _expirationTime = expirationTime;
        }

        public CacheItem(string key, T obj, CacheDependence dependence)
        {
            _key = key;
            _obj = obj;
            _addTime = DateTime.Now;
            _lastUseTime = DateTime.Now;
            _dependence = dependence;
        }

        public CacheItem(string key, T obj, DateTime expirationTime, CacheDependence dependence)
        {
            _key = key;
            _obj = obj;
            _addTime = DateTime.Now;
            _lastUseTime = DateTime.Now;
            _expirationTime = expirationTime;
            _dependence = dependence;
        }

        public T Obj
        {
            get { return _obj; }
            set { _obj = value; }
        }

        public string Key
        {
            get { return _key; }
            set { _key = value; }
        }

        /// <summary>
        /// Nothing in this class uses Priority; ObjectCache.Get adds one on every read, so it works
        /// as a hit count, and trimming removes the lowest values first.
        /// </summary>
        public int Priority
        {
            get { return _priority; }
            set { _priority = value; }
        }

        public DateTime ExpirationTime
        {
            get { return _expirationTime; }
            set { _expirationTime = value; }
        }

        public CacheDependence Dependence
        {
            get { return _dependence; }
            set { _dependence = value; }
        }

        public DateTime LastUseTime
        {
            get { return _lastUseTime; }
            set { _lastUseTime = value; }
        }

        /// <summary>
        /// 缓存过期状态
        /// </summary>
        public bool IsExpired
        {
            get { return _isExpired; }
        }

        /// <summary>
        /// 缓存修改状态
        /// </summary>
        public bool IsModified
        {
            get { return _isModified; }
        }

        /// <summary>
        /// 添加到缓存的时间
        /// </summary>
        public DateTime AddTime
        {
            get { return _addTime; }
        }

        public void CheckStatus()
        {
            // Compared against DateTime.Now, so the expiration is read as local time; an item is
            // still live when Now equals the expiration and is expired one tick later.
            if (_expirationTime > DateTime.MinValue && DateTime.Compare(DateTime.Now, _expirationTime) > 0)
            {
                _isExpired = true;
            }

            // The dependency is polled on every call, and one true result marks the item modified
            // for good, even if the dependency later reports no change.
            if ((_dependence != null) && _dependence.CheckRevisionStatus())
            {
                _isModified = true;
            }
        }
    }
}
