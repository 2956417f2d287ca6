/*
 * Derives bytes from a stored secret, as TBE does, but f lets the caller skip offset bytes of the
 * fresh TBU stream first. The array is kept by reference as passed.
 */
using System.Windows.Forms;
namespace calneRen
{
    using System.Security.Cryptography;

    sealed class TBW
    {
        private byte[] key;

        public TBW(byte[] secret)
        {
            this.key = secret;
        }

        public byte[] f(byte[] label, byte[] nonce, int bits, int offset)
        {
            TBU generator = new TBU(this.key, label, nonce);
            return generator.P(bits, offset);
        }
    }
}
