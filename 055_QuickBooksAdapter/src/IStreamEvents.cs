/*
 * Callbacks for send, receive, read and write, each with a buffer slice and a last flag, plus
 * informational messages.
 */
namespace QuickBooksAdapter {
    interface IStreamEvents {
        void OnSend(byte[] buffer, int offset, int count, bool last);
        void OnReceive(byte[] buffer, int offset, int count, bool last);
        void OnRead(byte[] buffer, int offset, int count, bool last);
        void OnWrite(byte[] buffer, int offset, int count, bool last);
        void OnInfo(string message);
    }
}
