/*
 * Runs a QUIC connection; the client flag is always true here. Connect drives the handshake while
 * a background sender thread drains the outgoing queues, and ReceivePacket parses incoming
 * datagrams and dispatches their frames in ProcessPacket. Public writes, resets and disconnects go
 * through RunAction, which holds base.x for the whole operation; RunSender takes the same lock on
 * each pass. Outgoing work sits in three queues: whole Initial and Handshake packets in
 * pendingPackets, loose 1-RTT frames in pendingFrames, and streams with data in pendingStreams.
 * ProcessAckFrames, ProcessLostPackets and DiscardKeys update these queues, and Initialize
 * rebuilds all per-connection state before every connect.
 */
using System;
using System.Collections;
using System.Threading;

namespace QueryRewriting
{
    internal class QuicConnection : ConnectionBase2
    {
        /// <summary>
        /// Connection states. RunSender keeps looping until state is StateIdle, so StopSenderThread
        /// ends it by setting StateIdle, and Connect treats StateSwitchingVersion as a request to
        /// reconnect.
        /// </summary>
        private const int StateIdle = 0;
        private const int StateInitial = 1;
        private const int StateRetried = 2;
        private const int StateHandshake = 3;
        private const int StateConnected = 4;
        private const int StateClosing = 5;
        private const int StateClosed = 7;
        private const int StateSwitchingVersion = 8;

        /// <summary>
        /// Operation codes for RunAction, whose switch handles each of these four values.
        /// </summary>
        private const int ActionConnect = 0;
        private const int ActionDisconnect = 1;
        private const int ActionWrite = 2;
        private const int ActionReset = 4;

        /// <summary>
        /// Only ever true in the shown code, so IsServer is false, ReceivePacket takes its client
        /// branch, and SendPacket writes through H rather than OnSendDatagram.
        /// </summary>
        private bool client = true;
        /// <summary>
        /// Version stamped into Initial and Handshake packets. Initialize does not touch it, so a
        /// version chosen from a VersionNegotiation packet carries over to the reconnect.
        /// </summary>
        private long version = 1L;

        /// <summary>
        /// Versions SelectVersion accepts from a server's list. The order here does not matter,
        /// because the server's order decides.
        /// </summary>
        private long[] quicVersions = { 1798521807, 1 };

        private TlsSession tlsManager = null;

        /// <summary>
        /// Local transport parameters. The IdleTimeout setting writes hmj here, and these survive
        /// Initialize, unlike peerParameters, which stays null until ApplyPeerTransportParameters
        /// runs.
        /// </summary>
        private TransportParameters localParameters = new TransportParameters();
        private TransportParameters peerParameters = null;

        /// <summary>
        /// Replaced by Initialize for every connect; it supplies the ids stamped into every packet
        /// built here and receives the ids from Initial, Retry and new-connection-id frames.
        /// </summary>
        private CryptoStreamBuffer connectionIds = new CryptoStreamBuffer();

        private StreamManager streamManager = null;
        private PacketNumberTracker packetTracker = null;
        private AckTracker ackTracker = null;
        private RttEstimator rttEstimator = new RttEstimator();
        private CongestionController congestionController = null;
        private ConnectionFlowController flowController = null;

        private int state = StateIdle;

        private Thread sender = null;

        /// <summary>
        /// Zero for a normal sender pass. Values 1, 2 and 3 ask for a forced send in space 0, 1 or
        /// 2, with a probe if nothing is queued; SetPendingAction sets them and RunSender clears
        /// them after one pass.
        /// </summary>
        private int pendingAction = 0;
        /// <summary>
        /// Cleared by SendPacket when the send call fails with code 135 and set again by
        /// AllowSending. While it is false, client sends loop until it is set, and
        /// GetAvailableConnectionWindow reports 0.
        /// </summary>
        private bool sendAllowed = true;
        /// <summary>
        /// Set by ConfirmHandshake. Until then the sender sends only pending ACKs in the
        /// application slot, GetSendWaitTime returns no pause, and ReceivePacket may queue packets
        /// whose keys are missing.
        /// </summary>
        private bool handshakeDone = false;
        /// <summary>
        /// Set when an ACK arrives in the handshake space; HasHandshakeProgressed reports it for
        /// clients.
        /// </summary>
        private bool handshakeProgressed = false;

        /// <summary>
        /// pendingStreamIds mirrors the ids held in pendingStreams, so EnqueueStream adds a stream
        /// at most once.
        /// </summary>
        private Hashtable pendingStreamIds = new Hashtable();
        private ObjectList2 pendingStreams = new ObjectList2();
        /// <summary>
        /// pendingFrames holds loose 1-RTT frames for BuildAppPacket; pendingPackets holds ready
        /// Initial and Handshake packets, which SendHandshakePacket sends in queue order per space.
        /// </summary>
        private ObjectList2 pendingFrames = new ObjectList2();
        private ObjectList2 pendingPackets = new ObjectList2();

        /// <summary>
        /// Set by DiscardKeys; ProcessPacket then drops late packets of that space.
        /// </summary>
        private bool initialKeyDiscarded = false;
        private bool handshakeKeyDiscarded = false;

        /// <summary>
        /// -1 until ApplyPeerTransportParameters negotiates a value, and 0 when neither side set an
        /// idle timeout. Only a positive value enables the idle check, keepalive and the activity
        /// timestamps.
        /// </summary>
        private long idleTimeout = -1L;
        /// <summary>
        /// lastReceivedTime is set on each receipt and cleared by the first ack-eliciting send
        /// after it, so only that send restarts lastActivityTime.
        /// </summary>
        private long lastReceivedTime = -1L;
        private long lastActivityTime = -1L;

        /// <summary>
        /// Token placed in each Initial packet. An accepted Retry replaces it, and Initialize puts
        /// the starting value back.
        /// </summary>
        private byte[] token = CryptoSettings.a;

        /// <summary>
        /// Receive window sizes in bytes: 524288 is 512 × 1024, and the connection window may grow
        /// to 15728640 (15 × 1024 × 1024). Only the connection pair goes to the flow controller in
        /// Initialize; the stream pair is read through the getters.
        /// </summary>
        private long connectionWindow = 524288L;
        private long maxConnectionWindow = 15728640L;
        private long streamWindow = 524288L;
        private long maxStreamWindow = 6291456L;

        private bool keepalive = false;
        private bool logCongestionControl = true;
        private bool logFlowControl = true;
        private bool logRTT = true;
        private bool logLossDetection = true;
        private bool logReceivedPackets = true;
        private bool useBidirectionalStream = true;

        /// <summary>
        /// Connect deadline override. Zero means falling back to ay(), and then to the 60000
        /// default.
        /// </summary>
        private int connectionTimeout = 0;

        /// <summary>
        /// Caps the wait after a local close at this value times 1000; a negative value removes the
        /// cap.
        /// </summary>
        private int closeMaximumDelay = 3;

        /// <summary>
        /// One 1500-byte buffer reused for every outgoing packet, so SendPacket must finish
        /// transmitting a packet before the next one is written.
        /// </summary>
        private PacketWriter sendBuffer = new PacketWriter(new byte[1500]);

        /// <summary>
        /// Separate reassembly of CRYPTO data for the Initial and Handshake spaces;
        /// ConfirmHandshake and Initialize reset both.
        /// </summary>
        private CryptoReassembler initialCrypto = new CryptoReassembler();
        private CryptoReassembler handshakeCrypto = new CryptoReassembler();

        /// <summary>
        /// Raw datagrams that arrived before their keys; OnKeyAvailable replays them and then
        /// clears the lists.
        /// </summary>
        private ObjectList2 pendingHandshakePackets = new ObjectList2();
        private ObjectList2 pendingAppPackets = new ObjectList2();

        // Arguments handed to the locked action runner
        private long requestStreamId = 0L;
        private byte[] requestData = null;
        private int requestOffset = 0;
        private int requestLength = 0;
        private bool requestFin = false;
        private bool directWrite = false;
        private long resetErrorCode = 0L;

        /// <summary>
        /// Initialize creates the TLS session and every tracker here, so members that use
        /// tlsManager, such as SetServerName, work before any connect.
        /// </summary>
        public QuicConnection(object h, object z) : base(h, z)
        {
            Initialize();
        }

        /// <summary>
        /// Narrows the stored long version to int.
        /// </summary>
        public int GetQuicVersion()
        {
            int verison = (int)this.version;

            return verison;
        }

        public void SetQuicVersion(int h)
        {
            this.version = h;
        }

        public QuicStream GetStream(long streamId)
        {
            QuicStream stream = streamManager.FindStream(streamId);

            return stream;
        }

        /// <summary>
        /// Only StateConnected counts; StateHandshake and StateClosing, for example, report false.
        /// </summary>
        public bool IsConnected()
        {
            bool h = (state == StateConnected);

            return h;
        }

        public void SetServerName(string h)
        {
            tlsManager.SetServerName(h);
        }

        public int GetInitialMaxStreams()
        {
            int h = localParameters.W;

            return h;
        }

        public long GetInitialStreamWindow()
        {
            long h = streamWindow;

            return h;
        }

        public long GetStreamWindowLimit()
        {
            long h = maxStreamWindow;

            return h;
        }

        /// <summary>
        /// Restores ConnectionTimeout, UseBidirectionalStream and MaxCloseDelay to their defaults
        /// and rebuilds connection state. Keepalive, the log flags and IdleTimeout keep their
        /// configured values.
        /// </summary>
        public override void ResetState()
        {
            connectionTimeout = 0;
            this.useBidirectionalStream = true;
            closeMaximumDelay = 3;
            Initialize();
        }

        /// <summary>
        /// Does nothing unless in StateConnected. Otherwise it sends a CONNECTION_CLOSE and waits
        /// through Close.
        /// </summary>
        public void CloseIfConnected()
        {
            if (IsConnected())
            {
                RunAction(ActionDisconnect);
            }
        }

