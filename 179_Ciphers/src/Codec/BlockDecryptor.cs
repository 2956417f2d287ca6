/*
 * Decrypts 8-byte blocks with an int key schedule derived from the key. It picks the forward block
 * routine for CFB and OFB and the other routine for every other mode.
 */
namespace Codec
{
    internal sealed class BlockDecryptor : Block32
    {
        internal BlockDecryptor(byte[] key, byte[] iv, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding) : base(iv, 8, 8, mode, padding)
        {
            if (ca == System.Security.Cryptography.CipherMode.CFB || ca == System.Security.Cryptography.CipherMode.OFB)
            {
                keySchedule = BlockTransform.ႳႰ(key);
            }
            else
            {
                keySchedule = BlockTransform.ႳႰ(key);
            }
            bt = true;
            bu = true;
        }
        protected override void ProcessBlocks()
        {
            bool streamMode;
            if (ca != System.Security.Cryptography.CipherMode.CFB && !(ca == System.Security.Cryptography.CipherMode.OFB))
            {
                streamMode = false;
            }
            else
            {
                streamMode = true;
            }
            // CFB and OFB only ever run the block cipher forward, decrypting by XOR-ing its output
            // with the ciphertext. So they use the same routine that BlockEncryptor.ExpandKey
            // calls.
            if (streamMode)
            {
                BlockTransform.Ⴈ(bx, keySchedule);
            }
            else
            {
                BlockTransform.Ⴃ(bx, keySchedule);
            }
        }
        static BlockDecryptor()
        {
            PacketCodec.RegisterResourceResolver();
        }
        /// <summary>
        /// Computed once in the constructor from the key and reused for every block.
        /// </summary>
        private int[] keySchedule;
        internal sealed class ChainState
        {
            internal BitReader Value;
            internal ChainState()
            {
            }
        }
    }
}
