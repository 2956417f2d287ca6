using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Collections.Generic;

namespace QueryRewriting
{
	/// <summary>
	/// This class implements STUN (Simple Traversal of UDP through NATs - Session Traversal Utilities for NAT) protocol,
	/// which is a lightweight tool that  allows an application to: <p>
	///  1)  Discover the presence and types of NATs and firewalls between it and the public Internet</p>
	///  2)  Determine the IP address and port allocated to it for use.<p>
	/// STUN was defined in RFC 3489 (Classic STUN), and was replaced by updated RFC5389.<p>
	/// </summary> 
	///<seealso cref="ClientBase"/>
	internal class StunClient : ConnectionBase2
	{
		protected internal StunMessage LastMessage;

		private int natType;
		private bool classicMode;
		private int sendState;
		private string cachedLocalAddress;
		private int cachedLocalPort;

		private bool responseReceived;
		protected internal bool IsPending;

		protected internal bool ResponseValid;
		protected internal ByteBuffer2 ReceiveBuffer;
		protected internal byte[] TransactionId;

		private string software;

		private long lifetime;

		private string oauthAccessToken;

		private string oauthSessionKey;
		private int headerLength;
		private byte[] realm;
		private byte[] nonce;
		private byte[] userName;
		private byte[] password;

		private byte[] thirdPartyData;

		private int authType;//1: Short-term auth, 2: Long-term auth, 3: OAuth third-party auth.

		private ObjectList2 extraAttributes;
		private TextBuilder2 textBuilder;

		private int maxRetransmits;//Gets/Sets the max retransmission times for UDP.
		private int retransmitInterval;//Gets/Sets the base interval(milliseconds) used in UDP retransmission.

		private long retransmitResetTime;

		// Alternate servers already tried, with the time until which they are not tried again.
		private System.Collections.Hashtable alternateServers;

		private IStunListener listener;//Callback handler

		///<summary>
		/// Constructor
		///</summary>
		///<param name="owner">Owner, used as callback handler when it is a listener</param>
		///<param name="control">Control</param>
		public StunClient(object owner, object control) : base(owner, control)
		{
			LastMessage = new StunMessage();
			this.natType = 0;
			this.ReceiveBuffer = new ByteBuffer2();
			classicMode = false;
			kvf = null;
			sendState = 0;
			cachedLocalAddress = "";
			cachedLocalPort = 0;
			responseReceived = false;
			IsPending = false;
			ResponseValid = false;
			TransactionId = CryptoSettings.a;
			software = "";
			lifetime = 1800;
			oauthAccessToken = "";
			oauthSessionKey = "";
			headerLength = 0;
			realm = CryptoSettings.a;
			nonce = CryptoSettings.a;
			userName = CryptoSettings.a;
			password = CryptoSettings.a;
			thirdPartyData = CryptoSettings.a;
			authType = 0;
			extraAttributes = new ObjectList2();
			textBuilder = new TextBuilder2();
			maxRetransmits = 7;
			retransmitInterval = 500;
			retransmitResetTime = 0;
			alternateServers = new System.Collections.Hashtable();

			listener = null;
			if (owner is IStunListener)
			{
				listener = (IStunListener) owner;
			}

			//Reset all status
			ResetState();
		}

		///<summary>
		///Raises the response event on the listener.
		///</summary>
		///<param name="messageMethod">Method bits of the message type</param>
		///<param name="classBit">Whether the class bit 0x10 is set</param>
		///<param name="transactionId">Transaction id</param>
		///<param name="errorCode">Error code</param>
		///<param name="errorReason">Error reason</param>
		public void NotifyLog(int messageMethod, bool classBit, string transactionId, int errorCode, string errorReason)
		{
			if (listener != null)
			{
				listener.D(messageMethod, classBit, transactionId, errorCode, errorReason);
			}
		}

		///<summary>
		///Callback the USER-DEFINED-ATTRIBUTE-RECEIVED event
		///</summary>
		///<param name="type">Type</param>
		///<param name="value">Value</param>
		///<param name="comprehensionRequired"> flag if ComprehensionRequired</param>
		///<param name="skipped">flag if Skipped</param>
		public virtual void NotifyPacket(int type, byte[] value, bool comprehensionRequired, bool[] skipped)
		{
			if (listener != null)
			{
				listener.D(type, value, comprehensionRequired, skipped);
			}
		}

		///<summary>
		/// Callback the ErrorOccurred event
		///</summary>
		///<param name="errorCode"></param>
		///<param name="errorMessage"></param>
		public override void ReportError(int errorCode, string errorMessage)
		{
			if (listener != null)
			{
				listener.i(errorCode, errorMessage);
			}
		}

		///<summary>
		/// Callback the Completed event
		///</summary>
		public virtual void NotifyDone()
		{
			if (listener != null)
			{
				listener.D();
			}
		}

