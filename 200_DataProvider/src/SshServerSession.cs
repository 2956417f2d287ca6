/*
 * Runs the server end of one SSH connection on top of SshTransportBase: it answers key exchange
 * messages in order, authenticates the user, then handles service requests, channels and global
 * requests. ResetTransportState drives the handshake, running the base reset and then
 * HandleUserAuth under the P lock. ProcessMessage routes packets to ProcessKeyExchangeMessage
 * until ConnectionState reaches 4, and afterwards to the service, global request and base
 * handlers. Decisions about users, channels and forwards are passed to the owning
 * SecureShellServer with ConnectionId prepended, and its answers come back through one-element
 * arrays it fills in.
 */
using System;
using System.Globalization;
using System.Net.Sockets;
using System.Security.Cryptography;

namespace DataProvider {
	// Represents the server side of a connection with an SSH client.
	internal class SshServerSession : SshTransportBase, ICloneable {
		#region Instance fields
		
		// The server that owns this connection
		private SecureShellServer iC_wrapper = null;
		
		// Unique identifier of the connection
		protected internal string ConnectionId = null;
		
		// Whether channels block on receive
		private bool forwardingEnabled = false;
		
		// Contains the number of attempts to authenticate a user before quitting
		private int maxAuthenticationAttempts = 3;
		
		// The authentication mode used to select the GSSAPI mechanism
		private int authMode = 0;
		
		// The target name used for Kerberos authentication
		private string targetName = "";
		
		// Comma separated list of the allowed authentication methods
		private string allowedMethods = "";
		
		// Message sent to the client as a banner after an authentication attempt
		private string authMessage = "";
		
		// The keyboard-interactive prompts
		private ItemList options = new ItemList();
		
		#endregion
		
		// Creates a new SSH connection to the client at the other end of the given socket
		internal SshServerSession(object iC_wrapper, Socket socket, string name) : base(iC_wrapper, socket, name) {
			// Owners of other types still reach the base constructor but are not kept here.
			if (iC_wrapper is SecureShellServer) {
				this.iC_wrapper = (SecureShellServer)iC_wrapper;
			}
			
			// Also forms the prefix of channel names, as ConnectionId.channelNumber.
			this.ConnectionId = name;
			v(false);
		}
		
		// Returns the unique identifier of the SSH connection
		public string GetHostKeyList() {
			return ConnectionId;
		}
		
		// Returns the authentication mode.
		public int GetMacList() {
			return authMode;
		}
		
		// Sets the authentication mode.
		public void SetAuthMode(int mode) {
			authMode = mode;
		}
		
		// Returns the allowed authentication methods
		public string GetAllowedMethods() {
			return allowedMethods;
		}
		
		// Sets the allowed authentication methods
		public void SetAllowedMethods(string methods) {
			allowedMethods = methods;
		}
		
		// Gets the target name
		public override string GetTargetName() {
			return targetName;
		}
		
		// Sets the target name
		public void SetTargetName(string targetName) {
			this.targetName = targetName;
		}
		
		// Returns the authentication message
		public string GetAuthMessage() {
			return authMessage;
		}
		
		// Sets the authentication message
		public void SetAuthMessage(string message) {
			authMessage = message;
		}
		
		// Sets the maximum number of authentication attempts.
		public void SetMaxAuthAttempts(int maxAuthenticationAttempts) {
			this.maxAuthenticationAttempts = maxAuthenticationAttempts;
		}
		
		// Returns whether forwarding is enabled.
		public bool IsForwardingEnabled() {
			return forwardingEnabled;
		}
		
		// Sets whether forwarding is enabled.
		public void SetForwardingEnabled(bool enabled) {
			this.forwardingEnabled = enabled;
		}
		
		// Returns whether the owning server is connected.
		public override bool IsConnected()
		{
			return iC_wrapper.fk();
		}
		
		// Sets the timeout for the underlying socket
		public override void SetTimeout(int millis) {
			// Zero passes this check; only negative values are rejected, with code 202.
			if (millis < 0) {
				throw new ArchiveException(202, "Timeout must be a positive value.");
			}
			
			base.SetTimeout(millis);
		}
		
		// Performs the SSH handshake and user authentication with the connected client.
		protected internal override void ResetTransportState() {
			// Any failure in key exchange or authentication lands in the catch below, which logs
			// it and calls yZ(false, false); an ArchiveException from that call is ignored.
			try {
				fR(true);
				base.ResetTransportState();
				
				// Authentication runs while holding P, the same lock SendChannelDataWithWindow
				// takes for each chunk, so channel sends wait until authentication ends.
				lock (P) {
					HandleUserAuth();
				}
				
				fV();
			}
			catch (Exception e) {
				string iC_msg = "SSH handshake failed: " + ArchiveException.A(e);
				LogInfo(iC_msg);
				try {
					yZ(false, false);
				} catch (ArchiveException) {}
			}
		}
		
		// Sets the server Diffie-Hellman value.
		public override void SetLocalKexValue(BigNumber2 m) {
			ServerKexValue = m;
		}
		
		// Sets the client Diffie-Hellman value.
		public override void SetRemoteKexValue(BigNumber2 m) {
			ClientKexValue = m;
		}
			
		// Sets the server public key for elliptic curve key exchange.
		public override void SetLocalKexValue(byte[] m) {
			ServerEcdhPublic = m;
		}
		
		// Sets the client public key for elliptic curve key exchange.
		public override void SetRemoteKexValue(byte[] m) {
			ClientEcdhPublic = m;
		}
		
		// Computes the shared secret of the key exchange.
		public override void PrepareKeyExchange() {
			// Elliptic curve exchanges combine the ephemeral key made in ReadRemoteAlgorithmList
			// with the client point stored by SetRemoteKexValue(byte[]); the others combine the
			// client value, DhLocalValue from SetDhGroup, the prime and the generator.
			if (AlgorithmRegistry.IsEllipticCurveKex(this.KeyExchangeAlgorithm)) {
				byte[] secret = null;
				try {
					secret = CryptoFacade.ProcessEdDsaWithKeys(EcdsaKey, new EccKeyBlob(EcdsaKey.fkl, ClientEcdhPublic));
				} catch (Exception e2) {
					h(1038, ArchiveException.A(e2));
				}
				// The raw secret bytes become a BigNumber2 with the same leading 1 argument used
				// for the client value in HandleDhKeyExchange.
				this.SharedSecret = new BigNumber2(1, secret);
			}
			else {
				try {
					this.SharedSecret = CryptoFacade.ModularMultiplyBigNumber(ClientKexValue, DhLocalValue, DhPrime, DhGenerator);
				} catch (Exception e2) {
					h(1034, ArchiveException.A(e2));
				}
			}
		}
		
