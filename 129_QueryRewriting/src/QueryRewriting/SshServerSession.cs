/*
 * Runs the server side of one SSH connection: key exchange, user authentication, then channel,
 * service and global requests. oRX starts the handshake and, once the base class has finished it,
 * runs RunAuthentication under the erc lock. oRN then routes each incoming message by the state
 * field T. Before T reaches 4 messages go to the key-exchange handlers; after that they go to the
 * service and global request handlers, or to the base class. Authentication decisions, channel
 * events and port forwarding are passed to the owning host, tagged with connectionId. Base-class
 * fields (algorithm name lia, group lin/lio, key values lip/lir/liq, channel table R) carry state
 * between these steps.
 */
using QueryRewriting;
using System;
using System.Globalization;
using System.Net.Sockets;
using System.Security.Cryptography;
namespace QueryRewriting {
	internal class SshServerSession : SftpProtocolBase, ICloneable {
		/// <summary>
		/// Stays null when the owner is not an SshServerHost. Most host callbacks below dereference
		/// it directly; only Yh checks it for null.
		/// </summary>
		private SshServerHost host = null;
		/** Indicates the name of this connection. */
		protected internal string connectionId = null;
		/// <summary>
		/// Copied into each new channel through eX, both for server-opened and client-opened
		/// channels.
		/// </summary>
		private bool connectionFlag = false;
		/** Indicates the maximum number of attempts to authenticate. A value less than or equal to zero indicates unlimited. */
		private int maxAuthAttempts = 3;
		/// <summary>
		/// Passed to PathConstants.c when the GSSAPI mechanism is read from the authentication
		/// request.
		/// </summary>
		private int keyExchangeStep = 0;
		/// <summary>
		/// Returned by CE, and used as the GSSAPI target name only when context.x() is true.
		/// </summary>
		private string gssTargetName = "";
		private string serviceName = "";
		/// <summary>
		/// Banner text collected from host callbacks. ProcessAuthRequest clears it before each
		/// callback and sends it afterward if anything was written.
		/// </summary>
		private string pendingOutput = "";
		/// <summary>
		/// Session-specific keyboard-interactive prompts. While this list is empty, GetPrompts
		/// falls back to the host's list.
		/// </summary>
		private EntryList prompts = new EntryList();
		/** Creates a new connection. */
		internal SshServerSession(object owner, Socket socket, string id) : base(owner, socket, id) {
			if (owner is SshServerHost) {
				host = (SshServerHost) owner;
			}
			connectionId = id;
			((TlsAlertSink) this).d(false);
		}
		public string GetConnectionId() {
			return connectionId;
		}
		public int GetKeyExchangeStep() {
			return keyExchangeStep;
		}
		public void SetKeyExchangeStep(int step) {
			keyExchangeStep = step;
		}
		public string GetServiceName() {
			return serviceName;
		}
		public void SetServiceName(string name) {
			serviceName = name;
		}
		public override string CE() {
			return gssTargetName;
		}
		public void SetGssTargetName(string name) {
			gssTargetName = name;
		}
		public string GetPendingOutput() {
			return pendingOutput;
		}
		public void SetPendingOutput(string output) {
			pendingOutput = output;
		}
		public void SetMaxAuthAttempts(int attempts) {
			maxAuthAttempts = attempts;
		}
		public bool GetConnectionFlag() {
			return connectionFlag;
		}
		public void SetConnectionFlag(bool flag) {
			connectionFlag = flag;
		}
		public override bool CT() {
			return host.CT();
		}
		/// <summary>
		/// Zero passes the check; only negative values raise error 202.
		/// </summary>
		public override void jD(int timeout) {
			if (timeout < 0) {
				throw new PgpException(202, "Timeout must be a positive value.");
			}
			base.jD(timeout);
		}
		/// <summary>
		/// The steps run in order: key exchange through the base class, authentication, then wX.
		/// Taking erc during authentication keeps qN from sending channel data at the same time. On
		/// any failure the error is logged and the connection is closed. A PgpException from that
		/// close is swallowed, so the original failure stays the one reported.
		/// </summary>
		protected internal override void oRX() {
			try {
				this.jf(true);
				base.oRX();
				lock (erc) {
					RunAuthentication();
				}
				wX();
			}
			catch (Exception ex) {
				string message = "SSH handshake failed: " + PgpException.m(ex);
				wz(message);
				try {
					this.A(false, false);
				}
				catch (PgpException) {
				}
			}
		}
		public override void oRD(MpiValue value) {
			w = value;
		}
		public override void oRo(MpiValue value) {
			lir = value;
		}
		public override void oRD(byte[] value) {
			ljq = value;
		}
		public override void oRo(byte[] value) {
			ljr = value;
		}
		/// <summary>
		/// Computes the shared secret liq. When PathConstants.n(lia) holds, it is derived from the
		/// server's ephemeral key ljp and the client's public bytes ljr. Otherwise it comes from
		/// RsaCipher.b using the client value lir, the server private value lip and the group
		/// lin/lio. Failures are reported through N with code 1038 or 1034.
		/// </summary>
		public override void oRK() {
			if (PathConstants.n(lia)) {
				byte[] secret = null;
				try {
					secret = RsaCipher.wJ(ljp, new EcSecretKey(ljp.frf, ljr));
				}
				catch (Exception ex) {
					N(1038, PgpException.m(ex));
				}
				liq = new MpiValue(1, secret);
			}
			else {
				try {
					liq = RsaCipher.b(lir, lip, lin, lio);
				}
				catch (Exception ex) {
					N(1034, PgpException.m(ex));
				}
			}
		}
		public override void oRP(string value) {
			lja = value;
		}
		public override void oRT(string value) {
			liz = value;
		}
		public override string oRg() {
			return liz;
		}
		public override void oRS(byte[] value) {
			N = value;
		}
		public override void oRE(byte[] value) {
			ljb = value;
		}
		public string GetUserName() {
			return host.Wb();
		}
		/// <summary>
		/// The session list wins only when it has at least one entry. A null or empty list defers
		/// to the host.
		/// </summary>
		public EntryList GetPrompts() {
			if (prompts != null && prompts.Count > 0) {
				return prompts;
			}
			return host.Wj();
		}
		/// <summary>
		/// Writes each prompt as its text, then ",echo=true" or ",echo=false", with entries joined
		/// by ';'. A backslash, comma or semicolon inside the text is preceded by a backslash. For
		/// example, prompts "Pin:" (no echo) and "a,b" (echo) give
		/// "Pin:,echo=false;a\,b,echo=true". ParsePrompts reads this format back.
		/// </summary>
		public string SerializePrompts() {
			if (prompts == null || prompts.Count == 0) {
				return "";
			}
			ByteBuffer buffer = new ByteBuffer();
			for (int index = 0; index < prompts.Count; index++) {
				if (index > 0) {
					buffer.n(';');
				}
				Prompt prompt = (Prompt) prompts[index];
				string text = prompt.y();
				for (int position = 0; position < text.Length; position++) {
					char ch = text[position];
					if (ch == '\\' || ch == ',' || ch == ';') {
						buffer.n('\\');
					}
					buffer.n(ch);
				}
				buffer.k(",echo=" + (prompt.Q() ? "true" : "false"));
			}
			return buffer.s();
		}
		/// <summary>
		/// Clears the list, then parses with three states: 0 reads prompt text, 1 reads the option
		/// name up to '=', 2 reads the value up to ';'. Parsing stops silently at an option name
		/// other than echo, or a value other than true or false, keeping the prompts already added.
		/// For example, "Pin:,echo=false" yields one prompt with echo off.
		/// </summary>
		public void ParsePrompts(string value) {
			prompts.Clear();
			if (ByteUtil.xb(value)) {
				return;
			}
			value = value.Trim();
			if (value.Length == 0) {
				return;
			}
			ByteBuffer text = new ByteBuffer();
			ByteBuffer option = new ByteBuffer();
			int state = 0;
			for (int position = 0; position < value.Length; position++) {
				char ch = value[position];
				switch (state) {
				case 0:
					// A backslash in the last position has nothing to escape, so it is kept as
					// ordinary text.
					if (ch == '\\' && position < value.Length - 1) {
						position++;
						text.n(value[position]);
					}
					else if (ch == ',') {
						state = 1;
					}
					else {
						text.n(ch);
					}
					break;
				case 1:
					if (ch != '=') {
						option.n(ch);
					}
					else {
						option.t();
						option.H();
						if (!option.Dh("echo")) {
							return;
						}
						option.x();
						state = 2;
					}
					break;
				case 2:
					if (ch != ';') {
						option.n(ch);
					}
					else {
						option.t();
						option.H();
						if (!option.Dh("true") && !option.Dh("false")) {
							return;
						}
						prompts.Add(new Prompt(text.s(), option.Dh("true")));
						text.x();
						option.x();
						state = 0;
					}
					break;
				}
			}
			// The last entry needs no trailing ';'. It is added here only if the loop ended while
			// reading a valid value. After a trailing ';' the state is 0 and option is cleared, so
			// nothing is added twice.
			if ((option.Dh("true") || option.Dh("false")) && state == 2) {
				prompts.Add(new Prompt(text.s(), option.Dh("true")));
			}
		}
		/// <summary>
		/// Hands the two lists to V in reversed order.
		/// </summary>
		protected internal override string MM(string[] first, string[] second) {
			return SftpProtocolBase.V(second, first);
		}
		/// <summary>
		/// For algorithms where PathConstants.n(lia) holds, this creates the server's ephemeral key
		/// pair and sets the exchange hash before any client value arrives. curve25519 sends the
		/// raw key bytes frd; the NIST curves send ljp.u(false). Group-exchange algorithms
		/// (PathConstants.c) do nothing here, because the group is chosen later in
		/// HandleGexRequest. All others call gd().
		/// </summary>
		protected internal override void oRq(TlsBuffer message) {
			base.oRq(message);
			if (PathConstants.n(lia)) {
				try {
					if (lia.Equals("ecdh-sha2-nistp256")) {
						ljp = RsaCipher.OQ(0);
						liw.O("SHA256");
					}
					else if (lia.Equals("ecdh-sha2-nistp384")) {
						ljp = RsaCipher.OQ(1);
						liw.O("SHA384");
					}
					else if (lia.Equals("ecdh-sha2-nistp521")) {
						ljp = RsaCipher.OQ(2);
						liw.O("SHA512");
					}
					else if (lia.Equals("curve25519-sha256") || lia.Equals("curve25519-sha256@libssh.org")) {
						ljp = RsaCipher.OQ(5);
						liw.O("SHA256");
					}
					byte[] publicKey;
					if (lia.Equals("curve25519-sha256") || lia.Equals("curve25519-sha256@libssh.org")) {
						publicKey = ljp.frd;
					}
					else {
						publicKey = ljp.u(false);
					}
					oRD(publicKey);
				}
				catch (Exception ex) {
					this.jf(false);
					throw new PgpException(1038, PgpException.m(ex));
				}
			}
			else if (!PathConstants.c(lia)) {
				gd();
			}
		}
		/** Handle and respond to an SSH_MSG_KEX_DH_GEX_REQUEST_OLD or SSH_MSG_KEX_DH_GEX_REQUEST message. */
		protected internal void HandleGexRequest(TlsBuffer message, bool isOld) {
			// The old request form carries only the preferred size. The minimum and maximum are
			// fixed at 1024 and 8192, and lit becomes the preferred size.
			liv = isOld;
			liu = isOld ? 1024 : message.y();
			lit = message.y();
			base.q = isOld ? 8192 : message.y();
			wz("Received Diffie-Hellman group exchange request (" + liu + "<" + lit + "<" + base.q + ").");
			// Picks the first entry of lvw whose size is at least the preferred size. If none is
			// large enough, it uses the last entry when the preference is at least 1024, and the
			// first entry otherwise.
			int group = -1;
			for (int index = 0; index < PathConstants.lvw.Length; index++) {
				if (PathConstants.lvw[index] >= lit) {
					group = index;
					break;
				}
			}
			if (group < 0) {
				if (lit >= 1024) {
					group = PathConstants.lvw.Length - 1;
				}
				else {
					group = 0;
				}
			}
			// In FIPS mode this steps down to the nearest entry of at most 4096 bits.
			while (FipsMode.eqy && PathConstants.lvw[group] > 4096) {
				group--;
			}
			lin = new MpiValue(PathConstants.lvx[group], 16);
			// The generator is always 2. The group is sent back as two mpints in message 31, after
			// SetGexGroup has created the server key pair.
			lio = new MpiValue("2", 10);
			int bits = lin.d();
			SetGexGroup(lin.d());
			wz("Sending Diffie-Hellman group exchange init message. Server selected safe prime with order of " + bits + " bits.");
			message = SftpProtocolBase.Lo(31);
			// SSH_MSG_KEX_DH_GEX_GROUP
			message.Sx(lin.F());
			message.Sx(lio.F());
			x(message, true);
		}
		/** Set up Diffie-Hellman agreement protocol. */
		protected internal void SetGexGroup(int bits) {
			try {
				if (lia.Equals(PathConstants.G)) {
					liw.O("SHA256");
				}
				else {
					liw.O("SHA1");
				}
				MpiValue[] keyPair = RsaCipher.s(lio, lin, bits);
				lip = keyPair[0];
				oRD(keyPair[1]);
			}
			catch (CryptographicException ex) {
				string message = "Cannot set diffie-hellman group: " + PgpException.m(ex);
				throw new PgpException(1006, message);
			}
		}
		/** Handle and respond to an SSH_MSG_KEX_DH_GEX_INIT or SSH_MSG_KEXDH_INIT message. */
		protected internal void HandleDhKeyExchange(TlsBuffer message) {
			// Reads the client's public value, as raw bytes for the elliptic-curve methods or as
			// an mpint otherwise. It then computes the secret through gn. The reply holds the host
			// key, the server's public value and a signature from H. Group exchange replies with
			// type 33, plain DH with 31. If lid is false, NEWKEYS follows at once through oRj. Any
			// exception becomes error 1000.
			byte[] hostKey = wL(lib);
			byte replyType = 31; // SSH_MSG_KEXDH_REPLY
			LM(hostKey);
			if (PathConstants.n(lia)) {
				oRo(message.LL());
			}
			else {
				oRo(new MpiValue(1, message.LL()));
			}
			this.gn();
			try {
				if (PathConstants.c(lia)) {
					replyType = 33; // SSH_MSG_KEX_DH_GEX_REPLY
				}
				TlsBuffer reply = SftpProtocolBase.Lo(replyType);
				reply.Sx(hostKey);
				if (PathConstants.n(lia)) {
					reply.Sx(ljq);
				}
				else {
					reply.Sx(this.im().F());
				}
				H(reply, gF(), lib);
				wz("Sending Diffie-Hellman key exchange reply.");
				x(reply, true);
				wz("Diffie-Hellman key exchange complete.");
				this.gx();
				if (!lid) {
					oRj();
				}
			}
			catch (Exception ex) {
				string error = "Diffie-Hellman key exchange failed: " + PgpException.m(ex);
				throw new PgpException(1000, error);
			}
		}
		/// <summary>
		/// Installs the client-to-server keys and algorithms after the client's NEWKEYS.
		/// </summary>
		protected internal override void oRw() {
			wz("Received new key packet from client. Setting client keys.");
			V(ljf, ljh, ljg, lji, ljj, ljm);
		}
		/// <summary>
		/// Sends NEWKEYS (21) and only then switches the outgoing direction to the new keys. When
		/// llj and oS both hold, it also sends EXT_INFO with one extension, server-sig-algs,
		/// listing the algorithms returned by m().
		/// </summary>
		protected internal override void oRj() {
			wz("Sending new key packet to client. Setting server keys.");
			x(SftpProtocolBase.Lo(21), true);
			r(ljn, l, base.t, this.Y, ljo, ljs);
			if (llj && oS) {
				if (wM() >= 2) {
					this.qO(2, "Sending enabled public key signature algorithms.");
				}
				TlsBuffer extInfo = SftpProtocolBase.Lo(7);
				// SSH_MSG_EXT_INFO
				extInfo.Sc(1);
				// Nr. of extensions
				extInfo.Sy("server-sig-algs");
				extInfo.Sy(m());
				x(extInfo, true);
			}
		}
		public override SshChannel oRR(string channelType) {
			// Searches for a free slot in R starting at lic and wrapping modulo Sz(). Coming back
			// to lic means every slot is taken. For example, with connectionId "c1" and slot 3
			// free, the key is "3" and the channel name is "c1.3".
			int channelIndex = lic;
			while (DictionaryUtil.F(base.R, string.Concat(channelIndex)) != null) {
				channelIndex = (channelIndex + 1) % Sz();
				if (channelIndex == lic) {
					throw new PgpException(1020, "No channels available.");
				}
			}
			lic = channelIndex;
			string key = string.Concat(lic);
			string channelName = connectionId + "." + key;
			wz("Attempting to open \"" + channelType + "\" channel [" + channelName + "].");

			SshChannel channel = this.YD(this, channelType, channelName);
			channel.y(lic, SL(), Sx());
			channel.eX(GetConnectionFlag());
			DictionaryUtil.A(base.R, key, channel);
			return channel;
		}
		protected internal override void oRR(TlsBuffer message) {
			// Uses the same slot search as oRR(string). A full table only sets a flag, so that
			// failure reason 4 can be sent instead of throwing. lic is updated even then.
			int channelIndex = lic;
			bool noChannelAvailable = false;
			while (DictionaryUtil.F(base.R, string.Concat(channelIndex)) != null) {
				channelIndex = (channelIndex + 1) % Sz();
				if (channelIndex == lic) {
					noChannelAvailable = true;
					break;
				}
			}
			lic = channelIndex;
			string key = string.Concat(lic);
			string channelName = connectionId + "." + key;
			string channelType = message.Ld();
			int senderChannel = message.y();
			long windowSize = message.y();
			int maxPacketSize = message.y();
			// Any bytes after the fixed fields are passed to the host as type-specific data.
			byte[] extraData = message.n(message.L(), message.d() - message.L());
			bool[] accepted = new bool[1]{false};
			// When no slot is free, the host is not consulted at all. When the host leaves
			// accepted[0] false, reason 2 is sent.
			if (!noChannelAvailable) {
				qa(channelName, channelType, extraData, accepted);
			}
			if (!accepted[0]) {
				message = SftpProtocolBase.Lo(92);
				// SSH_MSG_CHANNEL_OPEN_FAILURE
				message.Sc(senderChannel);
				if (noChannelAvailable) {
					message.Sc(4);
					message.Sy("No channels available.");
				}
				else {
					message.Sc(2);
					message.Sy("Connection denied by software.");
				}
				message.Sy("");
			}
			else {
				SshChannel channel = this.YD(this, channelType, channelName);
				// The local window starts at 1048576 bytes. The client's sender channel, window
				// and packet size are recorded before the confirmation is built from the channel.
				channel.y(lic, 1048576, Sx());
				channel.d(senderChannel, windowSize, maxPacketSize);
				channel.eX(GetConnectionFlag());
				DictionaryUtil.A(base.R, key, channel);
				// SSH_MSG_CHANNEL_OPEN_CONFIRMATION
				message = SftpProtocolBase.Lo(91);
				message.Sc(channel.fp());
				message.Sc(channel.z());
				message.Sc(channel.fc());
				message.Sc(channel.fd());
				oRY(channel);
			}
			LP(message);
		}
		/// <summary>
		/// The host decides by setting accepted[0]. A refused service disconnects with reason 7
		/// rather than replying with a failure.
		/// </summary>
		private void HandleServiceRequest(TlsBuffer message) {
			string service = message.Ld();
			bool[] accepted = new bool[1]{false};
			host.Yq(connectionId, service, accepted);
			if (accepted[0]) {
				TlsBuffer reply = SftpProtocolBase.Lo(6); // SSH_MSG_SERVICE_ACCEPT
				reply.Sy(service);
				LP(reply);
			}
			else {
				this.W(7, "Service \"" + service + "\" is not available.");
			}
		}
		/// <summary>
		/// Loops until the host accepts a method, or the attempt limit is reached. methodList[0]
		/// starts as GetServiceName(), and the host may replace it. It is both sent in each failure
		/// reply and used to check that the requested method is allowed.
		/// </summary>
		private void RunAuthentication() {
			int attempts = 0;
			while (true) {
				TlsBuffer request = LV(50); // SSH_MSG_USERAUTH_REQUEST
				string userName;
				if (host.b()) {
					userName = request.id("UTF-8");
				}
				else {
					userName = request.Ld();
				}
				string service = request.Ld();
				string method = request.Ld().ToLower(CultureInfo.InvariantCulture);
				string[] methodList = new string[1]{GetServiceName()};
				bool[] success = new bool[1]{false};
				bool[] partialSuccess = new bool[1]{false};
				// A "none" probe is offered to the host first. If it fails, the failure goes out
				// and the next request is read and handled in the same pass, so the probe does not
				// count as an attempt.
				if (ByteUtil.Iw(method, "none")) {
					ProcessAuthRequest(userName, service, method, "", success, partialSuccess, methodList, "");
					if (!success[0]) {
						SendAuthFailure(methodList, false);
						request = LV(50);
						if (host.b()) {
							userName = request.id("UTF-8");
						}
						else {
							userName = request.Ld();
						}
						service = request.Ld();
						method = request.Ld();
					}
				}
				if (!ByteUtil.Iw(method, "none")) {
					string[] methods = ByteUtil.Ig(methodList[0], ",");
					// A method missing from the advertised list gets only the failure reply sent
					// after the checks, and it counts as an attempt.
					if (!ByteUtil.Ij(methods, method)) {
					}
					else if (ByteUtil.Iw(method, "password")) {
						// change-password flag
						request.A();
						string password;
						if (host.b()) {
							password = request.id("UTF-8");
						}
						else {
							password = request.Ld();
						}
						ProcessAuthRequest(userName, service, method, password, success, partialSuccess, methodList, "");
					}
					else if (ByteUtil.Iw(method, "publickey")) {
						// An algorithm outside Sc() skips the host check. The request still
						// reaches the failure reply below, because success stays false.
						bool algorithmEnabled = true;
						bool hasSignature = request.A();
						string algorithm = request.Ld();
						string[] enabledAlgorithms = Sc();
						if (enabledAlgorithms.Length > 0 && !ByteUtil.Ij(enabledAlgorithms, algorithm)) {
							wz("Cannot perform public key authentication: Client used a public key signature algorithm that is not enabled (client: "
								+ algorithm + " server: " + ByteUtil.In(",", enabledAlgorithms) + ")");
							algorithmEnabled = false;
						}
						byte[] keyBlob = request.LL(); // pkblob
						string encodedKey;
						// The key blob is wrapped with the label "CERTIFICATE" for certificate
						// algorithms and "SSH2 PUBLIC KEY" otherwise, and the result is handed to
						// the host as the credential.
						if (SftpProtocolBase.kL(algorithm)) {
							//  X.509 Certificates
							encodedKey = ByteUtil.qV(ByteUtil.A(keyBlob, "CERTIFICATE", 4));
						}
						else {
							encodedKey = ByteUtil.qV(ByteUtil.A(keyBlob, "SSH2 PUBLIC KEY", 4));
						}
						if (algorithmEnabled) {
							ProcessAuthRequest(userName, service, method, encodedKey, success, partialSuccess, methodList, algorithm);
						}
						if (success[0] || partialSuccess[0]) {
							// A query without a signature gets PK_OK, and the client then re-sends
							// the request signed. The re-sent request must name the same user and
							// key blob, or it counts as unsigned.
							if (!hasSignature) {
								TlsBuffer keyAccepted = SftpProtocolBase.Lo(60); // SSH_MSG_USERAUTH_PK_OK
								keyAccepted.Sy(algorithm);
								keyAccepted.Sx(keyBlob);
								string probedUser = userName;
								string probedAlgorithm = algorithm;
								request = r(keyAccepted, (byte) 50);
								if (host.b()) {
									userName = request.id("UTF-8");
								}
								else {
									userName = request.Ld();
								}
								service = request.Ld();
								method = request.Ld().ToLower(CultureInfo.InvariantCulture);
								hasSignature = request.A();
								algorithm = request.Ld();
								byte[] signedKey = request.LL();
								if (userName != probedUser || algorithm != probedAlgorithm
									|| !System.Linq.Enumerable.SequenceEqual(signedKey, keyBlob)) {
									hasSignature = false;
								}
							}
							if (hasSignature) {
								TlsCertificate publicKey;
								if (SftpProtocolBase.kL(algorithm)) {
									publicKey = new TlsCertificate(keyBlob);
								}
								else {
									publicKey = new TlsCertificate(10, keyBlob, "", "*");
								}
								// The signed data is the session identifier as a string, followed
								// by the request bytes read so far, that is everything before the
								// signature.
								TlsBuffer signedData = new TlsBuffer();
								signedData.Sx(gy());
								signedData.L(request.n(0, request.L()));
								byte[] data = signedData.F();
								byte[] signature = request.LL();
								if (success[0]) {
									success[0] = y(publicKey, algorithm, signature, data);
								}
								else if (partialSuccess[0]) {
									partialSuccess[0] = y(publicKey, algorithm, signature, data);
								}
							}
							else {
								if (success[0]) {
									success[0] = false;
								}
								else if (partialSuccess[0]) {
									partialSuccess[0] = false;
								}
							}
							// When iH() holds, the host is called a second time with method
							// "sigstatus" and credential "1" or "0", so it sees the outcome of
							// signature verification.
							if (algorithmEnabled && iH()) {
								method = "sigstatus";
								encodedKey = success[0] || partialSuccess[0] ? "1" : "0";
								ProcessAuthRequest(userName, service, method, encodedKey, success, partialSuccess, methodList, algorithm);
							}
						}
					}
					else if (ByteUtil.Iw(method, "keyboard-interactive")) {
						// Each round sends every prompt not yet shown, and each answer is checked
						// through the host as "keyboard-interactive-N", with N counting across
						// rounds. The first rejected answer ends the method. Once all prompts are
						// answered, a final call with "keyboard-interactive" lets the host decide.
						// For example, with two prompts both accepted, the host sees "-1", then
						// "-2", then the final call. The prompt count is read again each round.
						int promptIndex = 0;
						int responseCount = 0;
						do {
							TlsBuffer infoRequest = SftpProtocolBase.Lo(60); // SSH_MSG_USERAUTH_INFO_REQUEST
							infoRequest.y("", "UTF-8");
							infoRequest.y(this.GetUserName(), "UTF-8");
							infoRequest.Sy("");
							EntryList promptList = GetPrompts();
							infoRequest.Sc(promptList.Count - promptIndex);
							while (promptIndex < promptList.Count) {
								Prompt prompt = (Prompt) promptList[promptIndex];
								infoRequest.y(prompt.y(), "UTF-8");
								infoRequest.m(prompt.Q());
								promptIndex++;
							}
							request = r(infoRequest, (byte) 61);
							int answerCount = request.y();
							for (int answer = 0; answer < answerCount; answer++) {
								string response = request.id("UTF-8");
								ProcessAuthRequest(userName, service, "keyboard-interactive-" + (responseCount + 1), response, success, partialSuccess, methodList, "");
								if (!success[0]) {
									break;
								}
								responseCount++;
							}
							if (!success[0]) {
								break;
							}
							if (promptIndex >= GetPrompts().Count) {
								ProcessAuthRequest(userName, service, "keyboard-interactive", "", success, partialSuccess, methodList, "");
							}
						} while (promptIndex < GetPrompts().Count);
					}
					else if (FipsMode.eqx && ByteUtil.Iw(method, "gssapi-with-mic") && FipsMode.H()) {
						AuthenticateGssapi(userName, service, request, success, partialSuccess, methodList);
					}
				}
				lku = success[0];
				if (success[0]) {
					LP(SftpProtocolBase.Lo(52)); // SSH_MSG_USERAUTH_SUCCESS
					// Delayed compression starts only after authentication succeeds.
					if (ljm.Equals("zlib@openssh.com")) {
						this.gm();
					}
					return;
				}
				SendAuthFailure(methodList, partialSuccess[0]);
				// With the default of 3, the third failed request disconnects with reason 11 and
				// throws 1300. A limit of zero or less never stops the loop.
				if (maxAuthAttempts > 0 && ++attempts >= maxAuthAttempts) {
					this.W(11, "The maximum number of authentication attempts has been reached.");
					throw new PgpException(1300, "Could not authenticate client.");
				}
			}
		}
		/// <summary>
		/// Replies with the mechanism OID, then trades tokens with the client until context.k
		/// reports completion. The final server token, if any, is sent with LP. After that it
		/// checks the client's MIC over the session identifier, message type 50, user name, service
		/// and method name. The user name is then replaced by the name from the context. The host
		/// receives the context token, formatted as hex, as the credential, and the token is
		/// released in finally.
		/// </summary>
		private void AuthenticateGssapi(string userName, string service, TlsBuffer message, bool[] success, bool[] partialSuccess, string[] methodList) {
			string mechanism = PathConstants.c(message, GetKeyExchangeStep());
			GssapiContext context = new GssapiContext();
			context.n(mechanism);
			wz("Starting GSSAPI authentication for user " + userName + " using " + mechanism + ".");
			TlsBuffer response = SftpProtocolBase.Lo(60); // SSH_MSG_USERAUTH_GSSAPI_RESPONSE
			string oid = context.x() ? "1.2.840.113554.1.2.2" : "1.3.6.1.4.1.311.2.2.10";
			WireWriter writer = new WireWriter();
			writer.Di(oid);
			response.Sx(writer.@do());
			string targetName = context.x() ? CE() : "";
			bool continueNeeded = true;
			while (continueNeeded) {
				message = r(response, (byte) 61); // SSH_MSG_USERAUTH_GSSAPI_TOKEN
				byte[] clientToken = message.LL();
				byte[] serverToken = null;
				wz("Calling AcceptSecurityContext. Client token has " + clientToken.Length + " bytes.");
				continueNeeded = context.k(targetName, false, true, clientToken, out serverToken);
				if (serverToken != null && serverToken.Length != 0) {
					response = SftpProtocolBase.Lo(61);
					response.Sx(serverToken);
					if (!continueNeeded) {
						LP(response);
					}
				}
			}
			// A GSSAPI session has successfully established
			// Receive next message from client which should be the MIC over all previously
			// exchanged messages
			message = LV(66); // SSH_MSG_USERAUTH_GSSAPI_MIC
			// Get the in-progress SSH2 message as an array of bytes and append session id
			TlsBuffer micData = new TlsBuffer();
			micData.Sx(gy());
			micData.Sd(50);
			micData.y(userName, "UTF-8");
			micData.y(service, "US-ASCII");
			micData.Sy("gssapi-with-mic");
			// Verify the MIC
			wz("Processing GSSAPI MIC packet.");
			context.L(micData.F(), message.LL());
			userName = context.H();
			wz("GSSAPI authentication for user " + userName + " was successful.");
			IntPtr token = context.d();
			try {
				string tokenHandle = token.ToInt64().ToString("X");
				SendUserAuthResult(userName, service, "gssapi-with-mic", tokenHandle, success, partialSuccess, methodList, "");
			}
			finally {
				context.p(token);
			}
		}
		protected internal override bool oRM() {
			// Also returns false while lkt is set.
			return base.oRM() && !lkt;
		}
		private void SendAuthFailure(string[] methodList, bool partialSuccess) {
			TlsBuffer failure = SftpProtocolBase.Lo(51); // SSH_MSG_USERAUTH_FAILURE
			// Lists the methods the client may still try, followed by the partial-success flag.
			failure.Sy(methodList[0]);
			failure.m(partialSuccess);
			LP(failure);
		}
		/// <summary>
		/// Runs one host check and sends any text the host left in pendingOutput as a
		/// USERAUTH_BANNER. A final newline is added if missing, and "us-en" is sent as the
		/// language tag.
		/// </summary>
		private void ProcessAuthRequest(string userName, string service, string method, string credential, bool[] success, bool[] partialSuccess, string[] methodList, string algorithm) {
			pendingOutput = "";
			SendUserAuthResult(userName, service, method, credential, success, partialSuccess, methodList, algorithm);
			if (pendingOutput.Length > 0) {
				if (!pendingOutput.EndsWith("\n", StringComparison.Ordinal)) {
					pendingOutput += "\n";
				}
				TlsBuffer banner = SftpProtocolBase.Lo(53); // SSH_MSG_USERAUTH_BANNER
				banner.Sx(ByteUtil.xO(pendingOutput));
				banner.Sy("us-en");
				pendingOutput = "";
				LP(banner);
			}
		}
		protected internal override bool oRN(TlsBuffer message) {
			// State 4 means key exchange is finished. Any earlier state goes to the key-exchange
			// handler.
			if (this.T != 4) {
				return HandleKeyExchangeMessage(message);
			}
			switch (SftpProtocolBase.ws(message)) {
			case 5: // SSH_MSG_SERVICE_REQUEST
				this.HandleServiceRequest(message);
				break;
			case 80: // SSH_MSG_GLOBAL_REQUEST
				this.HandleGlobalRequest(message);
				break;
			default:
				return base.oRN(message);
			}
			return true;
		}
		private bool HandleKeyExchangeMessage(TlsBuffer message) {
			// When lie is set in state 1, the first packet that is not type 2 is discarded once,
			// and the flag is cleared.
			if (this.T == 1 && lie && SftpProtocolBase.ws(message) != 2) {
				lie = false;
				wz("Drop the first key exchanging packet.");
				return true;
			}
			// Group exchange must go request (T=1 to 2), then init (T=2 to 3). Plain DH goes
			// straight from 1 to 3 on message 30. Any message out of this order throws 13003.
			if (PathConstants.c(lia)) {
				switch (SftpProtocolBase.ws(message)) {
				case 30: // SSH_MSG_KEX_DH_GEX_REQUEST_OLD
					if (this.T != 1) {
						throw new PgpException(13003, "Received unexpected message SSH_MSG_KEX_DH_GEX_REQUEST_OLD from client.");
					}
					HandleGexRequest(message, true);
					this.T = 2;
					break;
				case 34: // SSH_MSG_KEX_DH_GEX_REQUEST
					if (this.T != 1) {
						throw new PgpException(13003, "Received unexpected message SSH_MSG_KEX_DH_GEX_REQUEST from client.");
					}
					HandleGexRequest(message, false);
					this.T = 2;
					break;
				case 32: // SSH_MSG_KEX_DH_GEX_INIT
					if (this.T != 2) {
						throw new PgpException(13003, "Received unexpected message SSH_MSG_KEX_DH_GEX_INIT from client.");
					}
					HandleDhKeyExchange(message);
					this.T = 3;
					break;
				default:
					return base.oRN(message);
				}
				return true;
			}
			if (SftpProtocolBase.ws(message) == 30) { // SSH_MSG_KEXDH_INIT
				if (this.T != 1) {
					throw new PgpException(13003, "Received unexpected message SSH_MSG_KEXDH_INIT from client.");
				}
				wz("Received Diffie-Hellman key exchange initialization request from client.");
				HandleDhKeyExchange(message);
				this.T = 3;
				return true;
			}
			return base.oRN(message);
		}
		protected internal void HandleGlobalRequest(TlsBuffer message) {
			string requestName = message.Ld();
			bool wantReply = message.A();
			// The port is passed in an array so the host can change it. The reply carries the port
			// left there.
			if (requestName.Equals("tcpip-forward")) {
				string bindAddress = message.Ld();
				int[] bindPort = new int[1]{message.y()};
				bool[] allowed = new bool[1]{false};
				RequestPortForward(bindAddress, 1, bindPort, allowed);
				if (allowed[0]) {
					if (wantReply) {
						TlsBuffer reply = SftpProtocolBase.Lo(81); // SSH_MSG_REQUEST_SUCCESS
						reply.Sc(bindPort[0]);
						LP(reply);
					}
					return;
				}
			}
			else if (requestName.Equals("cancel-tcpip-forward")) {
				string cancelAddress = message.Ld();
				int cancelPort = message.y();
				CancelPortForward(cancelAddress, cancelPort);
				if (wantReply) {
					LP(SftpProtocolBase.Lo(81));
				}
				return;
			}
			// Reached for unknown request names and refused forwards.
			if (wantReply) {
				LP(SftpProtocolBase.Lo(82)); // SSH_MSG_REQUEST_FAILURE
			}
		}
		/// <summary>
		/// Sends data in pieces sized by channel.y, holding erc for each piece. When fI() is zero
		/// or A() is true, the unsent rest is handed to channel.W under the channel lock, and the
		/// method returns.
		/// </summary>
		protected internal override void qN(SshChannel channel, byte[] data, int offset, int length) {
			int sent = 0;
			while (sent < length) {
				if (channel.fI() == 0L || channel.A()) {
					lock (channel) {
						channel.W(data, offset + sent, length - sent);
					}
					return;
				}
				lock (erc) {
					int chunk = channel.y(length - sent, Sx());
					d(channel, data, offset + sent, chunk);
					sent += chunk;
				}
			}
		}
		public override void Yj(int code, string text) {
			host.y((object) connectionId, code, text);
		}
		public override void Yh(int code, string text) {
			// Clears the authenticated flag before telling the host, and skips the host when there
			// is none.
			lku = false;
			if (host != null) {
				host.W(connectionId, code, text);
			}
		}
		protected internal virtual void SendUserAuthResult(string userName, string service, string method, string credential, bool[] success, bool[] partialSuccess, string[] methodList,
			string algorithm) {
			host.Y(connectionId, userName, service, method, credential, success, partialSuccess, methodList, algorithm);
		}
		protected internal override void oRY(SshChannel channel) {
			host.d(connectionId, channel);
		}
		protected internal override void oRa(SshChannel channel) {
			host.Xo(connectionId, channel);
		}
		protected internal override void MX(SshChannel channel, TlsBuffer message) {
			host.YE(connectionId, channel.G(), message.LL());
		}
		protected internal override void qY(SshChannel channel, string requestType, TlsBuffer message, bool[] reply) {
			host.PZ(connectionId, channel.G(), requestType, message.F(), reply);
		}
		protected internal override void Yo(SshChannel channel, string requestType, TlsBuffer message) {
			host.qM(connectionId, channel.G(), requestType, message.F());
		}
		protected internal override void oRB(string text) {
			host.XD(connectionId, text);
		}
		public override void Ea(int code, string first, string second) {
			host.qX(connectionId, code, first, second);
		}
		protected internal override void oRl(SshChannel channel) {
			host.MZ(connectionId, channel.G());
		}
		protected internal override void qa(string channelName, string channelType, byte[] data, bool[] accepted) {
			host.Ph(connectionId, channelName, channelType, data, accepted);
		}
		/// <summary>
		/// Identifies the channel to the host as connectionId, a dot, then channel.z(), the same
		/// form used when channels are named.
		/// </summary>
		protected internal override void oRf(SshChannel channel) {
			host.y(connectionId, connectionId + "." + channel.z());
		}
		public virtual void RequestPortForward(string address, int type, int[] port, bool[] allowed) {
			host.c(connectionId, type, address, port, allowed);
		}
		public virtual void CancelPortForward(string address, int port) {
			host.m(connectionId, address, port);
		}
		/// <summary>
		/// Copying a session is refused with error 702.
		/// </summary>
		public object Clone() {
			throw new PgpException(702, "Clone is not supported by SSHConnection.");
		}
	}
}
