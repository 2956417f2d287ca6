/*
 * Reads and writes HTTP/3 frames, each a type followed by a length-prefixed payload, on a
 * PacketBuffer3. The base class holds the raw payload. WriteTo first lets a subclass rebuild that
 * payload from its fields through SerializePayload, and LoadPayload hands a received payload to
 * ParsePayload so the subclass can fill its fields. ReadFrame is the entry point for incoming
 * bytes: it maps the type to one of seven subclasses, skips frames of other types, and drops
 * consumed bytes from the buffer front, so repeated calls walk a stream frame by frame.
 * CancelPush, Settings, PushPromise, Goaway and MaxPushId override both hooks, while Data and
 * Headers carry their payload as is.
 */
using System;
using System.Text;
using System.Data.Common;
using System.Data.Odbc;


using System.Transactions;


namespace DataProvider
{
    /*
     * Base protocol's frame in Control/Request Streams, RFC9114 7.2
     */
    internal class Http3Frame
    {
        // frame type
        protected internal long frameType = 0;

        // it's technically an empty buffer if it has no data
        protected internal byte[] payload = ByteConstants.DefaultKey;

        public long GetFrameType() { return this.frameType; }

        /// <summary>
        /// Serializing before writing keeps the written bytes in step with the subclass fields.
        /// Without it, a frame whose fields were changed through setters would go out with its old
        /// payload, and the written length would describe that old payload.
        /// </summary>
        public void WriteTo(PacketBuffer3 stream)
        {
            this.SerializePayload();

            stream.WriteVarInt(this.frameType); // Type
            stream.WriteLengthPrefixed(this.payload);
        }

        /// <summary>
        /// ParsePayload is skipped for an empty payload, so the fields keep their constructor
        /// defaults. For example, an empty SETTINGS frame leaves blocked streams at 10, while any
        /// non-empty one first zeroes it before reading.
        /// </summary>
        public void LoadPayload(byte[] payload)
        {
            this.payload = StringHelper.Copy(payload);
            if (this.payload.Length > 0)
            {
                this.ParsePayload();
            }
        }

        // some frame needs these methods to serialize/deserialize the payload
        protected internal virtual void SerializePayload()
        {
        }

        protected internal virtual void ParsePayload()
        {
        }

        /// <summary>
        /// A null argument is replaced by ByteConstants.DefaultKey, so payload is never null and
        /// every ToString can read its Length.
        /// </summary>
        protected internal void SetPayload(byte[] payload)
        {
            if (payload == null)
            {
                this.payload = ByteConstants.DefaultKey;
                return;
            }
            this.payload = StringHelper.Copy(payload);
        }

