using System;
using System.ComponentModel;
using SelneVio.Bing;
using Xunit;

namespace Backend.Tests.QueryEngine003
{
    public class BingConnectionStringBuilderTests
    {
        [Fact]
        public void BuildsConnectionStringFromPropertiesAndReadsItBack()
        {
            var builder = new BingConnectionStringBuilder();
            builder.ApiKey = "k;e\"y";
            builder.AutoCache = true;
            builder["Firewall Port"] = "1080";

            string text = builder.ConnectionString;
            Assert.Contains("firewall port=1080", text);

            var read = new BingConnectionStringBuilder(text);
            Assert.Equal("k;e\"y", read.ApiKey);
            Assert.True(read.AutoCache);
            Assert.Equal("1080", read["FirewallPort"]);
        }

        [Fact]
        public void KeepsTheDefaultsItsAttributesDeclare()
        {
            var builder = new BingConnectionStringBuilder();
            int checkedCount = 0;
            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(typeof(BingConnectionStringBuilder)))
            {
                var declared = (DefaultValueAttribute)property.Attributes[typeof(DefaultValueAttribute)];
                if (declared == null || property.ComponentType != typeof(BingConnectionStringBuilder))
                    continue;
                Assert.True(Equals(declared.Value, property.GetValue(builder)), property.Name + ": " + declared.Value + " != " + property.GetValue(builder));
                checkedCount++;
            }
            Assert.True(checkedCount > 20);
        }

        [Fact]
        public void RefusesAKeyItDoesNotKnowAndBadSyntax()
        {
            var builder = new BingConnectionStringBuilder();
            Assert.Throws<ArgumentException>(() => builder["No Such Key"] = "1");
            Assert.Throws<ArgumentException>(() => builder["No Such Key"]);
            Assert.Throws<ArgumentException>(() => new BingConnectionStringBuilder("Api Key=a;No Such Key=1"));
            // The connector's own parser refuses a value that opens a quote it never closes.
            Assert.Throws<ArgumentException>(() => new BingConnectionStringBuilder("Api Key=\"abc"));
        }
    }
}
