/*
 * Runs the client side of a QUIC connection over ConnectionBase. Public calls such as Connect,
 * QueueStreamWrite, ResetStream and DisconnectIfConnected store their arguments in fields and call
 * RunAction under the edu lock, which moves the state field along and loops on HO until its
 * condition holds. ReceivePacket splits each datagram into packets and hands them to HandlePacket,
 * which changes the handshake state and sends each frame to streams, flow control, acknowledgement
 * tracking or close handling. A background sender thread builds and sends packets from the shared
 * pending lists. ProcessAckFrames, ProcessLostFrames and SetSenderPhase feed those lists back, and
 * InitializeState rebuilds them on every connect or Reset.
 */
using System;
using System.Collections;
using System.Threading;

namespace QueryRewriting
{
	internal class QuicConnection : ConnectionBase
	{
		private bool isClient = true;
		private long version = 1;
		/// <summary>
		/// SelectVersion walks the peer's offers against this list; the first offered value found
		/// here wins, so the order of this array matters only when a value appears twice in the
		/// peer's list.
		/// </summary>
		private long[] supportedVersions = new long[] { 0x6B3343CF, 1 };
		private CryptoContext2 cryptoContext = null;
		private TransportParameters localTransportParams = new TransportParameters();
		private TransportParameters peerTransportParams = null;
		private ConnectionIdGenerator connectionIds = new ConnectionIdGenerator();
		private StreamManager streamManager = null;
		private PacketNumberState packetNumbers = null;
		private LossDetector lossDetector = null;
		private RttEstimator rttEstimator = new RttEstimator();
		private CongestionController congestionController = null;
		private ConnectionFlowController flowController = null;
		/// <summary>
		/// Values the code uses: 0 stops the sender loop, 1 means the first Initial is queued, 2
		/// means a Retry was accepted, 3 means a Handshake packet arrived, 4 means connected, 5
		/// means a local close is in progress, 7 means closed, and 8 asks Connect to retry with a
		/// renegotiated version.
		/// </summary>
		private int state = 0;
		private Thread senderThread = null;
		/// <summary>
		/// 0 means no probe; 1, 2 and 3 ask SenderLoop to force a probe in space 0, 1 or 2.
		/// SetSenderPhase sets it, and SenderLoop clears it after one pass.
		/// </summary>
		private int pendingProbe = 0;
		/// <summary>
		/// Cleared when the client send call throws code 0x87 and set again by ResumeSending;
		/// SendPacket calls HO until it is true, so every send blocks while it is false.
		/// </summary>
		private bool canSend = true;
		private bool handshakeComplete = false;
		private bool handshakeAcked = false;
		/// <summary>
		/// pendingStreamIds acts as a membership set for pendingStreams, so a stream is scheduled
		/// at most once; both must be updated together.
		/// </summary>
		private Hashtable pendingStreamIds = new Hashtable();
		private AssertionList pendingStreams = new AssertionList();
		/// <summary>
		/// pendingFrames holds single frames for short-header packets and is consumed from the end.
		/// pendingPackets holds whole Initial and Handshake packets, built in advance, that wait
		/// for SenderLoop.
		/// </summary>
		private AssertionList pendingFrames = new AssertionList();
		private AssertionList pendingPackets = new AssertionList();
		private bool initialKeyDiscarded = false;
		private bool handshakeKeyDiscarded = false;
		/// <summary>
		/// -1 means no peer parameters have been applied yet and 0 means no idle limit. The two
		/// times record the last receive and the last activity on the clock that ArrayCopier.r()
		/// gives, which the code treats as milliseconds.
		/// </summary>
		private long idleTimeout = -1;
		private long lastReceiveTime = -1;
		private long lastActivityTime = -1;
		/// <summary>
		/// Stays empty until a valid Retry supplies a token; every Initial built afterwards carries
		/// it.
		/// </summary>
		private byte[] retryToken = EmptyArrays.edg;
		/// <summary>
		/// Starting connection credit of 524288 bytes and a cap of 15728640 bytes, passed to
		/// ConnectionFlowController. The stream pair (524288 and 6291456) is only exposed through
		/// InitialStreamWindow and MaxStreamWindow.
		/// </summary>
		private long initialMaxData = 512 * 1024;
		private long maxConnectionWindow = 15 * 1024 * 1024;
		private long initialStreamWindow = 512 * 1024;
		private long maxStreamWindow = 6 * 1024 * 1024;
		private bool keepAlive = false;
		private bool logCongestionControl = true;
		private bool logFlowControl = true;
		private bool logRtt = true;
		private bool logLossDetection = true;
		private bool logReceivedPackets = true;
		private bool useBidirectionalStream = true;
		private int connectionTimeout = 0;
		/// <summary>
		/// Upper bound, in seconds, on the wait after sending a local CONNECTION_CLOSE; a negative
		/// value removes the bound.
		/// </summary>
		private int maxCloseDelay = 3;
		/// <summary>
		/// One 1500-byte buffer is reused for every outgoing packet, and SendPacket calls VKn on it
		/// before each write, so only one packet can be encoded at a time.
		/// </summary>
		private PacketBuffer sendBuffer = new PacketBuffer(new byte[1500]);
		/// <summary>
		/// Reassembly buffers for CRYPTO frames that arrive in Initial and in Handshake packets;
		/// HandlePacket picks one by packet type.
		/// </summary>
		private CryptoStreamBuffer initialCryptoBuffer = new CryptoStreamBuffer();
		private CryptoStreamBuffer handshakeCryptoBuffer = new CryptoStreamBuffer();
		/// <summary>
		/// Whole datagrams that arrived before the keys needed to read them; OnKeyAvailable feeds
		/// them back through ReceivePacket and then empties each list.
		/// </summary>
		private AssertionList queuedHandshakePackets = new AssertionList();
		private AssertionList queuedAppPackets = new AssertionList();
		/// <summary>
		/// These fields carry arguments from the public stream methods into RunAction, which reads
		/// them instead of taking parameters. QueueStreamWrite sets them inside the edu lock;
		/// ResetStream sets its two before RunAction takes the lock.
		/// </summary>
		private long pendingStreamId = 0;
		private byte[] pendingData = null;
		private int pendingOffset = 0;
		private int pendingLength = 0;
		private bool pendingFin = false;
		/// <summary>
		/// When true, the write action in RunAction uses WriteDirect whatever XZ() returns;
		/// SendSynchronously sets it only for the length of one call.
		/// </summary>
		private bool synchronousSend = false;
		private long pendingErrorCode = 0;

		public QuicConnection(object owner, object settings)
			: base(owner, settings)
		{
			// Builds the crypto context and every per-connection helper before any public method
			// can use them.
			InitializeState();
		}

		public int GetVersion()
		{
			// The version is stored as a long because VersionNegotiation offers are longs; every
			// value in supportedVersions fits in an int.
			int value = (int)version;
			return value;
		}

		public void SetVersion(int value)
		{
			version = value;
		}

		public QuicStream GetStream(long streamId)
		{
			// Returns null for an id the stream manager no longer holds, which is how RunAction
			// and HandlePacket detect unknown or removed streams.
			QuicStream stream = streamManager.B(streamId);
			return stream;
		}

		public bool IsConnected()
		{
			// State 4 is set only when a client receives a HANDSHAKE_DONE frame, so a connection
			// is not reported as connected before then.
			bool connected = (state == 4);
			return connected;
		}

		public void SetServerName(string serverName)
		{
			// cryptoContext is created in the constructor and kept across InitializeState, so this
			// can be called before Connect.
			cryptoContext.r(serverName);
		}

		public int GetLocalMaxStreams()
		{
			int value = localTransportParams.Q;
			return value;
		}

		public long InitialStreamWindow()
		{
			long value = initialStreamWindow;
			return value;
		}

		public long MaxStreamWindow()
		{
			long value = maxStreamWindow;
			return value;
		}

		public override void Reset()
		{
			// Restores only these three settings to their field defaults. keepAlive, the logging
			// flags and the IdleTimeout stored in localTransportParams keep their current values.
			connectionTimeout = 0;
			useBidirectionalStream = true;
			maxCloseDelay = 3;
			InitializeState();
		}

		public void DisconnectIfConnected()
		{
			if (!IsConnected())
			{
				return;
			}
			
			// Action 1 sends CONNECTION_CLOSE with error code 0; when the state is not 4, nothing
			// is sent and no callback fires.
			RunAction(1);
		}

		public long OpenStream()
		{
			// The direction follows the UseBidirectionalStream setting. The manager returns null
			// when the stream limit is reached, and that null becomes error 202.
			QuicStream stream = streamManager.h(useBidirectionalStream, IsClient());
			
			if (stream == null)
			{
				throw new As4Exception(202, "The number of streams created exceeded the maximum allowed value");
			}
			
			long streamId = stream.A();
			
			return streamId;
		}

		public long OpenUnidirectionalStream()
		{
			QuicStream stream = streamManager.h(false, IsClient());
			
			if (stream == null)
			{
				throw new As4Exception(202, "The number of streams created exceeded the maximum allowed value");
			}
			
			long streamId = stream.A();
			
			return streamId;
		}

