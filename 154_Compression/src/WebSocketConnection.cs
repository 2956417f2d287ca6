/*
 * Runs a WebSocket client on top of ClientHost. It writes the upgrade handshake headers and checks
 * the server's 101 reply, and it can negotiate permessage-deflate through DeflateTransform and
 * DeflateDecoder. It then turns outgoing text, byte ranges and streams into frames and parses
 * incoming bytes into frames, answering pings and closes. Connection progress lives in the state
 * field: it moves from 3 to 0 on connect, to 1 after a valid handshake, to 2 while a close is
 * negotiated, and back to 3. Outgoing bytes go either straight through SendFrame or through
 * outputBuffer and PumpOutput, and both paths serialise on the ekt monitor plus the writing and
 * outputWriting flags. Received data goes to the optional message stream and then, whole or split
 * by FragmentAssembler, to the IWebSocketListener.
 */
namespace Compression
{
	#region using

	using System;
	using System.Globalization;
	using System.IO;
	using System.Threading;

	#endregion

	/// <summary>
	/// Every listener callback below checks mWebSocketHandler for null first, so when the
	/// constructor's first argument is not an IWebSocketListener those events are silently skipped.
	/// </summary>
	internal class WebSocketConnection : ClientHost
	{
		#region Fields

		private IWebSocketListener mWebSocketHandler = null;

		// 0 = Connecting, 1 = Normal, 2 = Negotiating Close, 3 = Closed
		protected internal int state = 3;
		/// <summary>
		/// 0 lets SendData choose text or binary per call, 1 forces text, 2 forces binary, and any
		/// other value is used as the opcode as it is; ReadFromStream maps 1 to text and everything
		/// else to binary.
		/// </summary>
		private int packetType = 0;
		private string origin = "";
		private string webSocketProtocol = "";
		/// <summary>
		/// Caps the payload of each frame built by SendData's chunking loop, and also sizes
		/// ReadFromStream's read buffer, so each read there becomes at most one frame.
		/// </summary>
		private int maxFrameSize = 131072; // Max websocket packet size.

		// WebSocket Frame reader and its raw input buffer.
		private WebSocketFrame inputFrame = new WebSocketFrame();
		/// <summary>
		/// Raw socket bytes not yet consumed by inputFrame; ProcessIncoming removes exactly the
		/// count the parser reports, so a partial frame header stays here until more bytes arrive.
		/// </summary>
		private ResultBuffer socketInputBuffer = new ResultBuffer();
		/// <summary>
		/// Payload of the most recent pong; each pong overwrites it, and Init does not clear it.
		/// </summary>
		private byte[] socketPongBytes = ByteDefaults.ekh;
		/// <summary>
		/// Set only by SendFrame while it writes a frame's pieces, so a frame sent from inside ping
		/// handling cannot interleave with one already being written.
		/// </summary>
		private bool writing = false;

		// Final connection close code & explanation.
		private int conCloseCode = 1000;
		/// <summary>
		/// Code and text handed to OnDisconnected; they are filled either from our own close
		/// request in SetConnection or from the payload of a server close frame.
		/// </summary>
		private string conCloseExplanation = WebSocketFrame.i(1000);

		// Websocket close code & explanation.
		private int wsCloseCode = -1;
		/// <summary>
		/// Values set by the caller through DisconnectStatusCode and DisconnectStatusDescription;
		/// -1 and an empty string mean use 1000 and its default text, and both are consumed by one
		/// disconnect.
		/// </summary>
		private string wsCloseExplanation = "";

		// The handshake key.
		private string secKey = "";

		// The stream that receives message data, and whether to wait for whole frames.
		private ByteStream webSocketMessageOutput = null;
		/// <summary>
		/// When true, ProcessIncoming acts only on frames for which inputFrame.y() holds, instead
		/// of passing partial payloads on as they arrive.
		/// </summary>
		private bool bufferMessage = false;

		// The number of bytes sent by the last send call.
		private int lastDataSize = 0;

		// The disconnect timeout, in seconds (or -1 if disabled).
		private int disconnectTimeout = 60;

		// The buffer output, allow multithreaded SendData write calls.
		private TextBuffer outputBuffer = new TextBuffer();
		/// <summary>
		/// Re-entry guard for PumpOutput; it is cleared in a finally block, so a failed send does
		/// not leave it set.
		/// </summary>
		private bool outputWriting = false;

		// The message length and count.
		private int messageLength = 0;
		/// <summary>
		/// When messageLength is positive, the chunking loop in SendData groups bytes into messages
		/// of exactly that size across calls, and messageCount holds how many bytes of the current
		/// message have gone out.
		/// </summary>
		private int messageCount = 0;

		// True if the listener is to be told that writing can continue.
		private bool canWriteNotify = false;

		// True if connection is to be Upgraded+KeepAlive, false otherwise.
		public bool webSocketKeepAlive = false;

		// Requested WebSocket Compression (0 = Disabled, otherwise Enabled).
		private int webSocketCompression = 0;

		// True if the server accepted permessage-deflate.
		private bool compressionActive = false;

		// The decompressor and compressor.
		private DeflateDecoder webSocketDecompressor = null;
		private DeflateTransform webSocketCompressor = null;
		/// <summary>
		/// When a keep flag is false, the compressor or decompressor is dropped after each message,
		/// so the next message starts with a new one.
		/// </summary>
		private bool keepWebSocketCompressor = true;
		private bool keepWebSocketDecompressor = true;

		// The compressed input data.
		private ResultBuffer compressedInput = null;

		// The fragments handler.
		private FragmentAssembler fragments = new FragmentAssembler();

		#endregion

		#region Constructors and Destructors

		/// <summary>
		/// Both arguments go to the base class, and the first is also kept as the listener when it
		/// implements IWebSocketListener.
		/// </summary>
		public WebSocketConnection(object a, object b) : base(a, b)
		{
			if (a is IWebSocketListener) mWebSocketHandler = (IWebSocketListener)a;

			Init();
		}

