/*
 * Defines a set of string keys for metadata properties, where each value is spelled exactly like
 * the field that holds it. Reading these fields instead of writing the literals keeps each key's
 * spelling in one place. All members are static, so there is no instance state and no call order;
 * each field is set once when the type initializes.
 */
namespace CosmosDb.Metadata
{
using System.Security;
using System.Data.Common;

using Microsoft.Win32;

/// <summary>
/// The fields are static readonly rather than const, so callers read the value at run time instead
/// of copying it in at compile time; for the same reason they cannot serve as switch case labels or
/// attribute arguments.
/// </summary>
internal sealed class SchemaKeys
{
	/// <summary>
	/// A field's name and its value change independently: renaming a field leaves its key string as
	/// it was, while editing the string changes the key for every reader, for example
	/// SchemaKeys.GroupByBehavior yields "GroupByBehavior".
	/// </summary>
	internal static readonly string CompositeIdentifierSeparatorPattern	= "CompositeIdentifierSeparatorPattern";
	internal static readonly string DataSourceProductName	= "DataSourceProductName";
	internal static readonly string DataSourceProductVersion	= "DataSourceProductVersion";
	internal static readonly string DataSourceProductVersionNormalized	= "DataSourceProductVersionNormalized";
	internal static readonly string GroupByBehavior	= "GroupByBehavior";
	internal static readonly string IdentifierPattern	= "IdentifierPattern";
	internal static readonly string IdentifierCase	= "IdentifierCase";
	internal static readonly string OrderByColumnsInSelect	= "OrderByColumnsInSelect";
	internal static readonly string ParameterMarkerFormat	= "ParameterMarkerFormat";
	internal static readonly string ParameterMarkerPattern	= "ParameterMarkerPattern";
	internal static readonly string ParameterNameMaxLength	= "ParameterNameMaxLength";
	internal static readonly string ParameterNamePattern	= "ParameterNamePattern";
	internal static readonly string QuotedIdentifierPattern	= "QuotedIdentifierPattern";
	internal static readonly string QuotedIdentifierCase	= "QuotedIdentifierCase";
	internal static readonly string StatementSeparatorPattern	= "StatementSeparatorPattern";
	internal static readonly string StringLiteralPattern	= "StringLiteralPattern";
	internal static readonly string SupportedJoinOperators	= "SupportedJoinOperators";

	internal static readonly string IdentifierCloseQuote	= "IdentifierCloseQuote";
	internal static readonly string IdentifierOpenQuote	= "IdentifierOpenQuote";
	internal static readonly string SupportsQuotedIdentifierParts	= "SupportsQuotedIdentifierParts";
	internal static readonly string SupportsAnsi92Sql	= "SupportsAnsi92Sql";
	internal static readonly string ParameterPrefix	= "ParameterPrefix";
	internal static readonly string ParameterPrefixInName	= "ParameterPrefixInName";

	internal static readonly string SupportsVerifySQL	= "SupportsVerifySQL";
	internal static readonly string TableSupported	= "TableSupported";
	internal static readonly string ViewSupported	= "ViewSupported";
	internal static readonly string UserSupported	= "UserSupported";
	internal static readonly string SchemaSupported	= "SchemaSupported";
	internal static readonly string CatalogSupported	= "CatalogSupported";
	internal static readonly string QuotedIdentifierPartsStorageCase	= "QuotedIdentifierPartsStorageCase";
	internal static readonly string CatalogSupportedInDml	= "CatalogSupportedInDml";
	internal static readonly string IdentifierPartsCaseSensitive	= "IdentifierPartsCaseSensitive";
	internal static readonly string QuotedIdentifierPartsCaseSensitive	= "QuotedIdentifierPartsCaseSensitive";
	internal static readonly string SchemaSupportedInDml	= "SchemaSupportedInDml";

	/// <summary>
	/// These two strings differ from DataSourceProductName and DataSourceProductVersion above, so a
	/// lookup by string treats them as separate keys.
	/// </summary>
	internal static readonly string DataSourceProduct	= "DataSourceProduct";
	internal static readonly string DataSourceVersion	= "DataSourceVersion";

}

} // namespace CosmosDb.Metadata