		public void SendOnStream(long streamId, byte[] data, int offset, int length)
		{
			// Null or empty data returns without queuing anything, so a FIN with no payload cannot
			// be sent through this method; QueueStreamWrite accepts it.
			if (data == null || data.Length == 0)
			{
				return;
			}
			
			QueueStreamWrite(streamId, data, offset, length, false);
		}

		public void QueueStreamWrite(long streamId, byte[] data, int offset, int length, bool fin)
		{
			// The pending fields are written and read under the same lock. RunAction locks edu
			// again, which C# monitors allow on the same thread.
			lock (edu)
			{
				pendingStreamId = streamId;
				pendingData = data;
				pendingOffset = offset;
				pendingLength = length;
				pendingFin = fin;
				
				RunAction(2);
			}
		}

		public void SendSynchronously(long streamId, byte[] data, int offset, int length, bool fin)
		{
			// The finally block clears the flag even when the write throws, so later writes are
			// not forced onto the direct path.
			synchronousSend = true;
			
			try
			{
				QueueStreamWrite(streamId, data, offset, length, fin);
			}
			finally
			{
				synchronousSend = false;
			}
			
		}

		public void ResetStream(long streamId, long errorCode)
		{
			pendingStreamId = streamId;
			pendingErrorCode = errorCode;
			
			RunAction(4);
		}

		public void Connect(string host, int port)
		{
			if (IsConnected())
			{
				return;
			}
			
			// The remote host and port are handed to the base class before connecting, and
			// ReceivePacket does the same for every datagram.
			uC(host);
			
			uF(port);
			
			RunAction(0);
			// State 8 means a VersionNegotiation packet chose another version and ended the first
			// attempt's wait. One more attempt runs with the new version, and no further retry
			// follows.
			if (state == 8)
			{
				RunAction(0);
			}
			
		}

		internal override void CheckIdleTimeout(int elapsed)
		{
			base.CheckIdleTimeout(elapsed);
			
			// Applies only after peer parameters give a positive limit and some activity has been
			// recorded. For example, idleTimeout 30000 and last activity at 100000 throw once the
			// clock passes 130000. lastActivityTime is zeroed first, so the error is raised once
			// until new activity sets it again.
			if (idleTimeout > 0 && lastActivityTime > 0)
			{
				if (idleTimeout + lastActivityTime < ArrayCopier.r())
				{
					lastActivityTime = 0;
					throw new As4Exception(1005, "Idle timeout");
				}
				
			}
			
		}

		protected internal override string GetConfigValue(ConfigReader2 reader)
		{
			// Each key follows the same pattern: when reader.q() is false the current value is
			// returned as text, and otherwise a new value is parsed (E for numbers, W for
			// booleans) and "" is returned.
			if (reader.k("ConnectionTimeout"))
			{
				if (!reader.q())
				{
					return "" + connectionTimeout;
				}
				
				// Given in seconds; RunAction multiplies it by 1000 to get its connect deadline.
				connectionTimeout = reader.E();
				return "";
			}
			
			if (reader.k("IdleTimeout"))
			{
				if (!reader.q())
				{
					return "" + localTransportParams.gvb;
				}
				
				// IdleTimeout is stored in the local transport parameters, which InitializeState
				// does not recreate, so it survives reconnects and is offered to the peer in the
				// next ClientHello.
				localTransportParams.gvb = reader.E();
				return "";
			}
			
			if (reader.k("KeepAlive"))
			{
				if (!reader.q())
				{
					return keepAlive ? "True" : "False";
				}
				
				keepAlive = reader.W();
				return "";
			}
			
			if (reader.k("LogCongestionControl"))
			{
				if (!reader.q())
				{
					return logCongestionControl ? "True" : "False";
				}
				
				logCongestionControl = reader.W();
				return "";
			}
			
			if (reader.k("LogFlowControl"))
			{
				if (!reader.q())
				{
					return logFlowControl ? "True" : "False";
				}
				
				logFlowControl = reader.W();
				return "";
			}
			
			if (reader.k("LogRTT"))
			{
				if (!reader.q())
				{
					return logRtt ? "True" : "False";
				}
				
				logRtt = reader.W();
				return "";
			}
			
			if (reader.k("LogLossDetection"))
			{
				if (!reader.q())
				{
					return logLossDetection ? "True" : "False";
				}
				
				logLossDetection = reader.W();
				return "";
			}
			
			if (reader.k("LogReceivedPackets"))
			{
				if (!reader.q())
				{
					return logReceivedPackets ? "True" : "False";
				}
				
				logReceivedPackets = reader.W();
				return "";
			}
			
			if (reader.k("UseBidirectionalStream"))
			{
				if (!reader.q())
				{
					return useBidirectionalStream ? "True" : "False";
				}
				
				useBidirectionalStream = reader.W();
				return "";
			}
			
			if (reader.k("MaxCloseDelay"))
			{
				if (!reader.q())
				{
					return "" + maxCloseDelay;
				}
				
				maxCloseDelay = reader.E();
				return "";
			}
			
			if (reader.k("EnabledCipherSuites"))
			{
				if (!reader.q())
				{
					return cryptoContext.A();
				}
				
				cryptoContext.u(reader.P());
				return "";
			}
			
			// The SSLNegotiated* keys can only be read: a set request, or any key not handled
			// above, goes to the base class.
			if (reader.q() || !reader.k("SSLNegotiatedVersion") && !reader.k("SSLNegotiatedCipher") && !reader.k("SSLNegotiatedCipherEncAlg") && !reader.k("SSLNegotiatedCipherSuite") && !reader.k("SSLNegotiatedKeySize") && !reader.k("SSLNegotiatedKeyExchange") && !reader.k("SSLNegotiatedKeyExchangeSize"))
			{
				return base.GetConfigValue(reader);
			}
			
			Hashtable negotiated = null;
			if (cryptoContext != null)
			{
				negotiated = cryptoContext.xx();
			}
			
			if (negotiated == null)
			{
				return "";
			}
			
			// SSLNegotiatedCipherEncAlg has no entry of its own and is answered from the
			// SSLNegotiatedCipher entry.
			if (reader.k("SSLNegotiatedCipherEncAlg") && negotiated.ContainsKey("SSLNegotiatedCipher"))
			{
				return (string)DictionaryHelper.D(negotiated, "SSLNegotiatedCipher");
			}
			
			if (negotiated.ContainsKey(reader.F()))
			{
				return (string)DictionaryHelper.D(negotiated, reader.F());
			}
			
			return "";
		}

		protected internal bool IsClient()
		{
			bool value = isClient;
			return value;
		}

		protected internal bool IsServer()
		{
			bool value = !isClient;
			return value;
		}

		public override void ReceivePacket(byte[] data, string host, int port)
		{
			try
			{
				PacketBuffer buffer = new PacketBuffer(data);
				
				uC(host);
				uF(port);
				
				// Only the client role processes datagrams here; the host and port above are still
				// recorded for a server.
				if (!IsClient())
				{
					return;
				}
				
				// A datagram can hold several coalesced packets, so parsing repeats until the
				// buffer has no bytes left.
				while (buffer.h() > 0)
				{
					if (!handshakeComplete)
					{
						int headerType = Packet.PeekHeaderType(buffer);
						// Until the handshake completes, a packet whose keys are not yet available
						// makes the whole datagram go to the matching queue, and the rest of it is
						// not parsed now. OnKeyAvailable replays it later.
						if (headerType == 0xe0 && !cryptoContext.xN())
						{
							queuedHandshakePackets.Add(StringHelper.u(data));
							LogDebug("Queueing handshake packet ("+data.Length+"bytes) for later decryption");
							return;
						}
						
						if (headerType == 0x40 && !cryptoContext.xq())
						{
							queuedAppPackets.Add(StringHelper.u(data));
							LogDebug("Queueing app packet ("+data.Length+"bytes) for later decryption");
							return;
						}
						
					}
					
					Packet packet = null;
					try
					{
						packet = Packet.ParsePacket(buffer, cryptoContext);
					}
					catch (Exception ex)
					{
						// A parse failure is reported and stops this datagram. Exceptions from
						// HandlePacket, such as a peer CONNECTION_CLOSE, reach VVO instead.
						CloseWithError(As4Exception.v(ex), "Failed to parse the received packet: " + As4Exception.t(ex));
						return;
					}
					
					HandlePacket(packet);
				}
			
			}
			catch (Exception ex)
			{
				VVO(ex);
			}
			
		}

