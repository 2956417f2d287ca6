using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.Linq;
using Xunit;

namespace Backend.Tests.Obrelio094
{
    /// <summary>
    /// The TorreDex builders in the build (Facebook, JSON, OData, GoogleApps, OFX, Marketo), each through its own code.
    /// </summary>
    public class TorreDexConnectionStringBuildersTests
    {
        public static IEnumerable<object[]> Builders()
        {
            yield return new object[] { typeof(TorreDex.FacebookConnectionStringBuilder) };
            yield return new object[] { typeof(TorreDex.JSONConnectionStringBuilder) };
            yield return new object[] { typeof(TorreDex.ODataConnectionStringBuilder) };
            yield return new object[] { typeof(TorreDex.GoogleAppsConnectionStringBuilder) };
            yield return new object[] { typeof(TorreDex.OFXConnectionStringBuilder) };
            yield return new object[] { typeof(TorreDex.MarketoConnectionStringBuilder) };
        }

        private static DbConnectionStringBuilder Create(Type type, string text)
        {
            try
            {
                return (DbConnectionStringBuilder)Activator.CreateInstance(type, text);
            }
            catch (System.Reflection.TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        private static object Get(DbConnectionStringBuilder builder, string property)
        {
            return builder.GetType().GetProperty(property).GetValue(builder, null);
        }

        [Theory]
        [MemberData(nameof(Builders))]
        public void BuildsConnectionStringFromPropertiesAndReadsItBack(Type type)
        {
            var builder = Create(type, "");
            builder.GetType().GetProperty("FirewallServer").SetValue(builder, "fw;host", null);
            builder.GetType().GetProperty("Offline").SetValue(builder, true, null);

            var plain = new DbConnectionStringBuilder { ConnectionString = builder.ConnectionString };
            Assert.Equal("fw;host", plain["Firewall Server"]);
            Assert.Equal("True", plain["Offline"]);

            var read = Create(type, builder.ConnectionString + ";Firewall Type=TUNNEL;Timeout=30");
            Assert.Equal("fw;host", Get(read, "FirewallServer"));
            Assert.Equal(true, Get(read, "Offline"));
            Assert.Equal("TUNNEL", Get(read, "FirewallType"));
            Assert.Equal("30", Get(read, "Timeout"));
        }

        [Theory]
        [MemberData(nameof(Builders))]
        public void KeepsTheDefaultsItsAttributesDeclare(Type type)
        {
            var builder = Create(type, "Timeout=5");
            builder.Remove("Timeout");
            // A new connection string leaves nothing of the one before.
            var reused = Create(type, "Firewall Server=fw");
            reused.GetType().GetProperty("ConnectionString").SetValue(reused, "Timeout=5", null);
            Assert.False(reused.ShouldSerialize("Firewall Server"));
            int checkedCount = 0;
            foreach (var property in type.GetProperties().Where(p => p.DeclaringType == type))
            {
                var declared = (DefaultValueAttribute)Attribute.GetCustomAttribute(property, typeof(DefaultValueAttribute));
                if (declared == null)
                    continue;
                Assert.True(Equals(declared.Value, property.GetValue(builder, null)), property.Name + ": " + declared.Value + " != " + property.GetValue(builder, null));
                checkedCount++;
            }
            Assert.True(checkedCount > 30);
        }

        [Theory]
        [MemberData(nameof(Builders))]
        public void RefusesAKeyItDoesNotKnowButKeepsAnUndocumentedOne(Type type)
        {
            var ex = Assert.Throws<ArgumentException>(() => Create(type, "Offline=true;NoSuchSetting=1"));
            Assert.Contains("NoSuchSetting", ex.Message, StringComparison.OrdinalIgnoreCase);

            // "Max Log Size" is on each builder's built-in list of undocumented names.
            var builder = Create(type, "");
            builder["maxlogsize"] = "10";
            builder["Max Log Size"] = "20";
            Assert.DoesNotContain("maxlogsize", builder.ConnectionString, StringComparison.OrdinalIgnoreCase);
        }

        private sealed class GridContext : ITypeDescriptorContext
        {
            public GridContext(PropertyDescriptor property) { PropertyDescriptor = property; }
            public IContainer Container { get { return null; } }
            public object Instance { get { return null; } }
            public PropertyDescriptor PropertyDescriptor { get; private set; }
            public bool OnComponentChanging() { return true; }
            public void OnComponentChanged() { }
            public object GetService(Type serviceType) { return null; }
        }

        [Theory]
        [MemberData(nameof(Builders))]
        public void ServesAPropertyGridItsChoicesAndOrder(Type type)
        {
            var builder = Create(type, "");
            PropertyDescriptor firewallType = TypeDescriptor.GetProperties(type)["FirewallType"];
            var choices = firewallType.Converter.GetStandardValues(new GridContext(firewallType)).Cast<string>().ToArray();
            Assert.Equal(new[] { "NONE", "TUNNEL", "SOCKS4", "SOCKS5" }, choices);

            // The sorter lists every setting, grouped by category in order (no category counts as "Misc").
            TypeConverter sorter = TypeDescriptor.GetConverter(type);
            var sorted = sorter.GetProperties(new GridContext(null), builder, null).Cast<PropertyDescriptor>()
                .Where(p => p.ComponentType == type && p.Attributes[typeof(DisplayNameAttribute)] != DisplayNameAttribute.Default).ToArray();
            Assert.Equal(Builder.Settings(type), sorted.Length);
            string[] categories = sorted.Select(p => string.IsNullOrEmpty(p.Category) ? "Misc" : p.Category).ToArray();
            Assert.Equal(categories.OrderBy(c => c, StringComparer.OrdinalIgnoreCase), categories);
            Assert.Equal("FirewallPassword", sorted.First(p => p.Category == "Firewall").Name);
        }

        private static class Builder
        {
            public static int Settings(Type type)
            {
                return type.GetProperties().Count(p => p.DeclaringType == type && Attribute.IsDefined(p, typeof(DisplayNameAttribute)));
            }
        }
    }
}
