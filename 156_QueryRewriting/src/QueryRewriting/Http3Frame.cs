/*
 * Models the HTTP/3 frames this code sends and receives, and turns them to and from bytes.
 * Http3Frame holds the type id and the raw payload. Each derived class fixes its type id in its
 * constructor, rebuilds the payload from its fields in EncodeBody, and fills its fields from the
 * payload in DecodeBody. Encode calls EncodeBody before writing anything, while Decode calls
 * DecodeBody only for a non-empty payload. ReadFrame is the entry point for incoming bytes: it
 * picks the derived class by type id, steps over types that have no class, and returns null when a
 * frame cannot be read yet.
 */
using System;
using System.Text;
namespace QueryRewriting
{
    class Http3Frame
    {
        #region Getters/Setters
        public long FrameType()
        {
            return FrameTypeId;
        }

        /// <summary>
        /// The derived classes refresh PayloadBytes from their fields only inside EncodeBody, so
        /// that call has to come before the type and payload are written; without it a frame built
        /// through setters would go out with a stale or default payload.
        /// </summary>
        public void Encode(PacketWriter dest)
        {
            // Let the derived class build the payload first
            EncodeBody();

            dest.c(FrameTypeId);
            dest.J(this.PayloadBytes);
        }

        /// <summary>
        /// When the payload is empty, DecodeBody is skipped and the derived fields keep their
        /// constructor defaults; an empty SettingsFrame, for example, still reports 10 blocked
        /// streams and -1 for the field section size.
        /// </summary>
        public void Decode(byte[] b)
        {
            this.PayloadBytes = StringHelper2.l(b);
            if (this.PayloadBytes.Length > 0)
            {
                DecodeBody(); // Allow derived class to override this routine to set their fields based on content.
            }
        }
        #endregion

        protected internal virtual void EncodeBody()
        {
        }

        protected internal virtual void DecodeBody()
        {
        }

        /// <summary>
        /// Every EncodeBody override and the Data and Headers setters store their payload through
        /// here, so all of them share one null check.
        /// </summary>
        protected internal void SetPayload(byte[] b)
        {
            // A null payload becomes the empty default.
            if (b == null)
            {
                this.PayloadBytes = CryptoSettings.a;
                return;
            }

            this.PayloadBytes = StringHelper2.l(b);
        }