		///<summary>
		///Callback the Status event
		///</summary>
		///<param name="message"></param>
		public void ReportStatus(string message)
		{
			if (listener != null)
			{
				listener.D(gpj, message, "Status");
			}
		}

		///<summary>
		///Sets the remote host of the STUN server.
		///</summary>
		///<param name="host"></param>
		public void SetHost(string host)
		{
			this.cc(host);
		}

		///<summary>
		///Sets the port property.
		///</summary>
		///<remarks>The remote port  of the server site to connect. Usually StunPort is 3478.</remarks> 
		public void SetPort(int port)
		{
			this.ci(port);
		}

		///<summary>
		///Sets the UserName property.
		///</summary>
		///<remarks>The username used in STUN</remarks>
		public void SetUserName(string value)
		{
			userName = StringHelper2.aY(value);
		}

		///<summary>
		///Sets the Password property.
		///</summary>
		///<remarks>The password used in STUN.</remarks>
		public void SetPassword(string value)
		{
			password = StringHelper2.aY(value);
		}

		///<summary>
		///Gets / Sets the Nonce property.
		///</summary>
		///<remarks>The opaque string received from the last server response (Used for Digest Authorization).</remarks>
		public byte[] GetNonce()
		{
			return nonce;
		}

		public void SetNonce(byte[] value)
		{
			nonce = value;
		}

		///<summary>
		///Sets the lifetime that is passed to the third-party authorization callback.
		///</summary>
		public void SetLifetime(long value)
		{
			lifetime = value;
		}

		public byte[] GetThirdPartyData()
		{
			return thirdPartyData;
		}

		///<summary>
		///Sets the OAuthAccessToken property.
		///</summary>
		///<remarks>The access token used in Token Authentication.</remarks>
		public void SetOAuthAccessToken(string value)
		{
			oauthAccessToken = value;
		}

		///<summary>
		///Sets the OAuthSessionKey property.
		///</summary>
		///<remarks> The session key used in Token Authentication.</remarks>
		public void SetOAuthSessionKey(string value)
		{
			oauthSessionKey = value;
		}

		///<summary>
		///Gets the UserDefinedAttribute property.
		///</summary>
		///<remarks>The user-defined attribute collection which are included in a STUN request.</remarks>
		public ObjectList2 ExtraAttributes()
		{
			return extraAttributes;
		}

		///<summary>
		///Returns the Internet Protocol (IP) address for the local host. 
		///</summary>
		public string LocalAddress()
		{
			string address;
			if (cachedLocalAddress.Length > 0)
			{
				address = cachedLocalAddress;
			}
			else
			{
				address = this.MU();
			}
			return address;
		}

		///<summary>
		///Returns the local UDP port number.
		///</summary>
		public int LocalPort()
		{
			int port;
			if (cachedLocalPort > 0)
			{
				port = cachedLocalPort;
			}
			else
			{
				port = this.MY();
			}
			return port;
		}

		public virtual string MappedAddress2()
		{
			int[] port = new int[1];
			string address;
			if (classicMode)
			{
				address = LastMessage.MappedAddress(port);
			}
			else
			{
				address = LastMessage.XorMappedAddress(port);
			}
			return address;
		}

		public virtual int MappedPort()
		{
			int[] port = new int[1];
			if (classicMode)
			{
				LastMessage.MappedAddress(port);
			}
			else
			{
				LastMessage.XorMappedAddress(port);
			}
			return port[0];
		}

		public override void Reset()
		{
			ResetState();
		}

		///<summary>
		///Resets the client to its initial state.
		///</summary>
		private void ResetState()
		{
			LastMessage.Reset();
			this.natType = 0;
			this.ci(3478);
			TransactionId = CryptoSettings.a;
			classicMode = false;
			responseReceived = false;
			ResponseValid = false;
			IsPending = false;
			lifetime = 1800;
			headerLength = 0;
			software = "";
			alternateServers.Clear();

			doo(false);
		}

		///<summary>
		///Creates a new transaction id for the next message.
		///</summary>
		protected internal void UpdateTransactionId()
		{
			TransactionId = CreateTransactionId(classicMode);
		}

		///<summary>
		///Sends a STUN request to the STUN server
		///</summary>
		///<param name="messageType">The STUN message type to send</param>
		public void SendRequest(int messageType)
		{
			SendMessage(messageType, 0);
		}

		/// <summary>
		/// Send a STUN indication to the server (no reply expected).
		/// </summary>
		/// <param name="messageType"></param>
		public void SendIndication(int messageType)
		{
			SendMessage(messageType, 0x0010);
		}