        /// <summary>
        /// Opens a bidirectional stream only while UseBidirectionalStream is true, and a
        /// unidirectional one otherwise. A null from the stream manager means the stream limit was
        /// reached and becomes error 202.
        /// </summary>
        public long OpenBidirectionalStream()
        {
            QuicStream stream = streamManager.OpenStream(this.useBidirectionalStream, IsClient());

            if (stream == null)
            {
                throw new PgpException(202, "The number of streams created exceeded the maximum allowed value");
            }
            else
            {
                return stream.GetStreamId();
            }
        }

        public long OpenUnidirectionalStream()
        {
            QuicStream stream = streamManager.OpenStream(false, IsClient());

            if (stream == null)
            {
                throw new PgpException(202, "The number of streams created exceeded the maximum allowed value");
            }
            else
            {
                return stream.GetStreamId();
            }
        }

        /// <summary>
        /// Returns silently for null or empty data. A zero len with non-empty data still goes
        /// through a write with fin false.
        /// </summary>
        public void WriteStream(long streamID, byte[] data, int offset, int len)
        {
            if (data == null || data.Length == 0)
            {
                return;
            }
            QueueStreamWrite(streamID, data, offset, len, false);
        }

        /// <summary>
        /// The arguments go through fields read by RunAction; they are set under the same lock, so
        /// concurrent callers cannot overwrite each other.
        /// </summary>
        public void QueueStreamWrite(long streamID, byte[] data, int offset, int len, bool fin)
        {
            lock (base.x)
            {
                requestStreamId = streamID;
                requestData = data;
                requestOffset = offset;
                requestLength = len;
                requestFin = fin;

                RunAction(ActionWrite);
            }
        }

        /// <summary>
        /// directWrite makes RunAction call WriteDirect instead of WriteWithWait; the finally
        /// clears it even when the write throws.
        /// </summary>
        public void WriteStreamDirect(long streamID, byte[] data, int offset, int len, bool fin)
        {
            directWrite = true;
            try
            {
                QueueStreamWrite(streamID, data, offset, len, fin);
            }
            finally
            {
                directWrite = false;
            }
        }

        /// <summary>
        /// Through RunAction: if the stream has written data, the error code is stored as its final
        /// size, the stream is queued, and the call blocks until the sender removes the stream. The
        /// stream is then dropped from the manager.
        /// </summary>
        public void ResetStream(long streamID, long error)
        {
            requestStreamId = streamID;
            resetErrorCode = error;

            RunAction(ActionReset);
        }

        /// <summary>
        /// Stores the host and port through cc and ci before connecting; ReceivePacket later passes
        /// its sender arguments to the same two calls.
        /// </summary>
        public void Connect(string host, int port)
        {
            if (IsConnected())
            {
                return;
            }

            cc(host);
            ci(port);
            RunAction(ActionConnect);

            // The server asked for another version, connect again with it
            if (state == StateSwitchingVersion)
            {
                // The second attempt runs Initialize again, which keeps the version field, so the
                // new Initial packet uses the chosen version. A further switch is not retried.
                RunAction(ActionConnect);
            }
        }

        /// <summary>
        /// After the base check, throws error 1005 once idleTimeout plus lastActivityTime falls
        /// behind ArrayUtil.t(). For example, idleTimeout 30000 with lastActivityTime 100000 trips
        /// at any value above 130000. Zeroing lastActivityTime first keeps the next call from
        /// throwing again.
        /// </summary>
        internal override void CheckIdleTimeout(int timeout)
        {
            base.CheckIdleTimeout(timeout);
            if (idleTimeout > 0 && lastActivityTime > 0)
            {
                if (idleTimeout + lastActivityTime < ArrayUtil.t())
                {
                    lastActivityTime = 0;
                    throw new PgpException(1005, "Idle timeout");
                }
            }
        }

        /// <summary>
        /// Each named setting is returned as text when h.k() is true and otherwise written from
        /// h.l(), h.X() or h.m(). A write returns an empty string, and names not matched here go to
        /// the base class.
        /// </summary>
        protected internal override string ProcessConfigValue(ConfigReader h)
        {
            string retValue = "";

            if (h.U("ConnectionTimeout"))
            {
                if (h.k())
                {
                    retValue = Convert.ToString(connectionTimeout);
                }
                else
                {
                    connectionTimeout = h.l();
                }
            }
            else if (h.U("IdleTimeout"))
            {
                if (h.k())
                {
                    // IdleTimeout lives in the local transport parameters, so a new value takes
                    // effect at the next handshake through ApplyPeerTransportParameters.
                    retValue = Convert.ToString(localParameters.hmj);
                }
                else
                {
                    localParameters.hmj = h.l();
                }
            }
            else if (h.U("KeepAlive"))
            {
                if (h.k())
                {
                    retValue = keepalive ? "True" : "False";
                }
                else
                {
                    keepalive = h.X();
                }
            }
            else if (h.U("LogCongestionControl"))
            {
                if (h.k())
                {
                    retValue = logCongestionControl ? "True" : "False";
                }
                else
                {
                    logCongestionControl = h.X();
                }
            }
            else if (h.U("LogFlowControl"))
            {
                if (h.k())
                {
                    retValue = logFlowControl ? "True" : "False";
                }
                else
                {
                    logFlowControl = h.X();
                }
            }
            else if (h.U("LogRTT"))
            {
                if (h.k())
                {
                    retValue = logRTT ? "True" : "False";
                }
                else
                {
                    logRTT = h.X();
                }
            }
            else if (h.U("LogLossDetection"))
            {
                if (h.k())
                {
                    retValue = logLossDetection ? "True" : "False";
                }
                else
                {
                    logLossDetection = h.X();
                }
            }
            else if (h.U("LogReceivedPackets"))
            {
                if (h.k())
                {
                    retValue = logReceivedPackets ? "True" : "False";
                }
                else
                {
                    logReceivedPackets = h.X();
                }
            }
            else if (h.U("UseBidirectionalStream"))
            {
                if (h.k())
                {
                    retValue = useBidirectionalStream ? "True" : "False";
                }
                else
                {
                    useBidirectionalStream = h.X();
                }
            }
            else if (h.U("MaxCloseDelay"))
            {
                if (h.k())
                {
                    retValue = Convert.ToString(closeMaximumDelay);
                }
                else
                {
                    closeMaximumDelay = h.l();
                }
            }
            else if (h.U("EnabledCipherSuites"))
            {
                if (h.k())
                {
                    retValue = tlsManager.GetCipherSuites();
                }
                else
                {
                    tlsManager.SetCipherSuites(h.m());
                }
            }
            else if (h.k() && (h.U("SSLNegotiatedVersion") || h.U("SSLNegotiatedCipher") || h.U("SSLNegotiatedCipherEncAlg") || h.U("SSLNegotiatedCipherSuite") || h.U("SSLNegotiatedKeySize") || h.U("SSLNegotiatedKeyExchange") || h.U("SSLNegotiatedKeyExchangeSize")))
            {
                // The SSLNegotiated names are read-only and come from the TLS session's negotiated
                // values. With no session, or no values yet, they read as an empty string.
                Hashtable negotiated = null;
                if (tlsManager != null)
                {
                    negotiated = tlsManager.GetExtensions();
                }
                if (negotiated == null)
                {
                    retValue = "";
                }
                else
                {
                    // SSLNegotiatedCipherEncAlg has no entry of its own and is answered from the
                    // SSLNegotiatedCipher entry.
                    if (h.U("SSLNegotiatedCipherEncAlg") && negotiated.ContainsKey("SSLNegotiatedCipher"))
                    {
                        retValue = (string)DictionaryHelper.Y(negotiated, "SSLNegotiatedCipher");
                    }
                    else if (negotiated.ContainsKey(h.Y()))
                    {
                        retValue = (string)DictionaryHelper.Y(negotiated, h.Y());
                    }
                    else
                    {
                        retValue = "";
                    }
                }
            }
            else
            {
                retValue = base.ProcessConfigValue(h);
            }

            return retValue;
        }

        protected internal bool IsClient()
        {
            bool h = client;

            return h;
        }

        protected internal bool IsServer()
        {
            bool h = !client;

            return h;
        }

        /// <summary>
        /// Only a client parses input; for a server the payload is wrapped and nothing else
        /// happens. Each loop pass parses one packet from the payload until receivedPayload.F()
        /// reaches zero. Any exception that escapes goes to djC.
        /// </summary>
        public override void ReceivePacket(byte[] h, string z, int ae)
        {
            try
            {
                PacketWriter receivedPayload = new PacketWriter(h);

                cc(z);
                ci(ae);

                if (IsClient())
                {
                    while (((BitBuffer)receivedPayload).F() > 0)
                    {
                        if (!handshakeDone)
                        {
                            // Before the handshake is confirmed, some header types are checked
                            // against the keys the TLS session already holds.
                            int packetHeaderType = QuicPacket.GetHeaderType(receivedPayload);

                            // Keep packets that cannot be decrypted yet until their keys are available
                            if (packetHeaderType == 224 && !tlsManager.HasCredentials())
                            {
                                // The whole datagram is stored, not just the current packet, and
                                // the loop stops. Any packets behind it in this datagram are
                                // therefore processed only when the datagram is replayed.
                                pendingHandshakePackets.Add(StringHelper2.l(h));
                                LogDebug("Queueing handshake packet (" + h.Length + "bytes) for later decryption");
                                break;
                            }
                            if (packetHeaderType == 64 && !tlsManager.HasPeerCredentials())
                            {
                                pendingAppPackets.Add(StringHelper2.l(h));
                                LogDebug("Queueing app packet (" + h.Length + "bytes) for later decryption");
                                break;
                            }
                        }

                        // A parse failure is reported and abandons the rest of the datagram.
                        QuicPacket packet = null;
                        try
                        {
                            packet = QuicPacket.ParsePacket(receivedPayload, tlsManager);
                        }
                        catch (Exception e)
                        {
                            OnError(PgpException.I(e), "Failed to parse the received packet: " + PgpException.D(e));
                            break;
                        }
                        ProcessPacket(packet);
                    }
                }
            }
            catch (Exception t)
            {
                djC(t);
            }
        }

