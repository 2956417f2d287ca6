/*
 * Holds a mutable pair of integer indexes: a destination and a source.
 */
namespace EvdeFen.ODBCm.SQL.Internal
{
    internal sealed class IndexPair
    {
        public int destination;
        public int source;
    }
}