		#endregion

		#region Methods

		/// <summary>
		/// Restores per-connection defaults. webSocketCompression, the keep flags, canWriteNotify,
		/// fragments, webSocketKeepAlive, socketPongBytes and the listener keep their values across
		/// Init and Reset.
		/// </summary>
		private void Init()
		{
			state = 3;
			packetType = 0;
			origin = "";
			webSocketProtocol = "";
			maxFrameSize = 131072;
			inputFrame.s();
			socketInputBuffer.m();
			writing = false;
			conCloseCode = 1000;
			conCloseExplanation = WebSocketFrame.i(1000);
			wsCloseCode = -1;
			wsCloseExplanation = "";
			secKey = "";
			webSocketMessageOutput = null;
			bufferMessage = false;
			lastDataSize = 0;
			disconnectTimeout = 60;
			messageLength = 0;
			messageCount = 0;
			compressionActive = false;
			webSocketDecompressor = null;
			webSocketCompressor = null;
			compressedInput = null;
			outputBuffer = new TextBuffer();
            jg(1);
            A = eri = "WS";
			erj = "WSS";
            HW(true);
        }

		public override bool CanSend()
		{
            // While the handshake is in progress (state 0) only the base check applies; afterwards
            // sending also requires state 1, so a closing or closed socket reports false.
            return state == 0 ? base.CanSend() : base.CanSend() && state == 1;
		}

		#region Public and Overridden Functions

		/// <summary>
		/// With connect true, this resets the per-connection buffers, reads the server's status
		/// line and settles the state from the handshake result; with false, it runs the close
		/// handshake and always ends in state 3.
		/// </summary>
		public override void SetConnection(bool connect)
		{
			if (connect)
			{
				// Action impossible if already connected
                if (state == 1) throw new PgpException(104, "Already connected. If you want to reconnect, close the current connection first.");

				// Connect
				lastDataSize = 0;
				// Drop any partial frame left over from a previous connection.
				inputFrame.s();
				// Bytes left from an earlier connection must not reach the new frame parser.
				socketInputBuffer.m();
				// State 0 makes ProcessIncoming take its handshake branch while the reply is read.
				state = 0;
				webSocketCompressor = null;
				webSocketDecompressor = null;
				compressedInput = null;
				outputBuffer = new TextBuffer();

                // Set so that the first FlushPendingNotifications after the handshake tells the
                // listener that writing can begin.
                canWriteNotify = true;
                jg(1);
                tq(1);

                // Read the server's handshake packet.
                int e = ResponseParser.m(VP(mn()));
                string ae = Vm(mn());

                // Only status 101 goes on to header checks; any other status ends the attempt at
                // once.
                if (e == 101)
                {
                    if (CheckHandshake())
                    {
                        y(false, pa());
                        NotifyStatus("Websocket connection complete.", 0, "OK", "");

                        // State must be 1 before OnConnected and the replay below, because
                        // ProcessIncoming parses frames only in states 1 and 2, and SendData and
                        // SendText refuse anything else.
                        state = 1;

                        // Notify that the websocket handshake was complete.
                        OnConnected(0, "OK");
                        // Feeds ByteDefaults.ekh through ProcessIncoming now that state is 1, so
                        // bytes stored in socketInputBuffer during state 0 finally go through the
                        // frame parser.
                        ProcessIncoming(ByteDefaults.ekh, false);
                        HU(true);
                        FlushPendingNotifications();
                    }
                    else
                    {
                        // A 101 reply with bad headers is answered with a close frame carrying
                        // 1002, and the connection stays in state 2 until the server's close frame
                        // arrives in ProcessIncoming.
                        e = 1002;
                        ae = WebSocketFrame.i(e);
                        OnError(4003, "Invalid handshake packet.");
                        NotifyStatus("Websocket connection broken.", e, ae, "");
                        SendFrame(WebSocketFrame.i(13, e, ae, true));
                        state = 2;
                    }
                }
                else
                {
                    // A non-101 status never reaches the frame layer; the status code and line are
                    // passed to NotifyStatus as they are.
                    state = 3;

                    NotifyStatus("Websocket connection broken.", e, ae, "");
                }
            }
			else
			{
                // A close that is already under way, or a closed socket, makes a second disconnect
                // a no-op.
                if (state == 3 || state == 2)
                {
                    return;
                }

                // Close connection.
                try
                {
                    // A disconnect requested during the handshake first loops on tI until the
                    // connect path moves state away from 0.
                    while (state == 0) { tI(); }

                    if (state == 1)
                    {
                        state = 2;

                        // Out going connection...
                        // Write close frame data...
                        conCloseCode = wsCloseCode > -1 ? wsCloseCode : 1000;
                        // Example: with wsCloseCode 4000 and no explanation set, the close frame
                        // carries 4000 and WebSocketFrame.i(4000); with wsCloseCode left at -1 it
                        // carries 1000.
                        conCloseExplanation = string.IsNullOrEmpty(wsCloseExplanation) ? WebSocketFrame.i(conCloseCode) : wsCloseExplanation;

                        // Reset close code & explanation...
                        wsCloseCode = -1;
                        // Cleared so that a later disconnect falls back to 1000 unless the caller
                        // sets a code again.
                        wsCloseExplanation = "";

                        // Write a disconnect "close packet" frame.
                        try
                        {
                            SendFrame(WebSocketFrame.i(13, conCloseCode, conCloseExplanation, true));
                        }
                        catch (PgpException e)
                        {
                            // Send failures of the close frame are rethrown under code 4002 with
                            // the original message.
                            throw new PgpException(4002, e.o());
                        }
                    }

                    // Wait for the server's close packet.
                    int timeout = HZ();
                    // SS is switched to disconnectTimeout only when HZ() returns 0 and the timeout
                    // is positive, and the finally block restores the old value; for example, HZ()
                    // 0 and disconnectTimeout 60 give SS(60) for the wait and SS(0) afterwards.
                    bool ch = (timeout == 0 && disconnectTimeout > 0);
                    if (ch)
                    {
                        SS(disconnectTimeout);
                        y();
                    }

                    try
                    {
                        // The loop ends when ProcessIncoming's close handling or OnRemoteClose
                        // moves state off 2, or when base.CanSend() becomes false.
                        while (base.CanSend() && state == 2)
                        {
                            tI();
                            l();
                        }
                    }
                    finally
                    {
                        if (ch)
                        {
                            SS(timeout);
                        }
                    }
                }
                finally
                {
                    // Whatever happened above, including thrown exceptions, the connection ends in
                    // state 3.
                    state = 3;
                }
            }
		}

