using System;
using System.Collections;
using System.ComponentModel;
using System.Data.Common;
using System.Linq;
using Xunit;

namespace Backend.Tests.ZenraRaBuilders
{
    /// <summary>
    /// The checks every ZenraRa connection-string builder of parts 162 to 204 goes through, run on
    /// the builder's own declared properties.
    /// </summary>
    public static class ZenraRaBuilderChecks
    {
        static PropertyDescriptor[] Declared(Type type)
        {
            return TypeDescriptor.GetProperties(type).Cast<PropertyDescriptor>()
                .Where(p => p.ComponentType == type && !p.IsReadOnly && p.Attributes[typeof(DefaultValueAttribute)] != null)
                .ToArray();
        }

        static object OtherValue(PropertyDescriptor property, object current)
        {
            if (property.PropertyType == typeof(bool)) return !(bool)current;
            if (property.PropertyType == typeof(int)) return 7;
            return "v;" + property.Name + "=x";
        }

        public static void BuildsFromPropertiesAndReadsBack(Type type)
        {
            var builder = (DbConnectionStringBuilder)Activator.CreateInstance(type);
            var properties = Declared(type);
            // Each setting is given twice: a builder takes a new value for a setting it holds.
            foreach (var property in properties)
                property.SetValue(builder, property.GetValue(builder));
            foreach (var property in properties)
                property.SetValue(builder, OtherValue(property, property.GetValue(builder)));

            var read = (DbConnectionStringBuilder)Activator.CreateInstance(type, builder.ConnectionString);
            foreach (var property in properties)
                Assert.True(Equals(property.GetValue(builder), property.GetValue(read)), property.Name + ": " + property.GetValue(read));
            Assert.True(properties.Length > 30);
        }

        public static void KeepsDeclaredDefaults(Type type)
        {
            var builder = Activator.CreateInstance(type);
            foreach (var property in Declared(type))
            {
                var declared = (DefaultValueAttribute)property.Attributes[typeof(DefaultValueAttribute)];
                Assert.True(Equals(declared.Value, property.GetValue(builder)), property.Name + ": " + declared.Value + " != " + property.GetValue(builder));
            }

            // Clear, which a new connection string runs too, keeps none of the stored settings.
            var used = (DbConnectionStringBuilder)builder;
            string key = Declared(type).First(p => p.PropertyType == typeof(string)).DisplayName;
            used[key] = "x";
            used.Clear();
            Assert.False(used.ShouldSerialize(key), key);
        }

        public static void RefusesUnknownKey(Type type)
        {
            var builder = (DbConnectionStringBuilder)Activator.CreateInstance(type);
            Assert.Throws<ArgumentException>(() => builder["No Such Key"] = "1");
            Assert.Throws<ArgumentException>(() => builder["No Such Key"]);
            // A "_persist_" key reads as unset, and again.
            Assert.Null(builder["_persist_x"]);
            Assert.Null(builder["_persist_x"]);
        }

        sealed class GridContext : ITypeDescriptorContext
        {
            public GridContext(object instance, PropertyDescriptor property) { Instance = instance; PropertyDescriptor = property; }
            public IContainer Container { get { return null; } }
            public object Instance { get; private set; }
            public PropertyDescriptor PropertyDescriptor { get; private set; }
            public void OnComponentChanged() { }
            public bool OnComponentChanging() { return true; }
            public object GetService(Type serviceType) { return null; }
        }

        /// <summary>
        /// A property grid offers each setting's CandidateValue choices through its converter.
        /// </summary>
        public static void ConverterOffersCandidateValues(Type type)
        {
            var builder = Activator.CreateInstance(type);
            int offered = 0;
            foreach (var property in Declared(type))
            {
                var candidates = property.Attributes.Cast<Attribute>().FirstOrDefault(a => a.GetType().Name == "CandidateValueAttribute");
                if (candidates == null || !property.Converter.GetType().Name.StartsWith(type.Name))
                    continue;
                var context = new GridContext(builder, property);
                Assert.True(property.Converter.GetStandardValuesSupported(context));
                string value = (string)candidates.GetType().GetProperty("Value").GetValue(candidates);
                Assert.Equal(value.Split(','), property.Converter.GetStandardValues(context).Cast<string>().ToArray());
                offered++;
            }
            Assert.True(offered > 0);
        }

        public static void GridListsPropertiesInKeysOrder(Type type)
        {
            var builder = (DbConnectionStringBuilder)Activator.CreateInstance(type);
            var names = TypeDescriptor.GetConverter(builder).GetProperties(null, builder, null)
                .Cast<PropertyDescriptor>().Select(p => p.DisplayName).ToList();
            var keys = builder.Keys.Cast<string>().Where(names.Contains).ToList();
            Assert.True(keys.Count > 30);
            Assert.Equal(keys, names.Where(keys.Contains).ToList());
        }
    }
}
