using System;
using System.Windows.Forms;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Collections.Generic;

namespace DataProvider {
    // WebSocket client connection built on top of the HTTP transport.
    internal class WebSocketConnection : DnsHttpTransportBase {
        // The current state of the connection.
        private const int STATE_UNCONNECTED = 0;
        private const int STATE_CONNECTED = 1;
        private const int STATE_CLOSING = 2;
        private const int STATE_BROKEN = 3;

        // How outgoing data is typed.
        private const int WRITE_MODE_AUTO = 0;
        private const int WRITE_MODE_TEXT = 1;
        private const int WRITE_MODE_BINARY = 2;

        // WebSocket opcodes (RFC 6455).
        private const int OPCODE_CONTINUATION = 0;
        private const int OPCODE_TEXT = 1;
        private const int OPCODE_BINARY = 2;
        private const int OPCODE_CLOSE = 8;
        private const int OPCODE_PING = 9;
        private const int OPCODE_PONG = 10;

        // The WebSocket protocol version that is requested in the handshake.
        private const int PROTOCOL_VERSION = 13;

        // The default maximum size for a single WebSocket frame.
        private const int MAX_FRAME_SIZE = 131072;

        // The receiver of the connection events.
        private WebSocketListener m_LinkCallback = null;

        // The current state of the connection.
        protected internal int ReadyState = STATE_BROKEN;
        
        // The data packet writing mechanism to use.
        private int m_writeDataObjectType = WRITE_MODE_AUTO;

        // The Origin header. The value should be a hostname that is sent to the server.
        private string m_origin = "";
        // The protocol header. The value should be a list of sub-protocols that are sub-types of the main protocol.
        private string m_protocol = "";
        // The maximum size of a single outgoing frame.
        private int m_maxFrameSize = MAX_FRAME_SIZE;

        // The frame parser for incoming data.
        private WebSocketFrame m_EventBuffer = new WebSocketFrame();

        // Received bytes that have not yet been parsed into frames.
        private ByteBuffer m_DefragBuffer = new ByteBuffer();

        // The payload of the last received pong.
        private byte[] m_lastPongPayload = ByteConstants.DefaultKey;

        // Set while a frame is being sent.
        private bool m_bSendInProgress = false;
        // The close status code and reason.
        private int m_nCloseStatusCode = 1000; // "Normal Closure"
        private string m_sCloseReason = WebSocketFrame.CloseStatusText(1000);
        // If set to a close code > -1, use that close code when disconnecting.
        private int m_nDisconnectStatusCode = -1;
        private string m_sDisconnectStatusDescription = "";
        // The key sent to the server in base64, for validating the handshake response.
        private string m_sWebsocketKey = "";
        
        // Receives a copy of every incoming data payload.
        private StreamWrapper m_oBufferWriter = null;
        private bool m_bBufferMessage = false;
        
        // The total bytes that were written to the connection, excluding bytes added from fragmentation, encoding, compression, etc.
        private int m_nBytesWritten = 0;

        // The seconds to wait for the close handshake to complete.
        private int m_nCloseTimeout = 60;

        // Data waiting to be written to the transport.
        private TextBuilder m_UncompressedBuffer = new TextBuilder();
        
        // Set while the pending data is being written.
        private bool m_bConnectionLocked = false;

        // The length after which an outgoing message is completed; zero or less for no limit.
        private int m_nMaxPacketSize = 0;
        // The bytes written of the current outgoing message.
        private int m_nMessageBytesWritten = 0;

        // Set when the listener should be told to resume.
        private bool m_bResumePending = false;

        // Whether or not to ask for a Keep-Alive connection.
        public bool UseKeepAlive = false;

        // Whether or not compression is requested from the server.
        private int m_nUseCompression = 0;

        // Gets set to true if the server will use compression.
        private bool m_bUseCompression = false;
        
        private MessageInflater m_Decompressor = null;
        private DeflateCodec m_Compressor = null;
        
        // Whether or not we should compress the incoming and outgoing streams independently instead of with the same context.
        private bool m_bUseDistinctCompressionContexts = true;
        private bool m_bUseDistinctDecompressionContexts = true;
    
        private ByteBuffer m_baUncompressedReadStream = null;

        // Splits incoming data into messages on a delimiter.
        private DelimitedReader m_DelimitedReader = new DelimitedReader();

        // Constructor...
        public WebSocketConnection(object connCallback, object connParams) : base(connCallback, connParams) {
            bool isDriverCallback;
            isDriverCallback = connCallback is WebSocketListener;
            if (isDriverCallback) m_LinkCallback = (WebSocketListener) connCallback; // Instantiate the callback if we have one.

            // Initialize the internal variables.
            Init();
        }
        
        // Initializes the internal variables.
        private void Init() {
            // Called from the constructor and on reset. Does not disconnect the
            // existing connection.
            
            // Connection initialization...
            ReadyState = STATE_BROKEN;
            m_writeDataObjectType = WRITE_MODE_AUTO;

            // Origin header...
            m_origin = "";

            // Protocol header...
            m_protocol = "";

            // Buffer configuration...
            m_maxFrameSize = MAX_FRAME_SIZE;
            
            m_EventBuffer.Reset();
            m_DefragBuffer.ResetCapacity();
            m_bSendInProgress = false;
            
            m_nCloseStatusCode = 1000; // "Normal Closure"

            m_sCloseReason = WebSocketFrame.CloseStatusText(1000);

            m_nDisconnectStatusCode = -1;
            m_sDisconnectStatusDescription = "";

            m_sWebsocketKey = "";
            
            m_oBufferWriter = null;
            m_bBufferMessage = false;

            m_nBytesWritten = 0;

            m_nCloseTimeout = 60;

            m_nMaxPacketSize = 0;
            m_nMessageBytesWritten = 0;
            
            pC(1);
            eqe = rP = "WS";
            rd = "WSS";
            
            fh(true);
        }
        
