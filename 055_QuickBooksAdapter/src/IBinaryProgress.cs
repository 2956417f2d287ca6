/*
 * Callbacks for a binary transfer. The bool arrays are shared with the caller, so a handler can
 * set their elements and the caller sees those writes.
 */
namespace QuickBooksAdapter {
    interface IBinaryProgress {
        void OnProgressRange(int code, bool[] flags);
        void OnStart(int code);
        void OnChunk(string name, int index, int count, string status, bool[] accept);
        void OnNames(string[] names, bool[] accept);
        void OnBlock(byte[] data, string name, long position, int length);
    }
}
