/*
 * Parses a frame with channel 0x30 that holds a MarshalHelper text field followed by a
 * ChainedTransform built with 0xa0. The frame is rejected when the text does not equal an expected
 * decoded string. Serialize writes the two fields in that order into one segment. MarshalHelper
 * adds gated Clone and Marshal.PtrToStringUni wrappers. The UintTables class and the WordBuffers
 * struct each pair two uint arrays.
 */
namespace Ciphers
{
    using System;
    using System.Runtime.InteropServices;
    using System.Security;

    internal sealed class ResponseProcessor : FrameReader
    {
        internal MarshalHelper Helper = new MarshalHelper();
        internal ChainedTransform Buffer = new ChainedTransform(0xa0);
    
        public ResponseProcessor()
        {
            base.Channel = 0x30;
        }
    
        public override void Serialize(BerStream b)
        {
            BerStream content = new BerStream();
            this.Helper.Serialize(content);
            this.Buffer.Serialize(content);
            content.SetStateLength(base.Channel);
            b.WriteSegment(content.EncodeToSegment());
        }

        protected internal override int ReadChunk(byte[] b, int c)
        {
            c = this.Helper.ReadFrame(b, c);
            if (!this.Helper.Completed)
            {
                return c;
            }
            // The text is checked as soon as Helper completes and before any Buffer bytes are
            // read. On a mismatch a TextCodecException is thrown with a message built from the
            // received text, so the transform never runs on a frame carrying the wrong text.
            string text = ((Ciphers.Buffer)this.Helper).Text;
            if (!PrimeSieve.StringEquals<string, string>(text, ContextHolder.DecodeString(110437791, 4, typeof(TextHelpers.LayoutBlock64)), 194, 'È'))
            {
                throw new TextCodecException(224, DirectoryScanner.ConcatPaths<string, string>(StringDecoder.DecodeString(657496261, typeof(SessionHandler2), 1), text, 'Ŷ', 291));
            }
            // A new StringChecker is passed to the chained transform on each call that reaches
            // this point. If Buffer is still incomplete, the offset reached so far is returned.
            c = this.Buffer.TransformChained(b, c, new StringChecker());
            if (!this.Buffer.Completed)
            {
                return c;
            }
            return this.SkipBytes(b, c);
        }
    
        [SecuritySafeCritical]
        static ResponseProcessor()
        {
            ResourceProvider.RegisterResourceResolver();
        }

        internal sealed class UintTables
        {
            internal uint[] Words;
            internal uint[] Keys;

            internal UintTables()
            {
            }
        }
    }

    internal sealed class MarshalHelper : Buffer
    {
        public MarshalHelper()
        {
        }
    
        [SecuritySafeCritical]
        static MarshalHelper()
        {
            ResourceProvider.RegisterResourceResolver();
        }

        [SecuritySafeCritical]
        internal static object CloneValue<T0>(T0 b, short c, char e) where T0 : ICloneable
        {
            if (((c ^ e) - 103) != 0)
            {
                return null;
            }
            return b.Clone();
        }

        [SecuritySafeCritical]
        internal static string PtrToString(nint b, int c, int e)
        {
            // The Unicode string at b is read only when e XOR c is 124. Otherwise the method
            // returns null without dereferencing the pointer.
            if (((e ^ c) - 124) != 0)
            {
                return null;
            }
            return Marshal.PtrToStringUni(b);
        }
    
        [StructLayout(LayoutKind.Auto)]
        internal struct WordBuffers
        {
            internal uint[] Words;
            internal uint[] Mask;
        }
    }
}