		// Sets the server version string.
		public override void SetLocalVersion(string version) {
			ServerVersion = version;
		}
		
		// Sets the client version string.
		public override void SetRemoteVersion(string version)
		{
			ClientVersion = version;
		}

		// Returns the client version string.
		public override string GetVersionString()
		{
			return ClientVersion;
		}

		// Sets the server KEXINIT payload.
		public override void SetLocalKexInit(byte[] data) {
			ServerKexInit = data;
		}
		// Sets the client KEXINIT payload.
		public override void SetRemoteKexInit(byte[] data) {
			ClientKexInit = data;
		}
		
		// Returns the instruction text of the keyboard-interactive request.
		public string GetUserName() {
			// The owner's banner doubles as the instruction text of every keyboard-interactive
			// request built in HandleUserAuth.
			string username = iC_wrapper.GetBanner();
			return username;
		}
		
		// Returns the keyboard-interactive prompts of this connection, or those of the server when none are set.
		public ItemList KeepAliveInterval() {
			ItemList result;
			
				// A null or empty local list falls back to the owner's list, so prompts set on
				// this connection override the server-wide ones.
				bool flag = this.options == null || this.options.Count <= 0;
				result = (flag ? this.iC_wrapper.GetCertificateStore() : this.options);
				return result;
		}
		
		//Gets the prompts in the format prompt1,echo=value1;prompt2,echo=value2;...
		public string BuildOptionsString() {
			string result;
			
				// Only the local list is written; fallback prompts from the owner are not
				// included, so an empty result means no local prompts.
				bool flag = this.options == null || this.options.Count == 0;
				if (flag) {
					result = "";
				}
				else {
					// Example: prompts Pass,word without echo and OTP with echo give
					// Pass\,word,echo=false;OTP,echo=true.
					TextBuilder builder = new TextBuilder();
					for (int i = 0; i < this.options.Count; i++) {
						if (i > 0) {
							builder.Np(';');
						}					
						FileEntry5 option = (FileEntry5)this.options[i];
						string s = option.GetPath();
						for (int j = 0; j < s.Length; j++) {
							char c = s[j];
							// These three characters are the ones ParseOptions treats specially,
							// so each is prefixed with a backslash and read back as a literal.
							if (c == '\\' || c == ',' || c == ';') {
								builder.Np('\\');
							}
							builder.Np(c);
						}
						// The echo flag is always written as the lowercase word true or false.
						builder.q(",echo=" + (option.IsDirectory() ? "true" : "false"));
					}
					result = builder.E();
				}
				return result;
			
		}
		
		//Sets the prompts with a string formatted as prompt1,echo=value1;prompt2,echo=value2;....
		public void ParseOptions(string preferences) {
			// Existing prompts are dropped first, so input rejected by StringHelper.yC or trimming
			// to nothing leaves no local prompts and KeepAliveInterval falls back to the owner.
			options.Clear();
			if (!StringHelper.yC(preferences)) {
				preferences = preferences.Trim();
				if (preferences.Length == 0) {
					return;
				}
				TextBuilder name = new TextBuilder();
				TextBuilder value = new TextBuilder();
				// num is the parse state: 0 reads the prompt text with backslash escapes, 1 reads
				// the key up to '=', which must pass the Ns check against echo, and 2 reads the
				// value up to ';', which must pass the check against true or false.
				int num = 0;
				for (int i = 0; i < preferences.Length; i++) {
					char c = preferences[i];
					switch (num) {
						case 0:
							// A backslash as the last character is not an escape and is kept as a
							// literal in the prompt text.
							if (c == '\\' && i < preferences.Length - 1) {
								i++;
								name.Np(preferences[i]);
								break;
							}
							if (c == ',') {
								num = 1;
								break;
							}
							name.Np(c);
							break;
						case 1:
							if (c != '=') {
								value.Np(c);
								break;
							}
							value.F();
							value.A();
							if (!value.Ns("echo")) {
								// A malformed entry stops parsing; prompts already added are kept
								// and the rest of the string is ignored.
								return;
							}
							value.s();
							num = 2;
							break;
						case 2:
							if (c != ';') {
								value.Np(c);
								break;
							}
							value.F();
							value.A();
							if (!value.Ns("true") && !value.Ns("false")) {
								return;
							}
							// Example: A\;b,echo=true;C,echo=false adds the prompt A;b with echo
							// true here, and C with echo false after the loop.
							this.options.Add(new FileEntry5(name.E(), value.Ns("true")));
							name.s();
							value.s();
							num = 0;
							break;
						default:
							break;
					}
				}
				// The last entry needs no trailing ';'; it is added only if the loop ended in
				// state 2 with a value of true or false, so a truncated final entry is dropped.
				if ((value.Ns("true") || value.Ns("false")) && num == 2) {
					this.options.Add(new FileEntry5(name.E(), value.Ns("true")));
				}
			}
		}
		
		//Chooses an algorithm, giving precedence to the client's list.
		protected internal override string NegotiateAlgorithm(string[] aa, string[] ab)
		{
			// ab is passed as the first list to FindFirstMatch, so its order decides which shared
			// algorithm wins.
			string result = SshTransportBase.FindFirstMatch(ab, aa);
			return result;
		}