		/// <summary>
		/// The value is read on every later SendData and ReadFromStream call until changed;
		/// SendText ignores it.
		/// </summary>
		public void SetFrameOpcode(int v)
		{
			packetType = v;
		}

		/// <summary>
		/// Sends bytes a[b..b+c) as one message; the HZ() result chooses between a single frame
		/// through SendFrame and chunked frames queued through outputBuffer.
		/// </summary>
		public override void SendData(byte[] a, int b, int c)
		{
            // A null or empty array returns before the state check, so it is not an error even
            // while disconnected.
            if (a == null || a.Length == 0) return;

			if (state != 1)
			{
				throw new PgpException(1117, "Action impossible while not connected.");
			}

			bool lockTaken = false;
			try
			{
				// PumpOutput and SendFrame take ekt again on this same thread; Monitor is
				// re-entrant, so these nested calls do not block.
				Monitor.Enter(ekt, ref lockTaken);
				int t;

				// Encode a single WebSocket frame...
				switch (packetType)
				{
					// Text or binary, depending on the data...
					case 0:
						// With packetType 0, a true result from WebSocketFrame.X for the range
						// gives opcode 1 (text), otherwise 2 (binary).
						if (WebSocketFrame.X(a, b, c))
							t = 1;
						else
							t = 2;

						break;
					// Text...
					case 1:
						t = 1;
						break;

					// Binary.
					case 2:
						t = 2;

						break;
					default:
						// Values other than 0, 1 and 2 go out as the frame opcode unchanged.
						t = packetType;
						break;
				}

                // In the chunking branch lastDataSize also serves as the running offset into a, so
                // it must start at zero on every call.
                lastDataSize = 0;
				if (HZ() > 0)
				{
					if (compressionActive)
					{
						if (webSocketCompressor == null)
							webSocketCompressor = new DeflateTransform();

						// The whole range is compressed at once, and b and c are then re-pointed
						// at the compressed array.
						a = webSocketCompressor.Compress(a, b, c, false);
						a = DeflateTransform.StripTrailer(a);
						if (!keepWebSocketCompressor)
							webSocketCompressor = null;

						b = 0;
						c = a.Length;
					}

					// maxFrameSize is handed to the frame, and SendFrame writes D() followed by
					// each k(i) for i below c().
					var packet = new WebSocketFrame(13, t, true, a, b, c, maxFrameSize);
					packet.P(compressionActive);

					SendFrame(packet);

					// After compression c is the compressed length, so GetBytesSent reports
					// compressed bytes on this path.
					lastDataSize = c;
				}
				else
				{
					// Sends anything already queued before new frames are added, so earlier bytes
					// stay ahead of them.
					PumpOutput(null, 0, 0);

					// The maximum length of a single Websocket packet.
					do
					{
                        // Example: maxFrameSize 131072, messageLength 0 and c 300000 give chunks
                        // of 131072, 131072 and 37856; only the first uses opcode t, and only the
                        // last is final.
                        int pLength = System.Math.Min(c, maxFrameSize);

                        if (messageLength > 0)
                        {
                            // Example: messageLength 1000, messageCount 0 and c 2500 give chunks
                            // of 1000, 1000 and 500; the first two end their messages, and the 500
                            // leaves messageCount at 500, so the next call continues that message
                            // with opcode 0.
                            int rem = messageLength - messageCount;
                            if (rem < pLength) { pLength = rem; }
                        }

						// Bytes already sent of the current message; zero marks its first frame.
						int queued = messageLength > 0 ? messageCount : lastDataSize;
						WebSocketFrame packet = null;
						if (compressionActive)
						{
							if (webSocketCompressor == null)
							{
								webSocketCompressor = new DeflateTransform();
							}

							// Each chunk is compressed separately from a plus the running offset,
							// and compressedBytes.Length rather than pLength decides the frame's
							// size.
							byte[] compressedBytes = webSocketCompressor.Compress(a, lastDataSize + b, pLength, false);
							compressedBytes = DeflateTransform.StripTrailer(compressedBytes);
							if (!keepWebSocketCompressor)
							{
								webSocketCompressor = null;
							}

							// Only the first frame of a message carries the real opcode; later
							// frames use 0 as continuations.
							packet = new WebSocketFrame(13, queued > 0 ? 0 : t, true, compressedBytes, 0, compressedBytes.Length, -1);
							// P is passed true only for the first frame of a message.
							packet.P(queued == 0);
						}
						else
						{
							packet = new WebSocketFrame(13, queued > 0 ? 0 : t, true, a, lastDataSize + b, pLength, -1);
						}
						// lastDataSize advances by uncompressed bytes even when the frame held
						// compressed data.
						lastDataSize += pLength;
						c -= pLength;

						// Final packet ?
                        if (messageLength > 0)
						{
							// Frames are non-final unless this chunk completes the fixed-length
							// message.
							packet.X(false);
                            messageCount += pLength;

                            if (messageCount >= messageLength)
							{
                                // pLength is capped at the remaining length, so messageCount
                                // reaches messageLength exactly and the modulo returns it to 0 for
                                // the next message.
                                messageCount %= messageLength;
                                packet.X(true);
							}
						}
						else
						{
							// Without a fixed message length, only the chunk that uses up c ends
							// the message.
							packet.X(c == 0);
						}

						byte[] packetData = packet.D();
						// Each encoded frame is queued and sent at once; if the send fails with
						// 135, the unsent bytes stay in outputBuffer for a later flush.
						PumpOutput(packetData, 0, packetData.Length);
					} while (c > 0);

				    // Tries to send any leftover queued bytes and, when canWriteNotify is set,
				    // tells the listener it may write again.
				    FlushPendingNotifications();
				}

			}
			finally
			{
                if (lockTaken)
                {
                    Monitor.Exit(ekt);
                }
			}
		}

