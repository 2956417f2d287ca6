/*
 * Forwards each IRsaEngine call to one EcPointEncoder instance, passing arguments through
 * unchanged and returning its results. SetRsaKey swaps in a fresh instance before handing it the
 * key.
 */
using System;

namespace QueryRewriting
{
    internal sealed class RsaAlgorithm : IRsaEngine
    {
        private EcPointEncoder engine = new EcPointEncoder();

        /// <summary>
        /// Replacing the instance first means no state from an earlier key reaches the new one.
        /// </summary>
        public void SetRsaKey(EcKey key)
        {
            engine = new EcPointEncoder();
            engine.V(key);
        }

        public void ResetRsa()
        {
            // Calls R() on the key returned by engine.X(), the same method GetRsaKey uses.
            engine.X().R();
        }

        public EcKey GetRsaKey()
        {
            EcKey key = engine.X();
            return key;
        }

        /// <summary>
        /// engine.F(keySize) runs before engine.b(true) on the same instance, and the key from
        /// b(true) is returned.
        /// </summary>
        public EcKey GetKeyFor(Int32 keySize)
        {
            engine.F(keySize);
            EcKey key = engine.b(true);
            return key;
        }

        public void SelectKey(Int32 value)
        {
            engine.J(value);
        }

        public Byte[] EncryptBlock(Byte[] data)
        {
            Byte[] result = engine.l(data);
            return result;
        }

        public Boolean VerifyBlock(Byte[] data, Byte[] signature)
        {
            Boolean valid = engine.D(data, signature);
            return valid;
        }

        public Byte[] SignBlock(Byte[] data, Boolean option, Byte[] extra)
        {
            Byte[] signature = engine.U(data, option, extra);
            return signature;
        }

        public Boolean CheckSignature(Byte[] data, Byte[] signature, Boolean option, Byte[] extra)
        {
            Boolean valid = engine.A(data, signature, option, extra);
            return valid;
        }

        public Byte[] WrapKey(EcKey key, Int32 size, Byte[] first, Byte[] second, Byte[] third)
        {
            Byte[] result = engine.R(key, size, first, second, third);
            return result;
        }

        public Byte[] UnwrapKey(EcKey key, String algorithm, Byte[] first, Byte[] second, Byte[] third, Byte[] fourth, Byte[] fifth)
        {
            Byte[] result = engine.B(key, algorithm, first, second, third, fourth, fifth);
            return result;
        }
    }
}
