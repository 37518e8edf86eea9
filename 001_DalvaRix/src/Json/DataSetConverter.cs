/*
 * Writes a DataSet as {"Tables":[...]}, with each table written by DataTableConverter as
 * {"Rows":[...]}. The result nests Tables, then Rows, then one object per row. Table names,
 * relations and constraints are not written. Reading is not supported: ReadJson throws
 * NotSupportedException.
 */
using System;
using Newtonsoft.Json;
using System.Data;

namespace DalvaRix.Json
{
    /// <summary>
    /// 将 DataSet 转换成 Json 的实现方法
    /// </summary>
    public class DataSetConverter : JsonConverter
    {
        /// <summary>
        /// 将指定的 DataSet 值转换成 Json 格式的字符串
        /// </summary>
        /// <param name="writer">Json 对象编写器</param>
        /// <param name="dataset">要转换的 DataSet</param>
        /// <param name="ser">序列化器</param>
        public override void WriteJson(JsonWriter writer, object dataset, JsonSerializer ser)
        {
            // A value that is not a DataSet becomes null, and ds.Tables then throws
            // NullReferenceException.
            DataSet ds = dataset as DataSet;
            DataTableConverter tableConverter = new DataTableConverter();
            writer.WriteStartObject();
            writer.WritePropertyName("Tables");
            writer.WriteStartArray();
            // Tables are written in collection order, and since no names are written, that order
            // is the only way to tell them apart in the output.
            foreach (DataTable table in ds.Tables)
            {
                tableConverter.WriteJson(writer, table, ser);
            }
            writer.WriteEndArray();
            writer.WriteEndObject();
        }
        /// <summary>
        /// 指定的 Type 类型是否能转换成 DataSet 类型
        /// </summary>
        /// <param name="valueType">待转换的 Type 类型</param>
        /// <returns> true 表示能够进行转换，如果不能进行转换则为 false</returns>
        public override bool CanConvert(Type valueType)
        {
            // IsAssignableFrom also accepts classes derived from DataSet.
            return typeof(DataSet).IsAssignableFrom(valueType);
        }
        /// <summary>
        /// 不支持将 Json 内容转换为 DataSet 对象
        /// </summary>
        /// <param name="reader">Json 阅读器</param>
        /// <param name="objectType">对象类型</param>
        /// <param name="dataRow">现有的值</param>
        /// <param name="ser">Json 序列化器</param>
        public override object ReadJson(JsonReader reader, Type objectType, object dataRow, JsonSerializer ser)
        {
            throw new NotSupportedException();
        }
    }
}