		/// <summary>
		/// Sent in the Sec-WebSocket-Protocol header, and replaced by the server's choice once
		/// CheckHandshake accepts it.
		/// </summary>
		public void SetSubProtocol(string v)
		{
			webSocketProtocol = v;
		}

		public override int GetBytesSent()
		{
            // Reports the size recorded by the most recent SendData, SendText or ReadFromStream
            // call; those methods count it differently, as noted where each sets it.
            int ret = lastDataSize;
            return ret;
		}

        public override void ConnectToCurrentUrl()
        {
            // te() is the same value that the URL status key reports.
            ConnectTo(te());
        }

		public void ConnectTo(string uri)
		{
			z("Connecting to: " + uri, "Info");

			// The URL is passed to jV before the handshake starts, so SetConnection connects to
			// it.
			jV(uri);

			SetConnection(true);
		}

		public override void Disconnect()
		{
			// Runs the close handshake described in SetConnection.
			SetConnection(false);
		}

		public override void SendText(string t)
		{
            // Null or empty text is ignored without a state check.
            if (IsEmpty(t)) return;

			if (state != 1)
			{
				throw new PgpException(1117, "Action impossible while not connected.");
			}

			lastDataSize = 0;

			byte[] utf8 = ArrayUtilities.iU(t);
            // This local hides the messageLength field, so SendText never touches the fixed-length
            // message counters.
            int messageLength = utf8.Length;
			if (compressionActive)
			{
				if (webSocketCompressor == null)
				{
					webSocketCompressor = new DeflateTransform();
				}

				// The whole UTF-8 payload is compressed as one message.
				utf8 = webSocketCompressor.Compress(utf8, 0, utf8.Length, false);
				utf8 = DeflateTransform.StripTrailer(utf8);
				if (!keepWebSocketCompressor)
				{
					webSocketCompressor = null;
				}
			}
			// Text frames always use opcode 1, whatever packetType holds.
			var packet = new WebSocketFrame(13, 1, true, utf8, 0, utf8.Length, maxFrameSize);
            packet.P(compressionActive);
            SendFrame(packet);

			// Records the UTF-8 length before compression, unlike SendData's single-frame path.
			lastDataSize = messageLength;
        }

		public override void SendBinary(byte[] a)
		{
			// Goes through SendData, so the opcode still follows packetType.
			SendData(a, 0, a.Length);
		}

		public override void SetMessageHandler(ByteStream output)
		{
			// The stream receives every data payload in ProcessIncoming after decompression and
			// before the listener; exceptions it throws go to SE and do not stop delivery.
			webSocketMessageOutput = output;
		}

        public override void Reset()
		{
            // Init runs after the base reset, so its defaults win.
            base.Reset();
			Init();
		}

		/// <summary>
		/// Each key is a get when a.X() is true and a set otherwise; set branches and read-only
		/// keys (StatusLine, TransferredData, URL) fall through to return an empty string.
		/// </summary>
		protected internal override string GetStatusValue(ConfigReader a)
		{
			if (a.a("StatusLine"))
			{
				if (a.X())
					return mn();
			}
			else if (a.a("TransferredData"))
			{
				if (a.X())
					return ArrayUtilities.iO(md());
			}
			else if (a.a("MaxFrameSize"))
			{
				if (a.X())
					return maxFrameSize.ToString();
				else
					maxFrameSize = a.e();
			}
			else if (a.a("DisconnectStatusCode"))
			{
				if (a.X())
					return wsCloseCode.ToString();
				else
					wsCloseCode = a.e();
			}
			else if (a.a("DisconnectStatusDescription"))
			{
				if (a.X())
					return wsCloseExplanation;
				else
					wsCloseExplanation = a.m();
			}
			else if (a.a("BufferMessage"))
			{
				if (a.X())
					return bufferMessage.ToString();
				else
					bufferMessage = a.a();
			}
			else if (a.a("URL"))
			{
				if (a.X())
					return te() ?? "";
			}
			else if (a.a("DisconnectTimeout"))
			{
				if (a.X())
					return disconnectTimeout.ToString();
				else
					disconnectTimeout = a.e();
			}
			else if (a.a("MessageLength"))
			{
				if (a.X())
					return messageLength.ToString();
                else
                {
                    messageLength = a.e();
                    // Changing the fixed message length starts a new message count.
                    messageCount = 0;
                }

			}
			else if (a.a("MaxLineLength"))
			{
				// MaxLineLength is the chunk limit FragmentAssembler uses when no delimiter is
				// found.
				if (a.X())
					return fragments.maxChunkSize.ToString();
				else
				    fragments.maxChunkSize = a.e();
			}
            else
            {
                // Keys this class does not know go to the base class.
                return base.GetStatusValue(a);
            }
			return "";
		}

        protected internal override void OnStart()
        {
            base.OnStart();
        }

