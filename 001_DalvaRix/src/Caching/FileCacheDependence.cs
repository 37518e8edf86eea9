/*
 * Ties a cache item to a file by recording the file's last write time when constructed, and
 * reports a change whenever a later read gives a different time.
 */
using System;
using System.IO;

namespace DalvaRix.Caching
{
    [Serializable]
    public class FileCacheDependence : CacheDependence
    {
        /// <summary>
        /// RevisionTime stays MinValue here, so the first successful read of any file counts as
        /// modified.
        /// </summary>
        public FileCacheDependence() { }

        public FileCacheDependence(string dependentName, string fileAbsolutePath)
        {
            DependentObjectName = dependentName;
            FilePath = fileAbsolutePath;
            RevisionTime = this.GetRevisionTime();
        }

        public string FilePath { get; set; }

        public DateTime RevisionTime { get; set; }

        public override bool CheckRevisionStatus()
        {
            var currentTime = this.GetRevisionTime();
            if (currentTime != DateTime.MinValue && this.RevisionTime != currentTime)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Any exception while reading, such as a null or invalid path, yields MinValue, which
        /// CheckRevisionStatus treats as unchanged.
        /// </summary>
        private DateTime GetRevisionTime()
        {
            try
            {
                FileInfo fi = new FileInfo(this.FilePath);
                return fi.LastWriteTime;
            }
            catch
            {
                return  DateTime.MinValue;
            }
        }
    }
}
