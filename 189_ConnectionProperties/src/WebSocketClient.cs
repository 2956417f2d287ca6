/*
 * A WebSocket client on FeedWriterBase. SetConnected(true) runs the HTTP upgrade through base
 * members and ValidateHandshake. Outgoing data is framed by SendData, SendText or ReadFromStream,
 * optionally compressed with PerMessageDeflateCodec, and written by SendFrame or through sendQueue
 * via WriteQueued and FlushQueue. Incoming bytes reach ReceiveData, collect in receiveBuffer, are
 * parsed into incomingFrame and dispatched by opcode, with pings answered and close frames
 * finishing the close handshake. readyState, the dxr lock and the sending and flushing flags are
 * shared by these paths. Events reach the owner only when it implements IWebSocketListener.
 */
using System;
using System.Globalization;

namespace ConnectionProperties
{
    internal class WebSocketClient : FeedWriterBase
    {
        public WebSocketClient(object owner, object context) : base(owner, context)
        {
            // Without a listener, the listener callbacks below are skipped, but connection state
            // is still tracked.
            if (owner is IWebSocketListener)
            {
                listener = (IWebSocketListener)owner;
            }
            this.ResetState();
        }

        /// <summary>
        /// Puts the per-connection settings back to defaults: state 3, a 131072-byte frame limit,
        /// close code 1000 with its default reason, no pending disconnect code (-1),
        /// disconnectTimeout 60 and no MessageLength. The codec, inflater and sendQueue are renewed
        /// by SetConnected(true) instead, and lineReader keeps its delimiter and MaxLineLength.
        /// </summary>
        private void ResetState()
        {
            readyState = 3;
            frameType = 0;
            origin = "";
            subProtocol = "";
            maxFrameSize = 131072;
            incomingFrame.w();
            receiveBuffer.y();
            sending = false;
            closeCode = 1000;
            closeReason = WebSocketFrame.m(1000);
            disconnectStatusCode = -1;
            disconnectStatusDescription = "";
            handshakeKey = "";
            messageStream = null;
            bufferMessage = false;
            bytesSent = 0;
            disconnectTimeout = 60;
            messageLength = 0;
            messageOffset = 0;
            Qp(1);
            J = DR = "WS";
            Do = "WSS";
            nd(true);
        }

        /// <summary>
        /// During the handshake (state 0) only the base socket counts. Afterwards the connection
        /// must also be open, so in closing state 2 this reports false even while the socket is
        /// still up.
        /// </summary>
        public override bool IsConnected()
        {
            if (readyState == 0)
            {
                return base.IsConnected();
            }
            return base.IsConnected() && readyState == 1;
        }

        /// <summary>
        /// Opening is synchronous: readyState goes to 0, Qp(1) and EM(1) run, and the result is
        /// read from Qu(), the same text ApplySetting returns for StatusLine. Closing sends a close
        /// frame and waits for the server's reply, and always ends in state 3.
        /// </summary>
        public override void SetConnected(bool connect)
        {
            if (connect)
            {
                // Only state 1 is refused here.
                if (readyState == 1)
                {
                    throw new EdiException(104, "Already connected. If you want to reconnect, close the current connection first.");
                }
                bytesSent = 0;
                readyState = 0;
                // Compression state, the inflater and the send queue are replaced for each new
                // connection, so nothing negotiated or queued earlier carries over. readyToSend
                // makes the first FlushQueue after the handshake fire the listener's ready
                // callback.
                deflateCodec = null;
                inflater = null;
                fragmentBuffer = null;
                sendQueue = new TextBuilder();
                readyToSend = true;
                Qp(1);
                EM(1);
                int statusCode = AttributeConverter.a(eR(Qu()));
                string statusText = ei(Qu());
                // 101 is the HTTP status for switching protocols. Any other status leaves the
                // client in state 3 without sending a close frame.
                if (statusCode == 101)
                {
                    // A 101 reply that fails validation is answered with a close frame carrying
                    // 1002 and its default reason. The state becomes 2, so the server's close
                    // reply, handled in ReceiveData, finishes the shutdown.
                    if (!ValidateHandshake())
                    {
                        statusCode = 1002;
                        statusText = WebSocketFrame.m(1002);
                        OnError(4003, "Invalid handshake packet.");
                        NotifyStatus("Websocket connection broken.", statusCode, statusText, "");
                        SendFrame(WebSocketFrame.k(13, statusCode, statusText, true));
                        readyState = 2;
                    }
                    else
                    {
                        // readyState must be 1 before NotifyConnected so the listener can already
                        // send from that callback, because SendData, SendText and ReadFromStream
                        // refuse other states. The ReceiveData call parses frame bytes that were
                        // kept in receiveBuffer during state 0. FlushQueue then writes queued data
                        // and raises the ready callback.
                        a(false, SE());
                        NotifyStatus("Websocket connection complete.", 0, "OK", "");
                        readyState = 1;
                        NotifyConnected(0, "OK");
                        ReceiveData(EmptyBytes.f, false);
                        nW(true);
                        FlushQueue();
                    }
                }
                else
                {
                    readyState = 3;
                    NotifyStatus("Websocket connection broken.", statusCode, statusText, "");
                }
            }
            else
            {
                // Disconnecting a closed or closing connection does nothing.
                if (readyState == 3 || readyState == 2)
                {
                    return;
                }
                try
                {
                    // A disconnect during the handshake first calls EP until the state leaves 0.
                    // If the handshake failed, no close frame is sent.
                    while (readyState == 0)
                    {
                        EP();
                    }
                    if (readyState == 1)
                    {
                        readyState = 2;
                        // A DisconnectStatusCode set through ApplySetting overrides 1000, and an
                        // empty description falls back to WebSocketFrame.m of the code. Both are
                        // cleared so they apply to this one close. Example: code 1001 with no
                        // description sends 1001 with WebSocketFrame.m(1001).
                        closeCode = disconnectStatusCode > -1 ? disconnectStatusCode : 1000;
                        closeReason = IsNullOrEmpty(disconnectStatusDescription) ? WebSocketFrame.m(closeCode) : disconnectStatusDescription;
                        disconnectStatusCode = -1;
                        disconnectStatusDescription = "";
                        try
                        {
                            SendFrame(WebSocketFrame.k(13, closeCode, closeReason, true));
                        }
                        catch (EdiException ex)
                        {
                            throw new EdiException(4002, ex.D());
                        }
                    }
                    int previousTimeout = EK();
                    // The wait for the server's reply uses disconnectTimeout only when EK()
                    // reports 0 and disconnectTimeout is positive. The earlier value is restored
                    // even if the wait throws.
                    bool useTimeout = previousTimeout == 0 && disconnectTimeout > 0;
                    if (useTimeout)
                    {
                        TR(disconnectTimeout);
                        ((FtpSocketBase)this).k();
                    }
                    try
                    {
                        // Ends when ReceiveData handles the server's close frame and sets state 3,
                        // or when the base socket is no longer connected.
                        while (base.IsConnected() && readyState == 2)
                        {
                            EP();
                            bk();
                        }
                    }
                    finally
                    {
                        if (useTimeout)
                        {
                            TR(previousTimeout);
                        }
                    }
                }
                finally
                {
                    // Whatever happens during the close, the client ends in state 3.
                    readyState = 3;
                }
            }
        }

