/*
 * A plain holder of signing settings: a certificate, key bytes that start as ByteDefaults.ekh, and
 * four text fields that start empty.
 */
namespace Compression
{
    internal sealed class SignOptions
    {
        public Certificate Certificate = null;
        public byte[] KeyBytes = ByteDefaults.ekh;
        public string Label = "";
        public string Reason = "";
        public string Location = "";
        public string Contact = "";

        public SignOptions()
        {
        }
    }
}
