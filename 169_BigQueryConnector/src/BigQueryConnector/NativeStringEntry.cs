/*
 * Typed string entry with flags, a length and a UTF-16 pointer.
 */
namespace BigQueryConnector
{
    internal unsafe struct NativeStringEntry
    {
        public int Type;
        public uint Flags;
        public uint Length;
        public char* Value;
    }
}