        /// <summary>
        /// Returns null and restores the position in three cases: fewer than two bytes are present,
        /// the type or length cannot be read, or the announced payload is not fully buffered. The
        /// caller then appends more data and calls again. On success, the frame's bytes and
        /// everything before them are removed from the buffer, which is rewound so the next frame
        /// begins at position 0.
        /// </summary>
        public static Http3Frame ReadFrame(PacketBuffer3 stream)
        {
            // If the data is incomplete, a null is returned, and the data reader can resume
            // to read anything from the last point of the stream.
            Http3Frame frm;

            // Reached again after a frame of unknown type is skipped, so one call can step over
            // several such frames before returning a known frame or null.
            nextFrame:
            if (stream.GetLength() < 2) // 1 byte for FrmType and 1 byte for Length?
            {
                return null;
            }

            long fos0 = -1;
            long fos = -1;
            // Start of the frame header, used to undo a partial read so no bytes are lost when
            // more data is still to come.
            int fos2 = stream.GetPosition();
            frm = null;
            try
            {
                // fos0 is the frame type and fos is the payload length in bytes.
                fos0 = stream.ReadVarInt();
                fos = stream.ReadVarInt();
            }
            catch (Exception)
            {
                stream.SetPosition(fos2);
                return null;
            }
            // Example: a length of 5 with only 3 payload bytes remaining fails this test. Nothing
            // is consumed, and the frame is read in full once the last two bytes arrive.
            if (fos < 0 || stream.RemainingCount() < fos)
            {
                stream.SetPosition(fos2);
                return null;
            }

            // Each known type constructs the subclass whose constructor sets that same frameType,
            // so GetFrameType on the result equals the value read here and the session's casts
            // match.
            switch (fos0)
            {
                case 0x00:
                    frm = new DataFrame();
                    break;
                case 0x01:
                    frm = new HeadersFrame();
                    break;
                case 0x03:
                    frm = new CancelPushFrame();
                    break;
                case 0x04:
                    frm = new SettingsFrame();
                    break;
                case 0x05:
                    frm = new PushPromiseFrame();
                    break;
                case 0x07:
                    frm = new GoawayFrame();
                    break;
                case 0x0D:
                    frm = new MaxPushIdFrame();
                    break;
                default:
                    // Frames of any other type are read past, payload included, and discarded
                    // before the next frame is looked for.
                    if (fos > 0)
                    {
                        stream.ReadBytes((int)fos);
                    }
                    // Drops the skipped frame so the retry starts at position 0 with only unread
                    // bytes in the buffer.
                    stream.RemoveRange(0, stream.GetPosition());
                    stream.Rewind();
                    goto nextFrame;
            }

            // LoadPayload runs the subclass parser outside the try block above, so an exception
            // from a malformed payload reaches the caller instead of turning into null.
            frm.LoadPayload(stream.ReadBytes((int)fos));

            // discard it already!
            stream.RemoveRange(0, stream.GetPosition());
            stream.Rewind();
            return frm;
        }
    }

    // ---------------------

    internal sealed class DataFrame : Http3Frame
    {
        public DataFrame()
            : base()
        {
            this.frameType = 0x0000;
        }

        /// <summary>
        /// No parsing applies to DATA; the whole payload is the body chunk.
        /// </summary>
        public byte[] GetData()
        {
            byte[] val = this.payload;
            return val;
        }

        /// <summary>
        /// Null becomes ByteConstants.DefaultKey through SetPayload.
        /// </summary>
        public void SetData(byte[] payload)
        {
            base.SetPayload(payload);
        }

        public override String ToString()
        {
            // Initializes a new instance of the StringBuilder class
            StringBuilder sb = new StringBuilder();

            sb.Append("[Http3.Data] Length(" + this.payload.Length + "), Payload(" + StringHelper.BytesToString(this.payload) + ")");

            String val = sb.ToString();
            return val;
        }
    }

    internal sealed class HeadersFrame : Http3Frame
    {
        public HeadersFrame()
            : base()
        {
            this.frameType = 0x0001;
        }

        /// <summary>
        /// The whole payload is the QPACK-encoded field section; decoding it is left to the
        /// session's QpackCodec.
        /// </summary>
        public byte[] GetFieldSection()
        {
            byte[] val = payload;
            return val;
        }

        public void SetFieldSection(byte[] payload)
        {
            SetPayload(payload);
        }

        public override String ToString()
        {
            // Initializes a new instance of the StringBuilder class
            StringBuilder sb = new StringBuilder();

            sb.Append("[Http3.Headers] Length(" + this.payload.Length + "), EncodedFieldSection(" + StringHelper.BytesToString(this.payload) + ")");

            String val = sb.ToString();
            return val;
        }
    }

    internal sealed class CancelPushFrame : Http3Frame
    {
        /// <summary>
        /// Filled only by ParsePayload; otherwise it stays -1.
        /// </summary>
        private long pushId = -1; // Push ID

        public CancelPushFrame()
            : base()
        {
            this.frameType = 0x0003;
        }

        protected internal override void SerializePayload()
        {
            // A fresh buffer on each call, so serializing replaces the payload instead of adding
            // to it.
            PacketBuffer3 stream = new PacketBuffer3();
            stream.WriteVarInt(this.pushId);

            SetPayload(stream.ToArray());
        }

        /// <summary>
        /// Reads only the first varint; any bytes after it are ignored.
        /// </summary>
        protected internal override void ParsePayload()
        {
            PacketBuffer3 stream = new PacketBuffer3(this.payload);
            this.pushId = stream.ReadVarInt();
        }

