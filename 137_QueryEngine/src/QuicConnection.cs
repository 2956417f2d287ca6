/*
 * Drives one QUIC connection: it builds, sends and retransmits Initial, Handshake and 1-RTT
 * packets, parses incoming datagrams into frames and hands them to streams, flow control, loss
 * detection and the TLS session. Public calls such as Connect, QueueStreamSend, ResetStream and
 * DisconnectIfConnected store their arguments in fields and then call PerformAction, which runs
 * under SyncRoot. Connect starts a background sender thread that loops under the same lock. Each
 * pass queues ACK and blocked frames, checks the loss timer and sends at most one packet, chosen
 * by SendPhase. Incoming datagrams pass through ProcessDatagram and HandlePacket, which may hold
 * packets until keys exist and replay them through ProcessPendingPackets. InitializeState rebuilds
 * every shared helper object and runs at construction and at each connect.
 */
using System;
using System.Collections;
using System.Threading;

namespace QueryEngine
{
        internal partial class QuicConnection : ConnectionBase
        {
        // Constructors
        public QuicConnection(Object context, Object options, QuicConnectionRouter router) : base(context, options)
        {
            // Every field gets a value here, and InitializeState sets most of them again at the
            // end. Transport is first cleared and then set to router just before InitializeState,
            // so IsServer() reflects the router from the end of construction onward.
            Transport = null;
            Version2 = 1L;
            SendingFlag = false;
            Tls = null;
            LocalParams = new TransportParameters();
            PeerParams = null;
            ConnectionIds = new KeyRotationState();
            Streams = null;
            PacketSpaces = null;
            CryptoSender = null;
            RecoveryTimer = new RttStats();
            ConnectionFlow = null;
            StreamFlow = null;
            ProcessingFlag = false;
            State = 0;
            SenderThread = null;
            SendPhase = 0;
            AcceptingPackets = true;
            KeysAvailable = false;
            HandshakeSeenFlag = false;
            ActiveStreamMap = new System.Collections.Hashtable();
            PendingStreams = new ObjectList();
            PendingFrames = new ObjectList();
            OutgoingPackets = new ObjectList();
            InitialKeysDiscarded = false;
            HandshakeKeysDiscarded = false;
            EffectiveIdleTimeout = -1L;
            PreviousPacketSent = -1L;
            LastPacketReceived = -1L;
            ConnectionTag = SessionBase.EmptyBytes;
            // All window sizes derive from one base value: 524288 per stream, 524288 * 30 =
            // 15728640 for the connection window given to ConnectionWindow, and 524288 * 12 =
            // 6291456 reported by GetConnectionReceiveWindow.
            InitialStreamWindow = 524288L;
            InitialConnectionWindow = InitialStreamWindow * 30L;
            StreamReceiveWindow = InitialStreamWindow;
            ConnectionReceiveWindow = InitialStreamWindow * 12L;
            KeepAlive2 = false;
            LogCongestionControlEnabled = true;
            LogFlowControlEnabled = true;
            LogRttEnabled = true;
            LogLossDetectionEnabled = true;
            LogReceivedPacketsEnabled = true;
            UseBidirectionalStreams = true;
            // Zero means no explicit connect timeout, so action 0 falls back to GetDbcsFlag()
            // seconds or a fixed 60000 deadline. MaxCloseDelaySeconds caps the linger wait in
            // CloseConnection.
            ConnectionTimeoutSeconds = 0;
            MaxCloseDelaySeconds = 3;
            // One 1500-entry buffer is reused for every outgoing packet. SendPacket resets it
            // before encoding each packet, so its contents are valid only until the next send.
            SendBuffer2 = new QuicBuffer(new byte[1500]);
            // Initial and Handshake CRYPTO data get separate reassemblers because each packet type
            // has its own offset sequence, and every flight built here starts it at 0.
            InitialCryptoBuffer = new CryptoStreamReassembler();
            HandshakeCryptoBuffer = new CryptoStreamReassembler();
            // ProcessDatagram adds datagrams here when they arrive before their decryption keys,
            // and ProcessPendingPackets replays and clears them.
            PendingHandshakePackets = new ObjectList();
            PendingAppPackets = new ObjectList();
            // These fields carry stream operation arguments into PerformAction, which takes only
            // an action code. Each is written just before the matching PerformAction call and read
            // inside it.
            CurrentStreamId = 0L;
            PendingStreamData = null;
            PendingStreamOffset = 0;
            PendingStreamLength = 0;
            PendingStreamFin = false;
            InSynchronousSend = false;
            PendingErrorCode = 0L;
            Transport = router;
            InitializeState();
        }

