/*
 * Implements a STUN client on top of its base connection class: requests are built from the
 * current credentials, sent with timed retransmission, and matched to responses by transaction ID.
 * Incoming bytes enter through k(byte[], int) and collect in laf until a whole message is
 * buffered. naB then parses the message, stores the accepted response in lad and sets
 * responseReceived and t so the sender waiting in kS can stop. l sends one request and retries it
 * once on error code 438, 300 or 401, while b chains up to four test runs into a classic NAT type
 * kept in natResult. Sending, receiving and buffer handling all run under a lock on elw.
 */
using System.Net;
using System.Net.Sockets;
using System;
using System.Collections;
namespace rys250J
{
	internal class Xig : eSh
	{
		/// <summary>
		/// Last accepted response. kS clears it before each send, and it is replaced only by a
		/// response that passes IsValidResponse while a request is waiting.
		/// </summary>
		protected internal Xed lad;
		/// <summary>
		/// Maps each alternate server host already tried to the time in milliseconds (XWP.V()
		/// scale) until which it may not be tried again.
		/// </summary>
		private System.Collections.Hashtable alternateServers;
		/// <summary>
		/// NAT type found by b, from 0 (none) to 7. nfK maps it to the "STUN_RET_" strings.
		/// </summary>
		private int natResult;
		/// <summary>
		/// True when the last response received while waiting passed IsValidResponse. kS checks
		/// this to decide between success and retransmission.
		/// </summary>
		protected internal bool t;
		/// <summary>
		/// Transaction ID of the request being sent, made fresh by c() on every BuildRequest.
		/// </summary>
		protected internal byte[] lak;
		/// <summary>
		/// kS sets this to 1 while a request is in flight. naB drops a message when the value is 2.
		/// </summary>
		private int requestState;
		/// <summary>
		/// Host of the first send, kept so later tests can compare it with the mapped address.
		/// </summary>
		private string boundHost;
		private byte[] userName;
		private byte[] password;
		private byte[] realm;
		private byte[] nonce;
		private byte[] thirdPartyAuthorization;
		private int authType;
		/// <summary>
		/// Time after which an adapted retransmitTimeout falls back to 500 ms. Zero means no
		/// adapted value is in force.
		/// </summary>
		private long retransmitTimeoutExpiry;
		private int retransmitTimeout;
		private int retransmitCount;
		private string accessToken;
		private string sessionKey;
		/// <summary>
		/// Reassembly buffer for incoming bytes. It is cleared before each send, after each parsed
		/// message and when kS ends.
		/// </summary>
		protected internal XYc laf;
		private bool classicMode;
		private int boundPort;
		private bool responseReceived;
		/// <summary>
		/// True while kS waits for a response. l waits for this flag to clear before it sends, and
		/// naB checks it to decide whether to validate the response.
		/// </summary>
		protected internal bool laj;
		private long tokenLifetime;
		/// <summary>
		/// Header size of the message being assembled: 4 or 20 bytes, or 0 when no message is in
		/// progress.
		/// </summary>
		private int headerLength;
		private eLF extraAttributes;
		private hXc hexDump;
		private Xej listener;
		/// <summary>
		/// Events reach the owner only when it is an Xej. Otherwise every forwarding method below
		/// does nothing.
		/// </summary>
		public Xig(object owner, object settings) : base(owner, settings) {
			lad = new Xed();
			alternateServers = new System.Collections.Hashtable();
			natResult = 0;
			t = false;
			lak = eBg.elh;
			lag = null;
			requestState = 0;
			boundHost = "";
			userName = eBg.elh;
			password = eBg.elh;
			realm = eBg.elh;
			nonce = eBg.elh;
			thirdPartyAuthorization = eBg.elh;
			authType = 0;
			retransmitTimeoutExpiry = 0L;
			retransmitTimeout = 500;
			retransmitCount = 7;
			accessToken = "";
			sessionKey = "";
			laf = new XYc();
			classicMode = false;
			boundPort = 0;
			responseReceived = false;
			laj = false;
			tokenLifetime = 1800L;
			headerLength = 0;
			extraAttributes = new eLF();
			hexDump = new hXc();
			listener = null;
			if (owner is Xej)
			{
				listener = (Xej)owner;
			}
			// Reset sets the default port and mode, overwriting some of the values assigned above.
			this.Reset();
		}
		public void F(int method, bool indication, string transactionId, int errorCode, string errorText) {
			if (listener != null)
			{
				listener.F(method, indication, transactionId, errorCode, errorText);
			}
		}
		public virtual void xf(int type, byte[] value, bool required, bool[] handled) {
			if (listener != null)
			{
				listener.K(type, value, required, handled);
			}
		}
		public override void v(int code, string description) {
			if (listener != null)
			{
				listener.v(code, description);
			}
		}
		public virtual void nfx() {
			if (listener != null)
			{
				listener.p();
			}
		}
		public void q(string message) {
			if (listener != null)
			{
				listener.B(gil, message, "Status");
			}
		}
		public void k(string host) {
			this.eL(host);
		}
		public void c(int port) {
			this.en(port);
		}
		public void F(string value) {
			userName = XYn.nHC(value);
		}
		public void i(string value) {
			password = XYn.nHC(value);
		}
		public byte[] V() {
			var value = nonce;
			return value;
		}
		public void G(byte[] value) {
			nonce = value;
		}
		public void U(long value) {
			tokenLifetime = value;
		}
		public byte[] r() {
			var value = thirdPartyAuthorization;
			return value;
		}
		public void O(string value) {
			accessToken = value;
		}
		public void y(string value) {
			sessionKey = value;
		}
		/// <summary>
		/// Returns the live list of extra attributes. BuildRequest copies its entries into every
		/// request.
		/// </summary>
		public eLF F() {
			var value = extraAttributes;
			return value;
		}
		/// <summary>
		/// Prefers the host recorded at the first send and falls back to eJ() when none is recorded
		/// yet.
		/// </summary>
		public string s() {
			string host;
			if (boundHost.Length > 0)
			{
				host = boundHost;
			}
			else
			{
				host = eJ();
			}
			return host;
		}
		public int G() {
			int port;
			if (boundPort > 0)
			{
				port = boundPort;
			}
			else
			{
				port = this.eg();
			}
			return port;
		}
		/// <summary>
		/// Reads the address from the last response: xA in classic mode, xr otherwise. The port
		/// comes back through the one-element array, which nER reads.
		/// </summary>
		public virtual string nES() {
			var port = new int[1];
			string host;
			if (classicMode)
			{
				host = lad.xA(port);
			}
			else
			{
				host = lad.xr(port);
			}
			return host;
		}
		public virtual int nER() {
			var port = new int[1];
			if (classicMode)
			{
				lad.xA(port);
			}
			else
			{
				lad.xr(port);
			}
			return port[0];
		}
		public override void nfn() {
			this.Reset();
		}
		/// <summary>
		/// Puts the client back to the default port 3478, non-classic mode and empty response
		/// state, and forgets the alternate servers tried. Credentials, realm, nonce and the
		/// recorded bound address are kept.
		/// </summary>
		private void Reset() {
			lad.l();
			natResult = 0;
			this.en(3478);
			lak = eBg.elh;
			classicMode = false;
			responseReceived = false;
			t = false;
			laj = false;
			tokenLifetime = 1800L;
			headerLength = 0;
			alternateServers.Clear();
			nuI(false);
		}
		protected internal void c() {
			lak = V(classicMode);
		}
		public void X(int method) {
			l(method, 0);
		}
		public void h(int method) {
			l(method, 16);
		}
		/// <summary>
		/// messageClass 0 sends a request through kS and waits for the reply. 16 sends an
		/// indication once, without waiting. Any other value throws 702. The control is started
		/// first if it is not active.
		/// </summary>
		public void l(int method, int messageClass) {
			if (!nfD())
			{
				nuI(true);
			}
			lock (elw)
			{
				// Only one request may be in flight, because kS shares lad, laf and the flags.
				// Waiting here keeps a second request from clobbering them.
				while (laj)
				{
					this.Rn();
				}
				var request = new Xed();
				if (messageClass == 0)
				{
					request.F(method);
					kS(request);
					// kS has already put the reply in lad, so its error code picks the single
					// retry below. The retry is not itself retried if it fails again.
					if (lad.A() == 438)
					{
						if (userName.Length == 0 || realm.Length == 0 || lad.z().Length == 0)
						{
							throw new htc("Stale retry must also include USERNAME, REALM");
						}
						request.l();
						request.F(method);
						// Adopts the fresh nonce from the stale-nonce reply, so the resend builds
						// its credentials from it.
						G(lad.z());
						kS(request);
					}
					else if (lad.A() == 300)
					{
						var port = new int[1];
						var host = lad.xW(port);
						// Refuses to follow a redirect to a host tried less than 300000 ms (five
						// minutes) ago, which stops two servers from redirecting to each other
						// forever.
						if (alternateServers.ContainsKey(host) && XWP.V() <= (long)XYA.e((IDictionary)alternateServers, host))
						{
							throw new htc(2001, "Alternate server already tried within the last five minutes");
						}
						XYA.q((IDictionary)alternateServers, host, XWP.V() + 300000L);
						var parts = new object[4];
						parts[0] = "Changing to Alternate Server: ";
						parts[1] = host;
						parts[2] = ", port: ";
						parts[3] = port[0];
						M(string.Concat(parts), "REQUEST");
						k(host);
						c(port[0]);
						request.l();
						request.F(method);
						kS(request);
					}
					else if (lad.A() == 401)
					{
						// No new data is needed here. naB already copied nonce and realm from the
						// 401 reply, so with AuthType 2 the resend now carries the credentials
						// that BuildRequest left out the first time.
						M("Received an error reponse 401(UnAuthorized).", "REQUEST");
						request.l();
						request.F(method);
						kS(request);
					}
				}
				else if (messageClass == 16)
				{
					requestState = 0;
					laf.e();
					request.F(method | 16);
					nuo(BuildRequest(request));
					if (boundHost.Length == 0 || boundPort == 0)
					{
						boundHost = this.s();
						boundPort = this.G();
					}
					A("STUN indication send done.");
				}
				else
				{
					throw new htc(702, string.Concat("Message Class (", messageClass, ") not supported yet."));
				}
			}
		}
		public void b() {
			if (!nfD())
			{
				nuI(true);
			}
			if (this.s().Length == 0)
			{
				throw new htc(2002, "Local host must be initialized first.");
			}
			if (!RunTestI())
			{
				natResult = 1;
				return;
			}
			var port = new int[1];
			var changedHost = lad.xV(port);
			var changedPort = port[0];
			var mappedHost = lad.xA(port);
			var mappedPort = port[0];
			if (XYn.lj(boundHost, mappedHost) && boundPort == mappedPort)
			{
				if (RunTestII())
				{
					natResult = 2;
				}
				else
				{
					natResult = 3;
				}
				return;
			}
			if (RunTestII())
			{
				natResult = 4;
				return;
			}
			// The configured server is saved so it can be restored after probing the changed
			// address.
			var originalHost = ex();
			var originalPort = ea();
			this.eL(changedHost);
			this.en(changedPort);
			if (!RunTestI())
			{
				this.eL(originalHost);
				this.en(originalPort);
				throw new htc(2002, "Failed to get response for testII.");
			}
			if (XYn.lj(mappedHost, lad.xA(port)) && mappedPort == port[0])
			{
				this.eL(originalHost);
				this.en(originalPort);
				if (RunTestIII())
				{
					natResult = 5;
				}
				else
				{
					natResult = 6;
				}
				return;
			}
			natResult = 7;
		}
		public virtual void xn(int type, byte[] value, bool required, bool[] handled) {
			if (listener != null)
			{
				listener.K(type, value, required, handled);
			}
		}
		public virtual void ug(string[] token, string[] user, string[] key, long[] lifetime, byte[] authorization) {
			if (listener != null)
			{
				listener.N(token, user, key, lifetime, authorization);
			}
		}
		/// <summary>
		/// Adds a chunk of received bytes to laf and hands each finished message to naB. When Sp()
		/// is positive, chunks with source 2 are dropped. The header size is fixed by the first
		/// chunk of each message.
		/// </summary>
		public virtual void k(byte[] data, int source) {
			if (Sp() > 0 && source == 2)
			{
				return;
			}
			if (headerLength == 0)
			{
				// A first byte whose top two bits are 01 (kF) selects a 4-byte header. Any other
				// first byte selects the 20-byte header.
				headerLength = kF(data) ? 4 : 20;
			}
			if (!kF(data))
			{
				if (data.Length < 20)
				{
					this.M("Ignore invalid STUN packet: The header length must large than 20 bytes ", "RECEIVED");
					return;
				}
				if (!classicMode)
				{
					if ((data[0] & 192) > 0)
					{
						this.M("Ignore invalid STUN packet: The first two bits must be zero", "RECEIVED");
						return;
					}
					// Low two bits of the length field's second byte; any set bit means the length
					// is not a multiple of 4.
					if ((data[3] & 3) > 0)
					{
						this.M("Ignore invalid STUN packet: The length must be multiple of 4 bytes", "RECEIVED");
						return;
					}
					// Checks the four bytes that the log message names as the magic cookie.
					if (!(data[4] == 33 && data[5] == 18 && data[6] == 164 && data[7] == 66))
					{
						this.M("Ignore invalid STUN packet: The magic cookie is wrong", "RECEIVED");
						return;
					}
				}
			}
			lock (elw)
			{
				laf.W(data);
				if (laf.c() >= headerLength)
				{
					// Big-endian length from bytes 2 and 3, excluding the header. For example,
					// bytes 0x00 0x24 give 36, plus a 20-byte header, so the message is complete
					// at 56 buffered bytes.
					var packetLength = (laf.es(2) & 255) << 8 | laf.es(3);
					packetLength += headerLength;
					if (laf.c() >= packetLength)
					{
						try
						{
							byte[] packet;
							if (packetLength == laf.c())
							{
								packet = laf.s();
							}
							else
							{
								packet = laf.eY(0, packetLength);
							}
							// Resetting to 0 lets the next chunk choose the header size for the
							// next message.
							headerLength = 0;
							naB(packet);
						}
						catch (System.Exception ex)
						{
							nfE(ex);
						}
						XYA.W(elw);
					}
				}
			}
		}
		public virtual void A(string message) {
			q(message);
		}
		public virtual void tR(string host, int port, byte[] data) {
		}
		public override void KE(byte[] data, string host, int port) {
			k(data, 1);
		}
		/// <summary>
		/// Takes the 16 bytes of a new GUID and keeps 16 of them in classic mode and 12 otherwise.
		/// </summary>
		public static byte[] V(bool classic) {
			var buffer = new eAS(16);
			buffer.nwf(System.Guid.NewGuid().ToByteArray());
			var id = buffer.N(0, classic ? 16 : 12);
			return id;
		}
		/// <summary>
		/// The five tests below mask a message type with 272 (bits 256 and 16). P matches 16, kq
		/// matches 0, kc matches 256 and kk matches 272, while r needs only bit 256. For example,
		/// 257 gives 256 under the mask, so kc and r are true.
		/// </summary>
		public static bool P(int a) {
			var p = (bool)((int)((int)(((int)(a)) & (int)((long)(272)))) == (int)((long)(16)));
			return ((bool)(p));
		}
		public static bool r(int a) {
			var p = (bool)((int)((int)(((int)(a)) & (int)((long)(256)))) == (int)((long)(256)));
			return ((bool)(p));
		}
		public static bool kq(int a) {
			var p = (bool)((int)((int)(((int)(a)) & (int)((long)(272)))) == (int)((long)(0)));
			return ((bool)(p));
		}
		public static bool kk(int a) {
			var p = (bool)((int)((int)(((int)(a)) & (int)((long)(272)))) == (int)((long)(272)));
			return ((bool)(p));
		}
		public static bool kc(int a) {
			var p = (bool)((int)((int)(((int)(a)) & (int)((long)(272)))) == (int)((long)(256)));
			return ((bool)(p));
		}
		/// <summary>
		/// True only for a non-empty array whose first byte is in the range 0x40–0x7F, that is, the
		/// top two bits are 01.
		/// </summary>
		public static bool kF(byte[] a) {
			var p = (bool)((object)((Object)(a)) != (object)(null) && ((int)((long)(((byte[])(a)).Length))) > ((int)((long)(0))) && ((int)((long)(((int)(((byte[])(a))[(int)((long)(0))])) >> ((int)((long)(6)))))) == ((int)((long)(1))));
			return ((bool)(p));
		}
		/// <summary>
		/// Handles the AcceptData, Nonce, ClassicDetect, AuthType and RemoteSoftware properties and
		/// passes every other property to the base class. Setting a property returns "".
		/// </summary>
		protected internal override string nfK(XYk property) {
			if (property.T("AcceptData"))
			{
				if (property.i())
				{
					return nfK() ? "True" : "False";
				}
				nuY(property.W());
			}
			else
			{
				if (property.T("Nonce") && property.i())
				{
					return XYn.nHu(this.V());
				}
				if (property.T("ClassicDetect"))
				{
					// Runs the whole detection synchronously before reporting, so reading this
					// property sends network traffic.
					b();
					switch (natResult)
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
				if (property.T("AuthType"))
				{
					if (property.i())
					{
						return string.Concat(authType);
					}
					if (nfD())
					{
						throw new htc(117, "You cannot change the AuthType when control is Active.");
					}
					// The value is stored before the range check, so a value above 3 is rejected
					// only after the field has already been assigned.
					authType = property.c();
					if (authType > 3)
					{
						throw new htc(202, string.Concat("The AuthType ", authType, "is invalid."));
					}
				}
				else
				{
					if (property.T("RemoteSoftware") && property.i())
					{
						return lad.rn();
					}
					return base.nfK(property);
				}
			}
			return "";
		}
		/// <summary>
		/// Sends a request and, when Sp() is non-zero, waits for a valid reply with retransmission,
		/// throwing 2002 once every attempt has timed out. With Sp() zero the packet is sent once
		/// and the method returns at once.
		/// </summary>
		protected internal void kS(Xed request) {
			lock (elw)
			{
				try
				{
					laf.e();
					lad.l();
					responseReceived = false;
					t = false;
					requestState = 1;
					// The packet is built once, so every retransmission carries the same
					// transaction ID that IsValidResponse checks against lak.
					var packet = BuildRequest(request);
					if (Sp() != 0)
					{
						var timeouts = GetRetransmitTimeouts();
						var attempt = 0;
						while (attempt < timeouts.Length)
						{
							responseReceived = false;
							var deadline = XWP.V() + timeouts[attempt];
							IP();
							nuo(packet);
							laj = true;
							if (boundHost.Length == 0 || boundPort == 0)
							{
								boundHost = this.s();
								boundPort = this.G();
							}
							// naB sets responseReceived for any parsed reply, valid or not. An
							// invalid reply ends this wait early and leads to a retransmission.
							while (!responseReceived)
							{
								this.RD();
								if (XWP.V() > deadline)
								{
									break;
								}
							}
							if (t)
							{
								// Success on, for example, the third attempt (2000 ms) makes 2000
								// the starting wait for later requests.
								AdjustRetransmitTimeout(timeouts[attempt]);
								return;
							}
							A(string.Concat("Retransmit STUN request, times=", attempt + 1));
							++attempt;
						}
						throw new htc(2002, "Failed receive STUN response.");
					}
					nuo(packet);
				}
				finally
				{
					// Runs on success, timeout or error, so the wait in l always ends.
					laj = false;
					requestState = 0;
					laf.e();
				}
			}
		}
		/// <summary>
		/// A non-zero authType set explicitly wins. Otherwise a non-empty access token gives 3, an
		/// empty or null password gives 0, and any other password gives 2.
		/// </summary>
		private int ResolveAuthType() {
			int result;
			if (authType != 0)
			{
				result = authType;
			}
			else if (!XYn.nHS(accessToken))
			{
				result = 3;
			}
			else if (password == null || password.Length <= 0)
			{
				result = 0;
			}
			else
			{
				result = 2;
			}
			return result;
		}
		/// <summary>
		/// Type 1 always adds user and password. Types 2 and 3 add credentials only once realm and
		/// nonce are known, so the first request in those modes goes out without them.
		/// </summary>
		private byte[] BuildRequest(Xed request) {
			this.c();
			request.V(lak);
			var type = ResolveAuthType();
			if (type == 1)
			{
				request.O(userName);
				request.q(password);
			}
			else if (type == 2)
			{
				var missing = realm == null || realm.Length == 0 || nonce == null || nonce.Length == 0;
				if (!missing)
				{
					request.O(userName);
					request.q(password);
					request.j(realm);
					request.d(nonce);
				}
			}
			else if (type == 3)
			{
				var missing = realm == null || realm.Length == 0 || nonce == null || nonce.Length == 0;
				if (!missing)
				{
					request.O(userName);
					request.j(realm);
					request.d(nonce);
					AddOAuthAttributes(request);
				}
			}
			request.xe(r());
			request.d().AddRange((System.Collections.ICollection)F());
			request.c();
			var packet = request.W(classicMode);
			return packet;
		}
		/// <summary>
		/// Classic mode uses the fixed table lac. Otherwise each wait doubles from
		/// retransmitTimeout: with 500 and 7 attempts the waits are 500, 1000, 2000, 4000, 8000,
		/// 16000 and 32000 ms.
		/// </summary>
		private int[] GetRetransmitTimeouts() {
			int[] timeouts;
			if (classicMode)
			{
				timeouts = lac;
			}
			else
			{
				timeouts = new int[retransmitCount];
				if (retransmitTimeoutExpiry > 0L && XWP.V() > retransmitTimeoutExpiry)
				{
					retransmitTimeout = 500;
					retransmitTimeoutExpiry = 0L;
				}
				timeouts[0] = retransmitTimeout;
				var index = 1;
				while (index < retransmitCount)
				{
					timeouts[index] = timeouts[index - 1] + retransmitTimeout * (int)System.Math.Pow(2d, (double)(index - 1));
					++index;
				}
			}
			return timeouts;
		}
		private void AdjustRetransmitTimeout(int timeout) {
			if (classicMode)
			{
				return;
			}
			retransmitTimeout = timeout;
			// The adapted timeout stays in force for 600000 ms, after which GetRetransmitTimeouts
			// goes back to 500.
			retransmitTimeoutExpiry = XWP.V() + 600000L;
		}
		private void AddOAuthAttributes(Xed request) {
			// When token and key are both empty, the OAuth attributes are left out without an
			// error. When only one of them is set, the method throws 2009.
			if (XYn.nHS(accessToken) && XYn.nHS(sessionKey))
			{
				return;
			}
			if (XYn.nHS(accessToken))
			{
				throw new htc(2009, "OAuthAccessToken is required for OAuth.");
			}
			if (XYn.nHS(sessionKey))
			{
				throw new htc(2009, "OAuthSessionKey is required for OAuth.");
			}
			var token = XYn.nHE(accessToken);
			var key = XYn.nHE(sessionKey);
			request.xF(key);
			request.U(27, token);
			request.xe(eBg.elh);
			request.xd(32814);
		}
		/// <summary>
		/// Parses one complete message. With realm and nonce known, it checks the message with a
		/// key derived from realm, user name, password and the optional session key.
		/// </summary>
		protected internal virtual void naB(byte[] data) {
			if (this.SS() >= 3)
			{
				hexDump.c();
				hexDump.Gn(data);
				tp(3, hexDump.V(), "RECEIVED");
			}
			var response = new Xed();
			byte[] integrityKey = null;
			if (!(realm == null || realm.Length <= 0 || nonce == null || nonce.Length <= 0))
			{
				var key = XYn.nHS(sessionKey) ? null : XYn.nHE(sessionKey);
				integrityKey = Xed.c(realm, userName, password, key, classicMode);
			}
			response.s(data, classicMode, integrityKey);
			if (!classicMode)
			{
				var count = response.d().Count;
				thirdPartyAuthorization = eBg.elh;
				for (var index = 0; index < count; index++)
				{
					var attribute = (XeP)response.d()[index];
					if (attribute.s().Equals("Unassigned"))
					{
						var handled = new bool[1];
						this.xn(attribute.V(), attribute.F(), attribute.G(), handled);
						// A required attribute that the listener did not handle drops the whole
						// message before it can wake the sender.
						if (attribute.G() && !handled[0])
						{
							v(2001, string.Concat("Received an Unknown Attribute(", attribute.V(), ") and unhandled."));
							tp(1, string.Concat("Received an Unknown Attribute(", attribute.V(), ") and unhandled."), "RECEIVED");
							laf.e();
							return;
						}
					}
					else if (attribute.V() == 32814)
					{
						thirdPartyAuthorization = response.rc();
						tp(1, "Received an Third-Party Authorization attribute, you need to fill in the parameters", "RECEIVED");
						var token = new string[1];
						var user = new string[1];
						var key = new string[1];
						// Pre-filled with the current lifetime, so the listener may leave it
						// unchanged.
						var lifetime = new long[] { tokenLifetime };
						this.ug(token, user, key, lifetime, thirdPartyAuthorization);
						// The new credentials are adopted only when token, user and key are all
						// non-empty.
						if (!XYn.nHS(token[0]) && !XYn.nHS(user[0]) && !XYn.nHS(key[0]))
						{
							O(token[0]);
							F(user[0]);
							y(key[0]);
							U(lifetime[0]);
						}
						else
						{
							v(2001, "Received an Third-Party Authorization attribute, but customer not provoide the necessary attributes.");
						}
					}
				}
			}
			laf.e();
			if (requestState == 2)
			{
				return;
			}
			// While a request waits, only a validated reply replaces lad. When nothing waits, any
			// message replaces it.
			if (laj)
			{
				responseReceived = true;
				t = this.IsValidResponse(response, data);
				if (t)
				{
					lad = response;
				}
			}
			else
			{
				lad = response;
			}
			if (response.A() == 401)
			{
				// Kept for the retry in l and for BuildRequest's realm and nonce checks.
				nonce = response.z();
				realm = response.h();
			}
			// Message types with all bits of 23 set are passed to tR with the peer address from
			// attribute 18 and the payload. Every other message raises the F event with method
			// bits, indication flag, transaction ID and error fields.
			if ((response.c() & 23) == 23)
			{
				var peerPort = new int[1];
				var peerHost = response.W(18, "XOR Peer address", peerPort);
				var payload = response.rE();
				tR(peerHost, peerPort[0], payload);
			}
			else
			{
				F(response.c() & 15, (response.c() & 16) > 0, XYn.nHu(response.r()), response.A(), response.k());
			}
		}
		protected internal void M(string message, string category) {
			tp(3, message, category);
		}
		/// <summary>
		/// Forwards a log line only when SS() is at least the given level. M logs at level 3.
		/// </summary>
		protected internal virtual void tp(int level, string message, string category) {
			if (this.SS() < level || listener == null)
			{
				return;
			}
			listener.B(level, message, category);
		}
		/// <summary>
		/// A reply is valid only when its transaction ID equals lak and rp() is empty. Failures are
		/// reported through v with code 2001.
		/// </summary>
		private bool IsValidResponse(Xed response, byte[] data) {
			if (!XYc.ee(lak, response.r()))
			{
				v(2001, string.Concat("Ignore the invalid STUN response packet (TransactionID=", XYn.nHu(response.r()), ")."));
				return false;
			}
			if (!XYn.nHS(response.rp()))
			{
				v(2001, response.k());
				return false;
			}
			return true;
		}
		private bool RunTestI() {
			var port = new int[1];
			A("Start do testI...");
			var request = new Xed();
			try
			{
				kS(request);
				var parts = new object[5];
				parts[0] = "Succeed on doing testI. MappedAddress(";
				parts[1] = request.xA(port);
				parts[2] = ":";
				parts[3] = port[0];
				parts[4] = ")";
				A(string.Concat(parts));
				return true;
			}
			catch (System.Exception ex)
			{
				v(2002, "TestI failed: " + htc.T(ex));
				A("Failed to do testI, Error:" + htc.T(ex));
				return false;
			}
		}
		/// <summary>
		/// Same as RunTestI except for the flags passed to i. An exception or timeout in kS is
		/// reported and becomes false.
		/// </summary>
		private bool RunTestII() {
			var port = new int[1];
			A("Start do testII...");
			var request = new Xed();
			request.i(true, true);
			try
			{
				kS(request);
				var parts = new object[5];
				parts[0] = "Succeed on doing testII. MappedAddress(";
				parts[1] = request.xA(port);
				parts[2] = ":";
				parts[3] = port[0];
				parts[4] = ")";
				A(string.Concat(parts));
				return true;
			}
			catch (System.Exception ex)
			{
				v(2002, "TestII failed: " + htc.T(ex));
				A("Failed to do testII, Error:" + htc.T(ex));
				return false;
			}
		}
		private bool RunTestIII() {
			var port = new int[1];
			A("Start do testIII...");
			var request = new Xed();
			request.i(false, true);
			try
			{
				kS(request);
				var parts = new object[5];
				parts[0] = "Succeed on doing testIII. MappedAddress(";
				parts[1] = request.xA(port);
				parts[2] = ":";
				parts[3] = port[0];
				parts[4] = ")";
				A(string.Concat(parts));
				return true;
			}
			catch (System.Exception ex)
			{
				v(2002, "TestIII failed: " + htc.T(ex));
				A("Failed to do testIII, Error:" + htc.T(ex));
				return false;
			}
		}
		/// <summary>
		/// Classic mode's per-attempt waits in milliseconds: nine attempts, 35,000 ms in total.
		/// </summary>
		public static int[] lac = new int[]{100, 300, 700, 1500, 3100, 4700, 6300, 7900, 9500};
	}
}
