using System;
using System.ComponentModel;
using Xunit;
using ZenraRa;

namespace Backend.Tests.XmlDataProvider
{
    public class XMLConnectionStringBuilderTests
    {
        [Fact]
        public void BuildsConnectionStringFromPropertiesAndReadsItBack()
        {
            var builder = new XMLConnectionStringBuilder();
            builder.URI = @"C:\data\people;old.xml";
            builder.DataModel = "Relational";
            builder.FlattenObjects = false;
            builder.FlattenRowLimit = 42;

            string text = builder.ConnectionString;
            Assert.Contains("data model=Relational", text);

            var read = new XMLConnectionStringBuilder(text);
            Assert.Equal(@"C:\data\people;old.xml", read.URI);
            Assert.Equal("Relational", read.DataModel);
            Assert.False(read.FlattenObjects);
            Assert.Equal(42, read.FlattenRowLimit);
            Assert.Equal("Relational", read["DataModel"]);
        }

        [Fact]
        public void KeepsTheDefaultsItsAttributesDeclare()
        {
            var builder = new XMLConnectionStringBuilder();
            int checkedCount = 0;
            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(typeof(XMLConnectionStringBuilder)))
            {
                var declared = (DefaultValueAttribute)property.Attributes[typeof(DefaultValueAttribute)];
                if (declared == null || property.ComponentType != typeof(XMLConnectionStringBuilder))
                    continue;
                Assert.True(Equals(declared.Value, property.GetValue(builder)), property.Name + ": " + declared.Value + " != " + property.GetValue(builder));
                checkedCount++;
            }
            Assert.True(checkedCount > 100);
        }

        [Fact]
        public void RefusesAKeyItDoesNotKnow()
        {
            var builder = new XMLConnectionStringBuilder();
            Assert.Throws<ArgumentException>(() => builder["No Such Key"] = "1");
            Assert.Throws<ArgumentException>(() => builder["No Such Key"]);
            Assert.Throws<ArgumentException>(() => new XMLConnectionStringBuilder("URI=a.xml;No Such Key=1"));
        }
    }
}
