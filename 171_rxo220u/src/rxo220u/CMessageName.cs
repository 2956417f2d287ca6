/*
 * Holds string constants whose values repeat their own field names, giving callers one shared
 * spelling for each name instead of scattered literals.
 */
namespace rxo220u
{
    /// <summary>
    /// The fields are static readonly rather than const, so their values are read at run time
    /// instead of being copied into each caller at compile time.
    /// </summary>
    internal class CMessageName
    {
        public static readonly string DataSourceInformation = "DataSourceInformation";

        public static readonly string Databases = "Databases";

        public static readonly string DataTypes = "DataTypes";

        public static readonly string MetaDataCollections = "MetaDataCollections";

        public static readonly string ReservedWords = "ReservedWords";

        public static readonly string Restrictions = "Restrictions";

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

        public static readonly string Users = "Users";
    }
}
