/*
 * Socket callbacks with the same members as ISecureEvents and ITlsEvents. A handler can set
 * elements of the accept array.
 */
namespace QuickBooksAdapter {
    interface ISocketEvents {
        void OnError(int code, string message);
        void OnCertificate(byte[] certificate, string subject, string issuer, string status, bool[] accept);
        void OnLog(string message);
        void OnInfo(string message);
        void OnStatus(int code, string message);
    }
}
