/*
 * Static helpers that turn objects and DataTables into XML strings and turn XML strings back into
 * objects or DataSets. Object round trips use XmlSerializer, with Encoding.Default for both the
 * bytes-to-string and string-to-bytes steps. DataSet parsing encodes the string as UTF-8 before
 * reading it. Both Deserialize overloads return null on any parse or conversion failure instead of
 * throwing.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Data;

namespace DalvaRix.Xml
{
    public class XSerializer
    {
        /// <summary>
        /// 序列化指定结构的对象数据
        /// </summary>
        /// <param name="obj">需要序列化的对象</param>
        /// <param name="extra"></param>
        /// <returns></returns>
        /// Type extra_type = typeof(B);
        /// String xml=DalvaRix.Xml.XSerializer.Serialize(m, extra_type);
        public static String Serialize(object obj, params Type[] extra)
        {
            // The serializer is built from the runtime type of obj, so obj must not be null. extra
            // lists further types the serializer must be able to write, such as derived classes
            // that appear in members.
            XmlSerializer xmlSerializer = new XmlSerializer(obj.GetType(), extra);
            MemoryStream ms = null;
            try
            {
                //创建内存流作为序列化容器
                ms = new MemoryStream();
                //创建XML文本流编写器
                XmlTextWriter xmlTextWriter = new XmlTextWriter(ms, System.Text.Encoding.Default);
                //实现序列化
                xmlSerializer.Serialize(xmlTextWriter, obj);
                //获取实现对象数据的XML实例
                return Encoding.Default.GetString(ms.ToArray());
            }
            finally
            {
                if (ms != null)
                {
                    //释放资源
                    ms.Dispose();
                }
            }
        }

        /// <summary>
        /// 序列化DataTable
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="tableName"></param>
        /// <returns></returns>
        public static String Serialize(DataTable dt, String tableName)
        {
            // Renames the caller's table in place, and this name becomes the row element name in
            // the output.
            dt.TableName = tableName;
            StringBuilder sb = new StringBuilder();
            StringWriter sw = null;
            try
            {
                sw = new StringWriter(sb);
                // IgnoreSchema writes only the data rows, with no inline schema, so column types
                // are not carried in the result.
                dt.WriteXml(sw, XmlWriteMode.IgnoreSchema);
                return sb.ToString();
            }
            finally
            {
                if (sw != null)
                {
                    sw.Dispose();
                }
            }
        }

        /// <summary>
        /// 反序列化指定结构的对象数据
        /// </summary>
        /// <param name="xml">需要反序列化的数据</param>
        /// <param name="type">需要反序列化的类型</param>
        /// <param name="extra"></param>
        /// <returns></returns>
        /// Type extra_type = typeof(B);
        /// M m=(M)DalvaRix.Xml.XSerializer.Deserialize(xml,typeof(M),extra_type); //返回m对象
        public static Object Deserialize(String xml, Type type, params Type[] extra)
        {
            XmlSerializer xmlSerializer = new XmlSerializer(type, extra);
            MemoryStream ms = null;
            try
            {
                // The string is encoded with Encoding.Default, the same as in Serialize above, so
                // XML produced there reads back from the same bytes.
                ms = new MemoryStream(Encoding.Default.GetBytes(xml));
                return xmlSerializer.Deserialize(ms);
            }
            catch
            {
                // Any failure, such as malformed XML or a root element that does not fit the type,
                // returns null instead of an exception, so callers must check for null.
                return null;
            }
            finally
            {
                if (ms != null)
                {
                    ms.Dispose();
                }
            }
        }

        /// <summary>
        /// 反序列化DataSet
        /// </summary>
        /// <param name="xml"></param>
        /// <returns></returns>
        public static DataSet Deserialize(String xml)
        {
            DataSet ds = new DataSet();
            try
            {
                using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(xml)))
                {
                    XmlReaderSettings settings = new XmlReaderSettings();
                    // The reader rejects a document that contains a DTD, and with no resolver it
                    // fetches no external resource. A rejected document falls into the catch and
                    // yields null.
                    settings.DtdProcessing = DtdProcessing.Prohibit;
                    settings.XmlResolver = null;
                    using (XmlReader reader = XmlReader.Create(stream, settings))
                    {
                        ds.ReadXml(reader);
                    }
                }
            }
            catch
            {
                // The partly filled DataSet is disposed before null is returned.
                if (ds != null)
                {
                    ds.Dispose();
                }
                return null;
            }
            return ds;
        }

    }
}