		/// <summary>
		/// Writes the upgrade headers and a new Sec-WebSocket-Key; the key is kept because
		/// CheckHandshake derives the expected accept value from it.
		/// </summary>
		protected internal override void WriteHandshakeHeaders(ModeListBuilder aOut)
		{

			// Add the additional headers for a websocket handshake.
			aOut.qpR("Upgrade: websocket").qpR("\r\n");
			// webSocketKeepAlive only changes the Connection header value.
			if (webSocketKeepAlive)
				aOut.qpR("Connection: Upgrade,Keep-Alive").qpR("\r\n");
			else
				aOut.qpR("Connection: Upgrade").qpR("\r\n");

            // Generate a 16-byte 'nonce'
            string value = ArrayUtilities.Lf(CipherFactory.HP(16));
            secKey = value;

			aOut.qpR("Sec-WebSocket-Key: " + secKey).qpR("\r\n");
			aOut.qpR("Sec-WebSocket-Version: " + 13).qpR("\r\n");
			if (!IsEmpty(webSocketProtocol))
				aOut.qpR("Sec-WebSocket-Protocol: " + webSocketProtocol).qpR("\r\n");
			// An unset origin is sent as the literal string "null".
			aOut.qpR("Origin: " + (IsEmpty(origin) ? "null" : origin)).qpR("\r\n");

			// Add permessage-deflate header if this option is enabled.
			if (webSocketCompression != 0)
			{
				// The keep flags go back to true before each offer; CheckHandshake changes them
				// only if the server accepts the extension.
				keepWebSocketCompressor = true;
				keepWebSocketDecompressor = true;
				aOut.qpR("Sec-WebSocket-Extensions: permessage-deflate; server_no_context_takeover; client_no_context_takeover").qpR("\r\n");
            }

            return;
		}


        /// <summary>
        /// In states 1 and 2 it parses frames out of the buffered bytes; in state 0 it may hold
        /// handshake-time bytes; everything else goes to the base class.
        /// </summary>
        public override void ProcessIncoming(byte[] t, bool cnvFromT2)
        {
            try
            {
                switch (state)
                {
                    // If we're connected...
                    case 1:
                    case 2:

                        // Input...
                        socketInputBuffer.B(t);

                        // Read frames while we have data.
                        int x = 0;
                        do
                        {
                            // c parses from the start of the buffer and returns how many bytes it
                            // used, and exactly that many are removed next.
                            x = inputFrame.c(socketInputBuffer.G(), 0);
                            socketInputBuffer.G(0, x);

                            // Stops when the parser has produced neither of the two results it
                            // checks, leaving the bytes for the next call.
                            if (!(inputFrame.y() || inputFrame.T()))
                                break;

                            // With bufferMessage false, partial payloads are handled as they
                            // arrive; with true, only frames that satisfy y().
                            if (inputFrame.y() || !bufferMessage)
                            {
                                // Read a whole frame, or we're part that way through one...
                                switch (inputFrame.j())
                                {
                                    // Pong...
                                    case 10:
                                        // Refresh the last pong data.
                                        socketPongBytes = inputFrame.Q();
                                        // Pongs update socketPongBytes and go to the listener with
                                        // the pong flag set; pings are reported with it clear and
                                        // answered with a pong echoing their payload.
                                        OnMessage(socketPongBytes, true);
                                        break;

                                    // Ping...
                                    case 9:
                                        // Record the Ping data.
                                        byte[] pingBuf = inputFrame.Q();

                                        // Notify that we received a ping...
                                        OnMessage(pingBuf, false);

                                        // Respond with a pong...
                                        SendFrame(new WebSocketFrame(13, 10, true, pingBuf, 0, pingBuf.Length, -1));

                                        break;

                                    // Close...
                                    case 8:
                                        // In state 2 we sent the first close, so this frame
                                        // completes the handshake and the stored close code is
                                        // reported.
                                        if (state == 2)
                                        {
                                            // And we've finished the negotiated close, so disconnect.
                                            OnDisconnected(conCloseCode, conCloseExplanation);
                                            state = 3;
                                            c(false, false);
                                        }
                                        else
                                        {
                                            // A close started by the server: its code and text
                                            // replace the 1000 defaults, and a 1000 close is sent
                                            // back.
                                            state = 2;

                                            // Defaults...
                                            conCloseCode = 1000;
                                            conCloseExplanation = WebSocketFrame.i(conCloseCode);

                                            // Record the Packet data.
                                            byte[] packetBytes = inputFrame.Q();

                                            // Check packet data...
                                            if (packetBytes != null && packetBytes.Length > 0)
                                            {
                                                // The first two payload bytes form the close code
                                                // and the rest is the explanation; an empty
                                                // explanation is replaced by the code's default
                                                // text.
                                                conCloseCode = (int)WebSocketFrame.T(packetBytes, 0, 2);
                                                conCloseExplanation = ArrayUtilities.G(packetBytes, 2, packetBytes.Length - 2);

                                                if (IsEmpty(conCloseExplanation))
                                                {
                                                    conCloseExplanation = WebSocketFrame.i(conCloseCode);
                                                }
                                            }

                                            // Negotiate a connection shutdown...
                                            try
                                            {
                                                SendFrame(WebSocketFrame.i(13, 1000, WebSocketFrame.i(1000), true));
                                            }
                                            catch (Exception)
                                            {
                                            }
                                            finally
                                            {
                                                // Disconnect handling runs even if the reply fails,
                                                // because send errors are swallowed just above.
                                                OnDisconnected(conCloseCode, conCloseExplanation);
                                                state = 3;
                                                c(false, false);
                                            }
                                        }

                                        break;

                                    // Everything else...
                                    default:
                                        byte[] data = null;

                                        if (inputFrame.y())
                                            data = inputFrame.Q();
                                        else
                                            data = inputFrame.G();

                                        // Partial compressed frames are only collected;
                                        // decompression waits for the frame that satisfies y() and
                                        // runs on all collected bytes at once.
                                        if (compressionActive && inputFrame.u())
                                        {
                                            if (!inputFrame.y())
                                            {
                                                if (compressedInput == null)
                                                    compressedInput = new ResultBuffer();

                                                compressedInput.G(data, 0, data.Length);
                                                break;
                                            }

                                            if (compressedInput != null)
                                            {
                                                compressedInput.G(data, 0, data.Length);
                                                data = compressedInput.G();
                                                compressedInput.m();
                                            }

                                            if (webSocketDecompressor == null)
                                                webSocketDecompressor = new DeflateDecoder();

                                            // The four trailer bytes that the send side removes
                                            // are added back before decompression.
                                            data = DeflateTransform.AppendTrailer(data);
                                            data = webSocketDecompressor.G(data, 0, data.Length);
                                            // Without context takeover, each message starts with a
                                            // new decompressor.
                                            if (!keepWebSocketDecompressor)
                                                webSocketDecompressor = null;
                                        }

                                        try
                                        {
                                            if (webSocketMessageOutput != null)
                                                webSocketMessageOutput.LL(data);
                                        }
                                        catch (Exception ex)
                                        {
                                            SE(ex);
                                        }

                                        // The opcode and final flag are read before inputFrame is
                                        // reset below.
                                        int subProtocolPacketType = inputFrame.j();
                                        bool finalFrame = inputFrame.y();

                                        // Notify that we received a packet...
                                        if (data.Length > 0 || finalFrame)
                                        {
                                            // Split the data on the delimiter if one is set...
                                            if (fragments.HasData())
                                            {
                                                // With a delimiter set, the data is buffered and
                                                // handed out in pieces by WebSocketFragmentation
                                                // instead of frame by frame.
                                                fragments.Append(data);

                                                WebSocketFragmentation();
                                            }
                                            else
                                            {
                                                // No delimiter, so just notify that we got something...
                                                OnMessageFragment(subProtocolPacketType, data, finalFrame, false);
                                            }
                                        }

                                        break;
                                }

                                // Done an entire frame, so reset input...
                                if (inputFrame.y())
                                {
                                    // A whole frame resets the parser; a partial one prepares it
                                    // to continue with the next bytes of the same frame.
                                    inputFrame.s();
                                }
                                else
                                {
                                    // Only read a partial frame, so get ready for the continuation...
                                    inputFrame.P();
                                }
                            }
                        } while (x > 0 && socketInputBuffer.h() > 0);
                        break;
                    case 0:
                        // When base.E is 3 during the handshake, raw bytes are held in
                        // socketInputBuffer (plus ByteDefaults.p when cnvFromT2 is set) for the
                        // replay in SetConnection.
                        if (base.E == 3)
                        {
                            socketInputBuffer.B(t);
                            if (cnvFromT2)
                                socketInputBuffer.B(ByteDefaults.p);
                        }
                        else
                        {
                            base.ProcessIncoming(t, cnvFromT2);
                        }
                        break;
                    default:
                        base.ProcessIncoming(t, cnvFromT2);
                        break;

                }
            }
            catch (Exception e)
            {
                // Errors are not thrown to the socket caller; they go to SE, wrapped in
                // PgpException if needed.
                SE(e is PgpException ? (PgpException)e : new PgpException(e));
            }
        }

