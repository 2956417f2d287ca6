/*
 * Encodes and decodes a nested record structure, where each writer encodes its children into a
 * fresh BerCodec, wraps that content and appends the result to the parent codec. ChunkSerializer
 * holds a list of RecordWriter entries. Each RecordWriter has a header identifier, a body whose
 * decoder is chosen from that identifier, and an optional DirectoryWriter list of TimestampWriter
 * frames. Decoding runs through DecodeTail, which returns the current offset whenever a part is
 * incomplete so decoding can resume from there. The remaining static methods are thin wrappers
 * over framework calls.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;

namespace Codec
{
    internal sealed class ChunkSerializer : BufferedDecoder
    {
        public ChunkSerializer()
        {
            outputOffset = 0x30;
        }

        /// <summary>
        /// Each entry is encoded into a local codec, so if an entry is not a RecordWriter the
        /// exception leaves the caller's codec untouched, even when earlier entries were already
        /// encoded.
        /// </summary>
        public override void WriteTo(BerCodec codec)
        {
            BerCodec content = new BerCodec();
            for (int index = 0; index < Pending.Size(); index++)
            {
                if (!(Pending.Get(index) is RecordWriter))
                {
                    throw new DecodeException(222, ErrorFormatter.GetString(10, 1143080329, null, 5));
                }
                ((RecordWriter)Pending.Get(index)).WriteTo(content);
            }
            content.Wrap(outputOffset);
            codec.Append(content.ReadHeader());
        }

        /// <summary>
        /// Items made here are RecordWriter instances, which is the type WriteTo requires of every
        /// pending entry.
        /// </summary>
        protected internal override Base64Decoder CreateChunk()
        {
            return new RecordWriter();
        }

        internal static string GetAssemblyName<T0>(T0 assembly, short keyA, char keyB) where T0 : Assembly
        {
            // Returns the assembly's full display name; keyA and keyB do not affect the result.
            return assembly.FullName;
        }

        internal static IntPtr GetCertificateInfo(IntPtr certificate, char keyA, short keyB)
        {
            return nsoftware.Sys.Internal.Public.CertMgrLib.GetCertInfo(certificate);
        }
    }

    internal sealed class RecordWriter : Base64Decoder
    {
        internal PayloadTables Header;
        internal WinFormsServiceAdapter Body;
        internal DirectoryWriter Trailer;
        /// <summary>
        /// Records whether the trailer check has already run, so that resumed decoding does not
        /// repeat it.
        /// </summary>
        private StringEquality.Flags flags;

        public RecordWriter()
        {
            Header = new PayloadTables();
            Body = new WinFormsServiceAdapter(160);
            Trailer = new DirectoryWriter();
            // False means the byte after the body has not been inspected yet.
            flags.Value = false;
            outputOffset = 0x30;
        }

        public override void WriteTo(BerCodec codec)
        {
            BerCodec content = new BerCodec();
            Header.WriteTo(content);
            Body.WriteTo(content);
            // The trailer is written only when its ready state is set, either by decoding or
            // directly by a caller.
            if (Trailer.GetReadyState())
            {
                Trailer.SetOutputOffset(0x31);
                Trailer.WriteTo(content);
            }
            content.Wrap(outputOffset);
            codec.Append(content.ReadHeader());
        }

        /// <summary>
        /// The steps run in a fixed order: header, then body, then the optional trailer, then
        /// DecodeGroup. Each incomplete step returns early with the offset reached so far.
        /// </summary>
        protected internal override int DecodeTail(byte[] data, int offset)
        {
            offset = Header.DecodeBytes(data, offset);
            if (!Header.isComplete)
            {
                return offset;
            }
            // The header's identifier selects the body decoder, so a body cannot be decoded until
            // the header is complete.
            if (EqualityChecker.AreEqual(Header.Oid, ErrorFormatter.GetString(offset, 1143080942, null, 7), 665, 737))
            {
                offset = Body.ReadChained(data, offset, new CodecHelpers());
                // A body cut short returns the offset as it stands so decoding can resume.
                if (!Body.isComplete)
                {
                    return offset;
                }
            }
            else if (EqualityChecker.AreEqual(Header.Oid, ConstantLookup.GetString(6, 824803745, 27), 907, 1011))
            {
                offset = Body.ReadChained(data, offset, new CertificateEncoder());
                if (!Body.isComplete)
                {
                    return offset;
                }
            }
            else
            {
                new DecodeException(224, StreamWriter.JoinStrings(ConstantLookup.GetString(6, 824803954, 16), Header.Oid, 311, 341));
                // The exception above is not thrown: a record with an unrecognised identifier is
                // kept, its body read past as an opaque value so decoding stays in step, and
                // callers skip it.
                offset = Body.ReadChained(data, offset, new FinalDecoder());
                if (!Body.isComplete)
                {
                    return offset;
                }
            }
            // The trailer is looked for only when bytes remain after the body, so a record that
            // ends exactly at the body has no trailer.
            if (offset < data.Length)
            {
                if (!flags.Value)
                {
                    // The check runs only once; if DecodeTail is entered again, the earlier result
                    // stands.
                    DetectTrailer(data, offset);
                }
                if (Trailer.GetReadyState())
                {
                    offset = Trailer.DecodeBytes(data, offset);
                }
            }
            // If the peeked byte was not 0x31, for example 0x30, the trailer is skipped and the
            // offset reaches this call unchanged.
            return DecodeGroup(data, offset);
        }

        /// <summary>
        /// Peeks at the byte at offset without advancing the caller's offset, because no offset is
        /// returned, and sets the trailer's ready state from that byte.
        /// </summary>
        private void DetectTrailer(byte[] data, int offset)
        {
            Trailer.SetReadyState(ReadUnsignedByte(data, offset) == 0x31);
            flags.Value = true;
        }

        internal static void AppendItems<T0>(T0 collection, ToolStripItem[] items, short keyA, int keyB) where T0 : ToolStripItemCollection
        {
            collection.AddRange(items);
        }

        /// <summary>
        /// Words and Counters stay null until a caller assigns them.
        /// </summary>
        internal sealed class HashState
        {
            internal uint[] Words;
            internal uint[] Counters;

            internal HashState()
            {
            }
        }
    }

    /// <summary>
    /// Adds nothing to ObjectIdentifierValue; RecordWriter reads only its Oid and isComplete.
    /// </summary>
    internal sealed class PayloadTables : ObjectIdentifierValue
    {
        public PayloadTables()
        {
        }
    }

    internal class FrameWriter : Base64Decoder
    {
        internal ListViewHelper2 Primary = new ListViewHelper2();
        internal GraphicsPainter Secondary = new GraphicsPainter();

        public FrameWriter()
        {
            outputOffset = 0x30;
        }

        public override void WriteTo(BerCodec codec)
        {
            BerCodec content = new BerCodec();
            Primary.WriteTo(content);
            Secondary.WriteTo(content);
            // Unlike the other writers, the wrapping here comes from WrapSequence rather than from
            // outputOffset.
            content.WrapSequence();
            codec.Append(content.ReadHeader());
        }

        /// <summary>
        /// Primary must be complete before Secondary is read, because Secondary starts at the
        /// offset where Primary stopped.
        /// </summary>
        protected internal override int DecodeTail(byte[] data, int offset)
        {
            offset = Primary.DecodeBytes(data, offset);
            if (!Primary.isComplete)
            {
                return offset;
            }
            offset = Secondary.DecodeBytes(data, offset);
            if (!Secondary.isComplete)
            {
                return offset;
            }
            return DecodeGroup(data, offset);
        }

        internal static TimeSpan ElapsedBetween(DateTime end, DateTime start, int keyA, short keyB)
        {
            // The result is negative when end is earlier than start.
            return end - start;
        }

        internal static Assembly GetAssembly<T0>(T0 type, char keyA, int keyB) where T0 : Type
        {
            return type.Assembly;
        }

        internal static void WriteTrace<T0, T1>(T1 listener, T0 message, int keyA, char keyB) where T0 : class where T1 : TraceListener
        {
            // A null message passes the cast, but a message that is a non-string object throws
            // InvalidCastException.
            listener.Write((string)(object)message);
        }
    }

    internal sealed class TimestampWriter : FrameWriter
    {
        public TimestampWriter()
        {
        }

        internal static DateTime GetTimestamp(int keyA, short keyB)
        {
            // Returns local time, not UTC.
            return DateTime.Now;
        }
    }

    internal sealed class DirectoryWriter : BufferedDecoder
    {
        public DirectoryWriter()
        {
            outputOffset = 0x31;
        }

        /// <summary>
        /// Follows the same pattern as ChunkSerializer.WriteTo, but every entry must be a
        /// TimestampWriter.
        /// </summary>
        public override void WriteTo(BerCodec codec)
        {
            BerCodec content = new BerCodec();
            for (int index = 0; index < Pending.Size(); index++)
            {
                if (!(Pending.Get(index) is TimestampWriter))
                {
                    throw new DecodeException(222, ErrorFormatter.GetString(4, 1143079510, null, 5));
                }
                ((TimestampWriter)Pending.Get(index)).WriteTo(content);
            }
            content.Wrap(outputOffset);
            codec.Append(content.ReadHeader());
        }

        protected internal override Base64Decoder CreateChunk()
        {
            return new TimestampWriter();
        }

        internal static System.IO.DirectoryInfo EnsureDirectory<T0>(T0 path, int keyA, char keyB) where T0 : class
        {
            // CreateDirectory succeeds when the directory already exists and returns its
            // DirectoryInfo.
            return System.IO.Directory.CreateDirectory((string)(object)path);
        }
    }
}