		private void RunAction(int action)
		{
			lock (edu)
			{
				// All actions run one at a time under edu, and HT runs before each. Codes: 0
				// connects, 1 disconnects, 2 writes the pending stream data, 4 resets the pending
				// stream.
				HT();
				switch (action)
				{
					case 0:
						{
							if (IsConnected())
							{
								return;
							}
							
							LogInfo("Start to connect to the remote server");
							InitializeState();
							// The deadline defaults to 60 s. A positive ConnectionTimeout takes
							// precedence, otherwise XZ() if positive, both in seconds;
							// ConnectionTimeout 10 gives now + 10000.
							long deadline = (ArrayCopier.r() + 60000);
							if (connectionTimeout > 0)
							{
								deadline = ArrayCopier.r() + (connectionTimeout * 1000);
							}
							else
							{
								if (XZ() > 0)
								{
									deadline = ArrayCopier.r() + (XZ() * 1000);
								}
								
							}
							
							state = 1;
							// The sender thread is started only when VKy() is false; VOb(true)
							// runs before it so the base is set up first.
							if (!VKy())
							{
								VOb(true);
								StartSenderThread();
							}
							
							// With state 1 this queues the first Initial carrying the ClientHello
							// in pendingPackets, where the sender thread picks it up.
							QueueCryptoFrames(null);
							// The loop ends when HANDSHAKE_DONE sets state 4, when the deadline
							// passes, or when version negotiation sets state 8, which leaves the
							// cleanup to the retry in Connect.
							while (!IsConnected() && ArrayCopier.r() < deadline && state != 8)
							{
								HO();
							}
							if (state == 8)
							{
								break;
							}
							
							if (!IsConnected())
							{
								StopSenderThread();
								VOb(false);
								throw new As4Exception(201, "Connection timeout");
							}
							
							LogInfo("Connected to the remote server successfully");
							break;
						}
					case 2:
						{
							if (!IsConnected())
							{
								throw new As4Exception(1006, "Action impossible while not connected.");
							}
							
							var stream = streamManager.B(pendingStreamId);
							if (stream == null)
							{
								throw new As4Exception(202, "invalid stream id");
							}
							
							// WriteDirect is taken when synchronousSend is set or XZ() is not
							// positive; otherwise WriteBlocking waits until the stream accepts all
							// the data.
							if (!(!synchronousSend && XZ() > 0))
							{
								WriteDirect(stream, pendingData, pendingOffset, pendingLength, pendingFin);
							}
							else
							{
								WriteBlocking(stream, pendingData, pendingOffset, pendingLength, pendingFin);
							}
							
							break;
						}
					case 4:
						{
							LogInfo("Close stream: " + pendingStreamId + ", Error: " + pendingErrorCode);
							var stream = streamManager.B(pendingStreamId);
							if (stream == null)
							{
								throw new As4Exception(202, "invalid stream id");
							}
							
							// When stream.it() holds, the reset is queued on the stream and
							// scheduled. HO is then called until the sender has emitted the
							// closing frames and removed the stream from the manager.
							if (stream.it())
							{
								stream.i(pendingErrorCode);
								ScheduleStream(stream);
								
								while (streamManager.B(stream.A()) != null)
								{
									HO();
								}
							}
							
							streamManager.v(stream.A());
							break;
						}
					case 1:
						{
							LogInfo("Start to disconnect from the remote server");
							// Frame type 29 is the same code that HandlePacket routes to
							// CloseConnection, with error code 0 and no reason.
							ConnectionCloseFrame closeFrame = new ConnectionCloseFrame(29, 0L, "", 0);
							CloseConnection(true, closeFrame);
							LogInfo("Disconnect from the remote server successfully");
							break;
						}
				}
			}
		}

		private void WriteBlocking(QuicStream stream, byte[] data, int offset, int length, bool fin)
		{
			int written = 0;
			
			while (true)
			{
				// Exits only when every byte has been handed over, or stream.ii() holds, and
				// stream.iD() is false. Until then it keeps calling HO so the data can leave
				// before the method returns.
				if (written >= length || stream.ii())
				{
					if (stream.iD())
					{
						HO();
					}
					else
					{
						break;
					}
					
				}
				else
				{
					try
					{
						ScheduleStream(stream);
						// The stream may take only part of the data; written advances by
						// stream.ie(), so the next pass resumes from offset + written.
						stream.i(data, offset + written, length - written, fin);
					}
					catch (As4Exception ex)
					{
						// Code 0x87 means wait and retry: HO is called until stream.iN() holds.
						// Any other error propagates to the caller.
						if (ex.N() != 0x87)
						{
							throw ex;
						}
						
						while (!stream.iN())
						{
							HO();
						}
						
					}
					
					written += stream.ie();
				}
				
			}
			
		}

		private void WriteDirect(QuicStream stream, byte[] data, int offset, int length, bool fin)
		{
			// The stream is scheduled before the write so the sender thread will look at it; a
			// 0x87 error is not retried here and goes to the caller.
			ScheduleStream(stream);
			
			stream.i(data, offset, length, fin);
		}

		private void Discard(string message)
		{
		}

		private void CloseConnection(bool local, ConnectionCloseFrame closeFrame)
		{
			try
			{
				// The state is captured before StopSenderThread, because that call sets state to 0
				// and would hide a close already in progress.
				int priorState = state;
				StopSenderThread();
				if (local)
				{
					// The sender thread is already stopped, so the CONNECTION_CLOSE goes out from
					// this thread and state 5 marks the local close.
					SendPacket((Packet)CreateShortPacket(closeFrame));
					state = 5;
				}
				else
				{
					// A peer close that arrives during this side's own close is absorbed. Any
					// other peer close throws its error code, and the finally block still runs the
					// cleanup and OnDisconnected.
					if (!IsConnected() && priorState == 5)
					{
						return;
					}
					
					throw new As4Exception((int)closeFrame.ErrorCode, closeFrame.DescribeError());
				}
				
				// The wait is three times the value rttEstimator.L derives from the peer's w
				// parameter (0 when none arrived), capped at maxCloseDelay seconds. For example,
				// an L of 400 gives 1200 ms, and MaxCloseDelay 1 cuts that to 1000.
				long closeDelay = 3 * rttEstimator.L((GetPeerTransportParams() == null ? 0 : GetPeerTransportParams().w));
				if (maxCloseDelay >= 0 && closeDelay > maxCloseDelay * 1000)
				{
					closeDelay = maxCloseDelay * 1000;
				}
				
				long deadline = ((long)closeDelay + ArrayCopier.r());
				
				while (ArrayCopier.r() < deadline)
				{
					HO();
				}
			}
			finally
			{
				// Each cleanup step has its own try so a failure in one does not skip the other.
				// State 7 and OnDisconnected are reached on every path, including the thrown peer
				// close.
				try
				{
					streamManager.h();
				}
				catch (Exception)
				{
				}
				
				try
				{
					base.VOb(false);
				}
				catch (Exception)
				{
				}
				
				state = 7;
				OnDisconnected((int)closeFrame.ErrorCode, StringHelper.qW(closeFrame.ReasonBytes));
			}
			
		}

