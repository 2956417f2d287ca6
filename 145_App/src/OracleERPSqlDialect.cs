/*
 * Dialect adding nothing to SqlDialect. DefaultMetadataProvider registers it as the provider's
 * dialect type.
 */
using EvdeFen.ODBCStream.Base;

internal class OracleERPSqlDialect : SqlDialect
{
}