        /// <summary>
        /// Reads the stream to its end and sends it as one message: uncompressed reads become one
        /// frame each, while compressed input is collected and sent as a single frame.
        /// </summary>
        public override void ReadFromStream(ByteStream output, bool compress)
		{
			// Action impossible if not connected
			if (state != 1)
			{
				throw new PgpException(1117, "Action impossible while not connected.");
			}

			try
			{
				try
				{
					// The operation is refused when HZ() is 0 unless ProcessSettings.qKn() allows
					// it.
					if (!ProcessSettings.qKn() && HZ() == 0)
					{
						throw new PgpException(702, "This operation cannot be performed in a non-blocking manner.");
					}

					// Start sending the next data...
					byte[] buffer = new byte[maxFrameSize];
					int readCount = -1;
					WebSocketFrame packet = null;
					int rOpCode = 2;
					// 0 and 2 give binary, 1 gives text; any other packetType keeps the initial
					// binary opcode.
					switch (packetType)
					{
						// Text...
						case 0:
						case 2:
							rOpCode = 2;
							break;
						case 1:
							rOpCode = packetType;
							break;
					}

	                lastDataSize = 0;
	                int dataCount = 0;

	                ResultBuffer compressedData = new ResultBuffer(65536);
					// The loop ends as soon as Cq returns zero or less.
					while ((readCount = output.Cq(buffer, 0, buffer.Length)) > 0)
					{
						bool lockTaken = false;
						try
						{
							Monitor.Enter(ekt, ref lockTaken);

							if (compressionActive)
							{
	                            compressedData.G(buffer, 0, readCount);
							}
							else
							{
								// Frames are sent one read behind, so the last frame is still held
								// after the loop and can be marked final there.
								if (packet != null)
								{
									packet.X(false);
									SendFrame(packet);

									lastDataSize += dataCount;
									packet = null;
								}

								// The frame copies the bytes it is given, so the next read
								// cannot write over it.
								packet = new WebSocketFrame(13, rOpCode, true, buffer, 0, readCount, -1);
								// Every frame after the first is a continuation.
								rOpCode = 0;
								dataCount = readCount;
							}
						}
						finally
						{
	                        if (lockTaken)
	                        {
	                            Monitor.Exit(ekt);
	                        }
						}
					}

					// Process any data if we're compressing...
					if (compressionActive)
					{
						// The data collected from all reads is compressed in one call, so the
						// whole message goes out as one compressed frame.
						if (webSocketCompressor == null)
						{
							webSocketCompressor = new DeflateTransform();
						}

						byte[] compressedBytes = webSocketCompressor.Compress(compressedData.G(), 0, compressedData.h(), false);
						compressedBytes = DeflateTransform.StripTrailer(compressedBytes);
						if (!keepWebSocketCompressor)
						{
							webSocketCompressor = null;
						}
						compressedData.m();

						// Empty output, for example from an empty stream, produces no frame.
						if (compressedBytes.Length > 0)
						{
							packet = new WebSocketFrame(13, rOpCode, true, compressedBytes, 0, compressedBytes.Length, maxFrameSize);
							packet.P(true);
							dataCount = compressedBytes.Length;
						}
					}

					// With no frame pending, nothing is sent, and lastDataSize stays 0.
					if (packet != null)
					{
						packet.X(true);
						SendFrame(packet);

	                    lastDataSize += dataCount;
					}
				}
				catch (IOException ex)
				{
					throw new PgpException(305, "Cannot read from stream: " + PgpException.o(ex));
				}
            }
            finally
            {
                try
                {
                    // The compress argument only decides whether the source stream is closed
                    // afterwards; close errors are ignored.
                    if (compress && output != null)
                    {
                        output.Close();
                    }
                }
                catch (IOException)
                {
                }
            }
        }