		private void HandlePacket(Packet packet)
		{
			if (XX() >= 2)
			{
				LogVerbose("<==" + packet.ToString());
			}
			
			// Initial packets with no frames, or arriving after the Initial key was discarded, are
			// dropped before any frame is read; otherwise their packet number is passed to
			// connectionIds.E.
			if (packet is InitialPacket)
			{
				if (packet.GetFrameCount() == 0)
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
				connectionIds.E(initial.GetPacketNumber());
			}
			else
			{
				if (packet is RetryPacket)
				{
					// Only one Retry is accepted, and only while the first Initial is outstanding
					// (state 1).
					RetryPacket retry = (RetryPacket)packet;
					if (state != 1)
					{
						CloseWithError(1002, "Ignore duplicated RETRY packet.");
						return;
					}
					
					// The expected tag is computed by cryptoContext.M from the original
					// destination connection id and the Retry header; on a mismatch the packet is
					// dropped with no other effect.
					byte[] header = retry.GetRetryHeader();
					byte[] integrityTag = retry.GetEncodedLength();
					byte[] originalConnectionId = connectionIds.u();
					byte[] expectedTag = cryptoContext.M(originalConnectionId, header);
					if (!BufferUtils.N(integrityTag, expectedTag))
					{
						Discard("Failed to verify RETRY INTEGRITY TAG. Abort the connection.");
						return;
					}
					
					// An accepted Retry restarts packet numbering.
					packetNumbers = new PacketNumberState(this);
					connectionIds.E(retry.GetPacketNumber());
					// The token goes into every later Initial, and state 2 makes QueueCryptoFrames
					// build a fresh ClientHello Initial.
					retryToken = retry.GetRetryToken();
					state = 2;
					
					QueueCryptoFrames(null);
					return;
				}
				else
				{
					if (packet is HandshakePacket)
					{
						if (handshakeKeyDiscarded)
						{
							LogVerbose("Receive Handshake packet after the HandshakeKey has been discarded, drop it");
							return;
						}
						
						// The first Handshake packet moves the state to 3 before its frames are
						// read.
						state = 3;
					}
					else
					{
						if (!(packet is ShortHeaderPacket))
						{
							if (packet is VersionNegotiationPacket)
							{
								long[] offeredVersions = ((VersionNegotiationPacket)packet).GetFlags();
								
								long selectedVersion = SelectVersion(offeredVersions);
								if (selectedVersion >= 0)
								{
									// Being offered the version already in use is treated as an
									// invalid negotiation and throws. A different match sets the
									// version and state 8 and returns without reading frames, so
									// the Connect retry uses it.
									if (selectedVersion == version)
									{
										throw new As4Exception(1999, "Invalid supported versions in VersionNegotiation packet");
									}
									
									LogVerbose("Current QUIC version is not supported by the server: " + version);
									LogVerbose("Reconnect to the server with a different version: " + selectedVersion);
									
									SetVersion((int)selectedVersion);
									state = 8;
									return;
								}
								
								throw new As4Exception(1999, "Unsupported QUIC version");
							}
							
						}
					}
				}
			}
			
			var frames = packet.GetFrames();
			
			for (int index = 0; index < frames.Count; index++)
			{
				Frame frame = (Frame)frames[index];
				// frame.E() gives the type code, and the log messages name the frames by code.
				// PADDING (0) and PING (1) need no action here.
				switch (frame.E())
				{
					case 0: break;
					case 1: break;
					case 2:
						{
							// An ACK in a Handshake packet (type code 1) sets handshakeAcked,
							// which makes IsReadyToSend true for a client before HANDSHAKE_DONE.
							if (packet.GetPacketTypeCode() == 1)
							{
								handshakeAcked = true;
							}
							
							packetNumbers.M(packet.GetPacketTypeCode(), (AckFrame)frame, ArrayCopier.r());
							break;
						}
					case 3:
						{
							CloseWithError(1999, "Receive unsupported frame: ACK_ECN");
							break;
						}
					case 4:
						{
							ResetStreamFrame resetFrame = (ResetStreamFrame)frame;
							QuicStream stream = streamManager.B(resetFrame.r);
							if (stream == null)
							{
								CloseWithError(1001, "Received a RESET_STREAM for an unknown stream: " + resetFrame.r);
							}
							else
							{
								stream.P(resetFrame);
							}
							
							break;
						}
					case 5:
						{
							StopSendingFrame stopFrame = (StopSendingFrame)frame;
							// packetNumbers.j is queried before the stream check. For a known
							// stream its list goes through ProcessAckFrames, and the stream is
							// then dropped from both scheduling collections so the sender builds
							// no more data for it.
							AssertionList acked = packetNumbers.j(stopFrame.e);
							QuicStream stream = streamManager.B(stopFrame.e);
							if (stream == null)
							{
								CloseWithError(1001, "Received a STOP_SENDING for an unknown stream: " + stopFrame.e);
							}
							else
							{
								ProcessAckFrames(acked);
								stream.N(stopFrame);
								pendingStreamIds.Remove(stream.A());
								for (int i = 0; i < pendingStreams.Count; i++)
								{
									QuicStream pending = (QuicStream)pendingStreams[i];
									if (pending.A() == stream.A())
									{
										pendingStreams.RemoveAt(i);
										break;
									}
								}
							}
							
							break;
						}
					case 6:
						{
							CryptoFrame cryptoFrame = (CryptoFrame)frame;
							if (packet is InitialPacket || packet is HandshakePacket)
							{
								CryptoStreamBuffer cryptoBuffer = (packet is InitialPacket ? initialCryptoBuffer : handshakeCryptoBuffer);
								// Result -1 means duplicate data and 1 means data held for a gap.
								// Any other result makes N() return the contiguous bytes, which go
								// to the TLS context.
								int result = cryptoBuffer.i(cryptoFrame.v, cryptoFrame.W);
								if (result == -1)
								{
									LogVerbose("Duplicated Crypto frame: " + cryptoFrame.ToString());
								}
								else if (result == 1)
								{
									LogVerbose("Out of order Crypto frame: " + cryptoFrame.ToString());
								}
								else
								{
									byte[] cryptoData = cryptoBuffer.N();
									cryptoContext.G(cryptoData);
									
									// The handshake key is announced when the Initial buffer's i()
									// equals the length just handed over, and OnKeyAvailable(1)
									// then replays queued Handshake datagrams.
									if (packet is InitialPacket && initialCryptoBuffer.i() == cryptoData.Length)
									{
										OnKeyAvailable(1);
									}
									
									if (packet is HandshakePacket)
									{
										// Handshake CRYPTO data is taken to include the peer's
										// transport parameters, which are read and applied each
										// time such data is delivered.
										ApplyPeerTransportParams();
									}
								}
								
							}
							
							if (packet is ZeroRttPacket)
							{
								OnError(1001, "Ignore CRYPTO frame in the 0RTT packet.");
							}
							
							break;
						}
					case 7:
						{
							if (IsClient())
							{
								LogVerbose("Receive NEW_TOKEN frame, ignore it");
							}
							else
							{
								OnError(1001, "Ignore NEW_TOKEN frame sent by the client.");
							}
							
							break;
						}
					// Codes 8 to 15 are one STREAM frame class whose flag bits differ. The
					// continue statements below skip to the next frame in the packet, not out of
					// the switch.
					case 8:
					case 9:
					case 10:
					case 11:
					case 12:
					case 13:
					case 14:
					case 15:
						{
							StreamFrame streamFrame = (StreamFrame)frame;
							QuicStream stream = streamManager.B(streamFrame.gvz);
							if (stream == null)
							{
								// Frames for a stream the manager reports as old through L are
								// ignored rather than reopening it.
								if (streamManager.L(streamFrame.gvz))
								{
									LogVerbose("Recv STREAM frame for an old stream: " + streamFrame.gvz + ", ignore it");
									continue;
								}
								
								LogVerbose("Open stream: " + streamFrame.gvz);
								stream = streamManager.N(streamFrame.gvz);
								if (stream == null)
								{
									LogVerbose("Cannot create the stream for '" + streamFrame.gvz + "'");
									continue;
								}
							}
							
							if (!(streamFrame.N() && streamFrame.f != 0L))
							{
								OnStreamFinished(streamFrame.gvz);
							}
							
							if (streamFrame.I.Length > 0)
							{
								byte[] received = stream.A(streamFrame);
								if (received != null)
								{
									OnStreamData(streamFrame.gvz, received, 0, received.Length);
								}
								
								// The receive flow controller is credited with the full frame
								// length even when A() returns null and nothing is delivered yet.
								stream.D().OnBytesConsumed(streamFrame.I.Length);
							}
							
							if (streamFrame.v())
							{
								// When the frame's v() holds and stream.B() is 3, the stream is
								// reported closed and removed; afterwards L() lets later frames
								// for it be ignored.
								if (stream.B() == 3)
								{
									OnStreamClosed(streamFrame.gvz);
									streamManager.v(streamFrame.gvz);
								}
							}
							
							break;
						}
					case 16:
						{
							MaxDataFrame maxDataFrame = (MaxDataFrame)frame;
							flowController.UpdateSendWindow(maxDataFrame.B);
							break;
						}
					case 17:
						{
							MaxStreamDataFrame maxStreamDataFrame = (MaxStreamDataFrame)frame;
							var stream = streamManager.B(maxStreamDataFrame.T);
							if (stream == null)
							{
								CloseWithError(1001, "Received a MAX_STREAM_DATA for an unknown stream: " + maxStreamDataFrame.T);
							}
							else
							{
								stream.D().UpdateSendWindow(maxStreamDataFrame.K);
							}
							
							break;
						}
					case 18:
						{
							MaxStreamsFrame maxStreamsFrame = (MaxStreamsFrame)frame;
							// Codes 18 and 19 adjust the two separate stream limits (t/s and G/E).
							// A value that does not raise the current limit is ignored.
							if (maxStreamsFrame.H > streamManager.t())
							{
								streamManager.s(maxStreamsFrame.H);
							}
							else
							{
								LogVerbose("Received a MAX_STREAMS frame that does not increase the stream limit, ignore it");
							}
							
							break;
						}
					case 19:
						{
							MaxStreamsFrame maxStreamsFrame = (MaxStreamsFrame)frame;
							if (maxStreamsFrame.H > streamManager.G())
							{
								streamManager.E(maxStreamsFrame.H);
							}
							else
							{
								LogVerbose("Received a MAX_STREAMS frame that does not increase the stream limit, ignore it");
							}
							
							break;
						}
					case 20:
						{
							// The peer says it is blocked; a MAX_DATA frame is queued only if the
							// connection flow controller decides an update is due.
							if (flowController.ShouldSendWindowUpdate())
							{
								SendWindowUpdate(false, -1);
							}
							else
							{
								LogVerbose("Received a DATA_BLOCKED frame, but the receive window is large enough, ignore it");
							}
							
							break;
						}
					case 21:
						{
							StreamDataBlockedFrame blockedFrame = (StreamDataBlockedFrame)frame;
							var stream = streamManager.B(blockedFrame.W);
							if (stream == null)
							{
								CloseWithError(1001, "Received a STREAM_DATA_BLOCKED for an unknown stream: " + blockedFrame.W);
							}
							else if (stream.D().ShouldSendWindowUpdate())
							{
								SendWindowUpdate(true, blockedFrame.W);
							}
							else
							{
								LogVerbose("Received a STREAM_DATA_BLOCKED frame for stream: " + blockedFrame.W + ", but the receive window is large enough, ignore it");
							}
							
							break;
						}
					case 22:
						{
							OnError(1999, "Received STREAMS_BLOCKED frame");
							break;
						}
					case 23:
						{
							OnError(1999, "Received STREAMS_BLOCKED frame");
							break;
						}
					case 24:
						{
							NewConnectionIdFrame newIdFrame = (NewConnectionIdFrame)frame;
							// The new id is stored with its sequence number.
							connectionIds.r(newIdFrame.ConnectionId, newIdFrame.SequenceNumber);
							break;
						}
					case 25:
						{
							CloseWithError(1999, "Receive unsupported frame: RETIRE_CONN_ID");
							break;
						}
					case 26:
						{
							CloseWithError(1999, "Receive unsupported frame: PATH_CHALLENGE");
							break;
						}
					case 27:
						{
							CloseWithError(1999, "Receive unsupported frame: PATH_RESPONSE");
							break;
						}
					case 28:
					case 29:
						{
							ConnectionCloseFrame closeFrame = (ConnectionCloseFrame)frame;
							// A peer close throws from CloseConnection unless this side is already
							// closing, so the remaining frames and the steps after this loop are
							// skipped.
							CloseConnection(false, closeFrame);
							break;
						}
					case 30:
						{
							if (IsClient())
							{
								// Marking the handshake complete discards the Handshake keys.
								// State 4 ends the wait in RunAction, and OnClosed is raised with
								// 0 and "OK".
								MarkHandshakeComplete();
								state = 4;
								
								OnClosed(0, "OK");
								break;
							}
							
							OnError(1001, "Ignore HANDSHAKE_DONE frame sent by the client.");
							break;
						}
				}
			}
			// Every processed packet is reported to the loss detector. A positive idle limit also
			// refreshes the activity time and sets lastReceiveTime, so the next ack-eliciting send
			// refreshes it again.
			lossDetector.o(packet);
			if (idleTimeout > 0)
			{
				lastActivityTime = ArrayCopier.r();
				lastReceiveTime = lastActivityTime;
			}
			
		}

