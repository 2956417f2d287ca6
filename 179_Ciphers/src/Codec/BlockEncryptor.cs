/*
 * Encrypts 8-byte blocks by running the forward block routine over the key schedule, whatever the
 * mode.
 */
namespace Codec
{
    internal sealed class BlockEncryptor : Block120
    {
        internal BlockEncryptor(byte[] key, byte[] iv, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding) : base(iv, 8, 8, mode, padding)
        {
            this.keySchedule.Values = BlockTransform.ႳႰ(key);
            bt = true;
            bu = true;
        }
        protected override void ExpandKey()
        {
            BlockTransform.Ⴈ(bx, this.keySchedule.Values);
        }
        static BlockEncryptor()
        {
            PacketCodec.RegisterResourceResolver();
        }
        /// <summary>
        /// Field initializers run before the base constructor, so this table already exists when
        /// the constructor body stores the schedule in it.
        /// </summary>
        private SizeLimitedFileStream.Table keySchedule = new SizeLimitedFileStream.Table();
    }
}