        /// <summary>
        /// Returns one parsed frame, or null when the buffered data is too short or unreadable; in
        /// that case the saved start goes back to D first. OnStreamData calls this in a loop and
        /// stops at the first null, so a frame split across arrivals is read on a later call. A
        /// length outside 0..int.MaxValue throws InvalidDataException instead, which OnStreamData
        /// logs and passes to the connection's djC. The label lets one call step over several
        /// unknown frames before it returns a known one.
        /// </summary>
        public static Http3Frame ReadFrame(PacketWriter x)
        {
            nextFrame:
            // Parameter validation
            if (x.U() < 2)
            {
                // Size of the frames must be at least 2 bytes and we got less so just bail now.
                return null;
            }

            // Frames have a varint type and length, followed by the payload
            int frameType = -1;
            int frameLength = -1;
            // start is saved once so that every early exit can hand the same position back to D,
            // leaving a partly received frame where it was.
            int start = x.c();

            Http3Frame frame = null;

            long rawType;
            long rawLength;

            try
            {
                rawType = x.F();
                rawLength = x.F();
            }
            catch (Exception)
            {
                // Unable to parse usable variable length integers from stream.  Abort
                x.D(start);
                return null;
            }

            // The payload length must fit the buffer's int-based positions
            if (rawLength < 0 || rawLength > int.MaxValue)
            {
                x.D(start);
                throw new System.IO.InvalidDataException("Invalid HTTP/3 frame length: " + rawLength);
            }

            // Types outside the int range are never known frame types
            frameType = (rawType < 0 || rawType > int.MaxValue) ? -1 : (int)rawType;
            // A type id above int.MaxValue becomes -1 and is skipped in the default branch. This
            // int cast of the length cannot overflow because the check above already limited it to
            // 0..int.MaxValue.
            frameLength = (int)rawLength;

            // The total length of payload is sent, ensure we have enough data loaded to enter the frame
            if(((BitBuffer)x).F() < frameLength)
            {
                // Not enough data available in buffer for the frame. Reset position to start and wait for more data
                x.D(start);
                // Example: a 300-byte frame length with only 120 reported by F ends here, and
                // OnStreamData waits for more data.
                return null;
            }
            else
            {

                // Do different things based on object type
                switch (frameType)
                {
                    // Only ids 0, 1, 3, 4, 5, 7 and 0xD get a frame object, and each class sets
                    // that same id in its constructor, so FrameType of a returned frame equals the
                    // id it was read with.
                    case 0x0:
                        frame = new DataFrame();
                        break;

                    case 0x1:
                        frame = new HeadersFrame();
                        break;

                    case 0x3:
                        frame = new CancelPushFrame();
                        break;

                    case 0x4:
                        frame = new SettingsFrame();
                        break;

                    case 0x5:
                        frame = new PushPromiseFrame();
                        break;

                    case 0x7:
                        frame = new GoAwayFrame();
                        break;

                    case 0xD:
                        frame = new MaxPushIdFrame();
                        break;

                    default:
                        // Unknown frame type, skip its payload and try to parse the next one.
                        if (frameLength > 0)
                        {
                            // Unknown and reserved types, such as 2 and 6, are skipped whole. The
                            // parser then goes on to read the next frame.
                            x.CO(frameLength);
                        }

                        // The same t and N pair runs after every consumed frame, known or skipped.
                        // Example: an unknown type 0x21 with length 3 has its 3 bytes taken by CO,
                        // then the label is retried, so a DATA frame that follows is returned from
                        // this same call.
                        x.t(0, x.c());
                        x.N();
                        goto nextFrame;
                }

                // A zero length still creates the frame, but Decode then skips DecodeBody, so a
                // GoAwayFrame read this way keeps lastId at -1.
                frame.Decode(x.CO(frameLength));

                // purge this frame from the input buffer
                x.t(0, x.c());
                x.N();

                return frame;
            }
        }

        /// <summary>
        /// The frame type indicating this object
        /// </summary>
        protected internal long FrameTypeId = 0;

        /// <summary>
        /// The raw payload of this frame
        /// </summary>
        protected internal byte[] PayloadBytes = CryptoSettings.a;
    }
    /// <summary>
    /// DATA frame whose payload is the body bytes themselves; it has no fields to encode or decode.
    /// </summary>
    sealed class DataFrame : Http3Frame
    {
        public DataFrame()
        {
            FrameTypeId = 0;
        }
        #region Getters/Setters
        public byte[] GetBody()
        {
            return this.PayloadBytes;
        }

        public void SetBody(byte[] b)
        {
            SetPayload(b);
        }
        #endregion

        public override string ToString()
        {
            StringBuilder s = new StringBuilder();
            s.Append("[Http3.Data] Length(" + this.PayloadBytes.Length + "), Payload(" + StringHelper2.Ux(this.PayloadBytes) + ")");
            return s.ToString();
        }
    }
    /// <summary>
    /// HEADERS frame whose payload is the QPACK field section that Http3Session's codec produces or
    /// decodes; this class does not look inside it.
    /// </summary>
    sealed class HeadersFrame : Http3Frame
    {
        public HeadersFrame()
        {
            FrameTypeId = 1;
        }

        #region Getters/Setters
        public byte[] GetFieldSection()
        {
            return this.PayloadBytes;
        }

        public void SetFieldSection(byte[] b)
        {
            SetPayload(b);
        }
        #endregion

        public override string ToString()
        {
            StringBuilder s = new StringBuilder();
            s.Append("[Http3.Headers] Length(" + this.PayloadBytes.Length + "), EncodedFieldSection(" + StringHelper2.Ux(this.PayloadBytes) + ")");
            return s.ToString();
        }
    }
    /// <summary>
    /// CANCEL_PUSH frame whose payload holds only the push id. pushId stays -1 until a non-empty
    /// payload is decoded.
    /// </summary>
    sealed class CancelPushFrame : Http3Frame
    {
        private long pushId = -1;

        public CancelPushFrame()
        {
            FrameTypeId = 3;
        }

        #region Build/Parse methods

