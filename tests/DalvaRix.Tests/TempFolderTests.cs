using System;
using System.IO;

namespace DalvaRix.Tests
{
    /// <summary>Gives each test a new temporary folder, deleted after it.</summary>
    public abstract class TempFolderTests : IDisposable
    {
        protected readonly string folder = Path.Combine(Path.GetTempPath(), "DalvaRix." + Guid.NewGuid().ToString("N"));

        protected TempFolderTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }
    }
}