        private void RunAction(int h)
        {
            lock (base.x)
            {
                au();

                switch (h)
                {
                    case ActionConnect:
                        if (IsConnected())
                        {
                            return;
                        }
                        LogInfo("Start to connect to the remote server");
                        Initialize();

                        // The deadline is 60000 past ArrayUtil.t() by default, or
                        // connectionTimeout or ay() scaled by 1000. With connectionTimeout 5 it is
                        // ArrayUtil.t() + 5000, and connectionTimeout wins when both are set.
                        long deadline = ArrayUtil.t() + 60000L;
                        if (connectionTimeout > 0)
                        {
                            deadline = ArrayUtil.t() + connectionTimeout * 1000;
                        }
                        else if (ay() > 0)
                        {
                            deadline = ArrayUtil.t() + ay() * 1000;
                        }

                        // Must be set before ProgressHandshake, which builds the first Initial
                        // packet only in StateInitial or StateRetried. It must also be set before
                        // the sender starts, because RunSender exits while state is StateIdle.
                        state = StateInitial;

                        // The sender thread is started only when dji() is false, right after
                        // doo(true).
                        if (!dji())
                        {
                            doo(true);
                            StartSenderThread();
                        }

                        ProgressHandshake(null);

                        // Waits until HANDSHAKE_DONE moves the state to connected, the deadline
                        // passes, or a VersionNegotiation packet asks for a switch.
                        while (!IsConnected() && ArrayUtil.t() < deadline && state != StateSwitchingVersion)
                        {
                            @as();
                        }

                        // A version switch returns without error so that Connect can run the
                        // connect again.
                        if (state == StateSwitchingVersion)
                        {
                            break;
                        }

                        // On timeout the sender is stopped, which sets StateIdle, and error 201 is
                        // thrown.
                        if (!IsConnected())
                        {
                            StopSenderThread();
                            doo(false);
                            throw new PgpException(201, "Connection timeout");
                        }

                        LogInfo("Connected to the remote server successfully");
                        break;

                    // Writes need StateConnected and a registered stream. The waiting path is used
                    // only when ay() is positive and the call did not come through
                    // WriteStreamDirect.
                    case ActionWrite:
                        if (!IsConnected())
                        {
                            throw new PgpException(1006, "Action impossible while not connected.");
                        }
                        QuicStream writeStream = streamManager.FindStream(requestStreamId);
                        if (writeStream == null)
                        {
                            throw new PgpException(202, "invalid stream id");
                        }
                        if (!directWrite && ay() > 0)
                        {
                            WriteWithWait(writeStream, requestData, requestOffset, requestLength, requestFin);
                        }
                        else
                        {
                            WriteDirect(writeStream, requestData, requestOffset, requestLength, requestFin);
                        }
                        break;

                    case ActionReset:
                        LogInfo("Close stream: " + requestStreamId + ", Error: " + resetErrorCode);
                        QuicStream resetStream = streamManager.FindStream(requestStreamId);
                        if (resetStream == null)
                        {
                            throw new PgpException(202, "invalid stream id");
                        }
                        // A stream that never wrote is removed at once. Otherwise the loop waits
                        // until BuildAppPacket sends the stream's final frames and removes it from
                        // the manager.
                        if (resetStream.HasWritten())
                        {
                            resetStream.SetFinalSize(resetErrorCode);
                            EnqueueStream(resetStream);
                            while (streamManager.FindStream(resetStream.GetStreamId()) != null)
                            {
                                @as();
                            }
                        }
                        streamManager.RemoveStream(resetStream.GetStreamId());
                        break;

                    case ActionDisconnect:
                        LogInfo("Start to disconnect from the remote server");
                        // Frame type 29 with error code 0 and an empty reason.
                        ConnectionCloseFrame ccN = new ConnectionCloseFrame(29, 0L, "", 0);

                        Close(true, ccN);
                        LogInfo("Disconnect from the remote server successfully");
                        break;
                }
            }
        }

        /// <summary>
        /// Writes in slices. Each pass queues the stream, writes what is left from offset +
        /// written, then adds WrittenLength(); with len 10000 and 4000 taken first, the next pass
        /// starts at offset + 4000 with 6000. Error 135 waits for write capacity, and other errors
        /// propagate. Once everything is written or the stream is closed, it loops until no data is
        /// unacknowledged, so it returns only after the peer acknowledged everything.
        /// </summary>
        private void WriteWithWait(QuicStream h, byte[] data, int offset, int len, bool fin)
        {
            int written = 0;
            while (true)
            {
                if (written < len && !h.IsClosed())
                {
                    try
                    {
                        EnqueueStream(h);
                        h.Write(data, offset + written, len - written, fin);
                    }
                    catch (PgpException e)
                    {
                        if (e.D() != 135)
                        {
                            throw;
                        }
                        // The stream buffer is full, wait until there is room
                        while (!h.HasWriteCapacity())
                        {
                            @as();
                        }
                    }
                    written += h.WrittenLength();
                }
                else
                {
                    if (!h.HasUnacked())
                    {
                        break;
                    }
                    @as();
                }
            }
        }

        /// <summary>
        /// Queues the stream before writing so the sender picks it up on its next pass; it does no
        /// waiting of its own.
        /// </summary>
        private void WriteDirect(QuicStream h, byte[] data, int offset, int len, bool fin)
        {
            EnqueueStream(h);
            h.Write(data, offset, len, fin);
        }

        /// <summary>
        /// Discards its message, so the Retry tag failure in ProcessPacket produces no log.
        /// </summary>
        private void Trace(string h)
        {
        }

        /// <summary>
        /// With h true it closes locally: the sender thread is stopped, z goes out in a
        /// short-header packet from the caller's thread, and the call waits before teardown. With h
        /// false it handles a peer close, returning quietly if the connection was already closing
        /// and throwing with z's code and reason otherwise. Either way the finally closes all
        /// streams, calls doo(false), sets StateClosed and raises OnDisconnected.
        /// </summary>
        private void Close(bool h, ConnectionCloseFrame z)
        {
            try
            {
                // Read before StopSenderThread, which resets state to StateIdle.
                int priorState = state;
                StopSenderThread();

                if (h)
                {
                    SendPacket(CreateShortPacket(z));
                    state = StateClosing;
                }
                else
                {
                    if (!IsConnected() && priorState == StateClosing)
                    {
                        return;
                    }
                    throw new PgpException((int)z.ErrorCode, z.GetErrorDescription());
                }

                // Give the peer some time to receive the close frame
                long delay = 3L * rttEstimator.GetProbeTimeout(GetPeerTransportParameters() == null ? 0 : GetPeerTransportParameters().x);
                // The delay is three probe timeouts, capped at closeMaximumDelay times 1000 when
                // that is non-negative. A probe timeout of 1500 gives 4500, which the default cap
                // of 3 cuts to 3000.
                if (closeMaximumDelay >= 0 && delay > closeMaximumDelay * 1000)
                {
                    delay = closeMaximumDelay * 1000;
                }
                long deadline = delay + ArrayUtil.t();
                while (ArrayUtil.t() < deadline)
                {
                    @as();
                }
            }
            finally
            {
                try
                {
                    streamManager.CloseAll();
                }
                catch (Exception)
                {
                }
                try
                {
                    base.doo(false);
                }
                catch (Exception)
                {
                }
                state = StateClosed;
                OnDisconnected((int)z.ErrorCode, StringHelper2.aH(z.ReasonPhrase));
            }
        }

