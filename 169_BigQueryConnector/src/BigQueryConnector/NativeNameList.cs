/*
 * Count gives how many single-byte string pointers Identifiers holds.
 */
namespace BigQueryConnector
{
    internal unsafe struct NativeNameList
    {
        public uint Count;
        public sbyte** Identifiers;
    }
}
