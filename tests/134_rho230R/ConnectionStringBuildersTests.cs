using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Xunit;

namespace Backend.Tests.Builders134to158
{
    /// <summary>
    /// The ZenraRa and TorreDex connection-string builders of parts 134 to 158, each through its
    /// own properties, connection string and indexer.
    /// </summary>
    public class ConnectionStringBuildersTests
    {
        public static IEnumerable<object[]> Builders()
        {
            yield return new object[] { typeof(TorreDex.NetSuiteConnectionStringBuilder) };
            yield return new object[] { typeof(TorreDex.ExcelServicesConnectionStringBuilder) };
            yield return new object[] { typeof(ZenraRa.GaltaLorConnectionStringBuilder) };
            yield return new object[] { typeof(ZenraRa.NetSuiteConnectionStringBuilder) };
            yield return new object[] { typeof(ZenraRa.ServiceNowConnectionStringBuilder) };
            yield return new object[] { typeof(ZenraRa.ExcelServicesConnectionStringBuilder) };
            yield return new object[] { typeof(ZenraRa.ApacheHBaseConnectionStringBuilder) };
            yield return new object[] { typeof(ZenraRa.DynamicsGPConnectionStringBuilder) };
            yield return new object[] { typeof(ZenraRa.JIRAConnectionStringBuilder) };
            yield return new object[] { typeof(ZenraRa.ApacheHiveConnectionStringBuilder) };
            yield return new object[] { typeof(ZenraRa.SparkSQLConnectionStringBuilder) };
            yield return new object[] { typeof(ZenraRa.DatabricksConnectionStringBuilder) };
            yield return new object[] { typeof(ZenraRa.RESTConnectionStringBuilder) };
            yield return new object[] { typeof(ZenraRa.AzureADConnectionStringBuilder) };
            yield return new object[] { typeof(ZenraRa.WorkdayConnectionStringBuilder) };
            yield return new object[] { typeof(ZenraRa.MySQLConnectionStringBuilder) };
            yield return new object[] { typeof(ZenraRa.SAPERPConnectionStringBuilder) };
            yield return new object[] { typeof(ZenraRa.ActiveDirectoryConnectionStringBuilder) };
        }

