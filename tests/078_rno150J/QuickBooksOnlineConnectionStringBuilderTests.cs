using System;
using System.ComponentModel;
using EvdeFen.QuickBooksOnline.Remoting;
using Xunit;

namespace Backend.Tests.QuickBooksOnlineRemoting
{
    public class QuickBooksOnlineConnectionStringBuilderTests
    {
        [Fact]
        public void BuildsConnectionStringFromPropertiesAndReadsItBack()
        {
            var builder = new QuickBooksOnlineConnectionStringBuilder();
            builder.CompanyId = "123";
            builder.OAuthClientSecret = "s;e";
            builder.UseSandbox = true;
            builder.CountryCode = "CA";

            string text = builder.ConnectionString;
            var parsed = new System.Data.Common.DbConnectionStringBuilder { ConnectionString = text };
            Assert.Equal("123", parsed["Company Id"]);
            Assert.Equal("True", parsed["Use Sandbox"]);

            var read = new QuickBooksOnlineConnectionStringBuilder(text);
            Assert.Equal("123", read.CompanyId);
            Assert.Equal("s;e", read.OAuthClientSecret);
            Assert.True(read.UseSandbox);
            Assert.Equal("CA", read["country code"]);
            // A setting the string does not name keeps its default.
            Assert.Equal("500", read.PageSize);

            // Keys are matched with spaces and case aside.
            Assert.Equal("7", new QuickBooksOnlineConnectionStringBuilder("companyid=7").CompanyId);
        }

        [Fact]
        public void KeepsTheDefaultsItsAttributesDeclare()
        {
            var builder = new QuickBooksOnlineConnectionStringBuilder();
            int checkedCount = 0;
            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(typeof(QuickBooksOnlineConnectionStringBuilder)))
            {
                var declared = (DefaultValueAttribute)property.Attributes[typeof(DefaultValueAttribute)];
                if (declared == null || property.ComponentType != typeof(QuickBooksOnlineConnectionStringBuilder))
                    continue;
                Assert.True(Equals(declared.Value, property.GetValue(builder)), property.Name + ": " + declared.Value + " != " + property.GetValue(builder));
                checkedCount++;
            }
            Assert.Equal(builder.Keys.Count, checkedCount);
            Assert.Equal("Offline=False", builder.ConnectionString);

            // A new connection string leaves nothing of the one before.
            builder.ConnectionString = "Company Id=1";
            builder.ConnectionString = "Use Sandbox=true";
            Assert.False(builder.ShouldSerialize("Company Id"));
        }

        [Fact]
        public void RefusesAKeyItDoesNotKnow()
        {
            var builder = new QuickBooksOnlineConnectionStringBuilder();
            Assert.Throws<ArgumentException>(() => builder["No Such Key"] = "1");
            Assert.Throws<ArgumentException>(() => builder["No Such Key"]);
            Assert.Throws<ArgumentException>(() => new QuickBooksOnlineConnectionStringBuilder("Company Id=1;No Such Key=1"));

            // A name from the undocumented list is kept aside instead.
            var read = new QuickBooksOnlineConnectionStringBuilder("Company Id=1;Max Log Size=10");
            Assert.Equal("10", read.CustomProperties["maxlogsize"]);
            Assert.DoesNotContain("Max Log Size", read.ConnectionString);
        }
    }
}
