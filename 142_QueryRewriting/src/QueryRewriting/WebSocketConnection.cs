/*
 * Client WebSocket layer over WebSocketBase. It writes the upgrade headers, checks the server's
 * 101 reply, may negotiate permessage-deflate, and then turns outgoing text, binary data and
 * streams into frames. Incoming bytes are parsed into frames and passed to a ConnectionListener.
 * ReadyState drives every path: 0 during the handshake, 1 when open, 2 during a close exchange and
 * 3 when closed; sends are refused unless it is 1. SendFrame serializes frame writers under lock
 * c. SendRaw queues bytes in pendingData, which FlushSendQueue retries. Connect or
 * SetConnected(true) must run before any send.
 */
using System;
using System.Globalization;
using System.Threading;

namespace QueryRewriting
{
    internal class WebSocketConnection : WebSocketBase
    {
        public bool UseKeepAlive = false;
        private ConnectionListener listener = null;
        /// <summary>
        /// Initialize and a finished disconnect set this to 3. SetConnected(true) moves it through
        /// 0 to 1, 2 or 3. Close frames move it from 1 to 2 to 3.
        /// </summary>
        protected internal int ReadyState = 3;
        private int messageType = 0;
        private string origin = "";
        private string protocol = "";
        /// <summary>
        /// Limit given to outgoing WebSocketFrame constructors, and the read-buffer size in
        /// ReadStream; the MaxFrameSize option overrides it.
        /// </summary>
        private int maxFrameSize = 128 * 1024;
        private WebSocketFrame frame = new WebSocketFrame();
        private ByteAccumulator receiveBuffer = new ByteAccumulator();
        private byte[] lastPong = StringUtil.E;
        private bool sendingFrame = false;
        private int closeCode = 1000;
        private string closeReason = WebSocketFrame.h(1000);
        /// <summary>
        /// -1 means no chosen code. The DisconnectStatusCode option sets it, and
        /// SetConnected(false) uses it for one close frame before resetting it and
        /// disconnectReason.
        /// </summary>
        private int disconnectCode = -1;
        private string disconnectReason = "";
        private string handshakeKey = "";
        private OutputStream messageSink = null;
        /// <summary>
        /// When true, ReceiveData skips frames for which frame.Q() is false, without resetting
        /// frame.
        /// </summary>
        private bool bufferMessage = false;
        /// <summary>
        /// Zeroed at the start of each send and set to the sent count afterwards. In the chunked
        /// SendData branch it also serves as the offset into data.
        /// </summary>
        private int bytesSent = 0;
        private int disconnectTimeout = 60;
        /// <summary>
        /// Bytes not yet passed to base.SendData. SendFrame, SendRaw and FlushSendQueue drain it
        /// before anything newer goes out, which keeps byte order.
        /// </summary>
        private TextBuffer pendingData = new TextBuffer();
        private bool flushing = false;
        /// <summary>
        /// When MessageLength is above zero, successive chunked SendData calls form one message of
        /// that many bytes, and messageOffset counts progress through it.
        /// </summary>
        private int messageLength = 0;
        private int messageOffset = 0;
        /// <summary>
        /// Set on connect and when SendRaw meets error 135. The next FlushSendQueue that gets
        /// through clears it and calls listener.l() once.
        /// </summary>
        private bool notifyReady = false;
        private int deflateMode = 0;
        private bool useDeflate = false; //whether using permessage-deflate or not
        private Inflater inflater = null;
        private PerMessageDeflater deflater = null;
        /// <summary>
        /// When these are true, the compressor or decompressor is dropped after each message, so
        /// every message starts a fresh context. WriteHandshakeHeaders sets both; ValidateHandshake
        /// takes the server flag from the reply.
        /// </summary>
        private bool clientNoContextTakeover = true; //client_no_context_takeover
        private bool serverNoContextTakeover = true; //server_no_context_takeover
        /// <summary>
        /// Holds compressed payloads of non-final frames until the final one arrives, because the
        /// message is inflated as a whole.
        /// </summary>
        private ByteAccumulator fragmentBuffer = null;
        /// <summary>
        /// Used only when its separator is non-empty; the MaxLineLength option sets its chunkSize.
        /// </summary>
        private MessageSplitter splitter = new MessageSplitter();

        /// <summary>
        /// The listener is taken from func when func implements ConnectionListener; the listener
        /// argument only reaches the base constructor.
        /// </summary>
        public WebSocketConnection(object func, object listener)
            : base(func, listener)
        {
            if (func is ConnectionListener)
                this.listener = (ConnectionListener)func;
            Initialize();
        }

        /// <summary>
        /// Returns per-connection fields to their defaults; called from the constructor and from
        /// Reset.
        /// </summary>
        private void Initialize()
        {
            ReadyState = 3;
            messageType = 0;
            origin = "";
            protocol = "";
            maxFrameSize = 128 * 1024;
            frame.m();
            receiveBuffer.K();
            sendingFrame = false;
            closeCode = 1000;
            closeReason = WebSocketFrame.h(1000);
            disconnectCode = -1;
            disconnectReason = "";
            handshakeKey = "";
            messageSink = null;
            bufferMessage = false;
            bytesSent = 0;
            disconnectTimeout = 60;
            messageLength = 0;
            messageOffset = 0;
            gt(1);
            epr = rt = "WS";
            rs = "WSS";
            ll(true);
        }