        /// <summary>
        /// In SendData, 0 picks text or binary per call, 1 and 2 force text or binary, and any
        /// other value is used directly as the opcode. ReadFromStream uses text for 1 and binary
        /// for everything else.
        /// </summary>
        public void SetFrameType(int type)
        {
            frameType = type;
        }

        public override void SendData(byte[] data, int offset, int length)
        {
            if (data == null || data.Length == 0)
            {
                return;
            }
            if (readyState != 1)
            {
                throw new EdiException(1117, "Action impossible while not connected.");
            }
            lock (dxr)
            {
                int opcode;
                switch (frameType)
                {
                    case 0:
                        // Data that WebSocketFrame.D accepts goes out as a text frame (opcode 1);
                        // anything else goes out as binary (opcode 2).
                        opcode = WebSocketFrame.D(data, offset, length) ? 1 : 2;
                        break;
                    case 1:
                        opcode = 1;
                        break;
                    case 2:
                        opcode = 2;
                        break;
                    default:
                        opcode = frameType;
                        break;
                }
                bytesSent = 0;
                // When EK() is positive, the whole message becomes one WebSocketFrame built with
                // maxFrameSize, and SendFrame also writes every frame.i(index) it reports.
                // Otherwise the data is cut into frames here and pushed through sendQueue.
                if (EK() > 0)
                {
                    if (deflateEnabled)
                    {
                        if (deflateCodec == null)
                        {
                            deflateCodec = new PerMessageDeflateCodec();
                        }
                        // Compression runs with finish false and the trailer is then stripped. The
                        // compressed array starts at 0, so offset and length are redirected to it.
                        // With client no-context-takeover the codec is dropped, so the next
                        // message starts from a fresh Deflater.
                        data = deflateCodec.Compress(data, offset, length, false);
                        data = PerMessageDeflateCodec.StripTrailer(data);
                        if (clientNoContextTakeover)
                        {
                            deflateCodec = null;
                        }
                        offset = 0;
                        length = data.Length;
                    }
                    WebSocketFrame frame = new WebSocketFrame(13, opcode, true, data, offset, length, maxFrameSize);
                    frame.D(deflateEnabled);
                    SendFrame(frame);
                    // Here bytesSent is the framed length, which is the compressed size when
                    // deflate is on.
                    bytesSent = length;
                }
                else
                {
                    // Writes whatever is already in sendQueue before new frames are added, keeping
                    // byte order on the wire.
                    WriteQueued(null, 0, 0);
                    do
                    {
                        // Each frame holds at most maxFrameSize bytes, and with MessageLength set
                        // no frame crosses a message boundary. Example with MessageLength 300: a
                        // 200-byte call sends one frame with the chosen opcode and G(false). A
                        // second 200-byte call sends 100 bytes as opcode 0 with G(true), wrapping
                        // messageOffset to 0. Its last 100 bytes then start a new message with the
                        // opcode again.
                        int chunk = Math.Min(length, maxFrameSize);
                        if (messageLength > 0)
                        {
                            int remaining = messageLength - messageOffset;
                            if (remaining < chunk)
                            {
                                chunk = remaining;
                            }
                        }
                        // Bytes already sent of the current message; zero marks its first frame.
                        int queued = messageLength > 0 ? messageOffset : bytesSent;
                        WebSocketFrame frame;
                        if (deflateEnabled)
                        {
                            if (deflateCodec == null)
                            {
                                deflateCodec = new PerMessageDeflateCodec();
                            }
                            // bytesSent counts the uncompressed bytes already framed in this call,
                            // so bytesSent + offset is where the next chunk starts. Each chunk is
                            // compressed and stripped on its own, and frame.D gets true only for a
                            // message's first frame.
                            byte[] compressed = deflateCodec.Compress(data, bytesSent + offset, chunk, false);
                            compressed = PerMessageDeflateCodec.StripTrailer(compressed);
                            if (clientNoContextTakeover)
                            {
                                deflateCodec = null;
                            }
                            frame = new WebSocketFrame(13, queued > 0 ? 0 : opcode, true, compressed, 0, compressed.Length, -1);
                            frame.D(queued == 0);
                        }
                        else
                        {
                            frame = new WebSocketFrame(13, queued > 0 ? 0 : opcode, true, data, bytesSent + offset, chunk, -1);
                        }
                        // In this path bytesSent ends as the uncompressed length, unlike the EK()
                        // path above.
                        bytesSent += chunk;
                        length -= chunk;
                        if (messageLength > 0)
                        {
                            frame.G(false);
                            messageOffset += chunk;
                            if (messageOffset >= messageLength)
                            {
                                messageOffset %= messageLength;
                                frame.G(true);
                            }
                        }
                        else
                        {
                            // Without MessageLength, each SendData call is one message, and only
                            // its last chunk gets G(true).
                            frame.G(length == 0);
                        }
                        // Frames are serialized with Aw and queued rather than written by
                        // SendFrame. FlushQueue then writes the queue and may fire the listener's
                        // ready callback.
                        byte[] packet = frame.Aw();
                        WriteQueued(packet, 0, packet.Length);
                    } while (length > 0);
                    FlushQueue();
                }
            }
        }

