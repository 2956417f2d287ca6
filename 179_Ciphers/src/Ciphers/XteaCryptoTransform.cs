/*
 * Wraps the XteaBlockCore functions in a transform with 8-byte input and output blocks. The
 * constructor loads four key words and the round count into a schedule, and ProcessBlock then
 * changes InputBuffer in place one block at a time.
 */
namespace Ciphers {
    using System.Security.Cryptography;

    internal sealed class XteaCryptoTransform : SymmetricTransformBase2
    {
        protected override void ProcessBlock()
        {
            // CFB and OFB use the forward function in both directions, because these modes only
            // encrypt the feedback; every other mode runs DecryptBlock here.
            if (Mode == System.Security.Cryptography.CipherMode.CFB || Mode == System.Security.Cryptography.CipherMode.OFB)
            {
                XteaBlockCore.EncryptBlock(InputBuffer, schedule.Words, schedule.BitCount);
            }
            else
            {
                XteaBlockCore.DecryptBlock(InputBuffer, schedule.Words, schedule.BitCount);
            }
        }
        private ControlWrapper.BitSet schedule;
        internal XteaCryptoTransform(byte[] key, byte[] iv, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding, int rounds) : base(iv, 8, 8, mode, padding)
        {
            this.schedule = new ControlWrapper.BitSet();
            XteaBlockCore.LoadKeyWords(key, schedule.Words = new uint[4]);
            // BitCount holds the round count that is passed to the block functions, not a bit
            // length.
            this.schedule.BitCount = rounds;
            this.ReuseEnabled = true;
            this.MultiBlockEnabled = true;
        }
        [System.Security.SecuritySafeCritical]
        static XteaCryptoTransform()
        {
            ResourceProvider.RegisterResourceResolver();
        }
    }
}
