/*
 * Implements an AMQP 1.0 client connection on top of the ChannelInfo transport. Open sends a SASL
 * or plain AMQP protocol header, then drives the integer `state` machine through SASL negotiation
 * and the Open exchange; later calls begin sessions, attach sender or receiver links, and move
 * messages over them. Every public action goes through ExecuteAction, which holds SyncRoot, sends
 * a frame and then spins DoEvents. Incoming bytes reach ProcessIncomingBytes, are cut into frames
 * and advance connection, session and link state through HandleFrame, HandleSessionFrame and
 * HandleLinkFrame. Outgoing frames pass through SendFrame, which first flushes bytes left over
 * from an earlier would-block send. Listener events raised off the owner thread are posted to the
 * dispatcher, and the caller waits for them.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Threading;

namespace DataProvider
{
    internal sealed class AmqpConnection : ChannelInfo
    {

        /// <summary>
        /// Eight-byte header sent first whenever authScheme is nonzero. ProcessIncomingBytes
        /// compares the peer's first eight unparsed bytes against it, and it is accepted only in
        /// state 14.
        /// </summary>
        private static byte[] SaslHeader = new byte[] { 0x41, 0x4d, 0x51, 0x50, 3, 1, 0, 0 };
        /// <summary>
        /// Header sent directly when authScheme is 0, and sent again after a successful SASL
        /// outcome. When the peer's copy arrives in state 2, the state moves to 3, which the Open
        /// loop in ExecuteAction waits for.
        /// </summary>
        private static byte[] AmqpHeader = new byte[] { 0x41, 0x4d, 0x51, 0x50, 0, 1, 0, 0 };

        /// <summary>
        /// Set only when the owner implements IConnectionListener. While it is null, every direct
        /// Notify path does nothing, but dispatcher posts still happen off the owner thread.
        /// </summary>
        private IConnectionListener listener;

        /// <summary>
        /// Credentials fed to SaslPlainEncoder when authScheme is 2. Reset clears all three.
        /// </summary>
        private string user = "";
        private string password = "";
        private string authorizationIdentity = "";
        /// <summary>
        /// Millisecond time after which CheckIdleTimeout closes the connection. HandleFrame pushes
        /// it to now + (IdleTimeout + 1) * 1000 on every incoming frame, so IdleTimeout 30 gives 31
        /// s of silence before the Close.
        /// </summary>
        private long idleDeadline = 0;
        /// <summary>
        /// Time at which CheckIdleTimeout sends an empty heartbeat frame. SendFrame moves it to now
        /// + remoteIdleTimeout / 2 after each send, so a peer timeout of 30000 ms means a heartbeat
        /// 15000 ms after the last outgoing frame.
        /// </summary>
        private long heartbeatDeadline = 0;
        /// <summary>
        /// Stays empty until BuildOpenFrame first fills it from GenerateContainerId. Reset clears
        /// it, so each reset connection gets a new id.
        /// </summary>
        private string containerId = "";
        /// <summary>
        /// The initializer is overwritten by Reset, which the constructor calls, so the working
        /// default is 0x7fffffff. It is advertised in Open and caps negotiatedFrameSize.
        /// </summary>
        private long maxFrameSize = 0xffffffff;
        /// <summary>
        /// -1 until the peer's Open arrives, then the smaller of the peer's and the local max frame
        /// size. NextTransferFrame sizes chunks by it only when it is positive.
        /// </summary>
        private long negotiatedFrameSize = -1;
        /// <summary>
        /// Sent as handle-max in every Begin frame.
        /// </summary>
        private long maxLinkCount = 0xffffffff;
        /// <summary>
        /// Advertised as channel-max in Open, and the upper bound for channelMax once the peer
        /// answers.
        /// </summary>
        private int maxSessionCount = 0xffff;
        /// <summary>
        /// -1 until the peer's Open, then min(peer channel-max, maxSessionCount). BeginSession
        /// refuses a new session when the session count already exceeds it.
        /// </summary>
        private int channelMax = -1;
        /// <summary>
        /// 0 sends the plain AMQP header with no SASL, 1 selects ANONYMOUS, 2 PLAIN and 3 EXTERNAL
        /// in BuildSaslInitFrame. Reset restores 2.
        /// </summary>
        private int authScheme = 2;
        /// <summary>
        /// Peer's idle timeout from its Open frame. Heartbeats are sent only while it is above 0,
        /// so the -1 reset value turns them off.
        /// </summary>
        private long remoteIdleTimeout = -1;
        /// <summary>
        /// Connection state: -1 idle, 0 connecting, 2 Header_Sent, 3 Opening, 7 Open_Sent, 9
        /// Opened, 11 Close_Sent, 12 Close_Received, 13 Closed, 14 SASL_Header_Sent, 15
        /// SASL_Opening, 17 SASL_Init_Sent. IsOpened is true only at 9.
        /// </summary>
        private int state = -1;
        /// <summary>
        /// Where NextChannel starts probing for a free local channel. It wraps modulo 0xffff.
        /// </summary>
        private int nextChannel = 0;
        /// <summary>
        /// Seconds FetchMessage waits for a delivery before it drains the link. 0 removes the
        /// deadline.
        /// </summary>
        private int fetchTimeout = 60;      // 60 sec
        /// <summary>
        /// When 1, new sender links start with zero credit. The value is also stored through
        /// SetPendingCount, and any nonzero pending count turns off auto-flow in HandleLinkFrame.
        /// </summary>
        private int senderSettleMode = 0;
        /// <summary>
        /// Where NextLinkHandle starts probing. It wraps modulo 0xffffffff.
        /// </summary>
        private long nextHandle = 0;
        /// <summary>
        /// True while an eight-byte protocol header is due from the peer. Open sets it after
        /// sending its header, and a successful SASL outcome sets it again. Bytes that do not parse
        /// as a frame are only examined as a header while it is set.
        /// </summary>
        private bool awaitingHeader = false;
        /// <summary>
        /// Passed to ModifiedMessageAnnotations when that property is read.
        /// </summary>
        private bool simplifiedJsonFormat = true;
        /// <summary>
        /// When true, SendMessage writes a fresh id into messageTemplate before copying it, so the
        /// template also keeps the last generated id.
        /// </summary>
        private bool generateMessageId = false;
        private bool decodeBinaryMessage = false;
        private string binaryMessageEncoding = "utf8";

        /// <summary>
        /// Copied into each new link's MessageFormat. When nonzero, BuildAttachFrame sets it as the
        /// durability of the source or target terminus.
        /// </summary>
        private int terminusDurability = 0;
        /// <summary>
        /// Set while a thread is inside the send part of SendFrame. Other callers poll in 20 ms
        /// waits until it clears, so frame bytes from two threads never interleave.
        /// </summary>
        private bool sending = false;

        private string messageApplicationProperties = "";
        /// <summary>
        /// When non-empty, BuildAttachFrame puts it on the source of receiver links as a selector
        /// filter.
        /// </summary>
        private string messageFilter = "";
        /// <summary>
        /// Product string from the peer's Open properties. Open_Sender and CloseSession check it,
        /// case-insensitively, to choose their waiting behaviour.
        /// </summary>
        private string peerProduct = "";
        /// <summary>
        /// Set by any link-level FLOW in HandleLinkFrame. Open_Sender clears it before sending its
        /// own Flow, and may then spin until it is set again.
        /// </summary>
        private bool flowReceived = false;
        /// <summary>
        /// Name of the session, link and address that the next ExecuteAction call works on. They
        /// must hold the right values before the action runs.
        /// </summary>
        private string sessionName = "";
        private string linkName = "";
        private string address = "";

        /// <summary>
        /// Template copied into each new session. Its start marker and cursor are also the values
        /// restored when a session's incoming window runs out.
        /// </summary>
        SessionState defaultSession = new SessionState();

        /// <summary>
        /// Template for new links. Most Default* configuration keys in GetPropertyValue read or
        /// write it.
        /// </summary>
        LinkState defaultLink = new LinkState();

        DeliveryState deliveryState = new DeliveryState();

        /// <summary>
        /// Raw received bytes waiting to form complete frames. AmqpFrame.Read consumes from its
        /// front.
        /// </summary>
        ByteBuffer receiveBuffer = new ByteBuffer();
        /// <summary>
        /// Tail of a frame whose send would block. FlushPending sends it before any new frame, so
        /// the byte order on the wire is kept.
        /// </summary>
        ByteBuffer pendingBuffer = new ByteBuffer();

        /// <summary>
        /// Outgoing messages not yet settled. SendBlocking waits until a disposition removes its
        /// message from this list.
        /// </summary>
        ItemList outgoingMessages = new ItemList();
        /// <summary>
        /// Incoming deliveries that are still being assembled or that wait for the peer's
        /// disposition.
        /// </summary>
        ItemList incomingMessages = new ItemList();

        /// <summary>
        /// List positions are the indexes reported to the listener, so removing an entry shifts the
        /// indexes of later ones.
        /// </summary>
        ItemList links = new ItemList();
        ItemList sessions = new ItemList();

        /// <summary>
        /// Last incoming message handed to the listener. ReceivedMessageApplicationProperties reads
        /// from it.
        /// </summary>
        Message lastMessage = null;

        /// <summary>
        /// Holds the properties of the next outgoing message. SendMessage copies it, so changing
        /// the template afterwards does not touch messages already queued.
        /// </summary>
        Message messageTemplate = null;

        EventDispatcher dispatcher = null;

        /// <summary>
        /// Reset runs before the dispatcher is created, and capabilities are set again after it,
        /// although Reset also sets them.
        /// </summary>
        public AmqpConnection(object owner, object context)
          : base(owner, context)
        {
            if (owner is IConnectionListener)
            {
                listener = (IConnectionListener)owner;
            }

            Reset();

            dispatcher = new EventDispatcher(this);

            base.SetCapabilities(15);
        }

        /// <summary>
        /// Needs both the AMQP Opened state and an open transport, so a live socket that is still
        /// in the header or Open exchange reports false.
        /// </summary>
        public override bool IsOpened()
        {
            return state == 9 && base.IsOpened();
        }

        /// <summary>
        /// true connects to the configured host and port. false closes only a fully opened
        /// connection and otherwise does nothing, so it never throws the not-connected error that
        /// Close raises.
        /// </summary>
        public override void ChangeConnectionState(bool connect)
        {
            if (connect)
            {
                this.ConnectTo(RemoteHost(), RemotePort());
            }
            else if (this.IsOpened())
            {
                this.Close();
            }
        }

        // --- Protocol-specific settings getters/setters ---

        public long MaxFrameSize()
        {
            return maxFrameSize;
        }
        /// <summary>
        /// Only affects the next Open frame. negotiatedFrameSize is fixed when the peer's Open
        /// arrives.
        /// </summary>
        public void SetMaxFrameSize(long value)
        {
            maxFrameSize = value;
        }

        /// <summary>
        /// The value BuildBeginFrame sends as handle-max.
        /// </summary>
        public long MaxLinkCount()  // MaxLinkCountPerSession
        {
            return maxLinkCount;
        }
        public void SetMaxLinkCount(long value)
        {
            maxLinkCount = value;
        }

        public int MaxSessionCount()
        {
            return maxSessionCount;
        }
        /// <summary>
        /// Caps channelMax when the peer's Open arrives, so it must be set before connecting.
        /// </summary>
        public void SetMaxSessionCount(int value)
        {
            maxSessionCount = value;
        }

        public void SetSimplifiedJsonFormat(bool value)
        {
            simplifiedJsonFormat = value;
        }
        public bool IsSimplifiedJsonFormat()
        {
            return simplifiedJsonFormat;
        }

        public bool DecodeBinaryMessage()
        {
            return decodeBinaryMessage;
        }
        public void SetDecodeBinaryMessage(bool value)
        {
            decodeBinaryMessage = value;
        }

        public string BinaryMessageEncoding()
        {
            return binaryMessageEncoding;
        }
        public void SetBinaryMessageEncoding(string value)
        {
            binaryMessageEncoding = value;
        }

        /// <summary>
        /// Handles configuration keys. A bare key returns the current value as text; a key with a
        /// value stores it, and the method then falls through to return "". Keys not matched here
        /// go to the base class, and this includes non-bare forms of the read-only keys
        /// SenderSettleMode and ReceivedMessageApplicationProperties.
        /// </summary>
        protected internal override string GetPropertyValue(ConfigEntry entry)
        {
            if (entry.KeyIs("ProtocolVersion"))
            {
                if (entry.IsBareKey())
                {
                    return "1.0";
                }
            }
            else if (entry.KeyIs("LogLevel"))
            {
                if (entry.IsBareKey())
                {
                    return "" + LogLevel();
                }
                SetLogLevel(entry.GetInt());
            }
            else if (entry.KeyIs("MaxMessageSize"))
            {
                if (entry.IsBareKey())
                {
                    return "" + defaultLink.MaxMessageSize();
                }
                defaultLink.SetMaxMessageSize(entry.GetLong());
            }
            else if (entry.KeyIs("MaxFrameSize"))
            {
                if (entry.IsBareKey())
                {
                    return "" + MaxFrameSize();
                }
                // The mask keeps the value in positive int range before the cast, for example
                // 4294967295 becomes 2147483647.
                SetMaxFrameSize((int)(entry.GetLong() & 0x7fffffff));
            }
            else if (entry.KeyIs("MaxSessionCount"))
            {
                if (entry.IsBareKey())
                {
                    return "" + MaxSessionCount();
                }
                SetMaxSessionCount(entry.GetInt());
            }
            else if (entry.KeyIs("MaxLinkCountPerSession"))
            {
                if (entry.IsBareKey())
                {
                    return "" + MaxLinkCount();
                }
                SetMaxLinkCount((int)(entry.GetLong() & 0x7fffffff));
            }
            else if (entry.KeyIs("DefaultSenderSettleMode"))
            {
                // Stored as the default link's RcvSettleMode, which BuildAttachFrame sends as the
                // sender settle mode and BuildTransferFrame reads to set settled.
                if (entry.IsBareKey())
                {
                    return "" + defaultLink.RcvSettleMode();
                }
                defaultLink.SetRcvSettleMode(entry.GetInt());
            }
            else if (entry.KeyIs("DefaultReceiverSettleMode"))
            {
                // Read through IsEnabled and written through SetSettleMode. BuildAttachFrame sends
                // the IsEnabled value as the receiver settle mode.
                if (entry.IsBareKey())
                {
                    return "" + defaultLink.IsEnabled();
                }
                defaultLink.SetSettleMode(entry.GetInt());
            }
            else if (entry.KeyIs("SenderSettleMode") && entry.IsBareKey())
            {
                // Indexed by link name. A link that was removed or never attached gives error 202
                // rather than a default value.
                LinkState link = FindLinkByName(entry.GetIndexText());
                if (link == null)
                {
                    throw new ArchiveException(202, "No link named '" + entry.GetIndexText() + "' exists.");
                }
                return "" + link.RcvSettleMode();
            }
            else if (entry.KeyIs("DefaultCredit"))
            {
                if (entry.IsBareKey())
                {
                    return "" + defaultLink.Credit();
                }
                defaultLink.SetCredit(entry.GetInt());
            }
            else if (entry.KeyIs("DefaultIncomingWindow"))
            {
                // The start marker is what Begin and Flow frames carry as the incoming window.
                if (entry.IsBareKey())
                {
                    return "" + defaultSession.GetStartMarker();
                }
                defaultSession.SetStartMarker(entry.GetInt());
            }
            else if (entry.KeyIs("DefaultOutgoingWindow"))
            {
                // The cursor is what Begin and Flow frames carry as the outgoing window.
                if (entry.IsBareKey())
                {
                    return "" + defaultSession.GetCursor();
                }
                defaultSession.SetCursor(entry.GetInt());
            }
            else if (entry.KeyIs("RejectErrorCondition"))
            {
                // These fields live on the shared deliveryState. A listener sets them during a
                // transfer callback to choose the outcome sent in the disposition.
                if (entry.IsBareKey())
                {
                    return deliveryState.RejectCondition();
                }
                deliveryState.SetRejectErrorCondition(entry.GetRawValue());
            }
            else if (entry.KeyIs("RejectErrorDescription"))
            {
                if (entry.IsBareKey())
                {
                    return deliveryState.RejectDescription();
                }
                deliveryState.SetRejectErrorDescription(entry.GetRawValue());
            }
            else if (entry.KeyIs("ModifiedDeliveryFailed"))
            {
                if (entry.IsBareKey())
                {
                    return "" + deliveryState.ModifiedDeliveryFailed();
                }
                deliveryState.SetModifiedDeliveryFailed(entry.GetBoolean());
            }
            else if (entry.KeyIs("ModifiedUndeliverableHere"))
            {
                if (entry.IsBareKey())
                {
                    return "" + deliveryState.ModifiedUndeliverableHere();
                }
                deliveryState.SetModifiedUndeliverableHere(entry.GetBoolean());
            }
            else if (entry.KeyIs("ModifiedMessageAnnotations"))
            {
                if (entry.IsBareKey())
                {
                    return deliveryState.ModifiedMessageAnnotations(simplifiedJsonFormat);
                }
                deliveryState.SetModifiedMessageAnnotations(entry.GetRawValue());
            }
            else if (entry.KeyIs("DefaultCreditThreshold"))
            {
                if (entry.IsBareKey())
                {
                    return "" + defaultLink.CreditLimit();
                }
                defaultLink.SetCreditLimit(entry.GetInt());
            }
            else if (entry.KeyIs("SimplifiedJSONFormat"))
            {
                if (entry.IsBareKey())
                {
                    return "" + IsSimplifiedJsonFormat();
                }
                SetSimplifiedJsonFormat(entry.GetBoolean());
            }
            else if (entry.KeyIs("GenerateMessageId"))
            {
                if (entry.IsBareKey())
                {
                    return "" + generateMessageId;
                }
                generateMessageId = entry.GetBoolean();
            }
            else if (entry.KeyIs("AuthorizationIdentity"))
            {
                if (entry.IsBareKey())
                {
                    return authorizationIdentity;
                }
                authorizationIdentity = entry.GetRawValue();
            }
            else if (entry.KeyIs("DecodeBinaryMessage"))
            {
                if (entry.IsBareKey())
                {
                    return "" + DecodeBinaryMessage();
                }
                SetDecodeBinaryMessage(entry.GetBoolean());
            }
            else if (entry.KeyIs("BinaryMessageEncoding"))
            {
                if (entry.IsBareKey())
                {
                    return BinaryMessageEncoding();
                }
                SetBinaryMessageEncoding(entry.GetRawValue());
            }
            else if (entry.KeyIs("TerminusDurability"))
            {
                if (entry.IsBareKey())
                {
                    return "" + terminusDurability;
                }
                terminusDurability = entry.GetInt();
            }
            else if (entry.KeyIs("MessageApplicationProperties"))
            {
                if (entry.IsBareKey())
                {
                    return messageApplicationProperties;
                }
                messageApplicationProperties = entry.GetRawValue();
            }
            else if (entry.KeyIs("ReceivedMessageApplicationProperties") && entry.IsBareKey())
            {
                // The array alternates names and values. ["a","1","b","2"] becomes
                // "a=1\r\nb=2\r\n", and the Substring drops the final CRLF. The empty case returns
                // early, so the length - 2 never goes negative.
                string[] pairs = lastMessage == null ? new string[0] : lastMessage.ApplicationPropertyPairs();
                if (pairs.Length == 0)
                {
                    return "";
                }

                string text = "";
                for (int i = 0; i < pairs.Length; i += 2)
                {
                    text = text + pairs[i] + "=" + pairs[i + 1] + "\r\n";
                }
                return StringHelper.Substring(text, 0, text.Length - 2);
            }
            else if (entry.KeyIs("MessageFilter"))
            {
                if (entry.IsBareKey())
                {
                    return messageFilter;
                }
                messageFilter = entry.GetRawValue();
            }
            else
            {
                return base.GetPropertyValue(entry);
            }

            // Every setter branch ends here with an empty result.
            return "";
        }

        /// <summary>
        /// Drops all negotiated and configured protocol state without sending any frame.
        /// </summary>
        public override void ReinitializeConnection()
        {
            this.Reset();
        }

        // --- Protocol specific overrides ---
        protected internal override void Reset()
        {
            // The base reset runs first, and ResetState last, so the port and capabilities set
            // here are not overwritten by the base class.
            base.Reset();

            this.outgoingMessages.Clear();
            this.incomingMessages.Clear();

            user = "";
            password = "";
            authorizationIdentity = "";

            lastMessage = null;
            // A fresh template loses any message properties set before, and it is bound to this
            // connection again below.
            messageTemplate = new Message();

            containerId = "";
            maxFrameSize = 0x7fffffff;
            negotiatedFrameSize = -1;
            maxLinkCount = 0x7fffffff;
            maxSessionCount = 0xffff;
            channelMax = -1;
            authScheme = 2;
            remoteIdleTimeout = -1;
            nextChannel = 0;
            nextHandle = 0;
            awaitingHeader = false;
            fetchTimeout = 60;
            senderSettleMode = 0;
            deliveryState.Reset();
            simplifiedJsonFormat = true;
            generateMessageId = false;
            peerProduct = "";
            flowReceived = false;
            messageTemplate.SetConnection(this);

            // Any custom port is replaced here. ToggleTlsPort later swaps it for 5671 when TLS is
            // on.
            SetRemotePort(5672);
            base.SetCapabilities(15);

            this.ResetState();
        }

        /// <summary>
        /// Clears the per-transport state while keeping configuration such as credentials and
        /// templates. Sessions and links are dropped locally with no Detach or End, so the peer is
        /// not told. NotifyClosed also runs it after an abnormal close.
        /// </summary>
        private void ResetState()
        {
            receiveBuffer.ResetCapacity();
            pendingBuffer.ResetCapacity();

            defaultLink.Reset();
            defaultSession.Reset();

            links.Clear();
            sessions.Clear();

            // Both deadlines start at now. An idle check that runs before the first incoming frame
            // therefore times out at once when IdleTimeout is set and the connection is already
            // Opened.
            idleDeadline = IoUtil.UtcNowMillis();
            heartbeatDeadline = IoUtil.UtcNowMillis();
            state = -1;
        }

        /// <summary>
        /// Closes under the lock if the connection is open. A close that throws an ArchiveException
        /// is ignored, so ReleaseResources still runs.
        /// </summary>
        public override void Shutdown()
        {
            bool locked = false;
            object syncRoot = SyncRoot;
            try
            {
                Monitor.Enter(syncRoot, ref locked);
                try
                {
                    this.ChangeConnectionState(false);
                }
                catch (ArchiveException)
                {
                }

                ReleaseResources();
            }
            finally
            {
                if (locked)
                {
                    Monitor.Exit(syncRoot);
                }
            }
        }

        public override void Open()
        {
            this.ConnectTo(RemoteHost(), RemotePort());
        }

        /// <summary>
        /// Host and port are stored before the action, so they stay set even when the Open fails.
        /// </summary>
        public override void ConnectTo(string host, int port)
        {
            this.SetRemoteHost(host);
            this.SetRemotePort(port);

            this.ExecuteAction(0 /*Open*/);
        }

        /// <summary>
        /// Goes through ExecuteAction, so it throws 1117 unless the connection is fully opened.
        /// </summary>
        public override void Close()
        {
            this.ExecuteAction(6 /*CloseConnection*/);
        }

        /// <summary>
        /// Only the two standard ports are swapped. For example TLS with 5672 becomes 5671, and a
        /// custom port such as 5000 is left alone.
        /// </summary>
        public override void ToggleTlsPort()
        {
            if (UseSsl() && RemotePort() == 5672)
            {
                this.SetRemotePort(5671);
            }

            if (!UseSsl() && RemotePort() == 5671)
            {
                this.SetRemotePort(5672);
            }
        }

        /// <summary>
        /// Appends the new bytes, then repeatedly cuts complete frames off the buffer and handles
        /// each one. When no full frame is available, and a header is expected and at least eight
        /// bytes are buffered, those bytes are checked as a protocol header instead.
        /// </summary>
        public override void ProcessIncomingBytes(byte[] data, bool last)
        {
            this.receiveBuffer.Append(data);

            while (true)
            {
                AmqpFrame frame;

                try
                {
                    frame = AmqpFrame.Read(this.receiveBuffer);
                }
                catch (Exception exception)
                {
                    // Any parse failure becomes one ArchiveException. It carries the library's
                    // error text, or exception.ToString() when that text is empty.
                    string text = ArchiveException.GetErrorText(exception);
                    if (StringHelper.IsNullOrEmpty(text))
                    {
                        text = exception.ToString();
                    }

                    throw new ArchiveException("Malformed AMQP message is received(" + text + ")");
                }

                if (frame != null)
                {
                    // Frames are handled right away. continue parses any further frames already in
                    // the same buffer.
                    this.HandleFrame(frame);
                    continue;
                }

                // Without an expected header, or with fewer than eight bytes, the rest is an
                // incomplete frame and must wait for more data.
                if (!this.awaitingHeader || this.receiveBuffer.Length() < 8)
                {
                    break;
                }

                // try to find AMQP, SASL header
                byte[] header = this.receiveBuffer.Slice(0, 8);

                if (ByteBuffer.ContentEquals(header, AmqpHeader)) // AMQP header
                {
                    // A plain AMQP header is valid only right after this side sent its own. State
                    // 3 then lets the Open loop in ExecuteAction go on to send Open.
                    if (this.state != 2 /*Header_Sent*/)
                    {
                        this.ReportError(new ArchiveException(600, "Unexpected AMQP header."));
                        break;
                    }

                    this.state = 3 /*Opening*/;
                    this.LogDebug("Receive AMQP Header(['A', 'M', 'Q', 'P', 0, 1, 0, 0])", "Frame");
                    this.LogInfo("AMQP Header is exchanged.");
                }
                else if (ByteBuffer.ContentEquals(header, SaslHeader)) // SASL header
                {
                    // Getting a SASL header after sending the plain header means the peer wants
                    // SASL while authScheme is 0, so it is reported as an authentication failure
                    // (602).
                    if (this.state == 2 /*Header_Sent*/)
                    {
                        this.ReportError(new ArchiveException(602, "Authentication failed (possible AuthScheme mismatch)."));
                        break;
                    }

                    if (this.state != 14 /*SASL_Header_Sent*/)
                    {
                        this.ReportError(new ArchiveException(600, "Unexpected SASL header."));
                        break;
                    }

                    // State 15 makes HandleFrame expect the SASL mechanisms frame next.
                    this.state = 15 /*SASL_Opening*/;
                    this.LogDebug("Receive SASL Header(['A', 'M', 'Q', 'P', 3, 1, 0, 0])", "Frame");
                    this.LogInfo("SASL Header is exchanged.");
                }
                else
                {
                    this.ReportError(new ArchiveException(600, "Invalid AMQP header."));
                    break;
                }

                // Cleared before the next pass so that the following bytes are parsed only as
                // frames.
                this.awaitingHeader = false;

                this.receiveBuffer.RemoveRange(0, 8); // skip the received header so that the next read does not see it again.

                // Bytes left after the header are frames that arrived in the same read, so the
                // loop goes round again to parse them.
                if (this.receiveBuffer.Length() == 0)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Off the owner thread, the event is posted to the dispatcher and the caller waits. On the
        /// owner thread, the listener is called with the link's index in links, which is -1 if the
        /// link has already been removed.
        /// </summary>
        public void NotifyLinkStateChanged(string link)
        {
            if (this.OwnerThread != null && SystemUtils.CurrentThread() != this.OwnerThread)
            {
                this.dispatcher.PostLinkStateChanged(link);
                this.WaitForPending();
            }
            else if (this.listener != null)
            {
                this.listener.OnLinkStateChanged(link, this.GetLinkIndex(link));
            }
        }

        public override void NotifyOpened(int code, string text)
        {
            // Failures are always reported, but a success code 0 with "OK" is passed on only when
            // fully opened. A success call while still in state 7 is therefore dropped.
            if (this.listener != null && (code != 0 || !text.Equals("OK") || this.IsOpened()))
            {
                this.listener.OnConnected(code, text);
            }
        }

        public override void NotifyDiagnostic(string message, int code, string description, string extra)
        {
            if (this.listener != null)
            {
                this.listener.OnConnectionStatus(message, code, description);
            }
        }

        /// <summary>
        /// Local session and link state is dropped before the listener runs, so the listener sees
        /// an empty connection.
        /// </summary>
        public override void NotifyClosed(int code, string text)
        {
            // AMQP connection closed abnormally, like TCP connection closed.
            this.ResetState();

            if (this.listener != null)
            {
                this.listener.OnDisconnected(code, text);
            }
        }

        public override void NotifyError(int code, string text)
        {
            if (this.OwnerThread != null && SystemUtils.CurrentThread() != this.OwnerThread)
            {
                this.dispatcher.PostError(code, text);
                this.WaitForPending();
            }
            else if (this.listener != null)
            {
                this.listener.OnError(code, text);
            }
        }

        /// <summary>
        /// Tries to push out leftover bytes first. If that still fails with an ArchiveException
        /// (for example 135 would-block), no link is notified. Otherwise every link whose flags
        /// change under update code 3 gets a state-changed event.
        /// </summary>
        public override void NotifyAllLinks()
        {
            try
            {
                this.FlushPending();
            }
            catch (ArchiveException)
            {
                return;
            }

            for (int i = 0; i < this.links.Count; i++)
            {
                LinkState link = (LinkState)this.links[i];
                if (link.UpdateStateFlags(3))
                {
                    this.NotifyLinkStateChanged(link.Name());
                }
            }
        }

        public override void WriteTrace(int level, string message, string category)
        {
            if (this.listener != null)
            {
                this.listener.OnLog(level, message, category);
            }
        }

        // --- Interface for managing multiple messages (indexed for convenience) ---
        public void NotifyTransferWithStates(string session, string link, string messageId, int[] states)
        {
            if (this.OwnerThread != null && SystemUtils.CurrentThread() != this.OwnerThread)
            {
                this.dispatcher.PostTransferStates(session, link, messageId, states);
                this.WaitForPending();
            }
            else if (this.listener != null)
            {
                this.listener.OnTransferStates(session, this.GetSessionIndex(session), link, this.GetLinkIndex(link), messageId, states);
            }
        }

        public void NotifyDispositionUpdate(string session, string link, string messageId)
        {
            if (this.OwnerThread != null && SystemUtils.CurrentThread() != this.OwnerThread)
            {
                this.dispatcher.PostDispositionUpdated(session, link, messageId);
                this.WaitForPending();
            }
            else if (this.listener != null)
            {
                this.listener.OnDispositionUpdated(session, this.GetSessionIndex(session), link, this.GetLinkIndex(link), messageId);
            }
        }

        public void NotifyDelivery(string session, string link, string messageId, int kind, int deliveryStateCode)
        {
            if (this.OwnerThread != null && SystemUtils.CurrentThread() != this.OwnerThread)
            {
                this.dispatcher.PostDelivery(session, link, messageId, kind, deliveryStateCode);
                this.WaitForPending();
            }
            else if (this.listener != null)
            {
                this.listener.OnDelivery(session, this.GetSessionIndex(session), link, this.GetLinkIndex(link), messageId, kind, deliveryStateCode);
            }
        }

        /// <summary>
        /// Wakes waiters on SyncRoot, then polls in 20 ms waits until the dispatcher reports done
        /// or an error is pending.
        /// </summary>
        protected internal override void WaitForPending()
        {
            SystemUtils.PulseAll(this.SyncRoot);
            while (this.PendingError == null && !this.dispatcher.IsDone())
            {
                SystemUtils.WaitMonitor(this.SyncRoot, 20);
            }
        }

        /// <summary>
        /// Pumps incoming data first, outside the lock. Then, while opened, it sends the next chunk
        /// of every link's current message, enforces the idle timeout and sends heartbeats.
        /// FetchMessage and Open_Sender call it in loops, so waiting there also keeps data flowing.
        /// </summary>
        public override void CheckIdleTimeout()
        {
            this.DoEvents();

            bool locked = false;
            object syncRoot = SyncRoot;
            try
            {
                Monitor.Enter(syncRoot, ref locked);
                if (this.IsOpened())
                {
                    // send ready to-be-sent messages.
                    for (int i = 0; i < this.links.Count; i++)
                    {
                        // A link's current message is one whose non-blocking send is not finished
                        // yet. Each pass sends at most one more chunk of it.
                        Message message = ((LinkState)this.links[i]).CurrentMessage();
                        if (message != null)
                        {
                            this.SendNonBlocking(message); // non-blocking send
                        }
                    }

                    // No frame has arrived within IdleTimeout + 1 seconds, so a Close carrying the
                    // idle error is sent before the local 201 exception is thrown.
                    if (this.IdleTimeout() > 0 && IoUtil.UtcNowMillis() > this.idleDeadline)
                    {
                        AmqpFrame frame = this.BuildCloseFrame();
                        Close close = (Close)frame.Body();
                        close.SetError(new Error("amqp:resource-limited-exceeded",
                          "Idle timeout; the AMQP peer has not been heard from in over "
                            + this.IdleTimeout() + " seconds."));

                        this.SendFrame(frame);

                        throw new ArchiveException(201,
                          "Idle timeout; the AMQP peer has not been heard from in over " + this.IdleTimeout() + " seconds.");
                    }

                    // The peer requested heartbeats and nothing has been sent for half its idle
                    // timeout, so an empty frame keeps the connection alive.
                    if (remoteIdleTimeout > 0 && IoUtil.UtcNowMillis() >= heartbeatDeadline)
                    {
                        this.SendFrame(this.BuildEmptyFrame()); // blank frame
                    }
                }
            }
            finally
            {
                if (locked)
                {
                    Monitor.Exit(syncRoot);
                }
            }
        }

        // --- Main functionality ---
        private void ExecuteAction(int action)
        {
            int savedTimeout;
            SessionState session;
            LinkState link;
            Message message;
            long deadline;

            // Only Open may run before the AMQP handshake completes.
            if (action != 0 /*Open*/ && !this.IsOpened())
            {
                throw new ArchiveException(1117, "Action impossible while not connected.");
            }

            bool locked = false;
            object syncRoot = SyncRoot;

            try
            {
                Monitor.Enter(syncRoot, ref locked);
                this.EnsureReady();

                switch (action)
                {
                    // --- Connect ---
                    case 0: // Open
                        if (this.IsOpened())
                        {
                            throw new ArchiveException(104, "Already connected. To reconnect, close the current connection first.");
                        }

                        // The caller's timeout is restored in the finally block. During the
                        // handshake ConnectTimeout takes priority, and a zero (non-blocking)
                        // timeout is raised to 60 s.
                        savedTimeout = this.Timeout();
                        if (this.ConnectTimeout() > 0)
                        { // Set Connection Timeout if it is specified.
                            this.SetTimeout(this.ConnectTimeout());
                        }
                        else if (this.Timeout() == 0)
                        {
                            this.SetTimeout(60); // 60 sec for AMQP.
                        }

                        try
                        {
                            try
                            {
                                base.ChangeConnectionState(true);
                                // State 0 marks an open transport before any header has gone out.
                                // Header-matching in ProcessIncomingBytes starts once
                                // awaitingHeader is set.
                                this.state = 0;
                                this.awaitingHeader = true; // waiting for peer's header

                                if (this.authScheme == 0)
                                {
                                    this.LogDebug("Sending AMQP header: ['A', 'M', 'Q', 'P', 0, 1, 0, 0].", "Frame");
                                    this.SendBytes(AmqpHeader);
                                    this.LogInfo("AMQP header sent.");

                                    this.state = 2;  // Header_Sent
                                }
                                else
                                {
                                    this.LogDebug("Sending SASL header: ['A', 'M', 'Q', 'P', 3, 1, 0, 0].", "Frame");
                                    this.SendBytes(SaslHeader);
                                    this.LogInfo("SASL header sent.");

                                    this.state = 14; // SASL_Header_Sent
                                }

                                // receiving header
                                while (this.state != 3 /*Opening*/)
                                {
                                    this.DoEvents(); // non-blocking receive

                                    if (!base.IsOpened())
                                    {
                                        throw new ArchiveException(1120, "Connection dropped by remote host.");
                                    }
                                }

                                // Open goes out only after headers are exchanged. The loop below
                                // waits for the peer's Open to set state 9.
                                this.SendFrame(this.BuildOpenFrame());

                                this.state = 7; // Open_Sent

                                // receiving Open
                                while (!this.IsOpened())
                                {
                                    this.DoEvents(); // non-blocking receive

                                    if (!base.IsOpened())
                                    {
                                        throw new ArchiveException(1120, "Connection dropped by remote host.");
                                    }
                                }

                                // Reaching here means state 9 and an open transport, so
                                // NotifyOpened passes the success on.
                                this.NotifyDiagnostic("Connected to AMQP peer.", 0, "OK", "");
                                this.NotifyOpened(0, "OK");
                            }
                            catch (ArchiveException exception)
                            {
                                try
                                {
                                    // The transport is closed on any handshake failure, and a
                                    // second error while closing is ignored so the original
                                    // exception is the one rethrown.
                                    base.ChangeConnectionState(false);
                                }
                                catch (Exception)
                                {
                                }

                                this.state = -1;

                                this.NotifyDiagnostic("Disconnected from AMQP server.", exception.ErrorCode(), exception.ErrorText(), "");

                                throw exception;
                            }
                        }
                        finally
                        {
                            this.SetTimeout(savedTimeout);
                        }
                        break;
                    case 1: // BeginSession
                        // Session names must be unique, because later actions look sessions up by
                        // name.
                        if (this.FindSessionByName(this.sessionName) != null)
                        {
                            throw new ArchiveException(202, "A session named '" + this.sessionName + "' already exists.");
                        }
                        if (this.sessions.Count > this.channelMax)
                        {
                            throw new ArchiveException(603, "The maximum number of sessions has been reached.");
                        }

                        session = new SessionState();
                        // The new session starts from the default windows and gets the first free
                        // local channel.
                        session.CopyFrom(this.defaultSession);
                        session.SetLabel(this.sessionName);
                        session.SetVersion(this.NextChannel());
                        this.SendFrame(this.BuildBeginFrame(session));
                        session.SetMode(1); // Begin_Sent

                        // Added before waiting, because HandleFrame finds the session for the
                        // peer's Begin reply by its local channel in this list.
                        this.sessions.Add(session);

                        // receiving 'BEGIN'
                        while (session.GetMode() != 3 /*Opened*/)
                        {
                            this.DoEvents(); // non-blocking receive
                        }
                        break;
                    case 3: // AllocateReceiver
                        // The session named in sessionName must already exist.
                        session = this.FindSessionByName(this.sessionName);

                        link = new LinkState();
                        // The new link gets default credit and settle modes, a fresh handle from
                        // NextLinkHandle, and the shared address as its source. It is registered
                        // with the connection and the session before AttachLink, which unregisters
                        // it if the attach fails.
                        link.CopyFrom(this.defaultLink);
                        link.SetRemoteHandle(session.GetVersion());
                        link.SetName(this.linkName);
                        link.SetDeliveryId(this.NextLinkHandle());
                        link.SetState(0 /*Receiver*/);
                        link.SetSourceAddress(this.address);
                        link.SetMessageFormat(this.terminusDurability);
                        link.SetSession(session);
                        this.links.Add(link);
                        session.AddTrack(link);
                        this.AttachLink(link, true /*rollback-able*/);
                        break;
                    case 2: // Open_Sender
                        session = this.FindSessionByName(this.sessionName);

                        link = new LinkState();
                        link.CopyFrom(this.defaultLink);
                        link.SetRemoteHandle(session.GetVersion());
                        link.SetName(this.linkName);
                        link.SetDeliveryId(this.NextLinkHandle());
                        link.SetState(1 /*Sender*/);
                        link.SetTargetAddress(this.address);
                        link.SetMessageFormat(this.terminusDurability);

                        // A sender in settle mode 1 starts with zero credit.
                        if (this.senderSettleMode == 1)
                        {
                            link.SetCredit(0);
                        }

                        link.SetPendingCount(this.senderSettleMode);
                        link.SetSession(session); // attach Session
                        this.links.Add(link);
                        session.AddTrack(link);

                        this.AttachLink(link, true /*rollback-able*/);

                        flowReceived = false;
                        // After the attach, a link-level Flow tells the peer this sender's
                        // delivery count and credit.
                        this.SendFrame(this.BuildFlowFrame(session, link));

                        // RabbitMQ might not send an incoming Flow on its own.
                        if (StringHelper.ContainsIgnoreCase(peerProduct, "RabbitMQ"))
                        {
                            // For the matched peer product, the action does not return until some
                            // link Flow has arrived. There is no deadline, but CheckIdleTimeout
                            // can end the wait by throwing.
                            while (!flowReceived)
                            {
                                this.CheckIdleTimeout();
                            }
                        }

                        break;
                    case 7: // SendMessage
                        link = this.FindLinkByName(this.linkName);

                        // Adding MessageId if requested
                        if (this.generateMessageId)
                        {
                            // The id is written into the template, so the new message inherits it
                            // through CopyFrom.
                            this.messageTemplate.SetMessageId(this.GenerateMessageId());
                        }

                        message = new Message();
                        message.CopyFrom(this.messageTemplate);
                        message.SetSession(link.Session());
                        message.SetLink(link);
                        // Subscribing registers the message under its delivery id in the session,
                        // so dispositions from the peer can find it.
                        message.Session().Subscribe(message);
                        message.SetDirection(1); // Ready
                        this.outgoingMessages.Add(message);

                        // A positive Timeout sends the whole message and waits for settlement.
                        // Timeout 0 sends one chunk now and leaves the rest to CheckIdleTimeout.
                        if (this.Timeout() > 0)
                        {
                            this.SendBlocking(message); // blocking-send
                        }
                        else
                        {
                            this.SendNonBlocking(message); // non-blocking-send
                        }
                        break;
                    case 4: // CloseReceiver
                        link = this.FindLinkByName(this.linkName);

                        // Detaches any link by name, not only receivers. It waits until the peer's
                        // Detach moves the link to state 6, then unregisters it.
                        this.SendFrame(this.BuildDetachFrame(link));
                        link.SetUnsettledCount(4); // Close_Sent

                        // receiving 'DETACH'
                        while (link.UnsettledCount() != 6 /*Closed*/)
                        {
                            this.DoEvents(); // non-blocking receive
                        }
                        this.RemoveLink(link);
                        break;
                    case 5: // CloseSession
                        session = this.FindSessionByName(this.sessionName);
                        this.SendFrame(this.BuildEndFrame(session.GetVersion()));
                        session.SetMode(4); // End_Sent

                        // RabbitMQ may not send End on time, so waiting is limited by the timeout.
                        if (StringHelper.ContainsIgnoreCase(peerProduct, "RabbitMQ"))
                        {
                            // The wait is capped at Timeout seconds, for example 60 gives 60000
                            // ms. With Timeout 0 the deadline has already passed and the session
                            // is removed at once.
                            deadline = IoUtil.UtcNowMillis() + (this.Timeout() * 1000);
                            while (session.GetMode() != 5 /*Ended*/ && IoUtil.UtcNowMillis() < deadline)
                            {
                                this.DoEvents();
                            }
                        }
                        else
                        {
                            // receiving 'END'
                            while (session.GetMode() != 5 /*Ended*/)
                            {
                                this.DoEvents(); // non-blocking-receive
                            }
                        }
                        // The session and all its links are removed whether or not the peer's End
                        // arrived.
                        this.RemoveSession(session);
                        break;
                    case 6: // CloseConnection
                        // Waits until the peer's Close moves the state to 13. HandleFrame also
                        // closes the transport at that point.
                        this.SendFrame(this.BuildCloseFrame());
                        this.state = 11; // Close_Sent

                        while (this.state != 13 /*Closed*/)
                        {
                            this.DoEvents();
                        }
                        break;
                    case 8: // FetchMessage
                        link = this.FindLinkByName(this.linkName);

                        // Grants a single credit with drain off, so the peer may deliver one
                        // message. A received transfer then consumes that credit.
                        link.SetCredit(1); // credit = 1.
                        link.SetDrain(false);
                        this.SendFrame(this.BuildFlowFrame(link.Session(), link));

                        // For example fetchTimeout 60 sets the deadline 60000 ms from now, and
                        // fetchTimeout 0 waits with no limit.
                        deadline = fetchTimeout == 0 ? long.MaxValue : IoUtil.UtcNowMillis() + (this.fetchTimeout * 1000);

                        while (IoUtil.UtcNowMillis() < deadline && link.Credit() > 0)
                        {
                            this.CheckIdleTimeout();
                        }

                        // Credit is still left, so no message came. A drain Flow asks the peer to
                        // use up or return the credit, and its echoed Flow sets the credit to 0 in
                        // HandleLinkFrame before 201 is thrown.
                        if (link.Credit() > 0)
                        {
                            link.SetDrain(true);
                            this.SendFrame(this.BuildFlowFrame(link.Session(), link));

                            while (link.Credit() > 0)
                            {
                                this.CheckIdleTimeout();
                            }

                            throw new ArchiveException(201, "Fetch message timeout; did not receive a message from the AMQP peer.");
                        }
                        break;
                }
            }
            finally
            {
                if (locked)
                {
                    Monitor.Exit(syncRoot);
                }
            }
        }

        /// <summary>
        /// Sends one frame in order behind any leftover bytes. On a would-block (135) every link is
        /// flagged BlockedByTcp. If part of the frame went out, the unsent tail is queued in
        /// pendingBuffer and the call returns normally. A would-block with nothing sent, and any
        /// other error, are rethrown.
        /// </summary>
        private void SendFrame(AmqpFrame frame)
        {
            bool locked = false;
            object syncRoot = SyncRoot;

            try
            {
                Monitor.Enter(syncRoot, ref locked);
                // Another thread may be in the middle of a send. This one polls in 20 ms waits
                // until the flag clears.
                while (this.sending)
                {
                    SystemUtils.WaitMonitor(SyncRoot, 20);
                }
                this.sending = true;

                try
                {
                    // Leftover bytes from an earlier frame must leave before this frame's bytes.
                    // If they still cannot go, the flag is cleared and the error is raised before
                    // this frame is sent.
                    this.FlushPending(); // Send all pending data.
                }
                catch (ArchiveException)
                {
                    this.sending = false;
                    throw;
                }

                try
                {
                    this.SendBytes(frame.ToBytes());
                }
                catch (ArchiveException exception)
                {
                    if (exception.ErrorCode() == 135)
                    {
                        for (int i = 0; i < this.links.Count; i++)
                        {
                            ((LinkState)this.links[i]).UpdateStateFlags(2 /*BlockedByTcp*/);
                        }
                    }

                    if (exception.ErrorCode() == 135 && this.BytesSent() > 0)
                    { // partial send completion
                        byte[] bytes = frame.ToBytes();
                        // For example with a 1000-byte frame and BytesSent 400, the last 600 bytes
                        // are queued for the next FlushPending.
                        this.pendingBuffer.AppendRange(bytes, this.BytesSent(), bytes.Length - this.BytesSent());
                        this.LogInfo("TCP would block. " + this.BytesSent() +
                          " out of " + bytes.Length + " bytes sent successfully.");
                    }
                    else // remote connection dropped or any other system error.
                    {
                        this.LogDebug("Failed to send frame.", "Frame");
                        throw;
                    }
                }
                finally
                {
                    this.sending = false;
                }

                if (remoteIdleTimeout > 0)
                {
                    // Any outgoing frame counts as traffic, so the heartbeat timer restarts here.
                    heartbeatDeadline = IoUtil.UtcNowMillis() + remoteIdleTimeout / 2;
                }

                this.TraceFrame(frame, true);
            }
            finally
            {
                if (locked)
                {
                    Monitor.Exit(syncRoot);
                }
            }
        }

        /// <summary>
        /// Sends all leftover bytes at once. In non-blocking mode (Timeout 0) with an unwritable
        /// socket it throws 135 and leaves the buffer untouched. After a partial send it puts the
        /// unsent tail back and rethrows.
        /// </summary>
        private void FlushPending()
        {
            if (this.pendingBuffer.Length() == 0)
            {
                return; // Nothing to send.
            }

            if (this.Timeout() == 0 && !base.IsWritable())
            { // non-blocking mode
                throw new ArchiveException(135, "Operation would block.");
            }

            // The buffer is emptied before sending, so a partial send can append just its
            // remainder below.
            byte[] bytes = this.pendingBuffer.ToArray();
            this.pendingBuffer.ResetCapacity();
            try
            {
                this.SendBytes(bytes);

                this.LogInfo("Successfully sent all " + bytes.Length + " leftover bytes.");
            }
            catch (ArchiveException exception)
            {
                if (exception.ErrorCode() == 135)
                { // partially sent, saving.
                    this.pendingBuffer.AppendRange(bytes, this.BytesSent(), bytes.Length - this.BytesSent());

                    this.LogInfo("Successfully sent " + this.BytesSent() + " leftover bytes; " + this.pendingBuffer.Length() + " bytes still remain.");
                }

                throw;
            }
        }

        /// <summary>
        /// Every incoming frame extends the idle deadline and is traced, then handled according to
        /// the connection state. Protocol errors from this method or from the session and link
        /// handlers are caught below and passed to ReportError, so they do not reach
        /// ProcessIncomingBytes.
        /// </summary>
        private void HandleFrame(AmqpFrame frame)
        {
            if (this.IdleTimeout() > 0)
            { // Max Idle Timeout specified.
                this.idleDeadline = IoUtil.UtcNowMillis() + ((this.IdleTimeout() + 1) * 1000);
            }

            this.TraceFrame(frame, false);

            bool locked = false;
            object syncRoot = SyncRoot;
            try
            {
                Monitor.Enter(syncRoot, ref locked);
                try
                {
                    switch (this.state)
                    {
                        case 15: // SASL_Opening
                            {
                                // Stops with a protocol error unless the peer offers the mechanism
                                // that authScheme selects.
                                ExpectFrame(frame, 64 /*SASL_MECHANISM*/);

                                string[] mechanisms = ((SaslMechanisms)frame.Body()).Mechanisms();

                                this.CheckSaslMechanisms(mechanisms);

                                this.SendFrame(this.BuildSaslInitFrame());
                                this.state = 17; // SASL_Init_Sent
                                break;
                            }
                        // This case is entered in state 17, the value set just above after sending
                        // the SASL init.
                        case 17: // SASL_Result
                            {
                                ExpectFrame(frame, 68 /*SASL_OUTCOME*/);

                                int code = ((SaslOutcome)frame.Body()).Code(); // 0 on success
                                if (code != 0)
                                {
                                    throw new ArchiveException(602, this.GetSaslOutcomeText(code));
                                }

                                // After SASL success the peer sends a second, plain AMQP header.
                                // The same header-matching path in ProcessIncomingBytes then moves
                                // the state from 2 to 3.
                                this.awaitingHeader = true;

                                this.SendBytes(AmqpHeader); // resend AMQP header.
                                this.state = 2; // Header_Sent
                                break;
                            }
                        case 7: // Open_Sent
                            {
                                ExpectFrame(frame, 16 /*OPEN*/);

                                Open2 open = (Open2)frame.Body();

                                // Takes the smaller value on each side. For example a peer
                                // channel-max of 255 against a local 65535 gives 255, and a peer
                                // frame size of 65536 against a local 2147483647 gives 65536.
                                this.channelMax = open.ChannelMax() > this.maxSessionCount ? this.maxSessionCount : open.ChannelMax();

                                this.negotiatedFrameSize = open.MaxFrameSize() > this.maxFrameSize ? this.maxFrameSize : open.MaxFrameSize();

                                // Heartbeat
                                this.remoteIdleTimeout = open.IdleTimeout();

                                // The product name is kept only when the peer's Open sends a
                                // "product" property.
                                Hashtable properties = open.Properties();
                                if (properties != null && SystemUtils.SyncGet(properties, "product") != null)
                                {
                                    this.peerProduct = (string)SystemUtils.SyncGet(properties, "product");
                                }

                                this.state = 9; // Opened

                                break;
                            }
                        case 9:  // Opened
                            {
                                long code = frame.Descriptor();
                                // Session-level performatives are routed to the session they
                                // belong to. Any other descriptor except CLOSE and EMPTY is
                                // ignored in this state.
                                if (code == 17 /*BEGIN*/
                                  || code == 23 /*END*/
                                  || code == 18 /*ATTACH*/
                                  || code == 22 /*DETACH*/
                                  || code == 19 /*FLOW*/
                                  || code == 21 /*DISPOSITION*/
                                  || code == 20 /*TRANSFER*/)
                                {
                                    SessionState session;
                                    if (code == 17 /*BEGIN*/)
                                    {
                                        // The peer's Begin reply names this side's local channel
                                        // in its remote-channel field, because the session has no
                                        // recorded remote channel until this frame.
                                        int channel = ((Begin2)frame.Body()).RemoteChannel();
                                        session = this.FindSessionByChannel(channel);
                                        if (session == null)
                                        {
                                            throw new ArchiveException(600, "No session with local channel Id '" + channel
                                              + "' exists.");
                                        }
                                    }
                                    else
                                    {
                                        // Later frames arrive on the peer's channel, which is
                                        // matched against the channel recorded from its Begin.
                                        session = this.FindSessionByRemoteChannel(frame.Channel());
                                        if (session == null)
                                        {
                                            throw new ArchiveException(600, "No session with remote channel Id '" + frame.Channel()
                                              + "' exists.");
                                        }
                                    }

                                    this.HandleSessionFrame(session, frame);
                                }
                                else if (frame.Descriptor() == 24 /*CLOSE*/)
                                { // fully closed.
                                    // The peer started the close, so a Close is echoed before the
                                    // transport is closed and all sessions and links are dropped
                                    // locally.
                                    this.SendFrame(this.BuildCloseFrame());
                                    base.ChangeConnectionState(false);

                                    this.sessions.Clear();
                                    this.links.Clear();

                                    Error error = ((Close)frame.Body()).Error();
                                    if (error == null)
                                    { // normal close
                                        this.NotifyDiagnostic("Disconnected from AMQP peer.", 0, "OK", "");
                                        this.NotifyClosed(0, "OK");
                                    }
                                    else
                                    { // Error occurred
                                        throw new ArchiveException(600, this.FormatError(error, 0));
                                    }

                                    this.state = 13; // Closed
                                }
                                else if (frame.Descriptor() == 0 /*EMPTY*/)
                                {
                                    // An incoming empty frame is answered with an empty frame.
                                    this.SendFrame(this.BuildEmptyFrame()); // heartbeat
                                }
                                break;
                            }
                        case 11: // Close_Sent
                            {
                                // After sending Close, every frame except the peer's Close is
                                // ignored.
                                if (frame.Descriptor() != 24 /*CLOSE*/)
                                {
                                    return;
                                }
                                base.ChangeConnectionState(false);

                                this.sessions.Clear();
                                this.links.Clear();

                                Error error = ((Close)frame.Body()).Error();
                                if (error == null)
                                { // normal close
                                    this.NotifyDiagnostic("Disconnected from AMQP peer.", 0, "OK", "");
                                    this.NotifyClosed(0, "OK");
                                }
                                else
                                { // Error occurred
                                    throw new ArchiveException(600, this.FormatError(error, 0));
                                }

                                this.state = 13; // Closed
                                break;
                            }
                        case 12: // Close_Received
                        case 13: // Closed
                            break;
                        // Any frame in the idle, connecting, header-wait or SASL-header states is
                        // a protocol error.
                        default:
                            throw new ArchiveException(600, "AMQP protocol error.");
                    }
                }
                catch (ArchiveException exception)
                {
                    this.ReportError(exception);
                }
            }
            finally
            {
                if (locked)
                {
                    Monitor.Exit(syncRoot);
                }
            }
        }

        /// <summary>
        /// Handles a frame according to the session mode: 1 Begin_Sent, 3 Opened, 4 End_Sent.
        /// Frames for sessions in any other mode are ignored.
        /// </summary>
        private void HandleSessionFrame(SessionState session, AmqpFrame frame)
        {
            switch (session.GetMode())
            {
                case 1: // Begin_Sent
                    {
                        ExpectFrame(frame, 17 /*BEGIN*/);

                        // The peer's channel is stored through SetPriority, and
                        // FindSessionByRemoteChannel matches on it.
                        session.SetPriority(frame.Channel()); // save remote channel

                        Begin2 begin = (Begin2)frame.Body();

                        // Keeps the peer's next-outgoing-id and windows. The handle limit becomes
                        // the smaller of the peer's handle-max and the session's own capacity.
                        session.SetRetries(begin.NextOutgoingId());
                        session.SetDeadline(begin.IncomingWindow());
                        session.SetPending(begin.OutgoingWindow());
                        session.SetCapacity(begin.HandleMax() > session.GetCapacity() ? session.GetCapacity() : begin.HandleMax());

                        session.SetMode(3 /*Opened*/);
                        break;
                    }
                case 3: // Opened
                    {
                        long code = frame.Descriptor();
                        if (code == 18 /*ATTACH*/ || code == 22 /*DETACH*/)
                        {
                            LinkState link = null;
                            if (code == 18 /*ATTACH*/)
                            {
                                Attach attach = (Attach)frame.Body();

                                // ATTACH is matched by link name across all links, while DETACH is
                                // matched by handle among this session's tracks.
                                link = this.FindLinkByName(attach.Name());
                                if (link == null)
                                {
                                    throw new ArchiveException(600, "No link with name '" + attach.Name() + "' exists.");
                                }
                            }
                            if (code == 22 /*DETACH*/)
                            {
                                long handle = ((Detach)frame.Body()).Handle();
                                link = session.FindTrack(handle);
                                if (link == null)
                                {
                                    throw new ArchiveException(600, "No link with handle '" + handle + "' exists.");
                                }
                            }

                            this.HandleLinkFrame(session, link, frame);
                        }
                        else if (code == 19 /*FLOW*/)
                        {
                            this.LogInfo("Flow frame received; updating state for session '" + session.GetLabel() + "'.");

                            Flow flow = (Flow)frame.Body();

                            if (flow.HasNextOutgoingId())
                            {
                                session.SetRetries(flow.NextOutgoingId());
                            }
                            if (flow.HasOutgoingWindow())
                            {
                                session.SetPending(flow.OutgoingWindow());
                            }
                            if (flow.HasNextIncomingId())
                            {
                                // The remaining outgoing window is the peer's next-incoming-id +
                                // incoming-window - this side's next outgoing id. For example 10 +
                                // 100 - 15 = 95 more transfers may be sent.
                                session.SetDeadline(flow.NextIncomingId() + flow.IncomingWindow() - session.GetTicks());
                            }
                            else
                            {
                                throw new ArchiveException(600, "Malformed flow frame received; the 'next-incoming-id' field is missing.");
                            }

                            // Window changes can unblock or block links, so every track is
                            // re-flagged with code 1 and changed links are reported.
                            for (int i = 0; i < session.GetTrackCount(); i++)
                            {
                                LinkState track = session.GetTrack(i);
                                if (track.UpdateStateFlags(1))
                                {
                                    this.NotifyLinkStateChanged(track.Name());
                                }
                            }

                            // A Flow that names a handle also updates that link's credit.
                            if (flow.HasHandle())
                            {
                                LinkState link = session.FindTrack(flow.Handle());

                                this.HandleLinkFrame(session, link, frame);
                            }
                        }
                        else if (code == 21 /*DISPOSITION*/)
                        {
                            Disposition disposition = (Disposition)frame.Body();

                            // Only the first delivery id is used to find the owning link. Outgoing
                            // subscribers are checked first, then incoming deliveries, and the
                            // link handler then walks the whole range.
                            long first = disposition.First();
                            long last = disposition.HasLast() ? disposition.Last() : first;

                            for (long id = first; id <= last; id++)
                            {
                                Message message = session.FindSubscriber(id);
                                if (message == null)
                                {
                                    message = this.FindIncomingMessageByDeliveryId(id);
                                }

                                if (message == null)
                                {
                                    // An unknown first id is reported as an error event rather
                                    // than thrown.
                                    this.NotifyError(600, "Malformed disposition frame received.");
                                    break;
                                }

                                this.HandleLinkFrame(session, message.Link(), frame);
                                break; // the link handles the whole range
                            }
                        }
                        else if (code == 20 /*TRANSFER*/)
                        {
                            LinkState link = session.FindTrack(((Transfer)frame.Body()).Handle());

                            this.HandleLinkFrame(session, link, frame);
                        }
                        else if (code == 23 /*END*/)
                        {
                            // An End started by the peer is echoed. The session and its links are
                            // removed before any carried error is thrown, so cleanup happens
                            // either way.
                            this.SendFrame(this.BuildEndFrame(session.GetVersion()));

                            Error error = ((End2)frame.Body()).Error();

                            session.SetMode(5 /*Ended*/);
                            this.RemoveSession(session);

                            if (error != null)
                            {
                                throw new ArchiveException(600, this.FormatError(error, 1));
                            }
                        }
                        break;
                    }
                case 4: // End_Sent
                    {
                        if (frame.Descriptor() != 23 /*END*/)
                        {
                            break;
                        }

                        // An error End is thrown before the mode changes to 5.
                        Error error = ((End2)frame.Body()).Error();
                        if (error != null)
                        {
                            throw new ArchiveException(600, this.FormatError(error, 1));
                        }

                        session.SetMode(5 /*Ended*/);
                        break;
                    }
            }
        }

        /// <summary>
        /// Handles a frame according to the link state stored in UnsettledCount: 1 Attach_Sent, 3
        /// Opened, 4 Close_Sent, 6 Closed. Frames for links in any other state are ignored.
        /// </summary>
        private void HandleLinkFrame(SessionState session, LinkState link, AmqpFrame frame)
        {
            switch (link.UnsettledCount())
            {
                case 1: // Attach_Sent
                    {
                        ExpectFrame(frame, 18 /*ATTACH*/);

                        Attach attach = (Attach)frame.Body();

                        if (!link.Name().Equals(attach.Name()))
                        {
                            throw new ArchiveException(600,
                              "Malformed attach frame; the local and remote link names do not match.");
                        }

                        // The peer's handle for this link is kept through SetLastDeliveryId.
                        link.SetLastDeliveryId(attach.Handle());
                        // The Attach role flag becomes 1 or 0. A peer reporting the same role as
                        // this link, read through GetText, is rejected.
                        int role = attach.Role() ? 1 : 0;

                        if (role == link.GetText())
                        {
                            throw new ArchiveException(600,
                              "Malformed attach frame; the local and remote link roles are the same.");
                        }

                        if (attach.HasMaxMessageSize())
                        {
                            // The smaller of the two max message sizes wins. NextTransferFrame
                            // chunks outgoing messages by it.
                            link.SetMaxMessageSize(attach.MaxMessageSize() > link.MaxMessageSize() ? link.MaxMessageSize() : attach.MaxMessageSize());
                        }

                        // A receiver adopts the peer's sender and receiver settle modes and its
                        // initial delivery count. For the other role, an Attach with no source is
                        // taken to mean the remote queue is missing.
                        if (link.GetText() == 1 /*Receiver*/)
                        {
                            if (attach.HasSndSettleMode())
                            {
                                link.SetRcvSettleMode(attach.SndSettleMode());
                            }
                            if (attach.HasRcvSettleMode())
                            {
                                link.SetSettleMode(attach.RcvSettleMode());
                            }
                            if (attach.HasInitialDeliveryCount())
                            {
                                link.SetDeliveryCount((int)attach.InitialDeliveryCount());
                            }
                        }
                        else if (!attach.HasSource())
                        {
                            throw new ArchiveException(600, "Remote queue does not exist");
                        }

                        link.SetUnsettledCount(3 /*Opened*/);
                        break;
                    }
                case 3: // Opened
                    {
                        long code = frame.Descriptor();

                        if (code == 19 /*FLOW*/)
                        {
                            this.LogInfo("Flow frame received; updating state for link '" + link.Name() + "'.");

                            Flow flow = (Flow)frame.Body();

                            // Any link Flow counts, which ends the wait in Open_Sender.
                            flowReceived = true;

                            if (link.GetText() == 0 /*Sender*/)
                            {
                                if (flow.HasLinkCredit())
                                {
                                    // Credit is peer delivery-count + link-credit - local
                                    // delivery-count. For example 5 + 10 - 8 = 7 transfers may
                                    // still be sent.
                                    link.SetCredit(flow.DeliveryCount() + flow.LinkCredit() - link.DeliveryCount());
                                }
                                link.SetDrain(flow.Echo());
                            }
                            else
                            {
                                if (flow.HasDeliveryCount())
                                {
                                    link.SetDeliveryCount(flow.DeliveryCount());
                                }
                                if (flow.HasLinkCredit())
                                {
                                    link.SetCredit(flow.LinkCredit());
                                }
                                if (flow.HasAvailable())
                                {
                                    link.SetHandle(flow.Available());
                                }
                                // An echoed Flow answers a drain, and zero credit ends the drain
                                // wait in FetchMessage.
                                if (flow.Echo())
                                {
                                    link.SetCredit(0);
                                }
                            }

                            if (link.UpdateStateFlags(0))
                            {
                                this.NotifyLinkStateChanged(link.Name());
                            }
                        }
                        else if (code == 21 /*DISPOSITION*/)
                        {
                            Disposition disposition = (Disposition)frame.Body();

                            long first = disposition.First();
                            long last = disposition.HasLast() ? disposition.Last() : first; // Last is set if multiple transfers are covered at once.

                            DeliveryState remoteState = disposition.State();

                            if (link.GetText() == 0 /*Sender*/)
                            { // settled by receiver feedback.
                                // Walks first to last and stops at the first id with no subscribed
                                // message. For example first 3 and last 5 handles ids 3, 4 and 5.
                                // Removing a message from outgoingMessages ends the SendBlocking
                                // wait for it.
                                for (long id = first; id <= last; id++)
                                {
                                    Message message = session.FindSubscriber(id);
                                    if (message == null)
                                    {
                                        break;
                                    }

                                    if (disposition.Settled())
                                    {
                                        message.SetFlags(2);
                                    }

                                    session.Unsubscribe(id);

                                    // The remote outcome is visible in deliveryState only during
                                    // the NotifyDelivery call, and is reset right after.
                                    this.deliveryState.CopyFrom(remoteState);
                                    this.NotifyDelivery(session.GetLabel(), link.Name(), message.GetIsDirectory(), 1, remoteState.DescriptorIndex());
                                    this.deliveryState.Reset();

                                    this.outgoingMessages.Remove(message);

                                    this.NotifyDispositionUpdate(session.GetLabel(), link.Name(), message.GetIsDirectory());
                                }
                            }
                            else
                            { // settled by local processing.
                                for (long id = first; id <= last; id++)
                                {
                                    Message message = this.FindIncomingMessageByDeliveryId(id);
                                    if (message == null)
                                    {
                                        break;
                                    }

                                    // The peer has settled an incoming delivery that was held
                                    // unsettled. It becomes lastMessage and leaves
                                    // incomingMessages.
                                    message.SetIsAvailable(true);

                                    lastMessage = message;
                                    incomingMessages.Remove(message);

                                    this.deliveryState.CopyFrom(remoteState);
                                    this.NotifyDelivery(session.GetLabel(), link.Name(), message.GetIsDirectory(), 1, remoteState.DescriptorIndex());
                                    this.deliveryState.Reset();

                                    this.NotifyTransferWithStates(session.GetLabel(), link.Name(), message.GetIsDirectory(), new int[1]);
                                }
                            }
                        }
                        else if (code == 20 /*TRANSFER*/)
                        {
                            Transfer transfer = (Transfer)frame.Body();

                            // ConsumeStart runs for every transfer frame, but link credit is
                            // consumed only on the frame that ends a delivery (more is false).
                            session.ConsumeStart();

                            if (!transfer.More())
                            {
                                link.ConsumeCreditOnly();
                            }

                            // Continuation frames may leave out the delivery id. With -1, the
                            // newest incoming message on that handle is taken, because the list is
                            // scanned from its end.
                            Message message = this.FindIncomingMessage(transfer.Handle(), transfer.HasDeliveryId() ? transfer.DeliveryId() : -1);

                            if (message == null)
                            {
                                message = new Message();

                                message.SetDirection(2); // Transferring
                                message.SetConnection(this);
                                message.SetSession(session);
                                message.SetLink(link);
                                // The delivery id is kept through SetMessageSize. Dispositions and
                                // Unsubscribe later read it back through MessageSize.
                                message.SetMessageSize(transfer.DeliveryId());

                                this.incomingMessages.Add(message);
                            }

                            message.AddSection(frame);
                            // A settled flag on any frame of the delivery marks the message
                            // complete, and IsComplete is then read as settled.
                            if (transfer.Settled())
                            {
                                message.SetIsComplete(true);
                            }

                            if (!transfer.More())
                            {
                                // The settled flag must agree with the sender settle mode agreed
                                // at attach: mode 0 never settles and mode 1 always does.
                                if (message.IsComplete() && link.RcvSettleMode() == 0 /*sender 'Unsettled'*/)
                                {
                                    throw new ArchiveException(600, "Sender's settle mode is 'unsettled', but a settled message was received.");
                                }

                                if (!message.IsComplete() && link.RcvSettleMode() == 1 /*sender 'Settled'*/)
                                {
                                    throw new ArchiveException(600, "Sender's settle mode is 'settled', but an unsettled message was received.");
                                }

                                // With sender mode 2 each transfer carries its own receiver settle
                                // mode. Otherwise the link's mode from the attach applies.
                                int receiverSettleMode = link.RcvSettleMode() == 2 /*sender 'Mixed'*/ ? transfer.RcvSettleMode() : link.IsEnabled();

                                message.DecodeSections();

                                // In mode 0 the delivery goes to the listener right away.
                                // deliveryState is put into event-handler mode so the listener can
                                // pick the outcome.
                                if (receiverSettleMode == 0)
                                { // Auto-settle
                                    message.SetIsAvailable(message.IsComplete());

                                    lastMessage = message;
                                    incomingMessages.Remove(message);

                                    int[] states = new int[1];

                                    this.deliveryState.Reset();
                                    this.deliveryState.SetInEventHandler(true);

                                    this.NotifyTransferWithStates(session.GetLabel(), link.Name(), message.GetIsDirectory(), states /*outcome is returned*/);

                                    // Only a delivery the peer left unsettled needs an answer. The
                                    // listener's states[0] must be 0 to 3, and it is sent back as
                                    // a settled disposition.
                                    if (!(message.IsComplete() || link.RcvSettleMode() == 1))
                                    {
                                        if (states[0] < 0 || states[0] > 3)
                                        {
                                            throw new ArchiveException(202, "Invalid message state '" + states[0] + "'.");
                                        }

                                        this.deliveryState.SetStateCode(states[0]);

                                        this.SendFrame(this.BuildDispositionFrame(1, message.MessageSize(), true,
                                          session.GetVersion(), this.deliveryState));

                                        this.NotifyDelivery(session.GetLabel(), link.Name(), message.GetIsDirectory(), 0, deliveryState.DescriptorIndex());
                                        this.deliveryState.Reset();
                                    }
                                }
                                else
                                {
                                    // In the other mode an unsettled disposition with an empty
                                    // state is sent, and the message stays in incomingMessages
                                    // until the peer's own disposition settles it.
                                    this.deliveryState.Reset();
                                    this.SendFrame(this.BuildDispositionFrame(1, message.MessageSize(), false, session.GetVersion(), this.deliveryState));

                                    this.NotifyDelivery(session.GetLabel(), link.Name(), message.GetIsDirectory(), 0, this.deliveryState.DescriptorIndex());
                                }
                            }

                            // Auto-flow: check incoming-window and link credit.
                            if (link.PendingCount() == 0)
                            {
                                // Incoming-window check
                                if (session.GetStartMarker() <= 0)
                                {
                                    // When the incoming window is used up, both windows go back to
                                    // their defaults and a session-only Flow announces them.
                                    this.LogInfo("Incoming window has dropped below threshold; sending a flow frame to update it to " + this.defaultSession.GetStartMarker() + ".");

                                    session.SetStartMarker(this.defaultSession.GetStartMarker());
                                    session.SetCursor(this.defaultSession.GetCursor());

                                    this.SendFrame(this.BuildFlowFrame(session, null));
                                }

                                // Link credit check
                                if (link.Credit() <= link.CreditLimit())
                                {
                                    this.LogInfo("Link credit has dropped below threshold; sending a flow frame to update it to " + this.defaultLink.Credit() + ".");

                                    link.SetCredit(link.Prefetch());
                                    this.SendFrame(this.BuildFlowFrame(session, link));
                                }
                            }
                        }
                        else if (code == 22 /*DETACH*/)
                        {
                            // Send back detach frame.
                            this.SendFrame(this.BuildDetachFrame(link));
                            // A Detach started by the peer is echoed and the link is unregistered
                            // before any carried error is thrown.
                            link.SetUnsettledCount(6 /*Closed*/);

                            this.RemoveLink(link); // remove from Link list.

                            Error error = ((Detach)frame.Body()).Error();
                            if (error != null)
                            {
                                throw new ArchiveException(600, this.FormatError(error, 2));
                            }
                        }
                        break;
                    }
                case 4: // Close_Sent
                    {
                        if (frame.Descriptor() != 22 /*DETACH*/)
                        {
                            break;
                        }

                        // An error Detach is thrown before the link reaches state 6.
                        Error error = ((Detach)frame.Body()).Error();
                        if (error != null)
                        {
                            throw new ArchiveException(600, this.FormatError(error, 2));
                        }

                        link.SetUnsettledCount(6 /*Closed*/);
                        break;
                    }
            }
        }

        /// <summary>
        /// Returns the next Transfer frame for an outgoing message, or null when all bytes are
        /// sent. Each frame is stored as a section of the message, and senders mark it mode 1 once
        /// it goes out, so a section still in mode 0 is returned again on the next call.
        /// </summary>
        private AmqpFrame NextTransferFrame(Message message)
        {
            // A section that has not been sent yet is returned first.
            for (int i = message.SectionCount() - 1; i >= 0; i--)
            {
                AmqpFrame section = message.GetSection(i);
                if (section.Mode() == 0)
                {
                    return section;
                }
            }

            if (message.RemainingLength() <= 0)
            {
                return null;
            }

            SessionState session = message.Session();
            LinkState link = message.Link();

            // The chunk size is the link's max message size, but never more than the negotiated
            // frame size minus 64. For example 1048576 against 65536 gives 65472; a 100000-byte
            // body then goes out as 65472 and 34528 bytes, the second with more false.
            int size = (int)link.MaxMessageSize();

            if (this.negotiatedFrameSize > 0 && size > this.negotiatedFrameSize)
            { // FrameSizeLimit
                size = (int)this.negotiatedFrameSize - 64; // header size
            }

            byte[] buffer = message.RemainingLength() > size
              ? new byte[size] : new byte[(int)message.RemainingLength()];

            // The ContentType/ContentEncoding check runs only before the first chunk has been
            // read.
            if (message.ReadPosition() == 0)
            {
                if (!(message.BodyType() == 16 || StringHelper.IsNullOrEmpty(message.ContentEncoding())
                  && StringHelper.IsNullOrEmpty(message.ContentType())))
                {
                    this.NotifyError(202, "Warning: ContentType and ContentEncoding are ignored when message's ValueType is mvtBinary (16).");
                }
            }

            message.ReadBytes(buffer, size);

            AmqpFrame frame = this.BuildTransferFrame(link, buffer);

            Transfer transfer = (Transfer)frame.Body();
            // Every chunk repeats the delivery id. more stays true while bytes remain, and in
            // mixed mode each message chooses settled for itself.
            transfer.SetDeliveryId(message.MessageSize());
            transfer.SetMore(message.RemainingLength() > 0);
            if (link.RcvSettleMode() == 2 /*Mixed*/)
            {
                transfer.SetSettled(message.IsAvailable());
            }

            message.AddSection(frame);
            frame.SetMessage(message);
            frame.SetLink(link);
            frame.SetSession(session);

            return frame;
        }

        /// <summary>
        /// Sends every chunk of the message, waiting through DoEvents while the link is not idle,
        /// which covers an exhausted outgoing window or no credit. It then either settles locally
        /// or waits until the peer's disposition removes the message from outgoingMessages. Any
        /// ArchiveException aborts the message before it is rethrown.
        /// </summary>
        private void SendBlocking(Message message)
        {
            this.LogInfo("Starting blocking send for message with delivery Id '" + message.MessageSize() + "'.");

            SessionState session = message.Session();
            LinkState link = message.Link();

            try
            {
                link.SetCurrentMessage(message);

                AmqpFrame frame;

                // Transfer all frames of the message.
                while ((frame = this.NextTransferFrame(message)) != null)
                {
                    if (!link.IsIdle())
                    {
                        if (session.GetDeadline() <= 0)
                        {
                            this.LogInfo("Outgoing window for session '" + session.GetLabel()
                              + "' has been consumed, waiting...");
                        }

                        if (link.Credit() <= 0)
                        {
                            this.LogInfo("All credit for link '" + link.Name() + "' has been consumed, waiting...");
                        }

                        // A link already flagged as sending is not held back; any other blocked
                        // link waits here until it becomes idle.
                        if (!link.IsSending())
                        {
                            while (!link.IsIdle())
                            {
                                this.DoEvents();
                            }
                        }
                    }

                    this.SendFrame(frame);

                    frame.SetMode(1); // Mode = once

                    // Each sent frame advances the session's outgoing position.
                    session.Advance();
                }

                // Credit is consumed once per message, after its last frame, which matches the
                // receiver side charging credit only when more is false.
                link.ConsumeCredit();

                message.SetFlags(1);

                // In settled mode, or in mixed mode for a message sent settled, no disposition
                // will come, so the message is unsubscribed and dropped right away.
                if (message.Link().RcvSettleMode() == 1 /*sender 'Settled'*/
                  || (message.Link().RcvSettleMode() == 2 && message.IsAvailable()))
                {
                    message.Session().Unsubscribe(message.MessageSize());
                    outgoingMessages.Remove(message);

                    this.NotifyDispositionUpdate(session.GetLabel(), link.Name(), message.GetIsDirectory());
                }
                else
                { // wait until the peer settles the message.
                    while (outgoingMessages.IndexOf(message) >= 0)
                    {
                        this.DoEvents();
                    }
                }

                link.SetCurrentMessage(null);

                this.LogInfo("Successfully sent message with delivery Id '" + message.MessageSize() + "'.");
            }
            catch (ArchiveException)
            {
                this.AbortMessage(message); // Send Abort frame
                throw;
            }
        }

        /// <summary>
        /// Sends at most one chunk per call. CheckIdleTimeout calls it again for the link's current
        /// message until the body is used up. A blocked link only logs why, and a would-block (135)
        /// returns quietly, leaving the chunk for a later call.
        /// </summary>
        private void SendNonBlocking(Message message)
        {
            this.LogInfo("Starting non-blocking send for message with delivery Id '" + message.MessageSize() + "'.");

            SessionState session = message.Session();
            LinkState link = message.Link();

            if (!(link.IsIdle() || link.IsSending()))
            {
                this.LogInfo(link.BuildBlockedMessage());
            }
            else
            {
                AmqpFrame frame = this.NextTransferFrame(message);
                link.SetCurrentMessage(message);
                link.UpdateStateFlags(4 /*Sending*/);

                try
                {
                    this.SendFrame(frame);

                    // The frame is marked sent only after SendFrame returns, so NextTransferFrame
                    // skips it next time.
                    frame.SetMode(1); // Mode = only once
                }
                catch (ArchiveException exception)
                {
                    if (exception.ErrorCode() != 135)
                    {
                        this.AbortMessage(message); // send ABORT frame
                        throw;
                    }

                    return; // data is queued; it is sent later.
                }

                // After the last chunk, credit is consumed, the current message cleared and the
                // link flagged with code 5, and a state change is reported.
                if (message.RemainingLength() <= 0)
                {
                    link.ConsumeCredit();
                    message.SetFlags(1);
                    link.SetCurrentMessage(null);

                    if (link.UpdateStateFlags(5))
                    {
                        this.NotifyLinkStateChanged(link.Name());
                    }

                    if (link.RcvSettleMode() == 1 /*Settled*/
                      || (link.RcvSettleMode() == 2 && message.IsAvailable()))
                    {
                        session.Unsubscribe(message.MessageSize());
                        outgoingMessages.Remove(message);

                        this.NotifyDispositionUpdate(session.GetLabel(), link.Name(), message.GetIsDirectory());
                    }
                }

                // Runs for every chunk sent, not only the last.
                session.Advance(); // session-window update

                this.LogInfo("Successfully sent message with delivery Id '" + message.MessageSize() + "'.");
            }
        }

        /// <summary>
        /// An aborted Transfer is sent only when the encoded body is larger than the link's max
        /// message size. In every case the message is dropped from outgoingMessages, cleared from
        /// its link and unsubscribed from its session.
        /// </summary>
        private void AbortMessage(Message message)
        {
            if (message.EncodedBytes().Length > message.Link().MaxMessageSize())
            {
                AmqpFrame frame = this.NextTransferFrame(message);
                ((Transfer)frame.Body()).SetAborted(true); // Abort flag
                this.SendFrame(frame); // Send Abort frame
            }

            this.outgoingMessages.Remove(message);
            message.Link().SetCurrentMessage(null);
            message.Session().Unsubscribe(message.MessageSize());
        }

        /// <summary>
        /// Traces are built only at debug level 3 or above. The hex dump covers whole frames,
        /// message payloads included, except SASL_INIT.
        /// </summary>
        private void TraceFrame(AmqpFrame frame, bool outgoing)
        {
            if (this.LogLevel() < 3 /*log-debug*/)
            {
                return;
            }

            TextBuilder builder = new TextBuilder();

            long code = frame.Descriptor();

            builder.AppendFormat("[AMQP] %s packet type (%d) %s.\r\n", new object[] { outgoing ? "Outgoing" : "Incoming", (int)code, GetPerformativeName(code) });

            if (code != 65 /*SASL_INIT carries credentials*/)
            {
                builder.AppendHexDump(frame.ToBytes());
            }
            this.WriteTrace(3 /*Debug*/, builder.ToText(), "Frame");
        }

        private void LogInfo(string message)
        {
            this.Log(1 /*Info*/, message, "Info");
        }

        private void LogDebug(string message, string category)
        {
            this.Log(3 /*Debug*/, message, category);
        }

        /// <summary>
        /// Levels count upward in detail: 1 Info, 3 Debug. A message is written only when its level
        /// is at or below the configured LogLevel.
        /// </summary>
        private void Log(int level, string message, string category)
        {
            if (level <= this.LogLevel())
            {
                this.WriteTrace(level, message, category);
            }
        }

        // --- Helpers ---
        public static string GetPerformativeName(long code)
        {
            switch (code)
            {
                case 0:
                    return "EMPTY";
                case 16:
                    return "OPEN";
                case 17:
                    return "BEGIN";
                case 18:
                    return "ATTACH";
                case 20:
                    return "TRANSFER";
                case 19:
                    return "FLOW";
                case 21:
                    return "DISPOSITION";
                case 22:
                    return "DETACH";
                case 24:
                    return "CLOSE";
                case 23:
                    return "END";
                case 64:
                    return "SASL_MECHANISM";
                case 66:
                    return "SASL_CHALLENGE";
                case 65:
                    return "SASL_INIT";
                case 67:
                    return "SASL_RESPONSE";
                case 68:
                    return "SASL_OUTCOME";
                default:
                    return "UNKNOWN FRAME (" + code + ")";
            }
        }

        /// <summary>
        /// For example, expecting 16 and receiving 24 throws 600 with "Expected a OPEN frame, but
        /// received a CLOSE frame instead."
        /// </summary>
        public static void ExpectFrame(AmqpFrame frame, int code)
        {
            if (frame.Descriptor() != code)
            {
                string message = "Expected a " + GetPerformativeName(code)
                  + " frame, but received a " + GetPerformativeName(frame.Descriptor()) + " frame instead.";

                throw new ArchiveException(600, message);
            }
        }

        /// <summary>
        /// authScheme 1 must find ANONYMOUS among the mechanisms and any other scheme must find
        /// PLAIN. Matching is case-insensitive through invariant upper-casing, and a null list
        /// fails at once.
        /// </summary>
        private void CheckSaslMechanisms(string[] mechanisms)
        {
            if (mechanisms == null)
            {
                throw new ArchiveException(600, "AMQP peer doesn't support any SASL mechanisms.");
            }

            string mechanism = this.authScheme == 1 ? "ANONYMOUS" : "PLAIN";

            bool found = false;
            for (int i = 0; i < mechanisms.Length; i++)
            {
                if (mechanisms[i].ToUpper(CultureInfo.InvariantCulture).Equals(mechanism))
                {
                    found = true;
                    break;
                }
            }

            if (!found)
            {
                throw new ArchiveException(600,
                  "AMQP peer doesn't support the '" + mechanism + "' SASL mechanism.");
            }
        }

        private string GenerateContainerId()
        {
            // Millisecond time and hash code are joined with no separator.
            return IoUtil.UtcNowMillis() + "" + this.GetHashCode();
        }

        private string GenerateMessageId()
        {
            return StringHelper.NewId();
        }

        /// <summary>
        /// Builds the SASL init frame for authScheme 1, 2 or 3. It is sent only from state 15,
        /// which is reached only after the SASL header went out, so scheme 0 never gets here. Frame
        /// type 1 marks the frame as a SASL frame.
        /// </summary>
        private AmqpFrame BuildSaslInitFrame()
        {
            SaslInit init = new SaslInit();

            init.SetHostname(this.RemoteHost());

            if (this.authScheme == 1 /*Anonymous*/)
            {
                init.SetMechanism("ANONYMOUS");
                init.SetInitialResponse(StringHelper.GetBytes("ANONYMOUS"));
            }
            else if (this.authScheme == 2 /*Plain*/)
            {
                init.SetMechanism("PLAIN");

                SaslPlainEncoder encoder = new SaslPlainEncoder();
                // PLAIN packs the authorization identity, user and password into one initial
                // response through SaslPlainEncoder.
                string response = encoder.Encode(this.user, this.password, this.authorizationIdentity);
                init.SetInitialResponse(StringHelper.GetBytes(response));
            }
            else if (this.authScheme == 3)
            {
                init.SetMechanism("EXTERNAL");
                init.SetInitialResponse(ByteConstants.DefaultKey);
            }

            AmqpFrame frame = new AmqpFrame();
            frame.SetType(1 /*SASL*/);
            frame.SetBody(init);
            return frame;
        }

        private AmqpFrame BuildOpenFrame()
        {
            Open2 open = new Open2();

            if (this.containerId.Equals(""))
            {
                this.containerId = this.GenerateContainerId();
            }
            open.SetContainerId(this.containerId);
            open.SetHostname(this.RemoteHost());
            open.SetMaxFrameSize(this.maxFrameSize);
            open.SetChannelMax(this.maxSessionCount);
            // IdleTimeout is kept in seconds but sent in milliseconds, for example 30 becomes
            // 30000.
            open.SetIdleTimeout(this.IdleTimeout() * 1000);

            AmqpFrame frame = new AmqpFrame();
            frame.SetBody(open);
            return frame;
        }

        private AmqpFrame BuildCloseFrame()
        {
            Close close = new Close();

            AmqpFrame frame = new AmqpFrame();
            frame.SetBody(close);
            return frame;
        }

        /// <summary>
        /// The Begin frame carries the session's windows and next outgoing id, and goes out on the
        /// session's local channel. handle-max comes from maxLinkCount.
        /// </summary>
        private AmqpFrame BuildBeginFrame(SessionState session)
        {
            Begin2 begin = new Begin2();

            begin.SetNextOutgoingId(session.GetTicks());
            begin.SetIncomingWindow(session.GetStartMarker());
            begin.SetOutgoingWindow(session.GetCursor());
            begin.SetHandleMax(this.maxLinkCount);

            AmqpFrame frame = new AmqpFrame();
            frame.SetBody(begin);
            frame.SetChannel(session.GetVersion());
            return frame;
        }

        private AmqpFrame BuildEndFrame(int channel)
        {
            End2 end = new End2();

            AmqpFrame frame = new AmqpFrame();
            frame.SetBody(end);
            frame.SetChannel(channel);
            return frame;
        }

        private AmqpFrame BuildAttachFrame(LinkState link)
        {
            Attach attach = new Attach();
            attach.SetName(link.Name());
            attach.SetHandle(link.DeliveryId());
            // Role true marks a receiver. The settle modes are the same two fields that the peer's
            // Attach may overwrite for receivers.
            attach.SetRole(link.GetText() == 1 /*Receiver*/);
            attach.SetSndSettleMode(link.RcvSettleMode());
            attach.SetRcvSettleMode(link.IsEnabled());

            Source source = new Source();
            source.SetAddress(link.TargetAddress());

            Target target = new Target();
            target.SetAddress(link.SourceAddress());

            // A nonzero durability goes on the source when the link has a target address,
            // otherwise on the target.
            if (link.MessageFormat() != 0)
            {
                if (!StringHelper.IsNullOrEmpty(link.TargetAddress()))
                {
                    source.SetDurable(link.MessageFormat());
                }
                else
                {
                    target.SetDurable(link.MessageFormat());
                }
            }

            if (!StringHelper.IsNullOrEmpty(this.messageFilter) && link.GetText() == 1 /*Receiver*/)
            {
                source.SetSelectorFilter(this.messageFilter);
            }

            attach.SetSource(source);
            attach.SetTarget(target);
            attach.SetMaxMessageSize(link.MaxMessageSize());
            // The initial delivery count comes from SettledCount.
            attach.SetInitialDeliveryCount(link.SettledCount());

            AmqpFrame frame = new AmqpFrame();
            frame.SetBody(attach);
            frame.SetChannel(link.Session().GetVersion());
            return frame;
        }

        private AmqpFrame BuildDetachFrame(LinkState link)
        {
            Detach detach = new Detach();
            // closed is true, so the Detach closes the link rather than suspending it.
            detach.SetClosed(true); // Close = true
            detach.SetHandle(link.DeliveryId());

            AmqpFrame frame = new AmqpFrame();
            frame.SetBody(detach);
            frame.SetChannel(link.Session().GetVersion());
            return frame;
        }

        private AmqpFrame BuildTransferFrame(LinkState link, byte[] payload)
        {
            AmqpFrame frame = new AmqpFrame();

            Transfer transfer = new Transfer();
            transfer.SetHandle(link.DeliveryId());
            // The delivery tag is the link's delivery count in 4-byte form.
            transfer.SetDeliveryTag(StringHelper.ToBytes(link.DeliveryCount(), 4));
            transfer.SetSettled(link.RcvSettleMode() == 1 /*Settled*/);
            transfer.SetRcvSettleMode(link.IsEnabled());

            frame.SetBody(transfer);
            frame.SetPayload(payload);
            frame.SetChannel(link.Session().GetVersion());

            return frame;
        }

        /// <summary>
        /// Session fields are always filled. Link fields are added only when a link is given, so
        /// null produces the session-only Flow used to refill the incoming window.
        /// </summary>
        private AmqpFrame BuildFlowFrame(SessionState session, LinkState link)
        {
            AmqpFrame frame = new AmqpFrame();

            Flow flow = new Flow();

            flow.SetNextIncomingId(session.GetRetries());
            flow.SetIncomingWindow(session.GetStartMarker());
            flow.SetNextOutgoingId(session.GetTicks());
            flow.SetOutgoingWindow(session.GetCursor());

            if (link != null)
            {
                flow.SetHandle(link.DeliveryId());
                flow.SetDeliveryCount(link.DeliveryCount());
                flow.SetLinkCredit(link.Credit());
                flow.SetEcho(link.Drain());
            }

            frame.SetBody(flow);

            frame.SetChannel(session.GetVersion());

            return frame;
        }

        private AmqpFrame BuildDispositionFrame(int role, long deliveryId, bool settled, int channel, DeliveryState outcome)
        {
            AmqpFrame frame = new AmqpFrame();

            Disposition disposition = new Disposition();
            // Only first is set, so each disposition built here covers a single delivery.
            disposition.SetRole(role == 1 /*role = receiver*/);
            disposition.SetFirst(deliveryId);
            disposition.SetSettled(settled);
            disposition.SetState(outcome);

            frame.SetBody(disposition);
            frame.SetChannel(channel);

            return frame;
        }

        /// <summary>
        /// A frame with no body serves as the heartbeat.
        /// </summary>
        private AmqpFrame BuildEmptyFrame()
        {
            return new AmqpFrame();
        }

        /// <summary>
        /// Linear scans that return the first match or null. Callers that need a result check for
        /// null themselves.
        /// </summary>
        private SessionState FindSessionByName(string name)
        {
            for (int i = 0; i < this.sessions.Count; i++)
            {
                SessionState session = (SessionState)this.sessions[i];
                if (session.GetLabel().Equals(name))
                {
                    return session;
                }
            }

            return null;
        }

        /// <summary>
        /// Matches on the peer's channel, which HandleSessionFrame stored when the Begin reply
        /// arrived.
        /// </summary>
        private SessionState FindSessionByRemoteChannel(int channel)
        {
            for (int i = 0; i < this.sessions.Count; i++)
            {
                SessionState session = (SessionState)this.sessions[i];
                if (session.GetPriority() == channel)
                {
                    return session;
                }
            }

            return null;
        }

        /// <summary>
        /// Matches on the local channel given out by NextChannel.
        /// </summary>
        private SessionState FindSessionByChannel(int channel)
        {
            for (int i = 0; i < this.sessions.Count; i++)
            {
                SessionState session = (SessionState)this.sessions[i];
                if (session.GetVersion() == channel)
                {
                    return session;
                }
            }

            return null;
        }

        private LinkState FindLinkByName(string name)
        {
            for (int i = 0; i < this.links.Count; i++)
            {
                LinkState link = (LinkState)this.links[i];
                if (link.Name().Equals(name))
                {
                    return link;
                }
            }

            return null;
        }

        /// <summary>
        /// DeliveryId holds this side's handle for the link. NextLinkHandle uses this lookup to
        /// skip handles in use.
        /// </summary>
        private LinkState FindLinkByHandle(long handle)
        {
            for (int i = 0; i < this.links.Count; i++)
            {
                LinkState link = (LinkState)this.links[i];
                if (link.DeliveryId() == handle)
                {
                    return link;
                }
            }

            return null;
        }

        /// <summary>
        /// Scans from the newest message. With deliveryId -1, the first message on the handle wins;
        /// otherwise the delivery id in the message's first Transfer section must match too.
        /// </summary>
        private Message FindIncomingMessage(long handle, long deliveryId)
        {
            for (int i = this.incomingMessages.Count - 1; i >= 0; i--)
            {
                Message message = (Message)this.incomingMessages[i];

                if (message.Link().DeliveryId() == handle)
                {
                    if (deliveryId < 0)
                    {
                        return message;
                    }

                    Transfer transfer = (Transfer)message.GetSection(0).Body();
                    if (transfer.DeliveryId() == deliveryId)
                    {
                        return message;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Every incoming message has at least one section, because it is added to the list only
        /// after its first Transfer frame is appended.
        /// </summary>
        private Message FindIncomingMessageByDeliveryId(long deliveryId)
        {
            for (int i = this.incomingMessages.Count - 1; i >= 0; i--)
            {
                Message message = (Message)this.incomingMessages[i];
                Transfer transfer = (Transfer)message.GetSection(0).Body();

                if (transfer.DeliveryId() == deliveryId)
                {
                    return message;
                }
            }

            return null;
        }

        /// <summary>
        /// Maps a nonzero SASL outcome code to the text of error 602. Codes other than 1 to 4 give
        /// a generic text.
        /// </summary>
        private string GetSaslOutcomeText(int code)
        {
            switch (code)
            {
                case 1:
                    return "Connection authentication failed due to an unspecified problem with the supplied credentials.";
                case 2:
                    return "Connection authentication failed due to a system error.";
                case 3:
                    return "Connection authentication failed due to a system error that is unlikely to be corrected without intervention.";
                case 4:
                    return "Connection authentication failed due to a transient system error.";
                default:
                    return "Unknown SASL code.";
            }
        }

        /// <summary>
        /// scope 0 is connection, 1 session and 2 link, and chooses which extra conditions count as
        /// known. For example an unknown "x:y" with description "d" formats as "Condition: UNKNOWN
        /// ERROR CONDITION 'x:y'\r\nDescription: d".
        /// </summary>
        private string FormatError(Error error, int scope)
        {
            string condition = error.Condition();

            if (!this.IsKnownCondition(scope, condition))
            {
                condition = "UNKNOWN ERROR CONDITION '" + condition + "'";
            }
            string text = "Condition: " + condition;

            if (error.HasDescription())
            {
                text = text + "\r\nDescription: " + error.Description();
            }

            if (error.HasInfo())
            {
                text = text + "\r\nInfo:";
                Hashtable info = error.Info();
                IEnumerator keys = SystemUtils.GetSafeKeyEnumerator(info);
                while (keys.MoveNext())
                {
                    text = text + "\r\n\t" + keys.Current + " : " + SystemUtils.SyncGet(info, keys.Current);
                }
            }

            return text;
        }

        /// <summary>
        /// Shared conditions are accepted in every scope. The scoped lists are checked only for
        /// their own scope.
        /// </summary>
        private bool IsKnownCondition(int scope, string condition)
        {
            if ("amqp:internal-error".Equals(condition)
              || "amqp:not-found".Equals(condition)
              || "amqp:unauthorized-access".Equals(condition)
              || "amqp:decode-error".Equals(condition)
              || "amqp:resource-limited-exceeded".Equals(condition)
              || "amqp:not-allowed".Equals(condition)
              || "amqp:invalid-field".Equals(condition)
              || "amqp:not-implemented".Equals(condition)
              || "amqp:resource-locked".Equals(condition)
              || "amqp:precondition-failed".Equals(condition)
              || "amqp:resource-deleted".Equals(condition)
              || "amqp:illegal-state".Equals(condition)
              || "amqp:frame-size-too-small".Equals(condition))
            {
                return true;
            }

            if (scope == 0)
            {
                if ("amqp:connection:forced".Equals(condition)
                  || "amqp:connection:framing-error".Equals(condition)
                  || "amqp:connection:redirect".Equals(condition))
                {
                    return true;
                }
            }
            else if (scope == 1)
            {
                if ("amqp:session:window-violation".Equals(condition)
                  || "amqp:session:errant-link".Equals(condition)
                  || "amqp:session:handle-in-use".Equals(condition)
                  || "amqp:session:unattached-handle".Equals(condition))
                {
                    return true;
                }
            }
            else if (scope == 2)
            {
                if ("amqp:link:detach-forced".Equals(condition)
                  || "amqp:link:transfer-limit-exceeded".Equals(condition)
                  || "amqp:link:message-size-exceeded".Equals(condition)
                  || "amqp:link:redirect".Equals(condition)
                  || "amqp:link:stolen".Equals(condition))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Probes upward from nextChannel for a channel no session uses, wrapping modulo 0xffff.
        /// For example with 0 and 1 in use it returns 2. The counter stays on the returned value,
        /// and the next call skips it once the session is in the list. A full cycle with no free
        /// channel throws 603.
        /// </summary>
        private int NextChannel()
        {
            int start = this.nextChannel;

            do
            {
                if (this.FindSessionByChannel(this.nextChannel) == null)
                {
                    return this.nextChannel;
                }

                this.nextChannel = (this.nextChannel + 1) % 0xffff;
            }
            while (this.nextChannel != start);

            throw new ArchiveException(603, "The maximum number of channels has been reached.");
        }

        /// <summary>
        /// Same probing over link handles, wrapping modulo 0xffffffff, with 603 after a full cycle.
        /// </summary>
        private long NextLinkHandle()
        {
            long start = this.nextHandle;

            do
            {
                if (this.FindLinkByHandle(this.nextHandle) == null)
                {
                    return this.nextHandle;
                }

                this.nextHandle = (this.nextHandle + 1) % 0xffffffff;
            }
            while (this.nextHandle != start);

            throw new ArchiveException(603, "The maximum number of link handles has been reached.");
        }

        /// <summary>
        /// Index is the position in links, or -1. It changes when earlier links are removed.
        /// </summary>
        private int GetLinkIndex(string name)
        {
            for (int i = 0; i < this.links.Count; i++)
            {
                LinkState link = (LinkState)this.links[i];
                if (link.Name().Equals(name))
                {
                    return i;
                }
            }

            return -1;
        }

        private int GetSessionIndex(string name)
        {
            for (int i = 0; i < this.sessions.Count; i++)
            {
                SessionState session = (SessionState)this.sessions[i];
                if (session.GetLabel().Equals(name))
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Sends Attach, marks the link as opening and waits until the peer's Attach marks it
        /// opened. Any failure is wrapped in an ArchiveException. With rollback, the link is also
        /// taken out of its session and the connection list, so a failed attach leaves no trace.
        /// </summary>
        private bool AttachLink(LinkState link, bool rollback)
        {
            try
            {
                this.SendFrame(this.BuildAttachFrame(link));
                link.SetUnsettledCount(1 /*Opening*/);

                while (link.UnsettledCount() != 3 /*Opened*/)
                {
                    this.DoEvents();
                }

                return true;
            }
            catch (Exception exception)
            {
                if (rollback)
                {
                    if (link.Session() != null)
                    {
                        link.Session().RemoveTrack(link);
                        link.SetSession(null);
                    }
                    this.links.Remove(link);
                }
                throw new ArchiveException(exception);
            }
        }

        /// <summary>
        /// The session's links are dropped from the connection list and lose their session
        /// reference. They stay in the session's own track list.
        /// </summary>
        private void RemoveSession(SessionState session)
        {
            this.sessions.Remove(session);

            for (int i = 0; i < session.GetTrackCount(); i++)
            {
                session.GetTrack(i).SetSession(null);
                this.links.Remove(session.GetTrack(i));
            }
        }

        /// <summary>
        /// The link must still have a session here, since RemoveTrack is called on it before the
        /// reference is cleared.
        /// </summary>
        private void RemoveLink(LinkState link)
        {
            this.links.Remove(link);

            SessionState session = link.Session();
            session.RemoveTrack(link);

            link.SetSession(null);
        }
    }
}
