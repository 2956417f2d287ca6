/*
 * Packet callbacks: errors, connection details with a secure flag and a user, progress as sent
 * against total, and packets split into header bytes, body bytes and an offset and count.
 */
namespace QuickBooksAdapter {
    interface IPacketEvents {
        void OnError(int code, string message);
        void OnConnection(int code, string host, string address, bool secure, string user, string status, string detail);
        void OnProgress(int sent, int total);
        void OnPacket(byte[] header, string name, byte[] body, string type, int offset, int count);
    }
}