		private long SelectVersion(long[] offeredVersions)
		{
			// The outer loop runs over the peer's list, so the peer's preference decides. Offers
			// {7, 1} against a list holding 1 but not 7 return 1; -1 means no overlap.
			for (var i = 0; i < offeredVersions.Length; i++)
			{
				for (var j = 0; j < supportedVersions.Length; j++)
				{
					if (offeredVersions[i] == supportedVersions[j])
					{
						return offeredVersions[i];
					}
					
				}
				
			}
			
			return -1;
		}

		public void CloseWithError(int code, string message)
		{
			// Reports through OnError and logs at INFO level; it does not stop the sender or
			// change the state, so processing continues after it.
			OnError(code, message);
			LogInfo("ERROR: " + message);
		}

		public void LogDebug(string message)
		{
			// Verbosity thresholds from XX(): 1 allows INFO, 2 VERB and 3 DEBUG messages.
			if (XX() >= 3)
			{
				OnLogMessage(3, message, "DEBUG");
			}
			
		}

		public void LogVerbose(string message)
		{
			if (XX() >= 2)
			{
				OnLogMessage(2, message, "VERB");
			}
			
		}

		public void LogInfo(string message)
		{
			if (XX() >= 1)
			{
				OnLogMessage(1, message, "INFO");
			}
			
		}

		public bool ShouldLogCongestion()
		{
			// The topic flags take effect only when fwx is at least 3; each defaults to true and
			// can be set through GetConfigValue.
			bool value = (fwx >= 3 && logCongestionControl);
			return value;
		}

		public bool ShouldLogFlow()
		{
			bool value = (fwx >= 3 && logFlowControl);
			return value;
		}

		public bool ShouldLogRtt()
		{
			bool value = (fwx >= 3 && logRtt);
			return value;
		}

		public bool ShouldLogLoss()
		{
			bool value = (fwx >= 3 && logLossDetection);
			return value;
		}

		public bool ShouldLogReceived()
		{
			bool value = (fwx >= 3 && logReceivedPackets);
			return value;
		}

		private void StartSenderThread()
		{
			senderThread = new Thread(SenderLoop);
			// Whether the thread keeps the process alive follows the base class's w setting.
			senderThread.IsBackground = base.w;
			senderThread.Name = "QUIC-Sender-Thread";
			senderThread.Start();
		}

		private void StopSenderThread()
		{
			// Setting state to 0 ends SenderLoop's outer check. The loop then clears senderThread
			// as it exits, which ends the HO loop here; nothing else in this code sets it to null.
			state = 0;
			
			lock (edu)
			{
				while (senderThread != null)
				{
					HO();
				}
			}
		}

		private void SenderLoop()
		{
			// The state is read outside the lock, so the loop notices StopSenderThread at the
			// start of its next pass.
			while (state != 0)
			{
				lock (edu)
				{
					QueueBlockedFrames();
					QueueAcks();
					CheckLossTimer();
					
					bool sent = false;
					// With no probe request, at most one space sends per pass because || stops at
					// the first success, with Initial first, then Handshake, then application
					// data. Before the handshake completes only a queued ACK can go in a short
					// packet.
					switch (pendingProbe)
					{
						case 0:
							sent = SendSpace(0, false);
							sent = (sent || SendSpace(1, false));
							if (handshakeComplete)
							{
								sent = sent || SendSpace(2, false);
							}
							else
							{
								sent = sent || SendAckOnly();
							}
							
							break;
						case 1:
							sent = SendSpace(0, true);
							break;
						case 2:
							sent = SendSpace(1, true);
							break;
						case 3:
							sent = SendSpace(2, true);
							break;
					}
					pendingProbe = 0;
					
					// Keep-alive sends a PING only when nothing else went, KeepAlive is on and
					// expiry is less than a second away. For example, idleTimeout 30000, last
					// activity 100000 and clock 129500 leave 500 ms, so a probe is sent.
					if (!(sent || idleTimeout <= 0 || lastActivityTime <= 0 || !keepAlive))
					{
						long remaining = idleTimeout + lastActivityTime - ArrayCopier.r();
						if (!(remaining <= 0 || remaining >= 1000))
						{
							sent = SendSpace(2, true);
						}
						
					}
					
					if (!sent)
					{
						var delay = GetSendDelay();
						if (delay > 0)
						{
							// When idle, the lock object and the delay in milliseconds from
							// GetSendDelay are passed to DictionaryHelper.i; a delay of 0 skips
							// it.
							DictionaryHelper.i(edu, delay);
						}
					}
				}
				
			}
			
			LogDebug("Sender thread exited.");
			senderThread = null;
		}

		private int GetSendDelay()
		{
			// No delay during the handshake, so handshake packets and acks are rebuilt on every
			// pass.
			if (!handshakeComplete)
			{
				return 0;
			}
			
			long lossTime = lossDetector.j();
			if (lossTime == 0)
			{
				return 20;
			}
			
			// Waits at most 20 ms, less when the loss time is recent: a loss time 8 ms ago gives
			// 8. A loss time in the future gives a negative value, and the caller then skips the
			// wait.
			return System.Math.Min(20, (int)(ArrayCopier.r() - lossTime));
		}

		private bool SendSpace(int space, bool probe)
		{
			bool sent = false;
			// Spaces are 0 for Initial, 1 for Handshake and 2 for application data. When a probe
			// is requested and nothing was sent, SendProbe always sends a PING, so the result is
			// true.
			if (space == 0 || space == 1)
			{
				sent = SendHandshakeSpace(space, probe);
			}
			else
			{
				if (space == 2)
				{
					sent = SendApplicationData();
				}
				
			}
			
			if (sent)
			{
				return true;
			}
			
			if (!probe)
			{
				return false;
			}
			
			SendProbe(space);
			
			return true;
		}

		private bool SendAckOnly()
		{
			AckFrame ack = null;
			// Takes the most recently queued ACK frame from the end of the list; CreateShortPacket
			// may still append a fresh ACK from the loss detector.
			for (var i = pendingFrames.Count - 1; i >= 0; i--)
			{
				var frame = (Frame)pendingFrames[i];
				if (frame is AckFrame)
				{
					ack = (AckFrame)frame;
					pendingFrames.RemoveAt(i);
					break;
				}
				
			}
			
			if (ack == null)
			{
				return false;
			}
			
			var packet = CreateShortPacket(ack);
			
			SendPacket(packet);
			return true;
		}

		private bool SendHandshakeSpace(int space, bool probe)
		{
			int index = FindPacket(pendingPackets, space);
			if (index < 0)
			{
				if (!probe)
				{
					return false;
				}
				
				// With no queued packet for this space, a probe resends a packet returned by
				// packetNumbers.s. It drops that packet's last ACK frame and wraps the rest in a
				// new packet with a new number; null means nothing is unacknowledged.
				var sentInfo = packetNumbers.s(space);
				if (sentInfo == null)
				{
					return false;
				}
				
				// The new packet is appended, so the index recorded before the Add points at it.
				index = pendingPackets.Count;
				
				var frames = sentInfo.E().GetFrames();
				for (int i = frames.Count - 1; i >= 0; i--)
				{
					if (frames[i] is AckFrame)
					{
						frames.RemoveAt(i);
						break;
					}
					
				}
				
				Packet resent;
				if (space != 0)
				{
					resent = CreateHandshakePacket(frames);
				}
				else
				{
					resent = CreateInitialPacket(frames);
				}
				
				if (ShouldLogLoss())
				{
					LogDebug("PTO timeout during handshake, resent an unacked packet: " + sentInfo.E().ToString());
				}
				
				pendingPackets.Add(resent);
			}
			
			Packet packet = (Packet)pendingPackets[index];
			pendingPackets.RemoveAt(index);
			
			SendPacket(packet);
			return true;
		}

