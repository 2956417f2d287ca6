/*
 * Signing and verification callbacks with data, algorithm, subject and issuer. Signing also
 * reports an offset and count, and verification a validity flag. Errors, indexed status, messages
 * and logs round it out.
 */
namespace QuickBooksAdapter {
    interface ISignatureEvents {
        void OnSign(byte[] data, string algorithm, string subject, string issuer, int offset, int count);
        void OnVerify(byte[] data, string algorithm, string subject, string issuer, bool valid);
        void OnError(int code, string message);
        void OnStatus(string name, int code, string message, int index);
        void OnMessage(int code, string message, string detail);
        void OnLog(string message);
    }
}
