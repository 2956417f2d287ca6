/*
 * Select operation with nothing beyond SelectOperation. The provider returns it for SELECT
 * statements.
 */
using EvdeFen.ODBCStream.Base;

internal class OracleERPSelectOperation : SelectOperation
{
}