        /// <summary>
        /// During the handshake (state 0) the base connection alone counts; otherwise the WebSocket
        /// must also be open.
        /// </summary>
        public override bool IsConnected()
        {
            if (ReadyState == 0)
            {
                return base.IsConnected();
            }
            else
            {
                return (base.IsConnected() && ReadyState == 1);
            }
        }

        /// <summary>
        /// true runs the handshake and ends in state 1, 2 or 3. false runs the close exchange and
        /// always ends in state 3.
        /// </summary>
        public override void SetConnected(bool connect)
        {
            if (connect)
            {
                if (ReadyState == 1)
                    throw new InteropException(104, "Already connected. If you want to reconnect, close the current connection first.");
                bytesSent = 0;
                ReadyState = 0;
                // Each connection starts without compression contexts or leftover fragments.
                // notifyReady makes the first successful FlushSendQueue tell the listener it may
                // send.
                deflater = null;
                inflater = null;
                fragmentBuffer = null;
                pendingData = new TextBuffer();
                notifyReady = true;

                gt(1);
                HN(1);
                int statCode = HttpStatusParser.b(BF(SL()));
                String statDesc = BS(SL());
                // Only status 101 can open the connection. Any other status is reported as a
                // broken connection and the state returns to 3.
                if (statCode == 101)
                {
                    if (!ValidateHandshake())
                    {
                        // A 101 reply that fails the header checks is reported as 1002, answered
                        // with a close frame carrying that code, and left in state 2.
                        statCode = 1002;
                        statDesc = WebSocketFrame.h(1002);
                        OnError(4003, "Invalid handshake packet.");
                        OnStatus("Websocket connection broken.", statCode, statDesc, "");
                        SendFrame(WebSocketFrame.P(13, statCode, statDesc, true));
                        ReadyState = 2;
                    }
                    else
                    {
                        S(false, Ng());
                        OnStatus("Websocket connection complete.", 0, "OK", "");
                        // State 1 must be set before the empty ReceiveData call, so that call
                        // parses bytes held in receiveBuffer during the handshake. FlushSendQueue
                        // then sends anything queued and fires the ready notification.
                        ReadyState = 1;
                        OnConnectComplete(0, "OK");
                        ReceiveData(StringUtil.E, false);
                        lp(true);
                        FlushSendQueue();
                    }
                }
                else
                {
                    ReadyState = 3;
                    OnStatus("Websocket connection broken.", statCode, statDesc, "");
                }
            }
            else
            {
                // Disconnecting an already closing or closed connection does nothing.
                if (ReadyState == 3 || ReadyState == 2)
                    return;
                try
                {
                    // A disconnect during the handshake first runs HI until the state leaves 0.
                    while (ReadyState == 0)
                    {
                        HI();
                    }
                    if (ReadyState == 1)
                    {
                        ReadyState = 2;
                        // Example: with disconnectCode at -1, the close frame carries 1000 and
                        // WebSocketFrame.h(1000) as its reason. After setting 4000 with no
                        // description, it carries 4000 and WebSocketFrame.h(4000), and the next
                        // disconnect is back to 1000.
                        closeCode = disconnectCode > -1 ? disconnectCode : 1000;
                        closeReason = IsEmpty(disconnectReason) ? WebSocketFrame.h(closeCode) : disconnectReason;
                        disconnectCode = -1;
                        disconnectReason = "";
                        try
                        {
                            SendFrame(WebSocketFrame.P(13, closeCode, closeReason, true)); //send close signal to server
                        }
                        catch (InteropException ex)
                        {
                            // A failed close frame is rethrown with code 4002 and the original
                            // message; the outer finally still sets state 3.
                            throw new InteropException(4002, ex.GetMessageText());
                        }
                    }
                    int savedTimeout = HG();
                    // ld(disconnectTimeout) is applied only when HG() returns 0 and
                    // disconnectTimeout is positive. The saved value is restored in the finally
                    // even if waiting throws.
                    bool useTimeout = (savedTimeout == 0 && disconnectTimeout > 0);
                    if (useTimeout)
                    {
                        ld(disconnectTimeout);
                        D();
                    }
                    try
                    {
                        // Waits for the server's close reply. ReceiveData sets state 3 when it
                        // arrives, and the loop also ends if the base connection drops.
                        while (base.IsConnected() && ReadyState == 2)
                        {
                            HI();
                            JY();
                        }
                    }
                    finally
                    {
                        if (useTimeout)
                            ld(savedTimeout);
                    }
                }
                finally
                {
                    ReadyState = 3;
                }
            }
        }