        public void SetSubProtocol(string protocol)
        {
            subProtocol = protocol;
        }

        public override int GetBytesSent()
        {
            return bytesSent;
        }

        /// <summary>
        /// Uses QQ(), the value ApplySetting reports for URL.
        /// </summary>
        public override void ConnectDefault()
        {
            ConnectTo(QQ());
        }

        /// <summary>
        /// Stores the target through eW before the blocking SetConnected(true), which returns once
        /// the upgrade has finished or failed.
        /// </summary>
        public void ConnectTo(string url)
        {
            r("Connecting to: " + url, "Info");
            eW(url);
            SetConnected(true);
        }

        public override void Disconnect()
        {
            SetConnected(false);
        }

        /// <summary>
        /// Always sends a single text frame (opcode 1) built with maxFrameSize, whatever frameType
        /// is. Null or empty text sends nothing, and bytesSent reports the byte count before
        /// compression.
        /// </summary>
        public override void SendText(string text)
        {
            if (IsNullOrEmpty(text))
            {
                return;
            }
            if (readyState != 1)
            {
                throw new EdiException(1117, "Action impossible while not connected.");
            }
            bytesSent = 0;
            byte[] data = StringUtil.kR(text);
            int originalLength = data.Length;
            if (deflateEnabled)
            {
                if (deflateCodec == null)
                {
                    deflateCodec = new PerMessageDeflateCodec();
                }
                data = deflateCodec.Compress(data, 0, data.Length, false);
                data = PerMessageDeflateCodec.StripTrailer(data);
                if (clientNoContextTakeover)
                {
                    deflateCodec = null;
                }
            }
            WebSocketFrame frame = new WebSocketFrame(13, 1, true, data, 0, data.Length, maxFrameSize);
            frame.D(deflateEnabled);
            SendFrame(frame);
            bytesSent = originalLength;
        }

        public override void SendBinary(byte[] data)
        {
            // A null array becomes a zero-length call, which SendData ignores.
            SendData(data, 0, data == null ? 0 : data.Length);
        }

        /// <summary>
        /// ReceiveData writes each data payload to this stream as well. A failing write goes to Tn
        /// and does not stop delivery to the listener.
        /// </summary>
        public override void SetMessageHandler(ByteStream stream)
        {
            messageStream = stream;
        }

        public override void Reset()
        {
            base.Reset();
            this.ResetState();
        }