		private bool SendApplicationData()
		{
			ShortHeaderPacket packet = BuildApplicationPacket();
			
			if (packet == null)
			{
				return false;
			}
			
			SendPacket(packet);
			return true;
		}

		private ShortHeaderPacket BuildApplicationPacket()
		{
			// The size budget is 1200 bytes, or the congestion window if smaller: a window of 900
			// gives 900. A window of 0 or less allows only a single ACK frame.
			int maxSize = 1200;
			int size = 0;
			var frames = new AssertionList();
			bool congestionLimited = false;
			
			long congestionWindow = congestionController.N();
			if (!(congestionWindow > 0))
			{
				congestionLimited = true;
			}
			else
			{
				if (!(congestionWindow >= maxSize))
				{
					maxSize = (int)congestionWindow;
				}
				
			}
			
			// Frames are taken newest first, and the first frame that does not fit stops the scan
			// instead of being skipped.
			for (var i = pendingFrames.Count - 1; i >= 0; i--)
			{
				var frame = (Frame)pendingFrames[i];
				if (congestionLimited && !(frame is AckFrame))
				{
					continue;
				}
				
				var frameSize = frame.W();
				
				if (!(size + frameSize <= maxSize))
				{
					break;
				}
				
				frames.Add(frame);
				
				size += frameSize;
				
				pendingFrames.RemoveAt(i);
				
				if (congestionLimited)
				{
					break;
				}
				
			}
			
			if (flowController.GetAvailableSendCredit() > 0 && !congestionLimited && pendingStreams.Count > 0)
			{
				while (pendingStreams.Count > 0)
				{
					// Each stream needs 128 bytes of headroom. With 30 bytes of frames and a
					// budget of 900, the stream is offered up to 870.
					if (!(128 + size <= maxSize))
					{
						break;
					}
					
					int index = 0;
					var stream = (QuicStream)pendingStreams[index];
					// Skips streams with no stream-level credit and takes the first that has some;
					// if none has credit, the stream phase ends.
					while (stream.D().GetAvailableSendCredit() == 0)
					{
						index++;
						if (index >= pendingStreams.Count)
						{
							break;
						}
						
						stream = (QuicStream)pendingStreams[index];
					}
					
					if (index >= pendingStreams.Count)
					{
						break;
					}
					
					pendingStreams.RemoveAt(index);
					
					var available = maxSize - size;
					var streamFrame = stream.o(available);
					if (streamFrame != null)
					{
						frames.Add(streamFrame);
						
						size += streamFrame.W();
					}
					else
					{
						// No data frame and stream.ii() true mean the stream's closing frames from
						// t() are added; the stream is then reported closed and removed from the
						// manager.
						if (stream.ii())
						{
							var closingFrames = stream.t();
							
							for (var j = 0; j < closingFrames.Count; j++)
							{
								var closingFrame = (Frame)closingFrames[j];
								frames.Add(closingFrame);
								
								size += closingFrame.W();
							}
							
							OnStreamClosed(stream.A());
							streamManager.v(stream.A());
						}
						
					}
					
					// A stream rejoins the end of the list, which gives round robin, while it is
					// not closing and i() says data remains, or while it is closing and still
					// produced data. Otherwise it leaves the membership set too.
					if (!stream.ii() && stream.i() || stream.ii() && streamFrame != null)
					{
						pendingStreams.Add(stream);
					}
					else
					{
						pendingStreamIds.Remove(stream.A());
					}
				}
			}
			
			if (frames.Count == 0)
			{
				return null;
			}
			
			return CreateShortPacket(frames);
		}

		private void SendProbe(int space)
		{
			var frames = new AssertionList();
			frames.Add(new PingFrame());
			Packet packet = null;
			switch (space)
			{
				case 0:
					{
						// The Initial probe is padded toward the same 1200 used for other Initial
						// packets; Handshake and short probes get 3 bytes of padding.
						frames.Add(new PaddingFrame(1199));
						packet = CreateInitialPacket(frames);
						break;
					}
				case 1:
					{
						frames.Add(new PaddingFrame(3));
						packet = CreateHandshakePacket(frames);
						break;
					}
				case 2:
					{
						frames.Add(new PaddingFrame(3));
						packet = CreateShortPacket(frames);
						break;
					}
			}
			SendPacket(packet);
		}

		private void QueueBlockedFrames()
		{
			// TryMarkBlocked decides whether a DATA_BLOCKED frame is queued, for the connection
			// and for each scheduled stream.
			if (flowController.TryMarkBlocked())
			{
				QueueFrame(new DataBlockedFrame(flowController.GetBlockedOffset()));
			}
			
			for (var i = 0; i < pendingStreams.Count; i++)
			{
				var stream = (QuicStream)pendingStreams[i];
				if (stream.D().TryMarkBlocked())
				{
					QueueFrame(new StreamDataBlockedFrame(stream.A(), stream.D().GetBlockedOffset()));
				}
				
			}
			
		}

		private void QueueAcks()
		{
			// Before the handshake completes, the ACKs for Initial and Handshake each go in their
			// own packet because those spaces use their own packet types. The Initial one is
			// padded by CreateInitialPacket(Frame).
			if (handshakeComplete == false)
			{
				AckFrame initialAck = lossDetector.W(0, true);
				
				if (initialAck != null)
				{
					pendingPackets.Add(CreateInitialPacket(initialAck));
				}
				
				AckFrame handshakeAck = lossDetector.W(1, true);
				
				if (handshakeAck != null)
				{
					pendingPackets.Add(CreateHandshakePacket(handshakeAck));
				}
				
			}
			
			AckFrame appAck = lossDetector.W(2, true);
			
			if (appAck != null)
			{
				QueueFrame(appAck);
			}
			
		}

		private void CheckLossTimer()
		{
			// gvu is the loss deadline: 0 or less means none set, and packetNumbers.G() runs only
			// once the clock has passed it.
			var lossTime = packetNumbers.gvu;
			if (lossTime <= 0 || ArrayCopier.r() <= lossTime)
			{
				return;
			}
			
			packetNumbers.G();
		}

		public void QueueCryptoFrames(byte[] cryptoData)
		{
			Packet packet = null;
			switch (state)
			{
				case 1:
				case 2:
					{
						var frames = new AssertionList();
						// The current source connection id goes into the transport parameters
						// before the ClientHello is built from them.
						localTransportParams.gvf = connectionIds.r();
						LogVerbose("Transport Parameter: " + localTransportParams);
						
						var clientHello = cryptoContext.D(localTransportParams);
						var cryptoFrame = new CryptoFrame(0, clientHello);
						frames.Add(cryptoFrame);
						
						var ack = lossDetector.W(0, true);
						if (ack != null)
						{
							frames.Add(ack);
						}
						
						// Padding fills the Initial up to 1200 bytes: a 300-byte ClientHello with
						// a 20-byte ACK gets 880 bytes of padding.
						frames.Add(new PaddingFrame(1200 - clientHello.Length - (ack == null ? 0 : ack.W())));
						var initial = CreateInitialPacket(frames);
						
						// The Initial's destination connection id is handed to the crypto context
						// before the packet is queued.
						cryptoContext.C(initial.GetDestinationConnectionId());
						pendingPackets.Add(initial);
						break;
					}
				case 3:
					{
						var frames = new AssertionList();
						var cryptoFrame = new CryptoFrame(0, cryptoData);
						frames.Add(cryptoFrame);
						
						var ack = lossDetector.W(1, true);
						if (ack != null)
						{
							frames.Add(ack);
						}
						
						frames.Add(new PaddingFrame(1200 - cryptoData.Length - (ack == null ? 0 : ack.W())));
						var handshake = CreateHandshakePacket(frames);
						
						pendingPackets.Add(handshake);
						
						// Once a client queues its Handshake CRYPTO data, the Initial space is
						// dropped: pending Initial packets are removed and later Initial packets
						// are ignored.
						if (IsClient())
						{
							DiscardKeys(0);
						}
						
						break;
					}
				case 4:
					{
						// In state 4 a frameless short packet is built and sent at once instead of
						// being queued; other states add nothing.
						var shortPacket = new ShortHeaderPacket();
						shortPacket.SetConnectionId(connectionIds.u());
						shortPacket.SetPacketNumber(packetNumbers.gvs++);
						shortPacket.SetConnectionId(connectionIds.u());
						
						packet = shortPacket;
						SendPacket(packet);
						break;
					}
				
			}
		}

		private void SendPacket(Packet packet)
		{
			try
			{
				sendBuffer.VKn();
				packet.WriteTo(sendBuffer, cryptoContext);
				// The packet is written, encrypted through cryptoContext, and recorded in
				// packetNumbers before sending, so acks and losses can later map back to it.
				packetNumbers.o(packet);
				
				if (XX() >= 2)
				{
					LogVerbose("==>" + packet.ToString());
				}
				
				if (IsServer())
				{
					byte[] datagram = sendBuffer.A();
					SendDatagram(datagram, 0, datagram.Length);
				}
				else
				{
					// A client send that throws 0x87 pauses sending. This loop then calls HO until
					// ResumeSending sets canSend, and sends the same buffer again.
					while (true)
					{
						try
						{
							while (!canSend)
							{
								HO();
							}
							
							N(sendBuffer.k(), 0, sendBuffer.M());
							break;
						}
						catch (As4Exception ex)
						{
							if (ex.N() != 0x87)
							{
								throw ex;
							}
							
							canSend = false;
						}
						
					}
				}
				
				// Only the first ack-eliciting packet after a receive refreshes the activity time,
				// because lastReceiveTime is then zeroed.
				if (lastReceiveTime > 0 && packet.HasAckElicitingFrame())
				{
					lastActivityTime = ArrayCopier.r();
					lastReceiveTime = 0;
				}
				
			}
			catch (Exception)
			{
				// Send failures are turned into OnError code 508 and never reach the sender loop
				// or the caller.
				OnError(508, "Failed to send packet.");
			}
			
		}

