/*
 * Abstract base for a cache item's dependency; subclasses report through CheckRevisionStatus
 * whether the named dependent object has changed.
 */
using System;

namespace DalvaRix.Caching
{
    [Serializable]
    public abstract class CacheDependence
    {
        /// <summary>
        /// 检测依赖缓存的文件对象是否已发生修改
        /// </summary>
        /// <returns></returns>
        public abstract bool CheckRevisionStatus();

        /// <summary>
        /// 被依赖的文件对象
        /// </summary>
        public string DependentObjectName { get; set; }

    }
}
