/*
 * Three record lookups and one link lookup, all keyed by catalog, schema and table, plus host and
 * user name getters.
 */
namespace Ado.Email {
    internal interface SchemaSource {
        ColumnInfo[] FindPrimaryRecords(string catalog, string schema, string table);

        /// <summary>
        /// The secondary and tertiary lookups both return TableMetadata[], so their result type
        /// alone does not tell them apart.
        /// </summary>
        TableMetadata[] FindSecondaryRecords(string catalog, string schema, string table);

        TableMetadata[] FindTertiaryRecords(string catalog, string schema, string table);

        ParameterInfo[] FindLinks(string catalog, string schema, string table);

        string GetHostName();

        string GetUserName();
    }
}