        /// <summary>
        /// Handles the WebSocket settings by name. When setting.l() is true the current value is
        /// returned as text; otherwise the new value is stored and an empty string is returned.
        /// StatusLine, TransferredData and URL are only read here, so writes to them change
        /// nothing. Unknown names go to the base class.
        /// </summary>
        protected internal override string ApplySetting(ChannelRequest setting)
        {
            if (setting.u("StatusLine"))
            {
                if (setting.l())
                {
                    return Qu();
                }
            }
            else if (setting.u("TransferredData"))
            {
                if (setting.l())
                {
                    return StringUtil.kM(YN());
                }
            }
            else if (setting.u("MaxFrameSize"))
            {
                if (setting.l())
                {
                    return "" + maxFrameSize;
                }
                maxFrameSize = setting.a();
            }
            else if (setting.u("DisconnectStatusCode"))
            {
                if (setting.l())
                {
                    return "" + disconnectStatusCode;
                }
                disconnectStatusCode = setting.a();
            }
            else if (setting.u("DisconnectStatusDescription"))
            {
                if (setting.l())
                {
                    return disconnectStatusDescription;
                }
                disconnectStatusDescription = setting.i();
            }
            else if (setting.u("BufferMessage"))
            {
                if (setting.l())
                {
                    return "" + bufferMessage;
                }
                bufferMessage = setting.G();
            }
            else if (setting.u("URL"))
            {
                if (setting.l())
                {
                    return QQ() ?? "";
                }
            }
            else if (setting.u("DisconnectTimeout"))
            {
                if (setting.l())
                {
                    return "" + disconnectTimeout;
                }
                disconnectTimeout = setting.a();
            }
            else if (setting.u("MessageLength"))
            {
                if (setting.l())
                {
                    return "" + messageLength;
                }
                // Changing MessageLength also resets messageOffset, so the next SendData starts a
                // new message.
                messageLength = setting.a();
                messageOffset = 0;
            }
            else if (setting.u("MaxLineLength"))
            {
                if (setting.l())
                {
                    return "" + lineReader.maxLineLength;
                }
                // Only affects lineReader, which uses it once it has a delimiter.
                lineReader.maxLineLength = setting.a();
            }
            else
            {
                return base.ApplySetting(setting);
            }
            return "";
        }

        protected internal override void PrepareHandshake()
        {
            base.PrepareHandshake();
        }

        protected internal override void WriteHandshakeHeaders(TextBuilder2 request)
        {
            request.YLb("Upgrade: websocket").YLb("\r\n");
            if (useKeepAlive)
            {
                request.YLb("Connection: Upgrade,Keep-Alive").YLb("\r\n");
            }
            else
            {
                request.YLb("Connection: Upgrade").YLb("\r\n");
            }
            // A new key from CipherFactory.tP(16), encoded by StringUtil.C, is made for every
            // handshake. It is kept in handshakeKey so ValidateHandshake can check the server's
            // Sec-WebSocket-Accept against it.
            handshakeKey = StringUtil.C(CipherFactory.tP(16));
            request.YLb("Sec-WebSocket-Key: " + handshakeKey).YLb("\r\n");
            request.YLb("Sec-WebSocket-Version: " + 13).YLb("\r\n");
            if (!IsNullOrEmpty(subProtocol))
            {
                request.YLb("Sec-WebSocket-Protocol: " + subProtocol).YLb("\r\n");
            }
            // Without a configured origin, the header carries the literal text null.
            request.YLb("Origin: " + (IsNullOrEmpty(origin) ? "null" : origin)).YLb("\r\n");
            // Compression is offered only when compressionMode is nonzero, always asking for no
            // context takeover in both directions. Whether it is used depends on the reply checked
            // in ValidateHandshake.
            if (compressionMode != 0)
            {
                clientNoContextTakeover = true;
                serverNoContextTakeover = true;
                request.YLb("Sec-WebSocket-Extensions: permessage-deflate; server_no_context_takeover; client_no_context_takeover").YLb("\r\n");
            }
        }