        public void SetMessageType(int type)
        {
            messageType = type;
        }

        /// <summary>
        /// Null or empty data is ignored. The opcode follows messageType: 1 sends text, 2 sends
        /// binary, and 0 lets WebSocketFrame.K choose between them. Any other value is used as the
        /// opcode itself.
        /// </summary>
        public override void SendData(byte[] data, int offset, int length)
        {
            if (data == null || data.Length == 0)
                return;
            if (ReadyState != 1)
                throw new InteropException(1117, "Action impossible while not connected.");
            bool lockTaken = false;
            try
            {
                Monitor.Enter(this.c, ref lockTaken);
                int opcode = 2;
                switch (messageType)
                {
                    case 0:
                        if (WebSocketFrame.K(data, offset, length))
                            opcode = 1;
                        else
                            opcode = 2;
                        break;
                    case 1:
                        opcode = 1;
                        break;
                    case 2:
                        opcode = 2;
                        break;
                    default:
                        opcode = messageType;
                        break;
                }
                bytesSent = 0;
                // When HG() is above zero, the payload goes out as one SendFrame call; otherwise
                // it is cut into frames queued through SendRaw.
                if (HG() > 0)
                {
                    if (useDeflate) //permessage-deflate
                    {
                        if (deflater == null) //create permessage-deflate compressor
                            deflater = new PerMessageDeflater();
                        data = deflater.Compress(data, offset, length, false);
                        // The trailer is removed before framing; the receive path in this class
                        // appends it to incoming compressed payloads before inflating.
                        data = PerMessageDeflater.RemoveDeflateTrailer(data);
                        // Setting deflater to null makes the next message build a new one, so no
                        // compression context carries over.
                        if (clientNoContextTakeover) //client_no_context_takeover
                            deflater = null;
                        offset = 0;
                        length = data.Length;
                    }

                    WebSocketFrame outFrame = new WebSocketFrame(13, opcode, true, data, offset, length, maxFrameSize);
                    outFrame.m(useDeflate);
                    SendFrame(outFrame);
                    bytesSent = length;
                }
                else
                {
                    // Bytes still queued are pushed out first, so the new frames cannot overtake
                    // them.
                    SendRaw(null, 0, 0);
                    do
                    {
                        // Example without MessageLength: 300000 bytes with maxFrameSize 131072
                        // give frames of 131072, 131072 and 37856. Only the first carries the
                        // chosen opcode, and only the last gets T(true). With MessageLength 1000
                        // and messageOffset 800, the chunk is capped at 200 and that frame gets
                        // T(true).
                        int chunk = System.Math.Min(length, maxFrameSize);
                        if (messageLength > 0)
                        {
                            int remaining = messageLength - messageOffset;
                            if (remaining < chunk)
                                chunk = remaining;
                        }
                        // Bytes already sent of the current message; zero marks its first frame.
                        int queued = messageLength > 0 ? messageOffset : bytesSent;
                        WebSocketFrame outFrame = null;
                        if (useDeflate)
                        {
                            if (deflater == null) //create permessage-deflate compressor
                                deflater = new PerMessageDeflater();
                            // Each chunk is compressed on its own, and m(true) goes only to the
                            // first frame of a message.
                            byte[] compressed = deflater.Compress(data, bytesSent + offset, chunk, false);
                            compressed = PerMessageDeflater.RemoveDeflateTrailer(compressed);
                            if (clientNoContextTakeover) //client_no_context_takeover
                                deflater = null;
                            outFrame = new WebSocketFrame(13, (queued > 0) ? 0 : opcode, true, compressed, 0, compressed.Length, -1);
                            outFrame.m(queued == 0);
                        }
                        else
                        {
                            outFrame = new WebSocketFrame(13, (queued > 0) ? 0 : opcode, true, data, bytesSent + offset, chunk, -1);
                        }
                        bytesSent += chunk;
                        length -= chunk;
                        if (messageLength > 0)
                        {
                            outFrame.T(false);
                            messageOffset += chunk;
                            if (messageOffset >= messageLength)
                            {
                                // Example: with messageLength 1000, reaching an offset of 1000
                                // wraps it to 0, so the next call starts a new message with the
                                // real opcode.
                                messageOffset %= messageLength;
                                outFrame.T(true);
                            }
                        }
                        else
                        {
                            outFrame.T(length == 0);
                        }
                        byte[] packet = outFrame.w();
                        // Frames pass through SendRaw, not SendFrame, so they queue behind any
                        // bytes still waiting in pendingData.
                        SendRaw(packet, 0, packet.Length);
                    } while (length > 0);

                    FlushSendQueue();
                }
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(this.c);
            }
        }

        public void SetOrigin(string value)
        {
            this.protocol = value;
        }

        /// <summary>
        /// Returns bytesSent as recorded by the last send call, not base.GetBytesPending().
        /// </summary>
        public override int GetBytesPending()
        {
            int pending = bytesSent;
            return pending;
        }

        public override void ConnectDefault()
        {
            Connect(CA());
        }