        protected internal override void EncodeBody()
        {
            PacketWriter dest = new PacketWriter();
            dest.c(pushId);
            SetPayload(dest.J());
        }

        protected internal override void DecodeBody()
        {
            // Parse buffer for PushID and store on the object
            PacketWriter src = new PacketWriter(this.PayloadBytes);
            pushId = src.F();
        }
        #endregion

        public override string ToString()
        {
            StringBuilder s = new StringBuilder();
            s.Append("[Http3.CancelPush] Length(" + this.PayloadBytes.Length + "), PushId(" + pushId + ")");
            return s.ToString();
        }
    }
    /// <summary>
    /// SETTINGS frame for three settings. MaxFieldSectionSize2 stores into qpackMaxTableCapacity,
    /// and QpackMaxTableCapacity(long) stores into qpackBlockedStreams. No setter writes
    /// maxFieldSectionSize; only DecodeBody fills it.
    /// </summary>
    sealed class SettingsFrame : Http3Frame
    {
        private long maxFieldSectionSize = -1;

        private long qpackMaxTableCapacity = 0;
        private long qpackBlockedStreams = 10;

        public SettingsFrame()
        {
            this.FrameTypeId = 4;
        }

        #region Getters/Setters
        public long MaxFieldSectionSize3()
        {
            return this.maxFieldSectionSize;
        }

        public long QpackMaxTableCapacity()
        {
            return this.qpackMaxTableCapacity;
        }

        public void MaxFieldSectionSize2(long value)
        {
            this.qpackMaxTableCapacity = value;
        }

        public long QpackMaxBlockedStreams()
        {
            return this.qpackBlockedStreams;
        }

        public void QpackMaxTableCapacity(long value)
        {
            this.qpackBlockedStreams = value;
        }
        #endregion

        #region Build/Parse methods
        /// <summary>
        /// A setting is written as an id/value pair only when its value is set. Traced from
        /// OpenStreams: capacity 1048576 and blocked streams 10 give the pairs 1=1048576 and 7=10,
        /// while the field section size stays at -1 and is left out. A value of 0 for either QPACK
        /// setting is also left out.
        /// </summary>
        protected internal override void EncodeBody()
        {
            PacketWriter dest = new PacketWriter();

            // Only create a message section for MaxFieldSectionSize if it has been set
            if (this.maxFieldSectionSize >= 0)
            {
                dest.c(6L);
                dest.c(this.maxFieldSectionSize);
            }

            // Only create a message section for QPackMaxTableCapacity if it's > 0
            if (this.qpackMaxTableCapacity > 0)
            {
                dest.c(1L);
                dest.c(this.qpackMaxTableCapacity);
            }

            // Only create a message section for QPackBlockedStreams > 0
            if (this.qpackBlockedStreams > 0)
            {
                dest.c(7L);
                dest.c(this.qpackBlockedStreams);
            }

            SetPayload(dest.J());
        }

        /// <summary>
        /// Reads id/value pairs in a loop; unknown ids are read and dropped, and a repeated id
        /// keeps its last value. Blocked streams is zeroed first, so a peer that omits id 7 reads
        /// as 0 rather than the constructor's 10, while omitted ids 6 and 1 keep -1 and 0.
        /// </summary>
        protected internal override void DecodeBody()
        {
            PacketWriter src = new PacketWriter(this.PayloadBytes);
            this.qpackBlockedStreams = 0;

            // Parse every setting in the frame
            while (((BitBuffer)src).F() > 0)
            {
                long optType = src.F();
                long optValue = src.F();
                if (optType == 0x6)
                {
                    this.maxFieldSectionSize = optValue;
                }
                else if (optType == 0x1)
                {
                    this.qpackMaxTableCapacity = optValue;
                }
                else if (optType == 0x7)
                {
                    this.qpackBlockedStreams = optValue;
                }
            }
        }
        #endregion

        public override string ToString()
        {
            StringBuilder s = new StringBuilder();

            s.Append("[Http3.Settings] Length(" + this.PayloadBytes.Length + "), MaxFieldSectionSize(" + this.maxFieldSectionSize + "), ");
            s.Append("QPackMaxTableCapacity(" + this.qpackMaxTableCapacity + "), QPackMaxBlockedStreams(" + this.qpackBlockedStreams + ")");

            return s.ToString();
        }
    }
    /// <summary>
    /// PUSH_PROMISE frame: a push id followed directly by an encoded field section, which
    /// HandleFrame decodes into pushPromiseHeaders.
    /// </summary>
    sealed class PushPromiseFrame : Http3Frame
    {
        private long pushId = -1;
        private byte[] encodedFieldSection = CryptoSettings.a;

