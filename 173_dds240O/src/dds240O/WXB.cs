/*
 * Passes every written byte range to an inner dmg and also feeds it into a HashAlgorithm, so a
 * digest of all written data is available once writing ends. Each write goes to the inner target
 * first and then into the hash. The hash is finalized at most once, by B or by zq, and B returns
 * the digest bytes through ddq.J.
 */
namespace dds240O
{
    using System.IO;
    using System.Security.Cryptography;
    internal sealed class WXB : dmg
    {
        internal WXB(string b, dmg c)
            : this(ddq.a(b), c)
        {
        }
        private HashAlgorithm hash = null;
        private dmg inner = null;
        private bool finished = false;
        internal WXB(HashAlgorithm b, dmg c)
        {
            hash = b;
            inner = c;
        }
        public override void fe(int b)
        {
            DH(new byte[1]{
                (byte)b
            }, 0, 1);
        }
        public override void fe(byte[] b)
        {
            DH(b, 0, (b).Length);
        }
        public override void DH(byte[] b, int c, int e)
        {
            inner.DH(b, c, e);
            try
            {
                // Output buffer and offset equal the input, so TransformBlock leaves the caller's
                // bytes as they are; a hash failure surfaces as IOException after the inner write
                // has already happened.
                hash.TransformBlock(b, c, e, b, c);
            }
            catch (CryptographicException)
            {
                throw new IOException("Could not compute hash.");
            }
        }
        private void Finish()
        {
            try
            {
                try
                {
                    hash.TransformFinalBlock(dgz.u, 0, 0);
                }
                catch (CryptographicException)
                {
                    throw new WIk(751, "Could not compute hash.");
                }
            }
            finally
            {
                // Set in finally, so a failed finalization is not attempted again by a later B or
                // zq.
                finished = (true);
            }
        }
        public byte[] B()
        {
            byte[] b;
            bool c = (finished);
            if (!c)
                Finish();
            b = ddq.J(hash);
            return b;
        }
        public override void zW()
        {
            (inner).zW();
        }
        public override void zq()
        {
            zW();
            inner.zq();
            bool b = (finished);
            if (!b)
                Finish();
        }
    }
}