        public override bool IsConnected() {
            bool connected;
            
            // Check our internal state.
            if (ReadyState == STATE_UNCONNECTED) {
                // The base class determines whether or not we have a valid connection.
                connected = base.IsConnected();
            } else {
                // Then, call the base-class to determine whether or not we have a valid connection, and then
                // check our internal state to determine if we have successfully completed the HTTP request
                // and the WebSocket handshaking process.
                connected = base.IsConnected() && ReadyState == STATE_CONNECTED;
            }
            
            return connected;
        }
        
        // Opens the WebSocket connection (true) or runs the closing handshake (false).
        public override void RunConnection(bool p_bAsync) {
            if (p_bAsync) {
                if (ReadyState == STATE_CONNECTED) {
                    throw new ArchiveException(104, "Already connected. If you want to reconnect, close the current connection first.");
                }
                
                m_nBytesWritten = 0; // Reset the byte counts.
                // Drop any partial frame left over from a previous connection.
                m_EventBuffer.Reset();
                m_DefragBuffer.ResetCapacity();
                ReadyState = STATE_UNCONNECTED;
                m_Compressor = null;
                m_Decompressor = null;
                m_baUncompressedReadStream = null;
                m_UncompressedBuffer = new TextBuilder();

                // Set so the first flush after the handshake tells the listener it may start
                // sending.
                m_bResumePending = true;
                pC(1);
                fS(1);
                
                int rCode = AttributeConverter.U(GH(ms()));
                string rFriendlyErr = GA(ms());
                
                // 101 Switching Protocols is the only acceptable reply to the upgrade request.
                if (rCode == 101) {
                    // Check the response headers. If they do not match, then give an error that is specific to this case.
                    if (!ValidateHandshake()) {
                        // 1002 is the close code sent to the server and reported as status; 4003
                        // is a separate error code passed only to OnError.
                        rCode = 1002;
                        rFriendlyErr = WebSocketFrame.CloseStatusText(1002);
                        OnError(4003, "Invalid handshake packet.");
                        
                        ReportStatus("Websocket connection broken.", rCode, rFriendlyErr, "");
                        SendFrame(WebSocketFrame.CreateCloseFrame(PROTOCOL_VERSION, rCode, rFriendlyErr, true));
                        
                        // Closing, not broken, so a close frame arriving next is taken as the
                        // reply to the one just sent and ends the link.
                        ReadyState = STATE_CLOSING; // Invalid response; not connected.
                    } else {
                        // Notify clients that the connection is complete.
                        OI(false, tj());
                        
                        ReportStatus("Websocket connection complete.", 0, "OK", "");
                        // The state must be connected before the leftover data is processed, since
                        // OnDataReceived parses frames only when connected or closing.
                        ReadyState = STATE_CONNECTED; // Successfully connected.
                        OnConnected(0, "OK");
                        
                        // Process any data that arrived together with the handshake.
                        OnDataReceived(ByteConstants.DefaultKey, false);
                        
                        fV(true);
                        
                        // Send off all pending data.
                        FlushPending();
                    }
                } else {
                    // Disconnect.
                    ReadyState = STATE_BROKEN;
                    ReportStatus("Websocket connection broken.", rCode, rFriendlyErr, "");
                }
            } else if (ReadyState != STATE_BROKEN && ReadyState != STATE_CLOSING) {
                try {
                    // Wait for a pending connection attempt to finish.
                    while (ReadyState == STATE_UNCONNECTED) {
                        fy();
                    }

                    // Start the close handshake.
                    if (ReadyState == STATE_CONNECTED) {
                        ReadyState = STATE_CLOSING;
                        // The disconnect code and reason are a one-shot override: -1 means 1000,
                        // and both fields are cleared so the next close uses the defaults again.
                        m_nCloseStatusCode = m_nDisconnectStatusCode > -1 ? m_nDisconnectStatusCode : 1000;
                        m_sCloseReason = IsEmpty(m_sDisconnectStatusDescription) ? WebSocketFrame.CloseStatusText(m_nCloseStatusCode) : m_sDisconnectStatusDescription;
                        m_nDisconnectStatusCode = -1;
                        m_sDisconnectStatusDescription = "";
                        try {
                            SendFrame(WebSocketFrame.CreateCloseFrame(PROTOCOL_VERSION, m_nCloseStatusCode, m_sCloseReason, true));
                        } catch (ArchiveException ex) {
                            // Send failures during the close are reported under code 4002 with the
                            // original message.
                            throw new ArchiveException(4002, ex.A());
                        }
                    }

                    // Use the close timeout while waiting for the server's close reply.
                    int previousTimeout = fw();
                    // The close timeout applies only when no timeout is set. Example: fw() returns
                    // 0 and m_nCloseTimeout is 60, so the wait lasts up to 60 seconds; a nonzero
                    // timeout is kept as it is.
                    bool useCloseTimeout = previousTimeout == 0 && m_nCloseTimeout > 0;
                    if (useCloseTimeout) {
                        cL(m_nCloseTimeout);
                        ((ComponentBase) this).r();
                    }
                    try {
                        while (base.IsConnected() && ReadyState == STATE_CLOSING) {
                            fy();
                            H();
                        }
                    } finally {
                        if (useCloseTimeout) {
                            // Restores the caller's timeout even when the wait throws.
                            cL(previousTimeout);
                        }
                    }
                } finally {
                    // The connection always ends as broken, so a second Disconnect returns without
                    // sending another close frame.
                    ReadyState = STATE_BROKEN;
                } 
            }
        }
        
        public void SetFragmentMode(int p_writeDataObjectType) {
            m_writeDataObjectType = p_writeDataObjectType;
        }