        /// <summary>
        /// Handles one decrypted packet. Types that change state are handled first, and Retry and
        /// VersionNegotiation packets return without frame processing. The frames are then
        /// dispatched by type, and the packet is recorded with ackTracker.U.
        /// </summary>
        private void ProcessPacket(QuicPacket h)
        {
            if (aP() >= 2)
            {
                LogVerbose("<==" + h.ToString());
            }

            // An empty Initial packet, or one arriving after the Initial keys were discarded, is
            // dropped before anything else is touched.
            if (h is InitialPacket)
            {
                if (h.GetFrameCount() == 0)
                {
                    LogVerbose("Receive Initial packet without any frames, drop it");
                    return;
                }
                if (initialKeyDiscarded)
                {
                    LogVerbose("Receive Initial packet after the InitialKey has been discarded, drop it");
                    return;
                }
                connectionIds.q(((InitialPacket)h).GetFrames());
            }
            else if (h is RetryPacket)
            {
                RetryPacket retry = (RetryPacket)h;
                // Only a Retry during StateInitial counts. After one is accepted the state is
                // StateRetried, so later ones are reported and ignored.
                if (state != StateInitial)
                {
                    OnError(1002, "Ignore duplicated RETRY packet.");
                    return;
                }

                byte[] retryData = retry.GetPacketNumber();
                byte[] tag = retry.GetIntegrityTag();
                // The expected tag uses connectionIds.J() read before connectionIds.q is given the
                // Retry's values, so this check has to come first.
                byte[] originalId = connectionIds.J();
                byte[] expectedTag = tlsManager.ComputeRetryTag(originalId, retryData);
                if (!ByteBuffer2.Y(tag, expectedTag))
                {
                    Trace("Failed to verify RETRY INTEGRITY TAG. Abort the connection.");
                    return;
                }

                // An accepted Retry restarts packet numbering with a fresh tracker.
                packetTracker = new PacketNumberTracker(this);
                connectionIds.q(retry.GetFrames());
                token = retry.GetPacketLength();
                // StateRetried lets ProgressHandshake build a fresh Initial packet that carries
                // the new token.
                state = StateRetried;
                ProgressHandshake(null);
                return;
            }
            else if (h is HandshakePacket)
            {
                if (handshakeKeyDiscarded)
                {
                    LogVerbose("Receive Handshake packet after the HandshakeKey has been discarded, drop it");
                    return;
                }
                // Any Handshake packet accepted here moves the state to StateHandshake.
                state = StateHandshake;
            }
            else if (h is VersionNegotiationPacket)
            {
                // SelectVersion takes the first version in the server's list that quicVersions
                // contains. Getting no match, or getting back the current version, is error 1999.
                long[] versions = ((VersionNegotiationPacket)h).GetFrames();
                long selectedVersion = SelectVersion(versions);

                if (selectedVersion < 0L)
                {
                    throw new PgpException(1999, "Unsupported QUIC version");
                }
                if (selectedVersion == this.version)
                {
                    throw new PgpException(1999, "Invalid supported versions in VersionNegotiation packet");
                }

                LogVerbose("Current QUIC version is not supported by the server: " + this.version);
                LogVerbose("Reconnect to the server with a different version: " + selectedVersion);
                // Setting StateSwitchingVersion ends Connect's wait loop; no frames of this packet
                // are processed.
                SetQuicVersion((int)selectedVersion);
                state = StateSwitchingVersion;
                return;
            }

            ObjectList2 frames = h.GetFrames();
            for (int i = 0; i < frames.Count; i++)
            {
                Frame frame = (Frame)frames[i];
                switch (frame.D())
                {
                    case 0: // PADDING
                    case 1: // PING
                        break;

                    case 2: // ACK
                        // An ACK in space 1 marks handshake progress for HasHandshakeProgressed
                        // before the tracker processes it.
                        if (h.PacketNumberSpace() == 1)
                        {
                            handshakeProgressed = true;
                        }
                        packetTracker.H(h.PacketNumberSpace(), (AckFrame)frame, ArrayUtil.t());
                        break;

                    // Types 3 and 25 to 27 are only reported, and types 22 and 23 raise a protocol
                    // error; none of them change state.
                    case 3:
                        OnError(1999, "Receive unsupported frame: ACK_ECN");
                        break;

                    case 4:
                    {
                        ResetStreamFrame reset = (ResetStreamFrame)frame;
                        // For an unknown stream the frame only produces an error.
                        QuicStream stream = streamManager.FindStream(reset.D);
                        if (stream == null)
                        {
                            OnError(1001, "Received a RESET_STREAM for an unknown stream: " + reset.D);
                        }
                        else
                        {
                            stream.OnResetStream(reset);
                        }
                        break;
                    }

                    case 5:
                    {
                        StopSendingFrame stop = (StopSendingFrame)frame;
                        // packetTracker.t is called before the stream lookup. For a known stream
                        // its result goes through ProcessAckFrames, and the stream is then taken
                        // out of both pending structures so BuildAppPacket stops serving it.
                        ObjectList2 acked = packetTracker.t(stop.D);
                        QuicStream stream = streamManager.FindStream(stop.D);
                        if (stream == null)
                        {
                            OnError(1001, "Received a STOP_SENDING for an unknown stream: " + stop.D);
                        }
                        else
                        {
                            ProcessAckFrames(acked);
                            stream.OnStopSending(stop);
                            pendingStreamIds.Remove(stream.GetStreamId());
                            for (int k = 0; k < pendingStreams.Count; k++)
                            {
                                if (((QuicStream)pendingStreams[k]).GetStreamId() == stream.GetStreamId())
                                {
                                    pendingStreams.RemoveAt(k);
                                    break;
                                }
                            }
                        }
                        break;
                    }

                    case 6: // CRYPTO
                    {
                        CryptoFrame crypto = (CryptoFrame)frame;
                        if (h is InitialPacket || h is HandshakePacket)
                        {
                            // Initial and Handshake data are reassembled separately. Y returns -1
                            // for a duplicate and 1 for data with a gap before it; any other
                            // result means contiguous data is ready and is handed to TLS in order.
                            CryptoReassembler reassembler = h is InitialPacket ? initialCrypto : handshakeCrypto;
                            int result = reassembler.Y(crypto.D, crypto.hna);
                            if (result == -1)
                            {
                                LogVerbose("Duplicated Crypto frame: " + crypto.ToString());
                            }
                            else if (result == 1)
                            {
                                LogVerbose("Out of order Crypto frame: " + crypto.ToString());
                            }
                            else
                            {
                                byte[] data = reassembler.p();
                                tlsManager.ProvideHandshakeData(data);
                                // For Initial data, OnKeyAvailable(1) runs when initialCrypto.R()
                                // equals the length just delivered, replaying the handshake
                                // datagrams queued in ReceivePacket.
                                if (h is InitialPacket && initialCrypto.R() == data.Length)
                                {
                                    OnKeyAvailable(1);
                                }
                                // Handshake data makes the peer's transport parameters available,
                                // so they are applied here: send window, idle timeout and stream
                                // limits.
                                if (h is HandshakePacket)
                                {
                                    ApplyPeerTransportParameters();
                                }
                            }
                        }
                        // A CRYPTO frame in a 0-RTT packet is reported and otherwise ignored.
                        if (h is ZeroRttPacket)
                        {
                            OnProtocolError(1001, "Ignore CRYPTO frame in the 0RTT packet.");
                        }
                        break;
                    }

                    case 7:
                        // A client ignores NEW_TOKEN frames, so the Initial token changes only
                        // through Retry.
                        if (IsClient())
                        {
                            LogVerbose("Receive NEW_TOKEN frame, ignore it");
                        }
                        else
                        {
                            OnProtocolError(1001, "Ignore NEW_TOKEN frame sent by the client.");
                        }
                        break;

                    case 8:
                    case 9:
                    case 10:
                    case 11:
                    case 12:
                    case 13:
                    case 14:
                    case 15: // STREAM
                    {
                        StreamFrame streamFrame = (StreamFrame)frame;
                        // A STREAM frame for an unknown id opens that stream, unless the manager
                        // reports the id as already closed. If TryCreateStream refuses, the frame
                        // is dropped.
                        QuicStream stream = streamManager.FindStream(streamFrame.hnb);
                        if (stream == null)
                        {
                            if (streamManager.IsStreamClosed(streamFrame.hnb))
                            {
                                LogVerbose("Recv STREAM frame for an old stream: " + streamFrame.hnb + ", ignore it");
                                break;
                            }
                            LogVerbose("Open stream: " + streamFrame.hnb);
                            stream = streamManager.TryCreateStream(streamFrame.hnb);
                            if (stream == null)
                            {
                                LogVerbose("Cannot create the stream for '" + streamFrame.hnb + "'");
                                break;
                            }
                        }

                        // OnStreamCreated fires whenever streamFrame.D() is false or streamFrame.I
                        // is zero, regardless of whether the stream was just created.
                        if (!streamFrame.D() || streamFrame.I == 0L)
                        {
                            OnStreamCreated(streamFrame.hnb);
                        }

                        if (streamFrame.A.Length > 0)
                        {
                            // ReceiveFrame may return null, and then nothing is delivered; the
                            // flow controller is still credited with the frame's full length.
                            byte[] received = stream.ReceiveFrame(streamFrame);
                            if (received != null)
                            {
                                OnStreamData(streamFrame.hnb, received, 0, received.Length);
                            }
                            stream.GetFlowController().AddBytesRead(streamFrame.A.Length);
                        }

                        // A FIN on a stream of type 3 ends the stream at once: OnStreamFinished is
                        // raised and the stream is removed.
                        if (streamFrame.l() && stream.GetStreamType() == 3)
                        {
                            OnStreamFinished(streamFrame.hnb);
                            streamManager.RemoveStream(streamFrame.hnb);
                        }
                        break;
                    }

                    case 16:
                        // Type 16 raises the connection-level send window to the frame's value d.
                        flowController.UpdateSendWindow(((DataBlockedFrame)frame).d);
                        break;

                    case 17:
                    {
                        // Type 17 raises one stream's send window; for an unknown stream it is
                        // only reported.
                        MaxStreamDataFrame maxStreamData = (MaxStreamDataFrame)frame;
                        QuicStream stream = streamManager.FindStream(maxStreamData.d);
                        if (stream == null)
                        {
                            OnError(1001, "Received a MAX_STREAM_DATA for an unknown stream: " + maxStreamData.d);
                        }
                        else
                        {
                            stream.GetFlowController().UpdateSendWindow(maxStreamData.B);
                        }
                        break;
                    }

                    case 18:
                    {
                        // Stream limits only grow. With a current limit of 100, a value of 50 or
                        // 100 is ignored and 150 becomes the new limit. Type 18 sets the
                        // bidirectional limit and type 19 the unidirectional one.
                        MaxStreamsFrame maxStreams = (MaxStreamsFrame)frame;
                        if (maxStreams.d > streamManager.PeerBidiLimit())
                        {
                            streamManager.SetPeerBidiLimit(maxStreams.d);
                        }
                        else
                        {
                            LogVerbose("Received a MAX_STREAMS frame that does not increase the stream limit, ignore it");
                        }
                        break;
                    }

                    case 19:
                    {
                        MaxStreamsFrame maxStreams = (MaxStreamsFrame)frame;
                        if (maxStreams.d > streamManager.PeerUniLimit())
                        {
                            streamManager.SetPeerUniLimit(maxStreams.d);
                        }
                        else
                        {
                            LogVerbose("Received a MAX_STREAMS frame that does not increase the stream limit, ignore it");
                        }
                        break;
                    }

                    case 20:
                        // Type 20 makes the connection queue a frame with its receive window
                        // value, but only when its flow controller says an update is due.
                        if (flowController.ShouldSendWindowUpdate())
                        {
                            SendDataBlocked(false, -1L);
                        }
                        else
                        {
                            LogVerbose("Received a DATA_BLOCKED frame, but the receive window is large enough, ignore it");
                        }
                        break;

                    case 21:
                    {
                        // Type 21 does the same for one stream, queuing a MaxStreamDataFrame
                        // through SendDataBlocked.
                        StreamDataBlockedFrame blocked = (StreamDataBlockedFrame)frame;
                        QuicStream stream = streamManager.FindStream(blocked.w);
                        if (stream == null)
                        {
                            OnError(1001, "Received a STREAM_DATA_BLOCKED for an unknown stream: " + blocked.w);
                        }
                        else if (stream.GetFlowController().ShouldSendWindowUpdate())
                        {
                            SendDataBlocked(true, blocked.w);
                        }
                        else
                        {
                            LogVerbose("Received a STREAM_DATA_BLOCKED frame for stream: " + blocked.w + ", but the receive window is large enough, ignore it");
                        }
                        break;
                    }

                    case 22:
                    case 23:
                        OnProtocolError(1999, "Received STREAMS_BLOCKED frame");
                        break;

                    case 24:
                    {
                        NewConnectionIdFrame newConnId = (NewConnectionIdFrame)frame;
                        // Stores the peer's new id together with its sequence number.
                        connectionIds.c(newConnId.ConnectionId, newConnId.SequenceNumber);
                        break;
                    }

                    case 25:
                        OnError(1999, "Receive unsupported frame: RETIRE_CONN_ID");
                        break;

                    case 26:
                        OnError(1999, "Receive unsupported frame: PATH_CHALLENGE");
                        break;

                    case 27:
                        OnError(1999, "Receive unsupported frame: PATH_RESPONSE");
                        break;

                    case 28:
                    case 29: // CONNECTION_CLOSE
                        // Close(false) throws unless the connection was already closing. The throw
                        // ends this method at once, so later frames are skipped and ackTracker.U
                        // is not reached.
                        Close(false, (ConnectionCloseFrame)frame);
                        break;

                    case 30: // HANDSHAKE_DONE
                        // Only a client acts on this frame. Confirming the handshake discards the
                        // handshake keys, and StateConnected ends Connect's wait loop.
                        if (IsClient())
                        {
                            ConfirmHandshake();
                            state = StateConnected;
                            OnConnectionClosed(0, "OK");
                        }
                        else
                        {
                            OnProtocolError(1001, "Ignore HANDSHAKE_DONE frame sent by the client.");
                        }
                        break;

                    default:
                        break;
                }
            }

            // The packet is recorded only after all its frames were handled.
            ackTracker.U(h);

            // The activity timestamps move only once an idle timeout is in force.
            if (idleTimeout > 0)
            {
                lastActivityTime = ArrayUtil.t();
                lastReceivedTime = lastActivityTime;
            }
        }

