/*
 * Decrypts 16-byte blocks with a key that is expanded once in the constructor into 40 round-key
 * words and 1024 table words. Both arrays are handed to BlockEngine for every block, and the IV,
 * mode and padding go to the Block32 base.
 */
namespace Codec
{
    internal sealed class CipherDecryptor2 : Block32
    {
        private uint[] sBoxes;
        private FallbackWriter.WordBuffer roundKeys;
        internal CipherDecryptor2(byte[] key, byte[] iv, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding)
                : base(iv, 16, 16, mode, padding)
        {
            roundKeys.Words = new uint[40];
            sBoxes = new uint[1024];
            BlockEngine.ScheduleKey(key, roundKeys.Words, sBoxes);
            canReuseTransform = true;
            canTransformMultipleBlocks = true;
        }
        
        protected override void DecryptBlocks()
        {
            // CFB and OFB produce their keystream with the forward cipher in both directions, so
            // decryption in these modes runs EncryptBlock.
            if (cipherMode == System.Security.Cryptography.CipherMode.CFB || cipherMode == System.Security.Cryptography.CipherMode.OFB)
            {
                BlockEngine.EncryptBlock(blockBuffer, roundKeys.Words, sBoxes);
            }
            else
            {
                BlockEngine.DecryptBlock(blockBuffer, roundKeys.Words, sBoxes);
            }
        }
    }
}