        // Write bytes to the socket connection.
        public override void SendBytes(byte[] pBaData, int pnOffset, int pnLength) {
            int packetType;
            WebSocketFrame cPacket;
            int iMaximumPacketSize;
            byte[] baPackage, baPacketCopy;
            
            // Null or empty input sends nothing and leaves the byte count of the previous write
            // unchanged.
            if (pBaData == null || pBaData.Length == 0) {
                return;
            }
            
            if (ReadyState != STATE_CONNECTED) {
                throw new ArchiveException(1117, "Action impossible while not connected.");
            }
            
            lock (((ByteConstants) this).P) {
                // Get the opcode, which indicates what the packet data represents.
                switch (m_writeDataObjectType) {
                    case WRITE_MODE_AUTO:
                        // In auto mode, data that passes this check goes out as text and anything
                        // else as binary.
                        if (WebSocketFrame.IsMaskValid(pBaData, pnOffset, pnLength)) {
                            packetType = OPCODE_TEXT;
                        } else {
                            packetType = OPCODE_BINARY;
                        }
                        break;
                    
                    case WRITE_MODE_TEXT:
                        packetType = OPCODE_TEXT;
                        break;
                    
                    case WRITE_MODE_BINARY:
                        packetType = OPCODE_BINARY;
                        break;
                    
                    default:
                        // Any other mode value is used directly as the frame opcode.
                        packetType = m_writeDataObjectType;
                        break;
                }
                
                // Reset first so GetBytesSent reports only this call.
                m_nBytesWritten = 0;
                // With a timeout set, the whole buffer goes out as one message through SendFrame;
                // with none, frames pass through the pending buffer so a partial write can resume
                // later.
                if (fw() > 0) {
                    // *** Send the data in a single message. ***
                    if (m_bUseCompression) {
                        if (m_Compressor == null) {
                            m_Compressor = new DeflateCodec();
                        }
                        
                        pBaData = m_Compressor.Compress(pBaData, pnOffset, pnLength, false);
                        pBaData = DeflateCodec.NormalizeTrailer(pBaData); // Remove the 0x00 0x00 0xFF 0xFF trailer.

                        if (m_bUseDistinctCompressionContexts) {
                            // Dropping the codec gives the next message a fresh deflate context,
                            // matching the client_no_context_takeover offered in the handshake.
                            m_Compressor = null; // Disregard the old stream state whatsoever.
                        }

                        // After the compression, the entire data buffer is output in one packet.
                        pnOffset = 0;
                        pnLength = pBaData.Length;
                    }

                    // Create a packet and write the entire data buffer in one packet.
                    cPacket = new WebSocketFrame(PROTOCOL_VERSION, packetType, true, pBaData, pnOffset, pnLength, m_maxFrameSize);
                    cPacket.SetRsv1(m_bUseCompression);
                    // Pass the packet to the packet sender.
                    SendFrame(cPacket);

                    // Record the number of bytes that are being sent to the WebSocket server.
                    m_nBytesWritten = pnLength;
                } else { // *** Otherwise, queue the data frame by frame. ***

                    // Send off anything that is still pending first.
                    QueueAndWrite(null, 0, 0);

                    // Let the looping continue while we have at least one byte of data left to write.
                    do {
                        // Each pass takes at most one frame. Example: 300000 bytes with the 131072
                        // default gives fragments of 131072, 131072 and 37856.
                        iMaximumPacketSize = Math.Min(pnLength, m_maxFrameSize);

                        // Do not write past the end of the current message.
                        if (m_nMaxPacketSize > 0) {
                            // Room left in the current message, so a fragment never crosses the
                            // MessageLength boundary. Example: MessageLength 1000 with 800 already
                            // written leaves 200.
                            int padSize = m_nMaxPacketSize - m_nMessageBytesWritten;

                            if (padSize < iMaximumPacketSize) {
                                iMaximumPacketSize = padSize;
                            }
                        }

                        // Bytes already sent of the current message; zero marks its first frame.
                        int queued = m_nMaxPacketSize > 0 ? m_nMessageBytesWritten : m_nBytesWritten;
                        cPacket = null;

                        if (m_bUseCompression) {
                            if (m_Compressor == null) {
                                m_Compressor = new DeflateCodec();
                            }
                            
                            // Each fragment is compressed on its own; only the first fragment of a
                            // message carries RSV1.
                            baPackage = m_Compressor.Compress(pBaData, m_nBytesWritten + pnOffset, iMaximumPacketSize, false);
                            baPackage = DeflateCodec.NormalizeTrailer(baPackage); // Remove the 0x00 0x00 0xFF 0xFF trailer.

                            if (m_bUseDistinctCompressionContexts) {
                                m_Compressor = null; // Disregard the old stream state whatsoever.
                            }

                            cPacket = new WebSocketFrame(
                                    PROTOCOL_VERSION,
                                    queued > 0 ? OPCODE_CONTINUATION : packetType, // Use continuation frames after the first fragment.
                                    true,
                                    baPackage, 
                                    0,
                                    baPackage.Length,
                                    -1
                            );
                            cPacket.SetRsv1(queued == 0);
                        } else {
                            // Create a packet for the chunk that we are writing.
                            cPacket = new WebSocketFrame(
                                PROTOCOL_VERSION,
                                queued > 0 ? OPCODE_CONTINUATION : packetType, // Use continuation frames after the first fragment.
                                true,
                                pBaData,
                                m_nBytesWritten + pnOffset, // Start after the previously written data.
                                iMaximumPacketSize, // The number of bytes to send off.
                                -1
                            );
                        }

                        // Counts input bytes; pnOffset plus this count is where the next fragment
                        // starts.
                        m_nBytesWritten += iMaximumPacketSize; // Update the index pointers.
                        pnLength -= iMaximumPacketSize;
                        // Mark the frame as final only when the message length has been reached.
                        if (m_nMaxPacketSize > 0) {
                            // With a MessageLength set, fragments stay non-final until the running
                            // total reaches it.
                            cPacket.SetFinalFlag(false);
                            m_nMessageBytesWritten += iMaximumPacketSize;

                            if (m_nMessageBytesWritten >= m_nMaxPacketSize) {
                                // The modulo carries any overshoot into the next message; since
                                // fragments are capped at the remaining room, this normally resets
                                // the count to zero.
                                m_nMessageBytesWritten %= m_nMaxPacketSize;

                                cPacket.SetFinalFlag(true); // Specify that the message has reached its length.
                            }
                        } else {
                            cPacket.SetFinalFlag(pnLength == 0);
                        }

                        // Queue the packet for writing.
                        baPacketCopy = cPacket.ToWireBytes(); 
                        QueueAndWrite(baPacketCopy, 0, baPacketCopy.Length);
                    } while (pnLength > 0);
                    // Send off all pending data.
                    FlushPending();
                }
            }
        }
        