        /// <summary>
        /// The url goes to tK before SetConnected(true) runs the handshake; ConnectDefault passes
        /// CA() here.
        /// </summary>
        public void Connect(string url)
        {
            rL("Connecting to: " + url, "Info");
            tK(url);
            SetConnected(true);
        }

        public override void Disconnect()
        {
            SetConnected(false);
        }

        /// <summary>
        /// Sends the whole text as one opcode 1 frame, whatever messageType is, compressing it
        /// first when deflate was negotiated. bytesSent reports the length before compression.
        /// </summary>
        public override void SendText(string text)
        {
            if (IsEmpty(text))
                return;
            if (ReadyState != 1)
                throw new InteropException(1117, "Action impossible while not connected.");
            bytesSent = 0;

            byte[] bytes = StringHelper2.iX(text);
            int count = bytes.Length;
            if (useDeflate)
            {
                if (deflater == null) //create permessage-deflate compressor
                    deflater = new PerMessageDeflater();
                bytes = deflater.Compress(bytes, 0, bytes.Length, false);
                bytes = PerMessageDeflater.RemoveDeflateTrailer(bytes);
                if (clientNoContextTakeover) //client_no_context_takeover
                    deflater = null;
            }
            WebSocketFrame outFrame = new WebSocketFrame(13, 1, true, bytes, 0, bytes.Length, maxFrameSize);
            outFrame.m(useDeflate);
            SendFrame(outFrame);
            bytesSent = count;
        }

        public override void SendBinary(byte[] data)
        {
            SendData(data, 0, data.Length);
        }

        public override void SetMessageSink(OutputStream sink)
        {
            messageSink = sink;
        }

        public override void Reset()
        {
            base.Reset();
            Initialize();
        }

        /// <summary>
        /// When option.T() is false, each option stores the value taken from option and returns an
        /// empty string. When it is true, the current value is returned as text. StatusLine,
        /// TransferredData and URL are only read, and unknown names go to the base class.
        /// </summary>
        protected internal override string GetPropertyValue(OptionReader option)
        {
            if (option.D("StatusLine"))
                return option.T() ? SL() : "";
            if (option.D("TransferredData"))
                return option.T() ? StringHelper2.ic(SU()) : "";
            if (option.D("MaxFrameSize"))
            {
                if (!option.T())
                    maxFrameSize = option.S();
                return option.T() ? "" + maxFrameSize : "";
            }
            if (option.D("DisconnectStatusCode"))
            {
                if (!option.T())
                    disconnectCode = option.S();
                return option.T() ? ("" + disconnectCode) : "";
            }
            if (option.D("DisconnectStatusDescription"))
            {
                if (!option.T())
                    disconnectReason = option.h();
                return option.T() ? disconnectReason : "";
            }
            if (option.D("BufferMessage"))
            {
                if (!option.T())
                    bufferMessage = option.L();
                return option.T() ? ("" + bufferMessage) : "";
            }
            if (option.D("URL"))
            {
                return option.T() ? (CA() ?? "") : "";
            }
            if (option.D("DisconnectTimeout"))
            {
                if (!option.T())
                    disconnectTimeout = option.S();
                return option.T() ? ("" + disconnectTimeout) : "";
            }
            if (option.D("MessageLength"))
            {
                if (!option.T())
                {
                    // Setting MessageLength also resets messageOffset, so the next chunked send
                    // opens a new message.
                    messageLength = option.S();
                    messageOffset = 0;
                }
                return option.T() ? ("" + messageLength) : "";
            }
            if (option.D("MaxLineLength"))
            {
                if (!option.T())
                {
                    splitter.chunkSize = option.S();
                }
                return option.T() ? ("" + splitter.chunkSize) : "";
            }
            return base.GetPropertyValue(option);
        }

        protected internal override void ProcessIdle()
        {
            base.ProcessIdle();
        }

        /// <summary>
        /// A new key is made for each handshake and kept for ValidateHandshake. Origin is sent as
        /// null when none is set. The deflate offer, which asks for no context takeover in both
        /// directions, is made only when deflateMode is non-zero.
        /// </summary>
        protected internal override void WriteHandshakeHeaders(AuthOptions writer)
        {
            writer.EtW("Upgrade: websocket").EtW("\r\n");
            if (UseKeepAlive)
                writer.EtW("Connection: Upgrade,Keep-Alive").EtW("\r\n");
            else
                writer.EtW("Connection: Upgrade").EtW("\r\n");
            handshakeKey = StringHelper2.U(CipherRegistry.c(16));
            writer.EtW("Sec-WebSocket-Key: " + handshakeKey).EtW("\r\n");
            writer.EtW("Sec-WebSocket-Version: " + 13).EtW("\r\n");
            if (!IsEmpty(protocol))
                writer.EtW("Sec-WebSocket-Protocol: " + protocol).EtW("\r\n");
            writer.EtW("Origin: " + ((IsEmpty(origin)) ? "null" : origin)).EtW("\r\n");
            if (deflateMode != 0)
            {
                clientNoContextTakeover = true;
                serverNoContextTakeover = true;
                writer.EtW("Sec-WebSocket-Extensions: permessage-deflate; server_no_context_takeover; client_no_context_takeover").EtW("\r\n");
            }
        }

