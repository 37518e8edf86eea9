/*
 * Run writes the config text to a temporary file and creates an application domain that uses it as
 * its configuration file and shares this domain's base directory. It then runs the callback there
 * and returns whatever the callback stored under "result" with SetData.
 */
using System;
using System.IO;

namespace DalvaRix.Tests
{
    /// <summary>Runs a callback in an application domain whose own config file holds the given text.</summary>
    internal static class TestDomain
    {
        public static object Run(string configText, CrossAppDomainDelegate callback)
        {
            string config = Path.GetTempFileName();
            File.WriteAllText(config, configText);
            var setup = new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config };
            AppDomain domain = AppDomain.CreateDomain(Path.GetFileName(config), null, setup);
            try
            {
                domain.DoCallBack(callback);
                return domain.GetData("result");
            }
            finally
            {
                // The domain is unloaded and the temporary file deleted even when the callback
                // throws.
                AppDomain.Unload(domain);
                File.Delete(config);
            }
        }
    }
}
