/*
 * Fills a ConnectionProperties bag from the connection settings, after a shared helper call has
 * seeded the properties from the same settings. AccountEndpoint is required. SeparatorCharacter
 * and ConsistencyLevel get defaults. The x-ms-version header is fixed. The remaining options are
 * copied across as they stand, so a setting that is absent is still written under its key.
 */
using CosmosDb.Metadata;
namespace CosmosDb.Metadata {
 internal class ConnectionConfigurator {
 public static void ApplyConnectionSettings(ConnectionSettings settings, ConnectionProperties properties) {
 // This runs before every explicit copy below, so for any key that both store, the value written
 // here is the one left in place.
 ConnectionHelper.s(properties , settings);
 if (!ConnectionStringUtil.cI(settings.dv("AccountEndpoint"))) {
 properties.UN("AccountEndpoint" , settings.dv("AccountEndpoint"));
}
 else {
 // A missing endpoint ends configuration with a 500 error that names the property, and nothing
 // after this point is stored.
 throw ErrorMessageFactory.CreateException("500", "The {0} connection property is required.", new object[] { "AccountEndpoint" });
}
 if (!ConnectionStringUtil.cI(settings.dv("AccountKey"))) {
 properties.UN("AccountKey" , settings.dv("AccountKey"));
}
 else {
 if (ConnectionStringUtil.jA("AccountKey" , settings.dv(""))) {
 throw ErrorMessageFactory.CreateException("500", "The {0} connection property is required.", new object[] { "AccountKey" });
}
}
 if (!ConnectionStringUtil.cI(settings.dv("SeparatorCharacter"))) {
 properties.UN("SeparatorCharacter" , settings.dv("SeparatorCharacter"));
}
 else {
 // With no separator configured, "." is stored, so SeparatorCharacter is never left unset.
 properties.UN("SeparatorCharacter" , ".");
}
 properties.UN("TokenType" , settings.dv("TokenType"));
 properties.UN("UseRidAsPK" , settings.dv("UseRidAsPK"));
 properties.UN("PageSize" , settings.dv("PageSize"));
 properties.UN("MultiThreadCount" , settings.dv("MultiThreadCount"));
 properties.UN("CalculateAggregates" , settings.dv("CalculateAggregates"));
 properties.UN("ConsistencyLevel" , ConnectionStringUtil.ji(settings.dv("ConsistencyLevel"), "SESSION"));
 properties.UN("SetPartitionKeyAsPK" , settings.dv("SetPartitionKeyAsPK"));
 properties.UN("x-ms-version" , "2018-12-31");
 properties.UN("WriteThroughputBudget" , settings.dv("WriteThroughputBudget"));
 properties.UN("BaseRUCostPerStatement" , settings.dv("BaseRUCostPerStatement"));
 properties.UN("FlattenArrays" , settings.dv("FlattenArrays"));
 properties.UN("FlattenObjects" , settings.dv("FlattenObjects"));
 properties.UN("RowScanDepth" , settings.dv("RowScanDepth"));
 properties.UN("TypeDetectionScheme" , settings.dv("TypeDetectionScheme"));
 properties.UN("MaxThreads" , settings.dv("MaxThreads"));
 properties.UN("authscheme" , settings.dv(""));
 if (!ConnectionStringUtil.cI(settings.dv("scope"))) {
 properties.UN("scope" , settings.dv("scope"));
}
 // Unlike the other keys, this copy depends on two things: the incoming settings value and the
 // token already held in properties. The same helper tests both, in opposite senses.
 if (!ConnectionStringUtil.cI(settings.dv("oauthaccesstoken")) && ConnectionStringUtil.cI(properties.rw("oauthaccesstoken"))) {
 properties.UN("oauthaccesstoken" , settings.dv("oauthaccesstoken"));
}
}
}
}