		///<summary>
		/// This method sends the specified STUN message to the server.
		///</summary>
		/// <param name="messageType">The message type to be sent</param>
		/// <param name="messageClass">the class of the message,that is, REQUEST | INDICATION</param>
		public void SendMessage(int messageType, int messageClass)
		{
			object lockObject = base.x;
			bool lockTaken = false;
			StunMessage request;
			int[] port;
			string host;

			if (!this.dji())
			{
				doo(true);
			}
			try
			{
				System.Threading.Monitor.Enter(lockObject, ref lockTaken);

				// This waits for any request already in flight to finish before a new one is
				// built. IsPending is cleared in the finally block of SendWithRetransmit.
				while (IsPending)
				{
					ar();
				}

				request = new StunMessage();
				// Make sure the specified message type is a request.
				if (messageClass == 0x0000)
				{
					request.SetMessageType(messageType);
					SendWithRetransmit(request);
					//If a 438 (Stale Nonce) response is received, another request is constructed and sent.
					if (LastMessage.ErrorCode() == 438)
					{
						// The stale-nonce retry needs a username and realm set here and a nonce in
						// the 438 reply. Without all three, it fails instead of sending again.
						if (!(userName.Length != 0 && realm.Length != 0 && LastMessage.Nonce().Length != 0))
						{
							throw new PgpException("Stale retry must also include USERNAME, REALM");
						}
						// Each retry runs only once. If the second response is another error it is
						// left in LastMessage and nothing more is sent.
						request.Reset();
						request.SetMessageType(messageType);
						SetNonce(LastMessage.Nonce());
						SendWithRetransmit(request);
					}
					//If we receive an alternate message, lets use the address given
					else if (LastMessage.ErrorCode() == 300)
					{
						port = new int[1];
						host = LastMessage.AlternateServer(port);

						// A redirect to a server tried less than five minutes ago raises an error.
						// This stops two servers from sending the client back and forth.
						if (alternateServers.ContainsKey(host) && (ArrayUtil.t() <= (long)DictionaryHelper.Y(alternateServers, host)))
						{
							throw new PgpException(2001, "Alternate server already tried within the last five minutes");
						}
						// The key is the host alone, with the port ignored. The timestamp is the
						// current time plus 300000 ms.
						DictionaryHelper.D(alternateServers, host, (ArrayUtil.t() + 300000L));
						this.LogWithCategory("Changing to Alternate Server: " + host + ", port: " + port[0], "REQUEST");

						this.SetHost(host);
						SetPort(port[0]);
						request.Reset();
						request.SetMessageType(messageType);
						SendWithRetransmit(request);
					}
					else if (LastMessage.ErrorCode() == 401)
					{
						this.LogWithCategory("Received an error response 401(UnAuthorized).", "REQUEST");
						request.Reset();
						request.SetMessageType(messageType);
						SendWithRetransmit(request);
					}
				}
				else if (messageClass == 0x0010)
				{
					// An indication expects no reply, so it is sent once with no retransmission
					// and no wait.
					sendState = 0;
					ReceiveBuffer.l();
					request.SetMessageType(messageType | 0x0010);
					doy(BuildRequest(request));
					// Cache the local information for UDP
					if (cachedLocalAddress.Length == 0 || cachedLocalPort == 0)
					{
						cachedLocalAddress = LocalAddress();
						cachedLocalPort = LocalPort();
					}
					LogMessage("STUN indication send done.");
				}
				else
				{
					throw new PgpException(702, "Message Class (" + messageClass + ") not supported yet.");
				}
			}
			finally
			{
				if (lockTaken)
				{
					System.Threading.Monitor.Exit(lockObject);
				}
			}
		}

		///<summary>
		/// Performs a "full blown" NAT type detection algorithm
		/// </summary>
		public void DetectNatType()
		{
			int[] port;
			string changedHost;
			int changedPort;
			string mappedHost;
			int mappedPort;
			string originalHost;
			int originalPort;
			if (!this.dji())
			{
				doo(true);
			}
			if (LocalAddress().Length == 0)
			{
				throw new PgpException(2002, "Local host must be initialized first.");
			}
			if (!RunTestOne())
			{
				natType = 1;
			}
			else
			{
				port = new int[1];
				changedHost = LastMessage.ChangedAddress(port);
				changedPort = port[0];
				mappedHost = LastMessage.MappedAddress(port);
				mappedPort = port[0];

				//If the received IP address and port match the local IP address and port then no NAT is involved.
				if (StringHelper2.GM(cachedLocalAddress, mappedHost) && (cachedLocalPort == mappedPort))
				{
					if (RunTestTwo())
					{
						natType = 2;
					}
					else
					{
						natType = 3;
					}
				}
				else
				{
					// its a NAT
					if (RunTestTwo())
					{
						natType = 4;
					}
					else
					{
						// The current server is saved before moving to the changed address, and it
						// is restored on every path except a symmetric result.
						originalHost = MJ();
						originalPort = this.MH();
						this.cc(changedHost);
						this.ci(changedPort);
						if (!RunTestOne())
						{
							this.cc(originalHost);
							this.ci(originalPort);
							throw new PgpException(2002, "Failed to get response for testII.");
						}

						//If the response IP/port was different than previously received 
						//then we are behind a symmetric NAT.
						if (StringHelper2.GM(mappedHost, LastMessage.MappedAddress(port)) && (mappedPort == port[0]))
						{
							this.cc(originalHost);
							this.ci(originalPort);
							if (RunTestThree())
							{
								natType = 5;
							}
							else
							{
								natType = 6;
							}
						}
						else
						{
							natType = 7;
						}
					}
				}
			}
		}

