/*
 * Declares the same three callbacks as IAuthEvents (error, credentials and certificate), but does
 * not inherit from it.
 */
namespace QuickBooksAdapter {
    interface ICredentialEvents {
        void OnError(int code, string message);
        void OnCredentials(string realm, string scheme, string user, string password);
        void OnCertificate(string host, string subject, string issuer, byte[] certificate);
    }
}
