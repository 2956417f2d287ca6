using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Xunit;

namespace Backend.Tests.AppBuilders
{
    /// <summary>
    /// The connection-string builders that share one path: each is driven
    /// only through its own keywords (Keys), properties and constructors.
    /// </summary>
    public class ConnectionStringBuildersTests
    {
        public static IEnumerable<object[]> Builders()
        {
            yield return new object[] { typeof(App.Core.ActiveDirectoryConnectionStringBuilder) };
            yield return new object[] { typeof(App.Faults.DynamoDbConnectionStringBuilder) };
            yield return new object[] { typeof(App.Connector.Data.ProviderConnectionStringBuilder) };
            yield return new object[] { typeof(NetSuiteConnector.NetSuiteConnectionStringBuilder) };
            yield return new object[] { typeof(Interop.SalesforceConnectionStringBuilder) };
            yield return new object[] { typeof(App.Records.SapConnectionStringBuilder) };
            yield return new object[] { typeof(CertificateSelector.WsSqlConnectionStringBuilder) };
            yield return new object[] { typeof(cos160I.MsProjectConnectionStringBuilder) };
            yield return new object[] { typeof(App.Records.MongoDbConnectionStringBuilder) };
            yield return new object[] { typeof(Records.FreshBooksConnectionStringBuilder) };
            yield return new object[] { typeof(App.Results.HubSpotConnectionStringBuilder) };
            yield return new object[] { typeof(CertificateSelector.PowerShellConnectionStringBuilder) };
            yield return new object[] { typeof(App.Reporting.FeedConnectionStringBuilder) };
            yield return new object[] { typeof(App.Web.ProviderConnectionStringBuilder) };
            yield return new object[] { typeof(App.Records.SugarCrmConnectionStringBuilder) };
            yield return new object[] { typeof(App.Labels.CrmConnectionStringBuilder) };
        }

        private static DbConnectionStringBuilder Create(Type type, string text)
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

        private static PropertyDescriptor PropertyOf(Type type, string keyword)
        {
            PropertyDescriptor found = TypeDescriptor.GetProperties(type).Cast<PropertyDescriptor>()
                .FirstOrDefault(p => p.DisplayName == keyword && p.ComponentType == type);
            Assert.True(found != null, type.Name + ": no property shows keyword " + keyword);
            return found;
        }

        [Theory]
        [MemberData(nameof(Builders))]
        public void KeepsTheDefaultsItsAttributesDeclare(Type type)
        {
            DbConnectionStringBuilder builder = Create(type, "");
            int checkedCount = 0;
            foreach (string keyword in builder.Keys)
            {
                PropertyDescriptor property = PropertyOf(type, keyword);
                var declared = (DefaultValueAttribute)property.Attributes[typeof(DefaultValueAttribute)];
                Assert.True(declared != null, keyword);
                Assert.True(Equals(declared.Value, property.GetValue(builder)), type.Name + " " + keyword + ": " + declared.Value + " != " + property.GetValue(builder));
                checkedCount++;
            }
            Assert.True(checkedCount > 10);

            // Clear, which a new connection string runs too, keeps none of the stored settings.
            string key = builder.Keys.Cast<string>().First(k => PropertyOf(type, k).PropertyType == typeof(string));
            builder[key] = "x";
            builder.Clear();
            Assert.False(builder.ShouldSerialize(key), key);
        }

        [Theory]
        [MemberData(nameof(Builders))]
        public void BuildsTheStringFromItsPropertiesAndReadsItBack(Type type)
        {
            DbConnectionStringBuilder builder = Create(type, "");
            var expected = new Dictionary<string, object>();
            foreach (string keyword in builder.Keys)
            {
                PropertyDescriptor property = PropertyOf(type, keyword);
                object value;
                if (property.PropertyType == typeof(bool))
                    value = !(bool)property.GetValue(builder);
                else if (property.PropertyType == typeof(string))
                    value = keyword + "; 'x'=1";
                else
                    continue;
                property.SetValue(builder, value);
                expected[keyword] = value;
            }
            Assert.True(expected.Count > 10);

            DbConnectionStringBuilder read = Create(type, builder.ConnectionString);
            foreach (KeyValuePair<string, object> pair in expected)
            {
                Assert.Equal(pair.Value, PropertyOf(type, pair.Key).GetValue(read));
                // The string holds every value as text; keywords are matched in any case.
                Assert.Equal(Convert.ToString(pair.Value), read[pair.Key.ToUpperInvariant()]);
            }
        }

        [Theory]
        [MemberData(nameof(Builders))]
        public void RefusesAKeywordItDoesNotKnow(Type type)
        {
            DbConnectionStringBuilder builder = Create(type, "");
            Assert.Throws<ArgumentException>(() => builder["No Such Key"] = "1");
            Assert.Throws<ArgumentException>(() => builder["No Such Key"]);
            Assert.Throws<ArgumentException>(() => Create(type, "Offline=true;No Such Key=1"));

            // A name from the provider's undocumented list is taken, but kept out of the string.
            DbConnectionStringBuilder read = Create(type, "Offline=true;Culture=de-DE");
            Assert.DoesNotContain("Culture", read.ConnectionString);
        }
    }
}
