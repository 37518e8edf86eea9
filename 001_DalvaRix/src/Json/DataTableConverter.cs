/*
 * Writes a DataTable as a JSON object with a single "Rows" property holding an array.
 * DataRowConverter writes each row in that array as an object keyed by column name. Only writing
 * is supported: ReadJson throws NotSupportedException, so a serializer with this converter cannot
 * read a DataTable back.
 */
using System;
using Newtonsoft.Json;
using System.Data;

namespace DalvaRix.Json
{
    /// <summary>
    /// 将 DataTable 转换成 Json 的实现方法
    /// </summary>
    public class DataTableConverter : JsonConverter
    {
        /// <summary>
        /// 将指定的 DataTable 值转换成 Json 格式的字符串
        /// </summary>
        /// <param name="writer">Json 对象编写器</param>
        /// <param name="dataTable">要转换的 DataTable</param>
        /// <param name="ser">序列化器</param>
        public override void WriteJson(JsonWriter writer, object dataTable, JsonSerializer ser)
        {
            // A value that is not a DataTable becomes null, and tbl.Rows then throws
            // NullReferenceException.
            DataTable tbl = dataTable as DataTable;
            // One row converter serves every row, since it keeps no state between calls.
            DataRowConverter rowConverter = new DataRowConverter();
            writer.WriteStartObject();
            // Only values are written, not the table name or column types. Two rows with columns
            // Id and Name give {"Rows":[{"Id":1,"Name":"a"},{"Id":2,"Name":"b"}]}.
            writer.WritePropertyName("Rows");
            writer.WriteStartArray();
            foreach (DataRow row in tbl.Rows)
            {
                rowConverter.WriteJson(writer, row, ser);
            }
            writer.WriteEndArray();
            writer.WriteEndObject();
        }
        /// <summary>
        /// 指定的 Type 类型是否能转换成 DataTable 类型
        /// </summary>
        /// <param name="valueType">待转换的 Type 类型</param>
        /// <returns> true 表示能够进行转换，如果不能进行转换则为 false</returns>
        public override bool CanConvert(Type valueType)
        {
            // IsAssignableFrom also accepts classes derived from DataTable.
            return typeof(DataTable).IsAssignableFrom(valueType);
        }
        /// <summary>
        /// 不支持将 Json 内容转换为 DataTable 对象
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
