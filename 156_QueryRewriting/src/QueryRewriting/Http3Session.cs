/*
 * Runs an HTTP/3 client session on top of the QuicConnection base and reports what it receives to
 * an IProviderConnection. The constructor sets the QUIC options and resets state. OpenStreams then
 * connects, opens the control, QPACK encoder and QPACK decoder streams, and sends SETTINGS and
 * MAX_PUSH_ID. A request is built with BuildRequestHeaders, given a stream by
 * AllocateRequestStream, and sent with SendHeaders and then SendBody. Incoming bytes arrive
 * through OnStreamData and are kept in a buffer per stream. From there they go either to the
 * QpackCodec or through Http3Frame.ReadFrame to HandleFrame, which hands headers, body and
 * completion to the connection's D.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
namespace QueryRewriting
{
    sealed class Http3Session : QuicConnection
    {
        #region Member variables
        // -1 marks a stream that has not been opened yet
        private IProviderConnection connection = null;
        private QpackCodec qpackCodec = null;

        /// <summary>
        /// QUIC stream ids are never negative, so no stream matches a role that is still -1 in
        /// GetStreamName or in the routing of OnStreamData.
        /// </summary>
        private long ourControlStreamId = -1;
        private long peerControlStreamId = -1;
        private long ourEncoderStreamId = -1;
        private long peerEncoderStreamId = -1;
        private long ourDecoderStreamId = -1;
        private long peerDecoderStreamId = -1;
        /// <summary>
        /// Maps each peer push stream id to the push id read from its first bytes.
        /// </summary>
        private Hashtable pushStreams = new Hashtable();

        /// <summary>
        /// Nothing in this class changes this value, and it is above zero, so OpenStreams sends a
        /// MAX_PUSH_ID frame with it.
        /// </summary>
        private long maxPushId = int.MaxValue;
        /// <summary>
        /// These local QPACK limits go into our SETTINGS and into the codec at the end of
        /// OpenStreams.
        /// </summary>
        private long qpackMaxTableCapacity = 1048576;
        private long qpackBlockedStreams = 10;
        /// <summary>
        /// Taken from the peer's SETTINGS; it is -1 until one arrives, or when the peer leaves out
        /// setting 6.
        /// </summary>
        private long peerMaxFieldSectionSize = -1;

        /// <summary>
        /// Holds only the latest PUSH_PROMISE's headers, because HandleFrame clears the list for
        /// each such frame.
        /// </summary>
        private ObjectList2 pushPromiseHeaders = new ObjectList2();
        /// <summary>
        /// One buffer per stream that has delivered data, created on first arrival and dropped in
        /// OnStreamFinished.
        /// </summary>
        private Hashtable streamBuffers = new Hashtable();
        private Hashtable requestStreams = new Hashtable();

        /// <summary>
        /// A single value for the whole session: the last content-length header seen, or -1.
        /// AllocateRequestStream resets it, and IsResponseComplete compares it with the
        /// connection's IN.
        /// </summary>
        private long contentLength = -1;
        private bool useConnectionLogLevel = false;
        private long quicVersion = 1;
        #endregion

        /// <summary>
        /// connection is assigned before the call below, which is this class's own
        /// OpenBidirectionalStream: it sets QUIC options and resets state but opens no stream.
        /// </summary>
        public Http3Session(IProviderConnection c):base(null, c.W())
        {
            connection = c;

            OpenBidirectionalStream();
        }

        public long MaxPushIdLimit()
        {
            return maxPushId;
        }

        /// <summary>
        /// Returns the flag stored by SetEarlyData rather than any link state;
        /// InitializeSessionState reads the same flag to pick the level it passes to djh.
        /// </summary>
        public new bool IsConnected()
        {
            return useConnectionLogLevel;
        }
        public void SetEarlyData(bool b)
        {
            useConnectionLogLevel = b;
        }


        /// <summary>
        /// Opens the HTTP/3 streams, or closes the connection when not active
        /// </summary>
        /// <param name="active">Whether the HTTP/3 streams should be opened</param>
        public void SetActive(bool active)
        {
            if (!active)
            {
                this.GetStreamWindowLimit();

                return;
            }

            this.OpenStreams();
        }

        /// <summary>
        /// Given a connection ready to send requests on, builds the HTTP/3 connection
        /// </summary>
        public void OpenStreams()
        {
            //
            // BUILD CONNECTION STATE
            //
            InitializeSessionState();

            // State has just been reset, so a repeated call starts with a new codec, empty tables
            // and -1 ids before it connects again.
            ProcessConfigValue("ConnectionTimeout=" + connection.aC());
            ewf = connection.ay();
            Connect(connection.az(), connection.ac());

            // Open the control stream
            ourControlStreamId = OpenUnidirectionalStream();

            // Construct the HTTP/3 settings frame and send it on the control stream
            ObjectList2 frames = new ObjectList2();
            SettingsFrame settings = new SettingsFrame();
            // Given the SettingsFrame setter mapping, the frame carries table capacity 1048576 and
            // blocked streams 10, and no field section size.
            settings.MaxFieldSectionSize2(qpackMaxTableCapacity);
            settings.QpackMaxTableCapacity(qpackBlockedStreams);
            frames.Add(settings);
            if (MaxPushIdLimit() > 0)
            {
                MaxPushIdFrame maxPushIdFrame = new MaxPushIdFrame();
                maxPushIdFrame.MaxPushId(MaxPushIdLimit());
                frames.Add(maxPushIdFrame);
            }
            // With stream type 0, SendFrames calls CX with it ahead of both frames, all in one
            // queued write; endStream is false so the control stream stays open.
            SendFrames(ourControlStreamId, frames, 0, false);

            // Open the QPACK encoder stream
            // Only 1 QPACK encoder and 1 QPACK decoder stream are permitted at an endpoint (RFC9204, section 4.2)
            ourEncoderStreamId = OpenUnidirectionalStream();
            // Each QPACK stream gets only its one-byte type here. Instructions follow later from
            // SendHeaders, HandleFrame and OnStreamData.
            var streamType = new byte[] { 2 };
            WriteStream(ourEncoderStreamId, streamType, 0, 1);

            // Open the QPACK decoder stream
            ourDecoderStreamId = OpenUnidirectionalStream();
            streamType = new byte[] { 3 };
            WriteStream(ourDecoderStreamId, streamType, 0, 1);

            Log(3, "Open Our Encoder Stream(id=" + ourEncoderStreamId + ")", "Info");
            Log(3, "Open Our Decoder Stream(id=" + ourDecoderStreamId + ")", "Info");

            // The codec receives the same limits that SETTINGS advertised, with true; HandleFrame
            // later passes the peer's limits with false.
            qpackCodec.V(true, qpackMaxTableCapacity, qpackBlockedStreams);
        }

        /// <summary>
        /// Closes the underlying connection if it is open
        /// </summary>
        public new void GetStreamWindowLimit()
        {
            this.CloseIfConnected();
        }

        /// <summary>
        /// Returns a flat list that alternates names and values: pseudo-headers first, then the
        /// lines from the connection's c(method, false). The :authority value is Mb's result, with
        /// ':' and MU's result added only when MU differs from the scheme's default port. For
        /// scheme "HTTPS" with MU 443 nothing is added; with 8443, ":8443" is added. Any scheme
        /// other than https uses 80 as the default.
        /// </summary>
        public ObjectList2 BuildRequestHeaders(string scheme, string method, string path)
        {
            ObjectList2 headers = new ObjectList2();

            // All requests sent over HTTP/3 need these pseudo-headers
            headers.Add(":method");
            headers.Add(method.ToUpper(System.Globalization.CultureInfo.InvariantCulture));
            headers.Add(":scheme");
            headers.Add(scheme);
            headers.Add(":path");
            headers.Add(path);
            headers.Add(":authority");

            int defaultPort = (scheme.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("https") ? 443 : 80);
            headers.Add(connection.Mb() + (connection.MU() == defaultPort ? "" : ":" + connection.MU()));

            // Split the user-provided headers and rebuild them in HTTP/3 format: no Host or Connection header
            string[] lines = StringHelper2.GD(connection.c(method, false), "\r\n");
            // Lines without a colon are skipped, and the name ends at the first colon, so "X-A:
            // b:c" yields the name "X-A" and the value "b:c".
            for (int i = 0; i < lines.Length; i++)
            {
                int colon = lines[i].IndexOf(":", StringComparison.Ordinal);
                if (colon < 0) continue;
                string name = StringHelper2.Cg(lines[i], 0, colon).Trim();
                string value = StringHelper2.Gb(lines[i], colon + 1).Trim();

                // Ignore Host and Connection headers
                if (!StringHelper2.GM(name, "Host") && !StringHelper2.GM(name, "Connection"))
                {
                    headers.Add(name);
                    headers.Add(value);
                }
            }

            return headers;
        }

        /// <summary>
        /// This calls the base OpenBidirectionalStream, not this class's version, which would reset
        /// every table and the codec. Registering the id lets OnStreamData parse frames from this
        /// stream. Resetting contentLength stops a previous response's length from ending the new
        /// one early.
        /// </summary>
        public long AllocateRequestStream()
        {
            long streamId = base.OpenBidirectionalStream();
            DictionaryHelper.D(requestStreams, streamId, streamId);
            contentLength = -1;

            return streamId;
        }

        public void SendHeaders(long streamId, ObjectList2 headers, bool endStream)
        {
            // QPACK encoder instructions go on our encoder stream, the encoded field section
            // goes into a HEADERS frame on the requested stream.
            BitBuffer fieldSection = new BitBuffer();
            BitBuffer encoderInstructions = new BitBuffer();

            qpackCodec.A(headers, encoderInstructions, fieldSection); // Encode header fields in QPACK

            // Encoder instructions are written before the HEADERS frame is queued, so the peer has
            // the table entries the field section may refer to.
            if (encoderInstructions.U() > 0)
            {
                WriteStream(ourEncoderStreamId, encoderInstructions.J(), 0, encoderInstructions.U());
            }

            HeadersFrame frame = new HeadersFrame();
            frame.SetFieldSection(fieldSection.J());

            Log(3, "==> stream id: " + streamId + ", frame: " + frame.ToString(), "Frame");

            PacketWriter writer = new PacketWriter();
            frame.Encode(writer);
            // Passing endStream true ends the stream with the headers, for requests with no body;
            // otherwise SendBody's final empty frame ends it.
            QueueStreamWrite(streamId, writer.J(), 0, writer.U(), endStream);
        }

        // Sends an HTTP request payload
        public void SendBody(long streamId, CmsContent body, bool closeBody)
        {
            try
            {
                connection.TP("Sending Body", "Info");

                int count = 0;
                byte[] chunk;

                    // No chunk sets endStream; an empty DATA frame after the loop ends the stream,
                    // so every body size, including zero, ends it.
                    chunk = new byte[5 * 1024 * 1024];  // 5 MB per chunk
                    count = 0;
                    // Example: a 12 MB body gives DATA frames of 5, 5 and 2 MB, then the empty end
                    // frame; a 0-byte body sends only the empty frame. A streamType of -1 keeps
                    // SendFrame from writing a type before each frame.
                    while ((count = body.uy(chunk, 0, chunk.Length)) > 0)
                    {
                        // Each chunk is also logged under RequestBody when aP returns 3 or more.
                        if (connection.aP() >= 3) connection.Tn(StringHelper2.aH(StringHelper2.R(8, chunk, 0, count, true)), "RequestBody");

                        DataFrame frame = new DataFrame();
                        // A full chunk passes the buffer itself; a short chunk passes only its
                        // first count bytes, taken through W.
                        frame.SetBody(count == chunk.Length ? chunk : StringHelper2.W(chunk, 0, count));

                        SendFrame(streamId, frame, -1, false);
                    }
                    DataFrame endFrame = new DataFrame();
                    endFrame.SetBody(new byte[0]);
                    SendFrame(streamId, endFrame, -1, true);
            }
            catch (Exception ex)
            {
                string message = "Failed to send body: " + PgpException.D(ex);
                // Any failure, including one raised while reading the body, is rethrown as
                // PgpException code 151 that wraps the original.
                throw new PgpException(ex, 151, message);
            }
            finally
            {
                // This runs after a failure too, so the body is closed whenever closeBody is set;
                // an IOException while closing is swallowed so it cannot replace the outcome of
                // the send.
                if (closeBody)
                {
                    try 
                    {
                        body.djr();
                    }
                    catch (IOException) {}
                }

                connection.TP("Finished sending body", "Info");
            }
        }

        public void CloseRequestStream(long streamId)
        {
            {
                // 0x100 equals 256, the code that OnDisconnected treats as a close without error.
                // Once the id is removed, later data on this stream reaches OnStreamData's
                // unknown-stream branch and is ignored.
                ResetStream(streamId, 0x100);
                requestStreams.Remove(streamId);
            }
        }

        /// <summary>
        /// Hides the base method of the same name: it passes "h3" to SetServerName, enables
        /// KeepAlive, sets MaxCloseDelay to 0 and resets session state, but opens no stream.
        /// </summary>
        public new void OpenBidirectionalStream()
        {
            // Configure the QUIC connection for HTTP/3
            ProcessConfigValue("KeepAlive=true");
            SetServerName("h3");
            ProcessConfigValue("MaxCloseDelay=0");

            InitializeSessionState();
        }

        public new void GetInitialStreamWindow()
        {
            connection = null;
        }

        /// <summary>
        /// Called from the constructor and from OpenStreams. A new QpackCodec replaces any earlier
        /// one, so nothing held by the old codec carries over. The level passed to djh is the
        /// connection's aP only after SetEarlyData(true); otherwise it is 0.
        /// </summary>
        private void InitializeSessionState()
        {
            // Base initialization
            qpackCodec = new QpackCodec(this);
            djh(useConnectionLogLevel ? connection.aP() : 0);
            this.SetQuicVersion((int)quicVersion);

            ourControlStreamId = -1;
            peerControlStreamId = -1;
            ourEncoderStreamId = -1;
            peerEncoderStreamId = -1;
            ourDecoderStreamId = -1;
            peerDecoderStreamId = -1;

            pushStreams.Clear();
            streamBuffers.Clear();
            requestStreams.Clear();

            contentLength = -1;
        }

        /// <summary>
        /// Encodes every frame into one writer and queues them as a single write, so they go out
        /// together in list order. The log text is built alongside and written once, after the
        /// write has been queued.
        /// </summary>
        private void SendFrames(long streamId, ObjectList2 frames, int streamType, bool endStream)
        {
            PacketWriter writer = new PacketWriter();

            if (streamType >= 0)
            {
                writer.CX(streamType);
            }

            StringBuilder text = new StringBuilder();
            for (int i = 0; i < frames.Count; i++)
            {
                Http3Frame frame = ((Http3Frame)frames[i]);
                frame.Encode(writer);
                if (i > 0)
                {
                    text.Append("\r\n");
                }

                text.Append("Sending (StreamId:" + streamId + ", StreamName:" + GetStreamName(streamId) + ")\r\n==> " + frame.ToString());
            }
            QueueStreamWrite(streamId, writer.J(), 0, writer.U(), endStream);

            Log(3, text.ToString(), "Info");
        }

        private void SendFrame(long streamId, Http3Frame frame, int streamType, bool endStream)
        {
            PacketWriter writer = new PacketWriter();

            // A stream type is written before the frame when one is given
            if (streamType >= 0)
            {
                writer.CX(streamType);
            }
            frame.Encode(writer);

            QueueStreamWrite(streamId, writer.J(), 0, writer.U(), endStream);
            Log(3, "Sending (StreamId:" + streamId + ", StreamName:" + GetStreamName(streamId) + ")", "Info");
            Log(3, "==> " + frame.ToString(), "Frame");
        }

        /// <summary>
        /// Acts on one parsed frame. Response events go to the connection's D: each header pair
        /// under 0, the end of headers under 1, body bytes under 2 and completion under 3.
        /// CANCEL_PUSH, GOAWAY and MAX_PUSH_ID are logged and otherwise ignored.
        /// </summary>
        private void HandleFrame(long streamId, Http3Frame frame)
        {
            Log(3, "Receiving (StreamId:" + streamId + ", StreamName:" + GetStreamName(streamId) + ")", "Info");
            Log(3, "<== " + frame.ToString(), "Frame");
            switch ((int)frame.FrameType())
            {
                case 0x0:
                    connection.D(2, ((DataFrame)frame).GetBody());
                    if (IsResponseComplete(streamId))
                    {
                        connection.D(3, "");
                    }

                    break;

                case 0x1:
                    // Decode header fields from QPACK
                    ObjectList2 headers = new ObjectList2();
                    PacketWriter decoderInstructions = new PacketWriter();

                    // Decoder instructions produced by the codec go straight to our decoder stream
                    // through WriteStreamDirect, not through the queued writes used for requests.
                    qpackCodec.W(((HeadersFrame)frame).GetFieldSection(), headers, streamId, decoderInstructions);
                    if (decoderInstructions.U() > 0)
                    {
                        WriteStreamDirect(ourDecoderStreamId, decoderInstructions.J(), 0, decoderInstructions.U(), false);
                    }

                    MoveStatusToFront(headers);

                    // One list object is cleared and refilled for each pair, so D receives a
                    // two-item list per header, with :status first.
                    ObjectList2 header = new ObjectList2();
                    for (int i = 0; i < headers.Count; i += 2)
                    {
                        header.Clear();
                        header.Add(headers[i]);
                        header.Add(headers[i + 1]);

                        connection.D(0, header);
                    }

                    // contentLength is set before the completion check below, which reads it.
                    CaptureContentLength(headers);

                    connection.D(1, "");
                    if (IsResponseComplete(streamId))
                    {
                        connection.D(3, "");
                    }

                    break;

                case 0x3:
                    break;

                case 0x4:
                    SettingsFrame settings = (SettingsFrame)frame;
                    peerMaxFieldSectionSize = settings.MaxFieldSectionSize3();
                    // The peer's capacity and blocked streams go to the codec with false, the
                    // counterpart of the true call in OpenStreams.
                    qpackCodec.V(false, settings.QpackMaxTableCapacity(), settings.QpackMaxBlockedStreams());

                    break;

                case 0x5:
                    // Headers from an earlier promise are discarded here; only the latest promise
                    // is kept.
                    pushPromiseHeaders.Clear();

                    PacketWriter pushDecoderInstructions = new PacketWriter();
                    qpackCodec.W(((PushPromiseFrame)frame).EncodedFieldSection2(), pushPromiseHeaders, streamId, pushDecoderInstructions);
                    if (pushDecoderInstructions.U() > 0)
                    {
                        WriteStreamDirect(ourDecoderStreamId, pushDecoderInstructions.J(), 0, pushDecoderInstructions.U(), false);
                    }

                    break;

                case 0x7:
                    break;

                case 0xD:
                    break;

                case 0x2:
                    break;

                case 0x6:
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Checks the roles in a fixed order and returns the first match; the result is used only
        /// in log text.
        /// </summary>
        private string GetStreamName(long streamId)
        {
            if (streamId == ourControlStreamId)
            {
                return "Our Control Stream";
            }
            else if (streamId == peerControlStreamId)
            {
                return "Peer Control Stream";
            }
            else if (streamId == ourEncoderStreamId)
            {
                return "Our Encoder Stream";
            }
            else if (streamId == peerEncoderStreamId)
            {
                return "Peer Encoder Stream";
            }
            else if (streamId == ourDecoderStreamId)
            {
                return "Our Decoder Stream";
            }
            else if (streamId == peerDecoderStreamId)
            {
                return "Peer Decoder Stream";
            }
            else if (requestStreams.ContainsKey(streamId))
            {
                return "Request/Response Stream";
            }
            else if (pushStreams.ContainsKey(streamId))
            {
                return "Push Stream";
            }
            else
            {
                return "Unknown stream";
            }
        }

        private void MoveStatusToFront(ObjectList2 headers)
        {
            // Move the :status pseudo header to the first position

            int index = headers.IndexOf(":status");
            // An index of 0 means :status is already first, and -1 means it is absent; both leave
            // the list as it is. Example: [a, 1, :status, 200] finds index 2 and removes index 3
            // and then index 2 (the value first, so index still points at the name), leaving [a,
            // 1] before the TC calls with positions 0 and 1.
            if (index > 0)
            {
                string status = (string)headers[index + 1];

                headers.RemoveAt(index + 1);
                headers.RemoveAt(index);

                headers.TC(":status", 0);
                headers.TC(status, 1);
            }
        }

        /// <summary>
        /// Each name is compared through GM. If several content-length headers appear, the last one
        /// wins, and UT's result is stored unchanged.
        /// </summary>
        void CaptureContentLength(ObjectList2 headers)
        {
            // Remember the announced length of the response body
            for (int i = 0; i < headers.Count; i += 2)
            {
                string name = (string)headers[i];
                if (StringHelper2.GM(name, "content-length"))
                {
                    contentLength = StringHelper2.UT((string)headers[i + 1]);
                }
            }
        }

        // The response is complete when its stream is gone, or when nothing is left buffered and
        // either the peer finished the stream or the announced content length has been received
        private bool IsResponseComplete(long streamId)
        {
            QuicStream stream = this.GetStream(streamId);
            if (stream == null) return true;

            PacketWriter buffer = (PacketWriter)DictionaryHelper.Y(streamBuffers, streamId);
            if (buffer != null && buffer.U() > 0) return false;

            if (stream.HasFinReceived()) return true;

            // contentLength must be positive here, so a "content-length: 0" response completes
            // only through FIN or through its stream being gone.
            if (contentLength > 0 && connection.IN() >= contentLength) return true;

            return false;
        }

        public void Log(int level, string message,
                                string type)
        {
            connection.yQ(level, message, type);
        }

        public override void OnStreamCreated(long streamId)
        {
        }

        /// <summary>
        /// The first data on a stream creates its buffer. When GetStreamType returns 3, the leading
        /// type byte of that first data also sets the peer control, push, encoder or decoder role.
        /// Later calls only add to the buffer and parse, so a frame split across calls is finished
        /// on a later call.
        /// </summary>
        public override void OnStreamData(long streamId, byte[] data, int offset, int length)
        {
            {
                try
                {
                    PacketWriter buffer = (PacketWriter)DictionaryHelper.Y(streamBuffers, streamId);
                    if (buffer == null)
                    {
                        var stream = this.GetStream(streamId);

                        if (stream.GetStreamType() == 3)
                        {
                            byte streamType = data[0];

                            if (streamType == 0x00)
                            {
                                Log(3, "Peer Control Stream opened(id=" + streamId + ")", "Info");
                                peerControlStreamId = streamId;
                            }
                            else if (streamType == 0x01)
                            {
                                // A push stream carries its push id after the type byte. offset
                                // and length advance by reader.c() so those bytes are not buffered
                                // as frame data.
                                PacketWriter reader = new PacketWriter(StringHelper2.W(data, 1, data.Length - 1));
                                long pushId = reader.F();

                                DictionaryHelper.D(pushStreams, streamId, pushId);

                                Log(3, "Peer Push Stream opened(id=" + streamId + ", push id=" + pushId + ")", "Info");

                                offset += reader.c();
                                length -= reader.c();
                            }
                            else if (streamType == 0x02)
                            {
                                Log(3, "Peer Encoder Stream opened(id=" + streamId + ")", "Info");
                                peerEncoderStreamId = streamId;
                            }
                            else if (streamType == 0x03)
                            {
                                Log(3, "Peer Decoder Stream opened(id=" + streamId + ")", "Info");
                                peerDecoderStreamId = streamId;
                            }
                            else
                            {
                                // An unknown stream type is logged and its data is ignored.
                                Log(3, "Unknown Server Initiated Unidirectional Stream: " + streamId
                                    + ", ignore the data: " + StringHelper2.Ux(data), "Info");
                            }

                            // Consume another byte, as the stream type is never part of the application stream data
                            offset += 1;
                            length -= 1;
                        }

                        // A stream of unknown type still gets a buffer, but its id matches no
                        // role, so all its data reaches the final else branch and is dropped.
                        buffer = new PacketWriter();
                        DictionaryHelper.D(streamBuffers, streamId, buffer);
                    }

                    buffer.D(buffer.U());
                    buffer.X(data, offset, length);
                    if (buffer.U() == 0)
                    {
                        return;
                    }

                    buffer.N();

                    // Instructions on the peer's encoder stream go to the codec's Y, and any
                    // decoder instructions it produces go to our decoder stream. Bytes on the
                    // peer's decoder stream go to p.
                    if (streamId == peerEncoderStreamId)
                    {
                        PacketWriter decoderInstructions = new PacketWriter();
                        qpackCodec.Y(buffer, decoderInstructions);

                        if (decoderInstructions.U() > 0)
                        {
                            WriteStreamDirect(ourDecoderStreamId, decoderInstructions.J(), 0, decoderInstructions.U(), false);
                        }
                    }
                    else if (streamId == peerDecoderStreamId)
                    {
                        qpackCodec.p(buffer);
                    }
                    else if (streamId == peerControlStreamId || pushStreams.ContainsKey(streamId) || requestStreams.ContainsKey(streamId))
                    {
                        // Parse as many complete frames as the buffered data holds
                        while (((BitBuffer)buffer).F() > 0)
                        {
                            // Get the next HTTP/3 frame
                            Http3Frame frame = Http3Frame.ReadFrame(buffer);
                            // null means the next frame is not complete yet; its bytes stay in the
                            // buffer for the next call.
                            if (frame == null) break;

                            HandleFrame(streamId, frame);
                        }
                    }
                    else
                    {
                        Log(3, "Unknown stream(id=" + streamId + "), ignore the data", "Info");
                        return;
                    }
                }
                catch (Exception ex)
                {
                    // Any exception, including InvalidDataException from ReadFrame, is logged at
                    // level 1 and passed to djC. The stream's buffer stays in streamBuffers.
                    Log(1, "Error: " + PgpException.D(ex), "Info");
                    connection.djC(ex);
                }
            }
        }

        // The peer has finished the stream
        public override void OnStreamFinished(long streamId)
        {
            Log(3, GetStreamName(streamId) + " is close(id=" + streamId + ")", "Info");
            {
                // Once the entries are removed, GetStreamName no longer recognises the id, and any
                // later data on it starts a fresh buffer that matches no role and is ignored.
                if (requestStreams.ContainsKey(streamId))
                {
                    requestStreams.Remove(streamId);
                }

                if (streamBuffers.ContainsKey(streamId))
                {
                    streamBuffers.Remove(streamId);
                }

                if (pushStreams.ContainsKey(streamId))
                {
                    pushStreams.Remove(streamId);
                }
            }
        }

        public override void OnRecordedEvent(string value)
        {
            connection.NY(value);
        }

        public override void OnSessionData(byte[] sessionData,
                                     string status,
                                     string error,
                                     string verbose,
                                     bool[] flags)
        {
            connection.D(sessionData, status, error, verbose, flags);
        }

        public override void OnConnectionClosed(int code, string message)
        {
            connection.Ka(code, message);
        }

        public override void OnLog(string a, int b, string c)
        {
            connection.Pf(a, b, c, "");
        }

        public override void OnDisconnected(int code, string message)
        {
            // Code 256 is the peer closing the connection without an error
            if (code > 0 && code != 256)
            {
                {
                    connection.djC(new PgpException(code, message));
                }
            }

            // Kz is called for every code, after djC has been called for error codes.
            connection.Kz(code, message);
        }

        public override void OnProtocolError(int code, string message)
        {
            connection.s(code, message);
        }

        public override void OnLogMessage(int level, string message, string type)
        {
            // Messages from the QUIC layer are tagged with "[QUIC]" before reaching the same yQ
            // that Log uses.
            connection.yQ(level, "[QUIC]" + message, type);
        }

        public override void OnStreamClosed(long streamId)
        {
        }
    }
}
