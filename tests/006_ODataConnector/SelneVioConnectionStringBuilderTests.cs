using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.Linq;
using System.Reflection;
using Xunit;

namespace Backend.Tests.SelneVioBuilders
{
    /// <summary>
    /// The SelneVio.* connection-string builders and the MongoDB builder
    /// of 222_mivavik170B, which all take the same path through their own code.
    /// </summary>
    public class SelneVioConnectionStringBuilderTests
    {
        public static IEnumerable<object[]> Builders()
        {
            yield return new object[] { typeof(SelneVio.DynamicsNAV.DynamicsNAVConnectionStringBuilder) };
            yield return new object[] { typeof(SelneVio.Elasticsearch.ElasticsearchConnectionStringBuilder) };
            yield return new object[] { typeof(SelneVio.Email.EmailConnectionStringBuilder) };
            yield return new object[] { typeof(SelneVio.ExactOnline.ExactOnlineConnectionStringBuilder) };
            yield return new object[] { typeof(SelneVio.GoogleAnalytics.GoogleAnalyticsConnectionStringBuilder) };
            yield return new object[] { typeof(SelneVio.Intacct.IntacctConnectionStringBuilder) };
            yield return new object[] { typeof(SelneVio.Salesforce.SalesforceConnectionStringBuilder) };
            yield return new object[] { typeof(SelneVio.SAP.SAPConnectionStringBuilder) };
            yield return new object[] { typeof(SelneVio.Xero.XeroConnectionStringBuilder) };
            yield return new object[] { typeof(SelneVio.DynamicsCRM.DynamicsCRMConnectionStringBuilder) };
            yield return new object[] { typeof(SelneVio.NetSuite.NetSuiteConnectionStringBuilder) };
            yield return new object[] { typeof(System.Data.CData.MongoDB.MongoDBConnectionStringBuilder) };
        }

        public static IEnumerable<object[]> SelneVioBuilders()
        {
            return Builders().Where(b => ((Type)b[0]).Namespace.StartsWith("SelneVio."));
        }

        [Theory]
        [MemberData(nameof(Builders))]
        public void BuildsConnectionStringFromPropertiesAndReadsItBack(Type type)
        {
            var builder = (DbConnectionStringBuilder)Activator.CreateInstance(type);
            var expected = new Dictionary<string, object>();
            foreach (PropertyDescriptor property in Declared(type))
            {
                // Every setting gets a value other than its default; strings carry ; = and quotes.
                object value = property.PropertyType == typeof(bool) ? (object)!(bool)Default(property) : property.Name + ";x='y'";
                property.SetValue(builder, value);
                expected[property.Name] = value;
            }
            var read = (DbConnectionStringBuilder)Activator.CreateInstance(type, ConnectionString(builder));
            foreach (PropertyDescriptor property in Declared(type))
            {
                // Read back through the property and through the indexer under its spaced name.
                Assert.True(Equals(expected[property.Name], property.GetValue(read)), property.Name + ": " + expected[property.Name] + " != " + property.GetValue(read));
                Assert.True(Equals(expected[property.Name], read[property.DisplayName]), property.DisplayName + ": " + read[property.DisplayName]);
            }
        }

        [Theory]
        [MemberData(nameof(Builders))]
        public void KeepsTheDefaultsItsAttributesDeclare(Type type)
        {
            var builder = (DbConnectionStringBuilder)Activator.CreateInstance(type);
            var emptied = (DbConnectionStringBuilder)Activator.CreateInstance(type);
            TypeDescriptor.GetProperties(type)["Offline"].SetValue(emptied, true);
            emptied.Clear();
            Assert.False(emptied.ShouldSerialize("Offline"));
            // A string that names one setting leaves all the others at their defaults.
            var parsed = (DbConnectionStringBuilder)Activator.CreateInstance(type, "Firewall Type=SOCKS5");
            Assert.Equal("SOCKS5", parsed["firewalltype"]);
            int checkedCount = 0;
            foreach (PropertyDescriptor property in Declared(type))
            {
                Assert.True(Equals(Default(property), property.GetValue(builder)), property.Name + ": " + Default(property) + " != " + property.GetValue(builder));
                Assert.Equal(Default(property), property.GetValue(emptied));
                if (property.Name != "FirewallType")
                    Assert.Equal(Default(property), property.GetValue(parsed));

                // A setting removed by its name goes back to its default.
                string key = property.DisplayName;
                builder[key] = property.PropertyType == typeof(bool) ? (object)!(bool)Default(property) : "changed";
                Assert.True(builder.Remove(key), key);
                Assert.True(Equals(Default(property), property.GetValue(builder)), "after Remove: " + property.Name + ": " + Default(property) + " != " + property.GetValue(builder));
                checkedCount++;
            }
            Assert.True(checkedCount > 30);
        }