        /// <summary>
        /// The outer loop walks the server's list, so the server's preference wins: a list whose
        /// first entry is not in quicVersions and whose second entry is 1 yields 1. Returns -1 when
        /// nothing matches, including for an empty list.
        /// </summary>
        private long SelectVersion(long[] h)
        {
            for (int z = 0; z < h.Length; z++)
            {
                for (int ae = 0; ae < quicVersions.Length; ae++)
                {
                    if (h[z] == quicVersions[ae])
                    {
                        return h[z];
                    }
                }
            }
            return -1L;
        }

        /// <summary>
        /// Reports through OnProtocolError, which is empty here, and then logs at info level.
        /// </summary>
        public void OnError(int c, string m)
        {
            OnProtocolError(c, m);
            LogInfo("ERROR: " + m);
        }

        /// <summary>
        /// The three log helpers emit only when aP() reaches their level: 3 for debug, 2 for
        /// verbose and 1 for info.
        /// </summary>
        public void LogDebug(string h)
        {
            if (aP() >= 3)
            {
                OnLogMessage(3, h, "DEBUG");
            }
        }

        public void LogVerbose(string h)
        {
            if (aP() >= 2)
            {
                OnLogMessage(2, h, "VERB");
            }
        }

        public void LogInfo(string h)
        {
            if (aP() >= 1)
            {
                OnLogMessage(1, h, "INFO");
            }
        }

        /// <summary>
        /// Each topic flag counts only when gpj is at least 3; the flags themselves are set through
        /// the matching Log config names.
        /// </summary>
        public bool IsLoggingCongestionControl()
        {
            bool h = gpj >= 3 && logCongestionControl;

            return h;
        }

        public bool IsLoggingFlowControl()
        {
            bool h = gpj >= 3 && logFlowControl;

            return h;
        }

        public bool IsLoggingRtt()
        {
            bool h = gpj >= 3 && logRTT;

            return h;
        }

        public bool IsLoggingLossDetection()
        {
            bool h = gpj >= 3 && logLossDetection;

            return h;
        }

        public bool IsLoggingReceivedPackets()
        {
            bool h = gpj >= 3 && logReceivedPackets;

            return h;
        }

        /// <summary>
        /// The thread's background status follows base.C, and it runs RunSender until state becomes
        /// StateIdle.
        /// </summary>
        private void StartSenderThread()
        {
            sender = new Thread(new ThreadStart(RunSender));
            sender.IsBackground = base.C;
            sender.Name = "QUIC-Sender-Thread";
            sender.Start();
        }

        private void StopSenderThread()
        {
            state = StateIdle;
            lock (base.x)
            {
                while (sender != null)
                {
                    @as();
                }
            }
        }

        /// <summary>
        /// Each pass runs under base.x: queue blocked and ACK frames, check the loss timer, then
        /// send at most one packet chosen by pendingAction. The || chain stops at the first space
        /// that sent, so Initial goes before Handshake, and Handshake before application data.
        /// Until the handshake is confirmed, the application slot only sends a pending ACK.
        /// </summary>
        private void RunSender()
        {
            while (state != StateIdle)
            {
                lock (base.x)
                {
                    QueueBlockedFrames();
                    QueueAckFrames();
                    CheckLossTimer();

                    bool sentSomething = false;
                    switch (pendingAction)
                    {
                        case 0:
                            sentSomething = SendInSpace(0, false);
                            sentSomething = sentSomething || SendInSpace(1, false);
                            if (handshakeDone)
                            {
                                sentSomething = sentSomething || SendInSpace(2, false);
                            }
                            else
                            {
                                sentSomething = sentSomething || SendPendingAck();
                            }
                            break;
                        case 1:
                            sentSomething = SendInSpace(0, true);
                            break;
                        case 2:
                            sentSomething = SendInSpace(1, true);
                            break;
                        case 3:
                            sentSomething = SendInSpace(2, true);
                            break;
                    }
                    // A forced send lasts for one pass only.
                    pendingAction = 0;

                    // Keep the connection alive shortly before the idle timeout expires
                    if (!sentSomething && idleTimeout > 0 && lastActivityTime > 0 && keepalive)
                    {
                        // Keepalive fires within the last 1000 before expiry. idleTimeout 30000
                        // and lastActivityTime 100000 leave remaining 500 when ArrayUtil.t() is
                        // 129500, so a probe goes out in space 2. At 128500 remaining is 1500 and
                        // nothing is sent.
                        long remaining = idleTimeout + lastActivityTime - ArrayUtil.t();
                        if (remaining > 0 && remaining < 1000)
                        {
                            sentSomething = SendInSpace(2, true);
                        }
                    }

                    if (!sentSomething)
                    {
                        // The pause is skipped whenever a packet was sent, so queued data goes out
                        // back to back.
                        int wait = GetSendWaitTime();
                        if (wait > 0)
                        {
                            DictionaryHelper.c(base.x, wait);
                        }
                    }
                }
            }
            LogDebug("Sender thread exited.");
            // Cleared last so that StopSenderThread sees the thread has left its loop.
            sender = null;
        }

        /// <summary>
        /// No pause before the handshake is confirmed. Afterwards it is 20 when ackTracker.N() is
        /// 0, and otherwise ArrayUtil.t() minus N, capped at 20: N 1000 with ArrayUtil.t() 1005
        /// gives 5, and a difference of 50 gives 20. A result of zero or less skips the call to
        /// DictionaryHelper.c.
        /// </summary>
        private int GetSendWaitTime()
        {
            int z;

            if (!handshakeDone)
            {
                z = 0;
            }
            else
            {
                long h = ackTracker.N();
                if (h == 0)
                {
                    z = 20;
                }
                else
                {
                    z = Math.Min(20, (int)(ArrayUtil.t() - h));
                }
            }
            return z;
        }

        /// <summary>
        /// Spaces 0 and 1 send a queued packet, while space 2 builds one from frames and streams.
        /// When nothing was sent and z is set, a PING probe goes out instead, so a forced call
        /// always reports true; without z it reports false.
        /// </summary>
        private bool SendInSpace(int h, bool z)
        {
            bool ae = false;

            if (h == 0 || h == 1)
            {
                ae = SendHandshakePacket(h, z);
            }
            else if (h == 2)
            {
                ae = SendAppPacket();
            }

            if (ae)
            {
                return true;
            }
            if (!z)
            {
                return false;
            }
            SendProbe(h);
            return true;
        }

        /// <summary>
        /// Scans from the end, so the most recently queued ACK frame is taken, and only that one;
        /// other frames stay queued. The short-header packet may gain a second ACK from
        /// CreateShortPacket.
        /// </summary>
        private bool SendPendingAck()
        {
            AckFrame u = null;

            for (int t = pendingFrames.Count - 1; t >= 0; t--)
            {
                Frame x = (Frame)pendingFrames[t];
                if (x is AckFrame)
                {
                    u = (AckFrame)x;
                    pendingFrames.RemoveAt(t);
                    break;
                }
            }

            if (u == null)
            {
                return false;
            }

            SendPacket(CreateShortPacket(u));
            return true;
        }

        /// <summary>
        /// Sends the first queued packet of space h. If none is queued and z is set, an
        /// unacknowledged packet from packetTracker.k is rebuilt: its last ACK frame is removed,
        /// and the remaining frames go into a new packet with a new number for that space, which is
        /// sent at once. Returns false when there is nothing to send.
        /// </summary>
        private bool SendHandshakePacket(int h, bool z)
        {
            int index = FindPacketIndex(pendingPackets, h);
            if (index < 0)
            {
                if (!z)
                {
                    return false;
                }

                // Probe timeout: resend an unacknowledged packet of this space
                SentPacket unacked = packetTracker.k(h);
                if (unacked == null)
                {
                    return false;
                }

                index = pendingPackets.Count;
                ObjectList2 frames = unacked.p().GetFrames();
                for (int k = frames.Count - 1; k >= 0; k--)
                {
                    if (frames[k] is AckFrame)
                    {
                        frames.RemoveAt(k);
                        break;
                    }
                }

                QuicPacket packet;
                if (h != 0)
                {
                    packet = CreateHandshakePacket(frames);
                }
                else
                {
                    packet = CreateInitialPacket(frames);
                }

                if (IsLoggingLossDetection())
                {
                    LogDebug("PTO timeout during handshake, resent an unacked packet: " + unacked.p().ToString());
                }
                pendingPackets.Add(packet);
            }

            QuicPacket next = (QuicPacket)pendingPackets[index];
            pendingPackets.RemoveAt(index);
            SendPacket(next);
            return true;
        }

