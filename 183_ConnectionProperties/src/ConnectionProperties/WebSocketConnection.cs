/*
 * Runs a websocket client on top of the HTTP request client. setConnected(true) sends the upgrade
 * request, checks the 101 reply and moves state from 0 to 1; setConnected(false) sends a close
 * frame, sets 2 and pumps processPending until the peer answers, ending at 3. SendBinary, SendText
 * and ReadFromStream frame outgoing data, optionally compressed by PerMessageDeflate, and write it
 * through SendFrame or, in non-blocking mode, the pendingOutput queue in WriteBuffered.
 * receiveData parses incoming frames, answers pings and closes, inflates compressed messages and
 * reports data to messageStream and the WebSocketEvents object, optionally split into lines.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;

namespace ConnectionProperties
{
	/// <summary>
	/// Provides facilities to connect to a websocket server.
	/// </summary>
	/// <remarks>
	/// <para class=tagremarks>
	/// The <see cref="ConnectTo">ConnectTo</see> method is used to establish a connection with a websocket.
	/// Once a connection has been established, the methods <see cref="SendBinary">SendBinary</see>,
	/// <see cref="SendText">SendText</see> and <see cref="ReadFromStream">ReadFromStream</see> can be used
	/// to send data to the peer web server.
	/// </para>
	/// </remarks>
	internal class WebSocketConnection : HttpRequestClient
	{
		private WebSocketEvents events = null;
		/// <summary>
		/// Connection phase: 0 during the handshake, 1 once it is accepted, 2 after a close frame
		/// is sent or received, 3 when closed; isConnected, the send methods and receiveData all
		/// branch on it.
		/// </summary>
		protected internal int state = 3;
		/// <summary>
		/// 0 lets SendBinary pick opcode 1 or 2 per message through WebSocketFrame.VerifyDigest, 1
		/// and 2 force that opcode, and any other value is used as the opcode itself;
		/// ReadFromStream only tells 1 apart from the rest.
		/// </summary>
		private int fragmentMode = 0;
		private string origin = "";
		private string subprotocol = "";
		/// <summary>
		/// Upper bound on payload per frame: blocking sends pass it to WebSocketFrame and SendFrame
		/// writes any child frames that result, non-blocking SendBinary slices by it, and
		/// ReadFromStream reads in chunks of this size.
		/// </summary>
		private int maxFrameSize = 131072;
		/// <summary>
		/// Holds the incoming frame being parsed across receiveData calls; receiveBuffer keeps the
		/// bytes it has not consumed yet, including any that arrived with the handshake reply.
		/// </summary>
		private WebSocketFrame frame = new WebSocketFrame();
		private ByteBuffer receiveBuffer = new ByteBuffer();
		private byte[] lastPong = ConfigurableBase.EmptyBytes;
		/// <summary>
		/// Set by SendFrame under SyncRoot while one frame and its children are written, so a
		/// concurrent sender waits by pumping processPending instead of interleaving bytes.
		/// </summary>
		private bool sending = false;
		/// <summary>
		/// Code and reason passed to OnClosed; set when this side starts closing or when the peer's
		/// close frame is parsed.
		/// </summary>
		private int closeCode = 1000;
		private string closeReason = WebSocketFrame.GetCloseDescription(1000);
		/// <summary>
		/// -1 means no override, so the closing handshake sends 1000. Both overrides come from
		/// configuration and are cleared once used.
		/// </summary>
		private int disconnectStatusCode = -1;
		private string disconnectStatusDescription = "";
		private string secKey = "";
		private BodyStream messageStream = null;
		private bool bufferMessage = false;
		private int bytesSent = 0;
		/// <summary>
		/// Used as the timeout while waiting for the peer's close reply, and only when the regular
		/// timeout is 0.
		/// </summary>
		private int disconnectTimeout = 60;
		/// <summary>
		/// Encoded frames the base sender has not yet accepted in non-blocking mode; flushing marks
		/// a WriteBuffered call in progress so a second one waits instead of sending the queue
		/// twice.
		/// </summary>
		private ByteBuffer2 pendingOutput = new ByteBuffer2();
		private bool flushing = false;
		/// <summary>
		/// When positive, non-blocking SendBinary treats successive calls as one message of this
		/// many bytes, and messageBytesQueued counts how many of them have been framed.
		/// </summary>
		private int messageLength = 0;
		private int messageBytesQueued = 0;
		/// <summary>
		/// Set when a connection opens or a send stops with code 135; FlushAndNotify clears it and
		/// raises OnReadyToSend once the queue has drained.
		/// </summary>
		private bool readyToSendPending = false;
		public bool keepAlive = false;
		/// <summary>
		/// Nonzero makes appendCustomHeaders offer permessage-deflate and lets ValidateHandshake
		/// enable it.
		/// </summary>
		private int compression = 0;
		private bool deflateEnabled = false;
		/// <summary>
		/// Created on first use and dropped after each message when the matching
		/// no-context-takeover flag is set, so every message then starts with a fresh compression
		/// context.
		/// </summary>
		private DeflateDecoder decoder = null;
		private PerMessageDeflate encoder = null;
		private bool clientNoContextTakeover = true;
		private bool serverNoContextTakeover = true;
		/// <summary>
		/// Collects compressed fragment payloads until the final frame, since inflation runs once
		/// over the whole message.
		/// </summary>
		private ByteBuffer compressedFragments = null;
		/// <summary>
		/// When its delimiter is set, incoming data is re-split into lines by DrainLines before
		/// being reported.
		/// </summary>
		private DelimitedReader lineReader = new DelimitedReader();

		/// <summary>
		/// Constructs and initializes a new instance of the WebSocketConnection class.
		/// </summary>
		public WebSocketConnection(object connection, object command) : base(connection, command)
		{
			// A connection that is not a WebSocketEvents leaves events null; every event raiser
			// checks for that and then does nothing.
			this.events = connection as WebSocketEvents;

			Init();
		}

		/// <summary>
		/// Restores every field default; called by the constructor and by reset() after the base
		/// class resets.
		/// </summary>
		private void Init()
		{
			state = 3;
			fragmentMode = 0;
			origin = "";
			subprotocol = "";
			maxFrameSize = 131072;
			frame.Reset();
			receiveBuffer.Reset();
			sending = false;
			closeCode = 1000;
			closeReason = WebSocketFrame.GetCloseDescription(1000);
			disconnectStatusCode = -1;
			disconnectStatusDescription = "";
			secKey = "";
			messageStream = null;
			bufferMessage = false;
			bytesSent = 0;
			disconnectTimeout = 60;
			messageLength = 0;
			messageBytesQueued = 0;
			setFollowRedirects(1);
			defaultScheme = this.httpScheme = "WS";
			this.httpsScheme = "WSS";
			setKeepAlive(true);
		}

		/// <summary>
		/// Determines whether the WebSocketConnection is currently connected to a web server.
		/// </summary>
		public override bool isConnected()
		{
			// During the handshake only the socket counts; after it the socket must be up and
			// state 1, so a closing or failed connection reports false.
			if (state == 0)
			{
				return base.isConnected();
			}

			return base.isConnected() && state == 1;
		}

		/// <summary>
		/// Opens the websocket with a handshake, or closes it with a closing handshake.
		/// </summary>
		public override void setConnected(bool value)
		{
			if (value)
			{
				if (state == 1)
				{
					throw new PgpException(104, "Already connected. If you want to reconnect, close the current connection first.");
				}

				bytesSent = 0;
				// Drop any partial frame left over from a previous connection.
				frame.Reset();
				receiveBuffer.Reset();
				// State 0 routes incoming bytes to HTTP reply parsing in receiveData until the
				// reply has been handled.
				state = 0;
				encoder = null;
				decoder = null;
				compressedFragments = null;
				pendingOutput = new ByteBuffer2();
				// Makes the first successful flush after opening raise OnReadyToSend.
				readyToSendPending = true;
				setFollowRedirects(1);
				// Sends the upgrade request and reads the reply; appendCustomHeaders adds the
				// websocket headers and the key that ValidateHandshake later checks.
				performAction(1);
				int statusCode = NumberUtil.ParseInt(parseStatusCode(getStatusLine()));
				string statusText = parseStatusDescription(getStatusLine());
				if (statusCode == 101)
				{
					// A 101 reply with bad headers counts as a protocol error: OnError gets 4003,
					// the status event and close frame carry 1002, and state moves to 2.
					if (!ValidateHandshake())
					{
						statusCode = 1002;
						statusText = WebSocketFrame.GetCloseDescription(1002);

						raiseFailure(4003, "Invalid handshake packet.");

						raiseHeaderEvent("Websocket connection broken.", statusCode, statusText, "");

						SendFrame(WebSocketFrame.CreateCloseFrame(13, statusCode, statusText, true));
						state = 2;
					}
					else
					{
						configureTransfer(false, getBytesReceived());
						raiseHeaderEvent("Websocket connection complete.", 0, "OK", "");
						state = 1;
						NotifyConnected(0, "OK");
						// With state now 1, an empty append makes receiveData parse the bytes
						// buffered during the handshake as frames.
						receiveData(ConfigurableBase.EmptyBytes, false);
						// Become aware of any messages that might have accompanied the server handshake
						readAvailable(true);
						FlushAndNotify();
					}
				}
				else
				{
					// Any status other than 101 means the upgrade was refused; the HTTP status
					// code and text are reported with the failure.
					state = 3;

					raiseHeaderEvent("Websocket connection broken.", statusCode, statusText, "");
				}
			}
			else if (state != 3 && state != 2)
			{
				try
				{
					// A close requested during the handshake first waits for the handshake to
					// resolve.
					while (state == 0)
					{
						processPending();
					}

					if (state == 1)
					{
						state = 2;
						// Example: DisconnectStatusCode 4000 with an empty description sends code
						// 4000 with GetCloseDescription(4000); both overrides are then cleared, so
						// the next close falls back to 1000.
						closeCode = disconnectStatusCode > -1 ? disconnectStatusCode : 1000;
						closeReason = IsNullOrEmpty(disconnectStatusDescription) ? WebSocketFrame.GetCloseDescription(closeCode) : disconnectStatusDescription;
						disconnectStatusCode = -1;
						disconnectStatusDescription = "";

						try
						{
							SendFrame(WebSocketFrame.CreateCloseFrame(13, closeCode, closeReason, true));
						}
						catch (PgpException ex)
						{
							// Send failures surface as code 4002 carrying the original
							// description; the outer finally still sets state 3.
							throw new PgpException(4002, ex.GetDescription());
						}
					}

					int savedTimeout = GetTimeout();
					// A zero regular timeout is replaced by disconnectTimeout for this wait only
					// and restored in the finally block.
					bool useDisconnectTimeout = savedTimeout == 0 && disconnectTimeout > 0;

					if (useDisconnectTimeout)
					{
						SetTimeout(disconnectTimeout);
						UpdateDeadline();
					}

					try
					{
						// Waits for the peer's close frame: receiveData sets state 3 when it
						// arrives, and errors it recorded are raised here through
						// ThrowPendingErrors.
						while (base.isConnected() && state == 2)
						{
							processPending();
							ThrowPendingErrors();
						}
					}
					finally
					{
						if (useDisconnectTimeout)
						{
							SetTimeout(savedTimeout);
						}
					}
				}
				finally
				{
					// State ends at 3 even when sending or waiting throws.
					state = 3;
				}
			}
		}

		public void SetFragmentMode(int mode)
		{
			fragmentMode = mode;
		}

		/// <summary>
		/// Sends <b>length</b> bytes of <b>message</b>, starting at <b>offset</b>, to the server.
		/// </summary>
		public override void SendBinary(byte[] message, int offset, int length)
		{
			// Null or empty input returns without sending; offset and length are not checked here.
			if (message == null || message.Length == 0)
			{
				return;
			}

			if (state != 1)
			{
				throw new PgpException(1117, "Action impossible while not connected.");
			}

			bool lockTaken = false;

			try
			{
				Monitor.Enter(SyncRoot, ref lockTaken);

				// Picks the opcode of the message's first frame; later frames in the non-blocking
				// path use 0 as continuations.
				int num = 2;

				switch (fragmentMode)
				{
					case 0:
						num = WebSocketFrame.VerifyDigest(message, offset, length) ? 1 : 2;
						break;
					case 1:
						num = 1;
						break;
					case 2:
						num = 2;
						break;
					default:
						num = fragmentMode;
						break;
				}

				bytesSent = 0;

				// A positive timeout sends the whole message as one WebSocketFrame, compressed as
				// a whole; otherwise the message is sliced into frames queued through
				// WriteBuffered.
				if (GetTimeout() > 0)
				{
					if (deflateEnabled)
					{
						if (encoder == null)
						{
							encoder = new PerMessageDeflate();
						}

						message = encoder.Compress(message, offset, length, false);

						// The Tail left by the sync flush is stripped before framing; receiveData
						// restores it with AddTrailer before inflating.
						message = PerMessageDeflate.RemoveTrailer(message);

						if (clientNoContextTakeover)
						{
							encoder = null;
						}

						// From here offset and length describe the compressed array, so bytesSent
						// reports the compressed size.
						offset = 0;
						length = message.Length;
					}

					WebSocketFrame item = new WebSocketFrame(13, num, true, message, offset, length, maxFrameSize);
					item.SetRsv1(deflateEnabled);

					SendFrame(item);

					bytesSent = length;
				}
				else
				{
					// Flushes output queued by earlier calls first so new frames follow it in
					// order; a send that still cannot complete throws here.
					WriteBuffered(null, 0, 0);

					do
					{
						// Example: messageLength 1000, messageBytesQueued 900, length 500: this
						// slice is cut to 100 and ends the message, messageBytesQueued wraps to 0,
						// and the next 400 bytes start a new message with opcode num.
						int num2 = Math.Min(length, maxFrameSize);

						if (messageLength > 0)
						{
							int num3 = messageLength - messageBytesQueued;

							if (num3 < num2)
							{
								num2 = num3;
							}
						}

						// Bytes already sent of the current message; zero marks its first frame.
						int queued = messageLength > 0 ? messageBytesQueued : bytesSent;
						WebSocketFrame webSocketFrame = null;

						if (deflateEnabled)
						{
							if (encoder == null)
							{
								encoder = new PerMessageDeflate();
							}

							byte[] src = encoder.Compress(message, bytesSent + offset, num2, false);

							src = PerMessageDeflate.RemoveTrailer(src);

							if (clientNoContextTakeover)
							{
								encoder = null;
							}

							// Each slice is compressed and sync-flushed on its own and is not
							// split again; only the first frame of a message gets RSV1.
							webSocketFrame = new WebSocketFrame(13, (queued > 0) ? 0 : num, true, src, 0, src.Length, -1);
							webSocketFrame.SetRsv1(queued == 0);
						}
						else
						{
							webSocketFrame = new WebSocketFrame(13, (queued > 0) ? 0 : num, true, message, bytesSent + offset, num2, -1);
						}

						// bytesSent counts uncompressed input and doubles as the read position in
						// message for the next slice.
						bytesSent += num2;
						length -= num2;

						if (messageLength > 0)
						{
							webSocketFrame.SetLastFlag(false);

							messageBytesQueued += num2;

							if (messageBytesQueued >= messageLength)
							{
								messageBytesQueued %= messageLength;
								webSocketFrame.SetLastFlag(true);
							}
						}
						else
						{
							// Without messageLength, the last slice of this call ends the message.
							webSocketFrame.SetLastFlag(length == 0);
						}

						byte[] message2 = webSocketFrame.Encode();

						WriteBuffered(message2, 0, message2.Length);

					} while (length > 0);

					// Retries any queued remainder and raises OnReadyToSend when it is armed.
					FlushAndNotify();
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(SyncRoot);
				}
			}
		}

		public void SetSubprotocol(string protocol)
		{
			subprotocol = protocol;
		}

		/// <summary>
		/// Returns the number of bytes sent by the last send operation.
		/// </summary>
		public override int GetPendingBytes()
		{
			// Reports the size recorded by the last send call, not the bytes still waiting in
			// pendingOutput.
			int result = bytesSent;

			return result;
		}

		public override void ConnectDefault()
		{
			ConnectTo(this.getUrl());
		}

		/// <summary>
		/// Simple connect.
		/// </summary>
		/// <param name="serverUrl">
		/// The URL to connect to.
		/// </param>
		public void ConnectTo(string serverUrl)
		{
			logMessage("Connecting to: " + serverUrl, "Info");

			setUrl(serverUrl);

			setConnected(true);
		}

		/// <summary>
		/// Closes a web connection.
		/// </summary>
		public override void Disconnect()
		{
			setConnected(false);
		}

		/// <summary>
		/// Send text to a remote web server.
		/// </summary>
		/// <param name="message">
		/// The text to send to the server.
		/// </param>
		/// <remarks>
		/// <para class=tagremarks>
		/// Nothing is sent when the string is <b>null</b> or empty.
		/// </para>
		/// </remarks>
		public override void SendText(string message)
		{
			if (IsNullOrEmpty(message))
			{
				return;
			}

			if (state != 1)
			{
				throw new PgpException(1117, "Action impossible while not connected.");
			}

			bytesSent = 0;

			byte[] src = StringUtil.ToUtf8Bytes(message);

			int to = src.Length;

			if (deflateEnabled)
			{
				if (encoder == null)
				{
					encoder = new PerMessageDeflate();
				}

				src = encoder.Compress(src, 0, src.Length, false);
				src = PerMessageDeflate.RemoveTrailer(src);

				if (clientNoContextTakeover)
				{
					encoder = null;
				}
			}

			WebSocketFrame item = new WebSocketFrame(13, 1, true, src, 0, src.Length, maxFrameSize);
			item.SetRsv1(deflateEnabled);

			SendFrame(item);

			// Unlike SendBinary, the reported count is the UTF-8 length before compression; the
			// message always goes as one text frame with opcode 1, whatever fragmentMode says.
			bytesSent = to;
		}

		/// <summary>
		/// Write data to web server.
		/// </summary>
		/// <param name="data">
		/// Bytes to be written.
		/// </param>
		public override void SendBinaryPayload(byte[] data)
		{
			SendBinary(data, 0, data.Length);
		}

		public override void SetMessageHandler(BodyStream stream)
		{
			messageStream = stream;
		}

		public override void reset()
		{
			base.reset();

			Init();
		}

		/// <summary>
		/// A key given by name alone reads the option, and a key with a value sets it. StatusLine,
		/// TransferredData and URL are read-only and return an empty string when assigned; unknown
		/// keys go to the base class.
		/// </summary>
		protected internal override string processConfigOption(SettingEntry key)
		{
			string result = "";

			if (key.MatchesKey("StatusLine"))
			{
				if (key.IsNameOnly())
				{
					result = getStatusLine();
				}
			}
			else if (key.MatchesKey("TransferredData"))
			{
				if (key.IsNameOnly())
				{
					result = StringUtil.ToText(getTransferredData());
				}
			}
			else if (key.MatchesKey("MaxFrameSize"))
			{
				if (key.IsNameOnly())
				{
					result = maxFrameSize.ToString();
				}
				else{
					maxFrameSize = key.GetInteger();
				}
			}
			else if (key.MatchesKey("DisconnectStatusCode"))
			{
				if (key.IsNameOnly())
				{
					result = disconnectStatusCode.ToString();
				}
				else{
					disconnectStatusCode = key.GetInteger();
				}
			}
			else if (key.MatchesKey("DisconnectStatusDescription"))
			{
				if (key.IsNameOnly())
				{
					result = disconnectStatusDescription;
				}
				else{
					disconnectStatusDescription = key.GetValue();
				}
			}
			else if (key.MatchesKey("BufferMessage"))
			{
				if (key.IsNameOnly())
				{
					result = bufferMessage.ToString();
				}
				else{
					bufferMessage = key.GetBool();
				}
			}
			else if (key.MatchesKey("URL"))
			{
				if (key.IsNameOnly())
				{
					result = this.getUrl() ?? "";
				}
			}
			else if (key.MatchesKey("DisconnectTimeout"))
			{
				if (key.IsNameOnly())
				{
					result = disconnectTimeout.ToString();
				}
				else{
					disconnectTimeout = key.GetInteger();
				}
			}
			else if (key.MatchesKey("MessageLength"))
			{
				if (key.IsNameOnly())
				{
					result = messageLength.ToString();
				}
				else{
					messageLength = key.GetInteger();
					// Changing the message length restarts the byte count, so the next
					// non-blocking send begins a new message.
					messageBytesQueued = 0;
				}
			}
			else if (key.MatchesKey("MaxLineLength"))
			{
				if (key.IsNameOnly())
				{
					result = lineReader.MaxLength.ToString();
				}
				else{
					lineReader.MaxLength = key.GetInteger();
				}
			}
			else{
				result = base.processConfigOption(key);
			}

			return result;
		}

		protected internal override void reinitialize()
		{
			base.reinitialize();
		}

		protected internal override void appendCustomHeaders(TextBuilder builder)
		{
			builder.Append("Upgrade: websocket").Append("\r\n");

			if (keepAlive)
			{
				builder.Append("Connection: Upgrade,Keep-Alive").Append("\r\n");
			}
			else{
				builder.Append("Connection: Upgrade").Append("\r\n");
			}

			// A fresh random 16-byte key for each handshake; ValidateHandshake derives the
			// expected Sec-WebSocket-Accept from this exact value.
			secKey = StringUtil.ToBase64(BlobHelper.RandomBytes(16));

			builder.Append("Sec-WebSocket-Key: " + secKey).Append("\r\n");

			builder.Append("Sec-WebSocket-Version: " + 13).Append("\r\n");

			if (!IsNullOrEmpty(subprotocol))
			{
				builder.Append("Sec-WebSocket-Protocol: " + subprotocol).Append("\r\n");
			}

			// An empty origin is sent as the literal text null.
			builder.Append("Origin: " + (IsNullOrEmpty(origin) ? "null" : origin)).Append("\r\n");

			if (compression != 0)
			{
				// Offering the extension with both no_context_takeover parameters resets both
				// flags to true; ValidateHandshake then updates the server flag from the reply.
				this.clientNoContextTakeover = true;
				this.serverNoContextTakeover = true;

				builder.Append("Sec-WebSocket-Extensions: permessage-deflate; server_no_context_takeover; client_no_context_takeover").Append("\r\n");
			}
		}

		public override void receiveData(byte[] buf, bool lineEnd)
		{
			try
			{
				// States 1 and 2 parse frames, state 0 handles the handshake reply, and other
				// states leave everything to the base class.
				switch (state)
				{
					case 1:
					case 2:
						receiveBuffer.Append(buf);
						int num2 = 0;
						do
						{
							// ReadBytes returns how many leading bytes it used, and those are
							// removed; the loop stops when no progress is made or the buffer is
							// empty, leaving a partial frame for the next call.
							num2 = frame.ReadBytes(receiveBuffer.ToArray(), 0);

							receiveBuffer.RemoveRange(0, num2);

							// Nothing is done until the frame is complete; a frame that is
							// complete but not payload-ready has its data taken with
							// CollectLastPayloadChain and only its payload cleared afterwards.
							if (!(frame.IsPayloadReady() || frame.IsComplete()))
							{
								break;
							}

							// With BufferMessage set, such frames are passed over until the frame
							// becomes payload-ready.
							if (frame.IsPayloadReady() || !bufferMessage)
							{
								switch (frame.GetOpcode())
								{
									case 10:
										lastPong = frame.CollectPayload();
										OnPayload(lastPong, true);
										break;
									// A ping is reported and then answered with a pong carrying
									// the same payload.
									case 9:
										byte[] array3 = frame.CollectPayload();
										OnPayload(array3, false);

										SendFrame(new WebSocketFrame(13, 10, true, array3, 0, array3.Length, -1));
										break;
									case 8:
										// A close frame in state 2 answers this side's close: no
										// reply is sent, the closure is reported and the socket
										// closed.
										if (state == 2)
										{
											OnClosed(closeCode, closeReason);

											state = 3;

											closeSocket(false, false);
										}
										else{
											// Peer-initiated close: the first two payload bytes
											// give the code big-endian and the rest the UTF-8
											// reason, so bytes 0x03 0xE8 followed by bye give code
											// 1000 and reason bye. The 1000 reply is best effort;
											// its errors are dropped and the closure is still
											// reported.
											state = 2;
											closeCode = 1000;
											closeReason = WebSocketFrame.GetCloseDescription(closeCode);

											byte[] array2 = frame.CollectPayload();

											if (array2 != null && array2.Length > 0)
											{
												closeCode = (int)WebSocketFrame.ReadBigEndianLong(array2, 0, 2);
												closeReason = StringUtil.FromUtf8(array2, 2, array2.Length - 2);

												if (IsNullOrEmpty(closeReason))
												{
													closeReason = WebSocketFrame.GetCloseDescription(closeCode);
												}
											}

											try
											{
												try
												{
													SendFrame(WebSocketFrame.CreateCloseFrame(13, 1000, WebSocketFrame.GetCloseDescription(1000), true));
												}
												catch (Exception)
												{
												}
											}
											finally
											{
												OnClosed(closeCode, closeReason);

												state = 3;

												closeSocket(false, false);
											}
										}
										break;
									default:
									{
										byte[] array = null;

										if (frame.IsPayloadReady())
										{
											array = frame.CollectPayload();
										}
										else {
											array = frame.CollectLastPayloadChain();
										}

										// Compressed messages: fragments are collected in
										// compressedFragments, and at the final frame everything
										// is joined, Tail appended and the result inflated in one
										// call.
										if (deflateEnabled && frame.GetRsv1())
										{
											if (!frame.IsPayloadReady())
											{
												if (compressedFragments == null)
												{
													compressedFragments = new ByteBuffer();
												}

												compressedFragments.AppendRange(array, 0, array.Length);

												// Leaves the switch without reporting data; the
												// fragment's payload is still cleared below.
												break;
											}

											if (compressedFragments != null)
											{
												compressedFragments.AppendRange(array, 0, array.Length);

												array = compressedFragments.ToArray();
												compressedFragments.Reset();
											}

											if (decoder == null)
											{
												decoder = new DeflateDecoder();
											}

											array = PerMessageDeflate.AddTrailer(array);
											array = decoder.Inflate(array, 0, array.Length);

											if (serverNoContextTakeover)
											{
												decoder = null;
											}
										}

										// A failing message handler is recorded through SetError
										// and does not stop frame processing.
										try
										{
											if (messageStream != null)
											{
												messageStream.Write(array);
											}
										}
										catch (Exception e)
										{
											SetError(e);
										}

										int num = frame.GetOpcode();
										bool isFinal = frame.IsPayloadReady();
										// An empty chunk is reported only when it ends the
										// message.
										if (array.Length > 0 || isFinal)
										{
											// With a delimiter set, data goes through lineReader
											// and is reported by DrainLines instead of here.
											if (lineReader.HasDelimiter())
											{
												lineReader.Append(array);
												DrainLines();
											}
											else {
												OnDataFrame(num, array, isFinal, false);
											}
										}
										break;
									}
								}

								// Reset after the final frame starts the next message fresh;
								// ClearPayload keeps the rest of the frame state across fragments.
								if (frame.IsPayloadReady())
								{
									frame.Reset();
								}
								else {
									frame.ClearPayload();
								}
							}

						} while (num2 > 0 && receiveBuffer.GetLength() > 0);

						break;
					case 0:
						// Once the base reports responseState 3, further bytes are kept in
						// receiveBuffer, with CRLF restored for data that arrived as a line, until
						// setConnected has them parsed as frames.
						if (responseState == 3)
						{
							receiveBuffer.Append(buf);

							if (lineEnd)
							{
								receiveBuffer.Append(ConfigurableBase.CrLfBytes);
							}
						}
						else{
							base.receiveData(buf, lineEnd);
						}

						break;
					default:
						base.receiveData(buf, lineEnd);
						break;
				}
			}
			catch (Exception ex)
			{
				// Exceptions are recorded with SetError, wrapped when not already a PgpException,
				// and are not thrown to the caller.
				SetError(ex is PgpException ? (PgpException)ex : new PgpException(ex));
			}
		}

		/// <summary>
		/// Reads <b>s</b> to its end and sends its content as one message.
		/// </summary>
		public override void ReadFromStream(BodyStream s, bool autoClose)
		{
			if (state != 1)
			{
				throw new PgpException(1117, "Action impossible while not connected.");
			}

			try
			{
				try
				{
					// Needs blocking to be allowed or a nonzero timeout; otherwise error 702 is
					// thrown.
					if (!(UnsupportedFeatures.IsBlockingAllowed() || GetTimeout() != 0))
					{
						throw new PgpException(702, "This operation cannot be performed in a non-blocking manner.");
					}

					byte[] array = new byte[maxFrameSize];

					int num = -1;

					WebSocketFrame webSocketFrame = null;

					int num2 = 2;

					// Only fragmentMode 1 sends text with opcode 1; every other mode sends binary
					// with opcode 2.
					switch (fragmentMode)
					{
						case 0:
						case 2:
							num2 = 2;
							break;
						case 1:
							num2 = fragmentMode;
							break;
					}

					bytesSent = 0;

					int num3 = 0;

					// Used only with deflate: the whole stream is gathered and compressed into one
					// message.
					ByteBuffer collected = new ByteBuffer(65536);

					while ((num = s.Read(array, 0, array.Length)) > 0)
					{
						bool lockTaken = false;

						try
						{
							Monitor.Enter(SyncRoot, ref lockTaken);

							if (deflateEnabled)
							{
								collected.AppendRange(array, 0, num);
							}
							else
							{
								// Each frame is held back until another chunk shows more data
								// follows, and then goes out non-final. Example: 300000 bytes with
								// maxFrameSize 131072 and full reads give frames of 131072 (opcode
								// 2), 131072 and 37856 (opcode 0), the last sent after the loop as
								// final.
								if (webSocketFrame != null)
								{
									webSocketFrame.SetLastFlag(false);
									SendFrame(webSocketFrame);
									bytesSent += num3;
									webSocketFrame = null;
								}

								webSocketFrame = new WebSocketFrame(13, num2, true, array, 0, num, -1);

								// Frames after the first are continuations.
								num2 = 0;
								num3 = num;
							}
						}
						finally
						{
							if (lockTaken)
							{
								Monitor.Exit(SyncRoot);
							}
						}
					}

					if (deflateEnabled)
					{
						if (encoder == null)
						{
							encoder = new PerMessageDeflate();
						}

						byte[] src = encoder.Compress(collected.ToArray(), 0, collected.GetLength(), false);
						src = PerMessageDeflate.RemoveTrailer(src);

						if (clientNoContextTakeover)
						{
							encoder = null;
						}

						collected.Reset();

						// An empty result cannot be sent
						if (src.Length > 0)
						{
							// One compressed frame with RSV1; maxFrameSize is passed so SendFrame
							// writes any child frames that result.
							webSocketFrame = new WebSocketFrame(13, num2, true, src, 0, src.Length, maxFrameSize);
							webSocketFrame.SetRsv1(true);

							num3 = src.Length;
						}
					}

					// An empty stream without deflate leaves no frame, so nothing is sent.
					if (webSocketFrame != null)
					{
						webSocketFrame.SetLastFlag(true);
						SendFrame(webSocketFrame);
						bytesSent += num3;
					}
				}
				catch (IOException ex)
				{
					// Read errors become code 305.
					throw new PgpException(305, "Cannot read from stream: " + PgpException.Describe(ex));
				}
			}
			finally
			{
				try
				{
					// With autoClose the stream is closed whatever happened, and an IOException
					// from closing is ignored.
					if (autoClose && s != null)
					{
						s.CloseOutput();
					}
				}
				catch (IOException)
				{
				}
			}
		}

		public override void raiseLogEvent(int msgType, string msg, string category)
		{
			if (this.events != null)
			{
				this.events.OnLog(msgType, msg, category);
			}
		}

		private void DrainLines()
		{
			// Pulls pieces until the reader needs more data; each is reported with opcode 0 and
			// final false, with lineEnd true only when the piece ended at the delimiter.
			bool[] array = new bool[1];
			while (true)
			{
				byte[] array2 = lineReader.ReadUntilDelimiter(array);

				if (array2 == null)
				{
					break;
				}

				OnDataFrame(0, array2, false, array[0]);
			}
		}

		private void WriteBuffered(byte[] inputData, int offset, int dataLen)
		{
			bool lockTaken = false;

			try
			{
				Monitor.Enter(SyncRoot, ref lockTaken);

				// Another flush in progress is waited out by pumping processPending.
				while (flushing)
				{
					processPending();
				}

				try
				{
					flushing = true;

					if (inputData != null && dataLen > 0)
					{
						// Only the given slice of inputData is queued.
						pendingOutput.Append(StringUtil.SubArray(inputData, offset, dataLen));
					}

					if (pendingOutput.GetLength() > 0)
					{
						try
						{
							byte[] bytes = pendingOutput.ToArray();

							// The whole queue goes out in one base send and is cleared only on
							// success.
							base.SendBinary(bytes, 0, bytes.Length);

							pendingOutput.Clear();
						}
						catch (PgpException ex)
						{
							// On code 135 the count from the base class's GetPendingBytes is
							// dropped from the front, leaving the rest queued, and
							// readyToSendPending is set; every error is rethrown.
							if (ex.GetCode() == 135)
							{
								int written = base.GetPendingBytes();

								if (written > 0)
								{
									pendingOutput.RemoveFirst(written);
								}

								readyToSendPending = true;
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
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(SyncRoot);
				}
			}
		}

		private bool ValidateHandshake()
		{
			// Returns false as soon as one check fails; header values are lowercased and matched
			// by containment, so Connection: keep-alive, Upgrade passes.
			HeaderField rawHeader = HeaderReader.FindHeader(headers, "Upgrade");

			if (rawHeader == null)
			{
				return false;
			}

			CultureInfo invariant = CultureInfo.InvariantCulture;

			string sl = rawHeader.GetValue().ToLower(invariant);

			if (sl.IndexOf("websocket", StringComparison.Ordinal) < 0)
			{
				return false;
			}

			rawHeader = HeaderReader.FindHeader(headers, "Connection");
			if (rawHeader == null)
			{
				return false;
			}

			sl = rawHeader.GetValue().ToLower(invariant);

			if (sl.IndexOf("upgrade", StringComparison.Ordinal) < 0)
			{
				return false;
			}

			// The expected accept value is the base64 of the hash of secKey joined with this fixed
			// GUID.
			byte[] srcData = StringUtil.ToBytes(secKey + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11");
			srcData = StringUtil.Hash(7, srcData);

			rawHeader = HeaderReader.FindHeader(headers, "Sec-WebSocket-Accept");
			if (rawHeader == null)
			{
				return false;
			}

			sl = rawHeader.GetValue().ToLower(invariant);

			if (sl.IndexOf(StringUtil.ToBase64(srcData).ToLower(invariant), StringComparison.Ordinal) < 0)
			{
				return false;
			}

			rawHeader = HeaderReader.FindHeader(headers, "Sec-WebSocket-Protocol");

			if (rawHeader != null)
			{
				sl = rawHeader.GetValue().ToLower(invariant);

				// The server's protocol must occur within the requested subprotocol text; if none
				// was requested, any Sec-WebSocket-Protocol header fails the handshake. On success
				// subprotocol takes the server's value.
				if (IsNullOrEmpty(subprotocol) || subprotocol.ToLower(invariant).IndexOf(sl, StringComparison.Ordinal) < 0)
				{
					return false;
				}

				subprotocol = rawHeader.GetValue();
			}

			// Deflate is enabled only when it was offered and the reply names permessage-deflate;
			// the server flag follows the reply and the client flag stays true.
			deflateEnabled = false;

			rawHeader = HeaderReader.FindHeader(headers, "Sec-WebSocket-Extensions");

			if (rawHeader != null)
			{
				sl = rawHeader.GetValue().ToLower(invariant);

				if (compression != 0 && sl.Contains("permessage-deflate"))
				{
					deflateEnabled = true;
					serverNoContextTakeover = sl.Contains("server_no_context_takeover");
					clientNoContextTakeover = true;

					raiseLogEvent(1, "WebSocket permessage-deflate is enabled.", "WebSocket");
				}
			}

			return true;
		}

		private void SendFrame(WebSocketFrame itemToSend)
		{
			if (itemToSend == null)
			{
				return;
			}

			// Queued non-blocking output goes first: wait until the socket is ready, then flush,
			// so this frame does not overtake it.
			if (pendingOutput.GetLength() > 0)
			{
				UpdateDeadline();

				while (!isSendReady())
				{
					processPending();
				}

				WriteBuffered(null, 0, 0);
			}

			// Claims the sending flag under SyncRoot; while another send holds it, the lock is
			// released and processPending runs before the next try.
			while (true)
			{
				bool lockTaken = false;

				try
				{
					Monitor.Enter(SyncRoot, ref lockTaken);

					if (!sending)
					{
						sending = true;
						break;
					}
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(SyncRoot);
					}
				}

				processPending();
			}

			try
			{
				bool lockTaken2 = false;

				try
				{
					Monitor.Enter(SyncRoot, ref lockTaken2);

					try
					{
						// The frame is written first, then each child frame, each under SyncRoot;
						// any write failure closes the socket and throws 4001.
						writeData(itemToSend.Encode(), 1);
					}
					catch (Exception exception)
					{
						closeSocket(false, false);

						string message = "Error sending packet: " + PgpException.Describe(exception);
						throw new PgpException(exception, 4001, message);
					}
				}
				finally
				{
					if (lockTaken2)
					{
						Monitor.Exit(SyncRoot);
					}
				}

				int i = 0;

				while (i < itemToSend.GetChildCount())
				{
					bool lockTaken3 = false;

					try
					{
						Monitor.Enter(SyncRoot, ref lockTaken3);

						try
						{
							writeData(itemToSend.GetChild(i).Encode(), 1);
						}
						catch (Exception exception2)
						{
							closeSocket(false, false);

							string message2 = "Error sending packet: " + PgpException.Describe(exception2);
							throw new PgpException(exception2, 4001, message2);
						}
					}
					finally
					{
						if (lockTaken3)
						{
							Monitor.Exit(SyncRoot);
						}
					}

					i++;
				}
			}
			finally
			{
				// Cleared even after a failure so later sends are not blocked.
				sending = false;
			}
		}

		public virtual void NotifyConnected(int code, string msg)
		{
			logMessage("WebSocket Connection Complete", "Info");

			// Send notification about the established connection
			if (this.events != null)
			{
				this.events.OnConnected(code, msg);
			}
		}

		public override void raiseHeaderEvent(string stage, int code, string msg, string remote)
		{
			if (this.events != null)
			{
				this.events.OnConnectionStatus(stage, code, msg);
			}
		}

		protected internal virtual void OnDataFrame(int opcode, byte[] data, bool final, bool lineEnd)
		{
			// Send notification about data received
			if (this.events != null)
			{
				this.events.OnData(opcode, data, final, lineEnd);
			}
		}

		protected internal virtual void OnPayload(byte[] data, bool pong)
		{
			if (this.events != null)
			{
				this.events.OnControlFrame(data, pong);
			}
		}

		/// <summary>
		/// Reports a close three ways: status event, log line and OnDisconnected.
		/// </summary>
		public virtual void OnClosed(int code, string msg)
		{
			raiseHeaderEvent("Websocket disconnected.", code, msg, "");

			logMessage("WebSocket Connection Closed: " + msg, "Info");

			// Send notification about the closed connection
			if (this.events != null)
			{
				this.events.OnDisconnected(code, msg);
			}
		}

		/// <summary>
		/// An error ends the connection: a closing connection reports its stored close code, an
		/// open or handshaking one reports 1001, an already closed one reports nothing, and state
		/// becomes 3 in every case.
		/// </summary>
		public override void raiseErrorEvent(int code, string reason)
		{
			if (state == 2)
			{
				OnClosed(closeCode, closeReason);
			}
			else if (state != 3)
			{
				OnClosed(1001, WebSocketFrame.GetCloseDescription(1001));
			}

			state = 3;
		}

		public override void raiseFailure(int code, string description)
		{
			if (this.events != null)
			{
				this.events.OnError(code, description);
			}
		}

		public override void raiseHeaderLog(string name, string value)
		{
			if (this.events != null)
			{
				this.events.OnHeader(name, value);
			}
		}

		public override void FlushAndNotify()
		{
			if (state != 1)
			{
				return;
			}

			bool lockTaken = false;

			try
			{
				Monitor.Enter(SyncRoot, ref lockTaken);

				if (pendingOutput != null && pendingOutput.GetLength() > 0)
				{
					try
					{
						WriteBuffered(null, 0, 0);
					}
					catch (PgpException ex)
					{
						// Code 135 leaves the rest queued and returns before OnReadyToSend, so the
						// flag stays set for a later flush.
						if (ex.GetCode() == 135)
						{
							return;
						}
						throw;
					}
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(SyncRoot);
				}
			}

			// OnReadyToSend fires once each time the flag is set, outside the lock.
			if (this.events != null && readyToSendPending)
			{
				readyToSendPending = false;

				this.events.OnReadyToSend();
			}
		}

		public override void raiseRedirectEvent(string location, bool[] accept)
		{
			if (this.events != null)
			{
				this.events.OnRedirect(location, accept);
			}
		}

		public override void raiseCookieEvent(string name, string value, string expires, string domain, string path, bool secure)
		{
			if (this.events != null)
			{
				this.events.OnSetCookie(name, value, expires, domain, path, secure);
			}
		}

		private static bool IsNullOrEmpty(string value)
		{
			return value == null || value.Length == 0;
		}
	}
}