		///<summary>
		///Callback the USER-DEFINED-ATTRIBUTE-RECEIVED event
		///</summary>
		///<param name="type">Type</param>
		///<param name="value">Value</param>
		///<param name="comprehensionRequired"> flag if ComprehensionRequired</param>
		///<param name="handled">flag if handled</param>
		public virtual void NotifyAttribute(int type, byte[] value, bool comprehensionRequired, bool[] handled)
		{
			if (listener != null)
			{
				listener.D(type, value, comprehensionRequired, handled);
			}
		}

		public virtual void NotifyThirdPartyAuth(string[] accessToken, string[] user, string[] sessionKey, long[] tokenLifetime, byte[] data)
		{
			if (listener != null)
			{
				listener.M(accessToken, user, sessionKey, tokenLifetime, data);
			}
		}

		/// <summary>
		/// Override this method to customize the processing of datagram.
		/// </summary>
		/// <param name="packet"></param>
		/// <param name="source">1 for data received on the UDP channel.</param>
		public virtual void ProcessPacket(byte[] packet, int source)
		{
			object lockObject = base.x;
			int messageLength;
			byte[] message;
			bool lockTaken;

			// Data from source 2 is dropped whenever ay() is positive. OnDataReceived always
			// reports source 1.
			if (ay() > 0 && source == 2)
			{
				return;
			}

			// The header length is fixed by the first packet of a message and kept while more
			// fragments arrive. It goes back to zero only once a whole message has been taken out
			// of the buffer.
			if (headerLength == 0)
			{
				// When the first two bits are 01 the packet uses the 4-byte framing, so the length
				// read from bytes 2 and 3 counts from byte 4. Otherwise the 20-byte STUN header is
				// assumed.
				headerLength = IsStunPacket(packet) ? 4 : 20;
			}

			if (!IsStunPacket(packet))
			{
				if (packet.Length < 20)
				{
					this.LogWithCategory("Ignore invalid STUN packet: The header length must large than 20 bytes ", "RECEIVED");
					return;
				}
				if (!classicMode)
				{
					// The checks below apply only outside classic mode and only to packets without
					// the 01 framing. Classic packets get just the 20-byte minimum check.
					if ((packet[0] & 0xc0) > 0)
					{
						this.LogWithCategory("Ignore invalid STUN packet: The first two bits must be zero", "RECEIVED");
						return;
					}
					if ((packet[3] & 0x3) > 0)
					{
						this.LogWithCategory("Ignore invalid STUN packet: The length must be multiple of 4 bytes", "RECEIVED");
						return;
					}
					// The fixed cookie 0x2112A442 must sit in bytes 4 to 7. A packet that fails
					// this test is dropped before it reaches the buffer.
					if (!((packet[4] == 0x21) && (packet[5] == 0x12) && (packet[6] == 0xA4) && (packet[7] == 0x42)))
					{
						this.LogWithCategory("Ignore invalid STUN packet: The magic cookie is wrong", "RECEIVED");
						return;
					}
				}
			}

			lockTaken = false;
			try
			{
				System.Threading.Monitor.Enter(lockObject, ref lockTaken);

				this.ReceiveBuffer.q(packet);

				if (this.ReceiveBuffer.O() >= headerLength)
				{
					// The length field covers only the body after the header. For example, a
					// length of 0x0024 with a 20-byte header means the message is complete once 56
					// bytes are buffered.
					messageLength = (((this.ReceiveBuffer.vN(2) & 0xFF) << 8) | (this.ReceiveBuffer.vN(3)));
					messageLength = messageLength + headerLength;
					if (this.ReceiveBuffer.O() >= messageLength)
					{
						try
						{
							// When the buffer holds more than one message, only the first
							// messageLength bytes are handed on.
							if (messageLength == this.ReceiveBuffer.O())
							{
								message = this.ReceiveBuffer.b();
							}
							else
							{
								message = this.ReceiveBuffer.R(0, messageLength);
							}
							headerLength = 0;//consumed
							HandleResponse(message);
						}
						catch (System.Exception ex)
						{
							djC(ex);
						}
						DictionaryHelper.Y(base.x);
					}
				}
			}
			finally
			{
				if (lockTaken)
				{
					System.Threading.Monitor.Exit(lockObject);
				}
			}
		}

		/// <summary>
		/// Override this method to customize the processing of STUN request result.  
		/// </summary>
		/// <param name="message"></param>
		public virtual void LogMessage(string message)
		{
			ReportStatus(message);
		}

		public virtual void OnPeerAddress(string host, int port, byte[] data)
		{
		}