		// Prepares the server side of the key exchange after the algorithm lists were read.
		protected internal override void ReadRemoteAlgorithmList(PacketBuffer msg) {
			base.ReadRemoteAlgorithmList(msg);
			// An ephemeral key is made as soon as the algorithm is known, so its public value is
			// ready when the client's init arrives.
			if (AlgorithmRegistry.IsEllipticCurveKex(this.KeyExchangeAlgorithm)) {
				try {
					byte[] iC_bytes;
					
					// Each supported curve name picks a key selector and the matching exchange
					// hash: the three NIST curves use SHA256, SHA384 and SHA512, and both
					// curve25519 names use SHA256.
					if (this.KeyExchangeAlgorithm.Equals("ecdh-sha2-nistp256")) {
						EcdsaKey = CryptoFacade.GenerateEdDsaKeyParams(0);
						kexHashEngine.InitHash("SHA256");
					}
					else if (this.KeyExchangeAlgorithm.Equals("ecdh-sha2-nistp384")) {
						EcdsaKey = CryptoFacade.GenerateEdDsaKeyParams(1);
						kexHashEngine.InitHash("SHA384");
					}
					else if (this.KeyExchangeAlgorithm.Equals("ecdh-sha2-nistp521")) {
						EcdsaKey = CryptoFacade.GenerateEdDsaKeyParams(2);
						kexHashEngine.InitHash("SHA512");
					}
					else if (this.KeyExchangeAlgorithm.Equals("curve25519-sha256") || this.KeyExchangeAlgorithm.Equals("curve25519-sha256@libssh.org")) {
						EcdsaKey = CryptoFacade.GenerateEdDsaKeyParams(5);
						kexHashEngine.InitHash("SHA256");
					}
					
					// Curve25519 sends the fkj bytes of the key and the NIST curves the result of
					// T(false); either is stored as ServerEcdhPublic for the reply.
					if (this.KeyExchangeAlgorithm.Equals("curve25519-sha256") || this.KeyExchangeAlgorithm.Equals("curve25519-sha256@libssh.org")) {
						iC_bytes = EcdsaKey.fkj;
					} else {
						iC_bytes = EcdsaKey.T(false);
					}
					SetLocalKexValue(iC_bytes);
				}
				catch (Exception e) {
					// Failure calls fR(false) before raising code 1038.
					fR(false);
					throw new ArchiveException(1038, ArchiveException.A(e));
				}
			}
			else if (!AlgorithmRegistry.IsGroupExchange(this.KeyExchangeAlgorithm)) {
				// Fixed groups are set up at once, while group exchange waits for the client's
				// size request in HandleGexRequest.
				SetupDhGroup();
			}
		}
		
		//Handles a Diffie-Hellman group exchange request and sends the selected group.
		protected internal void HandleGexRequest(PacketBuffer p, bool z) {
			// z is true for the old request form, which carries only the preferred size, so the
			// minimum and maximum default to 1024 and 8192 and are not read from the packet.
			OmitDhSizes = z;
			DhKeySizeMin = z ? 1024 : p.ReadInt32();
			DhKeySizePreferred = p.ReadInt32();
			DhKeySizeMax = z ? 8192 : p.ReadInt32();
			LogInfo("Received Diffie-Hellman group exchange request (" + DhKeySizeMin + "<" + DhKeySizePreferred + "<" + DhKeySizeMax + ").");
			int n = -1;
			// Only the preferred size steers the choice; the client's minimum and maximum are
			// logged but never compared with the table.
			for (int i = 0; i < AlgorithmRegistry.DhGroupSizes.Length; i++) {
				if (AlgorithmRegistry.DhGroupSizes[i] >= DhKeySizePreferred) {
					n = i;
					break;
				}
			}
			// When no group is large enough, a preference below 1024 takes index 0 and anything
			// else takes the last index.
			if (n < 0) {
				if (DhKeySizePreferred < 1024) {
					n = 0;
				} else {
					n = AlgorithmRegistry.DhGroupSizes.Length - 1;
				}
			}
			// While ByteConstants.AllowLegacyHash is set, the choice steps down one index at a
			// time until the group size is at most 4096.
			while (ByteConstants.AllowLegacyHash && AlgorithmRegistry.DhGroupSizes[n] > 4096) {
				n--;
			}
			
			DhPrime = new BigNumber2(AlgorithmRegistry.DhGroupPrimes[n], 16);
			DhGenerator = new BigNumber2("2", 10);
			// The same o() value is logged and passed to SetDhGroup.
			int mod = DhPrime.o();
			SetDhGroup(DhPrime.o());
			
			LogInfo("Sending Diffie-Hellman group exchange init message. Server selected safe prime with order of " + mod + " bits.");
			// The group message (type 31) carries the prime and then the generator as prefixed
			// blocks; SetDhGroup has already made the server's value, so it is ready for the
			// client's init.
			p = SshTransportBase.CreatePacket(31);
			p.WriteBytesPrefixed(DhPrime.s());
			p.WriteBytesPrefixed(DhGenerator.s());
			SendPacket(p, true);
		}
		
		// Creates the server Diffie-Hellman values for the selected group.
		protected internal void SetDhGroup(int size) {
			try {
				// SHA256 is used only for the algorithm equal to DhGroupExchangeSha256Kex; every
				// other algorithm reaching here gets SHA1.
				if (this.KeyExchangeAlgorithm.Equals(AlgorithmRegistry.DhGroupExchangeSha256Kex)) {
					kexHashEngine.InitHash("SHA256");
				} else {
					kexHashEngine.InitHash("SHA1");
				}
				// The first element is kept in DhLocalValue, which PrepareKeyExchange combines
				// with the client value, and the second becomes ServerKexValue through
				// SetLocalKexValue.
				BigNumber2[] A = CryptoFacade.ComputeBigNumberPair(DhGenerator, DhPrime, size);
				DhLocalValue = A[0];
				SetLocalKexValue(A[1]);
			}
			catch (CryptographicException e) {
				// Only CryptographicException becomes code 1006; other exceptions pass through
				// unchanged.
				string text = "Cannot set diffie-hellman group: " + ArchiveException.A(e);
				throw new ArchiveException(1006, text);
			}
		}
		
		//Reads the client key exchange value and sends the server reply.
		protected internal void HandleDhKeyExchange(PacketBuffer p) {
			// The host key blob is chosen and handed to SetKexInitExtra before the client value is
			// read, and is written again as the first field of the reply.
			byte[] iC_publicKeyBytes = SelectHostKey(ServerHostKeyAlgorithm);
			byte pkt_sshgex_reply = 31;
			SetKexInitExtra(iC_publicKeyBytes);
			
			// Elliptic curve clients send a point kept as raw bytes; Diffie-Hellman clients send
			// an integer, read with the leading 1 argument of BigNumber2.
			if (AlgorithmRegistry.IsEllipticCurveKex(this.KeyExchangeAlgorithm)) {
				SetRemoteKexValue(p.ReadBlock());
			} else {
				SetRemoteKexValue(new BigNumber2(1, p.ReadBlock()));
			}
			// Runs only once both public values are stored, and before GetSessionHash is signed
			// into the reply.
			EnsureExchangeHash();
			
			try {
				if (AlgorithmRegistry.IsGroupExchange(this.KeyExchangeAlgorithm)) {
					// Type 31 answers a plain init and type 33 a group exchange init, matching the
					// SSH message numbering.
					pkt_sshgex_reply = 33;
				}
				
				PacketBuffer response = SshTransportBase.CreatePacket(pkt_sshgex_reply);
				response.WriteBytesPrefixed(iC_publicKeyBytes);
				if (AlgorithmRegistry.IsEllipticCurveKex(this.KeyExchangeAlgorithm)) {
					response.WriteBytesPrefixed(ServerEcdhPublic);
				} else {
					response.WriteBytesPrefixed(GetServerKexValue().s());
				}
				
				SignHostKeyData(response, GetSessionHash(), ServerHostKeyAlgorithm);
				
				LogInfo("Sending Diffie-Hellman key exchange reply.");
				SendPacket(response, true);
				LogInfo("Diffie-Hellman key exchange complete.");

				// Key material is derived only after the reply has gone out; when
				// sendLocalKeysFirst is false, the server's new-keys message and keys follow at
				// once, otherwise this method does not send them.
				DeriveKeyMaterial();
				if (!sendLocalKeysFirst) {
					this.OnKeyExchangeComplete();
				}
			}
			catch (Exception e) {
				// Any failure in this block, including one from OnKeyExchangeComplete, is
				// rewrapped as code 1000.
				string text = "Diffie-Hellman key exchange failed: " + ArchiveException.A(e);
				throw new ArchiveException(1000, text);
			}
		}
		
