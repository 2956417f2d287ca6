/*
 * Runs the client side of a QUIC connection. It builds and parses Initial, Handshake and 1-RTT
 * packets, drives the TLS handshake, and carries stream data under congestion and flow control;
 * when a dispatcher is supplied, outgoing packets are handed to it instead. Public calls such as
 * Connect, SendStreamData and CloseStream store their arguments in fields and enter RunAction
 * under the lock on P. A background sender thread then repeatedly queues ACK and blocked frames,
 * checks the loss timer and sends at most one packet per round. Received datagrams go through
 * ForwardData to HandlePacket, which updates state, streams and lossDetector and may park packets
 * whose keys are not yet ready. Lost and acknowledged packets come back through HandleLostPackets
 * and HandleAckedPackets, and InitializeState must run before each new attempt because it rebuilds
 * every per-connection component.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Threading;

namespace DataProvider
{
    internal partial class QuicConnection2 : RequestResolver
    {
        /// <summary>
        /// Every field gets a start value here, although InitializeState at the end rebuilds most
        /// of them again. The configuration values set here (windows, log flags, timeouts,
        /// localSettings) are the ones InitializeState leaves alone, so they persist across
        /// reconnects. A null dispatcher makes IsClient true, which decides both whether
        /// ForwardData processes input and where SendPacket delivers bytes.
        /// </summary>
        public QuicConnection2(object owner, object configuration, QuicConnectionDispatcher dispatcher) : base(owner, configuration)
        {
            context = null;
            // The version written into every long-header packet by CreateInitialPacket and
            // CreateHandshakePacket.
            version = 1L;
            debugLogging = false;
            tls = null;
            // localSettings is never replaced by InitializeState, so values written through
            // HandleRequest, such as IdleTimeout, survive ResetState and later Connect calls.
            localSettings = new TransportParameters();
            peerSettings = null;
            connectionIds = new ConnectionIdTracker();
            streams = null;
            lossDetector = null;
            ackTracker = null;
            congestionState = new RttEstimator();
            sendQueue = null;
            flowController = null;
            closeRequested = false;
            state = 0;
            senderThread = null;
            // 0 means a normal send round in SenderLoop; 1 to 3 are one-shot forced sends for
            // Initial, Handshake and application space, set by ScheduleSend.
            pendingSendAction = 0;
            // Cleared in SendPacket when a send is refused with code 135 and set again only by
            // NotifyComplete; while it is false, SendPacket keeps calling fy before retrying.
            sendAllowed = true;
            handshakeDone = false;
            peerAcknowledgedInitial = false;
            // streamsInFlight holds the ids of the streams currently queued in streamsToSend, so
            // ScheduleStream can tell whether a stream is already waiting.
            streamsInFlight = new Hashtable();
            streamsToSend = new ItemList();
            framesToSend = new ItemList();
            // Holds finished Initial and Handshake packets for the sender thread;
            // SendHandshakeSpace removes and sends them one at a time, and DiscardKeys drops those
            // of a discarded space.
            packetsToResend = new ItemList();
            initialKeyDiscarded = false;
            handshakeKeyDiscarded = false;
            // -1 marks these as unset. CheckIdleTimeout and the keep-alive in SenderLoop act only
            // once both idleTimeout and lastReceiveTicks are positive, which first happens after
            // ApplyPeerTransportParameters has run and a packet has been received.
            idleTimeout = -1L;
            lastSendTicks = -1L;
            lastReceiveTicks = -1L;
            initialDestinationId = ByteConstants.DefaultKey;
            // 524288 bytes is 512 KiB and 15728640 is 15 MiB; InitializeState passes these two to
            // ConnectionFlowController. The initial stream and connection windows below are only
            // reported by their getters in this class.
            baseStreamWindow = 524288L;
            maxFlowWindow = 15728640L;
            initialStreamWindow = 524288L;
            initialConnectionWindow = 6291456L;
            keepAliveEnabled = false;
            logCongestionControl = true;
            logFlowControl = true;
            logRtt = true;
            logLossDetection = true;
            logReceivedPackets = true;
            // Read by OpenStream to choose the direction of new streams; ResetState sets it back
            // to true.
            useBidirectionalStream = true;
            connectionTimeoutSeconds = 0;
            // Close caps its drain wait at this many seconds; a negative value removes the cap.
            maxCloseDelaySeconds = 3;
            // One 1500-byte buffer is shared by every SendPacket call and reset before each
            // packet, so packets must be serialised and sent one at a time.
            packetBuffer = new PacketBuffer3(new byte[1500]);
            initialCryptoStream = new CryptoStream();
            handshakeCryptoStream = new CryptoStream();
            // These lists hold raw datagrams that arrived before their decryption keys existed;
            // ProcessQueuedPackets replays and clears them.
            queuedHandshakePackets = new ItemList();
            queuedAppPackets = new ItemList();
            // These five fields carry the arguments of QueueStreamWrite and CloseStream into
            // RunAction, which reads them instead of taking parameters, so each must be filled
            // right before its RunAction call.
            streamId = 0L;
            streamPayload = null;
            payloadOffset = 0;
            payloadLength = 0;
            payloadFin = false;
            sendingDirect = false;
            errorCode = 0L;
            // context is set to the dispatcher after the null above; IsClient tests exactly this
            // field.
            context = dispatcher;
            // InitializeState creates the TLS object, because tls is still null here, and replaces
            // the components left null or created above.
            InitializeState();
        }

        public ItemList GetOutgoingFrames()
        {
            // Returns the stream manager's full stream list; streams exists only after
            // InitializeState.
            return streams.GetAllStreams();
        }

        public bool IsEstablished()
        {
            // State 4 is set only when a client receives HANDSHAKE_DONE. The states that precede
            // it (1, 2, 3) and the closing states 5 and 7 all count as not established.
            return state == 4;
        }

        public void SetHostName(string hostName)
        {
            // The TLS object exists from construction on, so the server name can be set before
            // Connect.
            tls.SetServerName(hostName);
        }

        public int GetStreamLimit()
        {
            return localSettings.AckDelayExponent;
        }

        public long GetInitialStreamWindow()
        {
            return initialStreamWindow;
        }

        public long GetInitialConnectionWindow()
        {
            return initialConnectionWindow;
        }

        public override void ResetState()
        {
            // Only these three options are restored before the connection state is rebuilt;
            // KeepAlive, the log flags and localSettings keep their current values.
            connectionTimeoutSeconds = 0;
            useBidirectionalStream = true;
            maxCloseDelaySeconds = 3;
            InitializeState();
        }

        public void DisconnectIfConnected()
        {
            // A connection that is still handshaking or already closed is left alone; only state 4
            // triggers the disconnect action.
            if (IsEstablished())
            {
                RunAction(1);
            }
        }

        public long OpenStream()
        {
            // The direction follows the UseBidirectionalStream option. A null stream means the
            // manager refused to open another one, which is reported as error 202.
            QuicStream stream = streams.OpenStream(useBidirectionalStream, IsClient());
            if (stream == null)
            {
                throw new ArchiveException(202, "The number of streams created exceeded the maximum allowed value");
            }
            return stream.GetId();
        }

        public long OpenUnidirectionalStream()
        {
            // Same as OpenStream, but always unidirectional, whatever the option says.
            QuicStream stream = streams.OpenStream(false, IsClient());
            if (stream == null)
            {
                throw new ArchiveException(202, "The number of streams created exceeded the maximum allowed value");
            }
            return stream.GetId();
        }

        public void SendStreamData(long id, byte[] data, int offset, int length)
        {
            // Null or empty buffers are ignored, so this path never sends a FIN; it always passes
            // fin as false.
            if (data != null && data.Length != 0)
            {
                QueueStreamWrite(id, data, offset, length, false);
            }
        }

        public void QueueStreamWrite(long id, byte[] data, int offset, int length, bool fin)
        {
            // The lock on P keeps another writer from overwriting the argument fields before
            // RunAction reads them. RunAction takes the same lock again, which a Monitor lock
            // allows on the thread that already owns it.
            lock (P)
            {
                streamId = id;
                streamPayload = data;
                payloadOffset = offset;
                payloadLength = length;
                payloadFin = fin;
                RunAction(2);
            }
        }

        public void SendStreamDataDirect(long id, byte[] data, int offset, int length, bool fin)
        {
            // The flag makes RunAction choose WriteNonBlocking even when fw() is positive; finally
            // clears it even if the write throws.
            sendingDirect = true;
            try
            {
                QueueStreamWrite(id, data, offset, length, fin);
            }
            finally
            {
                sendingDirect = false;
            }
        }

        public void CloseStream(long id, long code)
        {
            // The id and error code reach RunAction case 4 through the shared fields.
            streamId = id;
            errorCode = code;
            RunAction(4);
        }

        public void Connect(string host, int port)
        {
            // Calling Connect on an established connection does nothing. mN and mQ receive the
            // target before RunAction(0) starts the handshake, and ForwardData passes each
            // received datagram's address through the same two calls.
            if (!IsEstablished())
            {
                mN(host);
                mQ(port);
                RunAction(0);
            }
        }

        /// <summary>
        /// Throws error 1005 once no packet has arrived for longer than the negotiated idle
        /// timeout. With idleTimeout 30000 and the last packet at time T, the first check after
        /// T+30000 throws. lastReceiveTicks is zeroed first, so the positive test fails on later
        /// checks and the error is raised only once.
        /// </summary>
        internal override void CheckIdleTimeout(int value)
        {
            base.CheckIdleTimeout(value);
            if (idleTimeout > 0L && lastReceiveTicks > 0L && idleTimeout + lastReceiveTicks < IoUtil.UtcNowMillis())
            {
                lastReceiveTicks = 0L;
                throw new ArchiveException(1005, "Idle timeout");
            }
        }

        /// <summary>
        /// For each recognised key, a bare key reads the current value and returns it as text.
        /// Otherwise the value is written and control falls through to the empty string at the end.
        /// Unknown keys go to the base class.
        /// </summary>
        protected internal override string HandleRequest(ConfigEntry entry)
        {
            if (entry.KeyIs("ConnectionTimeout"))
            {
                if (entry.IsBareKey())
                {
                    return string.Concat(connectionTimeoutSeconds);
                }
                connectionTimeoutSeconds = entry.GetInt();
            }
            else if (entry.KeyIs("IdleTimeout"))
            {
                if (entry.IsBareKey())
                {
                    return string.Concat(localSettings.MaxIdleTimeout);
                }
                // The value becomes the local max idle timeout offered to the peer through
                // tls.StartHandshake, and ApplyPeerTransportParameters later combines it with the
                // peer's value.
                localSettings.MaxIdleTimeout = entry.GetInt();
            }
            else if (entry.KeyIs("KeepAlive"))
            {
                if (entry.IsBareKey())
                {
                    return keepAliveEnabled ? "True" : "False";
                }
                keepAliveEnabled = entry.GetBoolean();
            }
            else if (entry.KeyIs("LogCongestionControl"))
            {
                if (entry.IsBareKey())
                {
                    return logCongestionControl ? "True" : "False";
                }
                logCongestionControl = entry.GetBoolean();
            }
            else if (entry.KeyIs("LogFlowControl"))
            {
                if (entry.IsBareKey())
                {
                    return logFlowControl ? "True" : "False";
                }
                logFlowControl = entry.GetBoolean();
            }
            else if (entry.KeyIs("LogRTT"))
            {
                if (entry.IsBareKey())
                {
                    return logRtt ? "True" : "False";
                }
                logRtt = entry.GetBoolean();
            }
            else if (entry.KeyIs("LogLossDetection"))
            {
                if (entry.IsBareKey())
                {
                    return logLossDetection ? "True" : "False";
                }
                logLossDetection = entry.GetBoolean();
            }
            else if (entry.KeyIs("LogReceivedPackets"))
            {
                if (entry.IsBareKey())
                {
                    return logReceivedPackets ? "True" : "False";
                }
                logReceivedPackets = entry.GetBoolean();
            }
            else if (entry.KeyIs("UseBidirectionalStream"))
            {
                if (entry.IsBareKey())
                {
                    return useBidirectionalStream ? "True" : "False";
                }
                useBidirectionalStream = entry.GetBoolean();
            }
            else if (entry.KeyIs("MaxCloseDelay"))
            {
                if (entry.IsBareKey())
                {
                    return string.Concat(maxCloseDelaySeconds);
                }
                maxCloseDelaySeconds = entry.GetInt();
            }
            else if (entry.IsBareKey() && (entry.KeyIs("SSLNegotiatedVersion") || entry.KeyIs("SSLNegotiatedCipher") || entry.KeyIs("SSLNegotiatedCipherEncAlg") || entry.KeyIs("SSLNegotiatedCipherSuite") || entry.KeyIs("SSLNegotiatedKeySize") || entry.KeyIs("SSLNegotiatedKeyExchange") || entry.KeyIs("SSLNegotiatedKeyExchangeSize")))
            {
                Hashtable info = null;
                if (tls != null)
                {
                    info = tls.GetTlsExtensions();
                }
                if (info == null)
                {
                    return "";
                }
                // SSLNegotiatedCipherEncAlg has no entry of its own and reports the
                // SSLNegotiatedCipher value instead.
                if (entry.KeyIs("SSLNegotiatedCipherEncAlg") && info.ContainsKey("SSLNegotiatedCipher"))
                {
                    return (string)SystemUtils.SyncGet(info, "SSLNegotiatedCipher");
                }
                if (!info.ContainsKey(entry.GetKey()))
                {
                    return "";
                }
                return (string)SystemUtils.SyncGet(info, entry.GetKey());
            }
            else
            {
                return base.HandleRequest(entry);
            }
            return "";
        }

        protected internal bool IsClient()
        {
            // No dispatcher means this object acts as the client.
            return context == null;
        }

        /// <summary>
        /// Only the client path parses anything. A datagram may carry several coalesced packets, so
        /// the loop reads until the buffer is empty. Any exception that escapes, including a remote
        /// close thrown while handling a packet, is passed to ct.
        /// </summary>
        public override void ForwardData(byte[] data, string host, int port)
        {
            try
            {
                PacketBuffer3 buffer = new PacketBuffer3(data);
                mN(host);
                mQ(port);
                if (IsClient())
                {
                    while (buffer.RemainingCount() > 0)
                    {
                        // Until the handshake is done, a packet whose keys are missing is not
                        // parsed. The whole received datagram, not only its unread rest, is queued
                        // and the loop ends; ProcessQueuedPackets later replays it once TLS
                        // reports the matching secrets.
                        if (!handshakeDone)
                        {
                            // As the log messages state, a 0xe0 header waits for the client
                            // handshake secrets and a 0x40 header waits for the application
                            // secrets.
                            int packetType = QuicPacket.ReadPacketType(buffer);
                            if (packetType == 0xe0 && !tls.HasClientHandshakeSecrets())
                            {
                                queuedHandshakePackets.Add(StringHelper.q(data));
                                LogDebug("Queueing handshake packet (" + data.Length + "bytes) for later decryption");
                                break;
                            }
                            if (packetType == 0x40 && !tls.HasApplicationSecrets())
                            {
                                queuedAppPackets.Add(StringHelper.q(data));
                                LogDebug("Queueing app packet (" + data.Length + "bytes) for later decryption");
                                break;
                            }
                        }
                        QuicPacket packet = null;
                        try
                        {
                            // A parse failure is reported and drops the rest of this datagram, but
                            // the connection itself stays up.
                            packet = QuicPacket.ReadPacket(buffer, tls);
                        }
                        catch (Exception ex)
                        {
                            ReportError2(ArchiveException.l(ex), "Failed to parse the received packet: " + ArchiveException.A(ex));
                            break;
                        }
                        HandlePacket(packet);
                    }
                }
            }
            catch (Exception ex)
            {
                ct(ex);
            }
        }

        /// <summary>
        /// All user-level operations run here while P is held, so a connect, a write, a stream
        /// close and a disconnect never overlap, and fQ is called before each one. The action codes
        /// are 0 connect, 1 disconnect, 2 write the stored payload, and 4 close the stored stream.
        /// </summary>
        private void RunAction(int action)
        {
            lock (P)
            {
                fQ();
                QuicStream stream;
                switch (action)
                {
                    case 0:
                        if (IsEstablished())
                        {
                            return;
                        }
                        LogInfo("Start to connect to the remote server");
                        // A fresh attempt discards the previous connection's components before the
                        // state moves to 1.
                        InitializeState();
                        // The handshake wait defaults to 60000 ms. ConnectionTimeout takes
                        // precedence, so a setting of 10 gives now + 10000 ms; otherwise a
                        // positive fw() is multiplied by 1000 in the same way.
                        long deadline = IoUtil.UtcNowMillis() + 60000L;
                        if (connectionTimeoutSeconds > 0)
                        {
                            deadline = IoUtil.UtcNowMillis() + connectionTimeoutSeconds * 1000;
                        }
                        else if (fw() > 0)
                        {
                            deadline = IoUtil.UtcNowMillis() + fw() * 1000;
                        }
                        state = 1;
                        // ZP(true) is called and the sender thread started only when bby() returns
                        // false. SendHandshakeFlight merely queues the Initial packet in
                        // packetsToResend, so the sender thread is what transmits it.
                        if (!bby())
                        {
                            ZP(true);
                            StartSenderThread();
                        }
                        SendHandshakeFlight(null);
                        // fy is called until HANDSHAKE_DONE sets state 4 or the deadline passes.
                        // On timeout the sender thread is stopped and ZP(false) called before
                        // error 201 is thrown.
                        while (!IsEstablished() && IoUtil.UtcNowMillis() < deadline)
                        {
                            fy();
                        }
                        if (!IsEstablished())
                        {
                            StopSenderThread();
                            ZP(false);
                            throw new ArchiveException(201, "Connection timeout");
                        }
                        LogInfo("Connected to the remote server successfully");
                        break;
                    case 2:
                        // A write needs an established connection (error 1006) and a stream id the
                        // manager knows (error 202).
                        if (!IsEstablished())
                        {
                            throw new ArchiveException(1006, "Action impossible while not connected.");
                        }
                        stream = streams.GetStream(streamId);
                        if (stream == null)
                        {
                            throw new ArchiveException(202, "invalid stream id");
                        }
                        // With a positive fw() and no direct send, the write returns only after
                        // the peer has acknowledged everything. Otherwise the data is handed to
                        // the stream, scheduled, and the call returns at once.
                        if (!sendingDirect && fw() > 0)
                        {
                            WriteBlocking(stream, streamPayload, payloadOffset, payloadLength, payloadFin);
                        }
                        else
                        {
                            WriteNonBlocking(stream, streamPayload, payloadOffset, payloadLength, payloadFin);
                        }
                        break;
                    case 4:
                        LogInfo("Close stream: " + streamId + ", Error: " + errorCode);
                        stream = streams.GetStream(streamId);
                        if (stream == null)
                        {
                            throw new ArchiveException(202, "invalid stream id");
                        }
                        // A stream that has written data is reset with the error code and
                        // scheduled so the reset goes out; the loop then calls fy until the stream
                        // has left the manager, for example through BuildAppPacket. The
                        // RemoveStream below runs in both cases, so a stream that never wrote is
                        // simply dropped.
                        if (stream.HasWritten())
                        {
                            stream.AbortWriting(errorCode);
                            ScheduleStream(stream);
                            while (streams.GetStream(stream.GetId()) != null)
                            {
                                fy();
                            }
                        }
                        streams.RemoveStream(stream.GetId());
                        break;
                    case 1:
                        LogInfo("Start to disconnect from the remote server");
                        // A local disconnect sends a CONNECTION_CLOSE and drains through Close
                        // before returning.
                        ConnectionCloseFrame closeFrame = new ConnectionCloseFrame(29, 0L, "", 0);
                        Close(true, closeFrame);
                        LogInfo("Disconnect from the remote server successfully");
                        break;
                }
            }
        }

        /// <summary>
        /// Loops until the payload has been handed to the stream and nothing remains
        /// unacknowledged. The write branch runs while bytes remain and IsWriteOpen returns false.
        /// Each pass schedules the stream, offers the rest, and advances by GetLastWriteCount, so
        /// 3000 bytes accepted as 1200 and then 1800 take two passes. An ArchiveException with code
        /// 135 is absorbed and fy called until CanSendData; other codes propagate. Afterwards fy
        /// runs while HasUnacked is true.
        /// </summary>
        private void WriteBlocking(QuicStream stream, byte[] data, int offset, int length, bool fin)
        {
            int written = 0;
            while (true)
            {
                if (written < length && !stream.IsWriteOpen())
                {
                    try
                    {
                        ScheduleStream(stream);
                        stream.Receive(data, offset + written, length - written, fin);
                    }
                    catch (ArchiveException ex)
                    {
                        if (ex.U() != 135)
                        {
                            throw;
                        }
                        while (!stream.CanSendData())
                        {
                            fy();
                        }
                    }
                    written += stream.GetLastWriteCount();
                }
                else if (stream.HasUnacked())
                {
                    fy();
                }
                else
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Scheduling first puts the stream into streamsToSend, where the sender thread finds the
        /// new bytes on a later round; nothing waits for acknowledgement.
        /// </summary>
        private void WriteNonBlocking(QuicStream stream, byte[] data, int offset, int length, bool fin)
        {
            ScheduleStream(stream);
            stream.Receive(data, offset, length, fin);
        }

        private void OnRetryIntegrityFailure(string message)
        {
        }

        /// <summary>
        /// Shared by a local disconnect and a received CONNECTION_CLOSE. A local close stops the
        /// sender thread, sends the close frame in a 1-RTT packet, sets state 5 and drains. A
        /// remote close on an established connection is rethrown with the peer's error code, and
        /// before establishment it returns quietly. The finally block always clears streams, calls
        /// ZP(false), sets state 7 and raises OnClosing, even after that return or throw.
        /// </summary>
        private void Close(bool local, ConnectionCloseFrame frame)
        {
            try
            {
                bool established = IsEstablished();
                StopSenderThread();
                if (local)
                {
                    SendPacket(CreateAppPacket(frame));
                    state = 5;
                }
                else
                {
                    if (!established)
                    {
                        return;
                    }
                    throw new ArchiveException((int)frame.ErrorCode, frame.DescribeError());
                }
                // The drain lasts three PTO periods, capped by MaxCloseDelay. A 400 ms PTO gives
                // 1200 ms, and a cap of 1 s would cut that to 1000 ms. Peer settings are null
                // before the handshake, so 0 is passed as the ack delay then.
                long wait = 3L * congestionState.GetPtoDuration(GetPeerSettings() == null ? 0 : GetPeerSettings().MaxAckDelay);
                if (maxCloseDelaySeconds >= 0 && wait > maxCloseDelaySeconds * 1000)
                {
                    wait = maxCloseDelaySeconds * 1000;
                }
                long deadline = wait + IoUtil.UtcNowMillis();
                while (IoUtil.UtcNowMillis() < deadline)
                {
                    fy();
                }
            }
            finally
            {
                try
                {
                    // Teardown errors are swallowed so that state 7 and OnClosing are always
                    // reached.
                    streams.ClearStreams();
                }
                catch (Exception)
                {
                }
                try
                {
                    ZP(false);
                }
                catch (Exception)
                {
                }
                state = 7;
                OnClosing((int)frame.ErrorCode, StringHelper.rO(frame.ReasonPhrase));
            }
        }

        /// <summary>
        /// Handles one decrypted packet. First it acts per packet type (drop, Retry, state change),
        /// then per frame by QUIC frame type code, and finally it records the packet with
        /// ackTracker for acknowledgement and refreshes the idle timestamps.
        /// </summary>
        private void HandlePacket(QuicPacket packet)
        {
            if (fR() >= 2)
            {
                LogVerbose("<==" + packet);
            }
            if (packet is InitialPacket)
            {
                // Empty Initial packets, and Initial packets after the Initial key was discarded,
                // return before ackTracker sees them, so they are never acknowledged.
                if (packet.FrameCount() == 0)
                {
                    LogVerbose("Receive Initial packet without any frames, drop it");
                    return;
                }
                if (initialKeyDiscarded)
                {
                    LogVerbose("Receive Initial packet after the InitialKey has been discarded, drop it");
                    return;
                }
                InitialPacket initial = (InitialPacket)packet;
                // Every accepted Initial packet sets the remote connection id to the peer's source
                // id, and later packets use that id as their destination.
                connectionIds.SetRemoteId(initial.GetSourceConnectionId());
            }
            else if (packet is RetryPacket)
            {
                RetryPacket retry = (RetryPacket)packet;
                // A Retry is accepted only in state 1. Accepting one moves the state to 2, so any
                // further Retry is reported and ignored.
                if (state != 1)
                {
                    ReportError2(1002, "Ignore duplicated RETRY packet.");
                    return;
                }
                byte[] destinationId = retry.GetDestinationConnectionId();
                // The value from IsLongHeader is compared with a tag that TLS computes from the
                // current remote id and the Retry's destination id. On a mismatch the connection
                // is left untouched and OnRetryIntegrityFailure is called.
                byte[] integrityTag = retry.IsLongHeader();
                byte[] previousId = connectionIds.GetRemoteId();
                byte[] expectedTag = tls.ComputeRetryIntegrityTag(previousId, destinationId);
                if (!ByteBuffer.ContentEquals(integrityTag, expectedTag))
                {
                    OnRetryIntegrityFailure("Failed to verify RETRY INTEGRITY TAG. Abort the connection.");
                    return;
                }
                // A new SendManager replaces the old one, so sent-packet tracking and the
                // Timestamp, Generation and Epoch counters come from the new object. The Retry's
                // source id becomes both the new remote id and the token that later Initial
                // packets carry, and the Initial flight is then rebuilt.
                lossDetector = new SendManager(this);
                connectionIds.SetRemoteId(((LongHeaderPacket)retry).GetSourceConnectionId());
                initialDestinationId = retry.GetSourceConnectionId();
                state = 2;
                SendHandshakeFlight(null);
                return;
            }
            else if (packet is HandshakePacket)
            {
                if (handshakeKeyDiscarded)
                {
                    LogVerbose("Receive Handshake packet after the HandshakeKey has been discarded, drop it");
                    return;
                }
                // Any accepted Handshake packet moves the state to 3.
                state = 3;
            }
            else if (!(packet is OneRttPacket) && packet is VersionNegotiationPacket)
            {
                ReportError2(0, "Version negotiate is not supported, drop the connect");
                throw new ArchiveException(1999, "Unsupported QUIC version");
            }

            ItemList frames = packet.GetFrames();
            for (int index = 0; index < frames.Count; index++)
            {
                Frame frame = (Frame)frames[index];
                // Codes follow the QUIC frame types. 0 and 1 (PADDING and PING) need no handling
                // beyond the packet being acknowledged.
                switch (frame.GetFrameType())
                {
                    case 0:
                    case 1:
                        break;
                    case 2:
                        // An ACK that arrives in a packet with type code 1 sets
                        // peerAcknowledgedInitial, which lets a client's ShouldSendAck return true
                        // before the handshake ends.
                        if (packet.GetTypeCode() == 1)
                        {
                            peerAcknowledgedInitial = true;
                        }
                        lossDetector.OnAckFrame(packet.GetTypeCode(), (AckFrame)frame, IoUtil.UtcNowMillis());
                        break;
                    case 3:
                        ReportError2(1999, "Receive unsupported frame: ACK_ECN");
                        break;
                    case 4:
                    {
                        ResetStreamFrame reset = (ResetStreamFrame)frame;
                        QuicStream stream = streams.GetStream(reset.StreamId);
                        if (stream == null)
                        {
                            ReportError2(1001, "Received a RESET_STREAM for an unknow stream: " + reset.StreamId);
                        }
                        else
                        {
                            stream.StopSending(reset);
                        }
                        break;
                    }
                    case 5:
                    {
                        StopSendingFrame stop = (StopSendingFrame)frame;
                        // Packets still carrying this stream's data are treated as acknowledged,
                        // which updates the congestion accounting and the stream's acked state,
                        // and then the stream is reset. It is also taken out of streamsInFlight
                        // and streamsToSend, so BuildAppPacket builds no more frames for it.
                        ItemList ackedPackets = lossDetector.CollectAppStreamPackets(stop.StreamId);
                        QuicStream stream = streams.GetStream(stop.StreamId);
                        if (stream == null)
                        {
                            ReportError2(1001, "Received a STOP_SENDING for an unknow stream: " + stop.StreamId);
                        }
                        else
                        {
                            HandleAckedPackets(ackedPackets);
                            stream.ResetStream(stop);
                            streamsInFlight.Remove(stream.GetId());
                            for (int i = 0; i < streamsToSend.Count; i++)
                            {
                                QuicStream pending = (QuicStream)streamsToSend[i];
                                if (pending.GetId() == stream.GetId())
                                {
                                    streamsToSend.RemoveAt(i);
                                    break;
                                }
                            }
                        }
                        break;
                    }
                    case 6:
                    {
                        CryptoFrame crypto = (CryptoFrame)frame;
                        if (packet is InitialPacket || packet is HandshakePacket)
                        {
                            CryptoStream cryptoStream = packet is InitialPacket ? initialCryptoStream : handshakeCryptoStream;
                            // A result of -1 means a duplicate and 1 means out of order, and both
                            // are only logged. Any other result means the bytes returned by s()
                            // are ready to be fed to TLS.
                            int result = cryptoStream.r(crypto.Offset, crypto.Data);
                            if (result == -1)
                            {
                                LogVerbose("Duplicated Crypto frame: " + crypto);
                            }
                            else if (result == 1)
                            {
                                LogVerbose("Out of order Crypto frame: " + crypto);
                            }
                            else
                            {
                                byte[] handshakeData = cryptoStream.s();
                                tls.ProcessHandshakeData(handshakeData);
                                // When the Initial crypto stream's I() equals the length just
                                // handed over, datagrams queued for the Handshake keys are
                                // replayed. Data from a Handshake packet instead triggers reading
                                // the peer's transport parameters.
                                if (packet is InitialPacket && initialCryptoStream.I() == handshakeData.Length)
                                {
                                    ProcessQueuedPackets(1);
                                }
                                if (packet is HandshakePacket)
                                {
                                    ApplyPeerTransportParameters();
                                }
                            }
                        }
                        if (packet is ZeroRttPacket)
                        {
                            ReportError(1001, "Ignore CRYPTO frame in the 0RTT packet.");
                        }
                        break;
                    }
                    case 7:
                        // NEW_TOKEN frames are never stored; a client logs them and a server
                        // reports them.
                        if (IsClient())
                        {
                            LogVerbose("Receive NEW_TOKEN frame, ignore it");
                        }
                        else
                        {
                            ReportError(1001, "Ignore NEW_TOKEN frame sent by the client.");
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
                        // Types 8 to 15 are STREAM frames whose low three bits flag offset, length
                        // and FIN. An unknown id is ignored if the manager lists it as retired;
                        // otherwise the stream is created on demand, and a null result drops the
                        // frame.
                        StreamFrame streamFrame = (StreamFrame)frame;
                        QuicStream stream = streams.GetStream(streamFrame.StreamId);
                        if (stream == null)
                        {
                            if (streams.ContainsRetired(streamFrame.StreamId))
                            {
                                LogVerbose("Recv STREAM frame for an old stream: " + streamFrame.StreamId + ", ignore it");
                                break;
                            }
                            LogVerbose("Open stream: " + streamFrame.StreamId);
                            stream = streams.CreateStream(streamFrame.StreamId);
                            if (stream == null)
                            {
                                LogVerbose("Cannot create the stream for '" + streamFrame.StreamId + "'");
                                break;
                            }
                        }
                        // A frame with no offset or with offset 0 raises OnStreamOpened.
                        if (!streamFrame.HasOffset() || streamFrame.StreamOffset == 0L)
                        {
                            OnStreamOpened(streamFrame.StreamId);
                        }
                        if (streamFrame.Data.Length > 0)
                        {
                            // ReceiveStreamFrame returns bytes only when some can be delivered to
                            // OnStreamData. The flow controller is credited with the frame's full
                            // data length either way.
                            byte[] received = stream.ReceiveStreamFrame(streamFrame);
                            if (received != null)
                            {
                                OnStreamData(streamFrame.StreamId, received, 0, received.Length);
                            }
                            stream.GetFlowController().OnBytesRead(streamFrame.Data.Length);
                        }
                        // A FIN on a stream of type 3 ends it: OnStreamClosed fires and the stream
                        // leaves the manager.
                        if (streamFrame.HasFin() && stream.GetStreamType() == 3)
                        {
                            OnStreamClosed(streamFrame.StreamId);
                            streams.RemoveStream(streamFrame.StreamId);
                        }
                        break;
                    }
                    case 16:
                    {
                        MaxDataFrame maxData = (MaxDataFrame)frame;
                        // MAX_DATA raises the connection-level send window that BuildAppPacket and
                        // GetSendableBytes check.
                        flowController.UpdateSendWindow(maxData.MaximumData);
                        break;
                    }
                    case 17:
                    {
                        MaxStreamDataFrame maxStreamData = (MaxStreamDataFrame)frame;
                        QuicStream stream = streams.GetStream(maxStreamData.StreamId);
                        if (stream == null)
                        {
                            ReportError2(1001, "Received a MAX_STREAM_DATA for an unknow stream: " + maxStreamData.StreamId);
                        }
                        else
                        {
                            stream.GetFlowController().UpdateSendWindow(maxStreamData.MaximumStreamData);
                        }
                        break;
                    }
                    case 18:
                    {
                        MaxStreamsFrame maxStreams = (MaxStreamsFrame)frame;
                        // A MAX_STREAMS frame may only raise the limit: a value of 10 when 12 are
                        // already allowed is logged and ignored. Type 18 applies to bidirectional
                        // streams and 19 to unidirectional ones.
                        if (maxStreams.MaximumStreams > streams.GetBidiOpened())
                        {
                            streams.SetBidiOpened(maxStreams.MaximumStreams);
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
                        if (maxStreams.MaximumStreams > streams.GetUniOpened())
                        {
                            streams.SetUniOpened(maxStreams.MaximumStreams);
                        }
                        else
                        {
                            LogVerbose("Received a MAX_STREAMS frame that does not increase the stream limit, ignore it");
                        }
                        break;
                    }
                    case 20:
                        // DATA_BLOCKED gets a MAX_DATA in reply only when the connection flow
                        // controller says an update is due.
                        if (flowController.ShouldSendWindowUpdate())
                        {
                            SendWindowUpdate(false, -1L);
                        }
                        else
                        {
                            LogVerbose("Received a DATA_BLOCKED frame, but the receive window is large enough, ignore it");
                        }
                        break;
                    case 21:
                    {
                        StreamDataBlockedFrame blocked = (StreamDataBlockedFrame)frame;
                        QuicStream stream = streams.GetStream(blocked.StreamId);
                        if (stream == null)
                        {
                            ReportError2(1001, "Received a STREAM_DATA_BLOCKED for an unknow stream: " + blocked.StreamId);
                        }
                        else if (stream.GetFlowController().s())
                        {
                            SendWindowUpdate(true, blocked.StreamId);
                        }
                        else
                        {
                            LogVerbose("Received a STREAM_DATA_BLOCKED frame for stream: " + blocked.StreamId + ", but the receive window is large enough, ignore it");
                        }
                        break;
                    }
                    case 22:
                        ReportError(1999, "Received STREAMS_BLOCKED frame");
                        break;
                    case 23:
                        ReportError(1999, "Received STREAMS_BLOCKED frame");
                        break;
                    case 24:
                    {
                        NewConnectionIdFrame newId = (NewConnectionIdFrame)frame;
                        // Stores the peer's additional connection id under its sequence number.
                        connectionIds.AddRemoteId(newId.ConnectionId, newId.SequenceNumber);
                        break;
                    }
                    case 25:
                        ReportError2(1999, "Receive unsupported frame: RETIRE_CONN_ID");
                        break;
                    case 26:
                        ReportError2(1999, "Receive unsupported frame: PATH_CHALLENGE");
                        break;
                    case 27:
                        ReportError2(1999, "Receive unsupported frame: PATH_RESPONSE");
                        break;
                    case 28:
                    case 29:
                        // Both CONNECTION_CLOSE variants go to Close as a remote close. When the
                        // connection is established, that throws, and the exception leaves
                        // ForwardData through ct.
                        Close(false, (ConnectionCloseFrame)frame);
                        break;
                    case 30:
                        // Only a client accepts HANDSHAKE_DONE. It discards the Handshake keys
                        // through MarkHandshakeDone, moves to state 4 (which ends RunAction's
                        // connect wait), and raises OnHandshakeCompleted.
                        if (IsClient())
                        {
                            MarkHandshakeDone();
                            state = 4;
                            OnHandshakeCompleted(0, "OK");
                        }
                        else
                        {
                            ReportError(1001, "Ignore HANDSHAKE_DONE frame sent by the client.");
                        }
                        break;
                }
            }
            // The packet is recorded only after all its frames are handled, so a frame that throws
            // keeps the packet out of ackTracker. While an idle timeout is in force, both
            // timestamps restart from now.
            ackTracker.OnPacketReceived(packet);
            if (idleTimeout > 0L)
            {
                lastReceiveTicks = IoUtil.UtcNowMillis();
                lastSendTicks = lastReceiveTicks;
            }
        }

        /// <summary>
        /// Forwards to ReportError and also logs the message at INFO level.
        /// </summary>
        public void ReportError2(int code, string message)
        {
            ReportError(code, message);
            LogInfo("ERROR: " + message);
        }

        /// <summary>
        /// Logging thresholds: fR() of at least 1 logs INFO, 2 adds VERB and 3 adds DEBUG.
        /// </summary>
        public void LogDebug(string message)
        {
            if (fR() >= 3)
            {
                OnLogEntry(3, message, "DEBUG");
            }
        }

        public void LogVerbose(string message)
        {
            if (fR() >= 2)
            {
                OnLogEntry(2, message, "VERB");
            }
        }

        public void LogInfo(string message)
        {
            if (fR() >= 1)
            {
                OnLogEntry(1, message, "INFO");
            }
        }

        /// <summary>
        /// Each per-category diagnostic needs fvm of at least 3 and its category flag, which
        /// HandleRequest can clear.
        /// </summary>
        public bool IsCongestionLogEnabled()
        {
            return fvm >= 3 && logCongestionControl;
        }

        public bool IsFlowControlLogEnabled()
        {
            return fvm >= 3 && logFlowControl;
        }

        public bool IsRttLogEnabled()
        {
            return fvm >= 3 && logRtt;
        }

        public bool IsLossLogEnabled()
        {
            return fvm >= 3 && logLossDetection;
        }

        public bool IsReceivedLogEnabled()
        {
            return fvm >= 3 && logReceivedPackets;
        }

        /// <summary>
        /// RunAction starts the thread while it holds P; the background flag comes from ekp.
        /// </summary>
        private void StartSenderThread()
        {
            senderThread = new Thread(SenderLoop);
            senderThread.IsBackground = ekp;
            senderThread.Name = "QUIC-Sender-Thread";
            senderThread.Start();
        }

        /// <summary>
        /// Setting state 0 makes SenderLoop leave its loop. The method then calls fy under P until
        /// SenderLoop clears senderThread on exit.
        /// </summary>
        private void StopSenderThread()
        {
            state = 0;
            lock (P)
            {
                while (senderThread != null)
                {
                    fy();
                }
            }
        }

        /// <summary>
        /// Each round takes P, queues blocked frames and pending ACKs, fires the loss timer if due,
        /// then sends at most one packet. pendingSendAction 0 tries Initial, then Handshake, then
        /// application data, or before the handshake is done a pending 1-RTT ACK. Values 1 to 3
        /// force a send or probe in one space. The action is cleared every round, so a forced
        /// request acts once.
        /// </summary>
        private void SenderLoop()
        {
            while (state != 0)
            {
                lock (P)
                {
                    QueueBlockedFrames();
                    QueueAckFrames();
                    CheckLossDetectionTimer();
                    bool sent = false;
                    switch (pendingSendAction)
                    {
                        case 0:
                            sent = SendForSpace(0, false);
                            sent = sent || SendForSpace(1, false);
                            if (handshakeDone)
                            {
                                sent = sent || SendForSpace(2, false);
                            }
                            else
                            {
                                sent = sent || SendPendingAck();
                            }
                            break;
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
                    pendingSendAction = 0;
                    // Keep-alive: when nothing was sent and less than a second remains before the
                    // idle timeout, an application send is forced, which probes if no data is
                    // ready. For example, idleTimeout 30000 and the last receive 29500 ms ago
                    // leave 500 ms, so a packet goes out.
                    if (!sent && idleTimeout > 0L && lastReceiveTicks > 0L && keepAliveEnabled)
                    {
                        long remaining = idleTimeout + lastReceiveTicks - IoUtil.UtcNowMillis();
                        if (remaining > 0L && remaining < 1000L)
                        {
                            sent = SendForSpace(2, true);
                        }
                    }
                    // Only an idle round calls SystemUtils.WaitMonitor on P for GetWaitTime
                    // milliseconds. A zero wait skips that call, so before the handshake is done
                    // the loop goes straight into the next round.
                    if (!sent)
                    {
                        int wait = GetWaitTime();
                        if (wait > 0)
                        {
                            SystemUtils.WaitMonitor(P, wait);
                        }
                    }
                }
            }
            LogDebug("Sender thread exited.");
            // Clearing the field is the signal StopSenderThread polls for.
            senderThread = null;
        }

        /// <summary>
        /// Returns 0 before the handshake is done and 20 when ackTracker reports no next ACK time;
        /// otherwise the result is the difference from now, capped at 20.
        /// </summary>
        private int GetWaitTime()
        {
            if (!handshakeDone)
            {
                return 0;
            }
            long nextAckTime = ackTracker.GetNextAckTime();
            if (nextAckTime == 0L)
            {
                return 20;
            }
            return Math.Min(20, (int)(IoUtil.UtcNowMillis() - nextAckTime));
        }

        /// <summary>
        /// Spaces 0 and 1 send a queued or rebuilt handshake packet, and space 2 a freshly built
        /// 1-RTT packet. When nothing was sent and force is set, a PING probe goes out and the call
        /// still returns true, so a forced request always sends exactly one packet.
        /// </summary>
        private bool SendForSpace(int space, bool force)
        {
            bool sent = false;
            if (space == 0 || space == 1)
            {
                sent = SendHandshakeSpace(space, force);
            }
            else if (space == 2)
            {
                sent = SendAppPacket();
            }
            if (sent)
            {
                return true;
            }
            if (!force)
            {
                return false;
            }
            SendProbe(space);
            return true;
        }

        /// <summary>
        /// Takes the most recently queued AckFrame, searching from the end, and sends it in a 1-RTT
        /// packet, to which CreateAppPacket may add a fresh ACK. SenderLoop calls this only before
        /// the handshake is done, in place of SendAppPacket.
        /// </summary>
        private bool SendPendingAck()
        {
            AckFrame ack = null;
            for (int i = framesToSend.Count - 1; i >= 0; i--)
            {
                Frame frame = (Frame)framesToSend[i];
                if (frame is AckFrame)
                {
                    ack = (AckFrame)frame;
                    framesToSend.RemoveAt(i);
                    break;
                }
            }
            if (ack == null)
            {
                return false;
            }
            QuicPacket packet = CreateAppPacket(ack);
            SendPacket(packet);
            return true;
        }

        /// <summary>
        /// Sends the first queued packet of the space's type and removes it first, so each queued
        /// packet is sent once from here. With none queued, a forced call rebuilds the oldest
        /// unacknowledged packet of the space under a new packet number, dropping the last AckFrame
        /// found in it, and sends that. An unforced call, or a space with no sent history, sends
        /// nothing.
        /// </summary>
        private bool SendHandshakeSpace(int space, bool force)
        {
            int index = FindPacketIndex(packetsToResend, space);
            if (index < 0)
            {
                if (!force)
                {
                    return false;
                }
                SentPacketInfo sentPacket = lossDetector.GetFirstSentPacket(space);
                if (sentPacket == null)
                {
                    return false;
                }
                // index is the slot the rebuilt packet is about to take at the end of the list.
                index = packetsToResend.Count;
                ItemList frames = sentPacket.GetPacket().GetFrames();
                for (int i = frames.Count - 1; i >= 0; i--)
                {
                    if (frames[i] is AckFrame)
                    {
                        frames.RemoveAt(i);
                        break;
                    }
                }
                QuicPacket resent;
                if (space != 0)
                {
                    resent = CreateHandshakePacket(frames);
                }
                else
                {
                    resent = CreateInitialPacket(frames);
                }
                if (IsLossLogEnabled())
                {
                    LogDebug("PTO timeout during handshake, resent an unacked packet: " + sentPacket.GetPacket());
                }
                packetsToResend.Add(resent);
            }
            QuicPacket packet = (QuicPacket)packetsToResend[index];
            packetsToResend.RemoveAt(index);
            SendPacket(packet);
            return true;
        }

        private bool SendAppPacket()
        {
            OneRttPacket packet = BuildAppPacket();
            if (packet == null)
            {
                return false;
            }
            SendPacket(packet);
            return true;
        }

        /// <summary>
        /// Fills one 1-RTT packet of at most 1200 bytes, shrunk to the congestion window: 500 bytes
        /// available gives a 500-byte budget, and 0 or less switches to ACK-only mode. Queued
        /// frames are taken newest first until one no longer fits; in ACK-only mode a single
        /// AckFrame is taken. Stream data follows only when the connection flow window is open, and
        /// null is returned when nothing was added.
        /// </summary>
        private OneRttPacket BuildAppPacket()
        {
            int maxSize = 1200;
            int size = 0;
            ItemList frames = new ItemList();
            bool ackOnly = false;
            long available = sendQueue.GetAvailableWindow();
            if (available <= 0L)
            {
                ackOnly = true;
            }
            else if (available < maxSize)
            {
                maxSize = (int)available;
            }
            for (int i = framesToSend.Count - 1; i >= 0; i--)
            {
                Frame frame = (Frame)framesToSend[i];
                if (!ackOnly || frame is AckFrame)
                {
                    int length = frame.GetEncodedLength();
                    if (size + length > maxSize)
                    {
                        break;
                    }
                    frames.Add(frame);
                    size += length;
                    framesToSend.RemoveAt(i);
                    if (ackOnly)
                    {
                        break;
                    }
                }
            }
            // Streams take turns. The first queued stream with an open stream-level window is
            // removed, asked for a frame that fits the remaining room, and re-queued at the end if
            // it still has work. The loop stops when fewer than 128 bytes of room remain (a size
            // of 1100 leaves 100, too little) or when every queued stream is flow-blocked.
            if (flowController.GetSendWindowAvailable() > 0L && !ackOnly && streamsToSend.Count > 0)
            {
                while (streamsToSend.Count > 0)
                {
                    if (128 + size > maxSize)
                    {
                        break;
                    }
                    int position = 0;
                    QuicStream stream = (QuicStream)streamsToSend[position];
                    while (stream.GetFlowController().GetSendWindowAvailable() == 0L)
                    {
                        position++;
                        if (position >= streamsToSend.Count)
                        {
                            break;
                        }
                        stream = (QuicStream)streamsToSend[position];
                    }
                    if (position >= streamsToSend.Count)
                    {
                        break;
                    }
                    streamsToSend.RemoveAt(position);
                    int room = maxSize - size;
                    StreamFrame streamFrame = stream.TakeFrame(room);
                    if (streamFrame != null)
                    {
                        frames.Add(streamFrame);
                        size += streamFrame.GetEncodedLength();
                    }
                    else if (stream.IsWriteOpen())
                    {
                        ItemList pendingFrames = stream.GetPendingFrames();
                        for (int j = 0; j < pendingFrames.Count; j++)
                        {
                            Frame pending = (Frame)pendingFrames[j];
                            frames.Add(pending);
                            size += pending.GetEncodedLength();
                        }
                        OnStreamClosed(stream.GetId());
                        streams.RemoveStream(stream.GetId());
                    }
                    // The stream leaves streamsInFlight, so ScheduleStream may queue it again
                    // later, in two cases: IsWriteOpen is true and no frame was produced, or
                    // IsWriteOpen is false and HasPendingData is false. In every other case it
                    // goes back to the end of streamsToSend.
                    if ((stream.IsWriteOpen() || !stream.HasPendingData()) && (!stream.IsWriteOpen() || streamFrame == null))
                    {
                        streamsInFlight.Remove(stream.GetId());
                    }
                    else
                    {
                        streamsToSend.Add(stream);
                    }
                }
            }
            if (frames.Count == 0)
            {
                return null;
            }
            return CreateAppPacket(frames);
        }

        /// <summary>
        /// The PING makes the probe ack-eliciting. In an Initial probe, PING and 1199 padding bytes
        /// make up 1200 bytes, the same frame total the Initial flight is padded to; the other
        /// spaces add only 3 bytes of padding.
        /// </summary>
        private void SendProbe(int space)
        {
            ItemList frames = new ItemList();
            frames.Add(new PingFrame());
            QuicPacket packet = null;
            switch (space)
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
                    packet = CreateAppPacket(frames);
                    break;
            }
            SendPacket(packet);
        }

        /// <summary>
        /// When TryUnblock signals a blocked state, a DATA_BLOCKED frame carrying the blocked
        /// offset is queued. Each queued stream is checked the same way and gets a
        /// STREAM_DATA_BLOCKED frame.
        /// </summary>
        private void QueueBlockedFrames()
        {
            if (flowController.TryUnblock())
            {
                QueueFrame(new DataBlockedFrame(flowController.GetBlockedOffset()));
            }
            for (int i = 0; i < streamsToSend.Count; i++)
            {
                QuicStream stream = (QuicStream)streamsToSend[i];
                if (stream.GetFlowController().TryUnblock())
                {
                    QueueFrame(new StreamDataBlockedFrame(stream.GetId(), stream.GetFlowController().GetBlockedOffset()));
                }
            }
        }

        /// <summary>
        /// Before the handshake is done, Initial and Handshake ACKs travel in their own packets
        /// placed in packetsToResend, the Initial one padded to 1200 bytes, where
        /// SendHandshakeSpace picks them up. The application ACK is queued as a frame for the next
        /// 1-RTT packet.
        /// </summary>
        private void QueueAckFrames()
        {
            if (!handshakeDone)
            {
                AckFrame initialAck = ackTracker.BuildAckFrame(0, true);
                if (initialAck != null)
                {
                    packetsToResend.Add(CreateInitialPacket(initialAck));
                }
                AckFrame handshakeAck = ackTracker.BuildAckFrame(1, true);
                if (handshakeAck != null)
                {
                    packetsToResend.Add(CreateHandshakePacket(handshakeAck));
                }
            }
            AckFrame appAck = ackTracker.BuildAckFrame(2, true);
            if (appAck != null)
            {
                QueueFrame(appAck);
            }
        }

        private void CheckLossDetectionTimer()
        {
            // A deadline of 0 or less means no loss timer is armed.
            long deadline = lossDetector.LossDetectionDeadline;
            if (deadline > 0L && IoUtil.UtcNowMillis() > deadline)
            {
                lossDetector.OnLossDetectionTimeout();
            }
        }

        /// <summary>
        /// Builds the flight for the current state. States 1 and 2 start TLS and queue a padded
        /// Initial packet holding the ClientHello at crypto offset 0 plus any pending Initial ACK.
        /// State 3 queues a Handshake packet holding the given bytes, after which a client discards
        /// its Initial keys. State 4 sends an empty 1-RTT packet at once. The Initial and Handshake
        /// packets are only queued for the sender thread.
        /// </summary>
        public void SendHandshakeFlight(byte[] data)
        {
            switch (state)
            {
                case 1:
                case 2:
                {
                    ItemList frames = new ItemList();
                    // The local connection id must go into the transport parameters before TLS
                    // serialises them into the ClientHello.
                    localSettings.InitialSourceConnectionId = connectionIds.GetLocalId();
                    LogVerbose("Transport Parameter: " + localSettings);
                    byte[] clientHello = tls.StartHandshake(localSettings);
                    CryptoFrame crypto = new CryptoFrame(0L, clientHello);
                    frames.Add(crypto);
                    AckFrame ack = ackTracker.BuildAckFrame(0, true);
                    if (ack != null)
                    {
                        frames.Add(ack);
                    }
                    // Padding brings the frames up to 1200 bytes: a 300-byte ClientHello with a
                    // 20-byte ACK gets 880 bytes of padding.
                    frames.Add(new PaddingFrame(1200 - clientHello.Length - (ack == null ? 0 : ack.GetEncodedLength())));
                    InitialPacket initial = CreateInitialPacket(frames);
                    // Initial secrets come from the destination id of the packet just built, which
                    // after a Retry is the new remote id.
                    tls.SetInitialSecret(initial.GetDestinationConnectionId());
                    packetsToResend.Add(initial);
                    break;
                }
                case 3:
                {
                    ItemList frames = new ItemList();
                    CryptoFrame crypto = new CryptoFrame(0L, data);
                    frames.Add(crypto);
                    AckFrame ack = ackTracker.BuildAckFrame(1, true);
                    if (ack != null)
                    {
                        frames.Add(ack);
                    }
                    frames.Add(new PaddingFrame(1200 - data.Length - (ack == null ? 0 : ack.GetEncodedLength())));
                    HandshakePacket handshake = CreateHandshakePacket(frames);
                    packetsToResend.Add(handshake);
                    if (IsClient())
                    {
                        // DiscardKeys(0) also drops queued Initial packets and the Initial
                        // sent-packet records.
                        DiscardKeys(0);
                    }
                    break;
                }
                case 4:
                {
                    OneRttPacket packet = new OneRttPacket();
                    packet.SetDestinationConnectionId(connectionIds.GetRemoteId());
                    packet.SetPacketNumber(lossDetector.Epoch++);
                    packet.SetDestinationConnectionId(connectionIds.GetRemoteId());
                    SendPacket(packet);
                    break;
                }
            }
        }

        /// <summary>
        /// Serialises into the shared buffer and records the packet with lossDetector before any
        /// delivery. With a dispatcher, the bytes are copied out and passed to
        /// context.ProcessPacket with qn() and qg(). Without one, r is called with the buffer; code
        /// 135 clears sendAllowed, and fy then runs until NotifyComplete sets it again, after which
        /// the send is retried. Other exceptions are reported as 508 and swallowed, and the packet
        /// stays recorded as sent.
        /// </summary>
        private void SendPacket(QuicPacket packet)
        {
            try
            {
                packetBuffer.Reset();
                packet.WriteBody(packetBuffer, tls);
                lossDetector.OnPacketSent(packet);
                if (fR() >= 2)
                {
                    LogVerbose("==>" + packet);
                }
                if (context != null)
                {
                    byte[] data = packetBuffer.ToArray();
                    context.ProcessPacket(data, qn(), qg());
                }
                else
                {
                    while (true)
                    {
                        try
                        {
                            while (!sendAllowed)
                            {
                                fy();
                            }
                            r(((PacketBuffer)packetBuffer).GetBuffer(), 0, packetBuffer.GetLength());
                            break;
                        }
                        catch (ArchiveException ex)
                        {
                            if (ex.U() != 135)
                            {
                                throw;
                            }
                            sendAllowed = false;
                        }
                    }
                }
                // The first ack-eliciting send after a receive, while lastSendTicks is positive,
                // restarts the idle clock and sets lastSendTicks to 0, so later sends do not move
                // it again until the next receive.
                if (lastSendTicks > 0L && packet.HasAckElicitingFrame())
                {
                    lastReceiveTicks = IoUtil.UtcNowMillis();
                    lastSendTicks = 0L;
                }
            }
            catch (Exception)
            {
                ReportError(508, "Failed to send packet.");
            }
        }

        /// <summary>
        /// Returns the index of the first packet of the space's type, or -1 for a null or empty
        /// list or when none matches; [Handshake, Initial] with space 0 gives 1. Any other space
        /// value matches index 0 of a non-empty list.
        /// </summary>
        private int FindPacketIndex(ItemList packets, int space)
        {
            if (packets == null || packets.Count == 0)
            {
                return -1;
            }
            int index;
            for (index = 0; index < packets.Count; index++)
            {
                QuicPacket packet = (QuicPacket)packets[index];
                if (space == 0)
                {
                    if (packet is InitialPacket)
                    {
                        break;
                    }
                }
                else if (space == 1)
                {
                    if (packet is HandshakePacket)
                    {
                        break;
                    }
                }
                else if (space == 2)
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
        /// A single frame is padded to 1200 bytes: a 40-byte ACK gets 1160 bytes of padding.
        /// </summary>
        private InitialPacket CreateInitialPacket(Frame frame)
        {
            ItemList frames = new ItemList();
            frames.Add(frame);
            frames.Add(new PaddingFrame(1200 - frame.GetEncodedLength()));
            return CreateInitialPacket(frames);
        }

        /// <summary>
        /// Initial packets number from lossDetector.Timestamp and carry initialDestinationId as
        /// their token, which after a Retry is the Retry's source id.
        /// </summary>
        private InitialPacket CreateInitialPacket(ItemList frames)
        {
            InitialPacket packet = new InitialPacket();
            packet.SetVersion(version);
            packet.SetSourceConnectionId(connectionIds.GetLocalId());
            packet.SetDestinationConnectionId(connectionIds.GetRemoteId());
            packet.SetPacketNumber(lossDetector.Timestamp++);
            packet.SetToken(initialDestinationId);
            for (int i = 0; i < frames.Count; i++)
            {
                packet.AddFrame((Frame)frames[i]);
            }
            return packet;
        }

        private HandshakePacket CreateHandshakePacket(Frame frame)
        {
            ItemList frames = new ItemList();
            frames.Add(frame);
            return CreateHandshakePacket(frames);
        }

        /// <summary>
        /// Handshake packets number from lossDetector.Generation, separately from the Initial and
        /// 1-RTT counters.
        /// </summary>
        private HandshakePacket CreateHandshakePacket(ItemList frames)
        {
            HandshakePacket packet = new HandshakePacket();
            packet.SetVersion(version);
            packet.SetSourceConnectionId(connectionIds.GetLocalId());
            packet.SetDestinationConnectionId(connectionIds.GetRemoteId());
            packet.SetPacketNumber(lossDetector.Generation++);
            packet.SetSourceConnectionId(connectionIds.GetLocalId());
            packet.SetDestinationConnectionId(connectionIds.GetRemoteId());
            for (int i = 0; i < frames.Count; i++)
            {
                packet.AddFrame((Frame)frames[i]);
            }
            return packet;
        }

        private OneRttPacket CreateAppPacket(Frame frame)
        {
            ItemList frames = new ItemList();
            frames.Add(frame);
            return CreateAppPacket(frames);
        }

        /// <summary>
        /// A fresh application ACK, when ackTracker has one, is appended to the caller's list, so
        /// any 1-RTT packet can carry an acknowledgement. Numbers come from lossDetector.Epoch.
        /// </summary>
        private OneRttPacket CreateAppPacket(ItemList frames)
        {
            AckFrame ack = ackTracker.BuildAckFrame(2, true);
            if (ack != null)
            {
                frames.Add(ack);
            }
            OneRttPacket packet = new OneRttPacket();
            packet.SetDestinationConnectionId(connectionIds.GetRemoteId());
            packet.SetPacketNumber(lossDetector.Epoch++);
            packet.SetDestinationConnectionId(connectionIds.GetRemoteId());
            for (int i = 0; i < frames.Count; i++)
            {
                packet.AddFrame((Frame)frames[i]);
            }
            return packet;
        }

        /// <summary>
        /// A client sends acknowledgements only after the handshake is done or after the peer has
        /// acknowledged its Initial; a server always may.
        /// </summary>
        public bool ShouldSendAck()
        {
            if (IsClient())
            {
                return handshakeDone || peerAcknowledgedInitial;
            }
            return true;
        }

        public bool IsHandshakeDone()
        {
            return handshakeDone;
        }

        public bool CanSendPackets()
        {
            return sendAllowed;
        }

        public TlsHandshake GetTlsSession()
        {
            return tls;
        }

        public RttEstimator GetCongestionState()
        {
            return congestionState;
        }

        public ConnectionFlowController GetFlowController()
        {
            return flowController;
        }

        public TransportParameters GetPeerSettings()
        {
            return peerSettings;
        }

        /// <summary>
        /// The smaller of the congestion window and the connection flow window, or 0 while sends
        /// are paused: 12000 and 8000 give 8000.
        /// </summary>
        public long GetSendableBytes()
        {
            if (!CanSendPackets())
            {
                return 0L;
            }
            return Math.Min(sendQueue.GetAvailableWindow(), flowController.GetSendWindowAvailable());
        }

        /// <summary>
        /// Charges the packet's size to the congestion controller.
        /// </summary>
        public void TrackSentPacket(SentPacketInfo info)
        {
            sendQueue.OnPacketSent(info.Size);
        }

        /// <summary>
        /// The congestion controller is credited first. Only 1-RTT packets are inspected further:
        /// their stream frames are confirmed to their stream if it still exists, and their ACK
        /// frames go back to ackTracker by packet type.
        /// </summary>
        public void HandleAckedPackets(ItemList packets)
        {
            sendQueue.OnPacketsAcked(packets);
            for (int i = 0; i < packets.Count; i++)
            {
                SentPacketInfo info = (SentPacketInfo)packets[i];
                QuicPacket packet = info.GetPacket();
                if (packet is OneRttPacket)
                {
                    ItemList frames = packet.GetFrames();
                    for (int j = 0; j < frames.Count; j++)
                    {
                        Frame frame = (Frame)frames[j];
                        if (frame is StreamFrame)
                        {
                            StreamFrame streamFrame = (StreamFrame)frame;
                            QuicStream stream = streams.GetStream(streamFrame.StreamId);
                            if (stream != null)
                            {
                                stream.OnFrameAcked(streamFrame);
                            }
                            else
                            {
                                LogVerbose("Discard Ack Frames: " + streamFrame);
                            }
                        }
                        else if (frame is AckFrame)
                        {
                            ackTracker.ApplySentAck(packet.GetTypeCode(), (AckFrame)frame);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// After the congestion update, Initial and Handshake packets are re-queued whole under a
        /// new number from their own counter; for example, a lost Initial 3 is sent again as the
        /// next Timestamp value. 1-RTT packets are split up: stream frames go back to their stream,
        /// which is rescheduled, and every other frame is re-queued on its own for BuildAppPacket.
        /// </summary>
        public void HandleLostPackets(ItemList packets)
        {
            sendQueue.OnPacketsLost(packets);
            for (int i = 0; i < packets.Count; i++)
            {
                SentPacketInfo info = (SentPacketInfo)packets[i];
                QuicPacket packet = info.GetPacket();
                long oldNumber = packet.GetPacketNumber();
                if (packet is InitialPacket)
                {
                    packet.SetPacketNumber(lossDetector.Timestamp++);
                    packetsToResend.Add(packet);
                    LogVerbose("Retransmit packet: OldPkNum(" + oldNumber + "), NewPkNum(" + packet.GetPacketNumber() + ")");
                }
                else if (packet is HandshakePacket)
                {
                    packet.SetPacketNumber(lossDetector.Generation++);
                    packetsToResend.Add(packet);
                    LogVerbose("Retransmit packet: OldPkNum(" + oldNumber + "), NewPkNum(" + packet.GetPacketNumber() + ")");
                }
                else if (packet is OneRttPacket)
                {
                    ItemList frames = packet.GetFrames();
                    for (int j = 0; j < frames.Count; j++)
                    {
                        Frame frame = (Frame)frames[j];
                        if (frame is StreamFrame)
                        {
                            StreamFrame streamFrame = (StreamFrame)frame;
                            QuicStream stream = streams.GetStream(streamFrame.StreamId);
                            if (stream != null)
                            {
                                stream.OnFrameLost(streamFrame);
                                ScheduleStream(stream);
                            }
                            else
                            {
                                LogVerbose("Discard Lost Frames: " + streamFrame);
                            }
                        }
                        else
                        {
                            framesToSend.Add(frame);
                        }
                    }
                }
                else
                {
                    ReportError2(-1, "Unhandled loss packet for: " + packet.GetHeaderFlags());
                }
            }
        }

        /// <summary>
        /// Records a forced send for the sender thread's next round: spaces 0, 1 and 2 map to
        /// pendingSendAction 1, 2 and 3. An unforced request for space 2 is reported and ignored,
        /// while unforced requests for spaces 0 and 1 still set the action.
        /// </summary>
        public void ScheduleSend(int space, bool force)
        {
            lock (P)
            {
                if (!force && space == 2)
                {
                    ReportError2(-1, "Error: Required to sending APP ack eliciting packet when it's not PTO timeout");
                    return;
                }
                switch (space)
                {
                    case 0:
                        pendingSendAction = 1;
                        break;
                    case 1:
                        pendingSendAction = 2;
                        break;
                    case 2:
                        pendingSendAction = 3;
                        break;
                }
            }
        }

        public void OnIdle()
        {
        }

        /// <summary>
        /// Drops the space's sent-packet records from lossDetector, releases their bytes in the
        /// congestion controller, and removes queued packets whose type code equals the space. The
        /// flags set below make HandlePacket drop later packets of that space.
        /// </summary>
        public void DiscardKeys(int space)
        {
            ItemList discarded = lossDetector.DiscardSpace(space);
            sendQueue.OnPacketsDiscarded(discarded);
            for (int i = packetsToResend.Count - 1; i >= 0; i--)
            {
                QuicPacket packet = (QuicPacket)packetsToResend[i];
                if (packet.GetTypeCode() == space)
                {
                    packetsToResend.RemoveAt(i);
                }
            }
            if (space == 0)
            {
                initialKeyDiscarded = true;
                LogVerbose("Discard Initial Key");
            }
            else if (space == 1)
            {
                handshakeKeyDiscarded = true;
                LogVerbose("Discard Handshake Key");
            }
        }

        /// <summary>
        /// 0-RTT data is never reported as accepted.
        /// </summary>
        public bool IsEarlyDataAccepted()
        {
            return false;
        }

        /// <summary>
        /// Queues MAX_DATA or MAX_STREAM_DATA carrying the next window from the matching flow
        /// controller. The stream form needs an id the manager knows.
        /// </summary>
        public void SendWindowUpdate(bool forStream, long id)
        {
            if (!forStream)
            {
                QueueFrame(new MaxDataFrame(flowController.GetNextWindowUpdate()));
            }
            else
            {
                QuicStream stream = streams.GetStream(id);
                QueueFrame(new MaxStreamDataFrame(id, stream.GetFlowController().GetNextWindowUpdate()));
            }
        }

        /// <summary>
        /// The idle timeout is the smaller nonzero value of the two sides: peer 10000 and local
        /// 30000 give 10000, peer 0 and local 30000 give 30000, and both 0 give 0, which disables
        /// the idle checks.
        /// </summary>
        public void ApplyPeerTransportParameters()
        {
            peerSettings = tls.ReadTransportParameters();
            LogVerbose("Transport Parameter (Peer): " + peerSettings);
            flowController.UpdateSendWindow(peerSettings.InitialMaxData);
            if (peerSettings.MaxIdleTimeout == 0 && localSettings.MaxIdleTimeout == 0)
            {
                idleTimeout = 0L;
            }
            else
            {
                idleTimeout = peerSettings.MaxIdleTimeout == 0 ? localSettings.MaxIdleTimeout : localSettings.MaxIdleTimeout == 0 ? peerSettings.MaxIdleTimeout : (peerSettings.MaxIdleTimeout < localSettings.MaxIdleTimeout ? peerSettings.MaxIdleTimeout : localSettings.MaxIdleTimeout);
            }
            // Local stream limits go to the Limit setters and the peer's go to the Opened setters,
            // the same ones that MAX_STREAMS frames raise later.
            streams.SetBidiLimit(localSettings.InitialMaxStreamsBidi);
            streams.SetUniLimit(localSettings.InitialMaxStreamsUni);
            streams.SetBidiOpened(peerSettings.InitialMaxStreamsBidi);
            streams.SetUniOpened((long)peerSettings.InitialMaxStreamsUni);
        }

        /// <summary>
        /// Replays datagrams queued for application keys. A server marks the handshake done here,
        /// while a client waits for HANDSHAKE_DONE.
        /// </summary>
        public void CompleteHandshake()
        {
            ProcessQueuedPackets(2);
            if (!IsClient())
            {
                MarkHandshakeDone();
            }
        }

        /// <summary>
        /// Marks the handshake done, calls j() on both crypto streams and discards the Handshake
        /// keys, after which SenderLoop sends application data and GetWaitTime returns nonzero
        /// waits.
        /// </summary>
        public void MarkHandshakeDone()
        {
            handshakeDone = true;
            initialCryptoStream.j();
            handshakeCryptoStream.j();
            DiscardKeys(1);
        }

        public void QueueFrame(Frame frame)
        {
            framesToSend.Add(frame);
        }

        /// <summary>
        /// Each queued datagram goes through ForwardData again with qh() and qy() as the address,
        /// followed by base.H(). A failure is reported and the next datagram tried, and the list is
        /// cleared afterwards. Space 1 replays Handshake-level datagrams, and space 2 application
        /// ones.
        /// </summary>
        public void ProcessQueuedPackets(int space)
        {
            if (space == 1)
            {
                LogDebug("Handshake key is available");
                if (queuedHandshakePackets.Count > 0)
                {
                    LogDebug("Pending Handshake packets count: " + queuedHandshakePackets.Count + ", try to decrypt them");
                    for (int i = 0; i < queuedHandshakePackets.Count; i++)
                    {
                        try
                        {
                            ForwardData((byte[])queuedHandshakePackets[i], qh(), qy());
                            base.H();
                        }
                        catch (Exception ex)
                        {
                            ReportError2(ArchiveException.l(ex), "Failed to parse the queued handshake packet: " + ArchiveException.A(ex));
                        }
                    }
                    queuedHandshakePackets.Clear();
                }
            }
            else if (space == 2)
            {
                LogDebug("App key is available");
                if (queuedAppPackets.Count > 0)
                {
                    LogDebug("Pending App packets count: " + queuedAppPackets.Count + ", try to decrypt them");
                    for (int i = 0; i < queuedAppPackets.Count; i++)
                    {
                        try
                        {
                            ForwardData((byte[])queuedAppPackets[i], qh(), qy());
                            base.H();
                        }
                        catch (Exception ex)
                        {
                            ReportError2(ArchiveException.l(ex), "Failed to parse the queued App packet: " + ArchiveException.A(ex));
                        }
                    }
                    queuedAppPackets.Clear();
                }
            }
        }

        private void ScheduleStream(QuicStream stream)
        {
            // Because streamsInFlight is keyed by stream id, a stream sits in streamsToSend at
            // most once, however often it is scheduled.
            if (SystemUtils.SyncGet(streamsInFlight, stream.GetId()) == null)
            {
                SystemUtils.SyncSet(streamsInFlight, stream.GetId(), stream.GetId());
                streamsToSend.Add(stream);
            }
        }

        /// <summary>
        /// Rebuilds every per-connection component and clears all queues and flags. The TLS object
        /// is created only once and afterwards reset through ResetHandshake.
        /// </summary>
        private void InitializeState()
        {
            if (tls == null)
            {
                tls = new TlsHandshake(this);
            }
            else
            {
                tls.ResetHandshake();
            }
            peerSettings = null;
            connectionIds = new ConnectionIdTracker();
            streams = new StreamManager(this);
            lossDetector = new SendManager(this);
            ackTracker = new ReceiveManager(this);
            congestionState = new RttEstimator();
            sendQueue = new CongestionController(this);
            flowController = new ConnectionFlowController(this, baseStreamWindow, maxFlowWindow);
            pendingSendAction = 0;
            handshakeDone = false;
            peerAcknowledgedInitial = false;
            streamsInFlight = new Hashtable();
            streamsToSend = new ItemList();
            framesToSend = new ItemList();
            packetsToResend = new ItemList();
            initialKeyDiscarded = false;
            handshakeKeyDiscarded = false;
            idleTimeout = -1L;
            lastSendTicks = -1L;
            lastReceiveTicks = -1L;
            initialDestinationId = ByteConstants.DefaultKey;
            initialCryptoStream.j();
            handshakeCryptoStream.j();
            queuedHandshakePackets.Clear();
            queuedAppPackets.Clear();
        }

        /// <summary>
        /// Empty virtual hooks through which a subclass learns of handshake completion, closing,
        /// log entries and stream events.
        /// </summary>
        public virtual void OnHandshakeCompleted(int code, string message)
        {
        }

        public virtual void OnMessage(string message, int code, string source)
        {
        }

        public virtual void OnClosing(int code, string reason)
        {
        }

        public override void ReportError(int code, string message)
        {
        }

        /// <summary>
        /// Re-enables sending, which ends the wait loop in SendPacket after a send was refused.
        /// </summary>
        public override void NotifyComplete()
        {
            sendAllowed = true;
        }

        public virtual void OnLogEntry(int level, string message, string levelName)
        {
        }

        public virtual void OnStreamCreated(long id)
        {
        }

        public virtual void OnStreamOpened(long id)
        {
        }

        public virtual void OnStreamData(long id, byte[] data, int offset, int length)
        {
        }

        public virtual void OnStreamClosed(long id)
        {
        }

        public virtual void OnNotice(string message)
        {
        }

        public virtual void OnHandshakeData(byte[] data, string first, string second, string third, bool[] accept)
        {
        }

        public virtual void OnCertificateValidation(string subject, byte[] certificate, string first, string second, string third, bool[] accept)
        {
        }

        public virtual void OnPeerNameChanged(string oldName, string newName)
        {
        }

        public virtual void OnNegotiationResult(string first, string second, string third, int[] codes, string[] names, string[] values, string[] extras)
        {
        }
    }
}
