using System;
using System.ComponentModel;
using System.Data.Common;
using System.Reflection;
using Xunit;

namespace Backend.Tests.QueryEngine003
{
    /// <summary>
    /// The connection-string builders that came in with the files that compile as they are: each
    /// builds a connection string from its properties and reads it back, keeps the defaults its
    /// attributes declare, and refuses a key it doesn't know.
    /// </summary>
    public class ConnectionStringBuilderTests
    {
        public static TheoryData<Type, string, string> Builders = new TheoryData<Type, string, string>
        {
            // builder, a text setting (display name), a boolean setting (display name)
            { typeof(SelneVio.Bing.BingConnectionStringBuilder), "Api Key", "Auto Cache" },
            { typeof(SelneVio.Twitter.TwitterConnectionStringBuilder), "Account Id", "Auto Cache" },
            { typeof(SelneVio.MSProject.MSProjectConnectionStringBuilder), "User", "Auto Cache" },
            { typeof(SelneVio.OracleSalesCloud.OracleSalesCloudConnectionStringBuilder), "Host URL", "Auto Cache" },
        };

        static DbConnectionStringBuilder New(Type type, string text)
        {
            return (DbConnectionStringBuilder)Activator.CreateInstance(type, text);
        }

        [Theory, MemberData(nameof(Builders))]
        public void BuildsConnectionStringFromPropertiesAndReadsItBack(Type type, string textKey, string boolKey)
        {
            var builder = New(type, "");
            builder[textKey] = "a;b\"c'd";
            builder[boolKey] = true;
            builder["Firewall Port"] = "1080";

            string text = (string)type.GetProperty("ConnectionString", typeof(string)).GetValue(builder);
            Assert.Contains("firewall port=1080", text.ToLowerInvariant());

            var read = New(type, text);
            Assert.Equal("a;b\"c'd", read[textKey]);
            Assert.Equal(true, read[boolKey]);
            Assert.Equal("1080", read["FirewallPort"]);

            // A bare value of spaces alone reads as empty, before a ';' and at the end alike.
            read = New(type, textKey + "=   ;" + boolKey + "=true");
            Assert.Equal("", read[textKey]);
            Assert.Equal(true, read[boolKey]);
            New(type, boolKey + "=true;" + textKey + "=   ");
        }

        [Theory, MemberData(nameof(Builders))]
        public void KeepsTheDefaultsItsAttributesDeclare(Type type, string textKey, string boolKey)
        {
            var builder = New(type, "");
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
            type.GetProperty("ConnectionString", typeof(string)).SetValue(reused, boolKey + "=true");
            Assert.False(reused.ShouldSerialize(textKey));
        }

        [Theory, MemberData(nameof(Builders))]
        public void RefusesAKeyItDoesNotKnowAndBadSyntax(Type type, string textKey, string boolKey)
        {
            var builder = New(type, "");
            Assert.Throws<ArgumentException>(() => builder["No Such Key"] = "1");
            Assert.Throws<ArgumentException>(() => builder["No Such Key"]);
            // A name on the undocumented list is taken in any case, and again.
            builder["Cache Command Timeout"] = "10";
            builder["cachecommandtimeout"] = "20";
            var error = Assert.Throws<TargetInvocationException>(() => New(type, textKey + "=a;No Such Key=1"));
            Assert.IsType<ArgumentException>(error.InnerException);
            // A value that opens a quote it never closes is refused.
            Assert.Throws<TargetInvocationException>(() => New(type, textKey + "=\"abc"));
        }
    }
}
