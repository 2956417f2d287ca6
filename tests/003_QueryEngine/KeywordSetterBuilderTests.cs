using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.Reflection;
using Xunit;

namespace Backend.Tests.QueryEngine003
{
    /// <summary>
    /// The builders whose keyword setter (the other half of the partial class) was written from its
    /// callers: the base class's own string and store hold each setting as text under its display
    /// name, the typed property holds its value, and names of the builder's undocumented list are
    /// kept aside.
    /// </summary>
    public class KeywordSetterBuilderTests
    {
        public static TheoryData<Type, string, string, string> Builders = new TheoryData<Type, string, string, string>
        {
            // builder, a text setting (display name), the string a new builder starts from,
            // the method handing out the undocumented settings kept aside
            { typeof(ODataConnector.ODataConnectionStringBuilder), "Url", "Offline=False", "GetMetadataCache" },
            { typeof(App.Keyed.SalesCloudConnectionStringBuilder), "Host URL", "", "GetOptions" },
            { typeof(App.Identity.ProviderConnectionStringBuilder), "Callback URL", "Offline=False", "GetCachedValues" },
        };

        static DbConnectionStringBuilder New(Type type, string text)
        {
            return (DbConnectionStringBuilder)Activator.CreateInstance(type, text);
        }

        static object Property(DbConnectionStringBuilder builder, string displayName)
        {
            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(builder.GetType()))
                if (property.DisplayName == displayName)
                    return property.GetValue(builder);
            throw new ArgumentException(displayName);
        }

        [Theory, MemberData(nameof(Builders))]
        public void SetsTheSettingAKeywordNamesWhateverItsSpacingAndCaseAndReadsItBack(Type type, string textKey, string start, string keptAside)
        {
            var builder = New(type, "");
            builder[textKey] = "a;b\"c'd";
            builder["AUTOCACHE"] = "true";
            builder["firewall  port"] = "1080";

            var read = New(type, builder.ConnectionString);
            Assert.Equal("a;b\"c'd", Property(read, textKey));
            Assert.Equal(true, Property(read, "Auto Cache"));
            Assert.Equal("1080", Property(read, "Firewall Port"));
            Assert.Equal("True", read["Auto Cache"]);
        }

        [Theory, MemberData(nameof(Builders))]
        public void StartsFromItsDefaults(Type type, string textKey, string start, string keptAside)
        {
            var builder = New(type, "");
            Assert.Equal(start, builder.ConnectionString);
            int checkedCount = 0;
            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(type))
            {
                var declared = (DefaultValueAttribute)property.Attributes[typeof(DefaultValueAttribute)];
                if (declared == null || property.ComponentType != type)
                    continue;
                Assert.True(Equals(declared.Value, property.GetValue(builder)), property.Name + ": " + declared.Value + " != " + property.GetValue(builder));
                checkedCount++;
            }
            Assert.True(checkedCount > 20);

            // A new connection string leaves nothing of the one before.
            var reused = New(type, textKey + "=x");
            reused.ConnectionString = "Auto Cache=true";
            Assert.False(reused.ShouldSerialize(textKey));
        }

        [Theory, MemberData(nameof(Builders))]
        public void KeepsAnUndocumentedSettingAsideAndRefusesOthers(Type type, string textKey, string start, string keptAside)
        {
            var builder = New(type, "");
            builder["Cache Command Timeout"] = "30";
            var kept = (Dictionary<string, string>)type.GetMethod(keptAside, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(builder, null);
            Assert.Equal("30", kept["cachecommandtimeout"]);
            Assert.DoesNotContain("30", builder.ConnectionString);

            Assert.Throws<ArgumentException>(() => builder["No Such Key"] = "1");
            var error = Assert.Throws<TargetInvocationException>(() => New(type, textKey + "=a;No Such Key=1"));
            Assert.IsType<ArgumentException>(error.InnerException);
            // A value that opens a quote it never closes is refused.
            error = Assert.Throws<TargetInvocationException>(() => New(type, textKey + "=\"abc"));
            Assert.IsType<ArgumentException>(error.InnerException);
        }
    }
}