        private bool SendAppPacket()
        {
            ShortHeaderPacket t = BuildAppPacket();
            if (t == null)
            {
                return false;
            }

            SendPacket(t);
            return true;
        }

        /// <summary>
        /// Fills one packet with at most 1200 bytes of frames, or less when the congestion window
        /// is smaller: a window of 800 limits it to 800, and a window of 0 allows a single ACK
        /// frame only. Loose frames go first, newest first, and the scan stops at the first frame
        /// that does not fit. Stream data follows while at least 128 bytes remain free, and null is
        /// returned when no frame was chosen.
        /// </summary>
        private ShortHeaderPacket BuildAppPacket()
        {
            int limit = 1200;
            int size = 0;
            ObjectList2 frames = new ObjectList2();
            bool ackOnly = false;

            // Without congestion window only ACK frames may be sent
            long window = congestionController.AvailableWindow();
            if (window <= 0L)
            {
                ackOnly = true;
            }
            else if (window < limit)
            {
                limit = (int)window;
            }

            for (int k = pendingFrames.Count - 1; k >= 0; k--)
            {
                Frame frame = (Frame)pendingFrames[k];
                if (!ackOnly || frame is AckFrame)
                {
                    int length = frame.I();
                    if (size + length > limit)
                    {
                        break;
                    }
                    frames.Add(frame);
                    size += length;
                    pendingFrames.RemoveAt(k);
                    if (ackOnly)
                    {
                        break;
                    }
                }
            }

            // Streams are served only while the connection has credit. A stream without credit of
            // its own is skipped and keeps its place in the queue.
            if (flowController.GetSendAllowance() > 0L && !ackOnly && pendingStreams.Count > 0)
            {
                while (pendingStreams.Count > 0)
                {
                    // For example, a size of 1100 leaves under 128 bytes, so no more stream frames
                    // are tried.
                    if (128 + size > limit)
                    {
                        break;
                    }

                    // Take the first stream that still has flow control credit
                    int index = 0;
                    while (index < pendingStreams.Count && ((QuicStream)pendingStreams[index]).GetFlowController().GetSendAllowance() == 0L)
                    {
                        index++;
                    }
                    if (index >= pendingStreams.Count)
                    {
                        break;
                    }

                    QuicStream stream = (QuicStream)pendingStreams[index];
                    // Removing a stream and re-adding it puts it at the back, which rotates the
                    // queue between streams.
                    pendingStreams.RemoveAt(index);

                    StreamFrame streamFrame = stream.DequeueFrame(limit - size);
                    if (streamFrame != null)
                    {
                        frames.Add(streamFrame);
                        size += streamFrame.I();
                    }
                    else if (stream.IsClosed())
                    {
                        ObjectList2 finalFrames = stream.BuildFrames();
                        for (int k = 0; k < finalFrames.Count; k++)
                        {
                            Frame finalFrame = (Frame)finalFrames[k];
                            frames.Add(finalFrame);
                            size += finalFrame.I();
                        }
                        OnStreamFinished(stream.GetStreamId());
                        streamManager.RemoveStream(stream.GetStreamId());
                    }

                    // The stream is re-queued if it is open with more data, or closed but still
                    // produced a data frame, so its final frames go next time. Otherwise its id
                    // leaves pendingStreamIds so EnqueueStream can add it again later.
                    if ((!stream.IsClosed() && stream.HasPendingData()) || (stream.IsClosed() && streamFrame != null))
                    {
                        pendingStreams.Add(stream);
                    }
                    else
                    {
                        pendingStreamIds.Remove(stream.GetStreamId());
                    }
                }
            }

            if (frames.Count == 0)
            {
                return null;
            }

            return CreateShortPacket(frames);
        }

        /// <summary>
        /// Builds a PING with padding, 1199 for Initial and 3 for the other spaces, and sends it at
        /// once without going through the queues. The Initial probe is padded toward the 1200 bytes
        /// the other Initial builders use.
        /// </summary>
        private void SendProbe(int h)
        {
            ObjectList2 frames = new ObjectList2();
            frames.Add(new PingFrame());
            QuicPacket packet = null;

            switch (h)
            {
                case 0:
                    frames.Add(new PaddingFrame(1199));
                    packet = CreateInitialPacket(frames);
                    break;
                case 1:
                    frames.Add(new PaddingFrame(3));
                    packet = CreateHandshakePacket(frames);
                    break;
                case 2:
                    frames.Add(new PaddingFrame(3));
                    packet = CreateShortPacket(frames);
                    break;
            }

            SendPacket(packet);
        }

        /// <summary>
        /// At connection level, a MaxDataFrame with the blocked offset is queued when
        /// flowController.TryUpdateBlockedOffset() is true. At stream level, only streams waiting
        /// in pendingStreams are checked.
        /// </summary>
        private void QueueBlockedFrames()
        {
            if (flowController.TryUpdateBlockedOffset())
            {
                QueueFrame(new MaxDataFrame(flowController.GetBlockedOffset()));
            }

            for (int h = 0; h < pendingStreams.Count; h++)
            {
                QuicStream stream = (QuicStream)pendingStreams[h];
                if (stream.GetFlowController().TryUpdateBlockedOffset())
                {
                    QueueFrame(new StreamDataBlockedFrame(stream.GetStreamId(), stream.GetFlowController().GetBlockedOffset()));
                }
            }
        }

        /// <summary>
        /// Before handshake confirmation, Initial and Handshake ACKs become whole packets in
        /// pendingPackets, the Initial one padded through CreateInitialPacket(Frame). The
        /// application ACK is always queued as a loose frame.
        /// </summary>
        private void QueueAckFrames()
        {
            if (!handshakeDone)
            {
                AckFrame initialAck = ackTracker.G(0, true);
                if (initialAck != null)
                {
                    pendingPackets.Add(CreateInitialPacket(initialAck));
                }
                AckFrame handshakeAck = ackTracker.G(1, true);
                if (handshakeAck != null)
                {
                    pendingPackets.Add(CreateHandshakePacket(handshakeAck));
                }
            }

            AckFrame appAck = ackTracker.G(2, true);
            if (appAck != null)
            {
                QueueFrame(appAck);
            }
        }

        /// <summary>
        /// packetTracker.i is compared with ArrayUtil.t(). A value of zero or less means no timer
        /// is set; otherwise packetTracker.c() runs once that value has passed.
        /// </summary>
        private void CheckLossTimer()
        {
            long h = packetTracker.i;
            if (h > 0L && ArrayUtil.t() > h)
            {
                packetTracker.c();
            }
        }

        /// <summary>
        /// Builds the next handshake flight for the current state and queues it for the sender;
        /// only StateConnected sends at once. h carries the data for StateHandshake.
        /// </summary>
        public void ProgressHandshake(byte[] h)
        {
            switch (state)
            {
                case StateInitial:
                case StateRetried:
                {
                    ObjectList2 frames = new ObjectList2();
                    // The local transport parameters carry connectionIds.D() and go to TLS to
                    // build the first handshake message.
                    localParameters.hmk = connectionIds.D();
                    LogVerbose("Transport Parameter: " + localParameters.ToString());

                    byte[] clientHello = tlsManager.StartHandshake(localParameters);
                    frames.Add(new CryptoFrame(0L, clientHello));

                    AckFrame ack = ackTracker.G(0, true);
                    if (ack != null)
                    {
                        frames.Add(ack);
                    }
                    // Padding tops the frames up to 1200: a 300-byte message with a 10-byte ACK
                    // gets 890 of padding.
                    frames.Add(new PaddingFrame(1200 - clientHello.Length - (ack == null ? 0 : ack.I())));

                    InitialPacket initial = CreateInitialPacket(frames);
                    // Initial keys are derived from the destination id of the packet just built,
                    // before it is queued, so they exist when SendPacket writes it.
                    tlsManager.DeriveInitialKeys(initial.GetDestinationConnectionId());
                    pendingPackets.Add(initial);
                    break;
                }
                case StateHandshake:
                {
                    ObjectList2 frames = new ObjectList2();
                    frames.Add(new CryptoFrame(0L, h));

                    AckFrame ack = ackTracker.G(1, true);
                    if (ack != null)
                    {
                        frames.Add(ack);
                    }
                    frames.Add(new PaddingFrame(1200 - h.Length - (ack == null ? 0 : ack.I())));

                    HandshakePacket handshake = CreateHandshakePacket(frames);
                    pendingPackets.Add(handshake);

                    // Once the client sends in the Handshake space it discards the Initial keys:
                    // queued Initial packets are dropped, and late Initial packets are ignored.
                    if (IsClient())
                    {
                        DiscardKeys(0);
                    }
                    break;
                }
                case StateConnected:
                {
                    // An empty short-header packet with the next application number, sent at once.
                    ShortHeaderPacket packet = new ShortHeaderPacket();
                    packet.SetConnectionId(connectionIds.J());
                    packet.SetPacketNumber(packetTracker.hmr++);
                    packet.SetConnectionId(connectionIds.J());
                    SendPacket(packet);
                    break;
                }
            }
        }