        /// <summary>
        /// When open or closing, incoming bytes are parsed into frames; during the handshake they
        /// are either held or passed to the base, and otherwise the base handles them. Exceptions
        /// go to lu instead of propagating.
        /// </summary>
        public override void ReceiveData(byte[] data, bool last)
        {
            try
            {
                switch (ReadyState)
                {
                    case 1:
                    case 2:
                        receiveBuffer.X(data);
                        int consumed = 0;
                        do
                        {
                            // Each pass parses from the start of receiveBuffer and hands the
                            // consumed count to receiveBuffer.w. The loop runs while a pass
                            // consumed something and bytes remain.
                            consumed = frame.b(receiveBuffer.g(), 0);
                            receiveBuffer.w(0, consumed);
                            // If neither frame.Q() nor frame.P() holds, the remaining bytes wait
                            // for the next call.
                            if (!(frame.Q() || frame.P()))
                                break;

                            if (frame.Q() || !bufferMessage)
                            {
                                switch (frame.X())
                                {
                                    case 10:
                                        lastPong = frame.L();
                                        OnPingPong(lastPong, true);
                                        break;
                                    // For a ping, the listener sees the payload, then a pong
                                    // (opcode 10) echoing the same bytes is sent back.
                                    case 9:
                                        byte[] pingData = frame.L();
                                        OnPingPong(pingData, false);
                                        SendFrame(new WebSocketFrame(13, 10, true, pingData, 0, pingData.Length, -1));
                                        break;
                                    case 8:
                                        // In state 2 this side has already sent a close frame, so
                                        // this frame is the reply. The stored code and reason are
                                        // reported, the state becomes 3 and g(false, false) is
                                        // called.
                                        if (ReadyState == 2)
                                        {
                                            OnDisconnected(closeCode, closeReason);
                                            ReadyState = 3;
                                            g(false, false);
                                        }
                                        else
                                        {
                                            // Close started by the server: the code defaults to
                                            // 1000, or comes from the first two payload bytes
                                            // through WebSocketFrame.R, with the rest as reason
                                            // text. An empty reason falls back to WebSocketFrame.h
                                            // for that code.
                                            ReadyState = 2;
                                            closeCode = 1000;
                                            closeReason = WebSocketFrame.h(closeCode);
                                            byte[] closePayload = frame.L();
                                            if (closePayload != null && closePayload.Length > 0)
                                            {
                                                closeCode = (int)WebSocketFrame.R(closePayload, 0, 2);
                                                closeReason = StringHelper2.rm(closePayload, 2, closePayload.Length - 2);
                                                if (IsEmpty(closeReason))
                                                    closeReason = WebSocketFrame.h(closeCode);
                                            }
                                            try
                                            {
                                                // A failed reply is ignored, so the finally still
                                                // reports the disconnect and sets state 3.
                                                SendFrame(WebSocketFrame.P(13, 1000, WebSocketFrame.h(1000), true));
                                            }
                                            catch (Exception)
                                            {

                                            }
                                            finally
                                            {
                                                OnDisconnected(closeCode, closeReason);
                                                ReadyState = 3;
                                                g(false, false);
                                            }
                                        }
                                        break;
                                    default:
                                        byte[] payload = null;
                                        if (frame.Q())
                                        {
                                            payload = frame.L();
                                        }
                                        else
                                        {
                                            payload = frame.c();
                                        }
                                        //PERMESSAGE-DEFLATE
                                        if (useDeflate && frame.K())
                                        {
                                            // Compressed pieces are joined in fragmentBuffer, and
                                            // the break skips dispatch until the final frame.
                                            // Example: compressed parts of 100 and 40 bytes become
                                            // 140 bytes, gain the four trailer bytes and are
                                            // inflated as one block.
                                            if (!frame.Q())
                                            {
                                                //save fragmented data at first
                                                if (fragmentBuffer == null)
                                                    fragmentBuffer = new ByteAccumulator();
                                                fragmentBuffer.e(payload, 0, payload.Length);
                                                break;
                                            }
                                            else
                                            {
                                                //read all fragmented data
                                                if (fragmentBuffer != null)
                                                {
                                                    fragmentBuffer.e(payload, 0, payload.Length);
                                                    payload = fragmentBuffer.g();
                                                    fragmentBuffer.K();
                                                }
                                            }
                                            if (inflater == null) //create permessage-deflate decompressor
                                                inflater = new Inflater();
                                            payload = PerMessageDeflater.AddDeflateTrailer(payload);
                                            payload = inflater.i(payload, 0, payload.Length);
                                            // When server_no_context_takeover was agreed, each
                                            // message gets a fresh decompressor.
                                            if (serverNoContextTakeover)
                                                inflater = null;
                                        }
                                        try
                                        {
                                            // The sink receives every data payload, including
                                            // non-final ones. A failing sink is reported through
                                            // lu and dispatch continues.
                                            if (messageSink != null)
                                                messageSink.JC(payload);
                                        }
                                        catch (Exception ex)
                                        {
                                            lu(ex);
                                        }
                                        int opcode = frame.X();

                                        bool finFlag = frame.Q();
                                        // Empty non-final payloads are skipped, but an empty final
                                        // one is still delivered, so the listener sees the message
                                        // end.
                                        if ((payload.Length > 0) || finFlag) //skip if there's no data.
                                        {
                                            // With a separator set, payloads pass through the
                                            // splitter and reach the listener as separated pieces
                                            // instead of raw frames.
                                            if (splitter.HasData())
                                            {
                                                splitter.Append(payload);
                                                DeliverSplitMessages();
                                            }
                                            else
                                            {
                                                OnFrameReceived(opcode, payload, finFlag, false);
                                            }
                                        }
                                        break;
                                }
                                if (frame.Q())
                                    frame.m();
                                else
                                    frame.R();
                            }
                        } while (consumed > 0 && receiveBuffer.U() > 0);
                        break;
                    case 0:
                        // During the handshake with eob 3, the bytes are held in receiveBuffer,
                        // with StringUtil.x added after the last piece. They are parsed once
                        // SetConnected reaches state 1.
                        if (eob == 3)
                        {
                            receiveBuffer.X(data);
                            if (last)
                                receiveBuffer.X(StringUtil.x);
                        }
                        else
                        {
                            base.ReceiveData(data, last);
                        }
                        break;
                    default:
                        base.ReceiveData(data, last);
                        break;
                }
            }
            catch (Exception error)
            {
                // Other exception types are wrapped, so lu always receives an InteropException.
                lu(error is InteropException ? (InteropException)error : new InteropException(error));
            }
        }

