/*
 * Receives named data chunks with a length, errors, and an end signal.
 */
namespace QuickBooksAdapter {
    interface IDataCallback {
        void OnData(byte[] data, string name, int length);
        void OnError(int code, string message);
        void OnEnd();
    }
}
