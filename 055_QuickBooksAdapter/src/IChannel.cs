/*
 * Named byte channel: sends and receives array slices under a name, reports its connection state
 * and a timeout, and takes error callbacks with a code, message and detail.
 */
namespace QuickBooksAdapter {
    interface IChannel {
        void Send(string name, byte[] buffer, int offset, int count);
        bool IsConnected();
        void Receive(string name, byte[] buffer, int offset, int count);
        int GetTimeout();
        void OnError(int code, string message, string detail);
    }
}