        private static DbConnectionStringBuilder New(Type type, string text)
        {
            try
            {
                return (DbConnectionStringBuilder)Activator.CreateInstance(type, text);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        /// <summary>The builder's own settings: its properties that declare a default.</summary>
        private static IEnumerable<PropertyDescriptor> Settings(Type type)
        {
            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(type))
            {
                if (property.ComponentType == type && !property.IsReadOnly && property.Attributes[typeof(DefaultValueAttribute)] != null)
                    yield return property;
            }
        }

        private static object Other(PropertyDescriptor property, object current)
        {
            if (property.PropertyType == typeof(bool)) return !(bool)current;
            if (property.PropertyType == typeof(int)) return (int)current + 7;
            return "v;'" + property.Name;
        }

        [Theory]
        [MemberData(nameof(Builders))]
        public void BuildsAConnectionStringFromItsPropertiesAndReadsItBack(Type type)
        {
            var builder = New(type, "");
            var set = new Dictionary<string, object>();
            foreach (PropertyDescriptor property in Settings(type))
            {
                object value = Other(property, property.GetValue(builder));
                property.SetValue(builder, value);
                set[property.Name] = value;
            }
            Assert.True(set.Count > 20);

            string text = (string)type.GetProperty("ConnectionString", typeof(string)).GetValue(builder);
            var read = New(type, text);
            foreach (PropertyDescriptor property in Settings(type))
                Assert.True(Equals(set[property.Name], property.GetValue(read)), property.Name + ": " + set[property.Name] + " != " + property.GetValue(read));
        }

        [Theory]
        [MemberData(nameof(Builders))]
        public void KeepsTheDefaultsItsAttributesDeclare(Type type)
        {
            var builder = New(type, "");
            foreach (PropertyDescriptor property in Settings(type))
            {
                object declared = ((DefaultValueAttribute)property.Attributes[typeof(DefaultValueAttribute)]).Value;
                Assert.True(Equals(declared, property.GetValue(builder)), property.Name + ": " + declared + " != " + property.GetValue(builder));
            }

            // Clear, which a new connection string runs too, keeps none of the stored settings.
            string key = Settings(type).First(p => p.PropertyType == typeof(string)).DisplayName;
            builder[key] = "x";
            builder.Clear();
            Assert.False(builder.ShouldSerialize(key), key);

            // A builder with a property manager removes a name without spaces too.
            if (type.GetProperty("PropertyManagerInternal", BindingFlags.Instance | BindingFlags.NonPublic) == null)
                return;
            builder[key] = "x";
            Assert.True(builder.Remove(key.Replace(" ", "")), key);
            Assert.False(builder.ShouldSerialize(key), key);
        }

        [Theory]
        [MemberData(nameof(Builders))]
        public void RefusesAKeyItDoesNotKnow(Type type)
        {
            var builder = New(type, "");
            Assert.Throws<ArgumentException>(() => builder["No Such Key"] = "1");
            Assert.Throws<ArgumentException>(() => builder["No Such Key"]);
            Assert.Throws<ArgumentException>(() => New(type, "No Such Key=1"));
            // A name on the undocumented list is taken in any case, and again.
            builder["Cache Command Timeout"] = "10";
            builder["cachecommandtimeout"] = "20";
            // A "_persist_" name reads as unset, and again, and as set from a connection string,
            // where the builder takes one; there a removed undocumented name is no longer written
            // out.
            if (type.Namespace != "ZenraRa")
                return;
            Assert.Null(builder["_persist_x"] ?? builder["_persist_x"]);
            Assert.Equal("1", New(type, "_persist_x=1")["_persist_x"]);
            Assert.True(builder.Remove("Cache Command Timeout"));
            Assert.DoesNotContain("cachecommandtimeout", (string)type.GetProperty("ConnectionString", typeof(string)).GetValue(builder));
        }

        [Theory]
        [MemberData(nameof(Builders))]
        public void ConverterOffersTheCandidateValues(Type type)
        {
            int checkedCount = 0;
            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(type))
            {
                Attribute candidates = property.Attributes[typeof(ZenraRa.CandidateValueAttribute)] ?? property.Attributes[typeof(TorreDex.CandidateValueAttribute)];
                if (candidates == null || property.ComponentType != type || property.Converter.GetType().Name != type.Name + "Converter")
                    continue;
                string listed = (string)candidates.GetType().GetProperty("Value").GetValue(candidates);
                var context = new Context(property);
                Assert.True(property.Converter.GetStandardValuesSupported(context));
                Assert.Equal(listed.Split(','), property.Converter.GetStandardValues(context).Cast<string>());
                checkedCount++;
            }
            Assert.True(checkedCount > 0);
        }

        [Theory]
        [MemberData(nameof(Builders))]
        public void PropertySorterPutsTheDefaultPropertyThenTheBrowsableOnesFirst(Type type)
        {
            var builder = New(type, "");
            TypeConverter sorter = TypeDescriptor.GetConverter(builder);
            Assert.Equal(type.Name + "PropertySorter", sorter.GetType().Name);
            Assert.True(sorter.GetPropertiesSupported(null));

            PropertyDescriptorCollection props = sorter.GetProperties(new Context(null), builder, new Attribute[] { BrowsableAttribute.Yes });
            var defaultProperty = (DefaultPropertyAttribute)TypeDescriptor.GetAttributes(type)[typeof(DefaultPropertyAttribute)];
            Assert.Equal(defaultProperty.Name, props[0].Name);
            var marked = props.Cast<PropertyDescriptor>().Skip(1)
                .TakeWhile(p => p.Attributes[typeof(ZenraRa.MyBrowsableAttribute)] != null || p.Attributes[typeof(TorreDex.MyBrowsableAttribute)] != null).Count();
            var all = props.Cast<PropertyDescriptor>().Count(p => p.Name != defaultProperty.Name && (p.Attributes[typeof(ZenraRa.MyBrowsableAttribute)] != null || p.Attributes[typeof(TorreDex.MyBrowsableAttribute)] != null));
            Assert.True(all > 0);
            Assert.Equal(all, marked);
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