        // Sets the Sec-WebSocket-Protocol request-header field in the WebSocket handshake.
        public void SetSubprotocol(string protocol) {
            m_protocol = protocol;
        }
        
        // Returns the number of bytes written by the last write.
        public override int GetBytesSent() {
            int nWritten = m_nBytesWritten;
            return nWritten;
        }
        
        // Opens the connection to the server with the already-defined URL.
        public override void ConnectToUrl() {
            // Open the connection to the current URL.
            ConnectTo(mm());
        }
        
        // Open a connection to a new address.
        public void ConnectTo(string hostname) {
            // Log the connection attempt.
            Os("Connecting to: " + hostname, "Info");
            
            // Update the URL.
            pq(hostname);
            
            // Open the connection.
            RunConnection(true);
        }
        
        // Runs the closing handshake.
        public override void Disconnect() {
            RunConnection(false);
        }
        
        // Writes a Unicode string as a text message.
        public override void SendText(string pSzString) {
            byte[] pBaData;
            int iPacketLength;
            WebSocketFrame cPacket;

            // An empty or null string sends nothing and keeps the previous byte count.
            if (IsEmpty(pSzString)) {
                return;
            }
            
            if (ReadyState != STATE_CONNECTED) {
                throw new ArchiveException(1117, "Action impossible while not connected.");
            }

            // Reset the amount of bytes written to zero for this request.
            m_nBytesWritten = 0;

            // Get the array of bytes from the string.
            pBaData = StringHelper.wC(pSzString);
            // The length is taken before compression, so GetBytesSent reports the uncompressed
            // size here.
            iPacketLength = pBaData.Length;

            // If we are using compression, compress the data before sending it off.
            if (m_bUseCompression) {
                if (m_Compressor == null) {
                    m_Compressor = new DeflateCodec();
                }
                
                pBaData = m_Compressor.Compress(pBaData, 0, pBaData.Length, false);
                pBaData = DeflateCodec.NormalizeTrailer(pBaData); // Remove the 0x00 0x00 0xFF 0xFF trailer.

                if (m_bUseDistinctCompressionContexts) {
                    m_Compressor = null; // Disregard the old stream state whatsoever.
                }
            }
            
            // Write the whole string in one message.
            cPacket = new WebSocketFrame(
                    PROTOCOL_VERSION,
                    OPCODE_TEXT, // Send off the packet as text, not binary.
                    true,
                    pBaData, 
                    0, 
                    pBaData.Length,
                    m_maxFrameSize
            );
            // RSV1 marks the frame as compressed only when the server agreed to the extension.
            cPacket.SetRsv1(m_bUseCompression);

            SendFrame(cPacket);

            // Record the number of bytes that are being sent to the WebSocket server.
            m_nBytesWritten = iPacketLength;
        }
        
        // Writes bytes to the driver.
        public override void SendBinary(byte[] pBaData) {
            SendBytes(pBaData, 0, pBaData.Length);
        }

        // Assigns a writer that receives a copy of every incoming data payload.
        public override void SetMessageSink(StreamWrapper pBufferWriter) {
            m_oBufferWriter = pBufferWriter;
        }
        
        public override void ResetAll() {
            // Alert the parent class...
            base.ResetAll();
            
            // Then do the actual resetting...
            Init();
        }

        protected internal override string ProcessSetting(ConfigEntry pParameters) {	
            // StatusLine
            if (pParameters.KeyIs("StatusLine")) {
                if (pParameters.IsBareKey()) return ms();
            } else if (pParameters.KeyIs("TransferredData")) {
                if (pParameters.IsBareKey()) return StringHelper.rf(Np());
            } else if (pParameters.KeyIs("MaxFrameSize")) {
                if (pParameters.IsBareKey()) return "" + m_maxFrameSize;
                // The value sets both the outgoing frame size and the read buffer size in
                // SendFromStream.
                m_maxFrameSize = pParameters.GetInt();
            } else if (pParameters.KeyIs("DisconnectStatusCode")) {
                // The status code sent with the close handshake.
                if (pParameters.IsBareKey()) return "" + m_nDisconnectStatusCode;
                m_nDisconnectStatusCode = pParameters.GetInt();
            } else if (pParameters.KeyIs("DisconnectStatusDescription")) {
                // The reason sent with the close handshake.
                if (pParameters.IsBareKey()) return m_sDisconnectStatusDescription;
                m_sDisconnectStatusDescription = pParameters.GetValue();
            } else if (pParameters.KeyIs("BufferMessage")) {
                // Whether or not incomplete messages are held back until they are complete.
                if (pParameters.IsBareKey()) return string.Concat(m_bBufferMessage);
                m_bBufferMessage = pParameters.GetBoolean();
            } else if (pParameters.KeyIs("URL")) {
                if (pParameters.IsBareKey()) return mm() == null ? "" : mm();
            // Websocket-specific settings below...
            } else if (pParameters.KeyIs("DisconnectTimeout")) {
                // A timeout for us to wait on the close response (disconnect timeout). Default is 60 seconds.
                if (pParameters.IsBareKey()) return "" + m_nCloseTimeout;
                m_nCloseTimeout = pParameters.GetInt();
            } else if (pParameters.KeyIs("MessageLength")) {
                // The length after which an outgoing message is completed. Zero or less means no limit. Default is zero.
                if (pParameters.IsBareKey()) return "" + m_nMaxPacketSize;
                m_nMaxPacketSize = pParameters.GetInt();
                // Changing the length restarts the count, so the next write begins a new message.
                m_nMessageBytesWritten = 0;
            } else if (pParameters.KeyIs("MaxLineLength")) {
                // The largest piece of incoming data returned without finding the delimiter.
                if (pParameters.IsBareKey()) return "" + m_DelimitedReader.ChunkSize;
                m_DelimitedReader.ChunkSize = pParameters.GetInt();
            } else {
                return base.ProcessSetting(pParameters);
            }
            
            return "";
        }
        