        /// <summary>
        /// Writes the packet into the shared sendBuffer and records it with packetTracker.A before
        /// transmission. A server hands the bytes to OnSendDatagram; a client retries H until it
        /// succeeds, waiting while sendAllowed is false. Any failure is reported as protocol error
        /// 508 and not rethrown, so callers cannot tell that a send failed.
        /// </summary>
        private void SendPacket(QuicPacket h)
        {
            try
            {
                sendBuffer.djL();
                h.WriteBody(sendBuffer, tlsManager);
                packetTracker.A(h);

                if (aP() >= 2)
                {
                    LogVerbose("==>" + h.ToString());
                }

                if (IsServer())
                {
                    byte[] ae = sendBuffer.J();
                    OnSendDatagram(ae, 0, ae.Length);
                }
                else
                {
                    while (true)
                    {
                        try
                        {
                            while (!sendAllowed)
                            {
                                @as();
                            }
                            H(sendBuffer.p(), 0, sendBuffer.U());
                            break;
                        }
                        catch (PgpException e)
                        {
                            // Only code 135 is retried; any other error leaves through the outer
                            // catch.
                            if (e.D() != 135)
                            {
                                throw;
                            }
                            // The socket cannot take more data now, wait until sending is allowed again
                            sendAllowed = false;
                        }
                    }
                }

                // The first ack-eliciting send after a receipt restarts the idle timer and clears
                // lastReceivedTime, so later sends do not extend the timer until something else
                // arrives.
                if (lastReceivedTime > 0L && h.HasAckElicitingFrame())
                {
                    lastActivityTime = ArrayUtil.t();
                    lastReceivedTime = 0L;
                }
            }
            catch (Exception)
            {
                OnProtocolError(508, "Failed to send packet.");
            }
        }

        protected internal virtual void OnSendDatagram(byte[] h, int z, int ae)
        {
        }

        /// <summary>
        /// Returns the index of the first Initial, Handshake or short-header packet for z = 0, 1 or
        /// 2. It returns -1 for a null or empty list or when nothing matches; any other z returns 0
        /// on a non-empty list.
        /// </summary>
        private int FindPacketIndex(ObjectList2 h, int z)
        {
            if (h == null || h.Count == 0)
            {
                return -1;
            }

            int index = 0;
            for (; index < h.Count; index++)
            {
                QuicPacket packet = (QuicPacket)h[index];
                if (z == 0)
                {
                    if (packet is InitialPacket)
                    {
                        break;
                    }
                }
                else if (z == 1)
                {
                    if (packet is HandshakePacket)
                    {
                        break;
                    }
                }
                else if (z == 2)
                {
                    if (packet is ShortHeaderPacket)
                    {
                        break;
                    }
                }
                else
                {
                    break;
                }
            }

            return index >= h.Count ? -1 : index;
        }

        /// <summary>
        /// Pads a single frame to 1200 bytes: a 40-byte ACK gets 1160 of padding.
        /// </summary>
        private InitialPacket CreateInitialPacket(Frame h)
        {
            ObjectList2 frames = new ObjectList2();
            frames.Add(h);
            frames.Add(new PaddingFrame(1200 - h.I()));

            return CreateInitialPacket(frames);
        }

        /// <summary>
        /// Each space has its own counter on packetTracker: hmq for Initial, v for Handshake and
        /// hmr for short-header packets, each post-incremented as a packet is built. Initial
        /// packets also carry the current token.
        /// </summary>
        private InitialPacket CreateInitialPacket(ObjectList2 h)
        {
            InitialPacket packet = new InitialPacket(version);
            packet.SetSourceConnectionId(connectionIds.D());
            packet.SetDestinationConnectionId(connectionIds.J());
            packet.SetPacketNumber(packetTracker.hmq++);
            packet.SetToken(token);

            for (int i = 0; i < h.Count; i++)
            {
                packet.AddFrame((Frame)h[i]);
            }

            return packet;
        }

        /// <summary>
        /// Unlike the Initial overload, this adds no padding.
        /// </summary>
        private HandshakePacket CreateHandshakePacket(Frame h)
        {
            ObjectList2 frames = new ObjectList2();
            frames.Add(h);

            return CreateHandshakePacket(frames);
        }

        private HandshakePacket CreateHandshakePacket(ObjectList2 h)
        {
            HandshakePacket packet = new HandshakePacket(version);
            packet.SetSourceConnectionId(connectionIds.D());
            packet.SetDestinationConnectionId(connectionIds.J());
            packet.SetPacketNumber(packetTracker.v++);
            packet.SetSourceConnectionId(connectionIds.D());
            packet.SetDestinationConnectionId(connectionIds.J());

            for (int i = 0; i < h.Count; i++)
            {
                packet.AddFrame((Frame)h[i]);
            }

            return packet;
        }

        private ShortHeaderPacket CreateShortPacket(Frame h)
        {
            ObjectList2 frames = new ObjectList2();
            frames.Add(h);

            return CreateShortPacket(frames);
        }

        /// <summary>
        /// Appends any due application ACK to the caller's own list before building, so every
        /// short-header packet built here carries the latest ACK, including a close.
        /// </summary>
        private ShortHeaderPacket CreateShortPacket(ObjectList2 h)
        {
            AckFrame ack = ackTracker.G(2, true);
            if (ack != null)
            {
                h.Add(ack);
            }

            ShortHeaderPacket packet = new ShortHeaderPacket();
            packet.SetConnectionId(connectionIds.J());
            packet.SetPacketNumber(packetTracker.hmr++);
            packet.SetConnectionId(connectionIds.J());

            for (int i = 0; i < h.Count; i++)
            {
                packet.AddFrame((Frame)h[i]);
            }

            return packet;
        }

        /// <summary>
        /// A server always reports true. A client reports true once the handshake is confirmed or
        /// an ACK has arrived in the handshake space.
        /// </summary>
        public bool HasHandshakeProgressed()
        {
            bool h;
            if (IsClient())
            {
                h = handshakeDone || handshakeProgressed;
            }
            else
            {
                h = true;
            }

            return h;
        }

        public bool IsHandshakeDone()
        {
            bool h = handshakeDone;
            return h;
        }

        public bool IsSendAllowed()
        {
            bool h = sendAllowed;
            return h;
        }

        public TlsSession GetTlsHandshake()
        {
            TlsSession h = tlsManager;
            return h;
        }

        public RttEstimator GetRttEstimator()
        {
            RttEstimator h = rttEstimator;
            return h;
        }

        public ConnectionFlowController GetFlowController()
        {
            ConnectionFlowController h = flowController;
            return h;
        }

        public TransportParameters GetPeerTransportParameters()
        {
            TransportParameters h = peerParameters;
            return h;
        }

        /// <summary>
        /// Returns 0 while sending is blocked; otherwise the smaller of the congestion window and
        /// the connection flow credit, so 12000 and 5000 give 5000.
        /// </summary>
        public long GetAvailableConnectionWindow()
        {
            long h;
            if (!IsSendAllowed())
            {
                h = 0L;
            }
            else
            {
                h = Math.Min(congestionController.AvailableWindow(), flowController.GetSendAllowance());
            }
            return h;
        }

        /// <summary>
        /// Forwards h.g to the congestion controller.
        /// </summary>
        public void ProcessAckedPacket(SentPacket h)
        {
            congestionController.OnPacketSent(h.g);
        }

        /// <summary>
        /// The congestion controller sees every acked packet, but only short-header packets are
        /// then opened. Their stream frames are confirmed to their streams, or only logged when the
        /// stream is gone, and each ACK frame in them goes to ackTracker.c with the packet's space.
        /// </summary>
        public void ProcessAckFrames(ObjectList2 h)
        {
            congestionController.OnPacketsAcked(h);

            for (int z = 0; z < h.Count; z++)
            {
                SentPacket sent = (SentPacket)h[z];
                QuicPacket packet = sent.p();
                if (!(packet is ShortHeaderPacket))
                {
                    continue;
                }

                ObjectList2 frames = packet.GetFrames();
                for (int k = 0; k < frames.Count; k++)
                {
                    Frame frame = (Frame)frames[k];
                    if (frame is StreamFrame)
                    {
                        StreamFrame streamFrame = (StreamFrame)frame;
                        QuicStream stream = streamManager.FindStream(streamFrame.hnb);
                        if (stream != null)
                        {
                            stream.OnFrameAcked(streamFrame);
                        }
                        else
                        {
                            LogVerbose("Discard Ack Frames: " + streamFrame.ToString());
                        }
                    }
                    else if (frame is AckFrame)
                    {
                        ackTracker.c(packet.PacketNumberSpace(), (AckFrame)frame);
                    }
                }
            }
        }

        // Lost handshake packets are resent with a new packet number, lost 1-RTT frames are queued again
        public void ProcessLostPackets(ObjectList2 h)
        {
            // The congestion controller is told first. Lost Initial and Handshake packets are
            // re-queued as the same objects with the next number of their space, so a packet lost
            // twice is renumbered again.
            congestionController.OnPacketsLost(h);

            for (int z = 0; z < h.Count; z++)
            {
                SentPacket sent = (SentPacket)h[z];
                QuicPacket packet = sent.p();
                long oldNumber = packet.GetPacketNumber();

                if (packet is InitialPacket)
                {
                    packet.SetPacketNumber(packetTracker.hmq++);
                    pendingPackets.Add(packet);
                    LogVerbose("Retransmit packet: OldPkNum(" + oldNumber + "), NewPkNum(" + packet.GetPacketNumber() + ")");
                }
                else if (packet is HandshakePacket)
                {
                    packet.SetPacketNumber(packetTracker.v++);
                    pendingPackets.Add(packet);
                    LogVerbose("Retransmit packet: OldPkNum(" + oldNumber + "), NewPkNum(" + packet.GetPacketNumber() + ")");
                }
                else if (packet is ShortHeaderPacket)
                {
                    ObjectList2 frames = packet.GetFrames();
                    for (int k = 0; k < frames.Count; k++)
                    {
                        Frame frame = (Frame)frames[k];
                        if (frame is StreamFrame)
                        {
                            StreamFrame streamFrame = (StreamFrame)frame;
                            QuicStream stream = streamManager.FindStream(streamFrame.hnb);
                            // A lost frame for a stream that is no longer registered is dropped.
                            if (stream != null)
                            {
                                stream.OnFrameLost(streamFrame);
                                EnqueueStream(stream);
                            }
                            else
                            {
                                LogVerbose("Discard lost frame: " + streamFrame.ToString());
                            }
                        }
                        else
                        {
                            // Non-stream frames, ACKs included, are re-queued unchanged for the
                            // next application packet.
                            pendingFrames.Add(frame);
                        }
                    }
                }
                else
                {
                    // Any other packet kind is only reported.
                    OnError(-1, "Unhandled loss packet for: " + packet.GetFirstByte());
                }
            }
        }

