/*
 * Tests for the DalvaRix.Xml helpers. The XOperator tests write XML to a temporary file, then look
 * up, change, add and remove elements through XOperator, save, and check the file text that
 * results. In that API, a key attribute name and value pick the element, and the five-argument
 * overloads first narrow the search to a named parent. The XSerializer tests round-trip a class
 * hierarchy with extra known types and a DataTable. They also check that malformed XML yields null
 * rather than an exception.
 */
using System;
using System.Data;
using System.IO;
using System.Xml.Linq;
using DalvaRix.Xml;
using Xunit;

namespace DalvaRix.Tests
{
    public class XOperatorTests
    {
        [Fact]
        public void ReadChangeSaveAndReload()
        {
            string path = Path.GetTempFileName();
            try
            {
                File.WriteAllText(path, "<root><users><user id=\"1\" role=\"admin\">Ann</user><user id=\"2\" role=\"guest\">Bob</user></users><groups><user id=\"9\">Zed</user></groups></root>");
                using (var op = new XOperator())
                {
                    op.Load(path);
                    Assert.Equal("guest", op.GetNodeAttribute("user", "id", "2", "role"));
                    // An empty key attribute name selects the first "user" element regardless of
                    // attributes, so the role is "admin".
                    Assert.Equal("admin", op.GetNodeAttribute("user", "", "", "role"));
                    // In the five-argument form, the first name is the parent: the lookup searches
                    // only under "groups" and returns the id of Zed's element there.
                    Assert.Equal("9", op.GetNodeAttribute("groups", "user", null, null, "id"));
                    Assert.Equal("Bob", op.GetNodeValue("user", "id", "2"));
                    Assert.Equal("Zed", op.GetNodeValue("groups", "user", "id", "9"));
                    // A key value that matches no element yields an empty string, not null.
                    Assert.Equal(string.Empty, op.GetNodeValue("user", "id", "7"));

                    op.SetNodeValue("user", "id", "1", "Anna");
                    // This call overwrites the value of the first user under "users", replacing
                    // the "Anna" set just above. The reload later reads it back as "First".
                    op.SetNodeValue("users", "user", null, null, "First", true);
                    op.SetNodeAttribute("user", "id", "2", "role", "editor");
                    op.SetNodeAttribute("groups", "user", "id", "9", "role", "member");
                    op.RemoveNode("user", "Zed");
                    op.AddNode("groups", "group", "staff");
                    op.Save();

                    // This change is made after Save and is never saved, so ReLoad discards it and
                    // reading id 1 still gives "First".
                    op.SetNodeValue("user", null, null, "unsaved");
                    op.ReLoad();
                    Assert.Equal("First", op.GetNodeValue("user", "id", "1"));
                    Assert.Equal("editor", op.GetNodeAttribute("user", "id", "2", "role"));
                    Assert.Equal("staff", op.GetNodeValue("groups", "group", null, null));

                    op.RemoveNode("user", "id", "1");
                    op.RemoveNode("groups");
                    op.Save();
                }
                // The file is read with formatting disabled, so the comparison is exact: only
                // Bob's element with the updated role remains.
                Assert.Equal("<root><users><user id=\"2\" role=\"editor\">Bob</user></users></root>", XDocument.Load(path).ToString(SaveOptions.DisableFormatting));
                Assert.Throws<FileNotFoundException>(() => new XOperator(path + ".missing"));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void KeyAttributeLookups_SkipElementsWithoutIt()
        {
            string path = Path.GetTempFileName();
            try
            {
                // The first "user" has no id attribute. Every id-keyed call below must pass over
                // it and act on Ann's element.
                File.WriteAllText(path, "<root><user>Guy</user><user id=\"1\" role=\"admin\">Ann</user></root>");
                using (var op = new XOperator(path))
                {
                    Assert.Equal("admin", op.GetNodeAttribute("user", "id", "1", "role"));
                    Assert.Equal("Ann", op.GetNodeValue("user", "id", "1"));
                    op.SetNodeValue("user", "id", "1", "Anna");
                    op.SetNodeAttribute("user", "id", "1", "role", "editor");
                    Assert.Equal("Anna", op.GetNodeValue("root", "user", "id", "1"));
                    Assert.Equal("editor", op.GetNodeAttribute("root", "user", "id", "1", "role"));
                    op.RemoveNode("user", "id", "1");
                    op.Save();
                }
                // The element without an id survives RemoveNode by id.
                Assert.Equal("<root><user>Guy</user></root>", XDocument.Load(path).ToString(SaveOptions.DisableFormatting));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }

    public class XSerializerTests
    {
        public class Shape
        {
            public string Name { get; set; }
        }

        public class Circle : Shape
        {
            public double Radius { get; set; }
        }

        public class Drawing
        {
            public Shape Main { get; set; }
        }

        [Fact]
        public void SerializeAndDeserialize_AnObjectWithExtraTypes()
        {
            var drawing = new Drawing { Main = new Circle { Name = "圆", Radius = 2.5 } };
            // Circle is passed as an extra type so that a Circle held in the Shape-typed Main
            // property can be written, and its type name appears in the XML.
            string xml = XSerializer.Serialize(drawing, typeof(Circle));
            Assert.Contains("Circle", xml);

            // Deserialization must be given the same extra type for the Circle element to come
            // back as a Circle instead of failing.
            var back = (Drawing)XSerializer.Deserialize(xml, typeof(Drawing), typeof(Circle));
            var circle = Assert.IsType<Circle>(back.Main);
            Assert.Equal("圆", circle.Name);
            Assert.Equal(2.5, circle.Radius);
            // Truncated XML makes Deserialize return null rather than throw.
            Assert.Null(XSerializer.Deserialize("<Drawing><Main", typeof(Drawing)));
        }

        [Fact]
        public void SerializeADataTable_DeserializeADataSet()
        {
            var table = new DataTable();
            table.Columns.Add("Id", typeof(int));
            table.Columns.Add("Name", typeof(string));
            table.Rows.Add(1, "甲");
            table.Rows.Add(2, "乙");

            // "Item" becomes the element name for each row, and the same name comes back as the
            // table name in the DataSet.
            string xml = XSerializer.Serialize(table, "Item");
            Assert.Contains("<Item>", xml);

            DataSet set = XSerializer.Deserialize(xml);
            Assert.Equal(2, set.Tables["Item"].Rows.Count);
            Assert.Equal("乙", set.Tables["Item"].Rows[1]["Name"]);
            Assert.Null(XSerializer.Deserialize("<not xml"));
        }
    }
}