        protected internal override void PrepareRequest() {
            base.PrepareRequest();
        }
        
        // Add in the HTTP request-header fields for opening a WebSocket.
        protected internal override void WriteHandshakeHeaders(TextBuilder2 pURL) {
            pURL.byu("Upgrade: websocket").byu("\r\n");
            
            if (UseKeepAlive) {
                pURL.byu("Connection: Upgrade,Keep-Alive").byu("\r\n");
            } else {
                pURL.byu("Connection: Upgrade").byu("\r\n");
            }

            // Record the challenge key and send it off to the server. (RFC 6455 Section 1.3).
            // A random byte array is encoded in Base64 and sent to the WebSocket server.
            m_sWebsocketKey = StringHelper.rr(ArrayUtil.bp(16));
            pURL.byu("Sec-WebSocket-Key: " + m_sWebsocketKey).byu("\r\n");
            
            pURL.byu("Sec-WebSocket-Version: " + PROTOCOL_VERSION).byu("\r\n");

            // Add the protocol only if one is specified.
            if (!IsEmpty(m_protocol)) {
                pURL.byu("Sec-WebSocket-Protocol: " + m_protocol).byu("\r\n");
            }
            
            // When no origin is set, the literal text null is sent.
            pURL.byu("Origin: " + (IsEmpty(m_origin) ? "null" : m_origin)).byu("\r\n");

            if (m_nUseCompression != 0)
            {
                // Both directions start with per-message contexts to match the no_context_takeover
                // parameters offered; ValidateHandshake may change the inbound one.
                m_bUseDistinctCompressionContexts = true;
                m_bUseDistinctDecompressionContexts = true;
                pURL.byu("Sec-WebSocket-Extensions: permessage-deflate; server_no_context_takeover; client_no_context_takeover").byu("\r\n");
            }
        }
        
        // Intercept reads for websockets.
        public override void OnDataReceived(byte[] pBaData, bool pb) {
            int nRead;
            byte[] baResponse, baValue;

            try {
                switch (ReadyState) {
                    case STATE_CONNECTED:
                    case STATE_CLOSING:
                        m_DefragBuffer.Append(pBaData);
                        nRead = 0;

                        do {
                            // Parse from the data accumulated so far and remove the bytes that were used.
                            nRead = m_EventBuffer.ParseBytes(m_DefragBuffer.ToArray(), 0);
                            m_DefragBuffer.RemoveRange(0, nRead);
                            // Stop when neither a whole message nor a whole frame payload is
                            // ready; the bytes stay buffered until more data arrives.
                            if (!(m_EventBuffer.IsParsed() || m_EventBuffer.HasFullPayload())) {
                                break;
                            }

                            // Hold back incomplete messages when buffering is requested.
                            if (!(!m_EventBuffer.IsParsed() && m_bBufferMessage)) {
                                switch (m_EventBuffer.GetOpcode()) {
                                    // Received a PONG in response to our ping.
                                    case OPCODE_PONG:
                                        m_lastPongPayload = m_EventBuffer.GetAllPayload();
                                        OnControlFrame(m_lastPongPayload, true);
                                        break;
                                    
                                    // The server is pinging us; respond immediately with a PONG carrying the same data.
                                    case OPCODE_PING:
                                        baResponse = m_EventBuffer.GetAllPayload();
                                        OnControlFrame(baResponse, false);
                                        // The pong echoes the ping's payload, as RFC 6455
                                        // requires.
                                        SendFrame(new WebSocketFrame(PROTOCOL_VERSION, OPCODE_PONG, true, baResponse, 0, baResponse.Length, -1));
                                        break;
                                    
                                    // The close handshake.
                                    case OPCODE_CLOSE:
                                        // In the closing state this close frame answers the one we
                                        // sent, so no reply is sent.
                                        if (ReadyState == STATE_CLOSING) {
                                            // We sent a close packet first, and this is the reply.
                                            OnClosed(m_nCloseStatusCode, m_sCloseReason);
                                            ReadyState = STATE_BROKEN;
                                            yZ(false, false);
                                        } else {
                                            // The server started the close; read its status and reason and reply.
                                            ReadyState = STATE_CLOSING;
                                            m_nCloseStatusCode = 1000;
                                            m_sCloseReason = WebSocketFrame.CloseStatusText(m_nCloseStatusCode);
                                            
                                            baValue = m_EventBuffer.GetAllPayload();
                                            if (baValue != null && baValue.Length > 0) {
                                                // The first two payload bytes are the big-endian
                                                // status code and the rest is the reason; an empty
                                                // payload keeps 1000.
                                                m_nCloseStatusCode = (int) WebSocketFrame.ReadBigEndian(baValue, 0, 2);
                                                m_sCloseReason = StringHelper.yP(baValue, 2, baValue.Length - 2);
                                                // Use the standard message when no reason was given.
                                                if (IsEmpty(m_sCloseReason)) {
                                                    m_sCloseReason = WebSocketFrame.CloseStatusText(m_nCloseStatusCode);
                                                }
                                            }

                                            // A failure sending the reply is ignored; the listener
                                            // is still told and the state still ends as broken.
                                            try {
                                                try {
                                                    SendFrame(WebSocketFrame.CreateCloseFrame(PROTOCOL_VERSION, 1000, WebSocketFrame.CloseStatusText(1000), true));
                                                } catch (Exception) {
                                                    // Ignore.
                                                }
                                            } finally {
                                                OnClosed(m_nCloseStatusCode, m_sCloseReason);
                                                ReadyState = STATE_BROKEN;
                                                yZ(false, false);
                                            }
                                        }
                                        break;
                                    
                                    // A data frame.
                                    default:
                                        baValue = null;
                                        
                                        // Get the whole message when complete, otherwise the fragment.
                                        if (m_EventBuffer.IsParsed()) {
                                            baValue = m_EventBuffer.GetAllPayload();
                                        } else {
                                            baValue = m_EventBuffer.GetPayloadChain();
                                        }
                                        
                                        if (m_bUseCompression && m_EventBuffer.GetRsv1()) {
                                            // Collect compressed fragments until the message is complete.
                                            if (!m_EventBuffer.IsParsed()) {
                                                if (m_baUncompressedReadStream == null) {
                                                    m_baUncompressedReadStream = new ByteBuffer();
                                                }
                                                m_baUncompressedReadStream.AppendRange(baValue, 0, baValue.Length);
                                                break;
                                            }

                                            if (m_baUncompressedReadStream != null) {
                                                m_baUncompressedReadStream.AppendRange(baValue, 0, baValue.Length);
                                                baValue = m_baUncompressedReadStream.ToArray();
                                                m_baUncompressedReadStream.ResetCapacity();
                                            }
                                            
                                            if (m_Decompressor == null) {
                                                m_Decompressor = new MessageInflater();
                                            }
                                            // The sender stripped the trailer, so it is put back
                                            // before inflating.
                                            baValue = DeflateCodec.AppendTrailer(baValue); // Add back the 0x00 0x00 0xFF 0xFF trailer.
                                            baValue = m_Decompressor.C(baValue, 0, baValue.Length);
                                            
                                            if (m_bUseDistinctDecompressionContexts) {
                                                // The inflater is dropped when the server resets its
                                                // context for every message.
                                                m_Decompressor = null;
                                            }
                                        }
                                        
                                        try {
                                            if (m_oBufferWriter != null) {
                                                m_oBufferWriter.Write(baValue);
                                            }
                                        } catch (Exception e) {
                                            // A failing sink write is reported but does not stop
                                            // delivery to the listener.
                                            ct(e);
                                        }
                                    
                                        int iOpCode = m_EventBuffer.GetOpcode();
                                        bool bFinal = m_EventBuffer.IsParsed();
                                        
                                        // Empty non-final fragments are skipped, but an empty
                                        // final frame is still passed on to mark the end of a
                                        // message.
                                        if (baValue.Length > 0 || bFinal) {
                                            if (m_DelimitedReader.HasDelimiter()) {
                                                // Split the data on the delimiter before passing it on.
                                                m_DelimitedReader.Append(baValue);
                                                DrainDelimitedMessages();
                                            } else {
                                                OnMessage(iOpCode, baValue, bFinal, false);
                                            }
                                        }
                                        break;
                                }
                            
                                // Start a new message when the current one is complete.
                                if (m_EventBuffer.IsParsed()) {
                                    m_EventBuffer.Reset();
                                } else {
                                    m_EventBuffer.ClearLastPayload();
                                }
                            }
                        } while (nRead > 0 && m_DefragBuffer.Length() > 0);
                        break;
                    case STATE_UNCONNECTED:
                        // Data may be appearing before the handshake is complete.
                        if (eom == 3) {
                            m_DefragBuffer.Append(pBaData);
                            if (pb) {
                                m_DefragBuffer.Append(ByteConstants.HeaderDelimiter);
                            }
                        } else  { // Otherwise run the base class method.
                            base.OnDataReceived(pBaData, pb);
                        }
                        break;
                        
                    default:
                        base.OnDataReceived(pBaData, pb);
                        break;
                }
            } catch (Exception e) {
                // Every failure goes to ct as an ArchiveException instead of escaping the receive
                // path.
                ct(e is ArchiveException ? ((ArchiveException) e) : new ArchiveException(e));
            }
        }
        
