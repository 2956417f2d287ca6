/*
 * Defines a fixed set of string keys in one class, so callers can refer to each key through a
 * named field instead of repeating the literal text. Every field is internal, static and
 * read-only, and its value is the field's own name, with one exception noted below. The class has
 * no instance state and no behavior.
 */
using System.Runtime.Versioning;
using System.Runtime.CompilerServices;
using System.Configuration.Assemblies;



namespace rxo220u
{
    /// <summary>
    /// Being sealed, no subclass can be declared, so the set of keys is fixed by this declaration
    /// alone.
    /// </summary>
    internal sealed class DataSourceInformationKeys
    {
        /// <summary>
        /// The empty constructor lets an instance be created, but an instance exposes nothing,
        /// because every key is static and is read through the type name.
        /// </summary>
        public DataSourceInformationKeys()
        {
        }

            /// <summary>
            /// These are static readonly rather than const, so code that uses them reads the value
            /// at run time instead of having the literal copied into it at compile time.
            /// </summary>
            internal static readonly string CompositeIdentifierSeparatorPattern = "CompositeIdentifierSeparatorPattern";
            internal static readonly string DataSourceProductName = "DataSourceProductName";
            internal static readonly string DataSourceProductVersion = "DataSourceProductVersion";
            internal static readonly string DataSourceProductVersionNormalized = "DataSourceProductVersionNormalized";
            internal static readonly string GroupByBehavior = "GroupByBehavior";
            internal static readonly string IdentifierPattern = "IdentifierPattern";
            internal static readonly string IdentifierCase = "IdentifierCase";
            internal static readonly string OrderByColumnsInSelect = "OrderByColumnsInSelect";
            internal static readonly string ParameterMarkerFormat = "ParameterMarkerFormat";
            internal static readonly string ParameterMarkerPattern = "ParameterMarkerPattern";
            internal static readonly string ParameterNameMaxLength = "ParameterNameMaxLength";
            internal static readonly string ParameterNamePattern = "ParameterNamePattern";
            internal static readonly string QuotedIdentifierPattern = "QuotedIdentifierPattern";
            internal static readonly string QuotedIdentifierCase = "QuotedIdentifierCase";
            internal static readonly string StatementSeparatorPattern = "StatementSeparatorPattern";
            internal static readonly string StringLiteralPattern = "StringLiteralPattern";
            internal static readonly string SupportedJoinOperators = "SupportedJoinOperators";
            internal static readonly string IdentifierCloseQuote = "IdentifierCloseQuote";
            internal static readonly string IdentifierOpenQuote = "IdentifierOpenQuote";
            internal static readonly string SupportsQuotedIdentifierParts = "SupportsQuotedIdentifierParts";
            internal static readonly string SupportsAnsi92Sql = "SupportsAnsi92Sql";
            internal static readonly string ParameterPrefix = "ParameterPrefix";
            internal static readonly string ParameterPrefixInName = "ParameterPrefixInName";
            /// <summary>
            /// This value ends in upper-case "SQL", while the field name ends in "Sql", so text
            /// built from the field name (for example with nameof) will not match this key under an
            /// ordinal comparison.
            /// </summary>
            internal static readonly string SupportsVerifySql = "SupportsVerifySQL";
            internal static readonly string TableSupported = "TableSupported";
            internal static readonly string ViewSupported = "ViewSupported";
            internal static readonly string UserSupported = "UserSupported";
            internal static readonly string SchemaSupported = "SchemaSupported";
            internal static readonly string CatalogSupported = "CatalogSupported";
            internal static readonly string QuotedIdentifierPartsStorageCase = "QuotedIdentifierPartsStorageCase";
            internal static readonly string CatalogSupportedInDml = "CatalogSupportedInDml";
            internal static readonly string IdentifierPartsCaseSensitive = "IdentifierPartsCaseSensitive";
            internal static readonly string QuotedIdentifierPartsCaseSensitive = "QuotedIdentifierPartsCaseSensitive";
            internal static readonly string SchemaSupportedInDml = "SchemaSupportedInDml";
            internal static readonly string DataSourceProduct = "DataSourceProduct";
            internal static readonly string DataSourceVersion = "DataSourceVersion";
    }
}
