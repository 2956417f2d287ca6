/*
 * Declares lookups of a table store and its column data by name.
 */
namespace QueryEngine {
internal interface IMetadataProvider {
IEntityStore GetTable(string name);

DataValue GetColumns(string name);
}
}
