using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Xunit;
using ZenraRa;

namespace Backend.Tests.ZenraRaBuilders
{
    /// <summary>
    /// The ZenraRa connection-string builders of parts 043 to 200, each through its own code.
    /// </summary>
    public class ZenraRaConnectionStringBuilderTests
    {
        public static IEnumerable<object[]> Builders()
        {
            yield return new object[] { typeof(AccessConnectionStringBuilder) };
            yield return new object[] { typeof(AzureTablesConnectionStringBuilder) };
            yield return new object[] { typeof(GmailConnectionStringBuilder) };
            yield return new object[] { typeof(ReckonConnectionStringBuilder) };
            yield return new object[] { typeof(CSVConnectionStringBuilder) };
            yield return new object[] { typeof(JSONConnectionStringBuilder) };
            yield return new object[] { typeof(ExcelConnectionStringBuilder) };
            yield return new object[] { typeof(EpicorERPConnectionStringBuilder) };
            yield return new object[] { typeof(SplunkConnectionStringBuilder) };
            yield return new object[] { typeof(SQLConnectionStringBuilder) };
            yield return new object[] { typeof(SalesforceConnectionStringBuilder) };
            yield return new object[] { typeof(ExcelOnlineConnectionStringBuilder) };
            yield return new object[] { typeof(AmazonS3ConnectionStringBuilder) };
            yield return new object[] { typeof(XeroConnectionStringBuilder) };
        }

        static DbConnectionStringBuilder Create(Type type, string text = null)
        {
            try
            {
                return (DbConnectionStringBuilder)(text == null ? Activator.CreateInstance(type) : Activator.CreateInstance(type, text));
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        /// <summary>The builder's own settings: its typed properties that declare a default.</summary>
        static IEnumerable<PropertyDescriptor> Settings(Type type)
        {
            return TypeDescriptor.GetProperties(type).Cast<PropertyDescriptor>()
                .Where(p => p.ComponentType == type && !p.IsReadOnly && p.Attributes[typeof(DefaultValueAttribute)] != null);
        }

        static object OtherValue(PropertyDescriptor property, object current)
        {
            if (property.PropertyType == typeof(bool)) return !(bool)current;
            if (property.PropertyType == typeof(int)) return (int)current + 7;
            return "v;'x\"=" + property.Name;
        }

        [Theory]
        [MemberData(nameof(Builders))]
        public void BuildsConnectionStringFromPropertiesAndReadsItBack(Type type)
        {
            var builder = Create(type);
            var expected = new Dictionary<string, object>();
            foreach (var property in Settings(type))
            {
                object value = OtherValue(property, property.GetValue(builder));
                property.SetValue(builder, value);
                expected[property.Name] = value;
            }
            Assert.True(expected.Count > 10);

            var read = Create(type, builder.ConnectionString);
            foreach (var property in Settings(type))
                Assert.True(Equals(expected[property.Name], property.GetValue(read)), property.Name + ": " + property.GetValue(read));
        }

        [Theory]
        [MemberData(nameof(Builders))]
        public void KeepsTheDefaultsItsAttributesDeclare(Type type)
        {
            var builder = Create(type, "");
            foreach (var property in Settings(type))
            {
                var declared = (DefaultValueAttribute)property.Attributes[typeof(DefaultValueAttribute)];
                Assert.True(Equals(declared.Value, property.GetValue(builder)), property.Name + ": " + declared.Value + " != " + property.GetValue(builder));
            }
            Assert.Equal("", builder.ConnectionString);

            // A setting removed by its keyword goes back to the declared default too.
            foreach (var property in Settings(type))
            {
                var declared = (DefaultValueAttribute)property.Attributes[typeof(DefaultValueAttribute)];
                property.SetValue(builder, OtherValue(property, property.GetValue(builder)));
                Assert.True(builder.Remove(property.DisplayName), property.Name);
                Assert.True(Equals(declared.Value, property.GetValue(builder)), property.Name + " after Remove: " + property.GetValue(builder));
            }

            // Clear, which a new connection string runs too, keeps none of the stored settings.
            string key = Settings(type).First(p => p.PropertyType == typeof(string)).DisplayName;
            builder[key] = "x";
            builder.Clear();
            Assert.False(builder.ShouldSerialize(key), key);
        }

        [Theory]
        [InlineData(typeof(GmailConnectionStringBuilder))]
        [InlineData(typeof(AmazonS3ConnectionStringBuilder))]
        public void ReadsAQuotedValueAfterSpaces(Type type)
        {
            var property = Settings(type).First(p => p.PropertyType == typeof(string));
            var read = Create(type, property.DisplayName + "=  'a;b' ");
            Assert.Equal("a;b", property.GetValue(read));
        }

        [Theory]
        [MemberData(nameof(Builders))]
        public void RefusesAKeyItDoesNotKnow(Type type)
        {
            var builder = Create(type);
            Assert.Throws<ArgumentException>(() => builder["No Such Key"] = "1");
            Assert.Throws<ArgumentException>(() => builder["No Such Key"]);
            Assert.Throws<ArgumentException>(() => Create(type, "Other=a;No Such Key=1"));
            // A "_persist_" key reads as unset, and again.
            Assert.Null(builder["_persist_x"]);
            Assert.Null(builder["_persist_x"]);
        }

        [Theory]
        [MemberData(nameof(Builders))]
        public void ServesAPropertyGridInKeysOrderWithItsCandidateValues(Type type)
        {
            var builder = Create(type);
            var byDisplayName = Settings(type).ToDictionary(p => p.DisplayName, p => p.Name);
            var keysOrder = builder.Keys.Cast<string>().Where(byDisplayName.ContainsKey).Select(k => byDisplayName[k]).ToList();
            Assert.Equal(Settings(type).Count(), keysOrder.Count);

            var sorter = TypeDescriptor.GetConverter(builder);
            Assert.True(sorter.GetPropertiesSupported());
            var shown = sorter.GetProperties(null, builder, null).Cast<PropertyDescriptor>().Select(p => p.Name).Where(keysOrder.Contains);
            Assert.Equal(keysOrder, shown);

            foreach (var property in Settings(type))
            {
                var candidates = (CandidateValueAttribute)property.Attributes[typeof(CandidateValueAttribute)];
                if (candidates == null)
                    continue;
                var values = property.Converter.GetStandardValues(new Context(property));
                Assert.Equal(candidates.Value.Split(','), values.Cast<string>());
            }
        }

        /// <summary>What a property grid hands a converter: the property being edited.</summary>
        class Context : ITypeDescriptorContext
        {
            public Context(PropertyDescriptor property) { PropertyDescriptor = property; }
            public PropertyDescriptor PropertyDescriptor { get; }
            public IContainer Container => null;
            public object Instance => null;
            public void OnComponentChanged() { }
            public bool OnComponentChanging() => true;
            public object GetService(Type serviceType) => null;
        }
    }
}
