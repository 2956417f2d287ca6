/*
 * Writes and reads three ChunkDecoder stages as one BER element tagged with outputOffset, which
 * the constructor sets to 48. WriteTo serialises the stages in field order into a scratch
 * BerCodec, then tags it and writes the result to the target. DecodeTail reads the stages back in
 * the same order and stops at the first stage that is not complete. The other static members wrap
 * Application, Convert, string.Format, TextBoxBase and CertLib calls, and each makes its call only
 * when its two key arguments pass an XOR check.
 */
using System;
using System.Windows.Forms;
using nsoftware.Sys.Internal.Public;

namespace Codec
{
    internal sealed class SegmentWriter : Base64Decoder
    {
        internal ChunkDecoder FirstStage = new ChunkDecoder();
        internal ChunkDecoder SecondStage = new ChunkDecoder();
        internal ChunkDecoder ThirdStage = new ChunkDecoder();
        public SegmentWriter()
        {
            outputOffset = 48;
        }

        /// <summary>
        /// The stages must be written in the same order that DecodeTail reads them. Swapping them
        /// here without changing DecodeTail would hand each stage another stage's bytes.
        /// </summary>
        public override void WriteTo(BerCodec target)
        {
            BerCodec content = new BerCodec();
            FirstStage.WriteTo(content);
            SecondStage.WriteTo(content);
            ThirdStage.WriteTo(content);
            content.WriteTag(outputOffset);
            target.Write(content.ReadHeader());
        }

        /// <summary>
        /// Each stage starts reading where the previous stage stopped. A stage that is not yet
        /// complete ends the call with the offset it reached. DecodeGroup runs only after all three
        /// stages report isComplete.
        /// </summary>
        protected internal override int DecodeTail(byte[] data, int offset)
        {
            offset = FirstStage.DecodeBytes(data, offset);
            if (!FirstStage.isComplete)
            {
                return offset;
            }

            offset = SecondStage.DecodeBytes(data, offset);
            if (!SecondStage.isComplete)
            {
                return offset;
            }

            offset = ThirdStage.DecodeBytes(data, offset);
            if (!ThirdStage.isComplete)
            {
                return offset;
            }

            return DecodeGroup(data, offset);
        }

        static SegmentWriter()
        {
            PacketCodec.RegisterResourceResolver();
        }

        internal static void InitializeUi(short key1, short key2)
        {
            if ((key1 ^ key2) == 13)
            {
                Application.EnableVisualStyles();
            }
        }

        /// <summary>
        /// toBase goes to Convert.ToString(long, int), which accepts only 2, 8, 10 or 16 and throws
        /// ArgumentException for any other base.
        /// </summary>
        internal static string FormatValue(long value, int toBase, int key1, char key2)
        {
            if ((key1 ^ key2) == 123)
            {
                return Convert.ToString(value, toBase);
            }

            return null;
        }

        internal static string GetSelectedText<T0>(T0 textBox, char key1, int key2) where T0 : TextBoxBase
        {
            if ((key1 ^ key2) == 13)
            {
                return textBox.SelectedText;
            }

            return null;
        }

        /// <summary>
        /// format is cast to string, so a non-null T0 that is not a string throws
        /// InvalidCastException.
        /// </summary>
        internal static string FormatText<T0>(T0 format, object[] args, short key1, int key2) where T0 : class
        {
            if ((key1 ^ key2) == 33)
            {
                return string.Format((string)(object)format, args);
            }

            return null;
        }

        /// <summary>
        /// A failed key check returns the input handle unchanged instead of a looked-up issuer.
        /// </summary>
        internal static nint FindIssuer<T0, T1>(nint handle, T1 first, T0 second, char key1, short key2) where T0 : class where T1 : class
        {
            if ((key2 ^ key1) == 1)
            {
                return CertLib.FindCertIssuer(handle, (string)(object)first, (string)(object)second);
            }

            return handle;
        }
    }
}