		/// <summary>
		/// Empty hook that SendPacket uses for the server role; a subclass supplies the transport.
		/// </summary>
		protected internal virtual void SendDatagram(byte[] data, int offset, int length)
		{
		}

		private int FindPacket(AssertionList packets, int space)
		{
			if (packets == null || packets.Count == 0)
			{
				return -1;
			}
			
			int index;
			// Returns the first match in queue order; a space outside 0 to 2 matches the first
			// packet of any type.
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
				{
					if (space == 1)
					{
						if (packet is HandshakePacket)
						{
							break;
						}
						
					}
					else
					{
						if (space == 2)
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
					
				}
				
			}
			
			return (index >= packets.Count ? -1 : index);
		}

		private InitialPacket CreateInitialPacket(Frame frame)
		{
			var frames = new AssertionList();
			
			frames.Add(frame);
			
			// Pads so the frames total 1200: a 25-byte ACK gets 1175 bytes of padding.
			frames.Add(new PaddingFrame(1200 - frame.W()));
			
			var packet = CreateInitialPacket(frames);
			
			return packet;
		}

		private InitialPacket CreateInitialPacket(AssertionList frames)
		{
			var packet = new InitialPacket(version);
			
			packet.SetSourceConnectionId(connectionIds.r());
			packet.SetDestinationConnectionId(connectionIds.u());
			
			// Each space has its own counter (gvr for Initial, x for Handshake, gvs for short
			// packets), and ProcessLostFrames draws from the same counters.
			packet.SetPacketNumber(packetNumbers.gvr++);
			
			packet.SetToken(retryToken);
			
			for (var i = 0; i < frames.Count; i++)
			{
				var frame = (Frame)frames[i];
				packet.AddFrame(frame);
			}
			
			var result = packet;
			
			return result;
		}

		private HandshakePacket CreateHandshakePacket(Frame frame)
		{
			var frames = new AssertionList();
			
			frames.Add(frame);
			
			var packet = CreateHandshakePacket(frames);
			return packet;
		}

		private HandshakePacket CreateHandshakePacket(AssertionList frames)
		{
			var packet = new HandshakePacket(version);
			
			packet.SetSourceConnectionId(connectionIds.r());
			packet.SetDestinationConnectionId(connectionIds.u());
			
			packet.SetPacketNumber(packetNumbers.x++);
			
			packet.SetSourceConnectionId(connectionIds.r());
			packet.SetDestinationConnectionId(connectionIds.u());
			
			for (var i = 0; i < frames.Count; i++)
			{
				var frame = (Frame)frames[i];
				packet.AddFrame(frame);
			}
			
			var result = packet;
			
			return result;
		}

		private ShortHeaderPacket CreateShortPacket(Frame frame)
		{
			var frames = new AssertionList();
			frames.Add(frame);
			
			var packet = CreateShortPacket(frames);
			return packet;
		}

		private ShortHeaderPacket CreateShortPacket(AssertionList frames)
		{
			// Any pending application ACK is added to the caller's list itself, so each short
			// packet can carry an acknowledgement.
			AckFrame ack = lossDetector.W(2, true);
			
			if (ack != null)
			{
				frames.Add(ack);
			}
			
			var packet = new ShortHeaderPacket();
			packet.SetConnectionId(connectionIds.u());
			packet.SetPacketNumber(packetNumbers.gvs++);
			packet.SetConnectionId(connectionIds.u());
			
			for (var i = 0; i < frames.Count; i++)
			{
				packet.AddFrame((Frame)frames[i]);
			}
			
			var result = packet;
			
			return result;
		}

		public bool IsReadyToSend()
		{
			bool ready;
			if (IsClient())
			{
				// A client may send once the handshake is complete or the peer has acknowledged a
				// Handshake packet; a server always may.
				ready = (handshakeComplete || handshakeAcked);
			}
			else
			{
				ready = true;
			}
			
			return ready;
		}

		public bool IsHandshakeComplete()
		{
			bool value = handshakeComplete;
			
			return value;
		}

		public bool CanSendNow()
		{
			bool value = canSend;
			
			return value;
		}

		public CryptoContext2 GetCryptoContext()
		{
			CryptoContext2 value = cryptoContext;
			
			return value;
		}

		public RttEstimator GetRttEstimator()
		{
			RttEstimator value = rttEstimator;
			
			return value;
		}

		public ConnectionFlowController GetFlowControl()
		{
			ConnectionFlowController value = flowController;
			
			return value;
		}

		public TransportParameters GetPeerTransportParams()
		{
			TransportParameters value = peerTransportParams;
			
			return value;
		}

		public long GetSendableBytes()
		{
			long value;
			
			if (!CanSendNow())
			{
				return 0;
			}
			
			// The smaller of the congestion window and the connection credit: a window of 12000
			// and credit of 5000 give 5000. The result is 0 while sending is paused.
			value = System.Math.Min(congestionController.N(), flowController.GetAvailableSendCredit());
			
			return value;
		}

		public void OnPacketAcknowledged(SentPacketInfo info)
		{
			congestionController.u(info.gvn);
		}

		public void ProcessAckFrames(AssertionList acked)
		{
			// Congestion control sees every acked packet. Only short-header packets go further:
			// their stream frames are confirmed to the stream and their ACK frames go to the loss
			// detector.
			congestionController.r(acked);
			
			for (int i = 0; i < acked.Count; i++)
			{
				var info = (SentPacketInfo)acked[i];
				var packet = info.E();
				
				if (packet is ShortHeaderPacket)
				{
					var frames = packet.GetFrames();
					
					for (int j = 0; j < frames.Count; j++)
					{
						var frame = (Frame)frames[j];
						
						if (frame is StreamFrame)
						{
							var streamFrame = (StreamFrame)frame;
							
							var stream = streamManager.B(streamFrame.gvz);
							if (stream != null)
							{
								stream.F(streamFrame);
							}
							else
							{
								LogVerbose("Discard Ack Frames: " + streamFrame.ToString());
							}
							
						}
						else
						{
							if (frame is AckFrame)
							{
								lossDetector.E(packet.GetPacketTypeCode(), (AckFrame)frame);
							}
							
						}
						
					}
					
				}
				
			}
			
		}

		public void ProcessLostFrames(AssertionList lost)
		{
			congestionController.M(lost);
			
			for (int i = 0; i < lost.Count; i++)
			{
				var info = (SentPacketInfo)lost[i];
				var packet = info.E();
				
				var oldPacketNumber = packet.GetPacketNumber();
				
				// Lost Initial and Handshake packets are queued again whole with a new number in
				// their space, and the log shows the old and new numbers.
				if (packet is InitialPacket)
				{
					packet.SetPacketNumber(packetNumbers.gvr++);
					
					pendingPackets.Add(packet);
					
					LogVerbose("Retransmit packet: OldPkNum(" + oldPacketNumber + "), NewPkNum(" + packet.GetPacketNumber() + ")");
					
					continue;
				}
				
				if (packet is HandshakePacket)
				{
					packet.SetPacketNumber(packetNumbers.x++);
					
					pendingPackets.Add(packet);
					
					LogVerbose("Retransmit packet: OldPkNum(" + oldPacketNumber + "), NewPkNum(" + packet.GetPacketNumber() + ")");
					
					continue;
				}
				
				if (packet is ShortHeaderPacket)
				{
					var frames = packet.GetFrames();
					
					for (int j = 0; j < frames.Count; j++)
					{
						var frame = (Frame)frames[j];
						
						if (frame is StreamFrame)
						{
							var streamFrame = (StreamFrame)frame;
							
							var stream = streamManager.B(streamFrame.gvz);
							
							if (stream != null)
							{
								// Lost stream data goes back to its stream and is rescheduled, so
								// it is rebuilt in a new frame. All other frames are queued again
								// one by one.
								stream.q(streamFrame);
								
								ScheduleStream(stream);
							}
							else
							{
								LogVerbose("Discard lost frame: " + streamFrame.ToString());
							}
							
							continue;
						}
						
						pendingFrames.Add(frame);
						
					}
					
					continue;
				}
				
				// Packet types outside the three above are only reported.
				CloseWithError(-1, "Unhandled loss packet for: " + packet.GetFlags());
			}
			
		}

		public void SetSenderPhase(int space, bool probeTimeout)
		{
			lock (edu)
			{
				// An application-space request that is not a probe timeout is refused; space n
				// otherwise becomes pendingProbe n + 1. A single slot holds the request, so a
				// later call replaces an earlier one.
				if (!probeTimeout && space == 2)
				{
					CloseWithError(-1, "Error: Required to sending APP ack eliciting packet when it's not PTO timeout");
					return;
				}
				
				switch (space)
				{
					case 0:
						pendingProbe = 1;
						break;
					case 1:
						pendingProbe = 2;
						break;
					case 2:
						pendingProbe = 3;
						break;
				}
			}
			
		}