        // Reads the given stream to its end and sends its content as one message.
        public override void SendFromStream(StreamWrapper baOut, bool bFlush) {
            ByteBuffer uaBuffer;
            byte[] cbBuffer, cbPackage;
            int cbBytesRead;
            WebSocketFrame cPacket;
            int packetType;
            int cbPackageLength;
            
            // Check for a working connection first. Disconnected connections cannot be written to.
            if (ReadyState != STATE_CONNECTED) {
                throw new ArchiveException(1117, "Action impossible while not connected.");
            }
            
            try {
                // Streaming needs blocking mode or a timeout, because the loop below reads the
                // stream to its end.
                if (!(Diagnostics2.bDO() || fw() != 0)) {
                    throw new ArchiveException(702, "This operation cannot be performed in a non-blocking manner.");
                }
                // Create the buffer where the data will be read into.
                cbBuffer = new byte[m_maxFrameSize];
                cbBytesRead = -1;
                cPacket = null;
                packetType = OPCODE_BINARY;
                switch (m_writeDataObjectType) {
                    case WRITE_MODE_AUTO:
                    case WRITE_MODE_BINARY:
                        packetType = OPCODE_BINARY;
                        break;
                    case WRITE_MODE_TEXT:
                        packetType = OPCODE_TEXT;
                        break;
                }
                m_nBytesWritten = 0;
                cbPackageLength = 0;
                
                uaBuffer = new ByteBuffer(65536); // Start off the buffer with 64k so that the array is only allocated once for the average message size.
                while ((cbBytesRead = baOut.ReadInto(cbBuffer, 0, cbBuffer.Length)) > 0) {
                    lock (((ByteConstants) this).P) { 
                        if (m_bUseCompression) {
                            // Collect all the data into a single array, and then compress the entire thing into a single packet.
                            uaBuffer.AppendRange(cbBuffer, 0, cbBytesRead);
                        } else { // Otherwise, send the data in fragments now...
                            // Sending runs one read behind: the earlier frame goes out non-final
                            // only when another read proves more data exists, so the last frame
                            // can be marked final.
                            if (cPacket != null) {
                                cPacket.SetFinalFlag(false); // Specify that the packet fragment is not final.
                                SendFrame(cPacket);
                                m_nBytesWritten += cbPackageLength;
                                cPacket = null;
                            }
                            cPacket = new WebSocketFrame(PROTOCOL_VERSION, packetType, true, cbBuffer, 0, cbBytesRead, -1);
                            packetType = OPCODE_CONTINUATION; // Use continuation frames for every frame after the first.
                            cbPackageLength = cbBytesRead;
                        }
                    }
                }

                // With compression, the whole stream is sent as one frame after all reads have
                // finished.
                if (m_bUseCompression) {
                    if (m_Compressor == null) {
                        m_Compressor = new DeflateCodec();
                    }
                    
                    cbPackage = m_Compressor.Compress(uaBuffer.ToArray(), 0, uaBuffer.Length(), false);
                    cbPackage = DeflateCodec.NormalizeTrailer(cbPackage); // Remove the 0x00 0x00 0xFF 0xFF trailer.
                    
                    if (m_bUseDistinctCompressionContexts) {
                        m_Compressor = null; // Disregard the old stream state whatsoever.
                    }
                    uaBuffer.ResetCapacity();
                    
                    if (cbPackage.Length > 0) {
                        cPacket = new WebSocketFrame(
                                    PROTOCOL_VERSION,
                                    packetType,
                                    true, // Specify the packet as final.
                                    cbPackage,
                                    0, cbPackage.Length,
                                    m_maxFrameSize
                            );
                        cPacket.SetRsv1(true);
                        cbPackageLength = cbPackage.Length;
                    }
                }
                
                // Null when the stream was empty, in which case nothing is sent.
                if (cPacket != null) {
                    cPacket.SetFinalFlag(true); // Specify that the last fragment is final.
                    SendFrame(cPacket);
                    m_nBytesWritten += cbPackageLength;
                }
            } catch (IOException ex) {
                throw new ArchiveException(305, "Cannot read from stream: " + ArchiveException.A(ex));
            } finally {
                try {
                    // The source is closed only when requested, and close errors are swallowed.
                    if (bFlush && baOut != null) {
                        baOut.CloseStream();
                    }
                }
                catch (IOException) {}
            }
        }