		/// <summary>
		/// Override this method to process the received datagram via UDP channel
		/// </summary>
		/// <remarks>overrided from UdpChannel</remarks>
		public override void OnDataReceived(byte[] data, string host, int port)
		{
			ProcessPacket(data, 1);
		}

		//STATIC
		///<summary>
		/// Return a random transaction id, 16 bytes in classic mode, else 12 bytes
		///</summary>
		public static byte[] CreateTransactionId(bool classic)
		{
			// The ID is cut from a new Guid: 16 bytes for classic transactions and 12 bytes
			// otherwise.
			BitBuffer buffer = new BitBuffer(16);
			buffer.b(System.Guid.NewGuid().ToByteArray());
			byte[] id = buffer.D(0, (classic ? 16 : 12));
			return id;
		}

		///<summary>
		///Whether the message type is an indication.
		///</summary>
		///<param name="messageType"></param>
		///<returns></returns>
		public static bool IsIndication(int messageType)
		{
			// Bits 0x0010 and 0x0100 form the message class: 00 is a request, 01 an indication, 10
			// a success response and 11 an error response.
			return (messageType & 0x0110) == 0x0010;
		}

		///<summary>
		///Whether the success bit of the message type is set.
		///</summary>
		///<param name="messageType"></param>
		///<returns></returns>
		public static bool IsSuccessBitSet(int messageType)
		{
			return (messageType & 0x0100) == 0x0100;
		}

		///<summary>
		///Whether the message type is a request.
		///</summary>
		///<param name="messageType"></param>
		///<returns></returns>
		public static bool IsRequest(int messageType)
		{
			return (messageType & 0x0110) == 0x0000;
		}

		///<summary>
		///Whether the message type is an error response.
		///</summary>
		///<param name="messageType"></param>
		///<returns></returns>
		public static bool IsErrorResponse(int messageType)
		{
			return (messageType & 0x0110) == 0x0110;
		}

		///<summary>
		///Whether the message type is a success response.
		///</summary>
		///<param name="messageType"></param>
		///<returns></returns>
		public static bool IsSuccessResponse(int messageType)
		{
			return (messageType & 0x0110) == 0x0100;
		}

		///<summary>
		///Whether the first two bits of the packet are 01.
		///</summary>
		///<param name="packet"></param>
		///<returns></returns>
		public static bool IsStunPacket(byte[] packet)
		{
			// An empty or null packet counts as not framed, and then falls under the 20-byte
			// minimum in ProcessPacket.
			return ((packet != null) && (packet.Length > 0) && (packet[0] >> 6 == 1));
		}

		protected internal override string GetProperty(ConfigReader property)
		{
			if (property.U("AcceptData"))
			{
				if (property.k())
				{
					return (dje() ? "True" : "False");
				}
				dou(property.X());
			}
			else
			{
				if (property.U("Nonce") && property.k())
				{
					return StringHelper2.Ux(GetNonce());
				}
				if (property.U("ClassicDetect"))
				{
					DetectNatType();
					switch (natType)
					{
						case 0:
							return "STUN_RET_NONE";
						case 1:
							return "STUN_RET_UDP_BLOCKED";
						case 2:
							return "STUN_RET_OPEN_INTERNET";
						case 3:
							return "STUN_RET_SYMMETRIC_UDP_FIREWALL";
						case 4:
							return "STUN_RET_FULL_CONE";
						case 5:
							return "STUN_RET_RESTRICTED_CONE";
						case 6:
							return "STUN_RET_PORT_RESTRICTED_CONE";
						case 7:
							return "STUN_RET_SYMMETRIC";
						default:
							return "";
					}
				}
				if (property.U("AuthType"))
				{
					if (property.k())
					{
						return authType.ToString();
					}
					if (this.dji())
					{
						// The auth type can only change while the control is inactive.
						throw new PgpException(117, "You cannot change the AuthType when control is Active.");
					}
					authType = property.l();
					// Values above 3 are stored before the exception is thrown, and negative
					// values are not rejected.
					if (authType > 3)
					{
						throw new PgpException(202, "The AuthType " + authType + "is invalid.");
					}
				}
				else
				{
					if (property.U("RemoteSoftware") && property.k())
					{
						return LastMessage.Software();
					}
					return base.GetProperty(property);
				}
			}
			return "";
		}