        /// <summary>
        /// Maps space 0, 1 and 2 to pendingAction 1, 2 and 3 for the next sender pass. An
        /// application request is accepted only with z true; for spaces 0 and 1, z is not checked.
        /// A later call before the sender runs overwrites an earlier one.
        /// </summary>
        public void SetPendingAction(int h, bool z)
        {
            lock (base.x)
            {
                if (!z && h == 2)
                {
                    OnError(-1, "Error: Required to sending APP ack eliciting packet when it's not PTO timeout");
                    return;
                }

                switch (h)
                {
                    case 0:
                        pendingAction = 1;
                        break;
                    case 1:
                        pendingAction = 2;
                        break;
                    case 2:
                        pendingAction = 3;
                        break;
                }
            }
        }

        public void OnTick()
        {
        }

        /// <summary>
        /// packetTracker.N returns the packets of space h, which the congestion controller stops
        /// counting. Queued packets of that space are dropped, and for space 0 or 1 a flag makes
        /// ProcessPacket ignore late packets of that space.
        /// </summary>
        public void DiscardKeys(int h)
        {
            ObjectList2 discarded = packetTracker.N(h);
            congestionController.OnPacketsDiscarded(discarded);

            for (int ae = pendingPackets.Count - 1; ae >= 0; ae--)
            {
                if (((QuicPacket)pendingPackets[ae]).PacketNumberSpace() == h)
                {
                    pendingPackets.RemoveAt(ae);
                }
            }

            if (h == 0)
            {
                initialKeyDiscarded = true;
                LogVerbose("Discard Initial Key");
            }
            else if (h == 1)
            {
                handshakeKeyDiscarded = true;
                LogVerbose("Discard Handshake Key");
            }
        }

        /// <summary>
        /// Always returns false.
        /// </summary>
        public bool CanResumeSending()
        {
            bool h = false;
            return h;
        }

        /// <summary>
        /// With h false, queues a connection-level frame holding the flow controller's receive
        /// window value. With h true, queues a MaxStreamDataFrame for streamId; that stream must
        /// exist, because the lookup result is used directly.
        /// </summary>
        public void SendDataBlocked(bool h, long streamId)
        {
            if (!h)
            {
                QueueFrame(new DataBlockedFrame(flowController.GetReceiveWindowUpdate()));
            }
            else
            {
                QuicStream stream = streamManager.FindStream(streamId);
                QueueFrame(new MaxStreamDataFrame(streamId, stream.GetFlowController().GetReceiveWindowUpdate()));
            }
        }

        /// <summary>
        /// The idle timeout becomes the smaller non-zero value of the two sides: 30000 and 10000
        /// give 10000, 0 and 10000 give 10000, and both 0 give 0. The local limits go to one pair
        /// of stream manager setters and the peer's limits to the other.
        /// </summary>
        public void ApplyPeerTransportParameters()
        {
            peerParameters = tlsManager.ParseTransportParameters();
            LogVerbose("Transport Parameter (Peer): " + peerParameters.ToString());

            flowController.UpdateSendWindow(peerParameters.B);

            if (peerParameters.hmj == 0 && localParameters.hmj == 0)
            {
                idleTimeout = 0L;
            }
            else
            {
                idleTimeout = peerParameters.hmj == 0 ? localParameters.hmj : localParameters.hmj == 0 ? peerParameters.hmj : (peerParameters.hmj < localParameters.hmj ? peerParameters.hmj : localParameters.hmj);
            }

            streamManager.BidiStreamLimit(localParameters.A);
            streamManager.UniStreamLimit(localParameters.j);
            streamManager.SetPeerBidiLimit(peerParameters.A);
            streamManager.SetPeerUniLimit(peerParameters.j);
        }

        /// <summary>
        /// Replays queued application packets. A server confirms the handshake here, while a client
        /// waits for HANDSHAKE_DONE.
        /// </summary>
        public void OnHandshakeComplete()
        {
            OnKeyAvailable(2);
            if (!IsClient())
            {
                ConfirmHandshake();
            }
        }

        /// <summary>
        /// Ends the handshake phase: the reassemblers are reset, the handshake keys discarded, and
        /// the sender switches to full application sends.
        /// </summary>
        public void ConfirmHandshake()
        {
            handshakeDone = true;
            initialCrypto.W();
            handshakeCrypto.W();
            DiscardKeys(1);
        }

        /// <summary>
        /// BuildAppPacket sends frames queued here newest first.
        /// </summary>
        public void QueueFrame(Frame h)
        {
            pendingFrames.Add(h);
        }

        // Decrypt the packets that were queued while their keys were missing
        public void OnKeyAvailable(int h)
        {
            // Key level 1 replays handshake datagrams and level 2 application datagrams, each
            // through ReceivePacket with MO() and MH() as the sender arguments. A failing packet
            // is reported and the rest still run, and the list is cleared afterwards.
            if (h == 1)
            {
                LogDebug("Handshake key is available");
                if (pendingHandshakePackets.Count > 0)
                {
                    LogDebug("Pending Handshake packets count: " + pendingHandshakePackets.Count + ", try to decrypt them");
                    for (int z = 0; z < pendingHandshakePackets.Count; z++)
                    {
                        try
                        {
                            ReceivePacket((byte[])pendingHandshakePackets[z], MO(), MH());
                            ((CryptoSettings)this).D();
                        }
                        catch (Exception e)
                        {
                            OnError(PgpException.I(e), "Failed to parse the queued handshake packet: " + PgpException.D(e));
                        }
                    }
                    pendingHandshakePackets.Clear();
                }
            }
            else if (h == 2)
            {
                LogDebug("App key is available");
                if (pendingAppPackets.Count > 0)
                {
                    LogDebug("Pending App packets count: " + pendingAppPackets.Count + ", try to decrypt them");
                    for (int z = 0; z < pendingAppPackets.Count; z++)
                    {
                        try
                        {
                            ReceivePacket((byte[])pendingAppPackets[z], MO(), MH());
                            ((CryptoSettings)this).D();
                        }
                        catch (Exception e)
                        {
                            OnError(PgpException.I(e), "Failed to parse the queued App packet: " + PgpException.D(e));
                        }
                    }
                    pendingAppPackets.Clear();
                }
            }
        }

        /// <summary>
        /// A stream joins pendingStreams only when DictionaryHelper.Y finds nothing for its id in
        /// pendingStreamIds, and the id is stored at the same time. This keeps a stream from being
        /// queued twice.
        /// </summary>
        private void EnqueueStream(QuicStream h)
        {
            if (DictionaryHelper.Y(pendingStreamIds, h.GetStreamId()) == null)
            {
                DictionaryHelper.D(pendingStreamIds, h.GetStreamId(), h.GetStreamId());
                pendingStreams.Add(h);
            }
        }

        /// <summary>
        /// Keeps the TLS session object, which it resets, plus the version, localParameters and
        /// configured values. It replaces every tracker, controller, queue and key flag, restarts
        /// the timers, and gives the flow controller the configured connection window.
        /// </summary>
        private void Initialize()
        {
            if (tlsManager == null)
            {
                tlsManager = new TlsSession(this);
            }
            else
            {
                tlsManager.Reset();
            }

            peerParameters = null;
            connectionIds = new CryptoStreamBuffer();
            streamManager = new StreamManager(this);
            packetTracker = new PacketNumberTracker(this);
            ackTracker = new AckTracker(this);
            rttEstimator = new RttEstimator();
            congestionController = new CongestionController(this);
            flowController = new ConnectionFlowController(this, connectionWindow, maxConnectionWindow);

            pendingAction = 0;
            handshakeDone = false;
            handshakeProgressed = false;

            pendingStreamIds = new Hashtable();
            pendingStreams = new ObjectList2();
            pendingFrames = new ObjectList2();
            pendingPackets = new ObjectList2();

            initialKeyDiscarded = false;
            handshakeKeyDiscarded = false;

            idleTimeout = -1L;
            lastReceivedTime = -1L;
            lastActivityTime = -1L;

            token = CryptoSettings.a;

            initialCrypto.W();
            handshakeCrypto.W();
            pendingHandshakePackets.Clear();
            pendingAppPackets.Clear();
        }

        /// <summary>
        /// Overridable callbacks, all empty here, so events are dropped unless a subclass overrides
        /// them. OnProtocolError is empty too, which leaves the info log as OnError's only output.
        /// </summary>
        public virtual void OnConnectionClosed(int h, string z)
        {
        }

        public virtual void OnLog(string h, int z, string ae)
        {
        }

        public virtual void OnDisconnected(int h, string z)
        {
        }

        public override void OnProtocolError(int h, string z)
        {
        }

        /// <summary>
        /// Re-enables sending after a 135 failure, releasing a client SendPacket that is waiting on
        /// sendAllowed.
        /// </summary>
        public override void AllowSending()
        {
            this.sendAllowed = true;
        }

        public virtual void OnLogMessage(int h, string z, string ae)
        {
        }

        public virtual void OnStreamClosed(long h)
        {
        }

        public virtual void OnStreamCreated(long h)
        {
        }

        public virtual void OnStreamData(long h, byte[] z, int ae, int af)
        {
        }

        public virtual void OnStreamFinished(long h)
        {
        }

        public virtual void OnRecordedEvent(string h)
        {
        }

        public virtual void OnSessionData(byte[] h, string z, string ae, string af, bool[] ah)
        {
        }

        public virtual void OnSecurityEvent(string h, byte[] z, string ae, string af, string ah, bool[] ak)
        {
        }

        public virtual void OnLogWithSource(string h, string z)
        {
        }

        public virtual void OnTrace(string h, string z, string ae, int[] af, string[] ah, string[] ak, string[] al)
        {
        }
    }
}
