/*
 * Holds two mutable public integer fields with no behavior or validation.
 */
namespace EvdeFen.ODBCm.PostgreSQL
{
    internal sealed class IntPair
    {
        public int First;
        public int Second;
    }
}