        [Theory]
        [MemberData(nameof(Builders))]
        public void RefusesAKeyItDoesNotKnow(Type type)
        {
            var builder = (DbConnectionStringBuilder)Activator.CreateInstance(type);
            Assert.Throws<ArgumentException>(() => builder["No Such Key"] = "1");
            Assert.Throws<ArgumentException>(() => builder["No Such Key"]);
            var error = Assert.Throws<TargetInvocationException>(() => Activator.CreateInstance(type, "Offline=true;No Such Key=1"));
            Assert.IsType<ArgumentException>(error.InnerException);

            // A name on the provider's undocumented list is taken and kept aside instead.
            var read = (DbConnectionStringBuilder)Activator.CreateInstance(type, "Offline=true;Cache Command Timeout=10");
            var undocumented = (Dictionary<string, string>)type.GetProperty("UndocumentedProperties", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(read);
            Assert.Equal("10", undocumented["cachecommandtimeout"]);
            // Through the indexer too, in any case, and set again it takes the later value.
            read["CacheCommandTimeout"] = "20";
            read["Cache Command Timeout"] = "30";
            Assert.Equal("30", undocumented["cachecommandtimeout"]);
        }

        [Theory]
        [MemberData(nameof(SelneVioBuilders))]
        public void ConverterOffersTheCandidateValues(Type type)
        {
            PropertyDescriptor firewallType = TypeDescriptor.GetProperties(type)["FirewallType"];
            TypeConverter converter = firewallType.Converter;
            Assert.Equal(type.Name + "Converter", converter.GetType().Name);

            var context = new Context(firewallType);
            Assert.True(converter.GetStandardValuesSupported(context));
            Assert.Equal(new object[] { "NONE", "TUNNEL", "SOCKS4", "SOCKS5" }, converter.GetStandardValues(context).Cast<object>());
            Assert.Equal("SOCKS4", converter.ConvertFrom(context, null, "SOCKS4"));
        }

        [Theory]
        [MemberData(nameof(SelneVioBuilders))]
        public void PropertySorterPutsTheDefaultPropertyFirstAndGroupsByCategory(Type type)
        {
            object builder = Activator.CreateInstance(type);
            TypeConverter sorter = TypeDescriptor.GetConverter(builder);
            Assert.Equal(type.Name + "PropertySorter", sorter.GetType().Name);
            Assert.True(sorter.GetPropertiesSupported(null));

            PropertyDescriptorCollection props = sorter.GetProperties(new Context(null), builder, new Attribute[] { BrowsableAttribute.Yes });
            string main = ((DefaultPropertyAttribute)TypeDescriptor.GetAttributes(type)[typeof(DefaultPropertyAttribute)]).Name;
            Assert.Equal(main, props[0].Name);
            // The firewall settings stand together, in name order.
            string[] names = props.Cast<PropertyDescriptor>().Select(p => p.Name).ToArray();
            int first = Array.IndexOf(names, "FirewallPassword");
            Assert.Equal(new[] { "FirewallPassword", "FirewallPort", "FirewallServer", "FirewallType", "FirewallUser" }, names.Skip(first).Take(5));
        }

        [Fact]
        public void MongoDBConverterOffersBooleansAndCandidateValues()
        {
            PropertyDescriptorCollection props = TypeDescriptor.GetProperties(typeof(System.Data.CData.MongoDB.MongoDBConnectionStringBuilder));
            PropertyDescriptor authMechanism = props["AuthMechanism"];
            TypeConverter converter = authMechanism.Converter;
            Assert.IsType<System.Data.CData.MongoDB.MongoDBConnectionStringBuilderConverter>(converter);

            Assert.Equal(new object[] { "MONGODB-CR", "SCRAM-SHA-1", "PLAIN", "NONE" }, converter.GetStandardValues(new Context(authMechanism)).Cast<object>());
            Assert.False(converter.GetStandardValuesExclusive(new Context(authMechanism)));
            Assert.Equal(new object[] { true, false }, converter.GetStandardValues(new Context(props["Offline"])).Cast<object>());

            // The builder's own sorter takes a whole connection string typed into the grid.
            Assert.True(TypeDescriptor.GetConverter(new System.Data.CData.MongoDB.MongoDBConnectionStringBuilder()).CanConvertFrom(typeof(string)));
        }

        private static string ConnectionString(DbConnectionStringBuilder builder)
        {
            PropertyInfo own = builder.GetType().GetProperty("ConnectionString", BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            return (string)(own ?? typeof(DbConnectionStringBuilder).GetProperty("ConnectionString")).GetValue(builder);
        }

        /// <summary>
        /// The builder's own settings that declare a default.
        /// </summary>
        private static IEnumerable<PropertyDescriptor> Declared(Type type)
        {
            return TypeDescriptor.GetProperties(type).Cast<PropertyDescriptor>()
                .Where(p => p.ComponentType == type && p.Attributes[typeof(DefaultValueAttribute)] != null);
        }

        private static object Default(PropertyDescriptor property)
        {
            return ((DefaultValueAttribute)property.Attributes[typeof(DefaultValueAttribute)]).Value;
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