        public override String ToString()
        {
            // Initializes a new instance of the StringBuilder class
            StringBuilder sb = new StringBuilder();

            sb.Append("[Http3.CancelPush] Length(" + this.payload.Length + "), PushId(" + this.pushId + ")");

            String val = sb.ToString();
            return val;
        }
    }

    internal sealed class SettingsFrame : Http3Frame
    {
        /// <summary>
        /// -1 means unset, and SerializePayload leaves setting 0x6 out while the value is negative.
        /// </summary>
        private long maxFieldSectionSize = -1;  // Settings_MAX_HEADER_LIST_SIZE
        /// <summary>
        /// 0 means the setting is not written, because only positive capacities are sent.
        /// </summary>
        private long qpackMaxTableCapacity = 0; // Settings_QPACK_MAX_TABLE_CAPACITY
        private long qpackBlockedStreams = 10;    // Settings_QPACK_BLOCKED_STREAMS

        public SettingsFrame()
            : base()
        {
            this.frameType = 0x0004;
        }

        public long GetMaxFieldSectionSize() { return this.maxFieldSectionSize; }
        public long GetQpackMaxTableCapacity() { return this.qpackMaxTableCapacity; }
        public void SetQpackMaxTableCapacity(long encoderMaxDTableCapacity) { this.qpackMaxTableCapacity = encoderMaxDTableCapacity; }
        public long GetQpackMaxBlockedStreams() { return this.qpackBlockedStreams; }
        public void SetQpackMaxBlockedStreams(long maxAllowedStreamsBlockedDuringDeocingHdr) { this.qpackBlockedStreams = maxAllowedStreamsBlockedDuringDeocingHdr; }

        /// <summary>
        /// Example: with capacity 1048576 and blocked streams 10, as the session sets them, and
        /// maxFieldSectionSize left at -1, the payload holds two identifier and value pairs, 0x1
        /// and then 0x7. The 0x6 pair is left out.
        /// </summary>
        protected internal override void SerializePayload()
        {
            PacketBuffer3 stream = new PacketBuffer3();

            // Settings_MAX_HEADER_LIST_SIZE = 0x6
            if (this.maxFieldSectionSize >= 0)
            {
                stream.WriteVarInt(0x6);
                stream.WriteVarInt(this.maxFieldSectionSize);
            }

            // Settings_QPACK_MAX_TABLE_CAPACITY = 0x1
            if (this.qpackMaxTableCapacity > 0)
            {
                stream.WriteVarInt(0x1);
                stream.WriteVarInt(this.qpackMaxTableCapacity);
            }

            if (this.qpackBlockedStreams > 0)
            {
                stream.WriteVarInt(0x7);
                stream.WriteVarInt(this.qpackBlockedStreams);
            }

            SetPayload(stream.ToArray());
        }

        /// <summary>
        /// Identifiers other than 0x06, 0x01 and 0x07 still have their value read. Unknown settings
        /// are therefore skipped without losing the pair alignment of the rest.
        /// </summary>
        protected internal override void ParsePayload()
        {
            PacketBuffer3 stream = new PacketBuffer3(this.payload);
            this.qpackBlockedStreams = 0;
            // Every identifier and value pair is read. Fields for settings that are absent keep
            // their defaults, except blocked streams, which reads as 0.
            while (stream.RemainingCount() > 0)
            {
            long first = stream.ReadVarInt();
            long value = stream.ReadVarInt();
            if (first == 0x06)
            {
                this.maxFieldSectionSize = value;
            }
            else if (first == 0x01)
            {
                this.qpackMaxTableCapacity = value;
            }
            else if (first == 0x07)
            {
                this.qpackBlockedStreams = value;
            }
            }
        }