		//Applies the client-to-server keys.
		protected internal override void ApplyNewKeys() {
			LogInfo("Received new key packet from client. Setting client keys.");
			SetupOutboundCipher(ClientEncryptionAlgorithm, ClientToServerIv, ClientToServerKey, ClientMacAlgorithm, ClientToServerMacKey, ClientCompression);
		}
		
		//Sends the new keys message and applies the server-to-client keys.
		protected internal override void OnKeyExchangeComplete() {
			LogInfo("Sending new key packet to client. Setting server keys.");
			// The new-keys packet (type 21) is sent before the server-to-client set is installed.
			SendPacket(SshTransportBase.CreatePacket(21), true);
			
			SetupInboundCipher(ServerEncryptionAlgorithm, ServerToClientIv, ServerToClientKey, ServerMacAlgorithm, ServerToClientMacKey, ServerCompression);
			
			// Extension info (type 7) is sent only when the client advertised support and
			// ExtInfoEnabled is set; it carries one entry, server-sig-algs, with the value of
			// GetSignatureList.
			if (this.RemoteSupportsExtInfo && this.ExtInfoEnabled) {
				if (GetLogLevel() >= 2)
					this.LogMessage(2, "Sending enabled public key signature algorithms.");
				PacketBuffer cca = SshTransportBase.CreatePacket(7);
				cca.WriteInt32(1);
				cca.WriteString("server-sig-algs");
				cca.WriteString(GetSignatureList());
				
				SendPacket(cca, true);
			}
		}
		
		//Gets a free channel ID and returns the new channel object.
		public override SshChannel CreateChannel(string type) {
			// Probing starts at LastChannelId itself and wraps modulo GetMaxChannelCount. Example
			// with 4 channels and LastChannelId 3: if 3 and 0 are in use, 1 is taken. Coming back
			// to the start means every slot is in use, which raises code 1020.
			int n = LastChannelId;
			while (SystemUtils.SyncGet(ChannelTable, "" + n) != null) {
				n = (n + 1) % GetMaxChannelCount();
				if (n == LastChannelId) throw new ArchiveException(1020, "No channels available.");
			}
			LastChannelId = n;
			string chanIdStr = "" + LastChannelId;
			// The prefix ConnectionId.channel names the channel to the owner, the same form
			// OnChannelDataAvailable builds.
			string iC_prefix = ConnectionId + "." + chanIdStr;
			LogInfo("Attempting to open \"" + type + "\" channel [" + iC_prefix + "].");
			SshChannel chan = CreateChannelObject(this, type, iC_prefix);
			// Channels opened by this side advertise GetMaxWindowSize, unlike client-opened ones
			// in HandleChannelOpen.
			chan.SetChannelInfo(LastChannelId, GetMaxWindowSize(), GetMaxPacketSize());
			chan.SetReceiveBlocking(IsForwardingEnabled());
			// Table keys are the channel number as a decimal string, the same form the probe looks
			// up.
			SystemUtils.SyncSet(ChannelTable, chanIdStr, chan);
			return chan;
		}
		
		//Handles a channel open request from the client.
		protected internal override void HandleChannelOpen(PacketBuffer p) {
			// Same probe as CreateChannel, but a full table sets openDeny instead of throwing, so
			// a failure reply can still be sent.
			int n = LastChannelId;
			bool openDeny = false;
			while (SystemUtils.SyncGet(ChannelTable, "" + n) != null) {
				n = (n + 1) % GetMaxChannelCount();
				if (n == LastChannelId) {
					openDeny = true;
					break;
				}
			}
			LastChannelId = n;
			string chanIdStr = "" + LastChannelId;
			string iC_prefix = ConnectionId + "." + chanIdStr;
			// Fields are read in channel-open order: type, the client's channel number (held in
			// status), initial window and maximum packet; the remaining bytes are type-specific
			// and go to the owner untouched.
			string chanKind = p.ReadString();
			int status = p.ReadInt32();
			long winSize = p.ReadInt32();
			int maxPacketSize = p.ReadInt32();
			byte[] iC_tag = p.GetSegment(p.GetPosition(), p.GetLength() - p.GetPosition());
			bool[] accepted = new bool[1];
			// accepted stays false unless the owner sets it, and the owner is not asked when the
			// table is full.
			if(!openDeny) OnChannelOpenRequest(iC_prefix, chanKind, iC_tag, accepted);
			if(!accepted[0]) {
				// The failure reply (type 92) echoes the client's channel number, gives reason 4
				// when no slot was free and 2 when the owner refused, and ends with an empty
				// language tag.
				p = SshTransportBase.CreatePacket(92);
				p.WriteInt32(status);
				if(openDeny) {
					p.WriteInt32(4);
					p.WriteString("No channels available.");
				} else {
					p.WriteInt32(2);
					p.WriteString("Connection denied by software.");
				}
				p.WriteString("");
			} else {
				SshChannel chan = CreateChannelObject(this, chanKind, iC_prefix);
				// Client-opened channels get a fixed local window of 1048576 bytes.
				chan.SetChannelInfo(LastChannelId, 1048576, GetMaxPacketSize());
				chan.SetRemoteInfo(status, winSize, maxPacketSize);
				chan.SetReceiveBlocking(IsForwardingEnabled());
				SystemUtils.SyncSet(ChannelTable, chanIdStr, chan);
				// The confirmation (type 91) lists the client's channel, then ours, then window
				// and packet size taken from the channel object.
				p = SshTransportBase.CreatePacket(91);
				p.WriteInt32(chan.GetRemoteChannel());
				p.WriteInt32(chan.GetLocalChannel());
				p.WriteInt32(chan.GetRemoteWindow());
				p.WriteInt32(chan.GetMaxPacket());
				// The owner is told of the channel before the confirmation is sent.
				OnChannelOpened(chan);
			}
			SendPlainPacket(p);
		}
		
