/*
 * Defines a fixed set of text keys that name properties of a data source, such as its product name
 * and version, identifier, parameter and literal syntax, and which object kinds and SQL features
 * it supports. It also declares an empty class. The file holds no logic; the keys are plain
 * strings and nothing here reads or checks them.
 */
using System.Data.Common;

using System.Diagnostics.CodeAnalysis;

using System.Transactions;

namespace App.Networking
{
    /// <summary>
    /// Every value is the exact text of its own field name. A key read from data can therefore be
    /// matched by string comparison against these fields, and renaming a field leaves its key text
    /// unchanged.
    /// </summary>
    internal sealed class SchemaMetadataKeys
    {
        /// <summary>
        /// These are static readonly fields, not const, so other assemblies read the strings from
        /// this type at run time instead of copying them in at compile time.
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
        /// <summary>
        /// The opening and closing identifier quotes are separate keys, so each can carry its own
        /// text.
        /// </summary>
        internal static readonly string IdentifierCloseQuote = "IdentifierCloseQuote";
        internal static readonly string IdentifierOpenQuote = "IdentifierOpenQuote";
        internal static readonly string SupportsQuotedIdentifierParts = "SupportsQuotedIdentifierParts";
        internal static readonly string SupportsAnsi92Sql = "SupportsAnsi92Sql";
        internal static readonly string ParameterPrefix = "ParameterPrefix";
        internal static readonly string ParameterPrefixInName = "ParameterPrefixInName";
        internal static readonly string SupportsVerifySQL = "SupportsVerifySQL";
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
        /// <summary>
        /// These two keys are spelled differently from DataSourceProductName and
        /// DataSourceProductVersion above, so code matching keys must use the exact spelling.
        /// </summary>
        internal static readonly string DataSourceProduct = "DataSourceProduct";
        internal static readonly string DataSourceVersion = "DataSourceVersion";
    }

    /// <summary>
    /// Declares no fields or methods, so instances carry no state of their own.
    /// </summary>
    internal class ReservedSlot
    {
    }
}