        /// <summary>
        /// Frames are sent one read behind, so the last one can be marked final when the stream
        /// ends. Example: reads of 100, 100 and 50 bytes give a non-final 100-byte frame with the
        /// opcode after the second read. A non-final continuation of 100 follows the third read,
        /// and a final continuation of 50 follows the loop. With deflate on, all reads are
        /// collected and sent as one compressed frame.
        /// </summary>
        public override void ReadStream(OutputStream source, bool closeSource)
        {
            if (ReadyState != 1)
                throw new InteropException(1117, "Action impossible while not connected.");
            try
            {
                // Refused with 702 when ela.Efq() is false and HG() returns 0.
                if (!ela.Efq() && HG() == 0)
                    throw new InteropException(702, "This operation cannot be performed in a non-blocking manner.");
                byte[] buffer = new byte[maxFrameSize];
                int read = -1;
                int opcode = 0;
                WebSocketFrame pendingFrame = null;
                // Only messageType 1 gives a text opcode; every other value, including custom
                // ones, is sent as binary.
                switch (messageType)
                {
                    case 0:
                    case 2:
                    default:
                        opcode = 2;
                        break;
                    case 1:
                        opcode = messageType;
                        break;

                }
                bytesSent = 0;
                int pendingLength = 0;
                ByteAccumulator collected = new ByteAccumulator(65536);
                while ((read = source.oE(buffer, 0, buffer.Length)) > 0)
                {
                    bool lockTaken = false;
                    try
                    {
                        Monitor.Enter(this.c, ref lockTaken);
                        if (useDeflate) //permessage-deflate requires all data at once.
                        {
                            collected.e(buffer, 0, read);
                        }
                        else
                        {
                            if (pendingFrame != null)
                            {
                                pendingFrame.T(false);
                                SendFrame(pendingFrame);
                                bytesSent += pendingLength;
                                pendingFrame = null;
                            }
                            // The frame copies its payload, so the next read can reuse the buffer.
                            pendingFrame = new WebSocketFrame(13, opcode, true, buffer, 0, read, -1);
                            // Later frames of the stream are continuations.
                            opcode = 0;
                            pendingLength = read;
                        }
                    }
                    finally
                    {
                        if (lockTaken)
                            Monitor.Exit(this.c);
                    }
                }
                if (useDeflate) //permessage-deflate requires all data at once.
                {
                    if (deflater == null) //create permessage-deflate compressor
                        deflater = new PerMessageDeflater();
                    byte[] compressed = deflater.Compress(collected.g(), 0, collected.U(), false);
                    compressed = PerMessageDeflater.RemoveDeflateTrailer(compressed);
                    if (clientNoContextTakeover) //client_no_context_takeover
                        deflater = null;
                    collected.K();
                    // An empty compression result sends no frame.
                    if (compressed.Length > 0)
                    {
                        pendingFrame = new WebSocketFrame(13, opcode, true, compressed, 0, compressed.Length, maxFrameSize);
                        pendingFrame.m(true);
                        pendingLength = compressed.Length;
                    }
                }
                if (pendingFrame != null)
                {
                    pendingFrame.T(true);
                    SendFrame(pendingFrame);
                    bytesSent += pendingLength;
                }
            }
            catch (System.IO.IOException ex)
            {
                throw new InteropException(305, "Cannot read from stream: " + InteropException.GetFullMessage(ex));
            }
            finally
            {
                // The source is closed only when closeSource is true, and an IOException from
                // closing is ignored.
                try
                {
                    if (closeSource && source != null)
                        source.Close();
                }
                catch (System.IO.IOException)
                {
                }
            }
        }

