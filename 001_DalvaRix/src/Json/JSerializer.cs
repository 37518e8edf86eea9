/*
 * Wraps Newtonsoft.Json with one fixed set of settings shared by both directions. Serialize picks
 * a data converter by the value's exact runtime type and writes compact JSON into a string.
 * Deserialize reads with the same settings but registers no converters.
 */
using System;
using Newtonsoft.Json;
using System.IO;
using System.Data;

namespace DalvaRix.Json
{
    /// <summary>
    /// JSON 序列化处理方法类
    /// </summary>
    public class JSerializer
    {
        /// <summary>
        /// JSON 序列化对象方法
        /// </summary>
        /// <param name="value">待序列化的对象</param>
        /// <returns>序列化后的 JSON 字符串</returns>
        public static string Serialize(object value)
        {
            // A null value throws NullReferenceException here, so Serialize needs a non-null
            // argument.
            Type type = value.GetType();

            JsonSerializer jsonSerializer = new JsonSerializer();
            // Properties whose value is null are left out of the output.
            jsonSerializer.NullValueHandling = NullValueHandling.Ignore;
            // On reading, objects and collections are created anew rather than filled into
            // existing instances.
            jsonSerializer.ObjectCreationHandling = ObjectCreationHandling.Replace;
            // On reading, JSON properties with no matching member are ignored rather than raising
            // an error.
            jsonSerializer.MissingMemberHandling = MissingMemberHandling.Ignore;
            // A property that points back to an object already being written is skipped instead of
            // causing an error.
            jsonSerializer.ReferenceLoopHandling = ReferenceLoopHandling.Ignore;

            // The type test is exact, so a class derived from DataTable or DataSet gets no
            // converter here, even though each converter's CanConvert would accept it.
            if (type == typeof(DataRow))
            {
                jsonSerializer.Converters.Add(new DataRowConverter());
            }
            else if (type == typeof(DataTable))
            {
                jsonSerializer.Converters.Add(new DataTableConverter());
            }
            else if (type == typeof(DataSet))
            {
                jsonSerializer.Converters.Add(new DataSetConverter());
            }
            string json = string.Empty;
            using (StringWriter sw = new StringWriter())
            {
                JsonTextWriter jsonTextWriter = new JsonTextWriter(sw);
                // Formatting.None writes everything on one line with no indentation.
                jsonTextWriter.Formatting = Newtonsoft.Json.Formatting.None;
                jsonTextWriter.QuoteChar = '"';
                jsonSerializer.Serialize(jsonTextWriter, value);
                json = sw.ToString();
                jsonTextWriter.Close();
            }
            return json;
        }
        /// <summary>
        /// 将 Json 字符串转换为对应的 DotNet 对象
        /// </summary>
        /// <param name="jsonText">Json 字符串</param>
        /// <param name="valueType">值类型</param>
        /// <returns>转换后的对象</returns>
        public static object Deserialize(string jsonText, Type valueType)
        {
            // No DataRow, DataTable or DataSet converters are added here, and none of them could
            // read anyway.
            JsonSerializer jsonSerializer = new JsonSerializer();
            jsonSerializer.NullValueHandling = NullValueHandling.Ignore;
            jsonSerializer.ObjectCreationHandling = ObjectCreationHandling.Replace;
            jsonSerializer.MissingMemberHandling = MissingMemberHandling.Ignore;
            jsonSerializer.ReferenceLoopHandling = ReferenceLoopHandling.Ignore;
            object obj = null;
            using (StringReader sr = new StringReader(jsonText))
            {
                JsonTextReader jsonTextReader = new JsonTextReader(sr);
                // The result comes back as object, and the caller casts it to valueType.
                obj = jsonSerializer.Deserialize(jsonTextReader, valueType);
                jsonTextReader.Close();
            }
            return obj;
        }
    }
}
