using System;
using System.Linq;
using Xunit;
using ZenraRa;

namespace Backend.Tests.ZenraRaBuilders
{
    public class ZenraRaBuildersOfParts162To183Tests
    {
        public static TheoryData<Type> Builders = new TheoryData<Type>
        {
            typeof(OracleSalesCloudConnectionStringBuilder),
            typeof(GoogleBigQueryConnectionStringBuilder),
            typeof(EmailConnectionStringBuilder),
            typeof(CassandraConnectionStringBuilder),
            typeof(AmazonDynamoDBConnectionStringBuilder),
            typeof(MongoDBConnectionStringBuilder),
            typeof(SAPConcurConnectionStringBuilder),
            typeof(PostgreSQLConnectionStringBuilder),
            typeof(ExchangeConnectionStringBuilder),
            typeof(SnowflakeConnectionStringBuilder),
            typeof(RedshiftConnectionStringBuilder),
            typeof(SharePointConnectionStringBuilder),
        };

        // OracleSalesCloud's sorter came with the first commit and keeps its own list.
        public static TheoryData<Type> SortedByKeys = new TheoryData<Type>
        {
            typeof(GoogleBigQueryConnectionStringBuilder),
            typeof(EmailConnectionStringBuilder),
            typeof(CassandraConnectionStringBuilder),
            typeof(AmazonDynamoDBConnectionStringBuilder),
            typeof(MongoDBConnectionStringBuilder),
            typeof(SAPConcurConnectionStringBuilder),
            typeof(PostgreSQLConnectionStringBuilder),
            typeof(ExchangeConnectionStringBuilder),
            typeof(SnowflakeConnectionStringBuilder),
            typeof(RedshiftConnectionStringBuilder),
            typeof(SharePointConnectionStringBuilder),
        };

        [Theory, MemberData(nameof(Builders))]
        public void BuildsFromPropertiesAndReadsBack(Type type) { ZenraRaBuilderChecks.BuildsFromPropertiesAndReadsBack(type); }

        [Theory, MemberData(nameof(Builders))]
        public void KeepsDeclaredDefaults(Type type) { ZenraRaBuilderChecks.KeepsDeclaredDefaults(type); }

        [Theory, MemberData(nameof(Builders))]
        public void ConverterOffersCandidateValues(Type type) { ZenraRaBuilderChecks.ConverterOffersCandidateValues(type); }

        [Theory, MemberData(nameof(Builders))]
        public void RefusesUnknownKey(Type type) { ZenraRaBuilderChecks.RefusesUnknownKey(type); }

        [Fact]
        public void OracleSalesCloudGridFollowsItsSortersList()
        {
            var builder = new OracleSalesCloudConnectionStringBuilder();
            var names = System.ComponentModel.TypeDescriptor.GetConverter(builder).GetProperties(null, builder, null)
                .Cast<System.ComponentModel.PropertyDescriptor>().Select(p => p.Name).Take(6).ToArray();
            Assert.Equal(new[] { "Username", "Password", "Location", "Views", "Tables", "HostURL" }, names);
        }

        [Theory, MemberData(nameof(SortedByKeys))]
        public void GridListsPropertiesInKeysOrder(Type type) { ZenraRaBuilderChecks.GridListsPropertiesInKeysOrder(type); }
    }
}
