/*
 * Encodes and parses BER-style tagged elements through FrameReader subclasses that share one
 * pattern. Serialize writes the content into a scratch BerStream, tags it with Channel and appends
 * it as one segment to the parent stream. ReadFrame and ReadChunk take a buffer and an offset and
 * return the offset reached. PacketReader chooses its form from the low four bits of the tag and
 * hands parsing to a child reader. MessageEncoder reads a Buffer and then a ChainedTransform whose
 * inner reader depends on the Buffer's string. StreamFactory writes and reads a run of Buffer
 * children.
 */
namespace Ciphers {
    internal sealed class PacketReader : FrameReader {
        internal string Payload2 = StringTable.DecodeString(1115147798, 4, null);
        internal int StateIndex = 0;
        public PacketReader() {
            Channel = 160;
        }
        public override void Serialize(BerStream b) {
            BerStream stream = new BerStream();
            stream.SetStateLength(Channel);
            // StateIndex keeps the selector, which is the low four bits of Channel. For example,
            // Channel 0x87 gives 7.
            this.StateIndex = Channel & 15;
            switch (Channel & 15) {
            case 1:
            case 2:
            case 6:
                stream.WriteBytes(ByteConverter.EncodeDefault(Payload2));
                break;
            case 7:
                // Payload2 is split on a separator and must give exactly four parts, otherwise
                // nothing is written.
                string[] parts = ByteConverter.SplitOn(Payload2, StringTable.DecodeString(1115147780, 3, null)) as string[];
                if (parts.Length != 4) {
                    throw new TextCodecException(DirectoryScanner.ConcatPaths<string, string>(Payload2, CertificateSlot.ResolveString(11L, 4, 417221980), '˂', 663));
                }
                byte[] address = new byte[4];
                // Each parsed part is masked to its low eight bits, so 300 would be stored as 44.
                address[0] = (byte)(LengthHelper.Ⴐ<string>(parts[0], 743, 717) & 255);
                address[1] = (byte)(LengthHelper.Ⴐ<string>(parts[1], 448, 490) & 255);
                address[2] = (byte)(LengthHelper.Ⴐ<string>(parts[2], 173, 135) & 255);
                address[3] = (byte)(LengthHelper.Ⴐ<string>(parts[3], 384, 426) & 255);
                stream.WriteBytes(address);
                break;
            // Serializing rejects every other selector, including 0.
            default:
                throw new TextCodecException(string.Concat((object)StringResolver.DecodeString(null, 5, null, 985242662), (object)Channel, (object)Program.DecryptString(620698282, typeof(CoreHelpers), 8, null)));
            }
            b.WriteSegment(stream.EncodeToSegment());
        }
        /// <summary>
        /// b is the input buffer and c is the offset of this element's tag byte. At or past the end
        /// of the buffer the offset comes back unchanged.
        /// </summary>
        public override int ReadFrame(byte[] b, int c) {
            if (c >= b.Length) {
                return c;
            }
            int start = c;
            FrameReader reader;
            int tag = ReadByte(b, c) & 15;
            this.StateIndex = tag;
            switch (tag) {
            case 0:
                reader = new MessageEncoder();
                break;
            case 1:
            case 2:
            case 6:
                reader = new PacketCodecC();
                break;
            case 7:
                reader = new BlockWriter();
                break;
            default:
                throw new TextCodecException(446, Program.DecryptString(620699237, typeof(BlockWriter), 8, null));
            }
            // Channel is normalized to the selector with bit 0x80 set. For example, tag 7 becomes
            // 0x87 (135).
            Channel = tag | 128;
            // The child gets the byte at c as its own channel and parses the whole element
            // starting at c.
            reader.SetChannel(ReadByte(b, c));
            c = reader.ReadFrame(b, c);
            // If the child did not finish, the original start offset is returned, so the caller
            // can retry the whole element once more data is present.
            if (!reader.Completed) {
                return start;
            }
            // For selector 0, and only when the Buffer's string matches one particular value, the
            // nested payload is read as text.
            if (tag == 0 && PrimeSieve.StringEquals<string, string>(((MessageEncoder)reader).Encoder.Ⴐ, EncodedRecord.DecodeString(null, 2130583683, 2, c), 305, 'Ļ')) {
                byte[] value = ((MessageEncoder)reader).Secondary.Inner.Payload;
                int length = 0;
                // The text ends at the first zero byte. For bytes 41 42 00 43 the length is 2.
                while (length < value.Length && value[length] != 0) {
                    length++;
                }
                Payload2 = ByteConverter.DecodeRange(value, 0, length);
            } else if (tag == 7 && reader.Payload.Length == 4) {
                // When selector 7 has exactly four bytes, they alternate with three separator
                // strings to form Payload2. Any other length falls through to UTF-8 decoding.
                object[] values = new object[7];
                values[0] = reader.Payload[0] & 255;
                values[1] = StringTable.DecodeString(1115147781, 2, null);
                values[2] = reader.Payload[1] & 255;
                values[3] = StringTable.DecodeString(1115147776, 7, null);
                values[4] = reader.Payload[2] & 255;
                values[5] = StringTable.DecodeString(1115147783, 0, null);
                values[6] = reader.Payload[3] & 255;
                Payload2 = StringHelpers.JoinValues(values, 'ƫ', 'ǟ');
            } else {
                Payload2 = ByteConverter.DecodeUtf8(reader.Payload);
            }
            // Offset and ChunkLength are copied from the child, so this reader reports the child's
            // position.
            Offset = reader.Offset;
            ChunkLength = reader.ChunkLength;
            c = SkipBytes(b, c);
            return c;
        }
    }
    internal sealed class MessageEncoder : FrameReader {
        internal Buffer Encoder = new Buffer();
        internal ChainedTransform Secondary = new ChainedTransform(160);
        public MessageEncoder() {
            Channel = 48;
        }
        public override void Serialize(BerStream b) {
            BerStream stream = new BerStream();
            Encoder.Serialize(stream);
            Secondary.Serialize(stream);
            stream.SetStateLength(Channel);
            b.WriteSegment(stream.EncodeToSegment());
        }
        /// <summary>
        /// If the Buffer is incomplete, this returns the offset it reached, not the start offset.
        /// </summary>
        protected internal override int ReadChunk(byte[] b, int c) {
            c = Encoder.ReadFrame(b, c);
            if (!Encoder.Completed) {
                return c;
            }
            // One string value parses Secondary with a ConfigWriter and a second value parses it
            // with a BlockWriter. Any other value leaves Secondary unread.
            if (PrimeSieve.StringEquals<string, string>(Encoder.Ⴐ, EncodedRecord.DecodeString(null, 2130583687, 6, c), 313, 'ĳ')) {
                c = Secondary.TransformChained(b, c, new ConfigWriter());
                if (!Secondary.Completed) {
                    return c;
                }
            } else if (PrimeSieve.StringEquals<string, string>(Encoder.Ⴐ, StringTable2.DecodeString(1617506537, typeof(FallbackTypeInfo), 1), 158, '\u0094')) {
                c = Secondary.TransformChained(b, c, new BlockWriter());
                if (!Secondary.Completed) {
                    return c;
                }
            }
            c = SkipBytes(b, c);
            return c;
        }
        [System.Security.SecuritySafeCritical]
        static MessageEncoder() {
            ResourceProvider.RegisterResourceResolver();
        }
        [System.Security.SecuritySafeCritical]
        internal static byte[] MemoryToBytes<T0>(T0 stream, short key1, short key2) where T0 : System.IO.MemoryStream {
            return stream.ToArray();
        }
        [System.Security.SecuritySafeCritical]
        internal static string FormatNumber(long value, int radix, char key1, int key2) {
            return System.Convert.ToString(value, radix);
        }
        [System.Security.SecuritySafeCritical]
        internal static bool ExportCertificateStore<T0>(System.IntPtr store, nsoftware.Sys.Internal.Public.CRYPT_BLOB blob, T0 password, uint flags, short key1, short key2) where T0 : class {
            // A password that is not a string reaches the export call as null because of the as
            // cast.
            return nsoftware.Sys.Internal.Public.WinSSL.PFXExportCertStore(store, blob, password as string, flags);
        }
        /// <summary>
        /// Holds a CacheKey and a BigNumber with no logic of its own.
        /// </summary>
        internal sealed class ConnectionContext {
            internal CacheKey Keys;
            internal BigNumber Parameters;
            internal ConnectionContext() {
            }
        }
    }
    internal sealed class StreamFactory : ChildContainer {
        public StreamFactory() {
            Channel = 48;
        }
        public override void Serialize(BerStream b) {
            BerStream stream = new BerStream();
            // Any item that is not a Buffer throws before anything is written to b.
            for (int index = 0; index < items.Size(); index++) {
                if (!(items.Get(index) is Buffer)) {
                    throw new TextCodecException(222, SecureBlobLoader.DecodeString(6, 1889565537, 'ü'));
                }
                ((Buffer)items.Get(index)).Serialize(stream);
            }
            stream.SetStateLength(Channel);
            b.WriteSegment(stream.EncodeToSegment());
        }
        /// <summary>
        /// During reading, each child element is parsed into a fresh Buffer.
        /// </summary>
        protected internal override FrameReader CreateChild() {
            return new Buffer();
        }
        [System.Security.SecuritySafeCritical]
        static StreamFactory() {
            ResourceProvider.RegisterResourceResolver();
        }
    }
    /// <summary>
    /// Adds only the static resolver registration to BlockWriter.
    /// </summary>
    internal sealed class SessionHandler2 : BlockWriter {
        public SessionHandler2() {
        }
        [System.Security.SecuritySafeCritical]
        static SessionHandler2() {
            ResourceProvider.RegisterResourceResolver();
        }
    }
    internal sealed class NumericBinder : BufferedCodec {
        public NumericBinder() {
        }
        [System.Security.SecuritySafeCritical]
        static NumericBinder() {
            ResourceProvider.RegisterResourceResolver();
        }
        [System.Security.SecuritySafeCritical]
        internal static void SetMinimum<T0>(T0 control, decimal minimum, char key1, short key2) where T0 : System.Windows.Forms.NumericUpDown {
            // By WinForms rules, a minimum above Maximum also raises Maximum, and a Value below
            // the new minimum is raised to it.
            control.Minimum = minimum;
        }
    }
}
