/*
 * Tests JSerializer. DataRow, DataTable and DataSet are written through their converters as plain
 * objects and arrays of rows. An ordinary class round-trips, with null properties left out on
 * writing and unknown keys ignored on reading.
 */
using System.Collections.Generic;
using System.Data;
using DalvaRix.Json;
using Xunit;

namespace DalvaRix.Tests
{
    public class JSerializerTests
    {
        public class Person
        {
            public string Name { get; set; }
            public int Age { get; set; }
            public string Nickname { get; set; }
            public List<string> Tags { get; set; }
        }

        [Fact]
        public void Serialize_DataRowTableAndSet_ThroughTheirConverters()
        {
            var table = new DataTable("People");
            table.Columns.Add("Id", typeof(int));
            table.Columns.Add("Name", typeof(string));
            table.Rows.Add(1, "a");
            table.Rows.Add(2, "b");
            var set = new DataSet();
            set.Tables.Add(table);

            Assert.Equal("{\"Id\":1,\"Name\":\"a\"}", JSerializer.Serialize(table.Rows[0]));
            // A table becomes an object with only a Rows array, and its name People is not
            // written. A set wraps its tables in a Tables array.
            Assert.Equal("{\"Rows\":[{\"Id\":1,\"Name\":\"a\"},{\"Id\":2,\"Name\":\"b\"}]}", JSerializer.Serialize(table));
            Assert.Equal("{\"Tables\":[{\"Rows\":[{\"Id\":1,\"Name\":\"a\"},{\"Id\":2,\"Name\":\"b\"}]}]}", JSerializer.Serialize(set));
        }

        [Fact]
        public void SerializeAndDeserialize_OtherObjects()
        {
            var person = new Person { Name = "张三", Age = 30, Tags = new List<string> { "x" } };
            string json = JSerializer.Serialize(person);
            // The null Nickname is left out, and the Chinese text is written as is, not escaped.
            Assert.Equal("{\"Name\":\"张三\",\"Age\":30,\"Tags\":[\"x\"]}", json);

            // The Unknown key has no matching property and is skipped without an error.
            var back = (Person)JSerializer.Deserialize("{\"Name\":\"张三\",\"Age\":30,\"Unknown\":1,\"Tags\":[\"x\"]}", typeof(Person));
            Assert.Equal("张三", back.Name);
            Assert.Equal(30, back.Age);
            Assert.Null(back.Nickname);
            Assert.Equal(new[] { "x" }, back.Tags);
        }
    }
}