        public override void NotifyLog(int level, string message, string source)
        {
            if (listener != null)
                listener.G(level, message, source);
        }

        /// <summary>
        /// Drains every piece the splitter yields. Each reaches the listener as opcode 0 with fin
        /// false, and the splitter's finflag as endOfLine.
        /// </summary>
        private void DeliverSplitMessages()
        {
            bool[] finflag = new bool[] { false };
            for (; ; )
            {
                byte[] data = splitter.ExtractMessage(finflag);
                if (data == null)
                    break;
                OnFrameReceived(0, data, false, finflag[0]);
            }
        }

        /// <summary>
        /// Appends data to pendingData, then passes everything queued to base.SendData in one call.
        /// pendingData.i() runs only after that call returns. On error 135, base.GetBytesPending()
        /// goes to pendingData.fy and notifyReady is set before the exception is rethrown.
        /// </summary>
        private void SendRaw(byte[] data, int offset, int length)
        {
            lock (c)
            {
                while (flushing)
                {
                    HI();
                }
                try
                {
                    flushing = true;
                    if (data != null && (length > 0))
                    {
                        pendingData.m(StringHelper2.c(data, offset, length));
                    }
                    if (pendingData.K() > 0)
                    {
                        try
                        {
                            byte[] output = pendingData.m();
                            //note: call the base SendData().
                            //Otherwise, threshold checking will be applied again.
                            base.SendData(output, 0, output.Length);
                            pendingData.i();
                        }
                        catch (InteropException ex)
                        {
                            if (ex.ErrorCode() == 135)
                            {
                                int pending = base.GetBytesPending();
                                if (pending > 0)
                                {
                                    pendingData.fy(pending);
                                }
                                notifyReady = true; //try to send again in FlushSendQueue()
                            }
                            throw ex;
                        }
                    }
                }
                finally
                {
                    flushing = false;
                }
            }
        }

