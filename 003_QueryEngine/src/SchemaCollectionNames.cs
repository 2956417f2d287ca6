/*
 * Names the metadata collections a schema request can ask for, each value being the same text as
 * its field name. The first five values match the common collection names defined by ADO.NET's
 * DbMetaDataCollectionNames, and the rest name collections of database objects.
 */
namespace QueryEngine {
  // Constants for metadata collection names.
  internal class SchemaCollectionNames {
    public static readonly string DataSourceInformation = "DataSourceInformation";

    public static readonly string DataTypes = "DataTypes";

    public static readonly string MetaDataCollections = "MetaDataCollections";

    public static readonly string ReservedWords = "ReservedWords";

    public static readonly string Restrictions = "Restrictions";

    /// <summary>
    /// From here on the names are not among those common ADO.NET collections.
    /// </summary>
    public static readonly string ConnectionProperties = "ConnectionProperties";

    public static readonly string Tables = "Tables";

    public static readonly string Columns = "Columns";

    public static readonly string Views = "Views";

    public static readonly string ViewColumns = "ViewColumns";

    public static readonly string Procedures = "Procedures";

    public static readonly string ProcedureParameters = "ProcedureParameters";

    public static readonly string Indexes = "Indexes";

    public static readonly string IndexColumns = "IndexColumns";

    public static readonly string ForeignKeys = "ForeignKeys";
  }
  // End class SchemaCollectionNames
}
