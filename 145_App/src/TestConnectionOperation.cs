/*
 * Subclass of ConnectionTestOperation with no additions. The provider creates it for
 * testconnection.
 */
using EvdeFen.ODBCStream.Base;

internal class TestConnectionOperation : ConnectionTestOperation
{
}
