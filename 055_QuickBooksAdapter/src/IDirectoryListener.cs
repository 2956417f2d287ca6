/*
 * Standalone directory listener. It declares in one interface every callback that IDirectoryEvents
 * and ITransferEvents declare between them, and adds certificate and log callbacks.
 */
namespace QuickBooksAdapter {
    interface IDirectoryListener {
        void OnEntry(string name, string type, string owner, string path);
        void OnStart(int code);
        void OnError(int code, string message);
        void OnFlags(int code, int index, bool[] flags);
        void OnHeader(string name, string value);
        void OnMessage(int code, string message, string detail);
        void OnProperty(string name, string value);
        /// <summary>
        /// Two OnItem overloads. The first identifies an entry by name, with owner, access time,
        /// type and directory and link flags. The second identifies it by index, without owner or
        /// access time.
        /// </summary>
        void OnItem(string name, string path, string owner, long size, string created, string modified, string accessed, string permissions, string type, bool isDirectory, bool isLink);
        void OnItem(int index, string name, string path, long size, string created, string modified, string permissions);
        void OnLink(string name, string target);
        void OnProgress(int code, long bytes, long total, int percent);
        /// <summary>
        /// The accept array is shared with the caller, so a handler can set its elements and the
        /// caller reads them back after the call.
        /// </summary>
        void OnCertificate(byte[] certificate, string subject, string issuer, string status, bool[] accept);
        void OnLog(string message);
        void OnEnd(int code);
        void OnData(int code, long position, int length, byte[] data);
    }
}
