using System;
using Xunit;
using ZenraRa;

namespace Backend.Tests.ZenraRaBuilders
{
    public class ZenraRaBuildersOfParts188To204Tests
    {
        public static TheoryData<Type> Builders = new TheoryData<Type>
        {
            typeof(D365FinOpConnectionStringBuilder),
            typeof(BtrieveConnectionStringBuilder),
            typeof(TeradataConnectionStringBuilder),
            typeof(SAPGatewayConnectionStringBuilder),
            typeof(CouchbaseConnectionStringBuilder),
            typeof(SAPHANAConnectionStringBuilder),
            typeof(D365BusinessCentralConnectionStringBuilder),
            typeof(Dynamics365ConnectionStringBuilder),
        };

        [Theory, MemberData(nameof(Builders))]
        public void BuildsFromPropertiesAndReadsBack(Type type) { ZenraRaBuilderChecks.BuildsFromPropertiesAndReadsBack(type); }

        [Theory, MemberData(nameof(Builders))]
        public void KeepsDeclaredDefaults(Type type) { ZenraRaBuilderChecks.KeepsDeclaredDefaults(type); }

        [Theory, MemberData(nameof(Builders))]
        public void ConverterOffersCandidateValues(Type type) { ZenraRaBuilderChecks.ConverterOffersCandidateValues(type); }

        [Theory, MemberData(nameof(Builders))]
        public void RefusesUnknownKey(Type type) { ZenraRaBuilderChecks.RefusesUnknownKey(type); }

        [Theory, MemberData(nameof(Builders))]
        public void GridListsPropertiesInKeysOrder(Type type) { ZenraRaBuilderChecks.GridListsPropertiesInKeysOrder(type); }
    }
}