		//Handles a service request.
		private void HandleServiceRequest(PacketBuffer p) {
			string service = p.ReadString();
			bool[] sup = new bool[1];
			iC_wrapper.OnEnvironment(ConnectionId, service, sup);
			// The owner decides through OnEnvironment; acceptance sends type 6 echoing the service
			// name, refusal disconnects with reason 7.
			if ((sup[0])) {
				PacketBuffer channelResponse = SshTransportBase.CreatePacket(6);
				channelResponse.WriteString(service);
				SendPlainPacket(channelResponse);
			}
			else {
				DisconnectAndClose(7, "Service \"" + service + "\" is not available.");
			}
		}
		
		//Reads and handles the client authentication packet(s).
		private void HandleUserAuth() {
			// Counts failed rounds; a none request and the request read after it share one round,
			// so they count once.
			int numAuthAttempts = 0;
			do {
				PacketBuffer p = WaitForPacketType(50);
				
				string username = null;
				// Whether user names and passwords are read as UTF-8 is the owner's choice through
				// IsUtf8Auth, for every request in this method.
				if (this.iC_wrapper.IsUtf8Auth()) {
					username = p.ReadEncodedString("UTF-8");
				} else {
				 	username = p.ReadString();
				}
				
				string iC_service = p.ReadString();
				string method = p.ReadString().ToLower(CultureInfo.InvariantCulture);
				string[] output = new string[1];
				// The owner may replace this list during any callback; the value left here is what
				// the failure reply sends.
				output[0] = GetAllowedMethods();
				
				bool[] authenticated = new bool[1];
				bool[] partialSuccess = new bool[1];
				// A none request goes to the owner with an empty credential; if refused, a failure
				// listing the methods is sent and the next request is read in its place within the
				// same round.
				if (StringHelper.sj(method, "none")) {
					doAuthenticate(username, iC_service, method, "", authenticated, partialSuccess, output, "");
					if (!authenticated[0]) {
						doAuthWithOutputText(output, false);
						p = WaitForPacketType(50);
						if (this.iC_wrapper.IsUtf8Auth()) {
							username = p.ReadEncodedString("UTF-8");
						} else {
							username = p.ReadString();
						}
						iC_service = p.ReadString();
						method = p.ReadString();
					}
				}
				// If the method is not in the comma-separated list in output[0], no branch runs,
				// authenticated stays false and only the failure reply below answers it.
				if (!StringHelper.sj(method, "none")) {
					string[] authMethodList = StringHelper.OF(output[0], ",");
					bool doAuth = false;
					bool iC_supported = StringHelper.Oc(authMethodList, method);
					if (!iC_supported) {
						// Answered only by the failure sent after the checks.
					} else {
						if (StringHelper.sj(method, "password")) {
							// The flag is read so the password after it can be reached; this
							// branch does not use its value.
							doAuth = p.ReadBool();
							string password2 = null;
							if (this.iC_wrapper.IsUtf8Auth()) {
								password2 = p.ReadEncodedString("UTF-8");
							} else {
								password2 = p.ReadString();
							}
							doAuthenticate(username, iC_service, method, password2, authenticated, partialSuccess, output, "");
						} else {
							if (StringHelper.sj(method, "publickey")) {
								bool validCredentials = true;
								// doAuth is the has-signature flag: false for a query asking
								// whether the key would be accepted, true for a signed request.
								doAuth = p.ReadBool();
								string sigAlgo = p.ReadString();
								string[] serverSigs = GetSignatureAlgorithms();
								// An empty GetSignatureAlgorithms list allows any algorithm;
								// otherwise an unlisted one marks the credentials invalid, so the
								// owner is not asked and the round fails.
								if (serverSigs.Length > 0 && !StringHelper.Oc(serverSigs, sigAlgo)) {
									LogInfo("Cannot perform public key authentication: Client used a public key signature algorithm that is not enabled (client: "
									         + sigAlgo + " server: " + StringHelper.OH(",", serverSigs) + ")");
									validCredentials = false;
								}

								byte[] credential = p.ReadBlock();
								string compCred = null;
								// X.509 algorithms label the key blob CERTIFICATE and other keys
								// SSH2 PUBLIC KEY before it reaches the owner as compCred.
								if (SshTransportBase.IsX509Algorithm(sigAlgo)) {
									compCred = StringHelper.rf(StringHelper.yt(credential, "CERTIFICATE", 4));
								}
								else {
									compCred = StringHelper.rf(StringHelper.yt(credential, "SSH2 PUBLIC KEY", 4));
								}
								
								if (validCredentials) {
									doAuthenticate(username, iC_service, method, compCred, authenticated, partialSuccess, output, sigAlgo);
								}
								if (authenticated[0] || partialSuccess[0]) {
									// A query gets type 60 (key acceptable) and the server waits
									// for the signed request; that request counts only if user,
									// algorithm and key blob all match the query, otherwise doAuth
									// is cleared and acceptance is revoked below.
									if (!doAuth) {
										PacketBuffer blankSigResponse = SshTransportBase.CreatePacket(60);
										blankSigResponse.WriteString(sigAlgo);
										blankSigResponse.WriteBytesPrefixed(credential);
										string probedUser = username;
										string probedAlgo = sigAlgo;
										p = SendAndWaitType(blankSigResponse, 50);
										if (this.iC_wrapper.IsUtf8Auth()) {
											username = p.ReadEncodedString("UTF-8");
										} else {
											username = p.ReadString();
										}
										iC_service = p.ReadString();
										method = p.ReadString().ToLower(CultureInfo.InvariantCulture);
										doAuth = p.ReadBool();
										sigAlgo = p.ReadString();
										byte[] signedKey = p.ReadBlock();
										if (username != probedUser || sigAlgo != probedAlgo
											|| !System.Linq.Enumerable.SequenceEqual(signedKey, credential)) {
											doAuth = false;
										}
									}
									if (doAuth) {
										CertStoreSettings c = null;

										if (SshTransportBase.IsX509Algorithm(sigAlgo)) {
											c = new CertStoreSettings(credential);
										}
										else {
											c = new CertStoreSettings(10, credential, "", "*");
										}

										PacketBuffer signedBuffer = new PacketBuffer();
										// The signed data is the session identifier as a prefixed
										// block followed by every byte of the request read so far;
										// taking the segment before reading the signature keeps
										// the signature itself out.
										signedBuffer.WriteBytesPrefixed(GetSessionIdentifier());

										signedBuffer.Append(p.GetSegment(0, p.GetPosition()));

										byte[] signedData = signedBuffer.ToArray();
										byte[] signature = p.ReadBlock();

										// Verification replaces whichever flag the owner set, so a
										// bad signature turns success or partial success into
										// failure.
										if (authenticated[0])
											authenticated[0] = VerifySignature(c, sigAlgo, signature, signedData);
										else if (partialSuccess[0])
											partialSuccess[0] = VerifySignature(c, sigAlgo, signature, signedData);

									} else {
										// An unsigned request never authenticates, even when the
										// owner accepted the key.
										if (authenticated[0]) {
											authenticated[0] = false;
										} else if (partialSuccess[0]) {
											partialSuccess[0] = false;
										}
									}
									// When IsPendingChannelAck is true, the outcome goes back to
									// the owner as method sigstatus with credential 1 or 0, so the
									// owner can still change the result.
									if (validCredentials && IsPendingChannelAck()) {
										method = "sigstatus";
										compCred = (authenticated[0] || partialSuccess[0]) ? "1" : "0";
										doAuthenticate(username, iC_service, method, compCred, authenticated, partialSuccess, output, sigAlgo);
									}
								}
							}
							else if (StringHelper.sj(method, "keyboard-interactive")) {
								// numOptions counts prompts already sent and numResponses answers
								// already passed on, so a later round sends only prompts added
								// since.
								int numOptions = 0;
								int numResponses = 0;
								do {
									PacketBuffer p_kbi = SshTransportBase.CreatePacket(60);
									// The info request (type 60) has an empty name, the owner
									// banner as instruction, an empty language, then the count and
									// each prompt with its echo flag.
									p_kbi.WriteEncoded("", "UTF-8");
									p_kbi.WriteEncoded(GetUserName(), "UTF-8");
									p_kbi.WriteString("");
									ItemList preferences = KeepAliveInterval();
									p_kbi.WriteInt32(preferences.Count - numOptions);

									while (numOptions < preferences.Count) {
										FileEntry5 option = (FileEntry5)preferences[numOptions];
										p_kbi.WriteEncoded(option.GetPath(), "UTF-8");
										p_kbi.WriteBool(option.IsDirectory());
										numOptions++;
									}
									p = SendAndWaitType(p_kbi, 61);
									int numPasswords = p.ReadInt32();
									int numPasswordReads = 0;
									while (numPasswordReads < numPasswords) {
										string password3 = p.ReadEncodedString("UTF-8");
										// Each answer goes to the owner as keyboard-interactive-N,
										// N counting from 1 across rounds, and the first rejection
										// stops the checks. Example: answers a and b become
										// keyboard-interactive-1 and keyboard-interactive-2.
										doAuthenticate(username, iC_service, "keyboard-interactive-"
										               + (numResponses + 1), password3, authenticated, partialSuccess, output, "");
										if (!authenticated[0])
											break;
										numPasswordReads++;
										numResponses++;
									}
									// A reply with no answers also leaves authenticated false, so
									// the method ends as a failure.
									if (!authenticated[0]) {
										break;
									}
									// After every prompt has been sent and answered, the owner
									// gets a final call with method keyboard-interactive and an
									// empty credential; the loop repeats only if the prompt list
									// grew during these callbacks.
									if (numOptions >= KeepAliveInterval().Count) {
										doAuthenticate(username, iC_service, "keyboard-interactive", "",
										               authenticated,
										               partialSuccess, output, "");
									}
								} while (numOptions < KeepAliveInterval().Count);
							}
							else if (ByteConstants.b && StringHelper.sj(method, "gssapi-with-mic") && ByteConstants.W()) {
								// Reached only when both ByteConstants checks pass and the method
								// is gssapi-with-mic.
								this.gssapi(username, iC_service, p, authenticated, partialSuccess, output);
							}
						}
					}
				}
				// Channel opens are accepted only after a successful authentication.
				acceptChannelOpen = authenticated[0];
				if ((authenticated[0])) {
					SendPlainPacket(SshTransportBase.CreatePacket(52));
					if (ClientCompression.Equals("zlib@openssh.com")) {
						EnableCompression();
					}
					break;
				}
				// The failure reply carries the method list in output[0] and the partial success
				// flag.
				doAuthWithOutputText(output, partialSuccess[0]);
				// With the default limit of 3, the third failed round sends its failure, then
				// disconnects with reason 11 and throws code 1300, which ends the handshake in
				// ResetTransportState.
				if (
					this.maxAuthenticationAttempts > 0 &&
					(++numAuthAttempts >= this.maxAuthenticationAttempts)) {
					this.DisconnectAndClose(11, "The maximum number of authentication attempts has been reached.");
					throw new ArchiveException(1300, "Could not authenticate client.");
				}
			} while (true);
		}
		
