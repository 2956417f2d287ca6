/*
 * Holds two mutable integers in a class, so every reference sees each change.
 */
using System.Data.Common;

namespace EvdeFen.ODBCm.Exchange
{
    internal sealed class IntPair
    {
        public int First;
        public int Second;
    }
}
