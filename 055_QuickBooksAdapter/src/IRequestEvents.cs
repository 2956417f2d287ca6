/*
 * Request callbacks: status, a redirect with location, code and method, data chunks with a last
 * flag, errors, warnings, end and logs. A certificate callback carries an accept array that a
 * handler can set.
 */
namespace QuickBooksAdapter {
    interface IRequestEvents {
        void OnStatus(int code, string message);
        void OnRedirect(string location, int code, string method);
        void OnData(byte[] data, bool last);
        void OnError(int code, string message);
        void OnWarning(int code, string message);
        void OnEnd();
        void OnCertificate(byte[] certificate, string subject, string issuer, string status, bool[] accept);
        void OnLog(string message);
    }
}
