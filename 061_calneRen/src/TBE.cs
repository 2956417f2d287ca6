/*
 * Holds a key of its own and derives keys from it. Each call to m builds a fresh TBU stream from
 * the key, label and nonce, and returns the first bits/8 bytes.
 */
using System.Windows.Forms;
namespace calneRen
{
    using System.Security.Cryptography;

    sealed class TBE
    {
        private byte[] key;

        internal TBE(byte[] secret)
        {
            this.key = new byte[secret.Length];
            TcN.X(secret, 0, this.key, 0, secret.Length);
        }

        public byte[] m(byte[] label, byte[] nonce, int bits)
        {
            TBU generator = new TBU(this.key, label, nonce);
            byte[] bytes = generator.P(bits, 0);
            return bytes;
        }
    }
}
