/*
 * Response callbacks for status, redirects, headers, cookies with domain, path, expiry and a
 * secure flag, messages, warnings, errors, logs, start and completion codes, indexed properties,
 * positioned data chunks and certificates.
 */
namespace QuickBooksAdapter {
    interface IResponseEvents {
        void OnStatus(int code, string message);
        void OnRedirect(string location, int code, string method);
        void OnError(int code, string message);
        void OnComplete(int code);
        void OnWarning(int code, string message);
        void OnHeader(string name, string value);
        void OnMessage(int code, string message, string detail);
        /// <summary>
        /// The flags array here and the accept array of OnCertificate are shared with the caller,
        /// so a handler can set their elements.
        /// </summary>
        void OnFlags(string name, bool[] flags);
        void OnCookie(string name, string value, string domain, string path, string expires, bool secure);
        void OnCertificate(byte[] certificate, string subject, string issuer, string status, bool[] accept);
        void OnLog(string message);
        void OnStart(int code);
        void OnProperty(string name, int index, string value);
        void OnData(int code, long position, int length, byte[] data);
    }
}