        public override void OnLog(int kind, string msg, string origin)
        {
            if (mWebSocketHandler != null)
                mWebSocketHandler.I(kind, msg, origin);
        }

		/// <summary>
		/// Takes every piece FragmentAssembler can release, with opcode 0 and final false; the flag
		/// passed on is true only for a piece that ended at a delimiter. Example: with a delimiter
		/// present 10 bytes in, the first piece is those 10 bytes with the flag true; with no
		/// delimiter in the next 2048 bytes, a 2048-byte piece comes with the flag false.
		/// </summary>
		private void WebSocketFragmentation()
        {
            bool[] first = new bool[1];

            first[0] = true;
			while (true)
			{
                byte[] data = fragments.TryExtract(first);
                if (data == null)
                    break;

                OnMessageFragment(0, data, false, first[0]);
            }

                return;
		}

		// Attempts to send any frames lurking in the output buffer.
		private void PumpOutput(byte[] buffer, int offset, int length)
		{
			bool lockTaken = false;

			try
			{
				Monitor.Enter(ekt, ref lockTaken);
				// Waits on tI while another write through this method is active.
				while (outputWriting)
				{
					tI();
				}
				try
				{
					outputWriting = true;

					if (buffer != null && length > 0)
					{
						// The caller's range is copied, so the caller may reuse its array.
						outputBuffer.T(ArrayUtilities.Q(buffer, offset, length));
					}

					if (outputBuffer.a() > 0)
					{
						try
						{
							byte[] data = outputBuffer.w();
							base.SendData(data, 0, data.Length);
							// D() runs only after base.SendData returns normally, so a failed send
							// leaves the data in outputBuffer.
							outputBuffer.D();
						}
						catch (PgpException e)
						{
							// On error 135, a positive base.GetBytesSent() count goes to
							// outputBuffer.gf and canWriteNotify is set before the error is
							// rethrown.
							if (e.y() == 135)
							{
								int slen = base.GetBytesSent();
								if (slen > 0)
								{
									outputBuffer.gf(slen);
								}
                                canWriteNotify = true;
                            }

							throw;
						}
					}
				}
				finally
				{
					outputWriting = false;
				}
			}
			finally
			{
                if (lockTaken)
                {
                    Monitor.Exit(ekt);
                }
			}
		}

