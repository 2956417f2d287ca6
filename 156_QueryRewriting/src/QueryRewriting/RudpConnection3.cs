/*
 * Runs an acknowledged, connection-oriented datagram protocol to one peer, with optional TLS and
 * optional symmetric payload encryption on top. Outgoing bytes pass from the Send methods through
 * RunCommand and SendPayload to either the TLS layer or SendSegments. SendSegments cuts them into
 * numbered segments, tracks each in unackedQueue and hands the packets to DeliverPayload. Incoming
 * packets pass HandleIncoming's peer check and wait sorted in incomingQueue until DeliverReceived
 * drains them into HandleSegment, whose switch on state drives handshake, acknowledgement and
 * close. Queues, sequence numbers and state are shared by callers, the worker thread and
 * ProcessTick, and are changed under lock on base.x.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Text;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Net.Security;
using System.Globalization;

namespace QueryRewriting
{
	/// <summary>
	/// Implements reliable udp with SSL
	/// </summary>
	internal class RudpConnection3 : ConnectionBase2, IBlockProcessor, IStreamWriter2
	{
        protected internal int LocalId;
        protected internal string HostName;
        protected internal string AliasName;
        protected internal string ServiceName;
        protected internal string ProxyAddress;
        protected internal string ProxyName;
        /// <summary>
        /// When set, DeliverPayload sends every packet through SendViaTurn instead of
        /// base.SendBytes, and SendViaTurn throws whenever it is false.
        /// </summary>
        protected internal bool TurnEnabled;
		/// <summary>
		/// The smallest pacing gap SendSegments will busy-wait for, so any shorter computed gap is
		/// skipped. ProcessBlockRange also uses it as its polling wait while the window stays
		/// closed.
		/// </summary>
		public static double MinimalWaitSeconds = 0.001;
		/// <summary>
		/// EmptyPayload and DisconnectMarker are two distinct zero-length arrays that RunCommand
		/// compares by reference, not by content. Passing EmptyPayload makes open or close wait for
		/// completion, and DisconnectMarker selects the immediate close used by Close. Any other
		/// empty array matches neither of them.
		/// </summary>
		public static byte[] EmptyPayload = new byte[0];
		public static byte[] DisconnectMarker = new byte[0];

		// rudp variables
		int state = 0;
		/// <summary>
		/// The sequence number the next data or NUL segment will carry. Bare acknowledgements and
		/// MTU probes carry it without advancing it.
		/// </summary>
		long sendSequence = 0;
		/// <summary>
		/// Sent in our SYN. An ACK whose ack number equals it completes the handshake in
		/// HandleSegment.
		/// </summary>
		long initialSequence = 0;
		/// <summary>
		/// Advertised to the peer in our SYN. In the SYN-received state, HandleSegment accepts
		/// sequence numbers up to twice this value above receiveSequence.
		/// </summary>
		int maxIncomingOutstanding = 800;
		int maxIncomingSegmentSize = 1424;
		/// <summary>
		/// maxOutgoingOutstanding and maxOutgoingSegmentSize start at these values and are replaced
		/// by the peer's SYN. The segment size feeds GetMaxPayloadSize2 until the congestion object
		/// reports a positive packet size.
		/// </summary>
		int maxOutgoingOutstanding = 800;
		int maxOutgoingSegmentSize = 1424;
		/// <summary>
		/// Bit 0x01 of localOptions asks for sequenced delivery. remoteOptions holds the options
		/// from the peer's SYN and decides how AcceptData orders incoming data.
		/// </summary>
		int localOptions = 1;
		int remoteOptions = 1;
		/// <summary>
		/// The highest sequence number accepted in order. AcceptData advances it, and every
		/// outgoing segment carries it as its ack number.
		/// </summary>
		long receiveSequence = 0;
		long remoteInitialSequence = 0;
		int logOptions = 0;
		/// <summary>
		/// The number of bytes the current SendSegments call has already put into segments.
		/// ProcessBlockRange reads it after a partial send to know where to resume.
		/// </summary>
		int sentLength = 0;

		/// <summary>
		/// How many retries a data or SYN segment gets before CheckRetransmits reports the peer
		/// unresponsive. NUL segments use keepAliveRetryCount instead.
		/// </summary>
		int maxRetransmitCount = 8;
		/// <summary>
		/// The base retransmit delay, added to the NowSeconds clock value. CheckRetransmits scales
		/// it by the attempt number.
		/// </summary>
		int retransmitTimeout = 1000;
		/// <summary>
		/// The earliest RetransmitTimeout in unackedQueue, or 0 when the queue is empty or a resend
		/// is forced. CheckRetransmits scans the queue only once the clock has passed it.
		/// </summary>
		double nextRetransmitTime = 0;
		/// <summary>
		/// keepAliveTime and keepAliveInterval are multiplied by 1000 before being added to
		/// NowSeconds values, which puts them on the same scale as retransmitTimeout.
		/// </summary>
		int keepAliveTime = 7200;
		int keepAliveInterval = 1;
		int keepAliveRetryCount = 5;
		/// <summary>
		/// A value of 0 disables the keep-alive check. Once the clock passes a nonzero deadline,
		/// CheckKeepAlive sends a tracked NUL.
		/// </summary>
		double keepAliveDeadline = 0;
		bool keepAliveEnabled = false;
		/// <summary>
		/// StartCloseWaitTimer adds closeWaitTimeout to the clock as it stands. A closeWaitDeadline
		/// of 0 means no close is pending.
		/// </summary>
		int closeWaitTimeout = 300;
		double closeWaitDeadline = 0.0;
		/// <summary>
		/// Set only by the passive open. With it set, a reset in the SYN-received state returns the
		/// connection to listening instead of failing it.
		/// </summary>
		bool passiveOpen = false;
		bool receiveEnabled = true;
		/// <summary>
		/// When false, HandleSegment drops segments that carry payload and are not SYN, RST or NUL,
		/// so receiveSequence never advances for them.
		/// </summary>
		bool acceptUdpData = true;
		bool lingerEnabled = true;
		int lingerSeconds = 1;
		/// <summary>
		/// With a worker thread, SenderLoop drains incoming segments and runs the timers. Without
		/// one, ReceiveSegment and ProcessTick call DeliverReceived directly.
		/// </summary>
		bool useWorkerThread = true;
		/// <summary>
		/// An edge flag for OnWritable. It is cleared when a send would block or the window closes,
		/// and set again by CheckWindowOpen or by a successful connect.
		/// </summary>
		bool sendReady = false;
		bool eackEnabled = true;
		/// <summary>
		/// Makes a nested or concurrent call to DeliverReceived return at once while another is
		/// running.
		/// </summary>
		bool processing = false;
		/// <summary>
		/// Ensures each connection sends its six MTU probes at most once, whether the handshake or
		/// the peer's first probe triggers them.
		/// </summary>
		bool probesSent = false;
		/// <summary>
		/// The largest packet size reported back in the peer's probe replies. It only ever grows.
		/// </summary>
		int detectedMtu = 0;

		/// <summary>
		/// Received segments, sorted by sequence number, waiting for DeliverReceived.
		/// </summary>
		SegmentQueue incomingQueue = new SegmentQueue();
		/// <summary>
		/// Sent segments, kept sorted until acknowledged. CheckRetransmits resends from here, and
		/// blocking sends wait for this queue to empty.
		/// </summary>
		SegmentQueue unackedQueue = new SegmentQueue();
		/// <summary>
		/// Segments received above the next expected number. AcceptData drains it, and
		/// BuildDataSegment lists its sequence numbers as extended acknowledgements.
		/// </summary>
		SegmentQueue outOfOrderQueue = new SegmentQueue();
		CmsContent dataSink = null;
		BbrCongestionControl congestion = new BbrCongestionControl();
		bool printDebugStats = false;
		bool statsThreadStarted = false;

		// tls variables
		protected internal string ConnectionName = "";
		IBinaryStream tlsLayer = null;   // caching TLS layer
		/// <summary>
		/// A value of 3 means the TLS stage is done. IsConnected requires it whenever IsSecure is
		/// true, and ResetProcessor sets it.
		/// </summary>
		protected internal int secureState = 0;
		/// <summary>
		/// The default of 3 makes IsSecure false. ResolveConnectStage copies this value into
		/// connectStage, mapping 0 to 1.
		/// </summary>
		int securityMode = 3;
		protected internal int connectStage = 3;
		protected internal int Phase = 1;
		/// <summary>
		/// A value in seconds. When positive, it overrides the handshake timeout that TryConnect
		/// passes to NegotiateTls.
		/// </summary>
		protected internal int connectionTimeout = 0;

		/// <summary>
		/// Set only when the owner implements IStreamWriter2. Open(string) and WriteBlock forward
		/// to it.
		/// </summary>
		IStreamWriter2 streamWriter = null;
		internal int BufferSizeHint = 40;
		internal int ProtocolFlags = 0;
		internal int certChainFlags = 0;
		public string CipherSuites = "*";
		public int MaxFragmentSize = 0x0fc0;

		// client
		public int RsaKeyBits = 2048;
		Certificate localCertificate = null;
		SessionCache sessionCache = null;
		object sessionData = null;

		string tls12SignatureAlgorithms = "sha512-ecdsa,sha512-rsa,sha512-dsa,sha384-ecdsa,sha384-rsa,sha384-dsa,sha256-ecdsa,sha256-rsa,sha256-dsa,sha224-ecdsa,sha224-rsa,sha224-dsa,sha1-ecdsa,sha1-rsa,sha1-dsa";
        string tls12SupportedGroups = "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1";
        string alpnProtocols = "";
        string negotiatedProtocol = "";
        bool allowWeakDhKeys = false;
        string tls13SignatureAlgorithms = "rsa_pss_sha256,rsa_pss_sha384,rsa_pss_sha512,rsa_pkcs1_sha256,rsa_pkcs1_sha384,rsa_pkcs1_sha512,ecdsa_secp256r1_sha256,ecdsa_secp384r1_sha384,ecdsa_secp521r1_sha512,ed25519,ed448";
        string tls13SupportedGroups = "ecdhe_x25519,ecdhe_x448,ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192,x25519_mlkem_768,secp256r1_mlkem_768,secp384r1_mlkem_1024,mlkem_512,mlkem_768,mlkem_1024";
        string tls13KeyShareGroups = "ecdhe_x25519,ecdhe_secp256r1,ecdhe_secp384r1,ffdhe_2048,ffdhe_3072";
        public string SecurityProvider = "*";
        Certificate previousCertificate = null;
        protected internal Certificate CurrentCertificate = null;
        protected internal Certificate SigningCertificate = null;
        bool useSystemTls = true;
        bool platformOption = false;
        bool checkRevocation = false;
        bool allowUntrustedRoot = false;
        bool certificatesVerified = false;
        bool requestClientCert = true;
        bool useAsyncHandshake = false;
        bool allowPlatformAes = true;   // Use platform AES if possible
		string cipherAlgorithm = "AES128GCM";
		string cipherKeyMaterial = "";
        string cipherSalt = "belbedor,rudp encrypt salt, not secret, just a salt";
        CryptoSession cryptoSession = null;
        protected internal TurnClientForwarder TurnClient = null;
        protected internal System.Collections.Hashtable ResolveCache = new System.Collections.Hashtable();

        /// <summary>
        /// Stores the owner as streamWriter only when it implements IStreamWriter2, then resets
        /// every TLS, cipher and TURN setting through InitializeDefaults.
        /// </summary>
        public RudpConnection3(object owner, object context) : base(owner, context)
		{
            E(262144);
            m(262144);
            k(65535);
            bool notWriter = !(owner is IStreamWriter2);
            if (!notWriter)
            {
                streamWriter = (IStreamWriter2)owner;
            }
            InitializeDefaults();
		}

        /// <summary>
        /// Restores the TLS, cipher and TURN settings to the values their field initializers give,
        /// and empties ResolveCache. ProxyAddress and ProxyName are left as they are.
        /// </summary>
        private void InitializeDefaults()
        {
            BufferSizeHint = 40;
            ProtocolFlags = 0;
            certChainFlags = 0;
            CipherSuites = "*";
            MaxFragmentSize = 0x0fc0;
            RsaKeyBits = 2048;
            localCertificate = null;
            sessionCache = null;
            sessionData = null;
            tls12SignatureAlgorithms = "sha512-ecdsa,sha512-rsa,sha512-dsa,sha384-ecdsa,sha384-rsa,sha384-dsa,sha256-ecdsa,sha256-rsa,sha256-dsa,sha224-ecdsa,sha224-rsa,sha224-dsa,sha1-ecdsa,sha1-rsa,sha1-dsa";
            tls12SupportedGroups = "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1";
            alpnProtocols = "";
            negotiatedProtocol = "";
            allowWeakDhKeys = false;
            tls13SignatureAlgorithms = "rsa_pss_sha256,rsa_pss_sha384,rsa_pss_sha512,rsa_pkcs1_sha256,rsa_pkcs1_sha384,rsa_pkcs1_sha512,ecdsa_secp256r1_sha256,ecdsa_secp384r1_sha384,ecdsa_secp521r1_sha512,ed25519,ed448";
            tls13SupportedGroups = "ecdhe_x25519,ecdhe_x448,ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192,x25519_mlkem_768,secp256r1_mlkem_768,secp384r1_mlkem_1024,mlkem_512,mlkem_768,mlkem_1024";
            tls13KeyShareGroups = "ecdhe_x25519,ecdhe_secp256r1,ecdhe_secp384r1,ffdhe_2048,ffdhe_3072";
            SecurityProvider = "*";
            previousCertificate = null;
            CurrentCertificate = null;
            SigningCertificate = null;
            useSystemTls = true;
            platformOption = false;
            checkRevocation = false;
            allowUntrustedRoot = false;
            certificatesVerified = false;
            requestClientCert = true;
            useAsyncHandshake = false;
            allowPlatformAes = true;   // Use platform AES if possible
            cipherAlgorithm = "AES128GCM";
            cipherKeyMaterial = "";
            cipherSalt = "belbedor,rudp encrypt salt, not secret, just a salt";
            TurnClient = null;

            LocalId = 0;
            HostName = "";
            AliasName = "";
            ServiceName = "";
            TurnEnabled = false;
            ResolveCache.Clear();
        }

		#region Statistics Printing Thread @@
		private void StatsLoop()
		{
            while (!IsConnected())
            {
                @as();
            }
            try
            {
                while (IsConnected())
                {
                    Thread.Sleep(1000);
                    StringBuilder stats = new StringBuilder("===STATS=====");
                    stats.Append("m_DetectedMTU=" + detectedMtu + "\r\n");
                    stats.Append("GetMaxPayloadSize() = " + GetMaxPayloadSize2() + "\r\n");
                    stats.Append(congestion.ToString());
                    Console.Error.WriteLine(stats.ToString());
                }
            }
            catch (System.Exception) { }
		}

		/// <summary>
		/// Starts the stats thread at most once per instance and never for a ConnectionServer,
		/// though the started flag is set in both cases.
		/// </summary>
		private void StartStatsThread()
		{
            if (statsThreadStarted)
            {
                return;
            }

            statsThreadStarted = true;

            bool isServer = (this is ConnectionServer);
            if (!isServer)
            {
                new System.Threading.Thread(new ThreadStart(StatsLoop)).Start();
            }
		}
		#endregion

		#region (P) PrintDebugStats @@
		/// <summary>
		/// Also switches logging in the congestion object, so the two settings stay in step.
		/// </summary>
		public void SetPrintDebugStats(bool enabled)
		{
            printDebugStats = enabled;
            congestion.SetLoggingEnabled(enabled);
		}

		public bool GetPrintDebugStats()
		{
			bool result = printDebugStats;
			return result;
		}
		#endregion

		#region (P) SequencedDelivery @@
		public bool IsSequencedDelivery()
		{
			bool result = (localOptions & 0x01)==(0x01);
			return result;
		}

		/// <summary>
		/// Allowed only in state 0, because localOptions goes out in the SYN. Only bit 0x01
		/// changes: for example, localOptions 1 with false becomes 0, and true sets the bit again.
		/// </summary>
		public void SetSequencedDelivery(bool enabled)
		{
			if (state != 0)
			{
                throw new PgpException(1001, "Cannot change sequenced delivery mode while connected.");
			}

			if (enabled)
			{
				localOptions |= 0x01;
			}
			else
			{
				localOptions &= ~(0x01);
			}
		}
		#endregion

		/// <summary>
		/// Reads bit 0x01 of the options the peer sent in its SYN. This bit, not the local setting,
		/// picks the branch taken in AcceptData.
		/// </summary>
		public bool IsRemoteSequenced()
		{
			bool result = (remoteOptions & 0x01)==(0x01);
			return result;
		}

		#region (P) RetransmitTimeout
		/// <summary>
		/// (milliseconds) default is 1000 milliseconds
		/// </summary>
		public int GetRetransmitTimeout()
		{
			int result = retransmitTimeout;
			return result;
		}
		
		public void SetRetransmitTimeout(int value)
		{
			retransmitTimeout = value;
		}
		#endregion

		#region (P) MaxReTransCount @@
		public int GetMaxRetransmitCount()
		{
			int result = maxRetransmitCount;
			return result;
		}

		public void SetMaxRetransmitCount(int value)
		{
			maxRetransmitCount = value;
		}
		#endregion

		#region (P) MaxIncomingSegSize @@
		public int GetMaxIncomingSegmentSize()
		{
			int result = maxIncomingSegmentSize;
			return result;
		}

		public void SetMaxIncomingSegmentSize(int value)
		{
			maxIncomingSegmentSize = value;
		}
		#endregion
		
		#region (P) MaxIncomingOutSegs @@
		public int GetMaxIncomingOutstandingCount()
		{
            int result = maxIncomingOutstanding;
			return result;
		}

		/// <summary>
		/// Refused once the connection has left state 0, because the value has already been
		/// advertised in the SYN and bounds the acceptance window in HandleSegment.
		/// </summary>
		public void SetMaxIncomingOutstandingCount(int value)
		{
			if (state != 0)
			{
                throw new PgpException(117, "Cannot change the property when RUDP is working.");
			}
			maxIncomingOutstanding = value;
		}
		#endregion

		#region (P) MaxPayloadSize @@
		/// <summary>
		/// Uses the congestion object's packet size once it is positive, otherwise the outgoing
		/// segment size, and subtracts 13 in both cases. For example, 1424 gives 1411 payload bytes
		/// per segment. SendNulProbe and the probe echo in HandleSegment use the same offset of 13.
		/// </summary>
		public int GetMaxPayloadSize2()
		{
			int result;
			if (congestion.GetPacketSize()<=0)
			{
				result = GetMaxOutgoingSegmentSize() - 13;
			}
			else
			{
				result = congestion.GetPacketSize() - 13;
			}
			return result;
		}
		#endregion

		#region (P) SendBufferSize @@
		public int GetMaxOutgoingSegmentSize()
		{
			int result = maxOutgoingSegmentSize;
			return result;
		}
		#endregion

		#region (P) LogOptions @@
		public int GetLogOptions()
		{
			int result = logOptions;
			return result;
		}

		public void SetLogOptions(int value)
		{
			logOptions = value;
		}
		#endregion

		#region (P) LocalHandle @@
		public string GetConnectionName()
		{
			string result = ConnectionName;
			return result;
		}
		#endregion

		public int GetSentLength()
		{
			int result = sentLength;
			return result;
		}

		public bool IsSendReady()
		{
			bool result = sendReady;
			return result;
		}

		/// <summary>
		/// True only in state 4 and, when IsSecure is true, only once secureState has reached 3.
		/// With the default securityMode of 3, the TLS part of the check is skipped.
		/// </summary>
		public bool IsConnected()
		{
			bool result = (state == 4)&& (IsSecure() ? (secureState==3) : true) ;
			return result;
		}

		/// <summary>
		/// Either opens toward the base class's stored host and port or runs the disconnect
		/// command. SendRange uses it to wrap a one-shot send.
		/// </summary>
		public void ToggleConnection(bool connect)
		{
			if (connect)
			{
                Open(base.MJ(),base.MH());
			}
			else
			{
				RequestDisconnect();
			}
		}

		/// <summary>
		/// Routes the base class's byte send through the reliable path. Raw packets leave only
		/// through base.SendBytes in DeliverPayload.
		/// </summary>
		public override void SendBytes(byte[] data)
		{
            SendData(data);
		}

		#region (P) SequencedTransmit @@
		public bool GetReceiveEnabled()
		{
			bool result = receiveEnabled;
			return result;
		}

		public void SetReceiveEnabled(bool enabled)
		{
			receiveEnabled = enabled;
		}
		#endregion

		#region (P) KeepAlive @@
		public bool GetKeepAliveEnabled()
		{
			bool result = keepAliveEnabled;
			return result;
		}

		/// <summary>
		/// On a change while connected, the deadline is rearmed keepAliveTime*1000 past the clock,
		/// whether the flag was turned on or off. For example, 7200 adds 7,200,000 to the clock
		/// value.
		/// </summary>
		public void SetKeepAliveEnabled(bool enabled)
		{
			if (enabled != GetKeepAliveEnabled())
			{
				keepAliveEnabled = enabled;
				if (IsConnected())
				{
					keepAliveDeadline = NowSeconds() + keepAliveTime * 1000;
				}
			}
		}
		#endregion

        #region (P) LingerBeforeClose @@
        public bool GetLingerEnabled()
        {
            bool result = lingerEnabled;
            return result;
        }

        public void SetLingerEnabled(bool enabled)
        {
            lingerEnabled = enabled;
        }
        #endregion

		#region (P) KeepAliveTime @@
		public int GetKeepAliveTime()
		{
			int result = keepAliveTime;
			return result;
		}

		public void SetKeepAliveTime(int value)
		{
			if (value != GetKeepAliveTime())
			{
				keepAliveTime = value;
				if (IsConnected())
				{
					keepAliveDeadline = NowSeconds() + keepAliveTime * 1000;
				}
			}
		}
		#endregion

		#region (P) UseWorkerThread @@
		public bool GetUseWorkerThread()
		{
			bool result = useWorkerThread;
			return result;
		}

		/// <summary>
		/// Can only change in state 0, because the worker thread is started at open time and runs
		/// until state returns to 0.
		/// </summary>
		public void SetUseWorkerThread(bool enabled)
		{
			if (enabled != GetUseWorkerThread())
			{
				if (state != 0)
				{
                    throw new PgpException(1001, "Cannot change UseWorkerThread while connected.");
				}
				useWorkerThread = enabled;
			}
		}
		#endregion

        #region (P) EACKEnabled @@
        public bool GetEackEnabled()
        {
            bool result = eackEnabled;
            return result;
        }

        public void SetEackEnabled(bool enabled)
        {
            eackEnabled = enabled;
        }
        #endregion

		#region IStreamWriter2 implementation @@
		/// <summary>
		/// Changed under the shared lock so that HandleSegment, which runs under that same lock,
		/// never sees a half-applied change.
		/// </summary>
		public override void SetAcceptUdpData(bool enabled)
		{
			lock (base.x)
			{
				acceptUdpData = enabled;
				DictionaryHelper.Y(base.x);
			}
		}
		
		public override bool GetAcceptUdpData()
		{
			bool result = acceptUdpData;
			return result;
		}
		#endregion

		/// <summary>
		/// Throws unless the connection is in state 0. It then stores host and port through cc and
		/// ci and runs the active-open command.
		/// </summary>
		public void Open(string host, int port)
		{
			if (state != 0)
			{
                throw new PgpException(1001, "Connection is already open.");
			}
			
			cc(host);
			ci(port);
			RunCommand(1);
		}

		public override void SendData(byte[] data)
		{
            SendDataInternal(data);
        }

        /// <summary>
        /// A null buffer is passed on with length 0, so SendSegments sends nothing and returns
        /// true.
        /// </summary>
        public override void SendDataInternal(byte[] data)
		{
			if (data != null)
			{
				SendRange(data, 0, data.Length);
			}
			else
			{
				SendRange(data, 0, 0);
			}
		}

        /// <summary>
        /// When not connected, the connection is opened for this one call and closed again in the
        /// finally block, even if the send throws.
        /// </summary>
        public override void SendRange(byte[] data, int offset, int length)
		{
			bool connectedHere = false;
			if (!IsConnected())
			{
				ToggleConnection(true);
				connectedHere = true;
			}

			try
			{
				RunCommand(2, data, offset, length);
			}
			finally
			{
				if (connectedHere)
				{
					ToggleConnection(false);
				}
			}
		}

        public override void SendString(string text)
        {
            SendDataInternal(StringHelper2.Gf(text, an()));
        }

		/// <summary>
		/// A graceful close. RunCommand's switch on state chooses between dropping a half-open
		/// attempt and lingering until acknowledgements arrive.
		/// </summary>
		public void RequestDisconnect()
		{
            RunCommand(3);
		}

		/// <summary>
		/// Runs command 4, which in RunCommand sets passiveOpen, picks an initial sequence, enters
		/// state 1 and starts the worker thread. It sends nothing.
		/// </summary>
		public void RequestAbort()
		{
            RunCommand(4);
		}

        /// <summary>
        /// An immediate close. DisconnectMarker makes an open connection drop its unacknowledged
        /// segments and send a reset. A PgpException, such as the one thrown while already closing,
        /// is ignored so that aQ() still runs.
        /// </summary>
        public override void Close()
        {
            lock (base.x)
            {
                try
                {
                    RunCommand(3, RudpConnection3.DisconnectMarker);
                }
                catch (PgpException)
                {
                }
                aQ();
            }
        }

        public override void OnIdleTimeout(int elapsed)
        {
        }

        #region Properties trout @@
        /// <summary>
        /// Each branch matches a property name with reader.U. When reader.k() is true, the branch
        /// returns the current value as text. Otherwise it stores the value taken from the reader
        /// and returns an empty string. Names that match nothing end in base.ReadOptions.
        /// </summary>
        protected internal override string ReadOptions(ConfigReader reader)
		{
			string result;
			if (reader.U("LogOptions"))
			{
				if (reader.k())
				{
					result = ""+GetLogOptions();
				}
				else
				{
					SetLogOptions(reader.l());
					result = "";
				}
			}
			else if (reader.U("RetransmitTimeout"))
			{
				if (reader.k())
				{
					result = ""+GetRetransmitTimeout();
				}
				else
				{
					SetRetransmitTimeout(reader.l());
					result = "";
				}
			}			
			else if (reader.U("MaxRetransmitCount"))
			{
				if (reader.k())
				{
					result = ""+GetMaxRetransmitCount();
				}
				else
				{
					SetMaxRetransmitCount(reader.l());
					result = "";
				}
			}
			else if (reader.U("KeepAliveTime"))
			{
				if (reader.k())
				{
					result = ""+GetKeepAliveTime();
				}
				else
				{
					SetKeepAliveTime(reader.l());
					result = "";
				}
			}
			else if (reader.U("KeepAliveInterval"))
			{
				if (reader.k())
				{
					result = ""+keepAliveInterval;
				}
				else
				{
					keepAliveInterval = reader.l();
					result = "";
				}
			}
			else if (reader.U("KeepAliveRetryCount"))
			{
				if (reader.k())
				{
					result = ""+keepAliveRetryCount;
				}
				else
				{
					keepAliveRetryCount = reader.l();
					result = "";
				}
			}
			else if (reader.U("CloseWaitTimeout"))
			{
				if (reader.k())
				{
					result = ""+closeWaitTimeout;
				}
				else
				{
					closeWaitTimeout = reader.l();
					result = "";
				}
			}
			else if (reader.U("UDPActive") && reader.k())
			{
				result = ""+dji();
			}
            else if (reader.U("UDPAcceptData"))
			{
				if (reader.k())
				{
                    result = "" + GetAcceptUdpData();
				}
				else
				{
                    SetAcceptUdpData(reader.X());
					result = "";
				}
			}
			else if (reader.U("SequencedDelivery"))
			{
				if (reader.k())
				{
					result = ""+IsSequencedDelivery();
				}
				else
				{
					SetSequencedDelivery(reader.X());
					result = "";
				}
			}
			else if (reader.U("MaxIncomingSegmentSize"))
			{
				if (reader.k())
				{
					result = ""+GetMaxIncomingSegmentSize();
				}
				else
				{
					SetMaxIncomingSegmentSize(reader.l());
					result = "";
				}
			}
			else if (reader.U("MaxIncomingOutstandingCount"))
			{
				if (reader.k())
				{
					result = ""+GetMaxIncomingOutstandingCount();
				}
				else
				{
					SetMaxIncomingOutstandingCount(reader.l());
					result = "";
				}
			}
			else if (reader.U("MaxOutgoingSegmentSize") && reader.k())
			{
				result = ""+maxOutgoingSegmentSize;
			}
			else if (reader.U("MaxOutgoingOutstandingCount") && reader.k())
			{
				result = ""+maxOutgoingOutstanding;
			}
			else if (reader.U("MaxPayloadSize") && reader.k())
			{
				result = ""+GetMaxPayloadSize2();
			}
			else if (reader.U("UseWorkerThread"))
			{
				if (reader.k())
				{
					result = ""+GetUseWorkerThread();
				}
				else
				{
					SetUseWorkerThread(reader.X());
					result = "";
				}
			}
            else if (reader.U("EACKEnabled"))
            {
                if (reader.k())
                {
                    result = "" + GetEackEnabled();
                }
                else
                {
                    SetEackEnabled(reader.X());
                    result = "";
                }
            }
			else if (reader.U("PrintDebugStats"))
			{
				if (reader.k())
				{
					result = ""+GetPrintDebugStats();
				}
				else
				{
					SetPrintDebugStats(reader.X());
					result = "";
				}
			}

            else if (reader.U("ConnectionTimeout"))
            {
                if (reader.k())
                {
                    result = "" + connectionTimeout;
                }
                else
                {
                    connectionTimeout = reader.l();
                    result = "";
                }
            }

            else if (reader.U("CertChainFlags"))
            {
                if (reader.k())
                {
                    result = "" + certChainFlags;
                }
                else
                {
                    certChainFlags = reader.l();
                    result = "";
                }

            }

			else if (reader.U("TLS12SignatureAlgorithms"))
			{
				if (reader.k())
				{
					result = tls12SignatureAlgorithms;
				}
				else
				{
					// Algorithm and group lists pass through the TlsProtocolHandler validators
					// before being stored. The TLS 1.3 group lists pass true to
					// ValidateSupportedGroups, and the TLS 1.2 list passes false.
					tls12SignatureAlgorithms = TlsProtocolHandler.ValidateTls12Algorithms(reader.J());
					
					result = "";
				}
			}

			else if (reader.U("ALPNExtension"))
			{
				if (reader.k())
				{
					result = alpnProtocols;
				}
				else
				{
					alpnProtocols = reader.J();
					
					result = "";
				}
			}


			else if (reader.U("AllowWeakDHKeys"))
			{
				if (reader.k())
				{
					result = "" + allowWeakDhKeys;
				}
				else
				{
					allowWeakDhKeys = reader.X();

					result = "";
				}
			}


			else if (reader.U("TLS13SignatureAlgorithms"))
			{
				if (reader.k())
				{
					result = tls13SignatureAlgorithms;
				}
				else
				{
					tls13SignatureAlgorithms = TlsProtocolHandler.ValidateTls13Algorithms(reader.J());
					
					result = "";
				}
			}


			else if (reader.U("TLS13KeyShareGroups"))
			{
				if (reader.k())
				{
					result = tls13KeyShareGroups;
				}
				else
				{
					tls13KeyShareGroups = TlsProtocolHandler.ValidateSupportedGroups(reader.J(), true);
					
					result = "";
				}
			}


			else if (reader.U("TLS13SupportedGroups"))
			{
				if (reader.k())
				{
					result = tls13SupportedGroups;
				}
				else
				{
					tls13SupportedGroups = TlsProtocolHandler.ValidateSupportedGroups(reader.J(), true);
					
					result = "";
				}
			}

			else if (reader.U("TLS12SupportedGroups"))
			{
				if (reader.k())
				{
					result = tls12SupportedGroups;
				}
				else
				{
					tls12SupportedGroups = TlsProtocolHandler.ValidateSupportedGroups(reader.J(), false);
					
					result = "";
				}
			}

            else if (reader.U("SSLEnabledCipherSuites"))
            {
                if (reader.k())
                {
                    result = GetCipherSuites();
                }
                else
                {
                    SetCipherSuites(reader.m());
                    result = "";
                }
            }

            else if (reader.U("AllowPlatformAES"))
            {
                if (reader.k())
                {
                    result = "" + allowPlatformAes;
                }
                else
                {
                    allowPlatformAes = reader.X();

                    result = "";
                }
            }

			else result = base.ReadOptions(reader);
			return result;
		}
		#endregion

		/// <summary>
		/// The finally block runs even when the base tick throws. Without a worker thread, received
		/// segments are therefore still drained and the writable check still runs.
		/// </summary>
		internal override void ProcessTick(int timeout)
		{
			try
			{
				base.ProcessTick(timeout);
			}
			finally
			{
				if (!useWorkerThread)
				{
					DeliverReceived();
				}
				CheckWindowOpen();
			}
		}
		
		#region State machine
		protected internal virtual void DeliverPayload(byte[] packet)
		{
			do
			{
				try
				{
					if (TurnEnabled)
					{
                        SendViaTurn(base.MJ(), base.MH(), packet);
					}
					else
					{
                        base.SendBytes(packet);
					}
					break;
				}
				catch (PgpException ex)
				{
					if (ex.D()!=135)
					{
						throw ex;
					}

                    @as();
				}
			} while(true);
		}

		/// <summary>
		/// Incoming packets are only queued here, sorted by sequence. They are processed in
		/// DeliverReceived, which runs at once when there is no worker thread and on the worker
		/// otherwise.
		/// </summary>
		protected internal virtual void ReceiveSegment(byte[] packet)
		{
			lock (base.x)
			{
				ReliableSegment segment = new ReliableSegment(packet);
				incomingQueue.InsertSorted(segment);
				
				if (!useWorkerThread)
				{
					DeliverReceived();
				}
				DictionaryHelper.Y(base.x);
			}
		}

		/// <summary>
		/// Clears sendReady before throwing code 135, so that CheckWindowOpen can raise OnWritable
		/// once the window opens again.
		/// </summary>
		protected internal virtual void FailWouldBlock(string message)
		{
			sendReady = false;
			throw new PgpException(135, message);
		}
		
		/// <summary>
		/// Builds, for a raw packet, a reset whose sequence is the packet's ack number plus one and
		/// whose ack is the packet's sequence number. That reset carries the ACK flag unless the
		/// sequence is -1.
		/// </summary>
		protected internal ReliableSegment ParseSegment(byte[] packet)
		{
			ReliableSegment segment = new ReliableSegment(packet);
			ReliableSegment reset = BuildResetSegment(segment.GetAckNumber()+1,segment.GetSequenceNumber());
			return reset;
		}

		/// <summary>
		/// Drains incomingQueue through HandleSegment, skipping payload segments below
		/// receiveSequence but still handling control segments. It then runs the close-wait,
		/// keep-alive and retransmit checks. The processing flag is cleared in finally even if a
		/// handler throws, so later calls are not locked out.
		/// </summary>
		protected internal void DeliverReceived()
		{
			if (processing)
			{
				return;
			}

			try
			{
				processing = true;

				lock (base.x)
				{
					bool hadData = false;
					long previousSequence = receiveSequence;
					ReliableSegment segment;
					while ((segment=incomingQueue.Dequeue())!=null)
					{
						if (segment.GetPayloadLength()>0)
						{
							hadData = true;
							if (segment.GetSequenceNumber()<receiveSequence)
							{
								continue;
							}
						}
						HandleSegment(segment);
					}
				
					// Sends one acknowledgement per drain, not per segment. For example, three
					// in-order data segments moving receiveSequence from 10 to 13 produce a single
					// ACK carrying 13.
					if (hadData || previousSequence != receiveSequence)
					{
						SendSegment(BuildDataSegment(null),false);
					}
				}
				CheckCloseWait();
				CheckKeepAlive();
				CheckRetransmits();
				if (DictionaryHelper.I() == ((ClientBase)this).E)
				{
					D();
				}
			}
			finally
			{
				processing = false; 
			}
		}

		/// <summary>
		/// Raises OnWritable only on the change from not ready to ready, and only while connected
		/// and while the congestion object allows sending. In every other case it just reports
		/// sendReady.
		/// </summary>
		protected internal bool CheckWindowOpen()
		{
			if (!sendReady)
			{
				if (!IsConnected())
				{
					sendReady = false;
				}
				else if (CanSend())
				{
					sendReady = true;
					OnWritable();
				}
			}
			bool result = sendReady;
			return result;
		}

		private bool CanSend()
		{
			bool result = congestion.CanSendNow();
			return result;
		}
		#endregion
		
		#region Utils
		/// <summary>
		/// Returns the congestion object's millisecond clock. Every deadline in this class is
		/// compared against this value.
		/// </summary>
		public static double NowSeconds()
		{
			double result = BbrCongestionControl.NowMilliseconds();
			return result;
		}

		/// <summary>
		/// Spins for the given number of milliseconds, measured in Stopwatch ticks, and calls D()
		/// on each pass. For example, 10 ms at a frequency of 10,000,000 ticks per second is
		/// 100,000 ticks.
		/// </summary>
		private void BusyWait(double milliseconds)
		{
			double ticks = Math.Round((milliseconds/1000) * Stopwatch.Frequency);
			Stopwatch watch = Stopwatch.StartNew();
			while (watch.ElapsedTicks<ticks)
			{
				D();
			}
			watch.Stop();
		}

		/// <summary>
		/// Tells the congestion object whether this write fills at least one outgoing segment, or
		/// at least 16384 bytes when secure. With a TLS layer, the bytes are written into it and
		/// the current sendReady is returned. Otherwise they are segmented here.
		/// </summary>
		private bool SendPayload(byte[] buffer, int offset, int length, bool blocking)
		{
			congestion.MarkAppLimited(length >= GetMaxOutgoingSegmentSize() || (IsSecure() && length>=16384));

            if (tlsLayer != null)
            {
                tlsLayer.WriteAt(buffer, offset, length, 0);
                return sendReady;
            }
            return SendSegments(buffer, offset, length, blocking);
		}

		/// <summary>
		/// The session is created once, on the first encrypt or decrypt. Later changes to the
		/// algorithm or key material do not replace an existing session.
		/// </summary>
		private void CreateCryptoSession()
		{
			cryptoSession = new CryptoSession();
			cryptoSession.InitializeCipher(cipherAlgorithm, cipherKeyMaterial, cipherSalt,allowPlatformAes);
		}
		
		private byte[] EncryptPayload(byte[] buffer, int offset, int length)
		{
			if (cryptoSession == null)
			{
				CreateCryptoSession();
			}

			cryptoSession.Authenticate(true,buffer,offset,length);

			byte[] encrypted = cryptoSession.Encrypt(buffer, offset, length);
			return encrypted;
		}

		/// <summary>
		/// Decrypts the whole received payload with the same lazily created session that encrypts
		/// outgoing data.
		/// </summary>
		private byte[] DecryptPayload( byte[] buffer)
		{
			if (cryptoSession == null)
			{
				CreateCryptoSession();
			}
			cryptoSession.Authenticate(false,buffer,0,buffer.Length);

			byte[] decrypted = cryptoSession.Decrypt(buffer,0,buffer.Length);
			return decrypted;
		}

		/// <summary>
		/// Cuts the buffer into chunks of at most GetMaxPayloadSize2 bytes and sends each as a
		/// tracked data segment, encrypting first when key material is set. For example, 3000 bytes
		/// at 1411 per segment go out as 1411, 1411 and 178. When the window closes, a blocking
		/// call spins until it reopens. A non-blocking call stops, clears sendReady and returns
		/// false, with sentLength holding the bytes already sent.
		/// </summary>
		private bool SendSegments(byte[] buffer, int offset, int length, bool blocking)
		{
			bool result = true;
			if (buffer!=null && buffer.Length!=0)
			{
				sentLength = 0;
				int maxPayload = GetMaxPayloadSize2();
				int chunk = maxPayload>length ? length : maxPayload;
				while (chunk>0)
				{
					ReliableSegment segment = null;

					lock (base.x)
					{
						if (HasCipherKey())
						{
							byte[] encrypted = EncryptPayload(buffer, sentLength+offset, chunk);
							segment = BuildDataSegment(encrypted);
						}
						else
						{
							segment = BuildDataSegment(buffer, sentLength+offset, chunk);
						}
				
						SendSegment(segment, true);
					}

					sentLength += chunk;
					length -= chunk;
					chunk = maxPayload>length ? length : maxPayload;

					D();

					// The pacing gap still owed is the next send interval minus the time since
					// this segment left. Gaps up to MinimalWaitSeconds are skipped.
					double wait = congestion.GetNextSendInterval()-(NowSeconds()-((RateSample2)segment).SentTime);
					if (wait>MinimalWaitSeconds)
					{
						BusyWait(wait);
					}

					if (!CanSend())
					{
						congestion.LogDebug("no window");

						if (blocking)
						{
							while (!CanSend())
							{
								BusyWait(0.01);
							}
						}
						else
						{
							sendReady = false;
							result = false;
							break;
						}
					}
				}

				// A blocking send returns only after every tracked segment, not just this call's
				// segments, has been acknowledged or removed.
				if (blocking)
				{
					while (unackedQueue.GetCount()>0)
					{
						@as();
					}
				}
			}
			return result;
		}

		/// <summary>
		/// A probe is a NUL segment that is not tracked and does not advance sendSequence. Its
		/// payload is size minus 13 zero bytes. A report carries the size as two bytes instead,
		/// high byte first: for example, 2848 becomes 0x0B, 0x20.
		/// </summary>
		private void SendNulProbe(int size, bool report)
		{
			ReliableSegment probe = new ReliableSegment(18, base.MY(), base.MH(), sendSequence, receiveSequence);
			
			probe.UpdateLength();

			if (report)
			{
				byte[] payload = new byte[2];
				payload[1] = (byte)(size&0xff);
				payload[0] = (byte)((size>>8)&0xff);

				probe.WriteBytes(payload);
			}
			else
			{
				byte[] payload = new byte[size-13];				
				probe.WriteBytes(payload);
			}
			
			SendSegment(probe,false);
		}

		/// <summary>
		/// Keeps only the largest size reported and passes each new maximum to the congestion
		/// object.
		/// </summary>
		private void UpdateDetectedMtu(int size)
		{
			if (size > detectedMtu)
			{
				detectedMtu = size;
				congestion.SetMaxPacketSize(detectedMtu);
			}
		}
		#endregion

		#region Execution Engine
		private void RunCommand(int command)
		{
			RunCommand(command, null,0,0);
		}

		private void RunCommand(int command,byte[] data)
		{
			if (data!=null)
			{
				RunCommand(command, data,0,data.Length);
			}
			else
			{
				RunCommand(command, null,0,0);
			}
		}

		/// <summary>
		/// Runs one command code: 1 sends a SYN, 2 sends data, 3 closes, 4 opens passively and 5
		/// sends a keep-alive. When ewf is positive and base.e is zero, au() runs first, and the
		/// finally block then resets base.e and calls ao() if ewj is set. Whether a command waits
		/// depends on ay() being positive or on the EmptyPayload marker.
		/// </summary>
		private void RunCommand(int command, byte[] data, int offset, int length)
		{
            bool timed = ewf > 0 && base.e == 0;
            if (timed)
            {
                au();
            }

			try
			{
				switch (command)
				{
					case 1:
                        {
                            // The SYN is sent and state 2 is set under the lock before the worker
                            // starts, so the first incoming SYN-ACK already finds state 2.
                            doo(true);
                            lock (base.x)
                            {
                                initialSequence = CreateInitialSequence();
                                sendSequence = initialSequence + 1;
                                SendSegment(BuildSynSegment(false), true);
                                state = 2;

                                StartSenderThread();
                            }
                            try
                            {
                                // Waits for state 4 and, when secure, for secureState 3. On codes
                                // 201, 1006 or 1009 the connection is reset before the exception
                                // propagates, which leaves state 0 for a later Open.
                                if (ay() > 0 || data == EmptyPayload)
                                {
                                    while (state != 4 || (IsSecure() && secureState != 3))
                                    {
                                        @as();
                                    }
                                }
                            }
                            catch (PgpException ex)
                            {
                                if (ex.D() == 201 || ex.D() == 1006 || ex.D() == 1009)
                                {
                                    ResetConnection();
                                }
                                throw;
                            }
                            break;
                        }

					case 2:
						// Blocks when ay() is positive. A non-blocking send that could not finish
						// throws code 135 through FailWouldBlock.
						if (!SendPayload(data, offset, length, ay()>0) && ay() == 0)
						{
                            FailWouldBlock("Error: WOULDBLOCK, Please send data later.");
						}
						break;

					case 3:
						lock (base.x)
						{
							switch (state)
							{
								// States 0 and 1 have no peer to notify. States 2 and 3 send a
								// reset and report the connect as failed.
								case 0:
									return;

								case 1:
									ResetConnection();
									return;
								
								case 2:
								case 3:
									SendSegment(BuildResetSegment(sendSequence,-1),false);
									OnConnectResult(1, "Error - Disconnect is invoked.");
									ResetConnection();
									return;
				
								case 4:
									// A reference test for the marker that Close passes. It
									// discards pending segments, sends a reset and reports the
									// closure at once.
									if (data==DisconnectMarker)
									{
										unackedQueue.Clear();

										SendSegment(BuildResetSegment(sendSequence,-1),false);

										OnCloseReason("Close the connection immediately.", 0, "OK");
										OnRemoteClosed(0, "OK");
										ResetConnection();
									}
									else
									{
										if (GetLingerEnabled())
										{
											// Waits lingerSeconds, counted in milliseconds of
											// ArrayUtil.t(), for unackedQueue to empty; the
											// default of 1 gives a 1000 ms deadline. The timeout
											// throws 201, which is caught right here, logged and
											// followed by O(), so the close continues.
											try
											{
                                                long deadline = ArrayUtil.t() + lingerSeconds * 1000;
                                                while (unackedQueue.GetCount() > 0)
                                                {
                                                    @as();
                                                    if (ArrayUtil.t() >= deadline)
                                                    {
                                                        throw new PgpException(201, "Linger timeout.");
                                                    }
                                                }
											}
                                            catch (PgpException ex)
                                            {
                                                OnDebugMessage("Failed to send buffered data: " + PgpException.D(ex));
                                                if (ex.D() == 201)
                                                {
                                                    O();
                                                }
                                            }
										}
										else
										{
											// Without linger, pending segments are reported
											// through s with code 1006 before the reset goes out.
											if (unackedQueue.GetCount() > 0)
											{
                                                s(1006, "There are unacknowledged packets.");
											}
										}

										SendSegment(BuildResetSegment(sendSequence,-1),false);
										// State 5 waits for the peer's reset. If none comes, the
										// close-wait timer ends the connection after
										// closeWaitTimeout.
										state = 5;

										StartCloseWaitTimer();
									}
									break;
				
								case 5:
                                    throw new PgpException(1001, "Connection closing.");
							}

						}
						// Only a blocking caller, or one passing EmptyPayload, waits for the state
						// to reach 0.
						if (ay()>0 || data==EmptyPayload)
						{
							while (state!=0)
							{
								@as();
							}
						}
						break;
					
					// Takes no lock and sends no SYN. The connection listens in state 1 until
					// HandleSegment sees the peer's SYN.
					case 4:
						passiveOpen = true;
						initialSequence = CreateInitialSequence();
						sendSequence = initialSequence + 1;
						state = 1;
						StartSenderThread();
						break;

					case 5:
						// The keep-alive NUL is tracked with a timeout of keepAliveInterval*1000,
						// so an unanswered one is resent and counted against keepAliveRetryCount.
						if (!CanSend())
						{
							FailWouldBlock("Error: WOULDBLOCK, Please send keep alive later.");
						}

						lock (base.x)
						{
							SendSegment(BuildNulSegment(), true, keepAliveInterval*1000);
							ResetKeepAliveTimer();
							if (HasLogFlag(2))
							{
								OnDebugMessage("SendKeepAlive invoked, sent NUL to remote host.");
							}

							if (ay()>0)
							{
								while (unackedQueue.GetCount() > 0)
								{
									@as();
								}
							}
						}
						break;
				}
			}
			finally
			{
                if (timed)
                {
                    base.e = 0;

                    if (ewj)
                    {
                        ao();
                    }
                }
			}
		}

		private bool HasLogFlag(int flag)
		{
			bool result = ((logOptions&flag)==(flag));
			return result;
		}

		// Invoked after rendezvous has succeed or error occured
		protected internal void ResetConnection()
		{
			// Clears the queues, timers and sequence counters and returns to state 0, which also
			// ends SenderLoop. receiveSequence and the peer's values are left for the next SYN to
			// overwrite, and doo(false) runs last.
			passiveOpen = false;
			sendSequence = 0;
			initialSequence = 0;

			outOfOrderQueue.Clear();
			unackedQueue.Clear();
			incomingQueue.Clear();

			closeWaitDeadline = 0;
			state = 0;
			keepAliveDeadline = 0;
			sendReady = false;

            doo(false);
		}

		private void SendSegment(ReliableSegment segment, bool track)
		{
			SendSegment(segment,track,0);
		}

		/// <summary>
		/// Serializes the segment first. When track is true, it then stores the segment in
		/// unackedQueue with its retransmit deadline and send time and reports it to the congestion
		/// object. Retransmissions pass track as false, so they are never queued twice and keep
		/// their original send time.
		/// </summary>
		private void SendSegment(ReliableSegment segment, bool track, int timeout)
		{
			byte[] packet = segment.ToBytes();
			if (HasLogFlag(1))
			{
				OnDebugMessage(segment.Describe(true));
			}
			if (track)
			{
				unackedQueue.InsertSorted(segment);

				double now = NowSeconds();
				segment.RetransmitTimeout = timeout > 0 ? now + timeout : now + GetRetransmitTimeout();
				((RateSample2)segment).SentTime = now; 

				congestion.OnPacketSent(segment);
			}

			DeliverPayload(packet);
		}

		/// <summary>
		/// Applies one received segment according to state: 0 closed, 1 listening, 2 SYN sent, 3
		/// SYN received, 4 open, 5 closing, as RunCommand and this method set those values. Every
		/// call counts as activity and pushes the keep-alive deadline forward.
		/// </summary>
		private void HandleSegment(ReliableSegment segment)
		{
            OnActivity();
			if (acceptUdpData == false) 
			{
				if (!(segment.IsSyn() || segment.IsRst() || segment.IsNul() || segment.GetPayloadLength()<= 0)) 
				{
					return;
				}
			}

			if (HasLogFlag(1)) 
			{
				OnDebugMessage(segment.Describe(false));
			}

			switch (state)
			{
				// When closed, anything other than a reset is answered with a reset. That reset
				// carries the ack number plus one when the segment had ACK or NUL set.
				case 0:
					if (segment.IsRst())
					{
						break;
					}

					if (segment.IsAck() || segment.IsNul())
					{
						SendSegment(BuildResetSegment(segment.GetAckNumber()+1,-1), false);
					}
					else
					{
						SendSegment(BuildResetSegment(0,receiveSequence), false);
					}
					break;

				case 1:
					if (segment.IsRst())
					{
						break;
					}

					if (segment.IsAck() || segment.IsNul())
					{
						SendSegment(BuildResetSegment(segment.GetAckNumber()+1,-1), false);
					}
					else if (segment.IsSyn())
					{
						// The peer's SYN fixes its starting sequence. The values read with
						// ReadField at 13, 15 and 17 become the outgoing outstanding count, the
						// outgoing segment size and remoteOptions.
						receiveSequence = segment.GetSequenceNumber();
						remoteInitialSequence = segment.GetSequenceNumber();
						maxOutgoingOutstanding = segment.ReadField(13);
						maxOutgoingSegmentSize = segment.ReadField(15);
						remoteOptions = segment.ReadField(17);
						OnDebugMessage("SYN received. (MaxOutstandingCount=" + maxOutgoingOutstanding + ",MaxSegmentSize=" + maxOutgoingSegmentSize + ",SequencedDelivery=" + IsRemoteSequenced() + ")");			
				
						SendSegment(BuildSynSegment(true),true);
						state = 3;
					}					
					break;
			
				case 2:
					// An ACK that does not acknowledge our SYN gets a reset reply, but processing
					// still continues to the checks below.
					if (segment.IsAck())
					{
						if (!segment.IsRst() && segment.GetAckNumber()!=initialSequence)
						{
							SendSegment(BuildResetSegment(segment.GetAckNumber()+1,-1), false);
						}
					}

					// A reset counts as a refusal only when it also carries ACK. A bare reset is
					// ignored.
					if (segment.IsRst())
					{
						if (segment.IsAck())
						{
							OnCloseReason("SSYN_RRST", 0, "connection refused");
							ResetConnection();
							djC(new PgpException(1009, "Remote host refused the connecting request."));
						}		
						break;
					}
					
					if (segment.IsSyn())
					{
						receiveSequence = segment.GetSequenceNumber();
						remoteInitialSequence = segment.GetSequenceNumber();
						maxOutgoingOutstanding = segment.ReadField(13);
						maxOutgoingSegmentSize = segment.ReadField(15);
						remoteOptions = segment.ReadField(17);
						OnDebugMessage("SYN received. (MaxOutstandingCount=" + maxOutgoingOutstanding + ",MaxSegmentSize=" + maxOutgoingSegmentSize + ",SequencedDelivery=" + IsRemoteSequenced() + ")");			
				
						// A SYN with ACK completes the active open. Our SYN is acknowledged, state
						// becomes 4, a bare ACK goes out, and TLS completes on a pool thread, so
						// its tick loop does not run inside this handler.
						if (segment.IsAck())
						{
							AcknowledgeUpTo(segment.GetAckNumber());
							state = 4;
							SendSegment(BuildDataSegment(null),false);
                            
							ResetKeepAliveTimer();
							if (printDebugStats)
							{
								StartStatsThread();
							}

                            ThreadPool.QueueUserWorkItem(CompleteHandshake);
						}
						else
						{
							// A SYN without ACK means both sides opened at once. Our tracked SYN
							// is dropped and replaced by a SYN-ACK.
							state = 3;
							unackedQueue.Clear();
							SendSegment(BuildSynSegment(true),true);
						}
					}
					break;
		
				case 3:
                    // The acceptance window: with receiveSequence 100 and maxIncomingOutstanding
                    // 800, only 101 to 1700 pass. Anything else is answered with a bare ACK and
                    // otherwise ignored.
                    if (segment.GetSequenceNumber() <= receiveSequence || segment.GetSequenceNumber() > receiveSequence + maxIncomingOutstanding * 2)
					{
						SendSegment(BuildDataSegment(null),false);
						break;
					}
					
					if (segment.IsRst())
					{
						// A reset during a passive open returns to listening. During an active
						// open it ends the attempt.
						if (passiveOpen)
						{
							state = 1;
						}
						else
						{
							OnCloseReason("RSYN_SACK_RRST", 0, "Connection Refused");
							ResetConnection();
						}
						break;
					}
					
					if (segment.IsSyn())
					{
						if (segment.GetSequenceNumber()==remoteInitialSequence)
						{
							break;
						}
						SendSegment(BuildResetSegment(segment.GetAckNumber()+1,-1),false);

						OnCloseReason("RSYN_SACK_RSYN", 0, "Connection Refused");
						ResetConnection();
						break;
					}
					
					if (segment.IsEack())
					{
						SendSegment(BuildResetSegment(segment.GetAckNumber()+1,-1), false);
						break;
					}
					
					// Only an ACK of our initialSequence opens the connection, and any other ACK
					// gets a reset. A segment without ACK is ignored here.
					if (segment.IsAck())
					{
						if (segment.GetAckNumber()==initialSequence)
						{
							AcknowledgeUpTo(segment.GetAckNumber());
							state = 4;
							ResolveConnectStage();

							OnConnectResult(0, "OK");
							ResetKeepAliveTimer();

                            // Starts MTU discovery with six untracked probes of 2848, 5696, 8544,
                            // 11392, 14240 and 17088 bytes.
                            for (int probe = 1; probe <= 6; probe++)
                            {
                                SendNulProbe(1424 * probe * 2, false);
                            }
                            probesSent = true;

							if (printDebugStats)
							{
								StartStatsThread();
							}
						}
						else
						{
							SendSegment(BuildResetSegment(segment.GetAckNumber()+1,-1), false);
							break;
						}
					}
					else
					{
						break;
					}
					
					if (segment.GetPayloadLength()>0 || segment.IsNul())
					{
						AcceptData(segment);
						SendSegment(BuildDataSegment(null),false);
					}
					break;

				case 4:
					// A NUL with payload is an MTU probe or report and never touches sequence
					// numbers. A zero value at the data offset marks a probe, which is answered
					// with a report of payload length plus 13, the probe's own size. A positive
					// value is a report and goes to UpdateDetectedMtu.
					if (segment.IsNul())
					{
						bool hasPayload = (segment.GetPayloadLength() > 0);

						if (hasPayload)
						{
							int dataOffset = segment.GetDataOffset();
							int reportedSize = segment.ReadField(dataOffset);

							bool isReport = (reportedSize>0);
							if (isReport)
							{
								UpdateDetectedMtu(reportedSize);
							}
							else
							{
								SendNulProbe(segment.GetPayloadLength()+13, true);
							}
						
							if (!probesSent)
							{
								probesSent = true;

								for (int probe = 1; probe <= 6; probe++)
								{
									SendNulProbe(1424 * probe * 2, false);
								}
							}

							break;
						}
					}
				
					// A segment at or below receiveSequence is ignored entirely, including its ack
					// field.
					if (segment.GetSequenceNumber()<=receiveSequence)
					{
					}
					else if (segment.IsRst())
					{
						OnCloseReason("Remote host disconnected.", 0, "OK");
						OnRemoteClosed(0, "OK");
						ResetConnection();
					}
					else if (segment.IsNul())
					{
						// A keep-alive NUL uses up a sequence number, so it goes through
						// AcceptData just like data.
						AcceptData(segment);
					}
					else if (segment.IsSyn())
					{
						if (segment.GetSequenceNumber()==remoteInitialSequence)
						{
							SendSegment(BuildDataSegment(null), false);
						}
						else
						{
							SendSegment(BuildResetSegment(segment.GetAckNumber()+1,-1),false);

							OnCloseReason("Remote host disconnected.", 0, "OK");
							OnRemoteClosed(0, "OK");
							ResetConnection();
						}
					}
					else
					{
						// The cumulative ACK is applied before the extended acknowledgements. Data
						// above receiveSequence then goes to AcceptData.
						if (segment.IsAck())
						{
							AcknowledgeUpTo(segment.GetAckNumber());
						}
						if (segment.IsEack())
						{
							ProcessEack(segment.GetAckNumber(),segment.GetEackNumbers());
						}
						if (segment.GetPayloadLength()>0)
						{
							if (segment.GetSequenceNumber()>receiveSequence)
							{
								AcceptData(segment);
							}
						}
					}
					break;

				case 5:
					// While closing, only the peer's reset finishes the close. Everything else is
					// dropped.
					if (segment.IsRst())
					{
						StopCloseWaitTimer();

						OnCloseReason("Remote host disconnected.", 0, "OK");
						OnRemoteClosed(0, "OK");
						ResetConnection();
					}
					break;
			}
		}

        /// <summary>
        /// Runs on a pool thread after an active open. With the default connect stage of 3,
        /// TryConnect does nothing and success is reported at once. In stage 1, success is reported
        /// only if the TLS negotiation has left the connection connected.
        /// </summary>
        private void CompleteHandshake(object stateInfo)
        {
            ResolveConnectStage();
            TryConnect();
            if (connectStage != 1 || IsConnected())
            {
                OnConnectResult(0, "OK");
            }
        }

		private void StartCloseWaitTimer()
		{
			if (HasLogFlag(2))
			{
                OnDebugMessage("Starting CLOSE-WAIT timer.");
			}
			closeWaitDeadline = NowSeconds() + closeWaitTimeout;
		}

		private void StopCloseWaitTimer()
		{
			closeWaitDeadline = 0;
		}

		/// <summary>
		/// Calls O() when ClientBase.t is false and base.e is nonzero, then pushes the keep-alive
		/// deadline forward.
		/// </summary>
		private void OnActivity()
		{
			if (!(((ClientBase)this).t || base.e == 0))
			{
				O();
			}
			ResetKeepAliveTimer();
		}

		/// <summary>
		/// The deadline stays at zero unless the connection is up and keep-alive is enabled.
		/// </summary>
		private void ResetKeepAliveTimer()
		{
			if (false == IsConnected())
			{
				keepAliveDeadline = 0;
			}
			else if (keepAliveEnabled)
			{
				keepAliveDeadline = (NowSeconds() + keepAliveTime*1000);
			}
			else
			{
				keepAliveDeadline = 0;
			}
		}

		/// <summary>
		/// Finds the smallest RetransmitTimeout in the queue, or 0 when the queue is empty. For
		/// example, deadlines of 5200, 4100 and 6000 give 4100.
		/// </summary>
		private void UpdateNextRetransmitTime()
		{
			if (unackedQueue.GetCount()==0)
			{
				nextRetransmitTime = 0;
			}
			else
			{
				ReliableSegment segment = unackedQueue.PeekFirst();
				nextRetransmitTime = segment.RetransmitTimeout;
				while ((segment=segment.NextSegment)!=null)
				{
					if (segment.RetransmitTimeout<nextRetransmitTime)
					{
						nextRetransmitTime = segment.RetransmitTimeout;
					}
				}
			}
		}

		/// <summary>
		/// Taken from the clock modulo 65535, so the value always lies between 0 and 65534.
		/// </summary>
		private int CreateInitialSequence()
		{
			int sequence = (int)(NowSeconds()%65535);
			int result = sequence;
			return result;
		}

		/// <summary>
		/// Uses flags 3 for a SYN-ACK acknowledging receiveSequence and flags 1 for a plain SYN
		/// with ack 0. Both carry initialSequence and the three local values written with SetFlags.
		/// </summary>
		private ReliableSegment BuildSynSegment(bool withAck)
		{
			ReliableSegment segment = new ReliableSegment(withAck ? 3:1,base.MY(),base.MH(),initialSequence,withAck ? receiveSequence:0);			
			segment.SetFlags(maxIncomingOutstanding);
			segment.SetFlags(maxIncomingSegmentSize);
			segment.SetFlags(localOptions);
			segment.UpdateLength();
			ReliableSegment result = segment;
			return result;
		}

		/// <summary>
		/// Uses flags 8 alone when ack is -1, with the ack field sent as 0. Any other ack adds flag
		/// 0x02, giving flags 10.
		/// </summary>
		private ReliableSegment BuildResetSegment(long sequence, long ack)
		{
			int flags = 8;
			if (ack==-1)
			{
				ack = 0;
			}
			else
			{
				flags |= 0x02;
			}
			ReliableSegment segment = new ReliableSegment(flags,base.MY(),base.MH(),sequence,ack);
			segment.UpdateLength();
			ReliableSegment result = segment;
			return result;
		}
		
		/// <summary>
		/// Uses flags 18, like a probe, but this segment advances sendSequence, so the peer must
		/// acknowledge it in order.
		/// </summary>
		private ReliableSegment BuildNulSegment()
		{
			ReliableSegment segment = new ReliableSegment(18, base.MY(), base.MH(), sendSequence, receiveSequence);
			segment.UpdateLength();

			sendSequence = NextSequence(sendSequence);
			
			ReliableSegment result = segment;
			return result;
		}

		private ReliableSegment BuildDataSegment(byte[] data)
		{
			ReliableSegment result = BuildDataSegment(data,0,data==null?0:data.Length);
			return result;
		}

		/// <summary>
		/// Always sets flag 2. Flag 0x06 is added when eack is enabled, the out-of-order queue is
		/// not empty and at least 4 bytes remain beside the data. Queued sequence numbers fill that
		/// room at 4 bytes each: 1400 data bytes against a 1411 limit leave 11 bytes, room for two.
		/// sendSequence advances only when data is written, so bare ACKs reuse the current number.
		/// </summary>
		private ReliableSegment BuildDataSegment(byte[] data, int offset, int length)
		{
			int flags = 2;
			int room = GetMaxPayloadSize2()-length;
			if (room >= 4 && eackEnabled && outOfOrderQueue.GetCount() > 0)
			{
				flags |= 0x06;
			}

			ReliableSegment segment = new ReliableSegment(flags,base.MY(),base.MH(),sendSequence,receiveSequence);

			ReliableSegment pending = outOfOrderQueue.PeekFirst();
			while (room>=4 && pending!=null)
			{
				segment.WriteSequenceNumber(pending.GetSequenceNumber());
                room -= 4;
				pending=pending.NextSegment;
			}
			segment.UpdateLength();

			if (data!=null && length>0)
			{
				segment.WriteSegment(data,offset,length);

				sendSequence = NextSequence(sendSequence);
			}

			ReliableSegment result = segment;
			return result;
		}

		private long NextSequence(long sequence)
		{
			long result = sequence+1;
			return result;
		}

		/// <summary>
		/// With remote sequencing, data is delivered strictly in order and early segments wait in
		/// outOfOrderQueue. Without it, a new segment is delivered at once even when early, and
		/// queued only so receiveSequence can move past it later. Example: with receiveSequence 10,
		/// segment 12 is queued. When 11 arrives, receiveSequence becomes 11 and then 12, and 12 is
		/// delivered at that point only if sequencing is on.
		/// </summary>
		private void AcceptData(ReliableSegment segment)
		{
			long expected = NextSequence(receiveSequence);
			if (IsRemoteSequenced())
			{
				if (segment.GetSequenceNumber()==expected)
				{
					receiveSequence = expected;

					if (segment.GetPayloadLength()>0)
					{
						ReceiveData(segment.GetPayload());
					}

					ReliableSegment queued = outOfOrderQueue.PeekFirst();
					while (queued!=null)
					{
						expected = NextSequence(receiveSequence);
						if (queued.GetSequenceNumber()==expected)
						{
							receiveSequence = expected;

							if (queued.GetPayloadLength()>0)
							{
								ReceiveData(queued.GetPayload());
							}
							outOfOrderQueue.Unlink(queued);
						}
						else if (queued.GetSequenceNumber()<=receiveSequence)
						{
							// Stale entries at or below receiveSequence are dropped. The walk
							// stops at the first gap.
							outOfOrderQueue.Unlink(queued);
						}
						else
						{
							break;
						}
						queued=queued.NextSegment;
					}
				}
				else
				{
					if (segment.GetSequenceNumber()>receiveSequence)
					{
						outOfOrderQueue.InsertSorted(segment);
					}
				}
			}
			else
			{
				if (segment.GetSequenceNumber()==expected)
				{
					receiveSequence = expected;

					ReliableSegment queued = outOfOrderQueue.PeekFirst();
					while (queued!=null)
					{
						expected = NextSequence(receiveSequence);
						if (queued.GetSequenceNumber()==expected)
						{
							receiveSequence = expected;
							outOfOrderQueue.Unlink(queued);
						}
						else if (queued.GetSequenceNumber()<=receiveSequence)
						{
							outOfOrderQueue.Unlink(queued);
						}
						else
						{
							break;
						}
						queued=queued.NextSegment;
					}
				}
				else
				{
					if (segment.GetSequenceNumber()>receiveSequence)
					{
						outOfOrderQueue.InsertSorted(segment);
					}
					else
					{
						// A duplicate at or below receiveSequence is not delivered a second time.
						return;
					}
				}

				if (segment.GetPayloadLength()>0)
				{
					ReceiveData(segment.GetPayload());
				}
			}
		}

		/// <summary>
		/// With a TLS layer, received bytes are decrypted with the symmetric key, if one is set,
		/// and then written into that layer. Without a TLS layer, they go straight to DispatchData.
		/// </summary>
		private void ReceiveData(byte[] data)
		{
            if (tlsLayer != null)
            {
                if (HasCipherKey())
                {
                    data = DecryptPayload(data);
                }
                tlsLayer.Write(data, 0, data.Length);
            }
            else
            {
                DispatchData(data);
            }
		}

		/// <summary>
		/// Decrypts only when there is no TLS layer, because ReceiveData has already decrypted
		/// before feeding TLS. Exceptions from dataSink go to djC, and OnRawData is raised in every
		/// case.
		/// </summary>
		private void DispatchData(byte[] data)
		{
			if (HasCipherKey() && tlsLayer == null)
			{
				data = DecryptPayload(data);
			}
			if (dataSink!=null)
			{
				try{
					if (dataSink!=null)
					{
						dataSink.dPz(data);
					}
				}
				catch(System.Exception ex)
				{
                    djC(ex);
				}
			}
			OnRawData(data);
		}

		/// <summary>
		/// Ends a connection still closing once its deadline passes, and reports it the same way as
		/// a remote close.
		/// </summary>
		private void CheckCloseWait()
		{
			if (closeWaitDeadline>0 && NowSeconds()>closeWaitDeadline)
			{
				OnCloseReason("CLOSE-WAIT timer expired, closing the connection.", 0, "OK");
				OnRemoteClosed(0, "OK");
				ResetConnection();
				if (HasLogFlag(2))
				{
					OnDebugMessage("CLOSE-WAIT timer expired, connection closed.");
				}
			}
		}

		/// <summary>
		/// Once the deadline passes, sends a tracked NUL with a timeout of keepAliveInterval*1000
		/// and then rearms the deadline. CheckRetransmits retries any NUL that goes unanswered.
		/// </summary>
		private void CheckKeepAlive()
		{
			if (keepAliveDeadline>0 && NowSeconds()>keepAliveDeadline)
			{
				SendSegment(BuildNulSegment(), true, keepAliveInterval*1000);
				ResetKeepAliveTimer();
				if (HasLogFlag(2))
				{
					OnDebugMessage("KEEP-ALIVE timer expired, sent NUL to remote machine.");
				}
			}
		}

		/// <summary>
		/// Resends each tracked segment whose deadline has passed. A NUL gives up with error 1009
		/// after more than keepAliveRetryCount tries, and other segments give up with 1006 after
		/// more than GetMaxRetransmitCount. Send errors are ignored so the scan goes on. Delays are
		/// keepAliveInterval*1000 for a NUL, linear for a SYN and doubling otherwise. With 1000,
		/// data waits 2000, 4000, 8000 after tries 1 to 3, and a SYN waits 1000, 2000, 3000.
		/// </summary>
		private void CheckRetransmits()
		{
			double now = NowSeconds();
			if (now>nextRetransmitTime)
			{
				ReliableSegment segment = unackedQueue.PeekFirst();
				while (segment!=null)
				{
					if (segment.RetransmitTimeout<=now)
					{
						segment.RetransmitCount++;
						if (segment.IsNul())
						{
							if (segment.RetransmitCount>keepAliveRetryCount)
							{
                                djC(new PgpException(1009, "Remote host is unresponsive - assumed disconnected."));
								return;
							}
						}
						else
						{
							if (segment.RetransmitCount>GetMaxRetransmitCount())
							{
                                djC(new PgpException(1006, "Remote host is unresponsive."));
								return;
							}
						}

						if (HasLogFlag(2))
						{
							OnDebugMessage("[" + GetConnectionName()+"] Retransmit: seq=" + segment.GetSequenceNumber() + "  times=" + segment.RetransmitCount);
						}
						
						try
						{
							SendSegment(segment,false);
						}
						catch(System.Exception)
						{
						}

						long delay = 0;
						if (segment.IsNul())
						{
							delay = keepAliveInterval*1000;
						}
						else if (segment.IsSyn())
						{
							delay = GetRetransmitTimeout()*segment.RetransmitCount;
						}
						else
						{
							delay = GetRetransmitTimeout() * (long)Math.Pow(2,segment.RetransmitCount);
						}

						segment.RetransmitTimeout = now+delay;
                    }
                    segment = segment.NextSegment;
				}
				UpdateNextRetransmitTime();
			}
		}

		/// <summary>
		/// Starts a worker only when useWorkerThread is set. The worker runs until state returns to
		/// 0.
		/// </summary>
		private void StartSenderThread()
		{
			if (useWorkerThread)
			{
                new System.Threading.Thread(new System.Threading.ThreadStart(SenderLoop)).Start();
			}
		}

		/// <summary>
		/// Each pass takes the shared lock, processes input and timers, then calls
		/// DictionaryHelper.c with the lock object and 1 before looping.
		/// </summary>
		private void SenderLoop()
		{
			while (state != 0)
			{
                lock (base.x)
                {
                    DeliverReceived();
                    DictionaryHelper.c(base.x, 1);
                }
			}

			if (HasLogFlag(2))
			{
				OnDebugMessage("Sender thread exited.");
			}
		}
		#endregion

		#region Event Dispatcher
		/// <summary>
		/// On success, also sets the congestion packet size to the outgoing segment size, which
		/// GetMaxPayloadSize2 then uses, and marks the connection writable.
		/// </summary>
		protected internal virtual void OnConnectResult(int code, string description)
		{
			if (code==0)
			{
				OnCloseReason("Remote host connection complete.", code, "OK");
			}
			
			OnConnectStatus(code, description);

			if (code==0)
			{
                congestion.SetPacketSize(GetMaxOutgoingSegmentSize());
	            sendReady = true;
                OnWritable();
            }
		}		
		#endregion

		#region Misc
		/// <summary>
		/// Removes from the head of the sorted unackedQueue every segment up to and including
		/// ackNumber, adding each one to the rate sample. Only the segment equal to ackNumber goes
		/// to OnPacketAcked. For example, a queue of 5, 6, 7, 8 with ack 6 removes 5 and 6 and
		/// reports 6.
		/// </summary>
		private void AcknowledgeUpTo(long ackNumber)
		{
			bool removed = false;
			ReliableSegment segment = unackedQueue.PeekFirst();
			ReliableSegment acked = null;
			congestion.StartNewRateSample();
			while (segment!=null)
			{
				if (segment.GetSequenceNumber()==ackNumber)
				{
					acked=segment;
				}
				else if (segment.GetSequenceNumber()>ackNumber)
				{
					break;
				}
				congestion.UpdateRateSample((RateSample2)segment);
				unackedQueue.Unlink(segment);
				segment = segment.NextSegment;
				removed = true;
			}
			if (removed)
			{
                if (acked != null)
				{
                    congestion.OnPacketAcked(acked);
				}
				UpdateNextRetransmitTime();
			}
		}

		/// <summary>
		/// Removes each extended-acknowledged segment through RemoveAcknowledged, searching from
		/// the last removal, and makes the current search segment due at once. Segments below both
		/// the first extended number and ackNumber are then made due, with their retry count
		/// lowered by one and nextRetransmitTime zeroed. CheckRetransmits then resends them on its
		/// next pass, and its increment cancels that decrement, so the resend does not count toward
		/// the limit.
		/// </summary>
		private void ProcessEack(long ackNumber, long[] eackNumbers)
		{
			if (eackNumbers.Length==0)
			{
				return;
			}
			
			long firstEack = eackNumbers[0];
			double now = NowSeconds();
			ReliableSegment segment = unackedQueue.PeekFirst();
			ReliableSegment acked = null;
			if (segment!=null) 
			{
				congestion.StartNewRateSample();
				for (int index = 0; index<eackNumbers.Length; index++)
				{
					segment.RetransmitTimeout = now;

					ReliableSegment removedSegment = unackedQueue.RemoveAcknowledged(segment,eackNumbers[index]);
					if (removedSegment!=null)
					{
						congestion.UpdateRateSample((RateSample2)removedSegment);
						if (ackNumber==removedSegment.GetSequenceNumber())
						{
							acked = removedSegment;
						}
						if (removedSegment.NextSegment!=null)
						{
							segment = removedSegment.NextSegment;
						}
					}
				}

				if (acked!=null)
				{
                    congestion.OnPacketAcked(acked);
				}
			}
				
			segment = unackedQueue.PeekFirst();
			while (segment!=null)
			{
				if (segment.GetSequenceNumber()>=firstEack)
				{
					break;
				}
				
				if (segment.GetSequenceNumber()<ackNumber)
				{
					segment.RetransmitTimeout = 0;
					segment.RetransmitCount--;
					nextRetransmitTime = 0;
				}
				segment = segment.NextSegment;
			}
		}
		#endregion

        #region IBlockProcessor implementation @@
        /// <summary>
        /// Packets that do not come from the configured peer port and address are dropped without a
        /// reply.
        /// </summary>
        public override void HandleIncoming(byte[] data, string host, int port)
		{
            if (base.MH() == port && host.Equals(MO()))
			{
				ReceiveSegment(data);
			}
		}
		#endregion
		
		#region Events
		public virtual void OnStatus(int code, string description, string detail)
		{
		}

		public virtual void OnTick()
		{
		}

		public virtual void OnDebugMessage(string message)
		{
		}

		public virtual void OnConnectStatus(int code, string description)
		{
		}

		public virtual void OnCloseReason(string message, int code, string description)
		{
		}

		public virtual void OnRawData(byte[] data)
		{
		}

		public virtual void OnRemoteClosed(int code, string description)
		{
		}

        public virtual void OnWritable()
		{
		}
		#endregion

		#region TLS
		#region Callback from TLS @@
		/// <summary>
		/// Copies the given range with StringHelper2.W and dispatches it. An empty range dispatches
		/// nothing, and the full length is always reported as processed.
		/// </summary>
		public int ProcessBlock(byte[] buffer, int offset, int length)
		{
			byte[] data = CryptoSettings.a;
            if (length > 0)
            {
                data = StringHelper2.W(buffer, offset, length);
                DispatchData(data);
            }

			int processed = length;
			return processed;
		}

		/// <summary>
		/// Feeds the range to SendSegments without blocking. After a partial send, it advances by
		/// sentLength and polls CheckWindowOpen until the window reopens; for example, 3000 bytes
		/// with only 1411 sent resume at offset 1411. Afterwards sentLength is set to finalLength.
		/// </summary>
		public void ProcessBlockRange(byte[] buffer, int offset, int length, int reserved, int finalLength)
		{
			int done = 0;
			while (done<length)
			{
				bool sent = SendSegments(buffer, offset+done, length-done, false);
				if (!sent)
				{
					done += sentLength;
					while (!CheckWindowOpen())
					{
						BusyWait(MinimalWaitSeconds);
					}
				}
				else
				{
					done = length;
				}
			}

			sentLength = finalLength;
		}

		public void ProcessBytes(byte[] data)
		{
		}

		public void ProcessSegment(PgpException error)
		{
		}

		/// <summary>
		/// Marks the TLS stage as done, which lets IsConnected return true for a secure connection.
		/// </summary>
		public void ResetProcessor()
		{
			secureState = 3;
		}

		public void SetProcessorFlag(bool flag)
		{
		}

		public void FinishProcessor()
		{
            @as();
		}
		#endregion
		
		#region  Do TLS Negotiation
        /// <summary>
        /// Builds the TLS layer, the platform context when b() is false and the internal handler
        /// otherwise, configures it and hands it this object. With a positive timeout it ticks with
        /// the milliseconds remaining until secureState reaches 3 or state changes; 20 seconds
        /// gives a 20000 ms deadline. If the connection has left state 4, it throws the layer's
        /// stored error or code 32000. Otherwise it records the negotiated application protocol.
        /// </summary>
        private bool NegotiateTls(int timeoutSeconds)
        {
            lock (base.x)
            {
                bool internalTls = b();
                if (!internalTls)
                {
                    PlatformSslContext platform = new PlatformSslContext(useSystemTls, platformOption, GetBufferSizeHint(), GetSecurityProviderName(), GetProtocolFlags(), checkRevocation, certChainFlags, allowUntrustedRoot);
                    tlsLayer = platform;
                    platform.N(alpnProtocols);
                    // Session data of any type other than the platform's own is discarded before
                    // being passed on.
                    if (!(sessionData == null || sessionData is PlatformSessionData))
                    {
                        sessionData = null;
                    }
                }
                else
                {
                    TlsProtocolHandler handler = new TlsProtocolHandler(GetUseSystemTls(), GetProtocolFlags());
                    tlsLayer = handler;
                    handler.SetSniEnabled(allowPlatformAes);
                    handler.SetSignatureAlgorithms12(tls12SignatureAlgorithms);
                    handler.SetSupportedGroups12(tls12SupportedGroups);
                    handler.SetSignatureAlgorithms13(tls13SignatureAlgorithms);
                    handler.SetSupportedGroups13(tls13SupportedGroups);
                    handler.SetKeyShareGroups(tls13KeyShareGroups);
                    handler.SetApplicationProtocols(alpnProtocols);
                    handler.SetAllowWeakDh(allowWeakDhKeys);
                    handler.SetDhKeySize(RsaKeyBits);
                }
               
                tlsLayer.SetValue(this);
                tlsLayer.WriteValue(SigningCertificate);
                tlsLayer.WriteFlag(GetUseAsyncHandshake());

                tlsLayer.WriteObject(sessionData);
                tlsLayer.WriteEntry(sessionCache);
                tlsLayer.WriteNumber(MaxFragmentSize);
                
                tlsLayer.WriteKey(useSystemTls? base.MJ(): MU());

                tlsLayer.SetFlag(checkRevocation);
                tlsLayer.SetOption(allowUntrustedRoot);
                tlsLayer.WriteName(CipherSuites);
                tlsLayer.SetEnabled(requestClientCert);
                tlsLayer.WriteItem(this);

                if (timeoutSeconds > 0)
                {
                    long deadline = ArrayUtil.t() + timeoutSeconds * 1000;
                    int startState = state;
                    while (secureState != 3 && state == startState)
                    {
                        ProcessTick((int)(deadline - ArrayUtil.t()));
                    }

                    if (state != 4)
                    {
                        if (!internalTls)
                        {
                        	PlatformSslContext platform = (PlatformSslContext)tlsLayer;
                        	if (platform.q() != null)
                        	{
                        		throw platform.q();
                        	}
                        }
                        else
                        {
                            TlsProtocolHandler handler = (TlsProtocolHandler)tlsLayer;
                            if (handler.lastError != null)
                            {
                                throw handler.lastError;
                            }
                        }

                        throw new PgpException(32000, "Remote host disconnected during SSL negotiation.");
                    }

                    if (!internalTls)
                    {
                        negotiatedProtocol = ((PlatformSslContext)tlsLayer).S();
                    }
                    else
                    {
                        negotiatedProtocol = ((TlsProtocolHandler)tlsLayer).GetNegotiatedProtocols();
                    }
                }

                return true;
            }
        }

		/// <summary>
		/// securityMode 0 is treated as stage 1, and other values pass through unchanged, so the
		/// default of 3 means no TLS stage.
		/// </summary>
		internal virtual void ResolveConnectStage()
		{
			connectStage = securityMode == 0 ? 1 : securityMode;
		}
		#endregion
		
		#region Start TLS negotiation after recieved SYN and SSYN
		/// <summary>
		/// The timeout is ewf when base.e is nonzero, otherwise 20, and a positive
		/// ConnectionTimeout replaces it. Stage 1 negotiates TLS. Stage 2 takes two calls, the
		/// first of which only moves secureState from 1 to 2. Any exception goes to djC instead of
		/// the caller.
		/// </summary>
		public void TryConnect()
		{
			try 
			{
                int timeout = base.e != 0 ? ewf : 20;
                if (GetConnectionTimeout() > 0)
                {
                    timeout = GetConnectionTimeout();
                }

				switch (connectStage)
				{
					case 0:
						break;
					case 1:
                        NegotiateTls(timeout);
						break;
					case 2:
						switch (secureState)
						{
							case 1:
								secureState = 2;
								break;
							
							case 2:
                                NegotiateTls(timeout);
								break;
						}
						break;

					case 3:
						break;
				}
			}
			catch (System.Exception ex)
			{
				djC(ex);
			}
		}
		#endregion
		#endregion
		
		#region Config renegotiated part
		public void SetRsaKeyBits(int bits)
		{
			RsaKeyBits = bits;
		}

		public bool GetUseAsyncHandshake()
		{
			bool result = useAsyncHandshake;
			return result;
		}

		public void SetUseAsyncHandshake(bool enabled)
		{
			useAsyncHandshake = enabled;
		}

		public Certificate GetSigningCertificate()
		{
			Certificate result = SigningCertificate;
			return result;
		}

		public void SetSigningCertificate(Certificate certificate)
		{
			SigningCertificate = certificate;
		}

		public void SetProtocolFlags(int flags)
		{
			ProtocolFlags = flags;
		}

		public int GetProtocolFlags()
		{
			int result = ProtocolFlags;
			return result;
		}

		public int GetMaxFragmentSize()
		{
			int result = MaxFragmentSize;
			return result;
		}

		public void SetMaxFragmentSize(int size)
		{
			MaxFragmentSize = size;
		}

		public void SetLocalCertificate(Certificate certificate)
		{
			localCertificate = certificate;
		}

		public Certificate GetCurrentCertificate()
		{
			Certificate result = CurrentCertificate;
			return result;
		}

		public Certificate GetPreviousCertificate()
		{
			Certificate result = previousCertificate;
			return result;
		}


		public bool GetCertificatesVerified()
		{
			bool result = certificatesVerified;
			return result;
		}

		public string GetCipherSuites()
		{
			string result = CipherSuites;
			return result;
		}

		public void SetCipherSuites(string suites)
		{
			CipherSuites = suites;
		}

		public void SetBufferSizeHint(int size)
		{
			BufferSizeHint = size;
		}

		public int GetBufferSizeHint()
		{
			int result = BufferSizeHint;
			return result;
		}

		public string GetTls12SupportedGroups()
		{
			string result = tls12SupportedGroups;
			return result;
		}

		public void SetTls12SupportedGroups(string groups)
		{
			tls12SupportedGroups = groups;
		}


		public string GetTls13SignatureAlgorithms()
		{
			string result = tls13SignatureAlgorithms;
			return result;
		}

		public void SetTls13SignatureAlgorithms(string algorithms)
		{
			tls13SignatureAlgorithms = algorithms;
		}

		public string GetTls13KeyShareGroups()
		{
			string result = tls13KeyShareGroups;
			return result;
		}

		public void SetTls13KeyShareGroups(string groups)
		{
			tls13KeyShareGroups = groups;
		}


		public string GetTls13SupportedGroups()
		{
			string result = tls13SupportedGroups;
			return result;
		}

		public void SetTls13SupportedGroups(string groups)
		{
			tls13SupportedGroups = groups;
		}

		public bool GetAllowUntrustedRoot()
		{
			bool result = allowUntrustedRoot;
			return result;
		}

		public void SetAllowUntrustedRoot(bool enabled)
		{
			allowUntrustedRoot = enabled;
		}

		public bool GetCheckRevocation()
		{
			bool result = checkRevocation;
			return result;
		}

		public void SetCheckRevocation(bool enabled)
		{
			checkRevocation = enabled;
		}

		public bool GetUseSystemTls()
		{
			bool result = useSystemTls;
			return result;
		}

		public void SetUseSystemTls(bool enabled)
		{
			useSystemTls = enabled;
		}

		public bool GetRequestClientCert()
		{
			bool result = requestClientCert;
			return result;
		}

		public void SetRequestClientCert(bool enabled)
		{
			requestClientCert = enabled;
		}

		public void SetSecurityMode(int mode)
		{
			securityMode = mode;
		}

		public int GetSecurityMode()
		{
			int result = securityMode;
			return result;
		}

		public bool IsSecure()
		{
			bool result = securityMode!=3;
			return result;
		}

		/// <summary>
		/// "Internal" clears the static CryptoSettings.y and stores nothing. Any other name sets y
		/// and is stored after StringHelper2.H. Because y is reached through the type, the change
		/// applies beyond this connection.
		/// </summary>
		public void SetSecurityProvider(string provider)
		{
            lock (base.x)
            {
			    if (StringHelper2.GM(provider, "Internal"))
			    {
				    CryptoSettings.y = false;				
				    return ;
			    }
            	CryptoSettings.y = true;
				
			    SecurityProvider = StringHelper2.H(provider);
            }
		}

		/// <summary>
		/// Reports "Internal" when b() is true, a fixed default provider name for "*", and the
		/// stored name otherwise.
		/// </summary>
		public string GetSecurityProviderName()
		{
			string result;
            if (b())
            {
                result = "Internal";
            }
            else if (SecurityProvider.Equals("*"))
            {
                result = "Microsoft Unified Security Protocol Provider";
            }
            else
            {
                result = SecurityProvider;
            }
			return result;
		}

		/// <summary>
		/// Copies only the untrusted-root setting from the other connection.
		/// </summary>
		public void CopyTrustSettings(RudpConnection3 other)
		{
            SetAllowUntrustedRoot(other.GetAllowUntrustedRoot());
        }
        #endregion

        #region Error handling
        public virtual int GetConnectionTimeout()
        {
            int result = connectionTimeout;
            return result;
        }

        public virtual void SetConnectionTimeout(int timeout)
        {
            connectionTimeout = timeout;
        }

        /// <summary>
        /// Forwards to the owner only when the owner implements IStreamWriter2, and does nothing
        /// otherwise.
        /// </summary>
        public virtual void Open(string name)
        {
            if (streamWriter != null)
            {
                streamWriter.Open(name);
            }
        }

        /// <summary>
        /// Decides accept[0] for a received certificate. It is set when certificates are already
        /// verified. Otherwise, while accept[0] is false, the previous and then the current
        /// certificate are checked, each only when its Lk() value is non-empty: StringHelper2.GG
        /// against TlsUtilities.AnyLabel, else StringHelper2.GH against the received Lk(). The
        /// received certificate is stored as the local one, and streamWriter, when set, gets the
        /// final call.
        /// </summary>
        public virtual void WriteBlock(byte[] certificateData, string subject, string issuer, string status, bool[] accept)
        {
            Certificate previous = GetPreviousCertificate();
            Certificate received = new Certificate(certificateData);

            if (GetCertificatesVerified())
            {
                accept[0] = true;
            }
            else if (previous != null)
            {
                byte[] expected = previous.Lk();
                if (!accept[0] && expected.Length > 0)
                {
                    if (StringHelper2.GG(expected, TlsUtilities.AnyLabel))
                    {
                        accept[0] = true;
                    }
                    else
                    {
                        accept[0] = StringHelper2.GH(expected, received.Lk());
                    }
                }
            }

            if (!accept[0] && GetCurrentCertificate() != null)
            {
                byte[] expected = GetCurrentCertificate().Lk();
                if (expected.Length > 0)
                {
                    if (StringHelper2.GG(expected, TlsUtilities.AnyLabel))
                    {
                        accept[0] = true;
                    }
                    else
                    {
                        accept[0] = StringHelper2.GH(expected, received.Lk());
                    }
                }
            }

            SetLocalCertificate(received);

            if (streamWriter != null)
            {
                streamWriter.WriteBlock(certificateData, subject, issuer, status, accept);
            }
        }

        public void SetCipherAlgorithm(string algorithm)
        {
            cipherAlgorithm = algorithm;
        }

        public string GetCipherAlgorithm()
        {
            string result = cipherAlgorithm;
            return result;
        }

        public void SetCipherKeyMaterial(string keyMaterial)
        {
            cipherKeyMaterial = keyMaterial;
        }

        public string GetCipherKeyMaterial()
        {
            string result = cipherKeyMaterial;
            return result;
        }

        /// <summary>
        /// Any non-empty key material turns on symmetric encryption of segment payloads in
        /// SendSegments and decryption on receive.
        /// </summary>
        public bool HasCipherKey()
        {
            bool result = (cipherKeyMaterial!=null && cipherKeyMaterial.Length>0);
            return result;
        }
        #endregion

        #region STUN @@
        public int GetLocalId()
        {
            return LocalId;
        }

        public string GetHostName()
        {
            return HostName;
        }

        public string GetAliasName()
        {
            return AliasName;
        }

        public string GetServiceName()
        {
            return ServiceName;
        }

        public string GetProxyAddress()
        {
            return ProxyAddress;
        }
        #endregion

        #region TURN @@
        public string GetProxyName()
        {
            return ProxyName;
        }

        /// <summary>
        /// Requires TurnEnabled. For the channel returned by LookupChannel, StringHelper2.Ha
        /// chooses between TurnClient.Y with the channel and TurnClient.U with host and port.
        /// </summary>
        public void SendViaTurn(string host, int port, byte[] data)
        {
            if (!TurnEnabled)
            {
                throw new PgpException("TURN is not enabled");
            }
            string channel = LookupChannel(host, port);
            if (!StringHelper2.Ha(channel))
            {
                TurnClient.Y(channel, data);
            }
            else
            {
                TurnClient.U(host, port, data);
            }
        }

        /// <summary>
        /// Looks up ResolveCache under the lowercased host, a colon and the port, so PEER and 3478
        /// give peer:3478. A miss returns an empty string.
        /// </summary>
        private string LookupChannel(string host, int port)
        {
            StringBuilder key = new StringBuilder();
            key.Append(host.ToLower(CultureInfo.InvariantCulture));
            key.Append(":");
            key.Append(port);
            string lookupKey = key.ToString();

            Object entry = DictionaryHelper.Y(ResolveCache, lookupKey);
            string channel;

            if (entry != null)
            {
                channel = entry.ToString();
            }
            else
            {
                channel = "";
            }

            return channel;
        }
        #endregion
    }
}
