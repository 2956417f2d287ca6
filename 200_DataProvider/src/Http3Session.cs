/*
 * Runs HTTP/3 over a ChannelForwarder QUIC connection and acts as that connection's callback sink.
 * The constructor creates the forwarder through InitializeConnection. SetOpened(true) then calls
 * OpenControlStreams, which connects, sends SETTINGS and MAX_PUSH_ID on a new control stream, and
 * opens the QPACK encoder and decoder streams; requests come after that. A request goes through
 * OpenRequestStream, BuildRequestHeaders, SendHeaders and SendBody. Incoming bytes arrive in
 * OnStreamData, are kept per stream in streamBuffers, are cut into frames by Http3Frame.ReadFrame,
 * and are dispatched by OnFrame, which reports headers and body to the transport through
 * ReceiveMessage. Stream ids and the three tables are shared by these paths and are cleared
 * together by Reset.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Text;
using System.IO;
using System.Globalization;
using System.Transactions;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Net.Sockets;

namespace DataProvider
{
    /// <summary>
    /// An HTTP/3 Connection Over QUIC
    /// </summary>
    internal sealed class Http3Session : PacketSink, IChunkSink
    {
        /// <summary>
        /// Supplies host, port, timeouts, header lines and logging, and receives every response
        /// event; it is null after ReleaseHost.
        /// </summary>
        private DnsHttpTransportBase transport;
        /// <summary>
        /// Replaced on every Reset, so QPACK table state never carries over from one connection to
        /// the next.
        /// </summary>
        private QpackCodec qpack;
        /// <summary>
        /// Stream ids are -1 until known. Reset returns them to -1, and GetStreamName compares
        /// against them.
        /// </summary>
        private long ourControlStreamId;
        private long peerControlStreamId;
        private long ourEncoderStreamId;
        private long peerEncoderStreamId;
        private long ourDecoderStreamId;
        private long peerDecoderStreamId;
        /// <summary>
        /// Maps a peer push stream id to its push id, filled when the push stream's first bytes
        /// arrive.
        /// </summary>
        private Hashtable pushStreams;
        /// <summary>
        /// Value sent in MAX_PUSH_ID; GetMaxHeaderSize returns this field.
        /// </summary>
        private long maxPushId;
        /// <summary>
        /// Our QPACK limits: advertised in our SETTINGS and passed to InitDyncTable with true.
        /// </summary>
        private long qpackMaxTableCapacity;
        private long qpackBlockedStreams;
        /// <summary>
        /// Taken from the peer's SETTINGS; it is -1 until one arrives, and also when the peer omits
        /// setting 0x6.
        /// </summary>
        private long peerMaxFieldSectionSize;
        /// <summary>
        /// Holds the headers of the latest PUSH_PROMISE only; each new promise clears it first.
        /// </summary>
        private ItemList pushPromiseHeaders;
        /// <summary>
        /// Per-stream buffer of received bytes not yet consumed. Its presence also marks that a
        /// stream's first chunk, with any stream type byte, has been handled.
        /// </summary>
        private Hashtable streamBuffers;
        /// <summary>
        /// Ids of our open request streams, used as a set: key and value are the same id.
        /// </summary>
        private Hashtable requestStreams;
        /// <summary>
        /// Content-Length of the current response, -1 when unknown. One value is shared by all
        /// request streams and is reset by each OpenRequestStream.
        /// </summary>
        private long contentLength;
        /// <summary>
        /// Read by Reset to choose the capacity handed to quic, so a change takes effect at the
        /// next Reset.
        /// </summary>
        private bool dynamicTableEnabled;

        /// <summary>
        /// transport must be assigned before InitializeConnection, which casts it to ByteConstants
        /// to create the underlying transport and then calls Reset.
        /// </summary>
        public Http3Session(DnsHttpTransportBase connectionPool)
        {
            transport = null;
            quic = null;

            qpack = null;
            ourControlStreamId = -1;
            peerControlStreamId = -1;
            ourEncoderStreamId = -1;
            peerEncoderStreamId = -1;
            ourDecoderStreamId = -1;
            peerDecoderStreamId = -1;
            pushStreams = new Hashtable();
            maxPushId = 2147483647;

            qpackMaxTableCapacity = 1048576;
            qpackBlockedStreams = 10;

            peerMaxFieldSectionSize = -1;
            pushPromiseHeaders = new ItemList();
            streamBuffers = new Hashtable();
            requestStreams = new Hashtable();
            contentLength = -1;

            dynamicTableEnabled = false;

            transport = connectionPool;
            InitializeConnection();
        }

        public long GetMaxHeaderSize() { return this.maxPushId; }

        public bool IsDynamicTableEnabled() { return dynamicTableEnabled; }

        public void SetDynamicTableEnabled(bool value) { dynamicTableEnabled = value; }

        public string GetNegotiatedProtocol() { return quic.GetNegotiatedProtocol(); }

        public bool IsConnected() { return quic.IsEstablished(); }

        /// <summary>
        /// true reconnects from scratch, because OpenControlStreams begins with Reset; false only
        /// disconnects and leaves stream state in place until the next Reset.
        /// </summary>
        public void SetOpened(bool isReOpen)
        {
            if (isReOpen == true)
            {
                OpenControlStreams();
            }
            else
            {
                this.Stop();
            }
        }

        public void OpenControlStreams()
        {
            // Reset gives a fresh QPACK codec and clears stream ids and tables left from an
            // earlier connection before new ids are assigned.
            Reset();

            quic.SetConfig("ConnectionTimeout=" + transport.GetConnectionTimeout());

            quic.KeepAlive = transport.GetKeepAlive();
            quic.Connect(transport.GetRemoteHost(), transport.GetRemotePort());
            // Our control stream carries SETTINGS first and then MAX_PUSH_ID, both in one write.
            this.ourControlStreamId = quic.OpenUnidirectionalStream();

            ItemList settingFrms = new ItemList();

            SettingsFrame settingFrm = new SettingsFrame();
            settingFrm.SetQpackMaxTableCapacity(this.qpackMaxTableCapacity);
            settingFrm.SetQpackMaxBlockedStreams(this.qpackBlockedStreams);
            settingFrms.Add(settingFrm);

            // GetMaxHeaderSize returns maxPushId, which the constructor sets to 2147483647, so the
            // MAX_PUSH_ID frame is added while that value is kept.
            if (GetMaxHeaderSize() > 0)
            {
                MaxPushIdFrame maxPushFrm = new MaxPushIdFrame();
                maxPushFrm.SetMaxPushId(GetMaxHeaderSize());
                settingFrms.Add(maxPushFrm);
            }
            // The 0 passed as responseTypeFirst is written as one byte before the frames. It is
            // the same type value OnStreamData reads to recognise a peer control stream.
            WriteToControlStreamAndLog(this.ourControlStreamId, settingFrms, 0, false);

            ourEncoderStreamId = quic.OpenUnidirectionalStream();
            ChannelForwarder encoderConn = this.quic;
            long streamId = this.ourEncoderStreamId;
            byte[] buffer = new byte[1];
            // Stream type byte: OnStreamData treats 0x02 from the peer as its encoder stream, and
            // 0x03, written on the next stream, as its decoder stream.
            buffer[0] = 0x02;
            encoderConn.SendStreamData(streamId, buffer, 0, 1);

            this.ourDecoderStreamId = this.quic.OpenUnidirectionalStream();
            ChannelForwarder newQuicConn = this.quic;
            long newQuicConn2 = this.ourDecoderStreamId;
            buffer = new byte[1];
            buffer[0] = 0x03;
            newQuicConn.SendStreamData(newQuicConn2, buffer, 0, 1);

            this.Log(3, "Open Our Encoder Stream(id=" + this.ourEncoderStreamId + ")", "Info");
            this.Log(3, "Open Our Decoder Stream(id=" + this.ourDecoderStreamId + ")", "Info");


            // Runs after our SETTINGS went out with the same capacity and blocked-stream limits;
            // the peer's SETTINGS later calls InitDyncTable with false.
            this.qpack.InitDyncTable(true, this.qpackMaxTableCapacity, this.qpackBlockedStreams);
        }

        public void Stop()
        {
            this.quic.DisconnectIfConnected();

        }

        public void Flush()
        {
            this.quic.Flush();
        }

        /// <summary>
        /// Passes the config entry to the QUIC layer and returns its answer unchanged.
        /// </summary>
        public string GetOptionValue(ConfigEntry type)
        {
            string val = this.quic.HandleRequest(type);
            return val;
        }

        /// <summary>
        /// Returns one flat list of alternating name and value items. The pseudo-headers come
        /// first, in the order :method, :scheme, :path, :authority, followed by the transport's
        /// HTTP/1-style header lines turned into pairs.
        /// </summary>
        public ItemList BuildRequestHeaders(string reqScheme, string reqMethod, string reqTarget)
        {
            ItemList headers = new ItemList();

            headers.Add(":method");
            // Upper-cased with the invariant culture, so the result does not depend on the current
            // locale; get becomes GET.
            headers.Add(reqMethod.ToUpper(CultureInfo.InvariantCulture));

            headers.Add(":scheme");
            headers.Add(reqScheme);

            headers.Add(":path");
            headers.Add(reqTarget);

            headers.Add(":authority");
            // Example: host h and port 443 give h:443, because the port is always appended.
            headers.Add(this.transport.GetHost() + ":" + this.transport.GetPort());

            String[] lines = StringHelper.Split(this.transport.HeadersLines(reqMethod, false), "\r\n");
            for (int x = 0; x < lines.Length; x++)
            {
                String line = lines[x];
                // Splits at the first colon only, so a line X: a:b yields name X and value a:b.
                // Lines without a colon, such as an empty one, are skipped.
                int i = line.IndexOf(":", StringComparison.Ordinal);
                if (i < 0)
                {
                    continue;
                }
                String key = StringHelper.Substring(line, 0, i).Trim();
                String val = StringHelper.Substring(line, i + 1).Trim();
                // Host is dropped because :authority already carries it. Connection is dropped
                // because connection-specific fields have no place in HTTP/3.
                if (StringHelper.EqualsIgnoreCase(key, "Host")
                    || StringHelper.EqualsIgnoreCase(key, "Connection"))
                {
                    continue;
                }

                headers.Add(key);
                headers.Add(val);
            }

            return headers;
        }

        /// <summary>
        /// Registering the id lets GetStreamName name the stream and lets OnStreamData parse frames
        /// from it. Clearing contentLength keeps the previous response's value from ending this one
        /// early.
        /// </summary>
        public long OpenRequestStream()
        {
            long id = quic.OpenStream();

            SystemUtils.SyncSet(requestStreams, id, id);
            this.contentLength = -1;
            return id;
        }

        /// <summary>
        /// EncodeRefString fills two buffers: enc for the encoder stream and data for the HEADERS
        /// field section. Any encoder bytes are sent on our encoder stream before the HEADERS frame
        /// is queued on the request stream.
        /// </summary>
        public void SendHeaders(long id, ItemList headers, bool fin)
        {
            PacketBuffer data = new PacketBuffer();
            PacketBuffer enc = new PacketBuffer();
            qpack.EncodeRefString(headers, enc, data);

            if (enc.GetLength() > 0)
            {
                this.quic.SendStreamData(this.ourEncoderStreamId, enc.ToArray(), 0, enc.GetLength());
            }

            HeadersFrame header = new HeadersFrame();
            header.SetFieldSection(data.ToArray());

            this.Log(3, "==> stream id: " + id + ", frame: " + header.ToString(), "Frame");

            PacketBuffer3 buffer = new PacketBuffer3();
            header.WriteTo(buffer);
            // fin true ends the request stream right after the headers, for a request that has no
            // body.
            quic.QueueStreamWrite(id, buffer.ToArray(), 0, buffer.GetLength(), fin);
        }

        /// <summary>
        /// Each read of up to 5 MiB becomes its own DATA frame, and a ReadInto result of 0 or less
        /// ends the loop.
        /// </summary>
        public void SendBody(long id, StreamWrapper body, bool fin)
        {
            try
            {
                this.transport.LogConn("Sending Body", "Info");
                int len = 0;

                byte[] buff = null;
                buff = new byte[5 * 1024 * 1024];

                while ((len = body.ReadInto(buff, 0, buff.Length)) > 0)
                {
                    if (transport.GetLogLevel() >= 3)
                    {
                        this.transport.LogRequest(StringHelper.ToHexString(StringHelper.SubBytes(8, buff, 0, len, true)), "RequestBody");
                    }
                    DataFrame dataFrame = new DataFrame();
                    // A full read passes buff as it is. A short read is cut to len bytes, so no
                    // stale tail from an earlier chunk is sent.
                    dataFrame.SetData(len == buff.Length ? buff : StringHelper.SubBytes(buff, 0, len));
                    // A short read does not end the stream; fin goes on an empty DATA frame sent
                    // after the last read, so every body length, including zero, ends it.
                    WriteToStreamAndLog(id, dataFrame, -1, false);
                }
                DataFrame endFrame = new DataFrame();
                endFrame.SetData(new byte[0]);
                WriteToStreamAndLog(id, endFrame, -1, true);
            }
            catch (System.Exception ex)
            {
                // Any failure, from ReadInto or from the writes, is rethrown as an
                // ArchiveException with code 151, wrapping the original exception.
                String err = "Failed to send body: " + ArchiveException.ToString(ex);
                throw new ArchiveException(ex, 151, err);
            }
            finally
            {
                // The fin argument only decides whether body is closed here, on success or
                // failure, and has no effect on how the stream ends. An IOException from the close
                // is ignored.
                if (fin == true)
                {
                    try
                    {
                        body.CloseStream();
                    }
                    catch (System.IO.IOException)
                    {
                    }
                }
                this.transport.LogConn("Finished sending body", "Info");
            }
        }

        /// <summary>
        /// Resets the QUIC stream with code 0x100 and forgets the id, so later data on it is only
        /// logged as coming from an unknown stream.
        /// </summary>
        public void CancelRequestStream(long id)
        {
            this.quic.CloseStream(id, (long)0x0000100);
            this.requestStreams.Remove(id);
        }

        /// <summary>
        /// Passing this to ChannelForwarder makes this session receive its callbacks, such as
        /// OnStreamData and OnStreamClosed. Reset comes last because it calls
        /// SetDynamicTableCapacity on the new forwarder.
        /// </summary>
        public void InitializeConnection()
        {
            this.quic = new ChannelForwarder(this, ((ByteConstants)this.transport).CreateTransport());
            this.quic.SetConfig("KeepAlive=true");
            this.quic.SetHostName("h3");
            this.quic.SetConfig("MaxCloseDelay=0");

            Reset();
        }

        /// <summary>
        /// Logging and reporting go through transport, so any later call that logs or reports would
        /// meet a null reference.
        /// </summary>
        public void ReleaseHost()
        {
            this.transport = null;
        }

        private void Reset()
        {
            this.qpack = new QpackCodec(this);

            // false:fixed table, true:dynamic table
            this.quic.SetDynamicTableCapacity(this.dynamicTableEnabled ? this.transport.GetLogLevel() : 0);

            // -1 marks an id not yet known, so GetStreamName stops matching streams of an earlier
            // connection.
            this.ourControlStreamId = -1;
            this.peerControlStreamId = -1;
            this.ourEncoderStreamId = -1;
            this.peerEncoderStreamId = -1;
            this.ourDecoderStreamId = -1;
            this.peerDecoderStreamId = -1;
            // Clearing the tables drops buffered partial frames and push mappings along with the
            // ids.
            this.pushStreams.Clear();
            this.streamBuffers.Clear();
            this.requestStreams.Clear();
            this.contentLength = -1;
        }




        /// <summary>
        /// Serializes all frames into one buffer and queues them in a single write, so they keep
        /// their order on the stream. A responseTypeFirst of 0 or more goes first as a one-byte
        /// stream type, and -1 omits it. The log text has one Sending entry per frame, joined by
        /// CRLF.
        /// </summary>
        private void WriteToControlStreamAndLog(long streamId, ItemList frms, int responseTypeFirst, bool fin)
        {
            PacketBuffer3 buffer = new PacketBuffer3();

            if (responseTypeFirst >= 0)
            {
                buffer.WriteByteValue(responseTypeFirst);
            }
            System.Text.StringBuilder buff = new System.Text.StringBuilder();
            for (int i = 0; i < frms.Count; i++)
            {
                Http3Frame frm = (Http3Frame)frms[i];

                frm.WriteTo(buffer);
                if (i > 0) { buff.Append("\r\n"); }
                buff.Append("Sending (StreamId:" + streamId + ", StreamName:" + GetStreamName(streamId) + ")\r\n==> " + frm.ToString());
            }
            this.quic.QueueStreamWrite(streamId, buffer.ToArray(), 0, buffer.GetLength(), fin);
            this.Log(3, buff.ToString(), "Info");
        }

        /// <summary>
        /// Single-frame variant used for request streams; the callers here pass -1, so no type byte
        /// precedes the frame.
        /// </summary>
        private void WriteToStreamAndLog(long streamId, Http3Frame frm, int responseTypeFirst, bool fin)
        {
            PacketBuffer3 buffer = new PacketBuffer3();
            if (responseTypeFirst >= 0)
            {
                buffer.WriteByteValue(responseTypeFirst);
            }
            frm.WriteTo(buffer);
            this.quic.QueueStreamWrite(streamId, buffer.ToArray(), 0, buffer.GetLength(), fin);
            this.Log(3, "Sending (StreamId:" + streamId + ", StreamName:" + GetStreamName(streamId) + ")", "Info");
            this.Log(3, "==> " + frm.ToString(), "Frame");
        }

        /// <summary>
        /// Dispatches on frame type, which ReadFrame ties to the subclass, so each cast below
        /// matches the object. DATA and HEADERS become ReceiveMessage calls on the transport,
        /// SETTINGS and PUSH_PROMISE update session or QPACK state, and CANCEL_PUSH, GOAWAY and
        /// MAX_PUSH_ID are only logged.
        /// </summary>
        private void OnFrame(long id, Http3Frame frm)
        {
            this.Log(3, "Receiving (StreamId:" + id + ", StreamName:" + GetStreamName(id) + ")", "Info");
            this.Log(3, "<== " + frm.ToString(), "Frame");
            switch ((int)frm.GetFrameType())
            {
                case 0x00:
                    {
                        // Code 2 carries the body bytes; code 3 follows only when IsOutputHeaders
                        // reports the stream as done.
                        this.transport.ReceiveMessage(2, ((DataFrame)frm).GetData());
                        if (IsOutputHeaders(id))
                        {
                            this.transport.ReceiveMessage(3, "");
                        }
                        break;
                    }
                case 0x01:
                    {
                        ItemList headers = new ItemList();
                        PacketBuffer3 buffer = new PacketBuffer3();
                        // Decoding can produce decoder-stream output in buffer; it is sent at once
                        // on our decoder stream.
                        this.qpack.DecodeRefString(((HeadersFrame)frm).GetFieldSection(), headers, id, buffer);
                        if (buffer.GetLength() > 0)
                        {
                            this.quic.SendStreamDataDirect(this.ourDecoderStreamId, buffer.ToArray(), 0, buffer.GetLength(), false);
                        }
                        // Moves :status to the front so the transport receives it as the first
                        // header.
                        this.ParseStatus(headers);
                        ItemList msgHeader = new ItemList();
                        // Makes one ReceiveMessage(0) call per name and value pair, reusing the
                        // same two-item list, which is cleared before each call.
                        for (int i = 0; i < headers.Count; i += 2)
                        {
                            msgHeader.Clear();
                            msgHeader.Add(headers[i]);
                            msgHeader.Add(headers[i + 1]);
                            this.transport.ReceiveMessage(0, msgHeader);
                        }
                        // Runs after the headers are passed on and before code 1 marks their end,
                        // so IsOutputHeaders below already sees the new length.
                        this.ParseContentLength(headers);
                        this.transport.ReceiveMessage(1, "");
                        if (this.IsOutputHeaders(id))
                        {
                            this.transport.ReceiveMessage(3, "");
                        }
                        break;
                    }
                case 0x03:
                    {
                        break;
                    }
                case 0x04:
                    {
                        SettingsFrame settingFrm = (SettingsFrame)frm;
                        // -1 here means the peer sent no 0x6 setting.
                        this.peerMaxFieldSectionSize = settingFrm.GetMaxFieldSectionSize();
                        this.qpack.InitDyncTable(false, settingFrm.GetQpackMaxTableCapacity(), settingFrm.GetQpackMaxBlockedStreams());
                        break;
                    }
                case 0x05:
                    {
                        // Cleared first, so only the headers of the most recent promise are kept.
                        this.pushPromiseHeaders.Clear();
                        PacketBuffer3 buffer = new PacketBuffer3();
                        this.qpack.DecodeRefString(((PushPromiseFrame)frm).GetEncodedFieldSection(), this.pushPromiseHeaders, id, buffer);
                        if (buffer.GetLength() > 0)
                        {
                            this.quic.SendStreamDataDirect(this.ourDecoderStreamId, buffer.ToArray(), 0, buffer.GetLength(), false);
                        }
                        break;
                    }
                case 0x07:
                    {
                        break;
                    }
                case 0x0D:
                    {
                        break;
                    }
                default:
                    {
                        // ignore unknown frame
                        break;
                    }
            }
        }

        /// <summary>
        /// Searches quic.GetOutgoingFrames() linearly by id and returns null when no entry matches;
        /// IsOutputHeaders treats null as a finished stream.
        /// </summary>
        private QuicStream LookupStream(long streamId)
        {
            ItemList arrStreams = this.quic.GetOutgoingFrames();
            for (int i = 0; i < arrStreams.Count; i++)
            {
                QuicStream wtxStream = (QuicStream)arrStreams[i];
                if (wtxStream.GetId() == streamId)
                {
                    return wtxStream;
                }
            }
            return null;
        }

        /// <summary>
        /// Used only for log text. Our ids are checked before the peer's, and both before the
        /// tables. While an id field is still -1 it cannot match a QUIC stream id, because those
        /// are never negative.
        /// </summary>
        private string GetStreamName(long id)
        {
            if (id == ourControlStreamId)
            {
                return "Our Control Stream";
            }
            else if (id == this.peerControlStreamId)
            {
                return "Peer Control Stream";
            }
            else if (id == ourEncoderStreamId)
            {
                return "Our Encoder Stream";
            }
            else if (id == this.peerEncoderStreamId)
            {
                return "Peer Encoder Stream";
            }
            else if (id == ourDecoderStreamId)
            {
                return "Our Decoder Stream";
            }
            else if (id == peerDecoderStreamId)
            {
                return "Peer Decoder Stream";
            }
            else if (requestStreams.ContainsKey(id))
            {
                return "Request/Response Stream";
            }
            else if (pushStreams.ContainsKey(id))
            {
                return "Push Stream";
            }
            else
            {
                return "Unknown stream";
            }
        }

        /*  RFC7540 Section 8.1.2.4
         * "HTTP/2 does not define a way to carry the version or reason phrase that is
         * included in an HTTP/1.1 status line. The :status pseudo-header field includes
         * only the three-digit status code, which is syntactically incompatible with the
         * status-line grammar in Section 3.1.2 of [RFC7230]"
         */
        private void ParseStatus(ItemList headers)
        {
            // IndexOf finds the first item equal to :status. A result of 0 means it is already
            // first, and -1 means it is absent; in both cases nothing moves. Example:
            // [content-type, text/html, :status, 200] gives i = 2 and becomes [:status, 200,
            // content-type, text/html].
            int i = headers.IndexOf(":status");
            if (i > 0)
            {
                String status = (String)headers[i + 1];
                headers.RemoveAt(i + 1);
                headers.RemoveAt(i);
                // move ":status" header to the first one
                headers.InsertItem(":status", 0);
                headers.InsertItem(status, 1);
            }
        }

        // RFC7540 Section 8.1.2.6
        private void ParseContentLength(ItemList headers)
        {
            // The name match ignores case, and a later content-length pair overwrites an earlier
            // one; for example, a value of 42 sets contentLength to 42.
            for (int i = 0; i < headers.Count; i += 2)
            {
                // consider the UpperCase seriously!
                String key = (String)headers[i];
                if (StringHelper.EqualsIgnoreCase(key, "content-length"))
                {
                    this.contentLength = StringHelper.ToInt64((String)headers[i + 1]);
                }
            }
        }

        /// <summary>
        /// Decides, in a fixed order, whether the response on streamId is complete. Unparsed
        /// buffered bytes take precedence over a received fin, so completion is not reported while
        /// a frame is still pending. Example: contentLength 100 with TotalDataRead 100 returns true
        /// before fin. With contentLength 0 or -1, only a fin or a missing stream can return true.
        /// </summary>
        private bool IsOutputHeaders(long streamId)
        {
            QuicStream wtxStream = this.LookupStream(streamId);
            PacketBuffer3 buffer;

            if (wtxStream == null)
            {
                return true;
            }
            else if ((((buffer = (PacketBuffer3)SystemUtils.SyncGet(streamBuffers, streamId)) != null) && (buffer.GetLength() > 0)))
            {
                return false;
            }
            else if (wtxStream.IsFinalReceived())
            {
                return true;
            }
            else if ((this.contentLength > 0) && (this.transport.TotalDataRead() >= this.contentLength))
            {
                return true;
            }

            return false;
        }


        public void Log(int level, String log, String logClass)
        {
            this.transport.LogConn(level, log, logClass);
        }

        public void OnStreamCreated(long streamId)
        {
        }

        /// <summary>
        /// Called by the QUIC layer for each chunk. The first chunk on a stream finds no buffer
        /// yet. For stream type 3, that chunk's first byte names the stream's role, and the byte is
        /// stepped over before the rest is buffered, together with the push id on push streams.
        /// Later chunks are appended to the same buffer, which is parsed from its start each time.
        /// </summary>
        public void OnStreamData(long streamId, byte[] data, int offset, int lenData)
        {
            try
            {
                PacketBuffer3 buffer = (PacketBuffer3)SystemUtils.SyncGet(streamBuffers, streamId);
                if (buffer == null)
                {
                    QuicStream wtxStream = this.LookupStream(streamId);
                    // Type 3 is handled as a peer-opened unidirectional stream; any other stream
                    // goes straight to buffering with no type byte removed.
                    if (wtxStream.GetStreamType() == 3)
                    {
                        // unidirectional stream
                        byte typeFirstOnStream = data[0];
                        if (typeFirstOnStream == 0x00)
                        {
                            Log(3, "Peer Control Stream opened(id=" + streamId + ")", "Info");
                            this.peerControlStreamId = streamId;
                        }
                        else if (typeFirstOnStream == 0x01)
                        {
                            // The push id varint follows the type byte. offset and lenData are
                            // moved past it here, and past the type byte below.
                            PacketBuffer3 split = new PacketBuffer3(StringHelper.SubBytes(data, 1, data.Length - 1));
                            long pushId = split.ReadVarInt();
                            SystemUtils.SyncSet(this.pushStreams, streamId, pushId);
                            this.Log(3, "Peer Push Stream opened(id=" + streamId + ", push id=" + pushId + ")", "Info");

                            offset += split.GetPosition();
                            lenData -= split.GetPosition();
                        }
                        else if (typeFirstOnStream == 0x02)
                        {
                            Log(3, "Peer Encoder Stream opened(id=" + streamId + ")", "Info");
                            this.peerEncoderStreamId = streamId;
                        }
                        else if (typeFirstOnStream == 0x03)
                        {
                            Log(3, "Peer Decoder Stream opened(id=" + streamId + ")", "Info");
                            this.peerDecoderStreamId = streamId;
                        }
                        else
                        {
                            // future extensions
                            // may be the 0x54 stream or some other for grease
                            Log(3, "Unknown Server Initiated Unidirectional Stream: " + streamId
                                + ", ignore the data: " + StringHelper.BytesToString(data), "Info");
                        }
                        // Steps over the type byte for every role, unknown ones included. An
                        // unknown stream's id is not recorded, so its later data falls into the
                        // unknown-stream branch.
                        offset++;
                        lenData--;
                    }
                    buffer = new PacketBuffer3();
                    SystemUtils.SyncSet(streamBuffers, streamId, buffer);
                }
                // Appending at the end keeps bytes left from an incomplete frame in front of the
                // new ones.
                buffer.SetPosition(buffer.GetLength());
                buffer.AppendRange(data, offset, lenData);

                // Nothing is buffered yet, for example when the first chunk held only the type
                // byte.
                if (buffer.GetLength() == 0)
                {
                    return;
                }
                // now without the first bytes
                buffer.Rewind();
                // Processing the peer's encoder instructions can produce output, which goes out on
                // our decoder stream.
                if (streamId == this.peerEncoderStreamId)
                {
                    PacketBuffer3 outBuffer = new PacketBuffer3();
                    this.qpack.ProcessEncoderInstr(buffer, outBuffer);
                    if (outBuffer.GetLength() > 0)
                    {
                        this.quic.SendStreamDataDirect(this.ourDecoderStreamId, outBuffer.ToArray(), 0, outBuffer.GetLength(), false);
                    }
                }
                else if (streamId == this.peerDecoderStreamId)
                {
                    this.qpack.ProcessDecoderInstr(buffer);
                }
                else if (((streamId == this.peerControlStreamId) || (this.pushStreams.ContainsKey(streamId) || (this.requestStreams.ContainsKey(streamId)))))
                {
                    // ReadFrame removes each parsed frame from the buffer front and returns null
                    // on a partial one, which stays buffered for the next chunk.
                    while (buffer.RemainingCount() > 0)
                    {
                        Http3Frame frm = Http3Frame.ReadFrame(buffer);
                        if (frm == null)
                        {
                            break;
                        }
                        else
                        {
                            this.OnFrame(streamId, frm);
                        }
                    }
                }
                else
                {
                    this.Log(3, "Unknown stream(id=" + streamId + "), ignore the data", "Info");
                }
            }
            catch (System.Exception ex)
            {
                // Errors are logged and handed to transport.SaveException instead of being thrown
                // back into the QUIC callback.
                this.Log(1, "Error: " + ArchiveException.ToString(ex), "Info");
                this.transport.SaveException(ex);
            }
        }

        /// <summary>
        /// The name is logged before removal. The stream is then forgotten in all three tables,
        /// which also drops any of its unparsed bytes.
        /// </summary>
        public void OnStreamClosed(long streamId)
        {
            this.Log(3, GetStreamName(streamId) + " is close(id=" + streamId + ")", "Info");
            if (this.requestStreams.ContainsKey(streamId))
            {
                this.requestStreams.Remove(streamId);
            }
            if (this.streamBuffers.ContainsKey(streamId))
            {
                this.streamBuffers.Remove(streamId);
            }
            if (this.pushStreams.ContainsKey(streamId))
            {
                this.pushStreams.Remove(streamId);
            }
        }

        /// <summary>
        /// The QUIC-layer events from here on are passed straight to transport and change no
        /// session state.
        /// </summary>
        public void OnMessage(String message)
        {
            this.transport.OnMessage(message);
        }

        public void OnEnvelope(byte[] info, String server, String user, String logClass, bool[] gotAllInfo)
        {
            this.transport.OnInfo(info, server, user, logClass, gotAllInfo);
        }

        public void RaiseErrorEvent(int offline, String reason)
        {
            this.transport.OnOfflineChanged(offline, reason);
        }

        public void RaiseConnectionClose(String tag, int code, String des)
        {
            this.transport.LogGeneral(tag, code, des, "");
        }

        /// <summary>
        /// Codes of 0 or less, and 256, close without saving an exception; any other code is saved
        /// as an ArchiveException. OnConnectionClose runs in every case.
        /// </summary>
        public void CloseWithError(int code, String message)
        {
            if (code > 0 && code != 256)
            {
                this.transport.SaveException(new ArchiveException(code, message));
            }
            this.transport.OnConnectionClose(code, message);
        }

        public void SendConnectionError(int code, String message)
        {
            this.transport.ReportError(code, message);
        }

        /// <summary>
        /// Prefixes QUIC-layer log text with [QUIC] to tell it apart from the session's own
        /// entries.
        /// </summary>
        public void LogQuicMessage(int level, String log, String logClass)
        {
            this.transport.LogConn(level, "[QUIC]" + log, logClass);
        }

        public void OnStreamStopped(long streamId)
        {
        }
    }
}