		//Exchanges authentication messages for GSSAPI authentication.
		private void gssapi(string username, string connectId, PacketBuffer initUserAuthRequest, bool[] authenticated, bool[] partialSuccess, string[] output)
		{
			// The mechanism is chosen from the request together with the mode returned by
			// GetMacList.
			string mechanism = AlgorithmRegistry.NegotiateGssMechanism(initUserAuthRequest, this.GetMacList());
			KerberosClient kerberos = new KerberosClient();
			kerberos.SetProtocol(mechanism);
			LogInfo("Starting GSSAPI authentication for user " + username + " using " + mechanism + ".");
			PacketBuffer response = SshTransportBase.CreatePacket(60);
			// The first response (type 60) names the mechanism by a BER-encoded OID, one value for
			// Kerberos and another otherwise.
			string oid = kerberos.IsKerberosProtocol() ? "1.2.840.113554.1.2.2" : "1.3.6.1.4.1.311.2.2.10";
			BerWriter writer = new BerWriter();
			writer.to(oid);
			response.WriteBytesPrefixed(writer.Ur());
			string targetName = kerberos.IsKerberosProtocol() ? GetTargetName() : "";
			bool continueNeeded = true;
			// Each pass sends the pending response and waits for a client token (type 61); the
			// server token from Authenticate is queued for the next pass, or sent at once when no
			// more passes are needed, and an empty token is not sent.
			while (continueNeeded)
			{
				initUserAuthRequest = SendAndWaitType(response, 61);
				byte[] clientToken = initUserAuthRequest.ReadBlock();
				byte[] serverToken = null;
				LogInfo("Calling AcceptSecurityContext. Client token has " + clientToken.Length + " bytes.");
				continueNeeded = kerberos.Authenticate(targetName, false, true, clientToken, out serverToken);
				if (serverToken != null && serverToken.Length > 0)
				{
					response = SshTransportBase.CreatePacket(61);
					response.WriteBytesPrefixed(serverToken);
					if (!continueNeeded)
					{
						SendPlainPacket(response);
					}
				}
			}
			initUserAuthRequest = WaitForPacketType(66);
			// The MIC covers the session identifier, byte 50, the user name, the service and the
			// method name, built here in that order.
			PacketBuffer mic = new PacketBuffer();
			mic.WriteBytesPrefixed(GetSessionIdentifier());
			mic.WriteByte(50);
			mic.WriteEncoded(username, "UTF-8");
			mic.WriteEncoded(connectId, "US-ASCII");
			mic.WriteString("gssapi-with-mic");
			LogInfo("Processing GSSAPI MIC packet.");
			kerberos.VerifySignature(mic.ToArray(), initUserAuthRequest.ReadBlock());
			// The user name from the security context replaces the one the client sent before the
			// owner is told.
			username = kerberos.GetUserName();
			LogInfo("GSSAPI authentication for user " + username + " was successful.");
			IntPtr intptr = kerberos.GetTokenHandle();
			try
			{
				// The credential is the token handle in uppercase hex, so a handle of 0x1A2B gives
				// 1A2B; the handle is closed right after the owner callback, so it is valid only
				// during that call.
				string tag = intptr.ToInt64().ToString("X");
				// ForwardAuthResult is called directly rather than through doAuthenticate, so no
				// banner is sent for this method.
				this.ForwardAuthResult(username, connectId, "gssapi-with-mic", tag, authenticated, partialSuccess, output, "");
			}
			finally
			{
				kerberos.CloseTokenHandle(intptr);
			}
		}
		
