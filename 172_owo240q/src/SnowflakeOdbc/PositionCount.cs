/*
 * Pairs a position with a count in two public, mutable integer fields.
 */
using System.Data.Odbc;
using System.Data.SqlTypes;

namespace SnowflakeOdbc
{
    internal sealed class PositionCount
    {
    	public int Position;
    	public int Count;
    }
}
