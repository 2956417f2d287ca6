/*
 * Holds the string keys that name data source capability properties, so callers share one constant
 * instead of repeating a literal. Each value is the same text as its field name except
 * SupportsVerifySql, whose value ends in uppercase SQL. The fields are static readonly rather than
 * const, so their values are read at run time and are not copied into calling assemblies.
 */
namespace QueryEngine {
  // Constant names for data source capability properties.
  internal sealed class ProviderCapabilityKeys {
    internal static readonly string SupportsAnsi92Sql = "SupportsAnsi92Sql";

    internal static readonly string SupportsQuotedIdentifierParts = "SupportsQuotedIdentifierParts";

    internal static readonly string IdentifierOpenQuote = "IdentifierOpenQuote";

    internal static readonly string IdentifierCloseQuote = "IdentifierCloseQuote";

    internal static readonly string ParameterPrefix = "ParameterPrefix";

    internal static readonly string ParameterPrefixInName = "ParameterPrefixInName";

    /// <summary>
    /// The value spells SQL in uppercase, unlike the field name, so a case-sensitive lookup must
    /// use this exact text.
    /// </summary>
    internal static readonly string SupportsVerifySql = "SupportsVerifySQL";

    internal static readonly string ColumnAliasSupported = "ColumnAliasSupported";

    internal static readonly string TableAliasSupported = "TableAliasSupported";

    internal static readonly string TableSupported = "TableSupported";

    internal static readonly string UserSupported = "UserSupported";

    internal static readonly string SchemaSupported = "SchemaSupported";

    internal static readonly string CatalogSupported = "CatalogSupported";

    internal static readonly string SupportedJoinOperators = "SupportedJoinOperators";

    internal static readonly string GroupByBehavior = "GroupByBehavior";

    internal static readonly string Dialect = "Dialect";

    internal static readonly string ParameterNamePattern = "ParameterNamePattern";

    internal static readonly string ParameterMarkerFormat = "ParameterMarkerFormat";

    internal static readonly string ParameterNameMaxLength = "ParameterNameMaxLength";

    internal static readonly string DataSourceProductName = "DataSourceProductName";

    internal static readonly string DataSourceProductVersion = "DataSourceProductVersion";

    internal static readonly string NumberOfIdentifierParts = "NumberOfIdentifierParts";

  }
  // End class ProviderCapabilityKeys
}
