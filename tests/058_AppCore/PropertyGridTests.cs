using System;
using System.ComponentModel;
using System.Linq;
using Xunit;

namespace Backend.Tests.AppBuilders
{
    /// <summary>
    /// What these builders hand a property grid: their settings in the order of
    /// their keyword list, and the choices their value-list attributes name.
    /// </summary>
    public class PropertyGridTests
    {
        [Fact]
        public void SorterOrdersTheGridByTheBuildersKeywordList()
        {
            var builder = new App.Core.ActiveDirectoryConnectionStringBuilder();
            TypeConverter sorter = TypeDescriptor.GetConverter(builder);
            Assert.IsType<App.ConnectionStringBuilderConverter>(sorter);
            Assert.True(sorter.GetPropertiesSupported(null));

            PropertyDescriptorCollection props = sorter.GetProperties(new Context(null), builder, new Attribute[] { BrowsableAttribute.Yes });
            // Keys lists display names: "Maximum Column Size" (MaxColumnSize) comes before
            // "Max Log File Size", and "Readonly" is the ReadOnly property.
            string[] names = props.Cast<PropertyDescriptor>().Select(p => p.Name).ToArray();
            Assert.Equal(new[] { "AuthMechanism", "AutoCache", "BaseDn", "CacheConnection" }, names.Take(4));
            Assert.True(Array.IndexOf(names, "MaxColumnSize") < Array.IndexOf(names, "MaxLogFileSize"));
            Assert.Equal(Array.IndexOf(names, "ReadOnly") + 2, Array.IndexOf(names, "Scope"));
        }

        [Theory]
        [InlineData(typeof(App.Core.ActiveDirectoryConnectionStringBuilder), "Scope", "WHOLESUBTREE,SINGLELEVEL,BASEOBJECT")]
        [InlineData(typeof(App.Records.MongoDbConnectionStringBuilder), "AuthMechanism", "MONGODB-CR,SCRAM-SHA-1,PLAIN,NONE")]
        [InlineData(typeof(cos160I.MsProjectConnectionStringBuilder), "FirewallType", "NONE,TUNNEL,SOCKS4,SOCKS5")]
        public void ConverterOffersTheValuesTheAttributeNames(Type type, string propertyName, string values)
        {
            PropertyDescriptor property = TypeDescriptor.GetProperties(type)[propertyName];
            TypeConverter converter = property.Converter;
            Assert.IsAssignableFrom<App.ValueListConverter>(converter);

            var context = new Context(property);
            Assert.True(converter.GetStandardValuesSupported(context));
            Assert.Equal(values.Split(','), converter.GetStandardValues(context).Cast<string>());
            Assert.Equal("NONE", converter.ConvertFrom(context, null, "NONE"));
        }

        /// <summary>
        /// The descriptor context a property grid hands to converters, without the grid.
        /// </summary>
        private sealed class Context : ITypeDescriptorContext
        {
            private readonly PropertyDescriptor property;

            public Context(PropertyDescriptor property)
            {
                this.property = property;
            }

            public IContainer Container { get { return null; } }
            public object Instance { get { return null; } }
            public PropertyDescriptor PropertyDescriptor { get { return property; } }
            public object GetService(Type serviceType) { return null; }
            public void OnComponentChanged() { }
            public bool OnComponentChanging() { return true; }
        }
    }
}
