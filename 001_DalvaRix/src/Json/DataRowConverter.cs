/*
 * Writes one DataRow as a flat JSON object with one property per column of its table, in column
 * order. Each cell value is handed back to the serializer, so that serializer's settings and
 * converters decide how the value appears. Reading is not supported.
 */
using System;
using Newtonsoft.Json;
using System.Data;

namespace DalvaRix.Json
{
    /// <summary>
    /// 将 DataRow 转换成 Json 的实现方法
    /// </summary>
    public class DataRowConverter : JsonConverter
    {
        /// <summary>
        /// 将指定的 DataRow 值转换成 Json 格式的字符串
        /// </summary>
        /// <param name="writer">Json 对象编写器</param>
        /// <param name="dataRow">要转换的 DataRow</param>
        /// <param name="ser">序列化器</param>
        public override void WriteJson(JsonWriter writer, object dataRow, JsonSerializer ser)
        {
            // A value that is not a DataRow becomes null, and row.Table then throws
            // NullReferenceException.
            DataRow row = dataRow as DataRow;
            writer.WriteStartObject();
            // Columns come from the row's owning table, so every row of a table gets the same
            // property names in the same order.
            foreach (DataColumn c in row.Table.Columns)
            {
                writer.WritePropertyName(c.ColumnName);
                // Passing the cell through ser, rather than writing it directly, lets nested
                // values such as dates or objects follow the serializer's own rules.
                ser.Serialize(writer, row[c]);
            }
            writer.WriteEndObject();
        }
        /// <summary>
        /// 指定的 Type 类型是否能转换成 DataRow 类型
        /// </summary>
        /// <param name="type">待转换的 Type 类型</param>
        /// <returns> true 表示能够进行转换，如果不能进行转换则为 false</returns>
        public override bool CanConvert(Type type)
        {
             return typeof(DataRow).IsAssignableFrom(type);
        }
        /// <summary>
        /// 不支持将 Json 内容转换为 DataRow 对象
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
