using System;
using System.IO;
using DalvaRix.Configuration;
using Xunit;

namespace DalvaRix.Tests
{
    [Collection("Program config file")]
    public class AppConfigerTests
    {
        [Fact]
        public void GetAndSet_InTheProgramsOwnConfigFile()
        {
            Assert.Equal("hello", AppConfiger.Get("Greeting"));
            try
            {
                AppConfiger.Set("Greeting", "bonjour");
                Assert.Equal("bonjour", AppConfiger.Get("Greeting"));
            }
            finally
            {
                AppConfiger.Set("Greeting", "hello");
            }
        }

        [Fact]
        public void GetAndSet_InAGivenConfigFile()
        {
            string path = Path.GetTempFileName();
            try
            {
                File.WriteAllText(path, "<configuration><appSettings><add key=\"Site\" value=\"a\" /><add key=\"Port\" value=\"80\" /></appSettings></configuration>");
                AppConfiger.Set("Port", "8080", path);
                Assert.Equal("8080", AppConfiger.Get("Port", path));
                Assert.Equal("a", AppConfiger.Get("Site", path));
                Assert.Equal(string.Empty, AppConfiger.Get("Missing", path));
                Assert.Throws<FileNotFoundException>(() => AppConfiger.Get("Site", path + ".missing"));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