        public override void OnLog(int errCode, string errDescription, string unknown) {
            if (m_LinkCallback != null) {
                m_LinkCallback.R(errCode, errDescription, unknown);
            }
        }
        
        // Passes every message that the delimited reader can return.
        private void DrainDelimitedMessages() {
            byte[] baOut;
            bool[] fFound = new bool[1];
            
            // Each piece goes to the listener; the flag tells whether the piece ended at the
            // delimiter or was cut at MaxLineLength.
            while ((baOut = m_DelimitedReader.ReadMessage(fFound)) != null) {
                OnMessage(0, baOut, false, fFound[0]);
            }
        }

        // Queues bytes and writes all pending data to the transport.
        private void QueueAndWrite(byte[] pBaData, int pnOffset, int pnLength) {
            byte[] baPending;
            int nSent;
            
            lock (((ByteConstants) this).P) {
                while (m_bConnectionLocked) fy();
            
                try {
                    m_bConnectionLocked = true;

                    if (pBaData != null && pnLength > 0) {
                        // New data is appended behind any unsent bytes, so earlier data always
                        // goes out first.
                        m_UncompressedBuffer.p(StringHelper.yV(pBaData, pnOffset, pnLength));
                    }
                    
                    if (m_UncompressedBuffer.x() > 0) {
                        try {
                            baPending = m_UncompressedBuffer.l();
                            base.SendBytes(baPending, 0, baPending.Length);
                            m_UncompressedBuffer.s();
                        } catch (ArchiveException iPacketErr) {
                            // Code 135 is treated as a partial write: sent bytes are dropped, the
                            // rest stays queued, a resume is flagged, and the error still
                            // propagates.
                            if (iPacketErr.U() == 135) {
                                // Keep only the part that was not sent and resume later.
                                nSent = base.GetBytesSent();
                                if (nSent > 0) {
                                    m_UncompressedBuffer.pw(nSent);
                                }
                                
                                m_bResumePending = true;
                            }
                            throw;
                        }
                    }
                } finally { // Doing this so that we guarantee this is unlocked.
                    m_bConnectionLocked = false;
                }
            }
        }
        