		//Returns whether the keys are established and no renegotiation is in progress.
		protected internal override bool IsKeysEstablished() {
			// Reports false while keyRenegotiating is set, even when the base reports keys ready.
			bool rekey = base.IsKeysEstablished() && !keyRenegotiating;
			return rekey;
		}
		
		//Sends an authentication failure with the allowed methods.
		private void doAuthWithOutputText(string[] param, bool partialSuccess) {
			// The failure (type 51) carries the method list, then the partial success flag.
			PacketBuffer out_text = SshTransportBase.CreatePacket(51);
			out_text.WriteString(param[0]);
			out_text.WriteBool(partialSuccess);
			SendPlainPacket(out_text);
		}
		
		//Runs the authentication attempt and sends the authentication message as a banner.
		private void doAuthenticate(string username, string connectId, string method, string credential, bool[] authenticated, bool[] partialSuccess, string[] theError, string alganame) {
			// Cleared first so that only a message the owner sets during this callback is sent.
			authMessage = "";
			ForwardAuthResult(username, connectId, method, credential, authenticated, partialSuccess, theError, alganame);

			if (authMessage.Length > 0)
			{
				// A missing final newline is added, the banner (type 53) uses the language tag
				// us-en, and authMessage is cleared again before sending.
				if (!authMessage.EndsWith("\n", StringComparison.Ordinal)) {
					authMessage += "\n";
				}
				
				PacketBuffer cceBanner = SshTransportBase.CreatePacket(53);
				cceBanner.WriteBytesPrefixed(StringHelper.wC(authMessage));
				cceBanner.WriteString("us-en");
				authMessage = "";
				SendPlainPacket(cceBanner);
			}
		}
		
		//Filters a message by type and passes it to the handlers.
		protected internal override bool ProcessMessage(PacketBuffer p) {
			// ConnectionState 4 marks finished key exchange; every earlier state goes to
			// ProcessKeyExchangeMessage.
			if (this.ConnectionState != 4)
			{
				return ProcessKeyExchangeMessage(p);
			}
			switch (SshTransportBase.GetMessageType(p))
			{
				// Only service requests (5) and global requests (80) are handled here; everything
				// else goes to the base.
				case 5:
					this.HandleServiceRequest(p);
					return true;
				case 80:
					this.HandleGlobalRequest(p);
					return true;
				default:
					return base.ProcessMessage(p);
			}
		}
		
		//Handles key exchange messages before authentication.
		private bool ProcessKeyExchangeMessage(PacketBuffer p) {
			// After the client guessed its first exchange packet wrongly, the first packet in
			// state 1 that is not type 2 is dropped, once.
			if (this.ConnectionState == 1 && kexGuessWrong && SshTransportBase.GetMessageType(p) != 2)
			{
				kexGuessWrong = false;
				LogInfo("Drop the first key exchanging packet.");
				return true;
			}
			string p2;
			// Group exchange states: request 30 (old form) or 34 in state 1 moves to 2, then init
			// 32 in state 2 moves to 3; any other order throws 13003.
			if (AlgorithmRegistry.IsGroupExchange(this.KeyExchangeAlgorithm))
			{
				switch (SshTransportBase.GetMessageType(p))
				{
					case 30:
						if (this.ConnectionState != 1)
						{
							p2 = "Received unexpected message SSH_MSG_KEX_DH_GEX_REQUEST_OLD from client.";
							throw new ArchiveException(13003, p2);
						}
						this.HandleGexRequest(p, true);
						this.ConnectionState = 2;
						break;
					case 34:
						if (this.ConnectionState != 1)
						{
							p2 = "Received unexpected message SSH_MSG_KEX_DH_GEX_REQUEST from client.";
							throw new ArchiveException(13003, p2);
						}
						this.HandleGexRequest(p, false);
						this.ConnectionState = 2;
						break;
					case 32:
						if (this.ConnectionState != 2)
						{
							p2 = "Received unexpected message SSH_MSG_KEX_DH_GEX_INIT from client.";
							throw new ArchiveException(13003, p2);
						}
						this.HandleDhKeyExchange(p);
						this.ConnectionState = 3;
						break;
					default:
						return base.ProcessMessage(p);
				}
			}
			else
			{
				// Plain Diffie-Hellman and elliptic curve exchanges use type 30 as their init,
				// valid only in state 1, and go straight to state 3.
				if (SshTransportBase.GetMessageType(p) != 30)
				{
					return base.ProcessMessage(p);
				}
				if (this.ConnectionState != 1)
				{
					p2 = "Received unexpected message SSH_MSG_KEXDH_INIT from client.";
					throw new ArchiveException(13003, p2);
				}
				LogInfo("Received Diffie-Hellman key exchange initialization request from client.");
				this.HandleDhKeyExchange(p);
				this.ConnectionState = 3;
			}
			return true;
		}
		