		public void OnTick()
		{
		}

		public void DiscardKeys(int space)
		{
			// Sent-packet records for the space are removed and their bytes taken out of
			// congestion control, and queued packets of that space are dropped.
			var discarded = packetNumbers.F(space);
			congestionController.i(discarded);
			
			for (var i = pendingPackets.Count - 1; i >= 0; i--)
			{
				Packet packet = (Packet)pendingPackets[i];
				
				if (packet.GetPacketTypeCode() == space)
				{
					pendingPackets.RemoveAt(i);
				}
				
			}
			
			// These flags make HandlePacket drop later Initial or Handshake packets.
			if (space == 0)
			{
				initialKeyDiscarded = true;
				LogVerbose("Discard Initial Key");
			}
			else
			{
				if (space == 1)
				{
					handshakeKeyDiscarded = true;
					LogVerbose("Discard Handshake Key");
				}
				
			}
			
		}

		public bool IsZeroRttAccepted()
		{
			// 0-RTT is never reported as accepted.
			bool value = false;
			return value;
		}

		public void SendWindowUpdate(bool forStream, long streamId)
		{
			if (!forStream)
			{
				QueueFrame(new MaxDataFrame(flowController.GetWindowUpdate()));
			}
			else
			{
				var stream = streamManager.B(streamId);
				
				// The caller must pass an id that exists; the STREAM_DATA_BLOCKED path checks this
				// before calling.
				QueueFrame(new MaxStreamDataFrame(streamId, stream.D().GetWindowUpdate()));
			}
			
		}

		public void ApplyPeerTransportParams()
		{
			peerTransportParams = cryptoContext.xF();
			LogVerbose("Transport Parameter (Peer): " + peerTransportParams);
			
			// The peer's N parameter becomes the connection send window.
			flowController.UpdateSendWindow(peerTransportParams.N);
			
			// The smaller of the two idle timeouts applies, and 0 means none. For example, peer
			// 30000 and local 60000 give 30000. When only one side sends 0, the other side's
			// value applies.
			var bothUnlimited = (peerTransportParams.gvb == 0 && localTransportParams.gvb == 0);
			if (!bothUnlimited)
			{
				idleTimeout = peerTransportParams.gvb == 0 ? localTransportParams.gvb : localTransportParams.gvb == 0 ? peerTransportParams.gvb : (peerTransportParams.gvb < localTransportParams.gvb ? peerTransportParams.gvb : localTransportParams.gvb);
			}
			else
			{
				idleTimeout = 0;
			}
			
			// Local S and j go to u and F, and the peer's S and j go to s and E; later MAX_STREAMS
			// frames can only raise s and E.
			streamManager.u(localTransportParams.S);
			streamManager.F(localTransportParams.j);
			streamManager.s(peerTransportParams.S);
			streamManager.E(peerTransportParams.j);
		}

		public void CompleteHandshake()
		{
			// The application key makes queued application packets replay. A server is complete at
			// once, while a client waits for HANDSHAKE_DONE.
			OnKeyAvailable(2);
			
			if (!IsClient())
			{
				MarkHandshakeComplete();
			}
		}

		public void MarkHandshakeComplete()
		{
			handshakeComplete = true;
			
			// The crypto reassembly buffers are emptied and the Handshake keys discarded. After
			// this ReceivePacket stops holding back packets, and SenderLoop sends application
			// data.
			initialCryptoBuffer.t();
			handshakeCryptoBuffer.t();
			
			DiscardKeys(1);
		}

		public void QueueFrame(Frame frame)
		{
			// Appended frames are taken from the end by BuildApplicationPacket and SendAckOnly.
			pendingFrames.Add(frame);
		}

		public void OnKeyAvailable(int level)
		{
			if (level == 0)
			{
				return;
			}
			
			if (level == 1)
			{
				LogDebug("Handshake key is available");
				
				if (queuedHandshakePackets.Count > 0)
				{
					LogDebug("Pending Handshake packets count: "+queuedHandshakePackets.Count+", try to decrypt them");
					
					// Each queued datagram is replayed with the host and port from wh() and ws(),
					// and base.Y() runs after each. A failure is reported and the remaining
					// datagrams are still tried; the list is cleared only afterwards.
					for (int i = 0; i < queuedHandshakePackets.Count; i++)
					{
						try
						{
							ReceivePacket((byte[])(queuedHandshakePackets[i]), wh(), ws());
							
							base.Y();
						}
						catch (Exception ex)
						{
							CloseWithError(As4Exception.v(ex), "Failed to parse the queued handshake packet: " + As4Exception.t(ex));
						}
						
					}
					
					queuedHandshakePackets.Clear();
				}
				
				return;
			}
			
			if (level == 2)
			{
				LogDebug("App key is available");
				
				if (queuedAppPackets.Count > 0)
				{
					LogDebug("Pending App packets count: "+queuedAppPackets.Count+", try to decrypt them");
					
					for (int i = 0; i < queuedAppPackets.Count; i++)
					{
						try
						{
							ReceivePacket((byte[])(queuedAppPackets[i]), wh(), ws());
							
							base.Y();
						}
						catch (Exception ex)
						{
							CloseWithError(As4Exception.v(ex), "Failed to parse the queued App packet: " + As4Exception.t(ex));
						}
						
					}
					
					queuedAppPackets.Clear();
				}
				
			}
			
		}

		private void ScheduleStream(QuicStream stream)
		{
			// A lookup that returns null means the id is absent, so the stream is added to both
			// collections together.
			if (DictionaryHelper.D(pendingStreamIds, stream.A()) == null)
			{
				DictionaryHelper.i(pendingStreamIds, stream.A(), stream.A());
				pendingStreams.Add(stream);
			}
			
		}

		private void InitializeState()
		{
			// The crypto context is created once and later handed to xm instead of being replaced.
			// Every other helper and pending list is new, while configuration fields and
			// localTransportParams are kept.
			if (cryptoContext == null)
			{
				cryptoContext = new CryptoContext2(this);
			}
			else
			{
				cryptoContext.xm();
			}
			
			peerTransportParams = null;
			connectionIds = new ConnectionIdGenerator();
			streamManager = new StreamManager(this);
			
			packetNumbers = new PacketNumberState(this);
			lossDetector = new LossDetector(this);
			
			rttEstimator = new RttEstimator();
			congestionController = new CongestionController(this);
			flowController = new ConnectionFlowController(this, initialMaxData, maxConnectionWindow);
			
			pendingProbe = 0;
			
			handshakeComplete = false;
			handshakeAcked = false;
			pendingStreamIds = new Hashtable();
			pendingStreams = new AssertionList();
			pendingFrames = new AssertionList();
			pendingPackets = new AssertionList();
			
			initialKeyDiscarded = false;
			handshakeKeyDiscarded = false;
			
			idleTimeout = -1;
			lastReceiveTime = -1;
			lastActivityTime = -1;
			
			retryToken = EmptyArrays.edg;
			
			initialCryptoBuffer.t();
			handshakeCryptoBuffer.t();
			queuedHandshakePackets.Clear();
			queuedAppPackets.Clear();
		}

		/// <summary>
		/// Raised with 0 and "OK" when a client receives HANDSHAKE_DONE.
		/// </summary>
		public virtual void OnClosed(int code, string message)
		{
		}

		public virtual void OnLog(string message, int level, string category)
		{
		}

		/// <summary>
		/// Always raised from CloseConnection's finally block with the close frame's error code and
		/// reason text.
		/// </summary>
		public virtual void OnDisconnected(int code, string reason)
		{
		}

		/// <summary>
		/// Empty, so errors reported through CloseWithError, SendPacket and frame handling have no
		/// effect beyond logging unless a subclass overrides it.
		/// </summary>
		public override void OnError(int code, string message)
		{
		}

		public override void ResumeSending()
		{
			// Ends the pause that SendPacket started on error 0x87, so its wait loop can send
			// again.
			canSend = true;
		}

		public virtual void OnLogMessage(int level, string message, string category)
		{
		}

		public virtual void OnStreamCreated(long streamId)
		{
		}

		public virtual void OnStreamFinished(long streamId)
		{
		}

		/// <summary>
		/// Delivered data always starts at offset 0 and covers the whole array returned by the
		/// stream.
		/// </summary>
		public virtual void OnStreamData(long streamId, byte[] data, int offset, int length)
		{
		}

		public virtual void OnStreamClosed(long streamId)
		{
		}

		public virtual void OnMessage(string message)
		{
		}

		public virtual void OnTlsHandshakeData(byte[] data, string subject, string issuer, string status, bool[] accept)
		{
		}

		public virtual void OnHandshakeMessage(string name, byte[] data, string subject, string issuer, string status, bool[] accept)
		{
		}

		public virtual void OnCertificateError(string code, string message)
		{
		}

		public virtual void OnNegotiationParameters(string protocol, string cipher, string keyExchange, int[] sizes, string[] names, string[] values, string[] extensions)
		{
		}
	}
}