        private bool ValidateHandshake() {
            FtpCommand cResponse;
            string sToken;
            byte[] baKey;
            
            // Handshake response must have a value for the Upgrade header.
            cResponse = HeaderBlock.FindField(eqq, "Upgrade");
            if (cResponse == null) {
                return false;
            }
            sToken = cResponse.GetText().ToLower(System.Globalization.CultureInfo.InvariantCulture);
            
            if (sToken.IndexOf("websocket", StringComparison.Ordinal) < 0) {
                return false;
            }
            
            // Handshake response must have a value for the Connection header.
            cResponse = HeaderBlock.FindField(eqq, "Connection");
            if (cResponse == null) {
                return false;
            }
            sToken = cResponse.GetText().ToLower(System.Globalization.CultureInfo.InvariantCulture);
            
            if (sToken.IndexOf("upgrade", StringComparison.Ordinal) < 0) {
                return false;
            }
            
            // Handshake response must have the expected value in the Sec-WebSocket-Accept header:
            // the key joined with the RFC 6455 GUID, hashed and encoded in Base64.
            baKey = StringHelper.rZ(m_sWebsocketKey + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11");
            baKey = StringHelper.q(7, baKey);
            
            cResponse = HeaderBlock.FindField(eqq, "Sec-WebSocket-Accept");
            if (cResponse == null) {
                return false;
            }
            sToken = cResponse.GetText().ToLower(System.Globalization.CultureInfo.InvariantCulture);
            
            if (sToken.IndexOf(StringHelper.rr(baKey).ToLower(System.Globalization.CultureInfo.InvariantCulture), StringComparison.Ordinal) < 0) {
                return false;
            }
            
            // Check the websocket protocol response header.
            cResponse = HeaderBlock.FindField(eqq, "Sec-WebSocket-Protocol");
            if (cResponse != null) {
                sToken = cResponse.GetText().ToLower(System.Globalization.CultureInfo.InvariantCulture);
                
                // The server must pick one of the protocols that we asked for.
                if (IsEmpty(m_protocol) || m_protocol.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf(sToken, StringComparison.Ordinal) < 0) {
                    return false;
                }
                
                m_protocol = cResponse.GetText();
            }
            
            // Check the websocket extensions response header if compression is enabled...
            m_bUseCompression = false;
            cResponse = HeaderBlock.FindField(eqq, "Sec-WebSocket-Extensions");
            if (cResponse != null) { 
                sToken = cResponse.GetText().ToLower(System.Globalization.CultureInfo.InvariantCulture);
                
                if (m_nUseCompression != 0 && sToken.Contains("permessage-deflate")) {
                    m_bUseCompression = true;
                    m_bUseDistinctDecompressionContexts = sToken.Contains("server_no_context_takeover");
                    m_bUseDistinctCompressionContexts = true;
                    
                    OnLog(1, "WebSocket permessage-deflate is enabled.", "WebSocket");
                }
            } 
            
            return true; // All good.
        }
        
        // Writes a frame and its fragments to the transport.
        private void SendFrame(WebSocketFrame pPacket) {
            int i;
            
            if (pPacket == null) {
                return;
            }

            // Send off any pending data first.
            if (m_UncompressedBuffer.x() > 0) {
                ((ComponentBase) this).r();
                while (!SD()) {
                    fy();
                }
                QueueAndWrite(null, 0, 0);
            }
            
            // Wait until no other frame is being sent.
            while (true) {
                lock (((ByteConstants) this).P) {
                    if (!m_bSendInProgress) {
                        m_bSendInProgress = true;
                        break;
                    }
                }
                fy();
            }
                
            try {
                lock (((ByteConstants) this).P) {
                    try {
                        yt(pPacket.ToWireBytes(), 1);
                    } catch (Exception e) {
                        // A write failure drops the connection before the 4001 error is raised.
                        yZ(false, false);
                        string szErrorMessage = "Error sending packet: " + ArchiveException.A(e);
                        throw new ArchiveException(e, 4001, szErrorMessage);
                    }
                }
                
                // Send off all of the fragments.
                for (i = 0; i < pPacket.GetFragmentCount(); i++) {
                    lock (((ByteConstants) this).P) {
                        try {
                            yt(pPacket.GetFragment(i).ToWireBytes(), 1);
                        } catch (Exception e) {
                            yZ(false, false);
                            string szErrorMessage = "Error sending packet: " + ArchiveException.A(e);
                            throw new ArchiveException(e, 4001, szErrorMessage);
                        }
                    }
                }
            } finally {
                // Cleared even on failure so later sends do not wait forever.
                m_bSendInProgress = false;
            }
        }
        
        // Informs the listener that the connection has been established.
        public virtual void OnConnected(int status, string reason) {
            Os("WebSocket Connection Complete", "Info");
            
            if (m_LinkCallback != null) {
                m_LinkCallback.D(status, reason);
            }
        }
        
        // Informs the listener about a status change.
        public override void ReportStatus(string logMessage, int statusCode, string pReason, string componentName) {
            if (m_LinkCallback != null) {
                m_LinkCallback.d(logMessage, statusCode, pReason);
            }
        }
        
        // Passes a received message to the listener.
        protected internal virtual void OnMessage(int packetType, byte[] pBaData, bool bArrayOffset, bool bMultiFrame) {
            if (m_LinkCallback != null) {
                m_LinkCallback.U(packetType, pBaData, bArrayOffset, bMultiFrame);
            }
        }

        protected internal virtual void OnControlFrame(byte[] pBaData, bool bPong) {
            if (m_LinkCallback != null) {
                m_LinkCallback.b(pBaData, bPong);
            }
        }
        
        // Informs the listener that the connection has been closed for some reason.
        public virtual void OnClosed(int status, string reason) {
            ReportStatus("Websocket disconnected.", status, reason, "");
            Os("WebSocket Connection Closed: " + reason, "Info");

            if (m_LinkCallback != null) {
                m_LinkCallback.q(status, reason);
            }
        }

        public override void CloseConnection(int no, string desc) {
            // In the closing state, the recorded code and reason are reported. A loss while open
            // reports 1001, and an already broken link reports nothing, so OnClosed is not
            // repeated.
            if (ReadyState == STATE_CLOSING) {
                OnClosed(m_nCloseStatusCode, m_sCloseReason);
            } else if (ReadyState != STATE_BROKEN) {
                OnClosed(1001, WebSocketFrame.CloseStatusText(1001));
            }
            
            ReadyState = STATE_BROKEN;
        }

        public override void OnError(int status, string logMessage) {
            if (m_LinkCallback != null) {
                m_LinkCallback.p(status, logMessage);
            }
        }

        public override void OnTrace(string message, string pName) {
            if (m_LinkCallback != null) {
                m_LinkCallback.C(message, pName);
            }
        }

        // Writes all pending data and tells the listener to resume when needed.
        public override void FlushPending() {
            // Nothing is flushed before the handshake completes.
            if (ReadyState != STATE_CONNECTED) return;

            lock (((ByteConstants) this).P) {
                if (m_UncompressedBuffer != null && m_UncompressedBuffer.x() > 0) {
                    try {
                        QueueAndWrite(null, 0, 0);
                    } catch (ArchiveException e) {
                        // Here a partial write is not an error: the rest stays queued, and the
                        // listener is not told to resume yet.
                        if (e.U() == 135) {
                            return;
                        }
                        throw;
                    }
                }
            }
            // Resume is signalled only after all pending data has been written.
            if (m_LinkCallback != null && m_bResumePending) {
                m_bResumePending = false;
                m_LinkCallback.c();
            }
        }
        
        public override void OnStringReceived(string p_webSocketKey, bool[] p_remotePorts) {
            if (m_LinkCallback != null) {
                m_LinkCallback.U(p_webSocketKey, p_remotePorts);
            }
        }
        
        public override void OnRequestReceived(string parameterZero, string parameterOne, string parameterTwo, string parameterThree, string statusMessage, bool notification) {
            if (m_LinkCallback != null) {
                m_LinkCallback.Q(parameterZero, parameterOne, parameterTwo, parameterThree, statusMessage, notification);
            }
        }


        // Helpers
        private static bool IsEmpty(string other) {
            // Null and empty are treated alike.
            return (other == null || other.Length <= 0);
        }
    }
}