        // Functions
        public ObjectList GetPendingStreams()
        {
            // Returns the StreamManager's active streams, not the PendingStreams send queue used
            // by BuildAppPacket.
            ObjectList streams;
            streams = Streams.GetActiveStreams();
            return streams;
        }
        public Boolean IsEstablished()
        {
            Boolean established;
            // State 4 is the only value counted as established. It is set only when a frame of
            // type 30 is handled with IsServer() true. The other values used are 0, 1, 2, 3, 5 and
            // 7.
            established = State == 4;
            return established;
        }
        public void SetServerName(String serverName)
        {
            // Tls is never null here because InitializeState, called from the constructor, creates
            // it.
            Tls.SetServerName(serverName);
        }
        public int GetMaxBidiStreams()
        {
            int value;
            value = LocalParams.AckDelayExponent;
            return value;
        }
        public long GetStreamReceiveWindow()
        {
            long window;
            window = StreamReceiveWindow;
            return window;
        }
        public long GetConnectionReceiveWindow()
        {
            long window;
            window = ConnectionReceiveWindow;
            return window;
        }
        public override void ResetConnectionState()
        {
            // Restores the three user settings to their constructor defaults before
            // InitializeState rebuilds the protocol state. KeepAlive2, the window sizes and the
            // log switches keep their current values.
            ConnectionTimeoutSeconds = 0;
            UseBidirectionalStreams = true;
            MaxCloseDelaySeconds = 3;
            InitializeState();
        }
        public void DisconnectIfConnected()
        {
            Boolean established;
            established = IsEstablished();
            // Disconnecting does nothing unless State is 4, so calling it twice or before
            // connecting is harmless.
            if (!(established))
            {
                return;
            }
            PerformAction(1);
        }
        public long OpenNextStreamId()
        {
            QuicStream stream;
            long streamId;
            // Stream direction follows the UseBidirectionalStream setting, and the id space
            // follows IsServer(). A null stream from OpenStream is raised as error 202.
            stream = Streams.OpenStream(UseBidirectionalStreams, IsServer());
            if (!(stream != null))
            {
                throw new CertificateException(202, "The number of streams created exceeded the maximum allowed value");
            }
            streamId = stream.GetStreamId();
            return streamId;
        }
        public long OpenUnidirectionalStream()
        {
            QuicStream stream;
            long streamId;
            // Works like OpenNextStreamId but always requests a unidirectional stream, whatever
            // UseBidirectionalStreams says.
            stream = Streams.OpenStream(false, IsServer());
            if (!(stream != null))
            {
                throw new CertificateException(202, "The number of streams created exceeded the maximum allowed value");
            }
            streamId = stream.GetStreamId();
            return streamId;
        }
        public void SendStreamData(long streamId, Byte[] data, int offset, int length)
        {
            // Null or empty arrays are dropped silently, and fin is always false here. Sending a
            // FIN goes through QueueStreamSend or SendStreamDataSynchronously instead.
            if (!(data != null && data.Length != 0))
            {
                return;
            }
            QueueStreamSend(streamId, data, offset, length, false);
        }
        public void QueueStreamSend(long streamId, Byte[] data, int offset, int length, Boolean fin)
        {
            // The lock is taken here and again inside PerformAction. Monitor locks are reentrant,
            // so holding it here stops another caller from overwriting the five argument fields
            // before PerformAction reads them.
            lock (SyncRoot)
            {
                CurrentStreamId = streamId;
                PendingStreamData = data;
                PendingStreamOffset = offset;
                PendingStreamLength = length;
                PendingStreamFin = fin;
                PerformAction(2);
            }
        }
        public void SendStreamDataSynchronously(long streamId, Byte[] data, int offset, int length, Boolean fin)
        {
            // The flag makes action 2 choose WriteStreamDirect over WriteStreamBlocking. The
            // finally block clears it even when the send throws.
            InSynchronousSend = true;
            try
            {
                QueueStreamSend(streamId, data, offset, length, fin);
            }
            finally
            {
                InSynchronousSend = false;
            }
        }
        public void ResetStream(long streamId, long errorCode)
        {
            // Arguments travel through CurrentStreamId and PendingErrorCode to action 4, which
            // resets the stream and waits until StreamManager no longer holds it.
            CurrentStreamId = streamId;
            PendingErrorCode = errorCode;
            PerformAction(4);
        }
        public void Connect(String host, int port)
        {
            // An established connection ignores Connect. Otherwise host is passed to mc and port
            // to mt before action 0 runs the handshake.
            if (IsEstablished())
            {
                return;
            }
            this.mc(host);
            this.mt(port);
            PerformAction(0);
        }
        internal override void CheckIdleTimeout(int elapsed)
        {
            Boolean withinLimit;
            // The base check always runs first. The idle check is skipped while
            // EffectiveIdleTimeout or LastPacketReceived is not positive, which holds before
            // ApplyPeerTransportParams runs and before HandlePacket has recorded a packet.
            base.CheckIdleTimeout(elapsed);
            withinLimit = EffectiveIdleTimeout <= 0L || LastPacketReceived <= 0L;
            if (!(withinLimit))
            {
                // Example: EffectiveIdleTimeout 30000 and LastPacketReceived 100000 give a limit
                // of 130000. Once Clock.F() passes it, LastPacketReceived is zeroed so later
                // checks skip, and error 1005 is thrown.
                withinLimit = EffectiveIdleTimeout + LastPacketReceived >= Clock.F();
                if (!(withinLimit))
                {
                    LastPacketReceived = 0L;
                    throw new CertificateException(1005, "Idle timeout");
                }
            }
        }
        protected internal override String ReadParameter(ConfigReader param)
        {
            System.Collections.Hashtable negotiated;
            // Each known name works both ways. When param.I() is true the current value is
            // returned as text. Otherwise the value from param.U() or param.g() is stored and the
            // method returns an empty string.
            if (param.A("ConnectionTimeout"))
            {
                if (param.I())
                {
                    return ConnectionTimeoutSeconds + "";
                }
                ConnectionTimeoutSeconds = param.U();
            }
            else if (param.A("IdleTimeout"))
            {
                if (param.I())
                {
                    return LocalParams.MaxIdleTimeout + "";
                }
                // Only the local value changes. EffectiveIdleTimeout is derived from it in
                // ApplyPeerTransportParams, so a change made after that call does not alter the
                // current idle limit.
                LocalParams.MaxIdleTimeout = param.U();
            }
            else if (param.A("KeepAlive"))
            {
                if (param.I())
                {
                    return (KeepAlive2 ? "True" : "False");
                }
                KeepAlive2 = param.g();
            }
            else if (param.A("LogCongestionControl"))
            {
                if (param.I())
                {
                    return (LogCongestionControlEnabled ? "True" : "False");
                }
                LogCongestionControlEnabled = param.g();
            }
            else if (param.A("LogFlowControl"))
            {
                if (param.I())
                {
                    return (LogFlowControlEnabled ? "True" : "False");
                }
                LogFlowControlEnabled = param.g();
            }
            else if (param.A("LogRTT"))
            {
                if (param.I())
                {
                    return (LogRttEnabled ? "True" : "False");
                }
                LogRttEnabled = param.g();
            }
            else if (param.A("LogLossDetection"))
            {
                if (param.I())
                {
                    return (LogLossDetectionEnabled ? "True" : "False");
                }
                LogLossDetectionEnabled = param.g();
            }
            else if (param.A("LogReceivedPackets"))
            {
                if (param.I())
                {
                    return (LogReceivedPacketsEnabled ? "True" : "False");
                }
                LogReceivedPacketsEnabled = param.g();
            }
            else if (param.A("UseBidirectionalStream"))
            {
                if (param.I())
                {
                    return (UseBidirectionalStreams ? "True" : "False");
                }
                // Read only by OpenNextStreamId, so it affects streams opened after the change.
                UseBidirectionalStreams = param.g();
            }
            else if (param.A("MaxCloseDelay"))
            {
                if (param.I())
                {
                    return MaxCloseDelaySeconds + "";
                }
                // Seconds. A negative value removes the cap in CloseConnection, and 0 makes the
                // linger wait end at once.
                MaxCloseDelaySeconds = param.U();
            }
            else
            {
                // The negotiated-TLS names are answered only when param.I() is true, from the
                // table the TLS session returns. Any other name, and any write to these names,
                // goes to the base class.
                if (param.I() && (param.A("SSLNegotiatedVersion") || param.A("SSLNegotiatedCipher") || param.A("SSLNegotiatedCipherEncAlg") || param.A("SSLNegotiatedCipherSuite") || param.A("SSLNegotiatedKeySize") || param.A("SSLNegotiatedKeyExchange") || param.A("SSLNegotiatedKeyExchangeSize")))
                {
                    // A missing session or a null table yields an empty string rather than an
                    // error.
                    negotiated = null;
                    if (Tls != null)
                    {
                        negotiated = Tls.GetExtensionTable();
                    }
                    if (negotiated == null)
                    {
                        return "";
                    }
                    // SSLNegotiatedCipherEncAlg has no entry of its own and is served from
                    // SSLNegotiatedCipher when present. Other names are looked up by param.n(),
                    // and an absent key gives an empty string.
                    if (param.A("SSLNegotiatedCipherEncAlg") && negotiated.ContainsKey("SSLNegotiatedCipher"))
                    {
                        return (String)SystemUtils.SyncGet(negotiated, "SSLNegotiatedCipher");
                    }
                    if (!(negotiated.ContainsKey(param.n())))
                    {
                        return "";
                    }
                    return (String)SystemUtils.SyncGet(negotiated, param.n());
                }
                return base.ReadParameter(param);
            }
            return "";
        }
        protected internal Boolean IsServer()
        {
            Boolean server;
            // The role comes only from whether a router was given. A connection built with a
            // non-null router sends through it and reports false here.
            server = Transport == null;
            return server;
        }
        public override void ProcessDatagram(Byte[] data, String address, int port)
        {
            QuicBuffer buffer;
            int packetType;
            Packet packet;
            System.Exception error;
            try
            {
                // A buffer is wrapped around the datagram and packets are parsed until buffer.M()
                // is no longer positive, because one datagram can carry several coalesced
                // long-header packets.
                buffer = new QuicBuffer(data);
                this.mc(address);
                this.mt(port);
                // Packets are parsed only when IsServer() is true. Otherwise nothing happens
                // beyond the mc and mt calls.
                if (IsServer())
                {
                    while (buffer.M() > 0)
                    {
                        // Until KeysAvailable is set, the packet type is read first. A 0xE0 type
                        // with no handshake keys, or a 0x40 type with no app keys, queues the
                        // whole datagram and stops the loop. Because the whole datagram is queued,
                        // any later packets in it wait for the replay.
                        if (!(KeysAvailable))
                        {
                            packetType = Packet.ReadPacketType(buffer);
                            if (packetType == 0xE0 && !Tls.HasHandshakeKeys())
                            {
                                PendingHandshakePackets.Add(StringUtil.L(data));
                                LogDebug("Queueing handshake packet (" + data.Length + "bytes) for later decryption");
                                break;
                            }
                            if (packetType == 0x40 && !Tls.HasAppKeys())
                            {
                                PendingAppPackets.Add(StringUtil.L(data));
                                LogDebug("Queueing app packet (" + data.Length + "bytes) for later decryption");
                                break;
                            }
                        }
                        packet = null;
                        try
                        {
                            // A parse failure is reported and ends processing of this datagram.
                            // Packets already handled from it stay handled.
                            packet = Packet.Parse(buffer, Tls);
                        }
                        catch (System.Exception ex)
                        {
                            error = ex;
                            ReportError(CertificateException.F(error), "Failed to parse the received packet: " + CertificateException.T(error));
                            break;
                        }
                        HandlePacket(packet);
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any other exception, including one from HandlePacket such as an unsupported
                // version or a peer close, is stored through SetError instead of reaching the
                // caller.
                error = ex;
                SetError(error);
            }
        }
        /// <summary>
        /// Runs all user actions under SyncRoot, so an action never overlaps a pass of the sender
        /// thread. Action 0 connects, 1 disconnects, 2 writes the pending stream data and 4 resets
        /// a stream. The arguments come from fields set by the public callers, and ResetSession
        /// runs before every action.
        /// </summary>
        void PerformAction(int action)
        {
            Object syncRoot = null;
            long deadline;
            QuicStream stream;
            ConnectionCloseFrame closeFrame;
            Boolean lockTaken;
            lockTaken = false;
            try
            {
                // Monitor.Enter with lockTaken lets the finally block release the lock only if it
                // was acquired.
                System.Threading.Monitor.Enter(syncRoot = SyncRoot, ref lockTaken);
                ResetSession();
                switch (action)
                {
                    case 0:
                        if (IsEstablished())
                        {
                            return;
                        }
                        LogInfo("Start to connect to the remote server");
                        // Every connect attempt rebuilds all protocol state, so leftovers from a
                        // failed or closed attempt are not reused by the new handshake.
                        InitializeState();
                        // The deadline comes from ConnectionTimeoutSeconds when positive, else
                        // from GetDbcsFlag() seconds when positive, else 60000. Example:
                        // ConnectionTimeoutSeconds 0 and GetDbcsFlag() 15 give Clock.F() + 15000.
                        deadline = Clock.F() + 60000L;
                        if (!(ConnectionTimeoutSeconds > 0))
                        {
                            if (GetDbcsFlag() > 0)
                            {
                                deadline = Clock.F() + GetDbcsFlag() * 1000;
                            }
                        }
                        else
                        {
                            deadline = Clock.F() + ConnectionTimeoutSeconds * 1000;
                        }
                        // State 1 makes SendHandshakeFlight build the first Initial flight.
                        // d(true) and the sender thread start only when ((TimerBase)this).e() is
                        // false.
                        State = 1;
                        if (!(((TimerBase)this).e()))
                        {
                            d(true);
                            StartSenderThread();
                        }
                        SendHandshakeFlight(null);
                        // WaitRemaining is called repeatedly until frame handling sets State to 4
                        // or the deadline passes. On timeout the sender thread is stopped,
                        // d(false) is called and error 201 is thrown.
                        while (IsEstablished() == false && Clock.F() < deadline)
                        {
                            WaitRemaining();
                        }
                        if (!(IsEstablished()))
                        {
                            StopSenderThread();
                            d(false);
                            throw new CertificateException(201, "Connection timeout");
                        }
                        LogInfo("Connected to the remote server successfully");
                        break;
                    case 2:
                        // Sending needs State 4 and a stream id StreamManager knows. Unknown ids
                        // raise 202 rather than opening a stream.
                        if (!(IsEstablished()))
                        {
                            throw new CertificateException(1006, "Action impossible while not connected.");
                        }
                        stream = Streams.GetStream(CurrentStreamId);
                        if (!(stream != null))
                        {
                            throw new CertificateException(202, "invalid stream id");
                        }
                        // Blocking writes are used only when GetDbcsFlag() is positive and the
                        // call did not come from SendStreamDataSynchronously. The direct path
                        // hands the data to the stream once and returns.
                        if (!InSynchronousSend && GetDbcsFlag() > 0)
                        {
                            WriteStreamBlocking(stream, PendingStreamData, PendingStreamOffset, PendingStreamLength, PendingStreamFin);
                        }
                        else
                        {
                            WriteStreamDirect(stream, PendingStreamData, PendingStreamOffset, PendingStreamLength, PendingStreamFin);
                        }
                        break;
                    case 4:
                        LogInfo("Close stream: " + CurrentStreamId + ", Error: " + PendingErrorCode);
                        stream = Streams.GetStream(CurrentStreamId);
                        if (!(stream != null))
                        {
                            throw new CertificateException(202, "invalid stream id");
                        }
                        // A stream with activity is reset, then scheduled so the sender thread can
                        // emit its control frames, then waited on until StreamManager drops it. An
                        // idle stream skips those steps, and CloseStream runs in both cases.
                        if (stream.GetHasActivity())
                        {
                            stream.ResetStream(PendingErrorCode);
                            ScheduleStream(stream);

                            while (Streams.GetStream(stream.GetStreamId()) != null)
                            {
                                WaitRemaining();
                            }

                        }
                        Streams.CloseStream(stream.GetStreamId());

                        break;
                    case 1:
                        LogInfo("Start to disconnect from the remote server");
                        // A local close sends one 1-RTT packet with this frame and then lingers as
                        // CloseConnection describes.
                        closeFrame = new ConnectionCloseFrame(29, 0L, "", 0);
                        CloseConnection(true, closeFrame);
                        LogInfo("Disconnect from the remote server successfully");
                        break;
                }
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(syncRoot);
                }
            }
        }
        /// <summary>
        /// Writes length entries in as many chunks as the stream accepts, then waits until the
        /// stream has no buffered bytes. It returns only after the buffer drains or the stream
        /// closes. Example: length 10000 with the stream taking 4000 per call gives written 4000,
        /// 8000, then 10000 before the drain wait.
        /// </summary>
        void WriteStreamBlocking(QuicStream stream, Byte[] data, int offset, int length, Boolean fin)
        {
            int written;
            written = 0;
            while (true)
            {
                if (written < length && !(stream.IsStreamClosed()))
                {
                    try
                    {
                        // The stream is scheduled before every attempt so the sender thread picks
                        // up whatever part was accepted.
                        ScheduleStream(stream);
                        stream.WriteData(data, offset + written, length - written, fin);
                    }
                    catch (CertificateException ex)
                    {
                        // Only code 135 is waited out: the loop calls WaitRemaining until
                        // CanWriteData is true, then retries. Any other CertificateException
                        // propagates.
                        if (!(ex.e() == 135))
                        {
                            throw ex;
                        }
                        while (stream.CanWriteData() == false)
                        {
                            WaitRemaining();
                        }
                    }
                    // Progress comes from GetLastWriteLength and is added even after a 135 error,
                    // so whatever the stream reports having taken is counted.
                    written += stream.GetLastWriteLength();
                }
                else
                {
                    if (stream.HasBufferedBytes())
                    {
                        WaitRemaining();
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// A single-shot write. A 135 error from WriteData propagates to the caller instead of
        /// being waited out.
        /// </summary>
        void WriteStreamDirect(QuicStream stream, Byte[] data, int offset, int length, Boolean fin)
        {
            ScheduleStream(stream);
            stream.WriteData(data, offset, length, fin);
        }
        void AbortConnection(String reason)
        {
        }
        /// <summary>
        /// Tears the connection down and always ends in State 7 with OnDisconnected. A local close
        /// sends the close frame and lingers. A peer close on an established connection becomes a
        /// CertificateException carrying the peer's error code, and one before establishment just
        /// returns. Streams are cleared and d(false) is called with their exceptions swallowed, so
        /// the final state update is always reached.
        /// </summary>
        void CloseConnection(Boolean local, ConnectionCloseFrame closeFrame)
        {
            long closeDelay, closeDeadline;
            try
            {
                // Established is read before StopSenderThread because stopping the sender sets
                // State to 0, after which IsEstablished would be false.
                Boolean established = IsEstablished();
                StopSenderThread();
                if (local)
                {
                    // The close packet is sent from the calling thread because the sender thread
                    // has already been stopped.
                    SendPacket(BuildOneRttPacket(closeFrame));
                    State = 5;
                }
                else
                {
                    if (!(established))
                    {
                        return;
                    }
                    throw new CertificateException((int)closeFrame.ErrorCode, closeFrame.GetErrorDescription());
                }
                // The linger time is three probe timeouts, using the peer's MaxAckDelay when
                // known, capped at MaxCloseDelaySeconds * 1000. Example: a probe timeout of 1500
                // gives 4500, cut to 3000 with the default of 3 seconds.
                closeDelay = 3L * RecoveryTimer.GetProbeTimeout(GetPeerParams() == null ? 0 : GetPeerParams().MaxAckDelay);
                if (MaxCloseDelaySeconds >= 0 && closeDelay > MaxCloseDelaySeconds * 1000)
                {
                    closeDelay = MaxCloseDelaySeconds * 1000;
                }
                closeDeadline = closeDelay + Clock.F();
                while (Clock.F() < closeDeadline)
                {
                    WaitRemaining();
                }
            }
            finally
            {
                try
                {
                    Streams.ClearStreams();
                }
                catch (System.Exception)
                {
                }
                try
                {
                    d(false);
                }
                catch (System.Exception)
                {
                }
                State = 7;
                OnDisconnected((int)closeFrame.ErrorCode, StringUtil.Ak(closeFrame.ReasonPhrase));
            }
        }
        /// <summary>
        /// Filters the parsed packet by type, then walks its frames in order. Frame types follow
        /// the RFC 9000 numbering: 0 and 1 padding and ping, 2 ACK, 8 to 15 STREAM, 28 and 29
        /// CONNECTION_CLOSE, 30 HANDSHAKE_DONE. Afterwards CryptoSender is told about the packet
        /// and the idle timestamps are refreshed. RETRY returns and version negotiation throws
        /// before the frame loop.
        /// </summary>
        void HandlePacket(Packet packet)
        {
            if (GetLogLevel() >= 2)
            {
                LogVerbose("<==" + packet.ToString());
            }
            if (packet is InitialPacket)
            {
                // Initial packets with no frames, or arriving after DiscardKeys(0), are dropped.
                // Otherwise ConnectionIds.RotateRemoteSecret is called with the packet's first
                // byte.
                if (packet.GetFrameCount() == 0)
                {
                    LogVerbose("Receive Initial packet without any frames, drop it");
                    return;
                }
                if (InitialKeysDiscarded)
                {
                    LogVerbose("Receive Initial packet after the InitialKey has been discarded, drop it");
                    return;
                }
                InitialPacket initial = (InitialPacket)packet;
                ConnectionIds.RotateRemoteSecret(initial.GetFirstByte());

            }
            else				if (packet is RetryPacket)
            {
                RetryPacket retry = (RetryPacket)packet;
                // A RETRY is accepted only while State is 1. Any later one is reported with code
                // 1002 and ignored.
                if (State != 1)
                {
                    ReportError(1002, "Ignore duplicated RETRY packet.");
                    return;
                }
                Byte[] retryData = retry.IsLongHeader();
                Byte[] integrityTag = retry.GetIntegrityTag();

                // The expected tag is computed from the remote secret before it rotates, so this
                // step must come before RotateRemoteSecret below.
                Byte[] originalSecret = ConnectionIds.GetRemoteSecret();
                Byte[] expectedTag = Tls.ComputeRetryIntegrityTag(originalSecret, retryData);

                // A tag mismatch hands off to AbortConnection and ends processing of the packet.
                if (!(ByteBuffer.ContentEquals(integrityTag, expectedTag)))
                {
                    AbortConnection("Failed to verify RETRY INTEGRITY TAG. Abort the connection.");
                    return;
                }

                // Accepting a retry replaces the LossDetectionManager, so sent-packet history and
                // the packet-number counters come from the new object. The remote secret is then
                // rotated and the retry token is kept in ConnectionTag for every later Initial.
                // Finally the first flight is rebuilt in State 2.
                PacketSpaces = new LossDetectionManager(this);
                ConnectionIds.RotateRemoteSecret(retry.GetFirstByte());
                ConnectionTag = retry.GetRetryToken();
                State = 2;
                SendHandshakeFlight(null);
                return;
            }
            else
            {
                if (packet is HandshakePacket)
                {
                    if (HandshakeKeysDiscarded)
                    {
                        LogVerbose("Receive Handshake packet after the HandshakeKey has been discarded, drop it");
                        return;
                    }
                    // A Handshake packet moves State to 3 unless handshake keys have already been
                    // discarded.
                    State = 3;
                }
                else
                if (packet is VersionNegotiationPacket)
                {
                    // Version negotiation is reported and then ends processing with error 1999,
                    // which ProcessDatagram stores through SetError.
                    ReportError(0, "Version negotiate is not supported, drop the connect");
                    throw new CertificateException(1999, "Unsupported QUIC version");
                }
            }

            ObjectList frames;
            int frameIndex;
            Frame frame;
            int frameType;

            frames = packet.GetFrames();
            frameIndex = 0;
            while (frameIndex < frames.Count)
            {
                frame = (Frame)frames[frameIndex];
                frameType = frame.GetFrameType();
                switch (frameType)
                {
                    case 0:
                    case 1:
                        break;
                    case 2:
                        // An ACK in a packet of type 1 sets HandshakeSeenFlag, which IsReadyToSend
                        // reads. Every ACK goes to the loss detector with the packet type as its
                        // space and Clock.F() as the time.
                        if (packet.GetPacketType() == 1)
                        {
                            HandshakeSeenFlag = true;
                        }
                        PacketSpaces.OnAckReceived(packet.GetPacketType(), (AckFrame)frame, Clock.F());
                        break;
                    case 3:
                        ReportError(1999, "Receive unsupported frame: ACK_ECN");
                        break;
                    case 4:
                        {
                            ResetStreamFrame resetFrame;
                            resetFrame = (ResetStreamFrame)frame;
                            QuicStream resetStream;
                            // A RESET_STREAM for an unknown stream is reported with 1001 and
                            // otherwise ignored.
                            resetStream = Streams.GetStream(resetFrame.StreamId);
                            if (!(resetStream != null))
                            {
                                ReportError(1001, "Received a RESET_STREAM for an unknow stream: " + resetFrame.StreamId);
                            }
                            else
                            {
                                resetStream.HandleStreamReset(resetFrame);
                            }
                            break;
                        }
                    case 5:
                        {
                            StopSendingFrame stopFrame;
                            stopFrame = (StopSendingFrame)frame;
                            ObjectList affected;
                            // The 1-RTT packets still holding data for the stream are fetched
                            // first and passed to HandleAckFrames, so they take the
                            // acknowledgement path. The stream is then told about STOP_SENDING and
                            // removed from both ActiveStreamMap and PendingStreams.
                            affected = PacketSpaces.GetAppPacketsContainingFrame(stopFrame.StreamId);
                            QuicStream stoppedStream;
                            stoppedStream = Streams.GetStream(stopFrame.StreamId);
                            if (!(stoppedStream != null))
                            {
                                ReportError(1001, "Received a STOP_SENDING for an unknow stream: " + stopFrame.StreamId);
                            }
                            else
                            {
                                HandleAckFrames(affected);
                                stoppedStream.HandleStopSending(stopFrame);
                                ActiveStreamMap.Remove(stoppedStream.GetStreamId());
                                // Only the first match is removed because ScheduleStream keeps at
                                // most one entry per stream id, enforced through ActiveStreamMap.
                                for (int i = 0; i < PendingStreams.Count; i++)
                                {
                                    QuicStream pending = (QuicStream)PendingStreams[i];
                                    if (pending.GetStreamId() == stoppedStream.GetStreamId())
                                    {
                                        PendingStreams.RemoveAt(i);
                                        break;
                                    }
                                }
                            }
                            break;
                        }
                    case 6:
                        {
                            CryptoFrame cryptoFrame;
                            cryptoFrame = (CryptoFrame)frame;
                            // CRYPTO data is reassembled per packet type. ReceiveData returns -1
                            // for duplicates and 1 for out-of-order data, and both are only
                            // logged. Any other result hands the assembled bytes to the TLS
                            // session.
                            if (packet is InitialPacket || packet is HandshakePacket)
                            {
                                CryptoStreamReassembler reassembler = (packet is InitialPacket) ? InitialCryptoBuffer : HandshakeCryptoBuffer;
                                int result = reassembler.ReceiveData(cryptoFrame.Offset, cryptoFrame.Data);
                                if (result == -1)
                                {
                                    LogVerbose("Duplicated Crypto frame: " + cryptoFrame.ToString());
                                }
                                else
                                if (result == 1)
                                {
                                    LogVerbose("Out of order Crypto frame: " + cryptoFrame.ToString());
                                }
                                else
                                {
                                    Byte[] assembled = reassembler.GetAssembledData();
                                    Tls.ProvideHandshakeData(assembled);
                                    // When the Initial reassembler's read offset equals the
                                    // assembled length, queued Handshake datagrams are replayed.
                                    // Handshake CRYPTO data instead triggers
                                    // ApplyPeerTransportParams.
                                    if ((packet is InitialPacket) && InitialCryptoBuffer.GetReadOffset() == assembled.Length)
                                    {
                                        ProcessPendingPackets(1);
                                    }
                                    if (packet is HandshakePacket)
                                    {
                                        ApplyPeerTransportParams();
                                    }
                                }
                            }
                            // A CRYPTO frame in a 0-RTT packet only raises OnError and is never
                            // given to the TLS session.
                            if (packet is ZeroRttPacket)
                            {
                                OnError(1001, "Ignore CRYPTO frame in the 0RTT packet.");
                            }
                            break;
                        }
                    case 7:
                        // NEW_TOKEN is logged and ignored when IsServer() is true and reported
                        // through OnError otherwise. No token is stored either way.
                        if (IsServer())
                        {
                            LogVerbose("Receive NEW_TOKEN frame, ignore it");
                        }
                        else
                        {
                            OnError(1001, "Ignore NEW_TOKEN frame sent by the client.");
                        }
                        break;
                    case 8:
                    case 9:
                    case 10:
                    case 11:
                    case 12:
                    case 13:
                    case 14:
                    case 15:
                        {
                            StreamFrame streamFrame;
                            streamFrame = (StreamFrame)frame;
                            QuicStream stream;
                            // A STREAM frame for an unknown id opens the stream, unless
                            // StreamManager marks the id as closed, in which case the frame is
                            // ignored. A null from CreateStream also skips the frame.
                            stream = Streams.GetStream(streamFrame.StreamId);
                            if (!(stream != null))
                            {
                                if (Streams.IsStreamClosed(streamFrame.StreamId))
                                {
                                    LogVerbose("Recv STREAM frame for an old stream: " + streamFrame.StreamId + ", ignore it");
                                    break;
                                }
                                LogVerbose("Open stream: " + streamFrame.StreamId);
                                stream = Streams.CreateStream(streamFrame.StreamId);
                                if (!(stream != null))
                                {
                                    LogVerbose("Cannot create the stream for '" + streamFrame.StreamId + "'");
                                    break;
                                }
                            }
                            // OnStreamCreated fires for every frame with no offset or offset 0,
                            // not only the first such frame of a stream.
                            if (!(streamFrame.HasOffset() && streamFrame.Offset != 0))
                            {
                                this.OnStreamCreated(streamFrame.StreamId);
                            }
                            // The payload goes to the stream, which returns bytes ready for
                            // delivery or null. The stream's flow controller is charged the
                            // frame's full data length either way.
                            if (streamFrame.Data.Length > 0)
                            {
                                Byte[] received = stream.ReceiveData(streamFrame);
                                if (received != null)
                                {
                                    OnStreamDataReceived(streamFrame.StreamId, received, 0, received.Length);
                                }
                                stream.GetFlowController().AddBytesRead(streamFrame.Data.Length);
                            }
                            // A FIN closes and forgets the stream here only when GetStreamType()
                            // returns 3. Other streams keep their entry.
                            if (streamFrame.HasFin())
                            {
                                if (stream.GetStreamType() == 3)
                                {
                                    this.OnStreamClosed(streamFrame.StreamId);
                                    Streams.CloseStream(streamFrame.StreamId);
                                }
                            }
                            break;
                        }
                    case 16:
                        {
                            MaxDataFrame maxData;
                            maxData = (MaxDataFrame)frame;
                            // MAX_DATA raises the connection-level send window held in StreamFlow.
                            StreamFlow.UpdateSendWindow(maxData.MaxData);
                            break;
                        }
                    case 17:
                        {
                            MaxStreamDataFrame maxStreamData;
                            maxStreamData = (MaxStreamDataFrame)frame;
                            QuicStream target;
                            target = Streams.GetStream(maxStreamData.StreamId);
                            // MAX_STREAM_DATA for an unknown stream is logged and dropped.
                            // Otherwise the stream's own send window is raised.
                            if (!(target != null))
                            {
                                LogVerbose("Received a MAX_STREAM_DATA for an unknow stream: " + maxStreamData.StreamId + ", ignore it");
                                break;
                            }
                            target.GetFlowController().UpdateSendWindow(maxStreamData.MaxStreamData);
                            break;
                        }
                    case 18:
                        {
                            MaxStreamsFrame maxStreams;
                            maxStreams = (MaxStreamsFrame)frame;
                            // MAX_STREAMS only ever raises a limit, and a value equal to or below
                            // the current one is logged and ignored. Type 18 adjusts the
                            // bidirectional limit and type 19 the unidirectional one.
                            if (maxStreams.MaxStreams > Streams.GetPeerStreamLimit())
                            {
                                Streams.SetPeerStreamLimit(maxStreams.MaxStreams);
                            }
                            else
                            {
                                LogVerbose("Received a MAX_STREAMS frame that does not increase the stream limit, ignore it");
                            }
                            break;
                        }
                    case 19:
                        {
                            MaxStreamsFrame maxUniStreams;
                            maxUniStreams = (MaxStreamsFrame)frame;
                            if (maxUniStreams.MaxStreams > Streams.GetPeerUniStreamLimit())
                            {
                                Streams.SetPeerUniStreamLimit(maxUniStreams.MaxStreams);
                            }
                            else
                            {
                                LogVerbose("Received a MAX_STREAMS frame that does not increase the stream limit, ignore it");
                            }
                            break;
                        }
                    case 20:
                        // DATA_BLOCKED queues a MAX_DATA update only when
                        // StreamFlow.ShouldSendWindowUpdate() is true. Otherwise the frame is only
                        // logged.
                        if (StreamFlow.ShouldSendWindowUpdate())
                        {
                            SendFlowControlUpdate(false, -1L);
                        }
                        else
                        {
                            LogVerbose("Received a DATA_BLOCKED frame, but the receive window is large enough, ignore it");
                        }
                        break;
                    case 21:
                        {
                            StreamDataBlockedFrame blockedFrame;
                            blockedFrame = (StreamDataBlockedFrame)frame;
                            QuicStream blockedStream;
                            blockedStream = Streams.GetStream(blockedFrame.StreamId);
                            if (!(blockedStream != null))
                            {
                                ReportError(1001, "Received a STREAM_DATA_BLOCKED for an unknow stream: " + blockedFrame.StreamId);
                                break;
                            }
                            // STREAM_DATA_BLOCKED works the same per stream, decided by F() on
                            // that stream's flow controller. An unknown stream is reported with
                            // 1001.
                            if (blockedStream.GetFlowController().F())
                            {
                                SendFlowControlUpdate(true, blockedFrame.StreamId);
                            }
                            else
                            {
                                LogVerbose("Received a STREAM_DATA_BLOCKED frame for stream: " + blockedFrame.StreamId + ", but the receive window is large enough, ignore it");
                            }
                            break;
                        }
                    case 22:
                        OnError(1999, "Received STREAMS_BLOCKED frame");
                        break;
                    case 23:
                        OnError(1999, "Received STREAMS_BLOCKED frame");
                        break;
                    case 24:
                        {
                            NewConnectionIdFrame newId;
                            newId = (NewConnectionIdFrame)frame;
                            // NEW_CONNECTION_ID stores the offered id with its sequence number.
                            // The retirement and path frames, types 25 to 27, are only reported.
                            ConnectionIds.AddRemoteSecret(newId.ConnectionId, newId.SequenceNumber);
                            break;
                        }
                    case 25:
                        ReportError(1999, "Receive unsupported frame: RETIRE_CONN_ID");
                        break;
                    case 26:
                        ReportError(1999, "Receive unsupported frame: PATH_CHALLENGE");
                        break;
                    case 27:
                        ReportError(1999, "Receive unsupported frame: PATH_RESPONSE");
                        break;
                    case 28:
                    case 29:
                        {
                            ConnectionCloseFrame closeFrame;
                            closeFrame = (ConnectionCloseFrame)frame;
                            // A peer CONNECTION_CLOSE runs CloseConnection with local false. On an
                            // established connection that throws after its finally block runs, and
                            // the exception leaves the frame loop and reaches SetError in
                            // ProcessDatagram.
                            CloseConnection(false, closeFrame);
                            break;
                        }
                    case 30:
                        // HANDSHAKE_DONE has effect only when IsServer() is true. Keys become
                        // available and SetKeysAvailable discards the Handshake space. State
                        // becomes 4, which ends Connect's wait loop, and OnConnectionClosed(0,
                        // "OK") is raised.
                        if (IsServer())
                        {
                            SetKeysAvailable();
                            State = 4;
                            OnConnectionClosed(0, "OK");
                        }
                        else
                        {
                            OnError(1001, "Ignore HANDSHAKE_DONE frame sent by the client.");
                        }
                        break;
                }
                frameIndex++;
            }
            // Every packet reaching this point is recorded with CryptoSender for ACK generation.
            // When an idle timeout applies, LastPacketReceived and PreviousPacketSent are both set
            // to Clock.F().
            CryptoSender.OnPacketReceived(packet);
            if (EffectiveIdleTimeout > 0)
            {
                LastPacketReceived = Clock.F();
                PreviousPacketSent = LastPacketReceived;
            }
        }
        /// <summary>
        /// OnError is empty in this class, so unless a subclass overrides it the only visible
        /// effect is the INFO log line.
        /// </summary>
        public void ReportError(int code, String message)
        {
            OnError(code, message);
            LogInfo("ERROR: " + message);
        }
        /// <summary>
        /// Log levels: 1 is INFO, 2 VERB and 3 DEBUG. A message is emitted when GetLogLevel() is at
        /// least its level.
        /// </summary>
        public void LogDebug(String message)
        {
            if (GetLogLevel() >= 3)
            {
                OnLogMessage(3, message, "DEBUG");
            }
        }
        public void LogVerbose(String message)
        {
            if (GetLogLevel() >= 2)
            {
                OnLogMessage(2, message, "VERB");
            }
        }
        public void LogInfo(String message)
        {
            if (GetLogLevel() >= 1)
            {
                OnLogMessage(1, message, "INFO");
            }
        }
        public Boolean ShouldLogCongestion()
        {
            Boolean enabled;
            // Each category switch counts only when azw is at least 3. The switches are set
            // through the Log* names in ReadParameter.
            enabled = azw >= 3 && LogCongestionControlEnabled;
            return enabled;
        }
        public Boolean ShouldLogFlow()
        {
            Boolean enabled;
            enabled = azw >= 3 && LogFlowControlEnabled;
            return enabled;
        }
        public Boolean ShouldLogRtt()
        {
            Boolean enabled;
            enabled = azw >= 3 && LogRttEnabled;
            return enabled;
        }
        public Boolean ShouldLogLoss()
        {
            Boolean enabled;
            enabled = azw >= 3 && LogLossDetectionEnabled;
            return enabled;
        }

        public Boolean ShouldLogReceived()
        {
            Boolean enabled;
            enabled = azw >= 3 && LogReceivedPacketsEnabled;
            return enabled;
        }

        void StartSenderThread()
        {
            // The thread runs SenderLoop until State is 0. Whether it is a background thread
            // follows UseDaemonThreads.
            SenderThread = new System.Threading.Thread(SenderLoop);
            SenderThread.IsBackground = UseDaemonThreads;
            SenderThread.Name = "QUIC-Sender-Thread";
            SenderThread.Start();
        }
        void StopSenderThread()
        {
            Object syncRoot = null;
            // Setting State to 0 before taking the lock makes SenderLoop leave its loop after the
            // current pass. The caller then calls WaitRemaining under SyncRoot until SenderLoop
            // clears SenderThread on its way out.
            State = 0;
            Boolean lockTaken;
            lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(syncRoot = SyncRoot, ref lockTaken);
                while (true)
                {
                    if (!(SenderThread != null))
                    {
                        break;
                    }
                    WaitRemaining();
                }
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(syncRoot);
                }
            }
        }
        /// <summary>
        /// Each pass runs under SyncRoot. It queues blocked and ACK frames, runs loss detection,
        /// sends at most one packet chosen by SendPhase, may send a keep-alive, and otherwise
        /// waits. When State becomes 0 the loop ends and clears SenderThread, which
        /// StopSenderThread waits for.
        /// </summary>
        void SenderLoop()
        {
            Object syncRoot = null;
            while (State != 0)
            {
                Boolean sent;
                long remaining;
                int waitTime;
                Boolean lockTaken;
                lockTaken = false;
                try
                {
                    System.Threading.Monitor.Enter(syncRoot = SyncRoot, ref lockTaken);
                    QueueBlockedFrames();
                    QueueAcks();
                    CheckLossDetection();
                    sent = false;
                    switch (SendPhase)
                    {
                        // In the normal phase the || chain stops at the first space that sent
                        // something. Initial goes before Handshake, which goes before 1-RTT, so
                        // one packet leaves per pass. Before keys exist, a lone pending ACK may be
                        // sent instead of application data.
                        case 0:
                            sent = SendForSpace(0, false);
                            sent = sent || SendForSpace(1, false);
                            if (KeysAvailable)
                            {
                                sent = sent || SendForSpace(2, false);
                            }
                            else
                            {
                                sent = sent || SendPendingAck();
                            }
                            break;
                        // Phases 1 to 3 come from SetSendPhase and force a send in one space,
                        // falling back to a PING. SendPhase returns to 0 after every pass, so a
                        // forced send happens once.
                        case 1:
                            sent = SendForSpace(0, true);
                            break;
                        case 2:
                            sent = SendForSpace(1, true);
                            break;
                        case 3:
                            sent = SendForSpace(2, true);
                            break;
                    }
                    SendPhase = 0;
                    // Keep-alive applies when nothing was sent, KeepAlive2 is on and an idle
                    // timeout is running; a forced 1-RTT send is made in the last 1000 before
                    // expiry. Example: timeout 30000 and last receive at 50000 leave 500 at
                    // Clock.F() 79500, so data or a PING goes out.
                    if (!(sent || EffectiveIdleTimeout <= 0 || LastPacketReceived <= 0 || !KeepAlive2))
                    {
                        remaining = EffectiveIdleTimeout + LastPacketReceived - Clock.F();
                        if (remaining > 0 && remaining < 1000L)
                        {
                            sent = SendForSpace(2, true);
                        }
                    }
                    if (!(sent))
                    {
                        // A wait time of 0 skips waiting, and the next pass starts at once.
                        waitTime = GetSendWaitTime();
                        if (waitTime > 0)
                        {
                            SystemUtils.WaitMonitor(SyncRoot, waitTime);
                        }
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        System.Threading.Monitor.Exit(syncRoot);
                    }
                }
            }
            LogDebug("Sender thread exited.");
            SenderThread = null;
        }
        /// <summary>
        /// Before keys are available the sender never waits. After that it waits 20 when no ACK
        /// alarm is set, else Math.Min(20, Clock.F() - ackAlarm). Example: a difference of 5 gives
        /// 5.
        /// </summary>
        int GetSendWaitTime()
        {
            long ackAlarm;
            int waitTime;
            if (!(KeysAvailable))
            {
                waitTime = 0;
            }
            else
            {
                ackAlarm = CryptoSender.GetEarliestAckAlarm();
                if (ackAlarm == 0)
                {
                    waitTime = 20;
                }
                else
                {
                    waitTime = System.Math.Min(20, (int)(Clock.F() - ackAlarm));
                }
            }
            return waitTime;
        }
        /// <summary>
        /// Spaces 0 and 1 send a queued or resent long-header packet, and space 2 builds an
        /// application packet. When nothing was sent and force is set, a PING goes out in that
        /// space, so a forced call always returns true.
        /// </summary>
        Boolean SendForSpace(int space, Boolean force)
        {
            Boolean sent;
            sent = false;
            if (space == 0 || space == 1)
            {
                sent = ResendHandshakePacket(space, force);
            }
            else
            if (space == 2)
            {
                sent = SendAppPacket();
            }
            Boolean result;
            if (sent)
            {
                result = true;
            }
            else
            if (!(force))
            {
                result = false;
            }
            else
            {
                SendPing(space);
                result = true;
            }
            return result;
        }
        /// <summary>
        /// Takes the most recently queued ACK frame, scanning from the end, and sends it in its own
        /// 1-RTT packet. Other pending frames stay queued.
        /// </summary>
        Boolean SendPendingAck()
        {
            Boolean sent;
            AckFrame ack = null;
            int index;
            index = PendingFrames.Count - 1;
            while (index >= 0)
            {
                Frame frame;
                frame = (Frame)PendingFrames[index];
                if (frame is AckFrame)
                {
                    ack = (AckFrame)frame;
                    PendingFrames.RemoveAt(index);
                    break;
                }
                index--;
            }
            if (ack == null)
            {
                sent = false;
            }
            else
            {
                Packet packet;
                packet = BuildOneRttPacket(ack);
                SendPacket(packet);
                sent = true;
            }
            return sent;
        }
        /// <summary>
        /// Sends the first queued packet for the space. If none is queued and force is set, the
        /// packet from PacketSpaces.PopAckedPacket(space) is rebuilt: its last ACK frame is dropped
        /// and its frames go into a new Initial or Handshake packet with a fresh number, which is
        /// queued and sent.
        /// </summary>
        Boolean ResendHandshakePacket(int space, Boolean force)
        {
            int index;
            index = FindPacketIndex(OutgoingPackets, space);
            if (index < 0)
            {
                if (!(force))
                {
                    return false;
                }
                SentPacket unacked;
                unacked = PacketSpaces.PopAckedPacket(space);
                if (!(unacked != null))
                {
                    return false;
                }
                // index is taken before the Add below, so it points at the rebuilt packet once
                // appended.
                index = OutgoingPackets.Count;
                ObjectList frames;
                frames = unacked.GetPacket().GetFrames();
                int frameIndex;
                frameIndex = frames.Count - 1;
                while (frameIndex >= 0)
                {
                    if (frames[frameIndex] is AckFrame)
                    {
                        frames.RemoveAt(frameIndex);
                        break;
                    }
                    frameIndex--;
                }
                Packet resent;
                if (space != 0)
                {
                    resent = BuildHandshakePacket(frames);
                }
                else
                {
                    resent = BuildInitialPacket(frames);
                }
                if (ShouldLogLoss())
                {
                    LogDebug("PTO timeout during handshake, resent an unacked packet: " + unacked.GetPacket().ToString());
                }
                OutgoingPackets.Add(resent);
            }
            Packet packet;
            packet = (Packet)OutgoingPackets[index];
            OutgoingPackets.RemoveAt(index);
            SendPacket(packet);
            return true;
        }
        /// <summary>
        /// Returns false when BuildAppPacket found nothing to place in a packet.
        /// </summary>
        Boolean SendAppPacket()
        {
            Boolean sent;
            OneRttPacket packet;
            packet = BuildAppPacket();
            if (!(packet != null))
            {
                sent = false;
            }
            else
            {
                SendPacket(packet);
                sent = true;
            }
            return sent;
        }
        OneRttPacket BuildAppPacket()
        {
            OneRttPacket packet;
            // The budget starts at 1200 and drops to the congestion window when that is smaller.
            // Example: available 800 makes maxSize 800. Available 0 or less sets
            // congestionLimited, which allows a single ACK frame and no stream data.
            int maxSize = 1200;
            int size = 0;
            ObjectList frames = new ObjectList();
            Boolean congestionLimited = false;
            long available = ConnectionFlow.GetAvailableCongestionWindow();
            if (available <= 0)
            {
                congestionLimited = true;
            }
            else
            if (available < maxSize)
            {
                maxSize = (int)available;
            }
            {
                int index;
                // PendingFrames is walked from the end, so the newest frames go first. The walk
                // stops at the first frame that does not fit, leaving older ones for a later
                // packet.
                index = PendingFrames.Count - 1;
                while (index >= 0)
                {
                    Frame frame;
                    frame = (Frame)PendingFrames[index];
                    if (congestionLimited && !(frame is AckFrame))
                    {
                        index--;
                        continue;
                    }
                    int length = frame.GetEncodedLength();
                    if (!(size + length <= maxSize))
                    {
                        break;
                    }
                    frames.Add(frame);
                    size += length;
                    PendingFrames.RemoveAt(index);
                    if (congestionLimited)
                    {
                        break;
                    }
                    index--;
                }
            }
            // Stream data is added only when connection send window remains and there is no
            // congestion limit. Each pass needs 128 free, so size 1100 with maxSize 1200 stops it.
            // It takes the first queued stream with a nonzero window, dequeues it and pops a frame
            // sized to the remaining room.
            if (StreamFlow.GetAvailableWindow() > 0 && !(congestionLimited) && PendingStreams.Count > 0)
            {
                QuicStream stream;
                while (PendingStreams.Count > 0)
                {
                    if (128 + size > maxSize)
                    {
                        break;
                    }
                    int streamIndex;
                    streamIndex = 0;
                    stream = (QuicStream)PendingStreams[streamIndex];
                    if (stream.GetFlowController().GetAvailableWindow() == 0)
                    {
                        while (true)
                        {
                            streamIndex++;
                            if (streamIndex >= PendingStreams.Count)
                            {
                                break;
                            }
                            stream = (QuicStream)PendingStreams[streamIndex];
                            if (stream.GetFlowController().GetAvailableWindow() != 0)
                            {
                                break;
                            }
                        }
                    }
                    // Every queued stream is window-blocked, so no more stream data goes into this
                    // packet.
                    if (streamIndex >= PendingStreams.Count)
                    {
                        break;
                    }
                    PendingStreams.RemoveAt(streamIndex);
                    int room;
                    room = maxSize - size;
                    StreamFrame streamFrame;
                    streamFrame = stream.PopFrame(room);
                    if (streamFrame != null)
                    {
                        frames.Add(streamFrame);
                        size += streamFrame.GetEncodedLength();
                    }
                    else
                    if (stream.IsStreamClosed())
                    {
                        // A closed stream with nothing left to pop adds its control frames, is
                        // reported through OnStreamClosed and is closed in StreamManager.
                        ObjectList controlFrames;
                        controlFrames = stream.GetControlFrames();
                        for (int i = 0; i < controlFrames.Count; i++)
                        {
                            Frame controlFrame;
                            controlFrame = (Frame)controlFrames[i];
                            frames.Add(controlFrame);
                            size += controlFrame.GetEncodedLength();
                        }
                        OnStreamClosed(stream.GetStreamId());
                        Streams.CloseStream(stream.GetStreamId());
                    }
                    // An open stream with data left, or a closed stream that just gave a frame,
                    // goes back to the tail of PendingStreams, which gives round-robin order. An
                    // open stream with no data, or a closed one that gave nothing, leaves
                    // ActiveStreamMap so ScheduleStream can queue it again later.
                    if ((stream.IsStreamClosed() || !stream.HasDataToSend()) && (!stream.IsStreamClosed() || streamFrame == null))
                    {
                        ActiveStreamMap.Remove(stream.GetStreamId());
                    }
                    else
                    {
                        PendingStreams.Add(stream);
                    }
                }
            }
            if (frames.Count == 0)
            {
                packet = null;
            }
            else
            {
                packet = BuildOneRttPacket(frames);
            }
            return packet;
        }
        /// <summary>
        /// Builds and sends an ack-eliciting PING packet for the space. An Initial PING gets 1199
        /// padding, so with the one-byte PING the payload is 1200. Handshake and 1-RTT PINGs get
        /// padding of 3.
        /// </summary>
        void SendPing(int space)
        {
            ObjectList frames = new ObjectList();
            frames.Add(new PingFrame());
            Packet packet = null;
            switch (space)
            {
                case 0:
                    frames.Add(new PaddingFrame(1199));
                    packet = BuildInitialPacket(frames);
                    break;
                case 1:
                    frames.Add(new PaddingFrame(3));
                    packet = BuildHandshakePacket(frames);
                    break;
                case 2:
                    frames.Add(new PaddingFrame(3));
                    packet = BuildOneRttPacket(frames);
                    break;
            }
            SendPacket(packet);
        }
        /// <summary>
        /// DATA_BLOCKED and STREAM_DATA_BLOCKED frames are queued only when TryUnblock returns true
        /// on the connection or stream controller. Only streams in PendingStreams are checked.
        /// </summary>
        void QueueBlockedFrames()
        {
            int index;
            QuicStream stream;
            if (StreamFlow.TryUnblock())
            {
                QueueFrame(new DataBlockedFrame(StreamFlow.GetBlockedOffset()));
            }
            for (index = 0; index < PendingStreams.Count; index++)
            {
                stream = (QuicStream)PendingStreams[index];
                if (stream.GetFlowController().TryUnblock())
                {
                    QueueFrame(new StreamDataBlockedFrame(stream.GetStreamId(), stream.GetFlowController().GetBlockedOffset()));
                }
            }
        }
        /// <summary>
        /// Before keys are available, Initial and Handshake ACKs go out in their own packets queued
        /// in OutgoingPackets. The 1-RTT ACK is always queued as a frame for the next application
        /// packet.
        /// </summary>
        void QueueAcks()
        {
            AckFrame initialAck, handshakeAck, appAck;
            if (!(KeysAvailable))
            {
                initialAck = CryptoSender.GenerateAck(0, true);
                if (initialAck != null)
                {
                    OutgoingPackets.Add(BuildInitialPacket(initialAck));
                }
                handshakeAck = CryptoSender.GenerateAck(1, true);
                if (handshakeAck != null)
                {
                    OutgoingPackets.Add(BuildHandshakePacket(handshakeAck));
                }
            }
            appAck = CryptoSender.GenerateAck(2, true);
            if (appAck != null)
            {
                QueueFrame(appAck);
            }
        }
        void CheckLossDetection()
        {
            // A deadline of 0 or less means no loss timer is armed.
            long deadline = PacketSpaces.LossDetectionDeadline;
            if (deadline > 0 && Clock.F() > deadline)
            {
                PacketSpaces.OnLossDetectionTimeout();
            }
        }
        /// <summary>
        /// Builds the flight for the current State. States 1 and 2 start the TLS handshake, queue
        /// an Initial padded to 1200 and derive handshake keys from its packet number. State 3
        /// queues handshakeData in a Handshake packet and, when IsServer() is true, discards the
        /// Initial space. State 4 sends a frameless 1-RTT packet at once; any other state does
        /// nothing.
        /// </summary>
        public void SendHandshakeFlight(Byte[] handshakeData)
        {
            ObjectList frames;
            CryptoFrame cryptoFrame;
            switch (State)
            {
                case 1:
                case 2:
                    {
                        frames = new ObjectList();
                        // The local connection id goes into the transport parameters before the
                        // TLS session receives them through StartHandshake.
                        LocalParams.InitialSourceConnectionId = ConnectionIds.GetLocalSecret();
                        LogVerbose("Transport Parameter: " + LocalParams.ToString());
                        Byte[] helloData = Tls.StartHandshake(LocalParams);
                        cryptoFrame = new CryptoFrame(0L, helloData);
                        frames.Add(cryptoFrame);
                        AckFrame ack = CryptoSender.GenerateAck(0, true);
                        if (ack != null)
                        {
                            frames.Add(ack);
                        }
                        // Padding fills the packet to 1200: a 300-entry hello with a 12-byte ACK
                        // gets 1200 - 300 - 12 = 888 of padding.
                        frames.Add(new PaddingFrame(1200 - helloData.Length - (ack == null ? 0 : ack.GetEncodedLength())));
                        InitialPacket initial = BuildInitialPacket(frames);
                        // Keys are derived from the new packet's number right after it is built
                        // and before the sender thread sends it.
                        Tls.DeriveHandshakeKeys(initial.GetPacketNumber());
                        OutgoingPackets.Add(initial);
                        break;
                    }
                case 3:
                    {
                        frames = new ObjectList();
                        cryptoFrame = new CryptoFrame(0L, handshakeData);
                        frames.Add(cryptoFrame);
                        AckFrame ack = CryptoSender.GenerateAck(1, true);
                        if (ack != null)
                        {
                            frames.Add(ack);
                        }
                        // handshakeData is read directly here. Both calls in this class that pass
                        // null run while State is 1 or 2.
                        frames.Add(new PaddingFrame(1200 - handshakeData.Length - (ack == null ? 0 : ack.GetEncodedLength())));
                        HandshakePacket handshake = BuildHandshakePacket(frames);
                        OutgoingPackets.Add(handshake);
                        if (IsServer())
                        {
                            DiscardKeys(0);
                        }
                        break;
                    }
                case 4:
                    {
                        OneRttPacket appPacket = new OneRttPacket();
                        appPacket.SetPayload(ConnectionIds.GetRemoteSecret());
                        appPacket.SetPacketNumber(PacketSpaces.LargestAckedTotal++);
                        appPacket.SetPayload(ConnectionIds.GetRemoteSecret());
                        SendPacket(appPacket);
                        break;
                    }
            }
        }
        /// <summary>
        /// Encodes the packet into the shared buffer with the TLS session and records it with
        /// PacketSpaces. The bytes then go to the router, or are written directly when there is
        /// none. Any exception, encoding and routing failures included, becomes OnError(508) and is
        /// not rethrown.
        /// </summary>
        void SendPacket(Packet packet)
        {
            try
            {
                SendBuffer2.Reset();
                packet.WriteBody(SendBuffer2, Tls);
                PacketSpaces.OnPacketSent(packet);
                if (GetLogLevel() >= 2)
                {
                    LogVerbose("==>" + packet.ToString());
                }
                if (Transport != null)
                {
                    Byte[] datagram = SendBuffer2.Q();
                    Transport.RouteDatagram(datagram, this.Xj(), XR());
                }
                else
                {
                    // On the direct path, error 135 from R clears AcceptingPackets, and the retry
                    // first calls WaitRemaining until OnReset sets it true again. Other
                    // CertificateExceptions are rethrown into the outer catch.
                    while (true)
                    {
                        try
                        {
                            while (!AcceptingPackets)
                            {
                                WaitRemaining();
                            }
                            R(SendBuffer2.g(), 0, ((BinaryReader)SendBuffer2).C());
                            break;
                        }
                        catch (CertificateException ex)
                        {
                            if (ex.e() == 135)
                            {
                                AcceptingPackets = false;
                            }
                            else
                            {
                                throw;
                            }
                        }
                    }
                }
                // When PreviousPacketSent is positive and the packet elicits an ACK,
                // LastPacketReceived moves to Clock.F() and PreviousPacketSent becomes 0. Only the
                // first such send after a receive moves the idle reference.
                if (PreviousPacketSent > 0 && packet.HasAckElicitingFrame())
                {
                    LastPacketReceived = Clock.F();
                    PreviousPacketSent = 0L;
                }
            }
            catch (System.Exception)
            {
                OnError(508, "Failed to send packet.");
            }
        }
        /// <summary>
        /// Returns the index of the first packet of the space's type, or -1 when the list is empty
        /// or has no match. A space other than 0, 1 or 2 stops at index 0.
        /// </summary>
        int FindPacketIndex(ObjectList packets, int space)
        {
            int index;
            if (!(packets != null && packets.Count != 0))
            {
                return -1;
            }
            for (index = 0; index < packets.Count; index++)
            {
                Packet packet = (Packet)packets[index];
                if (space == 0)
                {
                    if (packet is InitialPacket)
                    {
                        break;
                    }
                }
                else
                if (space == 1)
                {
                    if (packet is HandshakePacket)
                    {
                        break;
                    }
                }
                else
                if (space == 2)
                {
                    if (packet is OneRttPacket)
                    {
                        break;
                    }
                }
                else
                {
                    break;
                }
            }
            return index >= packets.Count ? -1 : index;
        }
        /// <summary>
        /// Single-frame Initial packets are padded to 1200 minus the frame's length. Example: a
        /// 20-byte ACK gets 1180 of padding.
        /// </summary>
        InitialPacket BuildInitialPacket(Frame frame)
        {
            ObjectList frames = new ObjectList();
            frames.Add(frame);
            frames.Add(new PaddingFrame(1200 - frame.GetEncodedLength()));
            InitialPacket packet = BuildInitialPacket(frames);
            return packet;
        }
        /// <summary>
        /// Initial numbers come from PacketSpaces.LastSentTime, Handshake numbers from LastAckTime
        /// and 1-RTT numbers from LargestAckedTotal. Each counter increments when a packet is
        /// built, so every built packet uses a number. Every Initial carries ConnectionTag, which
        /// stays empty until a RETRY supplies a token.
        /// </summary>
        InitialPacket BuildInitialPacket(ObjectList frames)
        {
            InitialPacket packet = new InitialPacket();
            packet.SetVersion(Version2);
            packet.SetSourceId(ConnectionIds.GetLocalSecret());
            packet.SetDestinationId(ConnectionIds.GetRemoteSecret());
            packet.SetPacketNumber(PacketSpaces.LastSentTime++);
            packet.SetPayload(ConnectionTag);
            for (int i = 0; i < frames.Count; i++)
            {
                packet.AddFrame((Frame)frames[i]);
            }
            return packet;
        }
        /// <summary>
        /// Single-frame Handshake packets get no padding, unlike the Initial variant.
        /// </summary>
        HandshakePacket BuildHandshakePacket(Frame frame)
        {
            ObjectList frames = new ObjectList();
            frames.Add(frame);
            HandshakePacket packet = BuildHandshakePacket(frames);
            return packet;
        }
        HandshakePacket BuildHandshakePacket(ObjectList frames)
        {
            HandshakePacket packet = new HandshakePacket();
            packet.SetVersion(Version2);
            packet.SetSourceId(ConnectionIds.GetLocalSecret());
            packet.SetDestinationId(ConnectionIds.GetRemoteSecret());
            packet.SetPacketNumber(PacketSpaces.LastAckTime++);
            packet.SetSourceId(ConnectionIds.GetLocalSecret());
            packet.SetDestinationId(ConnectionIds.GetRemoteSecret());
            for (int i = 0; i < frames.Count; i++)
            {
                packet.AddFrame((Frame)frames[i]);
            }
            return packet;
        }
        OneRttPacket BuildOneRttPacket(Frame frame)
        {
            ObjectList frames = new ObjectList();
            frames.Add(frame);
            OneRttPacket packet = BuildOneRttPacket(frames);
            return packet;
        }
        /// <summary>
        /// Any due 1-RTT ACK is appended to the caller's list, so the list passed in is changed.
        /// </summary>
        OneRttPacket BuildOneRttPacket(ObjectList frames)
        {
            AckFrame ack = CryptoSender.GenerateAck(2, true);
            if (ack != null)
            {
                frames.Add(ack);
            }
            OneRttPacket packet = new OneRttPacket();
            packet.SetPayload(ConnectionIds.GetRemoteSecret());
            packet.SetPacketNumber(PacketSpaces.LargestAckedTotal++);
            packet.SetPayload(ConnectionIds.GetRemoteSecret());
            for (int i = 0; i < frames.Count; i++)
            {
                packet.AddFrame((Frame)frames[i]);
            }
            return packet;
        }
        /// <summary>
        /// With IsServer() true, sending waits until keys are available or an ACK has arrived in a
        /// type-1 packet. Otherwise sending is always allowed.
        /// </summary>
        public Boolean IsReadyToSend()
        {
            Boolean ready;
            if (IsServer())
            {
                ready = KeysAvailable || HandshakeSeenFlag;
            }
            else
            {
                ready = true;
            }
            return ready;
        }
        public Boolean GetKeysAvailable()
        {
            Boolean available;
            available = KeysAvailable;
            return available;
        }
        public Boolean IsAcceptingPackets()
        {
            Boolean accepting;
            accepting = AcceptingPackets;
            return accepting;
        }
        public TlsHandshakeSession GetTlsSession()
        {
            TlsHandshakeSession session;
            session = Tls;
            return session;
        }
        public RttStats GetRttCalculator()
        {
            RttStats rtt;
            rtt = RecoveryTimer;
            return rtt;
        }
        public ConnectionWindow GetDataFlow()
        {
            ConnectionWindow flow;
            flow = StreamFlow;
            return flow;
        }
        public TransportParameters GetPeerParams()
        {
            TransportParameters peer;
            peer = PeerParams;
            return peer;
        }
        /// <summary>
        /// Returns 0 while the direct write path is blocked. Otherwise it returns the smaller of
        /// the congestion window and the connection send window. Example: 12000 and 5000 give 5000.
        /// </summary>
        public long GetAvailableSendWindow()
        {
            long window;
            if (!(IsAcceptingPackets()))
            {
                window = 0L;
            }
            else
            {
                window = System.Math.Min(ConnectionFlow.GetAvailableCongestionWindow(), StreamFlow.GetAvailableWindow());
            }
            return window;
        }
        /// <summary>
        /// Passes the packet's size to ConnectionFlow.OnPacketSent.
        /// </summary>
        public void AcknowledgeSentPacket(SentPacket sentPacket)
        {
            ConnectionFlow.OnPacketSent(sentPacket.PacketSize);
        }
        /// <summary>
        /// The congestion controller sees the whole batch first. Then, for 1-RTT packets only, each
        /// STREAM frame is confirmed to its stream, or logged if the stream is gone. Each ACK frame
        /// goes to CryptoSender.OnAckSent with the packet type.
        /// </summary>
        public void HandleAckFrames(ObjectList ackedPackets)
        {
            ConnectionFlow.OnPacketsAcked(ackedPackets);
            for (int i = 0; i < ackedPackets.Count; i++)
            {
                SentPacket sentPacket = (SentPacket)ackedPackets[i];
                Packet packet = sentPacket.GetPacket();
                if ((packet is OneRttPacket))
                {
                    ObjectList frames;
                    frames = packet.GetFrames();
                    for (int j = 0; j < frames.Count; j++)
                    {
                        Frame frame;
                        frame = (Frame)frames[j];
                        if (frame is StreamFrame)
                        {
                            StreamFrame streamFrame;
                            streamFrame = (StreamFrame)frame;
                            QuicStream stream;
                            stream = Streams.GetStream(streamFrame.StreamId);
                            if (stream != null)
                            {
                                stream.OnFrameAcked(streamFrame);
                            }
                            else
                            {
                                LogVerbose("Discard Ack Frames: " + streamFrame.ToString());
                            }
                        }
                        else
                        if (frame is AckFrame)
                        {
                            CryptoSender.OnAckSent(packet.GetPacketType(), (AckFrame)frame);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Lost Initial and Handshake packets get new numbers from their space counters and are
        /// requeued whole. In lost 1-RTT packets, STREAM frames go back to their stream, which is
        /// rescheduled. Every other frame, ACK and PING included, returns to PendingFrames.
        /// Example: a lost Initial numbered 3 is resent with the next LastSentTime value.
        /// </summary>
        public void HandleLostPackets(ObjectList lostPackets)
        {
            ConnectionFlow.OnPacketsLost(lostPackets);
            for (int i = 0; i < lostPackets.Count; i++)
            {
                SentPacket sentPacket = (SentPacket)lostPackets[i];
                Packet packet = sentPacket.GetPacket();
                long oldPacketNumber = packet.GetPacketNumber();
                if (packet is InitialPacket)
                {
                    packet.SetPacketNumber(PacketSpaces.LastSentTime++);
                    OutgoingPackets.Add(packet);
                    LogVerbose("Retransmit packet: OldPkNum(" + oldPacketNumber + "), NewPkNum(" + packet.GetPacketNumber() + ")");
                }
                else
                if (packet is HandshakePacket)
                {
                    packet.SetPacketNumber(PacketSpaces.LastAckTime++);
                    OutgoingPackets.Add(packet);
                    LogVerbose("Retransmit packet: OldPkNum(" + oldPacketNumber + "), NewPkNum(" + packet.GetPacketNumber() + ")");
                }
                else
                if (packet is OneRttPacket)
                {
                    ObjectList frames;
                    frames = packet.GetFrames();
                    for (int j = 0; j < frames.Count; j++)
                    {
                        Frame frame;
                        frame = (Frame)frames[j];
                        if (frame is StreamFrame)
                        {
                            StreamFrame streamFrame;
                            streamFrame = (StreamFrame)frame;
                            QuicStream stream;
                            stream = Streams.GetStream(streamFrame.StreamId);
                            if (stream != null)
                            {
                                stream.RequeueFrame(streamFrame);
                                ScheduleStream(stream);
                            }
                            else
                            {
                                LogVerbose("Discard lost frame: " + streamFrame.ToString());
                            }
                        }
                        else
                        {
                            PendingFrames.Add(frame);
                        }
                    }
                }
                else
                {
                    ReportError(-1, "Unhandled loss packet for: " + packet.GetFirstByte());
                }
            }
        }
        /// <summary>
        /// Maps spaces 0, 1 and 2 to SendPhase 1, 2 and 3 for the next sender pass. An unforced
        /// request for space 2 is reported and leaves SendPhase unchanged. Other space values are
        /// ignored.
        /// </summary>
        public void SetSendPhase(int space, Boolean force)
        {
            Boolean lockTaken;
            Object syncRoot = null;
            lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(syncRoot = SyncRoot, ref lockTaken);
                if (!(force) && space == 2)
                {
                    ReportError(-1, "Error: Required to sending APP ack eliciting packet when it's not PTO timeout");
                    return;
                }
                switch (space)
                {
                    case 0:
                        SendPhase = 1;
                        break;
                    case 1:
                        SendPhase = 2;
                        break;
                    case 2:
                        SendPhase = 3;
                        break;
                }
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(syncRoot);
                }
            }
        }
        public void OnIdle()
        {
        }
        /// <summary>
        /// Drops a packet number space: the loss detector returns that space's packets, which go to
        /// the congestion controller, and queued packets of the same type are removed. The scan
        /// runs backwards so RemoveAt does not skip entries. Spaces 0 and 1 also set the flags that
        /// make HandlePacket drop later Initial or Handshake packets.
        /// </summary>
        public void DiscardKeys(int space)
        {
            ObjectList discarded;
            int index;
            discarded = PacketSpaces.DiscardSpace(space);
            ConnectionFlow.OnPacketsDiscarded(discarded);
            index = OutgoingPackets.Count - 1;
            while (index >= 0)
            {
                Packet packet;
                packet = (Packet)OutgoingPackets[index];
                if (packet.GetPacketType() == space)
                {
                    OutgoingPackets.RemoveAt(index);
                }
                index--;
            }
            if (space == 0)
            {
                InitialKeysDiscarded = true;
                LogVerbose("Discard Initial Key");
            }
            else
            if (space == 1)
            {
                HandshakeKeysDiscarded = true;
                LogVerbose("Discard Handshake Key");
            }
        }
        public Boolean IsClosing()
        {
            Boolean closing = false;
            return closing;
        }
        /// <summary>
        /// Queues MAX_DATA from the connection window, or MAX_STREAM_DATA for streamId. The
        /// stream's flow controller is used directly, so streamId must name an existing stream.
        /// </summary>
        public void SendFlowControlUpdate(Boolean forStream, long streamId)
        {
            if (!forStream)
            {
                QueueFrame(new MaxDataFrame(StreamFlow.GetReceiveWindowUpdate()));
            }
            else
            {
                QuicStream stream;
                stream = Streams.GetStream(streamId);
                QueueFrame(new MaxStreamDataFrame(streamId, stream.GetFlowController().GetReceiveWindowUpdate()));
            }
        }
        /// <summary>
        /// Reads the peer's parameters from the TLS session and applies them to the send window,
        /// idle timeout and stream limits. The idle timeout is the smaller non-zero value of the
        /// two sides, or 0 when both are 0. Examples: peer 30000 with local 0 gives 30000, and peer
        /// 30000 with local 10000 gives 10000.
        /// </summary>
        public void ApplyPeerTransportParams()
        {
            PeerParams = Tls.GetLocalTransportParameters();
            LogVerbose("Transport Parameter (Peer): " + PeerParams.ToString());
            StreamFlow.UpdateSendWindow(PeerParams.InitialMaxData);
            if (!(PeerParams.MaxIdleTimeout == 0 && LocalParams.MaxIdleTimeout == 0))
            {
                EffectiveIdleTimeout = PeerParams.MaxIdleTimeout == 0 ? LocalParams.MaxIdleTimeout : LocalParams.MaxIdleTimeout == 0 ? PeerParams.MaxIdleTimeout : (PeerParams.MaxIdleTimeout < LocalParams.MaxIdleTimeout ? PeerParams.MaxIdleTimeout : LocalParams.MaxIdleTimeout);
            }
            else
            {
                EffectiveIdleTimeout = 0;
            }
            // Local stream limits come from LocalParams and peer limits from PeerParams.
            Streams.SetBidiStreamLimit((long)LocalParams.InitialMaxStreamsBidi);
            Streams.SetUniStreamLimit(LocalParams.InitialMaxStreamsUni);
            Streams.SetPeerStreamLimit(PeerParams.InitialMaxStreamsBidi);
            Streams.SetPeerUniStreamLimit(PeerParams.InitialMaxStreamsUni);
        }
        /// <summary>
        /// Queued 1-RTT datagrams are replayed first. With IsServer() false, keys are then marked
        /// available here; with IsServer() true that waits for HANDSHAKE_DONE.
        /// </summary>
        public void OnHandshakeConfirmed()
        {
            ProcessPendingPackets(2);
            if (!(IsServer()))
            {
                SetKeysAvailable();
            }
        }
        /// <summary>
        /// Once keys are available the crypto reassemblers are emptied and the Handshake space is
        /// discarded. ProcessDatagram also stops queueing packets from then on.
        /// </summary>
        public void SetKeysAvailable()
        {
            KeysAvailable = true;
            InitialCryptoBuffer.Reset();
            HandshakeCryptoBuffer.Reset();
            DiscardKeys(1);
        }
        public void QueueFrame(Frame frame)
        {
            PendingFrames.Add(frame);
        }
        /// <summary>
        /// Replays queued datagrams for level 1 (Handshake) or level 2 (1-RTT) through
        /// ProcessDatagram. Failures are reported per packet and the loop continues. The list is
        /// cleared afterwards, so a failed packet is not retried.
        /// </summary>
        public void ProcessPendingPackets(int level)
        {
            int index;
            if (level == 1)
            {
                LogDebug("Handshake key is available");
                if (PendingHandshakePackets.Count > 0)
                {
                    LogDebug("Pending Handshake packets count: " + PendingHandshakePackets.Count + ", try to decrypt them");
                    for (index = 0; index < PendingHandshakePackets.Count; index++)
                    {
                        try
                        {
                            ProcessDatagram((Byte[])PendingHandshakePackets[index], Xf(), XB());
                            ThrowPendingErrors();
                        }
                        catch (System.Exception ex)
                        {
                            System.Exception error = ex;
                            ReportError(CertificateException.F(error), "Failed to parse the queued handshake packet: " + CertificateException.T(error));
                        }
                    }
                    PendingHandshakePackets.Clear();
                }
            }
            else
            if (level == 2)
            {
                LogDebug("App key is available");
                if (PendingAppPackets.Count > 0)
                {
                    LogDebug("Pending App packets count: " + PendingAppPackets.Count + ", try to decrypt them");
                    for (index = 0; index < PendingAppPackets.Count; index++)
                    {
                        try
                        {
                            ProcessDatagram((Byte[])PendingAppPackets[index], Xf(), XB());
                            ThrowPendingErrors();
                        }
                        catch (System.Exception ex)
                        {
                            System.Exception error = ex;
                            ReportError(CertificateException.F(error), "Failed to parse the queued App packet: " + CertificateException.T(error));
                        }
                    }
                    PendingAppPackets.Clear();
                }
            }
        }
        /// <summary>
        /// ActiveStreamMap guards PendingStreams, so a stream is queued at most once until
        /// BuildAppPacket or a STOP_SENDING frame removes its map entry.
        /// </summary>
        void ScheduleStream(QuicStream stream)
        {
            if (SystemUtils.SyncGet(ActiveStreamMap, stream.GetStreamId()) == null)
            {
                SystemUtils.SyncSet(ActiveStreamMap, stream.GetStreamId(), stream.GetStreamId());
                PendingStreams.Add(stream);
            }
        }
        /// <summary>
        /// Resets all per-attempt state. The TLS session object is kept and reset, while the id
        /// state, stream manager, loss detector, ACK manager, RTT stats, congestion controller and
        /// connection window are replaced. References obtained earlier through the getters
        /// therefore point at the old objects. Queued datagrams and both crypto buffers are cleared
        /// too.
        /// </summary>
        void InitializeState()
        {
            if (Tls == null)
            {
                Tls = new TlsHandshakeSession(this);
            }
            else
            {
                Tls.ResetState();
            }
            PeerParams = null;
            ConnectionIds = new KeyRotationState();
            Streams = new StreamManager(this);
            PacketSpaces = new LossDetectionManager(this);
            CryptoSender = new AckManager(this);
            RecoveryTimer = new RttStats();
            ConnectionFlow = new CongestionController(this);
            // StreamFlow receives the per-stream and connection base windows, 524288 and 15728640
            // by default.
            StreamFlow = new ConnectionWindow(this, InitialStreamWindow, InitialConnectionWindow);
            SendPhase = 0;
            KeysAvailable = false;
            HandshakeSeenFlag = false;
            ActiveStreamMap = new System.Collections.Hashtable();
            PendingStreams = new ObjectList();
            PendingFrames = new ObjectList();
            OutgoingPackets = new ObjectList();
            InitialKeysDiscarded = false;
            HandshakeKeysDiscarded = false;
            EffectiveIdleTimeout = -1L;
            PreviousPacketSent = -1L;
            LastPacketReceived = -1L;
            ConnectionTag = SessionBase.EmptyBytes;

            InitialCryptoBuffer.Reset();
            HandshakeCryptoBuffer.Reset();
            PendingHandshakePackets.Clear();
            PendingAppPackets.Clear();
        }
        /// <summary>
        /// The callback hooks from here down are empty, except OnReset. Subclasses override them to
        /// observe connection, stream, log and error events.
        /// </summary>
        public virtual void OnConnectionClosed(int code, String description)
        {
        }
        public virtual void OnLog(String message, int level, String category)
        {
        }
        public virtual void OnDisconnected(int code, String description)
        {
        }
        public override void OnError(int code, String message)
        {
        }
        /// <summary>
        /// Sets AcceptingPackets back to true, which ends the wait loop in SendPacket's direct path
        /// and lets GetAvailableSendWindow return the window minimum again.
        /// </summary>
        public override void OnReset()
        {
            AcceptingPackets = true;
        }
        public virtual void OnLogMessage(int level, String message, String category)
        {
        }
        public virtual void OnStreamOpened(long streamId)
        {
        }
        public virtual void OnStreamCreated(long streamId)
        {
        }
        public virtual void OnStreamDataReceived(long streamId, Byte[] data, int offset, int length)
        {
        }
        public virtual void OnStreamClosed(long streamId)
        {
        }
        public virtual void OnStatusChanged(String status)
        {
        }
        public virtual void OnDatagramReceived(Byte[] data, String first, String second, String third, Boolean[] flags)
        {
        }
        public virtual void OnSecureDataReceived(String name, Byte[] data, String first, String second, String third, Boolean[] flags)
        {
        }
        public virtual void OnTicketReceived(String first, String second)
        {
        }
        public virtual void OnCertificateRequest(String first, String second, String third, int[] values, String[] names, String[] issuers, String[] subjects)
        {
        }
    }
}