        public override String ToString()
        {
            // Initializes a new instance of the StringBuilder class
            StringBuilder sb = new StringBuilder();

            sb.Append("[Http3.Settings] Length(" + this.payload.Length + "), MaxFieldSectionSize(" + this.maxFieldSectionSize + "), ");
            sb.Append("QPackMaxTableCapacity(" + this.qpackMaxTableCapacity + "), QPackMaxBlockedStreams(" + this.qpackBlockedStreams + ")");

            String val = sb.ToString();
            return val;
        }
    }

    internal sealed class PushPromiseFrame : Http3Frame
    {
        private long pushId = -1;

        /// <summary>
        /// Kept apart from payload; ParsePayload fills it with the bytes that follow the push ID.
        /// </summary>
        private byte[] encodedFieldSection = ByteConstants.DefaultKey;

        public PushPromiseFrame()
            : base()
        {
            this.frameType = 0x0005;
        }

        public byte[] GetEncodedFieldSection()
        {
            byte[] val = encodedFieldSection;
            return val;
        }

        /// <summary>
        /// The payload is the push ID varint followed directly by the field section, with no length
        /// for the section. The parser relies on the section running to the end of the payload.
        /// </summary>
        protected internal override void SerializePayload()
        {
            PacketBuffer3 stream = new PacketBuffer3();
            stream.WriteVarInt(this.pushId);
            stream.Append(this.encodedFieldSection);

            SetPayload(stream.ToArray());
        }

        protected internal override void ParsePayload()
        {
            PacketBuffer3 stream = new PacketBuffer3(this.payload);
            this.pushId = stream.ReadVarInt();
            // Everything after the push ID, up to the end of the payload, is taken as the field
            // section.
            this.encodedFieldSection = stream.ReadBytes(stream.RemainingCount());
        }

        public override String ToString()
        {
            // Initializes a new instance of the StringBuilder class
            StringBuilder sb = new StringBuilder();

            sb.Append("[Http3.PushPromiseFrame] Length(" + this.payload.Length + "), PushId(" + this.pushId + "), EncodedFieldSection(" + StringHelper.BytesToString(this.encodedFieldSection) + ")");

            String val = sb.ToString();
            return val;
        }
    }

    internal sealed class GoawayFrame : Http3Frame
    {
        private long id = -1;

        public GoawayFrame()
            : base()
        {
            this.frameType = 0x0007;
        }

        protected internal override void SerializePayload()
        {
            PacketBuffer3 stream = new PacketBuffer3();
            stream.WriteVarInt(this.id);

            SetPayload(stream.ToArray());
        }

        /// <summary>
        /// Reads the single varint identifier; any trailing bytes are ignored.
        /// </summary>
        protected internal override void ParsePayload()
        {
            PacketBuffer3 stream = new PacketBuffer3(this.payload);
            this.id = stream.ReadVarInt();
        }

        public override String ToString()
        {
            // Initializes a new instance of the StringBuilder class
            StringBuilder sb = new StringBuilder();

            sb.Append("[Http3.Goaway] Length(" + this.payload.Length + "), PushId/StreamId(" + this.id + ")");

            String val = sb.ToString();
            return val;
        }
    }

    internal sealed class MaxPushIdFrame : Http3Frame
    {
        /// <summary>
        /// -1 until SetMaxPushId is called; the session sets it before the frame is written.
        /// </summary>
        private long maxPushId = -1;

        public MaxPushIdFrame()
            : base()
        {
            this.frameType = 0xD;
        }

        public void SetMaxPushId(long maxPushId)
        {
            this.maxPushId = maxPushId;
        }

        protected internal override void SerializePayload()
        {
            PacketBuffer3 stream = new PacketBuffer3();
            stream.WriteVarInt(this.maxPushId);

            SetPayload(stream.ToArray());
        }

        protected internal override void ParsePayload()
        {
            PacketBuffer3 stream = new PacketBuffer3(this.payload);
            this.maxPushId = stream.ReadVarInt();
        }

        public override String ToString()
        {
            // Initializes a new instance of the StringBuilder class
            StringBuilder sb = new StringBuilder();

            sb.Append("[Http3.MaxPushId] Length(" + this.payload.Length + "), PushId(" + this.maxPushId + ")");

            String val = sb.ToString();
            return val;
        }
    }
}
