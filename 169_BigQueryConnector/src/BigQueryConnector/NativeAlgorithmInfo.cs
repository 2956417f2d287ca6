/*
 * Unmanaged algorithm description with a single-byte object identifier, a UTF-16 name, group and
 * algorithm ids, and extra data.
 */
using nsoftware.Sys.Internal.Public;

namespace BigQueryConnector
{
    internal unsafe struct NativeAlgorithmInfo
    {
        public int Size;
        public sbyte* ObjectId;
        public char* Name;
        public int GroupId;
        public int AlgorithmId;
        public CRYPT_BLOB ExtraInfo;
    }
}
