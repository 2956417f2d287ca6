using System;
using TorreDex;
using Xunit;

namespace Backend.Tests.App090
{
    public class AuthorizeDotNetConnectionStringBuilderTests
    {
        [Fact]
        public void BuildsConnectionStringFromProperties()
        {
            var builder = new AuthorizeDotNetConnectionStringBuilder();
            builder.LoginID = "merchant1";
            builder.TransactionKey = "k;ey";
            builder.Offline = true;

            var parsed = new System.Data.Common.DbConnectionStringBuilder { ConnectionString = builder.ConnectionString };
            Assert.Equal("merchant1", parsed["Login ID"]);
            Assert.Equal("k;ey", parsed["Transaction Key"]);
            Assert.Equal("True", parsed["Offline"]);
        }

        [Fact]
        public void ReadsConnectionStringBack()
        {
            var builder = new AuthorizeDotNetConnectionStringBuilder("LoginID=merchant1; Transaction Key='a;b'; Map To WVarchar=false; Timeout=30");

            Assert.Equal("merchant1", builder.LoginID);
            Assert.Equal("a;b", builder.TransactionKey);
            Assert.False(builder.MapToWVarchar);
            Assert.Equal("30", builder["timeout"]);
            // Settings not given keep their defaults.
            Assert.True(builder.ProxyAutoDetect);
            Assert.Equal("NONE", builder.FirewallType);
        }

        [Fact]
        public void RefusesUnknownKeyButKeepsUndocumentedOne()
        {
            var ex = Assert.Throws<ArgumentException>(() => new AuthorizeDotNetConnectionStringBuilder("LoginID=x;NoSuchSetting=1"));
            Assert.Contains("NoSuchSetting", ex.Message, StringComparison.OrdinalIgnoreCase);

            // A name from the provider's undocumented list is kept aside instead.
            var builder = new AuthorizeDotNetConnectionStringBuilder("LoginID=x;Max Log Size=10");
            Assert.Equal("10", builder.UndocumentedProperties["maxlogsize"]);
        }
    }
}