		///<summary>
		///Sends a STUN request and blocks until a valid response is received
		///or all retransmissions have timed out.
		///</summary>
		///<param name="request">The request to send</param>
		protected internal void SendWithRetransmit(StunMessage request)
		{
			object lockObject = base.x;
			byte[] data;
			int[] timeouts;
			int attempt;
			long deadline;
			bool lockTaken = false;

			try
			{
				System.Threading.Monitor.Enter(lockObject, ref lockTaken);
				try
				{
					this.ReceiveBuffer.l();
					LastMessage.Reset();

					responseReceived = false;
					ResponseValid = false;

					sendState = 1;
					data = BuildRequest(request);
					// When ay() is zero the request is sent once and this method returns at once
					// without waiting for a reply.
					if (ay() != 0)
					{
						timeouts = GetRetransmitTimeouts();
						attempt = 0;
						while (attempt < timeouts.Length)
						{
							responseReceived = false;
							deadline = ArrayUtil.t() + timeouts[attempt];
							base.O();
							doy(data);

							// Cache the local information for Udp
							IsPending = true;
							if (cachedLocalAddress.Length == 0 || cachedLocalPort == 0)
							{
								cachedLocalAddress = LocalAddress();
								cachedLocalPort = LocalPort();
							}

							while (!responseReceived)
							{
								@as();
								if (ArrayUtil.t() > deadline)
								{
									break;
								}
							}

							// Break out if we received a response
							if (ResponseValid)
							{
								UpdateRetransmitInterval(timeouts[attempt]);
								return;
							}
							LogMessage("Retransmit STUN request, times=" + (attempt + 1));
							attempt++;
						}
						throw new PgpException(2002, "Failed receive STUN response.");
					}
					else
					{
						doy(data);
					}
				}
				finally
				{
					// On success, timeout or exception the pending flag, the send state and the
					// receive buffer are always reset, so a later send does not wait forever.
					IsPending = false;
					sendState = 0;
					ReceiveBuffer.l();
				}
			}
			finally
			{
				if (lockTaken)
				{
					System.Threading.Monitor.Exit(lockObject);
				}
			}
		}

		private int GetAuthType()
		{
			int mode;
			// If no type has been set, the type is inferred: an access token selects 3 and a
			// nonempty password selects 2. A username with no password sends no credentials.
			if (authType != 0)
			{
				mode = authType;
			}
			else if (!StringHelper2.Ha(oauthAccessToken))
			{
				mode = 3;
			}
			else if (password != null && password.Length > 0)
			{
				mode = 2;
			}
			else
			{
				mode = 0;
			}
			return mode;
		}

		///<summary>
		///Builds the encoded request based on the properties that have been set
		///</summary>
		///<param name="request">The request to fill in</param>
		private byte[] BuildRequest(StunMessage request)
		{
			UpdateTransactionId();

			request.SetTransactionId(TransactionId);

			int mode = GetAuthType();
			if (mode == 1)
			{
				request.SetUsername(userName);
				request.SetPassword(password);
			}
			else if (mode == 2)
			{
				// Long-term and token credentials are attached only after the server has supplied
				// a realm and nonce. The first request goes out without them and draws the 401.
				bool missing = (realm == null || (realm.Length == 0) || nonce == null || (nonce.Length == 0));
				if (!missing)
				{
					request.SetUsername(userName);
					request.SetPassword(password);
					request.SetRealm(realm);
					request.SetNonce(nonce);
				}
			}
			else if (mode == 3)
			{
				bool missing = (realm == null || (realm.Length == 0) || nonce == null || (nonce.Length == 0));
				if (!missing)
				{
					request.SetUsername(userName);
					request.SetRealm(realm);
					request.SetNonce(nonce);
					AddThirdPartyAuthorization(request);
				}
			}

			// Third-party data received from the server is sent back
			request.SetExtraBytes(GetThirdPartyData());

			//User-Defined-Attribute
			request.Attributes().AddRange(ExtraAttributes());

			request.MessageType();

			byte[] data = request.Encode(classicMode);
			return data;
		}

		private int[] GetRetransmitTimeouts()
		{
			int[] timeouts;
			int index;
			int[] result;

			if (classicMode)
			{
				// Classic mode uses the fixed series in RetransmitIntervals and ignores
				// maxRetransmits and the remembered interval. That gives nine attempts.
				result = RetransmitIntervals;
			}
			else
			{
				timeouts = new int[maxRetransmits];

				// A remembered interval lasts only until the reset time that
				// UpdateRetransmitInterval sets. Once that time has passed, the next request
				// starts again from the 500 ms default.
				if ((retransmitResetTime > 0) && (ArrayUtil.t() > retransmitResetTime))
				{
					retransmitInterval = 500;
					retransmitResetTime = 0;
				}

				timeouts[0] = retransmitInterval;
				index = 1;
				while (index < maxRetransmits)
				{
					// Each timeout adds the interval times 2^(index-1) to the previous one, so
					// with 500 ms and 7 attempts the values are 500, 1000, 2000, 4000, 8000,
					// 16000, 32000. Each value is the wait for that attempt alone, because a new
					// deadline is taken before every send.
					timeouts[index] = timeouts[index - 1] + retransmitInterval * ((int)Math.Pow(2, index - 1));
					index++;
				}
				result = timeouts;
			}
			return result;
		}

		private void UpdateRetransmitInterval(int interval)
		{
			// Classic mode keeps the fixed retransmission intervals.
			if (classicMode)
			{
				return;
			}

			// Remember the interval that succeeded and go back to the
			// default interval after ten minutes.
			retransmitInterval = interval;
			// The ten minutes are counted from the success, in the same millisecond clock that
			// GetRetransmitTimeouts compares against.
			retransmitResetTime = ArrayUtil.t() + 600000L;
		}

