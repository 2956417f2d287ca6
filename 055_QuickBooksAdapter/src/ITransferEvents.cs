/*
 * Transfer callbacks on SyncBase: start and end codes, errors, headers, messages with detail,
 * progress as bytes, total and percent, and positioned data chunks. IDirectoryEvents and
 * IFileEvents build on it.
 */
namespace QuickBooksAdapter {
    interface ITransferEvents : SyncBase {
        void OnStart(int code);
        void OnError(int code, string message);
        void OnHeader(string name, string value);
        void OnMessage(int code, string message, string detail);
        void OnProgress(int code, long bytes, long total, int percent);
        void OnEnd(int code);
        void OnData(int code, long position, int length, byte[] data);
    }
}
