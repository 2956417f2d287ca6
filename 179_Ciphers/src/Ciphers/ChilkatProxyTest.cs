/*
 * Maps elements of a BER stream onto small reader classes, each of which keeps a tag number in
 * Channel and writes its value back out with that tag through BerStream in Serialize. Subclasses
 * that need a typed value override ResetChannel to turn the ChunkLength bytes of Payload into that
 * value: a signed integer, a dotted object identifier or UTF-8 text. The others keep Payload as
 * raw bytes and differ only in their default tag. ResetChannel reads Payload, so Payload and
 * ChunkLength must be filled before it is called.
 */
namespace Ciphers {
    internal class ByteTableA : FrameReader {
        internal int Value;
        public ByteTableA() {
            Channel = 2;
        }
        public override void Serialize(BerStream stream) {
            stream.Asn1Codec(Value, Channel);
        }
        protected internal override void ResetChannel() {
            // The value is built in a 32-bit int, so more than four content bytes cannot fit and
            // are rejected.
            if (ChunkLength > 4) {
                throw new TextCodecException(446, Program.DecryptString(620699246, typeof(SymmetricTransformBase2), 3, null));
            }
            // Seeding with -1 when the first byte's top bit is set sign-extends two's complement
            // before the bytes are shifted in big-endian; bytes FF 7F give -1<<8|FF = -1, then
            // -1<<8|7F = -129.
            Value = (Payload[0] & 128) != 0 ? -1 : 0;
            for (int index = 0; index < ChunkLength; index++) {
                Value = Value << 8 | Payload[index] & 255;
            }
        }
    }
    internal class BranchNode : FrameReader {
        public BranchNode() {
            Channel = 2;
        }
        /// <summary>
        /// ResetChannel is not overridden here, so the content stays as raw Payload bytes even
        /// though the default tag is the same as ByteTableA's.
        /// </summary>
        public override void Serialize(BerStream stream) {
            stream.WriteTaggedBytes(Payload, Channel);
        }
        [System.Security.SecuritySafeCritical]
        static BranchNode() {
            ResourceProvider.RegisterResourceResolver();
        }
        internal sealed class CodecOptions {
            internal string Name;
            internal int Tag;
            internal int Length;
            internal int Offset;
            internal int Flags;
            internal bool IsConstructed;
            internal bool IsIndefinite;
            internal byte[] Data;
            internal byte[] Key;
            internal string Encoding;
            internal MelmeTro.core.j2cs.CoreStream Stream;
            internal bool IsOpen;
            internal long Position;
            internal long TotalLength;
            internal bool IsComplete;
            internal bool IsTruncated;
            internal bool IsFinal;
            internal string Text;
            internal CodecOptions() {
            }
        }
        internal sealed class DecoderState {
            internal bool IsDone;
            internal bool HasError;
            internal DecoderState() {
            }
        }
    }
    internal class Buffer : FrameReader {
        internal string Value;
        public Buffer() {
            Channel = 6;
        }
        public override void Serialize(BerStream stream) {
            stream.WriteOidWithTag(Value, Channel);
        }
        protected internal override void ResetChannel() {
            Value = FormatArcs(this.ReadArcs());
        }
        private int[] ReadArcs() {
            // Slot 0 stays free so the first decoded value, which carries two arcs, can be split
            // into slots 0 and 1 at the end; count therefore starts at 1, and at most 254 values
            // are stored before the limit check throws.
            int count = 1;
            int[] arcs = new int[255];
            if (ChunkLength == 0) {
                throw new TextCodecException(446, Program.DecryptString(620699237, typeof(StringChecker), 8, null));
            }
            int index = 0;
            int remaining = ChunkLength;
            while (remaining > 0) {
                int value = 0;
                int current;
                // Each arc is base-128 big-endian, and a set high bit on a byte means another byte
                // follows.
                do {
                    current = Payload[index++] & 255;
                    // If any of the top seven bits is already set, the next shift by 7 would push
                    // bits out of the int, so the arc is rejected as too large.
                    if ((value & 4261412864L) != 0L) {
                        throw new TextCodecException(446, StringTable2.DecodeString(1617504819, typeof(EnumerationException), 8));
                    }
                    value = (value << 7) + (current & 127);
                    remaining--;
                } while ((current & 128) != 0);
                if (count == 255) {
                    throw new TextCodecException(446, CipherTransform.JoinAsString<object, object, object>(StringResolver.DecodeString(null, 0, null, 985242095), 255, Program.DecryptString(620699291, typeof(ResourceBlob), 0, null), 'ʔ', '˭'));
                }
                arcs[count++] = value;
            }
            int[] result = new int[count];
            GeneralHelpers.CopyArray(arcs, 0, result, 0, count);
            // For content 2A 86 48, the decoded values are 42 and 6*128+72 = 840; 42 splits into
            // 42/40 = 1 and 42%40 = 2, giving the arcs 1, 2 and 840.
            int first = result[1];
            result[0] = first / 40;
            result[1] = first % 40;
            return result;
        }
        private static string FormatArcs(int[] arcs) {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            int length = arcs.Length;
            for (int index = 0; index < length; index++) {
                // Masking with 0xFFFFFFFF widens each arc to an unsigned long, so an arc that uses
                // bit 31 prints as a positive number; the arcs above produce "1.2.840".
                builder.Append(4294967295L & arcs[index]);
                if (index < length - 1) {
                    builder.Append('.');
                }
            }
            return builder.ToString();
        }
        [System.Security.SecuritySafeCritical]
        static Buffer() {
            ResourceProvider.RegisterResourceResolver();
        }
    }
    internal sealed class LengthHelper : FrameReader {
        internal string Text = StringTable.DecodeString(1115147802, 8, null);
        public LengthHelper() {
            Channel = 23;
            this.SetEnabled(false);
        }
        public override void Serialize(BerStream stream) {
            stream.WriteTaggedBytes(ByteConverter.EncodeDefault(Text), Channel);
        }
        protected internal override void ResetChannel() {
            Text = ByteConverter.DecodeUtf8(base.Payload);
            // Adopting the tag byte just read, instead of the default, makes Serialize write the
            // element back with the same tag it arrived with.
            Channel = CurrentByte;
        }
        [System.Security.SecuritySafeCritical]
        static LengthHelper() {
            ResourceProvider.RegisterResourceResolver();
        }
        internal sealed class Credentials {
            internal string Name;
            internal byte[] Secret;
            internal Credentials() {
            }
        }
    }
    internal class BlockWriter : FrameReader {
        public BlockWriter() {
            Channel = 4;
        }
        /// <summary>
        /// The given array is stored as the content by reference, and Serialize writes that same
        /// array.
        /// </summary>
        public BlockWriter(byte[] data) {
            Channel = 4;
            Payload = data;
        }
        public override void Serialize(BerStream stream) {
            stream.WriteTaggedBytes(Payload, Channel);
        }
        [System.Security.SecuritySafeCritical]
        static BlockWriter() {
            ResourceProvider.RegisterResourceResolver();
        }
    }
    internal sealed class PacketCodecC : BlockWriter {
        public PacketCodecC() {
            // The base constructor sets tag 4 first and this line overrides it, so only the tag
            // differs and Serialize is inherited unchanged.
            Channel = 22;
        }
        [System.Security.SecuritySafeCritical]
        static PacketCodecC() {
            ResourceProvider.RegisterResourceResolver();
        }
    }
}