		private void AddThirdPartyAuthorization(StunMessage request)
		{
			byte[] token = null;
			byte[] sessionKey;
			// When neither a token nor a session key is set, no token is added. If only one of
			// them is set, an exception is thrown.
			if (StringHelper2.Ha(oauthAccessToken) && StringHelper2.Ha(oauthSessionKey))
			{
				return;
			}
			if (StringHelper2.Ha(oauthAccessToken))
			{
				throw new PgpException(2009, "OAuthAccessToken is required for OAuth.");
			}
			if (StringHelper2.Ha(oauthSessionKey))
			{
				throw new PgpException(2009, "OAuthSessionKey is required for OAuth.");
			}
			token = StringHelper2.Us(oauthAccessToken);
			sessionKey = StringHelper2.Us(oauthSessionKey);
			request.SetPrecomputedKey(sessionKey);

			//0x001B: ACCESS-TOKEN
			request.SetAttribute(0x001B, token);
			// This clears the third-party data set earlier in BuildRequest before the token is
			// sent.
			request.SetExtraBytes(CryptoSettings.a);
			//0x802E: THIRD-PARTY-AUTHORIZATION
			request.RemoveAttribute(0x802E);
		}

		///<summary>
		///This message handles incoming data. It parses the stun message
		///and calls the appropriate event handler. This function will also
		///validate the message, making sure the correct message integrity
		///code has been set
		///</summary>
		///<param name="data">The data message</param>
		protected internal virtual void HandleResponse(byte[] data)
		{
			StunMessage response;
			byte[] key, sessionKey;
			int count, index;
			StunAttribute attribute;
			bool[] handled;
			string[] accessToken, user, sessionKeys;
			long[] tokenLifetime;
			int[] peerPort;
			string peerHost;
			byte[] peerData;

			if (aP() >= 3)
			{
				textBuilder.c();
				textBuilder.Rw(data);
				LogEntry(3, textBuilder.b(), "RECEIVED");
			}

			response = new StunMessage();

			//Use User-name and Realm, Password to form Key
			key = null;
			// An integrity key is computed only once a realm and nonce are known. Before that, a
			// response is parsed without a key.
			if (realm != null && realm.Length > 0 && nonce != null && (nonce.Length > 0))
			{
				sessionKey = (StringHelper2.Ha(oauthSessionKey)) ? null : StringHelper2.Us(oauthSessionKey);
				key = StunMessage.ComputeIntegrityKey(realm, userName, password, sessionKey, classicMode);
			}

			response.Parse(data, classicMode, key);

			if (!classicMode)
			{
				count = response.Attributes().Count;
				// Third-party data is cleared on each response, so it is only sent back if the
				// latest response carried it.
				thirdPartyData = CryptoSettings.a;

				for (index = 0; index < count; index++)
				{
					attribute = (StunAttribute) response.Attributes()[index];

					if (attribute.GetTypeName().Equals("Unassigned"))
					{
						handled = new bool[1];
						NotifyAttribute(attribute.GetAttributeType(), attribute.GetValue(), attribute.IsOptional(), handled);
						// An unknown attribute that is optional and that the listener leaves
						// unhandled drops the whole response before it can end the pending wait.
						if (attribute.IsOptional() && !handled[0])
						{
							ReportError(2001, "Received an Unknown Attribute(" + attribute.GetAttributeType() + ") and unhandled.");
							LogEntry(1, "Received an Unknown Attribute(" + attribute.GetAttributeType() + ") and unhandled.", "RECEIVED");
							ReceiveBuffer.l();
							return;
						}
					}
					else if (attribute.GetAttributeType() == 0x802E)
					{
						//We got a 3rd attribute, we should provide the value to user.
						thirdPartyData = response.ExtraBytes();
						LogEntry(1, "Received an Third-Party Authorization attribute, you need to fill in the parameters", "RECEIVED");
						accessToken = new string[1];
						user = new string[1];
						sessionKeys = new string[1];
						tokenLifetime = new long[] { lifetime };

						NotifyThirdPartyAuth(accessToken, user, sessionKeys, tokenLifetime, thirdPartyData);

						// The new credentials are applied only if the listener fills in all three
						// of token, user and session key. Otherwise the old values remain.
						if (!StringHelper2.Ha(accessToken[0]) && !StringHelper2.Ha(user[0]) && !StringHelper2.Ha(sessionKeys[0]))
						{
							SetOAuthAccessToken(accessToken[0]);
							SetUserName(user[0]);
							SetOAuthSessionKey(sessionKeys[0]);
							SetLifetime(tokenLifetime[0]);
						}
						else
						{
							ReportError(2001, "Received an Third-Party Authorization attribute, but customer did not provide the necessary attributes.");
						}
					}
				}
			}
			ReceiveBuffer.l();
			// While sendState is 2 the parsed message is thrown away and LastMessage stays as it
			// was. SendWithRetransmit sets state 1, and the indication path and the finally block
			// set state 0.
			if (sendState != 2)
			{
				// When no request is waiting, any parsed message becomes LastMessage without a
				// transaction check. While a request waits, only a response that passes
				// ValidateResponse replaces it.
				if (!IsPending)
				{
					LastMessage = response;
				}
				else
				{
					// The flag is set even when validation fails. That ends the wait loop early,
					// and the attempt then counts as a failed retransmit.
					responseReceived = true;
					ResponseValid = ValidateResponse(response, data);
					if (ResponseValid)
					{
						LastMessage = response;
					}
				}
				// A 401 response supplies the nonce and realm. The retry in SendMessage depends on
				// BuildRequest finding both set so that it can add long-term credentials.
				if (response.ErrorCode() == 401)
				{
					nonce = response.Nonce();
					realm = response.Realm();
				}

				//0x0017: Data indication
				if ((response.MessageType() & 0x17) == 0x17)
				{
					peerPort = new int[1];
					//0x0012: XOR-PEER-ADDRESS
					peerHost = response.ParseXorAddress(0x0012, "XOR Peer address", peerPort);
					peerData = response.DataAttribute();
					OnPeerAddress(peerHost, peerPort[0], peerData);
				}
				else
				{
					NotifyLog(response.MessageType() & 0x0f, ((response.MessageType() & 0x10) > 0), StringHelper2.Ux(response.TransactionId()), response.ErrorCode(), response.ErrorReason());
				}
			}
		}