        public PushPromiseFrame()
        {
            this.FrameTypeId = 5;
        }

        #region Getters/Setters
        public byte[] EncodedFieldSection2()
        {
            return this.encodedFieldSection;
        }
        #endregion

        #region Build/Parse methods
        /// <summary>
        /// Example: if the push id encodes to 1 byte and the section is 10 bytes, body is 11 bytes,
        /// with the id at offset 0 and the section starting at offset 1.
        /// </summary>
        protected internal override void EncodeBody()
        {
            PacketWriter dest = new PacketWriter();
            dest.c(this.pushId);           // Push ID
            byte[] idBytes = dest.J();
            // Encoded field section follows the push id without a length prefix
            byte[] body = new byte[idBytes.Length + this.encodedFieldSection.Length];
            Buffer.BlockCopy(idBytes, 0, body, 0, idBytes.Length);
            Buffer.BlockCopy(this.encodedFieldSection, 0, body, idBytes.Length, this.encodedFieldSection.Length);
            SetPayload(body);
        }

        /// <summary>
        /// The section carries no length of its own, so its size is taken from the buffer once the
        /// push id has been read.
        /// </summary>
        protected internal override void DecodeBody()
        {
            PacketWriter src = new PacketWriter(this.PayloadBytes);
            this.pushId = src.F();
            this.encodedFieldSection = src.CO(((BitBuffer)src).F());
        }
        #endregion

        public override string ToString()
        {
            StringBuilder s = new StringBuilder();
            s.Append("[Http3.PushPromiseFrame] Length(" + this.PayloadBytes.Length + "), PushId(" + this.pushId + "), " +
                    "EncodedFieldSection(" + StringHelper2.Ux(this.encodedFieldSection) + ")");
            return s.ToString();
        }
    }
    /// <summary>
    /// GOAWAY frame carrying one id, which ToString labels as a push or stream id; HandleFrame
    /// takes no action on it.
    /// </summary>
    sealed class GoAwayFrame : Http3Frame
    {
        private long lastId = -1;

        public GoAwayFrame()
        {
            FrameTypeId = 7;
        }

        #region Build/Parse methods
        protected internal override void EncodeBody()
        {
            PacketWriter dest = new PacketWriter();
            dest.c(lastId);
            SetPayload(dest.J());
        }

        protected internal override void DecodeBody()
        {
            PacketWriter src = new PacketWriter(this.PayloadBytes);
            this.lastId = src.F();
        }
        #endregion

        public override string ToString()
        {
            StringBuilder s = new StringBuilder();
            s.Append("[Http3.Goaway] Length(" + this.PayloadBytes.Length + "), PushId/StreamId(" + this.lastId + ")");
            return s.ToString();
        }
    }

    /// <summary>
    /// MAX_PUSH_ID frame; OpenStreams sets it from MaxPushIdLimit and sends it after SETTINGS on
    /// the control stream.
    /// </summary>
    sealed class MaxPushIdFrame : Http3Frame
    {
        private long maxPushId = -1;

        public MaxPushIdFrame()
        {
            this.FrameTypeId = 0xD;
        }

        #region Getters/Setters
        public void MaxPushId(long pushId)
        {
            this.maxPushId = pushId;
        }
        #endregion

        #region Build/Parse methods
        protected internal override void EncodeBody()
        {
            PacketWriter dest = new PacketWriter();
            dest.c(this.maxPushId);
            SetPayload(dest.J());
        }

        protected internal override void DecodeBody()
        {
            PacketWriter src = new PacketWriter(this.PayloadBytes);
            this.maxPushId = src.F();
        }
        #endregion

        public override string ToString()
        {
            StringBuilder s = new StringBuilder();
            s.Append("[Http3.MaxPushId] Length(" + this.PayloadBytes.Length + "), PushId(" + this.maxPushId + ")");
            return s.ToString();
        }
    }


}