		//Handles global requests and sends a reply.
		protected internal void HandleGlobalRequest(PacketBuffer p) {
			// For tcpip-forward the port is passed in an array so the owner can change it, and the
			// success reply (81) returns the value left there; a refused request falls through to
			// the failure reply.
			string requestName = p.ReadString();
			bool wantReply = p.ReadBool();
			if (requestName.Equals("tcpip-forward")) {
				string connAddr = p.ReadString();
				int[] connPort = new int[] { p.ReadInt32() };
				bool[] iC_authorized = new bool[1];
				CheckGlobalRequest(connAddr, 1, connPort, iC_authorized);
				if (iC_authorized[0]) {
					if (wantReply) {
						PacketBuffer response = SshTransportBase.CreatePacket(81);
						response.WriteInt32(connPort[0]);
						SendPlainPacket(response);
					}
					return;
				}
			} else if (requestName.Equals("cancel-tcpip-forward")) {
				// Cancelling always reports success (81) once the owner has been told.
				string connAddr = p.ReadString();
				int connPort = p.ReadInt32();
				CancelTcpipForward(connAddr, connPort);
				if (wantReply) {
					SendPlainPacket(SshTransportBase.CreatePacket(81));
				}
				return;
			}
			// Unknown requests and refused forwards get a failure (82), sent only when a reply was
			// asked for.
			if (wantReply)
				SendPlainPacket(SshTransportBase.CreatePacket(82));
		}
		
		
		//Sends channel data in chunks, buffering it when the remote side cannot take it.
		protected internal override void SendChannelDataWithWindow(SshChannel chan, byte[] _bytes, int off, int _len)
		{
			// Sends chunks sized by ClampLength against GetMaxPacketSize; once remote capacity is
			// zero or data is already queued, everything from pos on is appended to the channel
			// buffer, so new data never overtakes queued data.
			int pos = 0;
			while (pos < _len)
			{
				if (chan.GetRemoteCapacity() == 0L || chan.HasBufferedData())
				{
					lock (chan)
					{
						chan.AppendReceived(_bytes, off + pos, _len - pos);
						break;
					}
				}

				// Each chunk is sent under P, the lock HandleUserAuth holds during authentication.
				lock (P)
				{
					int num = chan.ClampLength(_len - pos, GetMaxPacketSize());
					SendChannelDataWindow(chan, _bytes, off + pos, num);
					pos += num;
				}
			}
		}


		//Reports an error to the server.
		public override void OnSessionError(int lvl, string msg) {
			iC_wrapper.RemoveConnection(ConnectionId, lvl, msg);
		}
		
		//Reports that the session was closed.
		public override void OnSessionClosed(int lvl, string msg) {
			// Channel opens are refused from here on; the owner is told only when one is set.
			acceptChannelOpen = false;
			
			if(iC_wrapper != null)
				iC_wrapper.DisconnectClient(ConnectionId, lvl, msg);
		}
		
		//Reports an authentication attempt to the server.
		protected internal virtual void ForwardAuthResult(string username, string connId, string method, string credential, bool[] authentica, bool[] partialSuccess, string[] theERror, string inthechan) {
			// Virtual so a subclass can change how attempts are decided; the arrays are filled by
			// the owner and read by the caller afterwards.
			iC_wrapper.OnKeyboardPrompt(ConnectionId, username, connId, method, credential, authentica, partialSuccess, theERror, inthechan);
		}
		
		//Notifies the server that a channel was opened.
		protected internal override void OnChannelOpened(SshChannel p4) {
			iC_wrapper.OnChannelClosed(ConnectionId, p4);
		}
		
		//Notifies the server that a channel was closed.
		protected internal override void OnChannelClosed(SshChannel p4) {
			iC_wrapper.OnChannelAdded(ConnectionId, p4);
		}
		
		//Passes received channel data to the server.
		protected internal override void OnChannelDataReceived(SshChannel channel, PacketBuffer cce) {
			iC_wrapper.OnChannelData(ConnectionId, channel.GetChannelData(), cce.ReadBlock());
		}
		
		//Passes a channel request to the server.
		protected internal override void OnChannelRequest(SshChannel channel, string extraInfo, PacketBuffer cce, bool[] granted) {
			iC_wrapper.OnSubsystemData(ConnectionId, channel.GetChannelData(), extraInfo, cce.ToArray(), granted);
		}
		
		//Passes an unhandled channel request to the server.
		protected internal override void OnUnhandledChannelRequest(SshChannel channel, string extraInfo, PacketBuffer p) {
			iC_wrapper.OnSignature(ConnectionId, channel.GetChannelData(), extraInfo, p.ToArray());
		}
		
		//Passes debug output to the server.
		protected internal override void OnDebugOutput(string bannerMessage) {
			iC_wrapper.OnChannelEof(ConnectionId, bannerMessage);
		}
		
		//Passes an exit status to the server.
		public override void NotifyExitStatus(int auth_code, string auth_status, string auth_error) {
			iC_wrapper.OnChannelExtended(ConnectionId, auth_code, auth_status, auth_error);
		}
		
		//Notifies the server of the end of a channel's data.
		protected internal override void OnChannelEof(SshChannel chan) {
			iC_wrapper.OnUserAuthorize(ConnectionId, chan.GetChannelData());
		}
		
		//Asks the server whether a channel may be opened.
		protected internal override void OnChannelOpenRequest(string service, string host_GUID, byte[] service_name, bool[] authorized) {
			iC_wrapper.OnPublicKeyRequest(ConnectionId, service, host_GUID, service_name, authorized);
		}
		
		//Notifies the server that channel data is available.
		protected internal override void OnChannelDataAvailable(SshChannel chan) {
			// The channel is named as ConnectionId.localChannel, the same form used when channels
			// are opened.
			iC_wrapper.OnChannelRequest(ConnectionId, ConnectionId + "." + chan.GetLocalChannel());
		}


		//Asks the server whether a port forward may be established.
		public virtual void CheckGlobalRequest(string connAddr, int portCount, int[] connPort, bool[] allowed) {
			iC_wrapper.OnSessionRequest(ConnectionId, portCount, connAddr, connPort, allowed);
		}
		
		//Notifies the server that a port forward was cancelled.
		public virtual void CancelTcpipForward(string remoteHost, int remotePort) {
			iC_wrapper.OnWindowAdjust(ConnectionId, remoteHost, remotePort);
		}
		
		public object Clone() {
			// Always throws, with code 702.
			throw new ArchiveException(702, "Clone is not supported by SSHConnection.");
		}

    }
}