		protected internal void LogWithCategory(string message, string category)
		{
			LogEntry(3, message, category);
		}

		protected internal virtual void LogEntry(int level, string message, string category)
		{
			if (!(aP() < level || (listener == null)))
			{
				listener.D(level, message, category);
			}
		}

		///<summary>
		///This method is called to validate the transaction id of 
		///the msg and set the failure and success properties.
		///</summary>
		///<param name="response">The msg to validate</param>
		///<param name="data">The received message buffer</param>
		///<returns>True if the transaction succeeded, false otherwise</returns>
		private bool ValidateResponse(StunMessage response, byte[] data)
		{
			bool valid;
			if (!ByteBuffer2.Y(TransactionId, response.TransactionId()))
			{
				ReportError(2001, "Ignore the invalid STUN response packet (TransactionID=" + response.TransactionId() + ").");
				valid = false;
			}
			else if (!StringHelper2.Ha(response.ValidationError()))
			{
				ReportError(2001, response.ErrorReason());
				valid = false;
			}
			else
			{
				valid = true;
			}
			return valid;
		}

		private bool RunTestOne()
		{
			int[] port = new int[1];
			LogMessage("Start do testI...");
			StunMessage request = new StunMessage();
			bool succeeded;
			try
			{
				SendWithRetransmit(request);
				// The address is read from the request object, not from LastMessage.
				LogMessage("Succeed on doing testI. MappedAddress(" + request.MappedAddress(port) + ":" + port[0] + ")");
				succeeded = true;
			}
			catch (System.Exception ex)
			{
				ReportError(2002, "TestI failed: " + PgpException.D(ex));
				LogMessage("Failed to do testI, Error:" + PgpException.D(ex));
				succeeded = false;
			}
			return succeeded;
		}

		private bool RunTestTwo()
		{
			int[] port = new int[1];
			LogMessage("Start do testII...");
			StunMessage request = new StunMessage();
			request.SetChangeRequest(true, true);
			bool succeeded;
			try
			{
				SendWithRetransmit(request);
				LogMessage("Succeed on doing testII. MappedAddress(" + request.MappedAddress(port) + ":" + port[0] + ")");
				succeeded = true;
			}
			catch (System.Exception ex)
			{
				ReportError(2002, "TestII failed: " + PgpException.D(ex));
				LogMessage("Failed to do testII, Error:" + PgpException.D(ex));
				succeeded = false;
			}
			return succeeded;
		}

		private bool RunTestThree()
		{
			int[] port = new int[1];
			LogMessage("Start do testIII...");
			StunMessage request = new StunMessage();
			request.SetChangeRequest(false, true);
			bool succeeded;
			try
			{
				SendWithRetransmit(request);
				LogMessage("Succeed on doing testIII. MappedAddress(" + request.MappedAddress(port) + ":" + port[0] + ")");
				succeeded = true;
			}
			catch (System.Exception ex)
			{
				ReportError(2002, "TestIII failed: " + PgpException.D(ex));
				LogMessage("Failed to do testIII, Error:" + PgpException.D(ex));
				succeeded = false;
			}
			return succeeded;
		}

		/// <summary>
		/// Each value is the wait for one attempt, in milliseconds.
		/// </summary>
		public static int[] RetransmitIntervals = new int[] { 100, 300, 700, 1500, 3100, 4700, 6300, 7900, 9500 };
	}
}
