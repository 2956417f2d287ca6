/*
 * Name, value and path as UTF-16 pointers, each followed by its length, plus flags.
 */
namespace BigQueryConnector
{
    internal unsafe struct NativeStringSet
    {
        public char* Name;
        public int NameLength;
        public char* Value;
        public int ValueLength;
        public char* Path;
        public int PathLength;
        public int Flags;
    }
}
