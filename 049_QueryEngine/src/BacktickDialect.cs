/*
 * Builds an identifier template from the base template, then overrides four of its settings,
 * including a "`{0}`" backtick pattern.
 */
namespace QueryEngine {
using System.Data.SqlTypes;
internal class BacktickDialect : OdbcSchemaProvider
{
	protected internal override ReplacementTemplate CreateIdentifierCase()
	{
		ReplacementTemplate symbols = base.CreateIdentifierCase();
		symbols.R("?");
		symbols.d(false);
		symbols.p(false);
		symbols.Y("`{0}`");
		ReplacementTemplate result = symbols;
		return result;
	}
}
}