        /// <summary>
        /// Checks the reply headers in order and returns false at the first failure. Ignoring case,
        /// Upgrade must contain websocket and Connection must contain upgrade. Sec-WebSocket-Accept
        /// must contain the value derived from handshakeKey, and any returned protocol must appear
        /// within the requested one.
        /// </summary>
        private bool ValidateHandshake()
        {
            HeaderItem header = HeaderLookup.P(eqg, "Upgrade");
            if (header == null)
                return false;
            String upgrade = header.P().ToLower(CultureInfo.InvariantCulture);
            if (upgrade.IndexOf("websocket", StringComparison.Ordinal) < 0)
                return false;
            header = HeaderLookup.P(eqg, "Connection");
            if (header == null)
                return false;
            String connection = header.P().ToLower(CultureInfo.InvariantCulture);
            if (connection.IndexOf("upgrade", StringComparison.Ordinal) < 0)
                return false;
            // The request key is joined with the protocol's fixed GUID and passed through
            // StringHelper2.y. The reply header only has to contain StringHelper2.U of that
            // result, compared without case.
            byte[] hashB = StringHelper2.iU(handshakeKey + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11"); //AcceptedHash 
            hashB = StringHelper2.y(7, hashB);
            header = HeaderLookup.P(eqg, "Sec-WebSocket-Accept");
            if (header == null)
                return false;
            String accept = header.P().ToLower(CultureInfo.InvariantCulture);
            if (accept.IndexOf(StringHelper2.U(hashB).ToLower(CultureInfo.InvariantCulture), StringComparison.Ordinal) < 0)
                return false;
            header = HeaderLookup.P(eqg, "Sec-WebSocket-Protocol");
            if (header != null)
            {
                String prot = header.P().ToLower(CultureInfo.InvariantCulture);
                // Example: a request for "chat, superchat" accepts a reply of "chat", and the
                // reply's spelling then replaces protocol. Any protocol reply fails when none was
                // requested.
                if (IsEmpty(protocol) || protocol.ToLower(CultureInfo.InvariantCulture).IndexOf(prot, StringComparison.Ordinal) < 0)
                    return false;
                protocol = header.P();
            }

            // Deflate stays off unless this side offered it and the reply names
            // permessage-deflate. Client context takeover stays off either way, while the server
            // flag follows the reply.
            useDeflate = false;
            header = HeaderLookup.P(eqg, "Sec-WebSocket-Extensions");
            if (header != null)
            {
                String prot = header.P().ToLower(CultureInfo.InvariantCulture);
                if (deflateMode != 0 && prot.Contains("permessage-deflate"))
                {
                    useDeflate = true;
                    serverNoContextTakeover = prot.Contains("server_no_context_takeover");
                    clientNoContextTakeover = true;
                    NotifyLog(1, "WebSocket permessage-deflate is enabled.", "WebSocket");
                }
            }
            return true;
        }

        /// <summary>
        /// Queued raw bytes are flushed first, after D() and HI until YV() is true. Then the
        /// sendingFrame flag is claimed and outFrame.w() is written with sp, followed by
        /// outFrame.b(index).w() for each index below outFrame.A(). A write failure calls g(false,
        /// false) and throws 4001; the flag is always cleared.
        /// </summary>
        private void SendFrame(WebSocketFrame outFrame)
        {
            if (outFrame == null)
                return;
            if (pendingData.K() > 0)
            {
                D();
                while (!YV())
                    HI();
                SendRaw(null, 0, 0);
            }
            while (true)
            {
                // Only the test-and-set is under the lock, so a waiting caller runs HI outside it.
                lock (c)
                {
                    if (!sendingFrame)
                    {
                        sendingFrame = true;
                        break;
                    }
                }
                HI();
            }
            try
            {
                lock (c)
                {
                    try
                    {
                        sp(outFrame.w(), 1);
                    }
                    catch (Exception ex)
                    {
                        g(false, false);
                        String message = "Error sending packet: " + InteropException.GetFullMessage(ex);
                        throw new InteropException(ex, 4001, message);
                    }
                }
                for (int index = 0; index < outFrame.A(); index++)
                {
                    lock (c)
                    {
                        try
                        {
                            sp(outFrame.b(index).w(), 1);
                        }
                        catch (Exception ex)
                        {
                            g(false, false);
                            String message = "Error sending packet: " + InteropException.GetFullMessage(ex);
                            throw new InteropException(ex, 4001, message);
                        }
                    }
                }
            }
            finally
            {
                sendingFrame = false;
            }
        }

        /// <summary>
        /// SetConnected calls this only after state 1 is set.
        /// </summary>
        public virtual void OnConnectComplete(int code, String description)
        {
            rL("WebSocket Connection Complete", "Info");
            if (listener != null)
                listener.c(code, description);
        }
        public override void OnStatus(string message, int code, string description, string extra)
        {
            if (listener != null)
                listener.b(message, code, description);
        }

        protected internal virtual void OnFrameReceived(int opcode, byte[] data, bool fin, bool endOfLine)
        {
            if (listener != null)
                listener.w(opcode, data, fin, endOfLine);
        }

        protected internal virtual void OnPingPong(byte[] data, bool isPong)
        {
            if (listener != null)
                listener.P(data, isPong);
        }

        public virtual void OnDisconnected(int code, String reason)
        {
            OnStatus("Websocket disconnected.", code, reason, "");
            rL("WebSocket Connection Closed: " + reason, "Info");
            if (listener != null)
                listener.S(code, reason);
        }
        /// <summary>
        /// A close after this side sent its close frame reports the stored code; a close while open
        /// or connecting reports 1001; a closed connection reports nothing.
        /// </summary>
        public override void HandleClose(int code, string reason)
        {
            if (ReadyState == 2)
                OnDisconnected(closeCode, closeReason);
            else if (ReadyState != 3)
                OnDisconnected(1001, WebSocketFrame.h(1001));
            ReadyState = 3;
        }

        public override void OnError(int code, string description)
        {
            if (listener != null)
                listener.A(code, description);
        }

        public override void OnNotice(string first, string second)
        {
            if (listener != null)
                listener.u(first, second);
        }

        /// <summary>
        /// Retries queued bytes only while open. Error 135 ends the call quietly, with data still
        /// queued and notifyReady left set for a later call; other errors propagate. Otherwise
        /// notifyReady triggers listener.l() once.
        /// </summary>
        public override void FlushSendQueue()
        {
            if (ReadyState != 1)
                return;
            bool lockTaken = false;
            try
            {
                Monitor.Enter(this.c, ref lockTaken);
                if (pendingData != null && pendingData.K() > 0)
                {
                    try
                    {
                        SendRaw(null, 0, 0);
                    }
                    catch (InteropException ex)
                    {
                        if (ex.ErrorCode() == 135)
                        {
                            return;
                        }
                        throw ex;
                    }
                }
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(this.c);
            }

            if (listener != null && notifyReady)
            {
                notifyReady = false;
                listener.l();
            }
        }

        public override void OnMessageFragment(string text, bool[] flags)
        {
            if (listener != null)
                listener.b(text, flags);
        }

        public override void OnHandshake(string first, string second, string third, string filePath, string fifth, bool flag)
        {
            if (listener != null)
                listener.j(first, second, third, filePath, fifth, flag);
        }

        /// <summary>
        /// Null counts as empty.
        /// </summary>
        private static bool IsEmpty(string value)
        {
            bool empty = (value == null || value.Length <= 0);
            return empty;
        }
    }
}
