using System;
using System.ComponentModel;
using System.Linq;
using SelneVio.PowerShell;
using Xunit;

namespace Backend.Tests.Elremex028
{
    public class PowerShellConnectionStringBuilderTests
    {
        [Fact]
        public void BuildsConnectionStringFromPropertiesAndReadsItBack()
        {
            var builder = new PowerShellConnectionStringBuilder();
            builder.Host = "server1";
            builder.Password = "p;w";
            builder.ASPNetImpersonation = true;
            builder.FirewallType = "SOCKS5";

            string text = builder.ConnectionString;
            var parsed = new System.Data.Common.DbConnectionStringBuilder { ConnectionString = text };
            Assert.Equal("server1", parsed["Host"]);
            Assert.Equal("True", parsed["ASP Net Impersonation"]);

            var read = new PowerShellConnectionStringBuilder(text);
            Assert.Equal("server1", read.Host);
            Assert.Equal("p;w", read.Password);
            Assert.True(read.ASPNetImpersonation);
            Assert.Equal("SOCKS5", read["firewall type"]);
            // A setting the string does not name keeps its default.
            Assert.Equal("22", read.Port);
        }

        [Fact]
        public void KeepsTheDefaultsItsAttributesDeclare()
        {
            var builder = new PowerShellConnectionStringBuilder();
            int checkedCount = 0;
            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(typeof(PowerShellConnectionStringBuilder)))
            {
                var declared = (DefaultValueAttribute)property.Attributes[typeof(DefaultValueAttribute)];
                if (declared == null || property.ComponentType != typeof(PowerShellConnectionStringBuilder))
                    continue;
                Assert.True(Equals(declared.Value, property.GetValue(builder)), property.Name + ": " + declared.Value + " != " + property.GetValue(builder));
                checkedCount++;
            }
            Assert.Equal(35, checkedCount);
            Assert.Equal("Offline=False", builder.ConnectionString);
        }

        [Fact]
        public void RefusesAKeyItDoesNotKnow()
        {
            var builder = new PowerShellConnectionStringBuilder();
            Assert.Throws<ArgumentException>(() => builder["No Such Key"] = "1");
            Assert.Throws<ArgumentException>(() => builder["No Such Key"]);
            Assert.Throws<ArgumentException>(() => new PowerShellConnectionStringBuilder("Host=a;No Such Key=1"));

            // A name from the provider's undocumented list is kept aside instead.
            var read = new PowerShellConnectionStringBuilder("Host=a;Max Log Size=10");
            Assert.Equal("10", read.UndocumentedProperties["maxlogsize"]);
        }

        [Fact]
        public void PropertySorterOrdersTheGridByItsList()
        {
            var builder = new PowerShellConnectionStringBuilder();
            TypeConverter sorter = TypeDescriptor.GetConverter(builder);
            Assert.IsType<PowerShellConnectionStringBuilderPropertySorter>(sorter);
            Assert.True(sorter.GetPropertiesSupported(null));

            PropertyDescriptorCollection props = sorter.GetProperties(new Context(null), builder, new Attribute[] { BrowsableAttribute.Yes });
            Assert.Equal(new[] { "ASPNetImpersonation", "User", "Password", "Host", "Port" },
                new[] { props[0].Name, props[1].Name, props[2].Name, props[3].Name, props[4].Name });
        }

        [Fact]
        public void ConverterOffersTheCandidateValues()
        {
            PropertyDescriptor firewallType = TypeDescriptor.GetProperties(typeof(PowerShellConnectionStringBuilder))["FirewallType"];
            TypeConverter converter = firewallType.Converter;
            Assert.IsType<PowerShellConnectionStringBuilderConverter>(converter);

            var context = new Context(firewallType);
            Assert.True(converter.GetStandardValuesSupported(context));
            Assert.Equal(new object[] { "None", "Tunnel", "SOCKS4", "SOCKS5" }, converter.GetStandardValues(context).Cast<object>());
            Assert.Equal("SOCKS4", converter.ConvertFrom(context, null, "SOCKS4"));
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
