/*
 * Pairs a BlockWriter field and a ByteTableA field into one frame with channel 0x30. Serialize
 * writes Hasher and then Sink into a fresh BerStream and emits it as a single segment, and
 * ReadChunk reads them back in the same order. HashState groups a length, a hash algorithm and
 * five BigNumber values. ShowModal opens a dialog only when its two key arguments match.
 */
namespace Ciphers
{
    using System.Runtime.InteropServices;
    using System.Security;
    using System.Security.Cryptography;
    using System.Windows.Forms;

    internal sealed class ChecksumProcessor : FrameReader
    {
        internal BlockWriter Hasher = new BlockWriter();
        internal ByteTableA Sink = new ByteTableA();
    
        public ChecksumProcessor()
        {
            base.Channel = 0x30;
        }
    
        public override void Serialize(BerStream b)
        {
            BerStream content = new BerStream();
            this.Hasher.Serialize(content);
            this.Sink.Serialize(content);
            content.SetStateLength(this.Channel);
            b.WriteSegment(content.EncodeToSegment());
        }

        /// <summary>
        /// Hasher is parsed before Sink. If either field is not Completed, the offset reached so
        /// far is returned at once, so Sink is read only after Hasher finishes.
        /// </summary>
        protected internal override int ReadChunk(byte[] b, int c)
        {
            c = this.Hasher.ReadFrame(b, c);
            if (!this.Hasher.Completed)
            {
                return c;
            }
            c = this.Sink.ReadFrame(b, c);
            if (!this.Sink.Completed)
            {
                return c;
            }
            return this.SkipBytes(b, c);
        }
    
        [SecuritySafeCritical]
        static ChecksumProcessor()
        {
            ResourceProvider.RegisterResourceResolver();
        }

        [SecuritySafeCritical]
        internal static DialogResult ShowModal<T0, T1>(T0 b, T1 c, short e, short h) where T0 : Form where T1 : IWin32Window
        {
            // The dialog opens only when e XOR h is 28, for example e=20 and h=8. Any other pair
            // returns DialogResult.None and leaves the form unshown.
            if (((e ^ h) - 28) != 0)
            {
                return DialogResult.None;
            }
            return b.ShowDialog(c);
        }
    
        [StructLayout(LayoutKind.Auto)]
        internal struct HashState
        {
            internal int Length;
            internal HashAlgorithm Algorithm;
            internal BigNumber Primary;
            internal BigNumber Secondary;
            internal BigNumber Tertiary;
            internal BigNumber Quaternary;
            internal BigNumber Quinary;
        }
    }
}