        /// <summary>
        /// Sends queued output only in state 1; error 135 returns early without telling the
        /// listener, and any other error is rethrown.
        /// </summary>
        public override void FlushPendingNotifications()
        {
            if (state != 1)
            {
                return;
            }

            bool lockTaken = false;
            try
            {
                Monitor.Enter(ekt, ref lockTaken);
                if (outputBuffer != null && outputBuffer.a() > 0)
                {
                    try
                    {
                        PumpOutput(null, 0, 0);
                    }
                    catch (PgpException e)
                    {
                        if (e.y() == 135) return;

                        throw;
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(ekt);
                }
            }

            // The flag is cleared before the call, so each earlier 135 or connect leads to one
            // notification.
            if (mWebSocketHandler != null && canWriteNotify)
            {
                canWriteNotify = false;
                mWebSocketHandler.w();
            }
         }

		public override void OnStatusFlags(string a, bool[] b)
		{
			if (mWebSocketHandler != null)
				mWebSocketHandler.m(a, b);
		}

		public override void OnRequestInfo(string a, string b, string c, string d, string e, bool f)
		{
			if (mWebSocketHandler != null)
				mWebSocketHandler.B(a, b, c, d, e, f);
		}

		/// <summary>
		/// Checks Upgrade, Connection, Sec-WebSocket-Accept, the subprotocol and extensions; any
		/// failed check returns false and SetConnection then sends a 1002 close.
		/// </summary>
		private bool CheckHandshake()
		{
			// Check the upgrade header is present and websocket is the protocol.
		    ArmorHeader cw = HeaderUtil.T(L, "Upgrade");
            if (cw == null) return false;

            string v = cw.e().ToLower(CultureInfo.InvariantCulture);
            // Matching is a lower-case substring test, so values such as "keep-alive, Upgrade"
            // pass.
            if (v.IndexOf("websocket", StringComparison.Ordinal) < 0) return false;

            cw = HeaderUtil.T(L, "Connection");
            if (cw == null) return false;

            v = cw.e().ToLower(CultureInfo.InvariantCulture);
            if (v.IndexOf("upgrade", StringComparison.Ordinal) < 0) return false;

            // The expected accept value comes from secKey plus the fixed GUID, passed through
            // ArrayUtilities.f(7, ...) and then Lf; it is compared as a case-insensitive substring
            // of the header.
            byte[] key = ArrayUtilities.iX(secKey + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11");
            key = ArrayUtilities.f(7, key);

            // Verify that the key is the correct accept.
			cw =  HeaderUtil.T(L, "Sec-WebSocket-Accept");
		    if (cw == null) return false;

            v = cw.e().ToLower(CultureInfo.InvariantCulture);

			if (v.IndexOf(ArrayUtilities.Lf(key).ToLower(CultureInfo.InvariantCulture), StringComparison.Ordinal) < 0)
				return false;

            // If Sec-WebSocket-Protocol is set, ensure that we have requested the same protocol
            cw =  HeaderUtil.T(L, "Sec-WebSocket-Protocol");
		    if (cw != null)
		    {
		        v = cw.e().ToLower(CultureInfo.InvariantCulture);
		        // The server's protocol must appear inside what we requested: requesting "chat,
		        // superchat" accepts "chat", but any protocol fails when none was requested.
		        if (IsEmpty(webSocketProtocol) || webSocketProtocol.ToLower(CultureInfo.InvariantCulture).IndexOf(v, StringComparison.Ordinal) < 0)
		            return false;

                // The server's original spelling replaces the requested list.
                webSocketProtocol =  cw.e();
			}

			// Check if the extensions header is present.
            compressionActive = false;
		    // compressionActive was reset just above, so a reply without this header sends and
		    // receives uncompressed.
		    cw  =  HeaderUtil.T(L, "Sec-WebSocket-Extensions");
		    if (cw != null)
		    {
		        v = cw.e().ToLower(CultureInfo.InvariantCulture);
		        if (webSocketCompression != 0 && v.Contains("permessage-deflate"))
		        {
		            compressionActive = true;
		            keepWebSocketDecompressor = v.Contains("server_no_context_takeover");
		            // When the reply includes client_no_context_takeover, keepWebSocketCompressor
		            // becomes false and each send path drops its compressor after every message.
		            keepWebSocketCompressor = !v.Contains("client_no_context_takeover");
		            OnLog(1, "WebSocket permessage-deflate is enabled.", "WebSocket");
		        }
		    }

		    return true;
		}

		// Marshals a full websocket frame out to the wire.
		private void SendFrame(WebSocketFrame packet)
		{
		    // Queued output is sent before this frame so that bytes stay in order.
		    if (packet == null)
		        return;

            // Send any data still waiting in the output buffer first.
			if (outputBuffer.a() > 0)
			{
			    // Calls y, then loops on tI until tt() returns true, before pumping the queue.
			    y();
				while (!tt())
				{
					tI();
				}
				PumpOutput(null, 0, 0);
			}

			// Wait until we can write the data (prevents recursive data
			// writes such as may occur from handling pings).
			while (true)
			{
				bool lockTaken = false;
				try
				{
					Monitor.Enter(ekt, ref lockTaken);
					// The check and set happen under ekt, so only one caller at a time can see
					// writing false and claim it.
					if (!this.writing)
					{
						writing = true;
						break;
					}
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(ekt);
					}
				}
				tI();
			}

            try
            {
                // Send the header...
				bool headerLockTaken = false;
				try
				{
					Monitor.Enter(ekt, ref headerLockTaken);
					try
					{
					    // A write failure calls c(false, false) and is rethrown as 4001; the
					    // fragments loop below does the same.
					    bd(packet.D(), 1);
					}
					catch (Exception s)
					{
	                    c(false, false);
						string xss = "Error sending packet: " + PgpException.o(s);
						throw new PgpException(s, 4001, xss);
					}
				}
				finally
				{
					if (headerLockTaken)
					{
						Monitor.Exit(ekt);
					}
				}

				// Write any fragments...
                for (int i = 0; i < packet.c(); i++) 
                {
					bool fragmentLockTaken = false;
					try
					{
						Monitor.Enter(ekt, ref fragmentLockTaken);
	                    try
	                    {
	                        bd(packet.k(i).D(), 1);
	                    }
	                    catch (Exception s2)
	                    {
	                        c(false, false);
	                        string xss = "Error sending packet: " + PgpException.o(s2);
	                        throw new PgpException(s2, 4001, xss);
	                    }
					}
					finally
					{
						if (fragmentLockTaken)
						{
							Monitor.Exit(ekt);
						}
					}
                }
            }
            finally
            {
				// Released in finally so that a failed write does not block later frames.
				this.writing = false;
            }
        }

		// Triggers the OnConnectionComplete event.
		public virtual void OnConnected(int code, string reason)
		{
            z("WebSocket Connection Complete", "Info");

            if (mWebSocketHandler != null)
                mWebSocketHandler.i(code, reason);
		}

		// Forwards a status message to the listener.
		public override void NotifyStatus(string debugmsg, int code, string reason, string extendedError)
		{
            if (mWebSocketHandler != null)
                mWebSocketHandler.e(debugmsg, code, reason);
		}

		// Forwards received message data to the listener.
		protected internal virtual void OnMessageFragment(int packetType, byte[] packet, bool final, bool firstFrame)
		{
            if (mWebSocketHandler != null)
                mWebSocketHandler.r(packetType, packet, final, firstFrame);
		}

		// Forwards a received ping or pong to the listener.
		protected internal virtual void OnMessage(byte[] pong, bool isPong)
		{
            if (mWebSocketHandler != null)
                mWebSocketHandler.V(pong, isPong);
		}

		// Triggers the OnDisconnected event.
		public virtual void OnDisconnected(int code, string reason)
		{
            // Fires NotifyStatus, passes the reason to z, then calls the listener.
            NotifyStatus("Websocket disconnected.", code, reason, "");

			z("WebSocket Connection Closed: " + reason, "Info");

            if (mWebSocketHandler != null)
                mWebSocketHandler.T(code, reason);
		}

		public override void OnRemoteClose(int code, string reason)
		{
            // In state 2 the stored close code is reported; a drop from state 0 or 1 is reported
            // as 1001; in state 3 no event fires, since close handling already reported it.
            if (state == 2)
            {
                OnDisconnected(conCloseCode, conCloseExplanation);
            }
            else if (state != 3)
            {
                OnDisconnected(1001, WebSocketFrame.i(1001));
            }

            state = 3;
        }

		public override void OnError(int code, string msg)
        {
            if (mWebSocketHandler != null)
                mWebSocketHandler.X(code, msg);
		}

		public override void OnInfo(string a, string b)
		{
            if (mWebSocketHandler != null)
                mWebSocketHandler.B(a, b);
		}

		#endregion

		private static bool IsEmpty(string t)
		{
            // True for null and for a zero-length string.
            bool ret = t == null || t.Length <= 0;
			return ret;
		}
        #endregion

    }
}
