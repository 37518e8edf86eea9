/*
 * Tests AppConfiger reading and writing appSettings values, both in the running program's own
 * config file and in a named XML file. The first case runs in a separate application domain
 * through TestDomain, so its write lands in a temporary config file rather than the test runner's.
 */
using System;
using System.IO;
using DalvaRix.Configuration;
using Xunit;

namespace DalvaRix.Tests
{
    public class AppConfigerTests
    {
        [Fact]
        public void GetAndSet_InTheProgramsOwnConfigFile()
        {
            // The expected text is the value before and after Set, which GetSetGet joins with a
            // comma.
            Assert.Equal("hello,bonjour", TestDomain.Run("<configuration><appSettings><add key=\"Greeting\" value=\"hello\" /></appSettings></configuration>", GetSetGet));
        }

        private static void GetSetGet()
        {
            string before = AppConfiger.Get("Greeting");
            AppConfiger.Set("Greeting", "bonjour");
            AppDomain.CurrentDomain.SetData("result", before + "," + AppConfiger.Get("Greeting"));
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
                // A missing key yields an empty string, while a missing file throws
                // FileNotFoundException.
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
