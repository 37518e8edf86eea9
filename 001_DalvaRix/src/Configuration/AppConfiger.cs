/*
 * Reads and writes string settings in an XML configuration file through XOperator, opening the
 * file anew in each call and disposing the operator afterwards. The Get(key) and Set(key, value)
 * overloads use the current AppDomain's configuration file, while the other two overloads take an
 * explicit path. Set saves at once, so each Set call is one full read-modify-write of the file.
 */
using DalvaRix.Xml;
using System;

namespace DalvaRix.Configuration
{
    public sealed class AppConfiger
    {
        /// <summary>
        /// The private constructor leaves only the static members usable.
        /// </summary>
        private AppConfiger() { }

        /// <summary>
        /// 取设置值
        /// </summary>
        /// <param name="key">关键字</param>
        /// <returns></returns>
        public static string Get(string key)
        {
            string filePath = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
            using (XOperator op = new XOperator(filePath))
            {
                // Passes the element name "add", the matching attribute "key" with the given key,
                // and the attribute "value" to be read.
                return op.GetNodeAttribute("add", "key", key, "value");
            }
        }

        /// <summary>
        /// 取设置值
        /// </summary>
        /// <param name="key">关键字</param>
        /// <param name="configPath">配置文件路径</param>
        /// <returns></returns>
        public static string Get(string key, string configPath)
        {
            using (XOperator op = new XOperator(configPath))
            {
                return op.GetNodeAttribute("add", "key", key, "value");
            }
        }

        /// <summary>
        /// 存储配置
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public static void Set(string key, string value)
        {
            string filePath = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
            using (XOperator op = new XOperator(filePath))
            {
                // Uses the same node and attribute names as Get, with "appSettings" as the parent
                // element; Save writes the change before the operator is disposed.
                op.SetNodeAttribute("appSettings", "add", "key", key, "value", value);
                op.Save();
            }
        }

        /// <summary>
        /// 存储配置
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public static void Set(string key, string value, string configPath)
        {
            using (XOperator op = new XOperator(configPath))
            {
                op.SetNodeAttribute("appSettings", "add", "key", key, "value", value);
                op.Save();
            }
        }
    }
}