        /// <summary>
        /// Receives bytes from the socket. In states 1 and 2 they are parsed as frames. In state 0
        /// they are either kept in receiveBuffer when ebk is 3, for parsing once the connection
        /// opens, or handed to the base class. In state 3 the base class gets them.
        /// </summary>
        public override void ReceiveData(byte[] data, bool endOfData)
        {
            try
            {
                switch (readyState)
                {
                    case 1:
                    case 2:
                        receiveBuffer.m(data);
                        int consumed;
                        // One call can hold several frames, so parsing repeats while
                        // incomingFrame.H consumed bytes and receiveBuffer.V() is positive. When
                        // neither incomingFrame.B() nor j() holds, parsing stops and the rest of
                        // receiveBuffer waits for the next call.
                        do
                        {
                            consumed = incomingFrame.H(receiveBuffer.X(), 0);
                            receiveBuffer.a(0, consumed);
                            if (!incomingFrame.B() && !incomingFrame.j())
                            {
                                break;
                            }
                            // With BufferMessage on, only frames for which B() holds are
                            // dispatched, taking their payload from l(). With it off, pieces for
                            // which j() holds are dispatched too, with their payload from t().
                            if (incomingFrame.B() || !bufferMessage)
                            {
                                switch (incomingFrame.N())
                                {
                                    // A pong (opcode 10) is kept in lastPong and reported with
                                    // isPong true. A ping (9) is reported and answered with a pong
                                    // carrying the same payload.
                                    case 10:
                                        lastPong = incomingFrame.l();
                                        NotifyMessage(lastPong, true);
                                        break;
                                    case 9:
                                        byte[] ping = incomingFrame.l();
                                        NotifyMessage(ping, false);
                                        SendFrame(new WebSocketFrame(13, 10, true, ping, 0, ping.Length, -1));
                                        break;
                                    case 8:
                                        // In state 2 the client started the close, so this frame
                                        // is the server's reply and the close completes with the
                                        // code and reason the client sent. Otherwise the server
                                        // started it. Its code comes from the first two payload
                                        // bytes and its reason from the rest, falling back to
                                        // WebSocketFrame.m(code) when empty, and a 1000 close
                                        // frame is sent back.
                                        if (readyState == 2)
                                        {
                                            OnClosed(closeCode, closeReason);
                                            readyState = 3;
                                            G(false, false);
                                        }
                                        else
                                        {
                                            readyState = 2;
                                            closeCode = 1000;
                                            closeReason = WebSocketFrame.m(closeCode);
                                            byte[] closePayload = incomingFrame.l();
                                            if (closePayload != null && closePayload.Length > 0)
                                            {
                                                closeCode = (int)WebSocketFrame.G(closePayload, 0, 2);
                                                closeReason = StringUtil.EE(closePayload, 2, closePayload.Length - 2);
                                                if (IsNullOrEmpty(closeReason))
                                                {
                                                    closeReason = WebSocketFrame.m(closeCode);
                                                }
                                            }
                                            // A failure to send the reply is ignored, so OnClosed,
                                            // state 3 and G(false, false) still happen in finally.
                                            try
                                            {
                                                SendFrame(WebSocketFrame.k(13, 1000, WebSocketFrame.m(1000), true));
                                            }
                                            catch (Exception)
                                            {
                                            }
                                            finally
                                            {
                                                OnClosed(closeCode, closeReason);
                                                readyState = 3;
                                                G(false, false);
                                            }
                                        }
                                        break;
                                    default:
                                        byte[] payload = incomingFrame.B() ? incomingFrame.l() : incomingFrame.t();
                                        // Compressed pieces for which B() is false are gathered in
                                        // fragmentBuffer and not delivered. When the piece with
                                        // B() true arrives, it is joined to them, AddTrailer puts
                                        // the trailer back, and the result is inflated. The
                                        // inflater is dropped after each message when the server
                                        // declared no context takeover.
                                        if (deflateEnabled && incomingFrame.D())
                                        {
                                            if (!incomingFrame.B())
                                            {
                                                if (fragmentBuffer == null)
                                                {
                                                    fragmentBuffer = new ByteBuffer2();
                                                }
                                                fragmentBuffer.V(payload, 0, payload.Length);
                                                // This break leaves only the opcode switch, so
                                                // incomingFrame is still advanced below.
                                                break;
                                            }
                                            if (fragmentBuffer != null)
                                            {
                                                fragmentBuffer.V(payload, 0, payload.Length);
                                                payload = fragmentBuffer.X();
                                                fragmentBuffer.y();
                                            }
                                            if (inflater == null)
                                            {
                                                inflater = new Inflater();
                                            }
                                            payload = PerMessageDeflateCodec.AddTrailer(payload);
                                            payload = inflater.a(payload, 0, payload.Length);
                                            if (serverNoContextTakeover)
                                            {
                                                inflater = null;
                                            }
                                        }
                                        try
                                        {
                                            if (messageStream != null)
                                            {
                                                messageStream.hY(payload);
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            Tn(ex);
                                        }
                                        int opcode = incomingFrame.N();
                                        bool isFinal = incomingFrame.B();
                                        // Empty pieces that are not final are not passed on. With
                                        // a delimiter on lineReader, DrainLines splits the payload
                                        // into lines instead of delivering it as one block with
                                        // its opcode and final flag.
                                        if (payload.Length > 0 || isFinal)
                                        {
                                            if (lineReader.HasDelimiter())
                                            {
                                                lineReader.Append(payload);
                                                DrainLines();
                                            }
                                            else
                                            {
                                                this.NotifyDataReceived(opcode, payload, isFinal, false);
                                            }
                                        }
                                        break;
                                }
                                // After a piece for which B() holds, incomingFrame.w() is called,
                                // the same call ResetState makes; otherwise r() is called.
                                if (incomingFrame.B())
                                {
                                    incomingFrame.w();
                                }
                                else
                                {
                                    incomingFrame.r();
                                }
                            }
                        } while (consumed > 0 && receiveBuffer.V() > 0);
                        break;
                    case 0:
                        if (ebk == 3)
                        {
                            receiveBuffer.m(data);
                            if (endOfData)
                            {
                                receiveBuffer.m(EmptyBytes.dxh);
                            }
                        }
                        else
                        {
                            base.ReceiveData(data, endOfData);
                        }
                        break;
                    default:
                        base.ReceiveData(data, endOfData);
                        break;
                }
            }
            catch (Exception ex)
            {
                // No exception leaves ReceiveData. Each one goes to Tn, wrapped in EdiException
                // when it is of another type.
                Tn(ex as EdiException ?? new EdiException(ex));
            }
        }

        /// <summary>
        /// Sends everything readable from source as one message. Without deflate, each read becomes
        /// one frame, but a frame is sent only after the next read returns data, so the last frame
        /// can get G(true) and the earlier ones G(false). Frames after the first use opcode 0. With
        /// deflate, the whole stream is collected in memory and compressed into one frame after the
        /// source is exhausted.
        /// </summary>
        public override void ReadFromStream(ByteStream source, bool closeSource)
        {
            if (readyState != 1)
            {
                throw new EdiException(1117, "Action impossible while not connected.");
            }
            try
            {
                // Needs BlockingRuntime.YYc() or a nonzero EK(); otherwise it fails with 702
                // before anything is read.
                if (!(BlockingRuntime.YYc() || EK() != 0))
                {
                    throw new EdiException(702, "This operation cannot be performed in a non-blocking manner.");
                }
                byte[] chunk = new byte[maxFrameSize];
                int read;
                WebSocketFrame pending = null;
                int opcode = 2;
                switch (frameType)
                {
                    case 0:
                    case 2:
                        opcode = 2;
                        break;
                    case 1:
                        opcode = frameType;
                        break;
                }
                bytesSent = 0;
                int pendingLength = 0;
                ByteBuffer2 collected = new ByteBuffer2(65536);
                while ((read = source.MU(chunk, 0, chunk.Length)) > 0)
                {
                    lock (dxr)
                    {
                        if (deflateEnabled)
                        {
                            collected.V(chunk, 0, read);
                        }
                        else
                        {
                            if (pending != null)
                            {
                                pending.G(false);
                                SendFrame(pending);
                                bytesSent += pendingLength;
                                pending = null;
                            }
                            pending = new WebSocketFrame(13, opcode, true, chunk, 0, read, -1);
                            opcode = 0;
                            pendingLength = read;
                        }
                    }
                }
                if (deflateEnabled)
                {
                    if (deflateCodec == null)
                    {
                        deflateCodec = new PerMessageDeflateCodec();
                    }
                    byte[] compressed = deflateCodec.Compress(collected.X(), 0, collected.V(), false);
                    compressed = PerMessageDeflateCodec.StripTrailer(compressed);
                    if (clientNoContextTakeover)
                    {
                        deflateCodec = null;
                    }
                    collected.y();
                    // If compression yields nothing, pending stays null and no frame is sent.
                    if (compressed.Length > 0)
                    {
                        pending = new WebSocketFrame(13, opcode, true, compressed, 0, compressed.Length, maxFrameSize);
                        pending.D(true);
                        pendingLength = compressed.Length;
                    }
                }
                if (pending != null)
                {
                    pending.G(true);
                    SendFrame(pending);
                    // bytesSent is the sum of the frame payload lengths, which are the compressed
                    // lengths when deflating.
                    bytesSent += pendingLength;
                }
            }
            catch (System.IO.IOException ex)
            {
                // Read errors become EdiException 305. The source is closed in finally when
                // closeSource is set, and an IOException from closing is ignored.
                throw new EdiException(305, "Cannot read from stream: " + EdiException.G(ex));
            }
            finally
            {
                try
                {
                    if (closeSource && source != null)
                    {
                        source.CloseStream();
                    }
                }
                catch (System.IO.IOException)
                {
                }
            }
        }

        public override void Log(int level, string message, string category)
        {
            if (listener != null)
            {
                listener.D(level, message, category);
            }
        }

        /// <summary>
        /// Hands each line or capped piece held by lineReader to the listener with opcode 0.
        /// isLineEnd is found[0], which is true only when a delimiter ended the line. A partial
        /// line stays in lineReader until more data arrives.
        /// </summary>
        private void DrainLines()
        {
            bool[] found = new bool[1];
            while (true)
            {
                byte[] line = lineReader.ReadLine(found);
                if (line == null)
                {
                    break;
                }
                this.NotifyDataReceived(0, line, false, found[0]);
            }
        }

        /// <summary>
        /// Only one flush runs at a time: a caller keeps calling EP while flushing is set. data is
        /// added to sendQueue, and the whole queue is offered to base.SendData, with sendQueue.a()
        /// called on success.
        /// </summary>
        private void WriteQueued(byte[] data, int offset, int length)
        {
            lock (dxr)
            {
                while (flushing)
                {
                    EP();
                }
                try
                {
                    flushing = true;
                    if (data != null && length > 0)
                    {
                        sendQueue.C(StringUtil.V(data, offset, length));
                    }
                    if (sendQueue.H() > 0)
                    {
                        try
                        {
                            byte[] queued = sendQueue.m();
                            base.SendData(queued, 0, queued.Length);
                            sendQueue.a();
                        }
                        catch (EdiException ex)
                        {
                            // When the base send fails with code 135, the count
                            // base.GetBytesSent() reports is passed to sendQueue.Gi. readyToSend
                            // is set so a later FlushQueue tells the listener it can send again.
                            // Example: 1000 queued bytes of which 400 were accepted gives Gi(400).
                            // The exception is rethrown in every case.
                            if (ex.G() == 135)
                            {
                                int sent = base.GetBytesSent();
                                if (sent > 0)
                                {
                                    sendQueue.Gi(sent);
                                }
                                readyToSend = true;
                            }
                            throw;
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
        /// Returns false at the first failed check. Upgrade must contain websocket and Connection
        /// must contain upgrade, both compared in lower case as substrings. Sec-WebSocket-Accept
        /// must contain the value derived from handshakeKey. A Sec-WebSocket-Protocol reply must be
        /// part of what was requested.
        /// </summary>
        private bool ValidateHandshake()
        {
            ElementPair header = AttributeListHelper.i(edo, "Upgrade");
            if (header == null)
            {
                return false;
            }
            string value = header.YOJ().ToLower(CultureInfo.InvariantCulture);
            if (value.IndexOf("websocket", StringComparison.Ordinal) < 0)
            {
                return false;
            }
            header = AttributeListHelper.i(edo, "Connection");
            if (header == null)
            {
                return false;
            }
            value = header.YOJ().ToLower(CultureInfo.InvariantCulture);
            if (value.IndexOf("upgrade", StringComparison.Ordinal) < 0)
            {
                return false;
            }
            // handshakeKey is joined with the fixed GUID of the WebSocket handshake and passed
            // through StringUtil.B(7, ...) and StringUtil.C. The result is then compared to the
            // header in lower case.
            byte[] expected = StringUtil.kI(handshakeKey + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11");
            expected = StringUtil.B(7, expected);
            header = AttributeListHelper.i(edo, "Sec-WebSocket-Accept");
            if (header == null)
            {
                return false;
            }
            value = header.YOJ().ToLower(CultureInfo.InvariantCulture);
            if (value.IndexOf(StringUtil.C(expected).ToLower(CultureInfo.InvariantCulture), StringComparison.Ordinal) < 0)
            {
                return false;
            }
            // The server's protocol must appear inside the requested subProtocol text, and it then
            // replaces that text. Example: requesting chat,superchat and getting chat is accepted,
            // and subProtocol becomes chat. A reply when nothing was requested fails.
            header = AttributeListHelper.i(edo, "Sec-WebSocket-Protocol");
            if (header != null)
            {
                value = header.YOJ().ToLower(CultureInfo.InvariantCulture);
                if (IsNullOrEmpty(subProtocol) || subProtocol.ToLower(CultureInfo.InvariantCulture).IndexOf(value, StringComparison.Ordinal) < 0)
                {
                    return false;
                }
                subProtocol = header.YOJ();
            }
            // deflateEnabled is cleared first so a previous connection's choice does not carry
            // over. It is turned on only if compression was offered and the reply names
            // permessage-deflate. Client no-context-takeover stays on, while
            // serverNoContextTakeover follows the reply.
            deflateEnabled = false;
            header = AttributeListHelper.i(edo, "Sec-WebSocket-Extensions");
            if (header != null)
            {
                value = header.YOJ().ToLower(CultureInfo.InvariantCulture);
                if (compressionMode != 0 && value.Contains("permessage-deflate"))
                {
                    deflateEnabled = true;
                    serverNoContextTakeover = value.Contains("server_no_context_takeover");
                    clientNoContextTakeover = true;
                    Log(1, "WebSocket permessage-deflate is enabled.", "WebSocket");
                }
            }
            return true;
        }

        /// <summary>
        /// Writes one frame with fW. Anything still in sendQueue is written first so the frame
        /// cannot overtake queued bytes. The sending flag then lets one caller write at a time,
        /// with EP called between attempts outside the lock. Aw() of the frame goes first, then
        /// each frame.i(index) below frame.m(). A write failure calls G(false, false) and throws
        /// EdiException 4001. sending is cleared in every case.
        /// </summary>
        private void SendFrame(WebSocketFrame frame)
        {
            if (frame == null)
            {
                return;
            }
            if (sendQueue.H() > 0)
            {
                ((FtpSocketBase)this).k();
                while (!this.cs())
                {
                    EP();
                }
                WriteQueued(null, 0, 0);
            }
            while (true)
            {
                lock (dxr)
                {
                    if (!sending)
                    {
                        sending = true;
                        break;
                    }
                }
                EP();
            }
            try
            {
                lock (dxr)
                {
                    try
                    {
                        fW(frame.Aw(), 1);
                    }
                    catch (Exception ex)
                    {
                        G(false, false);
                        string message = "Error sending packet: " + EdiException.G(ex);
                        throw new EdiException(ex, 4001, message);
                    }
                }
                for (int index = 0; index < frame.m(); index++)
                {
                    lock (dxr)
                    {
                        try
                        {
                            fW(frame.i(index).Aw(), 1);
                        }
                        catch (Exception ex)
                        {
                            G(false, false);
                            string message = "Error sending packet: " + EdiException.G(ex);
                            throw new EdiException(ex, 4001, message);
                        }
                    }
                }
            }
            finally
            {
                sending = false;
            }
        }

        public virtual void NotifyConnected(int code, string description)
        {
            r("WebSocket Connection Complete", "Info");
            if (listener != null)
            {
                listener.G(code, description);
            }
        }

        public override void NotifyStatus(string message, int code, string description, string details)
        {
            if (listener != null)
            {
                listener.G(message, code, description);
            }
        }

        protected internal virtual void NotifyDataReceived(int opcode, byte[] data, bool isFinal, bool isLineEnd)
        {
            if (listener != null)
            {
                listener.G(opcode, data, isFinal, isLineEnd);
            }
        }

        protected internal virtual void NotifyMessage(byte[] data, bool isPong)
        {
            if (listener != null)
            {
                listener.D(data, isPong);
            }
        }

        /// <summary>
        /// Reports the close both as a status through NotifyStatus and through listener.i.
        /// </summary>
        public virtual void OnClosed(int code, string reason)
        {
            NotifyStatus("Websocket disconnected.", code, reason, "");
            r("WebSocket Connection Closed: " + reason, "Info");
            if (listener != null)
            {
                listener.i(code, reason);
            }
        }

        /// <summary>
        /// Called when the socket closes. In state 2 the stored closeCode and closeReason are
        /// reported. From state 0 or 1 the close is reported as 1001 with its default reason.
        /// Nothing is reported when the client is already in state 3.
        /// </summary>
        public override void HandleClose(int code, string reason)
        {
            if (readyState == 2)
            {
                OnClosed(closeCode, closeReason);
            }
            else if (readyState != 3)
            {
                OnClosed(1001, WebSocketFrame.m(1001));
            }
            readyState = 3;
        }

        public override void OnError(int code, string message)
        {
            if (listener != null)
            {
                listener.m(code, message);
            }
        }

        public override void NotifyText(string text, string category)
        {
            if (listener != null)
            {
                listener.O(text, category);
            }
        }

        /// <summary>
        /// Works only in state 1. It writes sendQueue, returning quietly when the write stops with
        /// code 135; the rest stays queued and readyToSend is already set. The listener's ready
        /// callback fires once each time readyToSend has been set, which happens at connect and
        /// after each code 135 stop.
        /// </summary>
        public override void FlushQueue()
        {
            if (readyState != 1)
            {
                return;
            }
            lock (dxr)
            {
                if (sendQueue != null && sendQueue.H() > 0)
                {
                    try
                    {
                        WriteQueued(null, 0, 0);
                    }
                    catch (EdiException ex)
                    {
                        if (ex.G() == 135)
                        {
                            return;
                        }
                        throw;
                    }
                }
            }
            if (listener != null && readyToSend)
            {
                readyToSend = false;
                listener.G();
            }
        }

        public override void NotifyHeaders(string header, bool[] accept)
        {
            if (listener != null)
            {
                listener.Q(header, accept);
            }
        }

        public override void NotifyResponse(string a1, string a2, string a3, string a4, string a5, bool flag)
        {
            if (listener != null)
            {
                listener.G(a1, a2, a3, a4, a5, flag);
            }
        }

        private static bool IsNullOrEmpty(string value)
        {
            return value == null || value.Length <= 0;
        }

        private IWebSocketListener listener = null;
        /// <summary>
        /// 0 while the handshake runs, 1 when open, 2 after a close frame was sent or received, and
        /// 3 when closed; it starts at 3.
        /// </summary>
        protected internal int readyState = 3;
        private int frameType = 0;
        private string origin = "";
        private string subProtocol = "";
        /// <summary>
        /// Upper bound for frames SendData cuts itself. It is also passed to WebSocketFrame and
        /// used as ReadFromStream's read size.
        /// </summary>
        private int maxFrameSize = 131072;
        private WebSocketFrame incomingFrame = new WebSocketFrame();
        private ByteBuffer2 receiveBuffer = new ByteBuffer2();
        private byte[] lastPong = EmptyBytes.f;
        /// <summary>
        /// Set while SendFrame writes, so writers take turns.
        /// </summary>
        private bool sending = false;
        private int closeCode = 1000;
        private string closeReason = WebSocketFrame.m(1000);
        /// <summary>
        /// -1 means no code was set; SetConnected(false) uses the code and clears it.
        /// </summary>
        private int disconnectStatusCode = -1;
        private string disconnectStatusDescription = "";
        private string handshakeKey = "";
        private ByteStream messageStream = null;
        private bool bufferMessage = false;
        private int bytesSent = 0;
        private int disconnectTimeout = 60;
        /// <summary>
        /// Bytes waiting to be written by WriteQueued; a write stopped with code 135 leaves the
        /// rest here.
        /// </summary>
        private TextBuilder sendQueue = new TextBuilder();
        private bool flushing = false;
        /// <summary>
        /// When positive, SendData calls are joined into messages of this many bytes, and
        /// messageOffset counts how far the current message has got.
        /// </summary>
        private int messageLength = 0;
        private int messageOffset = 0;
        /// <summary>
        /// Set at connect and when a write stops with code 135; FlushQueue clears it when it fires
        /// the listener's ready callback.
        /// </summary>
        private bool readyToSend = false;
        public bool useKeepAlive = false;
        private int compressionMode = 0;
        private bool deflateEnabled = false;
        private Inflater inflater = null;
        private PerMessageDeflateCodec deflateCodec = null;
        /// <summary>
        /// Both are set to true when compression is offered. ValidateHandshake keeps the client
        /// flag on and takes the server flag from the reply.
        /// </summary>
        private bool clientNoContextTakeover = true;
        private bool serverNoContextTakeover = true;
        private ByteBuffer2 fragmentBuffer = null;
        private LineReader lineReader = new LineReader();
    }
}
