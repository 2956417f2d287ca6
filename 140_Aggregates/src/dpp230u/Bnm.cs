/*
 * Keeps a private copy of a secret and derives keys of a requested bit length from it through BnJ
 * with a label and a nonce.
 */
using System.Security.Cryptography;

namespace dpp230u
{
    internal sealed class Bnm
    {
        private byte[] key;

        internal Bnm(byte[] secret)
        {
            key = new byte[secret.Length];
            BdW.c(secret, 0, key, 0, secret.Length);
        }

        /// <summary>
        /// Builds a new BnJ from the stored key, label and nonce for each call and asks it for bits
        /// bits at offset 0. For example, 192 is used for a signature key and 256 for an encryption
        /// key.
        /// </summary>
        public byte[] i(byte[] label, byte[] nonce, int bits)
        {
            BnJ derivation = new BnJ(key, label, nonce);
            byte[] result = derivation.J(bits, 0);
            return result;
        }
    }
}
