/*
 * Runs the client side of an SSH-2 session on top of SshSession. It connects and logs off while
 * holding syncRoot, runs the key exchange and checks the server host key, then authenticates the
 * user by working through the methods the server offers. ConnectToHost calls
 * SetConnectionState(true), whose ResetCipherState sets up the session and ends with
 * AuthenticateUser. Until kexState reaches 4, incoming packets reach HandleMessage, which routes
 * them to HandleKexMessage. Named settings arrive through ApplyConfiguration, OnTimerTick retries
 * lost connections through ScheduleReconnect, and events go to the optional connectionEvents and
 * userEvents listeners.
 */
namespace ConnectionProperties
{
	using System;

	internal class SecureShellClient : SshSession
	{
		#region Dll Imports

		/// <summary>
		/// Win32 imports used by AuthenticateUser and AuthenticateWithPageant. They find the agent
		/// window and exchange requests with it through a named shared-memory mapping.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("Kernel32")]
		private static extern IntPtr CreateFileMapping(IntPtr hFile, uint lpAttributes, uint flProtect, uint dwMaximumSizeHigh, uint dwMaximumSizeLow, string lpName);

		[System.Runtime.InteropServices.DllImport("Kernel32")]
		private static extern IntPtr MapViewOfFile(IntPtr hFileMappingObject, uint dwDesiredAccess, uint dwFileOffsetLow, uint dwFileOffsetHigh, uint dwNumberOfBytesToMap);

		[System.Runtime.InteropServices.DllImport("Kernel32")]
		private static extern int UnmapViewOfFile(IntPtr pvBaseAddress);

		[System.Runtime.InteropServices.DllImport("Kernel32")]
		private static extern int CloseHandle(IntPtr hObject);

		[System.Runtime.InteropServices.DllImport("user32")]
		private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

		/// <summary>
		/// Bound under another name, so calls to SendMessage in this class keep meaning the SSH
		/// packet send.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("user32", EntryPoint = "SendMessage")]
		private static extern IntPtr SendWindowMessage(IntPtr hWnd, int Msg, IntPtr wParam, ref CopyDataStruct lParam);

		#endregion


		/// <summary>
		/// Comma-separated fingerprints set through SSHAcceptServerHostKeyFingerPrint.
		/// HandleDhReply accepts the host key if any entry matches its fingerprint under the
		/// configured hash, or under SHA256, SHA1 or MD5.
		/// </summary>
		private string acceptedFingerprints = "";

		/// <summary>
		/// Key text set through SSHAcceptServerCAKey. ParseCertificate decodes its middle token,
		/// and a valid signed host key whose CA key bytes equal the result is accepted.
		/// </summary>
		private string serverCaKey = "";
		/// <summary>
		/// Client certificate text for SignedSSHCert. When it is non-empty and no store signer is
		/// in use, public key auth sends the decoded blob and its algorithm instead of calling
		/// SelectSignatureAlgorithm.
		/// </summary>
		private string signedCertificate = "";
		private bool acceptAnyServerCert = false;
		private string userName = "";
		private string password = "";
		/// <summary>
		/// Read back through GetEncryptionAlgorithmList. AuthenticateUser treats 6 as custom
		/// authentication and 5 as enabling gssapi-with-mic.
		/// </summary>
		private int gssApiAuthMode = 2;
		/// <summary>
		/// When true, the opening userauth request names the method "none", which brings back the
		/// server's method list.
		/// </summary>
		private bool useNone = true;
		/// <summary>
		/// When true, each method marks its slot in AuthenticateUser's attempted array after one
		/// try, so the loop won't pick it again.
		/// </summary>
		private bool doNotRepeatAuthMethods = true;
		private string kerberosRealm = null;
		private bool kerberosDelegation = true;
		private int gssApiMechanisms = 0;
		/// <summary>
		/// Host key accepted at the first exchange of a connection; every later exchange must
		/// present the same public key. ResetCipherState and ResetState set it back to null.
		/// </summary>
		private CertificateEntry serverHostKey = null;
		private string passwordPrompt = "";
		/// <summary>
		/// 0 turns reconnection off, and any positive value lets OnTimerTick retry. The value 2
		/// also sets reconnectEnabled at the end of ConnectToHost, even when connecting threw.
		/// </summary>
		private int autoReconnect = 0;
		/// <summary>
		/// Retry limit, read through GetSignatureAlgorithmList. Zero or less means unlimited and is
		/// reported as -1 remaining attempts.
		/// </summary>
		private int maxRetryCount = 0;
		/// <summary>
		/// Seconds between reconnect attempts; ScheduleReconnect multiplies this by 1000.
		/// </summary>
		private int retryInterval = 5;
		private string fingerprintHashAlgorithm = "SHA256";
		/// <summary>
		/// Non-null only while NotifyHostKeyVerify runs, so the SSHFingerPrint* queries can answer
		/// from inside the verification handler.
		/// </summary>
		private CertificateEntry pendingHostKey = null;
		/// <summary>
		/// Earliest time, on the ArrayUtil.CurrentTimeMillis scale, at which ScheduleReconnect may
		/// try again.
		/// </summary>
		private long nextRetryTime = 0;
		private int retryCount = 0;
		/// <summary>
		/// When set, a failure reply to a signed public key request is treated as success if its
		/// last byte is 0.
		/// </summary>
		private bool allowRejectedSignature = false;
		/// <summary>
		/// Set once a connect handshake returns, and cleared on logoff, on cancel, on error code
		/// 301 or when the retry limit is reached. OnTimerTick reconnects only while it is true.
		/// </summary>
		private bool reconnectEnabled = false;
		/// <summary>
		/// Stops ScheduleReconnect from being re-entered while an attempt is running.
		/// </summary>
		private bool reconnecting = false;
		/// <summary>
		/// 0 off. 1 uses the agent only when no local key is loaded and moves on if it fails. 2
		/// always uses the agent and rethrows its errors. ApplyConfiguration refuses a non-zero
		/// value off Windows.
		/// </summary>
		private int pageantAuthMode = 0;
		private bool fallbackKeyboardAuth = false;
		private bool waitForChannelClose = true;
		private bool waitForServerDisconnect = false;
		/// <summary>
		/// True only during the logoff sequence in SetConnectionState(false); its finally block
		/// resets it.
		/// </summary>
		protected internal bool isLoggingOff = false;
		private bool tryAllAuthMethods = false;
		private bool fallbackPasswordAuth = false;

		/// <summary>
		/// Tokens for GSS key exchange: the server token is stored by HandleKexMessage, and
		/// InitGssKeyExchange writes the client token that goes out next.
		/// </summary>
		private byte[] gssClientToken = null;
		private byte[] gssServerToken = null;
		private GssapiContext gssContext = new GssapiContext();
		private SshUserEvents userEvents = null;
		private SshConnectionEvents connectionEvents = null;
		private static byte[] reservedMarker = { 42 };

		/// <summary>
		/// When set, HandleDhReply takes an exact public key comparison with this key as its
		/// starting decision in place of acceptAnyServerCert.
		/// </summary>
		private CertificateEntry knownHostKey = null; // SSHHost keys.

		/// <summary>
		/// The owner may implement either listener interface, both, or neither. Each one is picked
		/// up by type, so events can flow before AttachListeners is ever called.
		/// </summary>
		public SecureShellClient(object owner, object context) : base(owner, null, context)
		{
			if (owner is SshConnectionEvents)
			{
				this.connectionEvents = (SshConnectionEvents)owner;
			}
			if (owner is SshUserEvents)
			{
				this.userEvents = (SshUserEvents)owner;
			}
			this.ResetState();
		}

		/// <summary>
		/// Restores the configurable fields to their defaults, sets the local version string and
		/// sets the preferred DH size to 2048 bits. pageantAuthMode, the fallback flags, the wait
		/// flags, tryAllAuthMethods and fingerprintHashAlgorithm keep their values across this
		/// reset.
		/// </summary>
		private void ResetState()
		{
			this.knownHostKey = null;
			this.acceptAnyServerCert = false;
			this.acceptedFingerprints = "";
			this.serverCaKey = "";
			this.signedCertificate = "";
			this.userName = "";
			this.password = "";
			this.serverHostKey = null;
			this.passwordPrompt = "";
			this.gssApiAuthMode = 2;
			this.useNone = true;
			this.doNotRepeatAuthMethods = true;
			this.kerberosRealm = null;
			this.kerberosDelegation = true;
			this.allowRejectedSignature = false;
			this.gssApiMechanisms = 0;
			this.autoReconnect = 0;
			this.maxRetryCount = 0;
			this.retryInterval = 5;
			this.nextRetryTime = 0;
			this.retryCount = 0;
			this.reconnectEnabled = false;
			this.reconnecting = false;
			this.SetLocalVersion("SSH-2.0-IPWorks SSH Client 2022");
			this.dhPreferredBits = 2048;
		}

		/// <summary>
		/// Replaces only the listener kinds the object implements. A listener that implements one
		/// interface leaves the other field as it was before handing off to the base class.
		/// </summary>
		public override void AttachListeners(Object listener)
		{
			if (listener is SshConnectionEvents)
			{
				this.connectionEvents = (SshConnectionEvents)listener;
			}
			if (listener is SshUserEvents)
			{
				this.userEvents = (SshUserEvents)listener;
			}
			base.AttachListeners(listener);
		}

		/// <summary>
		/// After this, every Fire call in this class is skipped by its null check.
		/// </summary>
		public override void DetachListeners()
		{
			this.connectionEvents = null;
			this.userEvents = null;
			base.DetachListeners();
		}


		/// <summary>
		/// channelsAllowed becomes true at the end of AuthenticateUser and false in OnClosed.
		/// </summary>
		public bool IsAuthenticated()
		{
			return this.channelsAllowed;
		}

		public int GetAutoReconnect()
		{
			return this.autoReconnect;
		}

		/// <summary>
		/// Returns maxRetryCount, the limit that ReconnectOnce and ScheduleReconnect compare
		/// retryCount against.
		/// </summary>
		public int GetSignatureAlgorithmList()
		{
			return this.maxRetryCount;
		}

		public int GetRetryInterval()
		{
			return this.retryInterval;
		}

		/// <summary>
		/// Returns acceptAnyServerCert; ApplyConfiguration answers the AcceptAnyServerCert query
		/// with it.
		/// </summary>
		public bool GetMacAlgorithmList()
		{
			return this.acceptAnyServerCert;
		}

		/// <summary>
		/// Returns userName, which the GSS-API login joins with the realm.
		/// </summary>
		public string GetCompressionAlgorithms()
		{
			return this.userName;
		}

		/// <summary>
		/// Returns password. The GSS-API paths log in with it only when it is non-empty.
		/// </summary>
		public string GetCompressionAlgorithmList()
		{
			return this.password;
		}

		/// <summary>
		/// Returns gssApiAuthMode, which AuthenticateUser compares with 5 and 6.
		/// </summary>
		public int GetEncryptionAlgorithmList()
		{
			return this.gssApiAuthMode;
		}

		public int GetGssApiMechanisms()
		{
			return this.gssApiMechanisms;
		}

		public string GetServerCaKey()
		{
			return this.serverCaKey;
		}

		/// <summary>
		/// Writes autoReconnect, the same field the AutoReconnect setting writes.
		/// </summary>
		public void SetStrictKexMode(int value)
		{
			this.autoReconnect = value;
		}

		public void SetAcceptAnyServerCert(bool value)
		{
			this.acceptAnyServerCert = value;
		}

		public void SetUserName(string value)
		{
			this.userName = value;
		}

		public void SetPassword(string value)
		{
			this.password = value;
		}

		/// <summary>
		/// Mode 5 selects gssapi-with-mic, which AuthenticateUser only tries on Windows, so setting
		/// it elsewhere fails at once with code 702.
		/// </summary>
		public void SetGssApiAuthMode(int value)
		{
			if ((!EmptyBytes.IsWindows()) && value == 5)
			{
				throw new EdiException(702, "GSSAPIWithMic mode is not supported on this operating system.");
			}
			this.gssApiAuthMode = value;
		}

		public void SetGssApiMechanisms(int value)
		{
			this.gssApiMechanisms = value;
		}

		public void SetServerCaKey(string value)
		{
			this.serverCaKey = value;
			string[] algorithms = this.GetPublicKeyAlgorithms();
			NodeList list = new NodeList();
			if (!StringUtil.IsNullOrEmpty(value))
			{
				list.Add("ssh-rsa-cert-v01@openssh.com");
			}
			// Existing copies of the cert algorithm are skipped, matched without regard to case,
			// so it never appears twice.
			for (int i = 0; i < algorithms.Length; i++)
			{
				if (!StringUtil.EqualsIgnoreCase(algorithms[i], "ssh-rsa-cert-v01@openssh.com"))
				{
					list.Add(algorithms[i]);
				}
			}
			algorithms = new string[list.Count];
			for (int i = 0; i < list.Count; i++)
			{
				algorithms[i] = (string)list[i];
			}
			this.SetPublicKeyAlgorithms(algorithms);
		}

		public void SetSshFingerprintHashAlgorithm(string value)
		{
			this.fingerprintHashAlgorithm = value;
		}

		/// <summary>
		/// Returns fingerprintHashAlgorithm. HandleDhReply hashes the host key with it for the
		/// fingerprint handed to NotifyHostKeyVerify.
		/// </summary>
		public string IsLogSftpFileDataEnabled()
		{
			return this.fingerprintHashAlgorithm;
		}
		/// <summary>
		/// Clears the base session first, then this class's settings.
		/// </summary>
		public override void ResetConnection()
		{
			base.ResetConnection();
			this.ResetState();
		}

		protected internal virtual void OnReconnected()
		{

		}

		protected internal virtual void OnReconnectFailed(int code, string message, int attempt, int remaining)
		{

		}

		/// <summary>
		/// Makes one reconnect attempt while holding syncRoot, and returns at once if already
		/// connected. Listeners first get the attempt number and remaining count and may cancel,
		/// which switches reconnection off. On failure, a status message and OnReconnectFailed are
		/// raised and the error is rethrown wrapped, so ScheduleReconnect can count it.
		/// </summary>
		protected internal virtual void ReconnectOnce()
		{
			if (this.IsConnected())
			{
				return;
			}
			bool[] cancel = new bool[1];

			// With maxRetryCount 3 and retryCount 0 this reports attempt 1 with 2 remaining; a
			// limit of 0 reports -1.
			this.OnReconnectStatus(this.GetPeerName(), this.GetReadyByteCount(), this.retryCount + 1, (this.GetSignatureAlgorithmList() <= 0) ? -1 : (this.GetSignatureAlgorithmList() - this.retryCount - 1), this.GetSignatureAlgorithmList(), this.GetRetryInterval(), 0, 0, cancel);
			if (cancel[0])
			{
				this.reconnectEnabled = false;
				return;
			}
			bool lockTaken = false;
			try
			{
				System.Threading.Monitor.Enter(this.syncRoot, ref lockTaken);
				try
				{
					this.SetConnectionState(true);
					if (this.IsConnected())
					{
						this.retryCount = 0;
						this.OnReconnected();
					}
				}
				catch (System.Exception ex)
				{
					if (!(this.IsConnected()))
					{
						this.OnStatusMessage(EdiException.GetErrorCode(ex), EdiException.GetErrorMessage(ex));
						this.OnReconnectFailed(EdiException.GetErrorCode(ex), EdiException.GetErrorMessage(ex), this.retryCount + 1, (this.GetSignatureAlgorithmList() <= 0) ? -1 : (this.GetSignatureAlgorithmList() - this.retryCount - 1));
					}
					// Rethrown whether or not the connection came up after the error.
					throw new EdiException(ex);
				}
			}
			finally
			{
				if (lockTaken)
				{
					System.Threading.Monitor.Exit(this.syncRoot);
				}
			}
		}

		/// <summary>
		/// Called from OnTimerTick while syncRoot is held. It returns at once if an attempt is
		/// running, the retry limit has been reached, or nextRetryTime is still in the future.
		/// </summary>
		protected internal virtual void ScheduleReconnect()
		{
			if (this.reconnecting)
			{
				return;
			}
			// A positive limit stops attempts once retryCount reaches it; a limit of zero or less
			// never stops them.
			if (!(this.GetSignatureAlgorithmList() > 0 && this.retryCount >= this.GetSignatureAlgorithmList()))
			{
				if (ArrayUtil.CurrentTimeMillis() < this.nextRetryTime)
				{
					return;
				}

				try
				{
					this.reconnecting = true;
					this.ReconnectOnce();
					this.retryCount = 0;
				}
				catch (System.Exception error)
				{
					// Each failure raises retryCount. Error code 301 instead switches reconnection
					// off and clears the count.
					this.retryCount++;
					if (error is EdiException)
					{
						if (((EdiException)error).GetCode() == 301)
						{
							this.reconnectEnabled = false;
							this.retryCount = 0;
						}
					}
				}
				finally
				{
					// Example: with limit 3, a third failure makes retryCount 3, so reconnection
					// is switched off and status 1037 is raised if still disconnected.
					if (this.reconnectEnabled && this.GetSignatureAlgorithmList() > 0 && this.retryCount >= this.GetSignatureAlgorithmList())
					{
						this.reconnectEnabled = false;
						if (!(this.IsConnected()))
						{
							this.OnStatusMessage(1037, "Reconnection attempts stopped. MaxRetryCount reached.");
						}
					}
					// The next slot is set after every attempt, success or failure; with
					// retryInterval 5 it is now plus 5000 ms.
					this.nextRetryTime = ArrayUtil.CurrentTimeMillis() + (long)(this.retryInterval * 1000);
					this.reconnecting = false;
				}
			}
		}

		/// <summary>
		/// Runs the base tick first and keeps any error it throws. When reconnection is active, the
		/// error becomes a status message, the socket is reset and ScheduleReconnect runs under
		/// syncRoot. Otherwise the error is rethrown wrapped.
		/// </summary>
		internal override void OnTimerTick(int ticks)
		{
			System.Exception pending = null;
			try
			{
				base.OnTimerTick(ticks);
			}
			catch (System.Exception error)
			{
				pending = error;
			}
			if ((!(this.reconnecting)) && this.reconnectEnabled && this.GetAutoReconnect() > 0)
			{
				if (pending != null)
				{
					this.OnStatusMessage(EdiException.GetErrorCode(pending), EdiException.GetErrorMessage(pending));
					this.ResetSocket();
				}
				bool lockTaken = false;
				try
				{
					System.Threading.Monitor.Enter(this.syncRoot, ref lockTaken);
					this.ScheduleReconnect();
				}
				finally
				{
					if (lockTaken)
					{
						System.Threading.Monitor.Exit(this.syncRoot);
					}
				}
			}
			else
			{
				if (pending != null)
				{
					throw new EdiException(pending);
				}
			}
		}

		/// <summary>
		/// Handles one named setting. A query returns the current value as text (booleans turn into
		/// "True" or "False"). A set stores the value and returns an empty string. Query-only names
		/// such as ServerSSHVersion and SSHFingerPrint*, and the set-only UpdateTerminalSize, match
		/// no branch when used the other way and go to the base class, as do unknown names.
		/// </summary>
		protected internal override string ApplyConfiguration(ChannelRequest setting)
		{
			if (setting.NameIs("UseNone"))
			{
				if (setting.IsQuery())
				{
					return this.useNone + "";
				}
				this.useNone = setting.GetBoolean();
			}
			else if (setting.NameIs("AcceptAnyServerCert") || setting.NameIs("SSHAcceptAnyServerHostKey"))
			{
				if (setting.IsQuery())
				{
					return this.GetMacAlgorithmList() + "";
				}
				this.SetAcceptAnyServerCert(setting.GetBoolean());
			}
			else if (setting.NameIs("SSHAcceptServerHostKeyFingerPrint"))
			{
				if (setting.IsQuery())
				{
					return this.acceptedFingerprints;
				}
				this.acceptedFingerprints = setting.GetValue();
			}
			else if (setting.NameIs("SSHAcceptServerCAKey"))
			{
				if (setting.IsQuery())
				{
					return this.GetServerCaKey();
				}
				// Going through SetServerCaKey also reorders the public key algorithm list.
				this.SetServerCaKey(setting.GetValue());
			}
			else if (setting.NameIs("DoNotRepeatAuthMethods"))
			{
				if (setting.IsQuery())
				{
					return this.doNotRepeatAuthMethods + "";
				}
				this.doNotRepeatAuthMethods = setting.GetBoolean();
			}
			else if (setting.NameIs("ClientSSHVersion") || setting.NameIs("ClientSSHVersionString"))
			{
				if (setting.IsQuery())
				{
					return this.GetLocalVersion();
				}
				this.SetLocalVersion(setting.GetValue());
			}
			else if ((setting.NameIs("ServerSSHVersion") || setting.NameIs("ServerSSHVersionString")) && setting.IsQuery())
			{
				// Answers with hashRemoteVersion, the version string the server sent.
				return this.GetDisplayName();
			}
			else if (setting.NameIs("KerberosRealm"))
			{
				if (setting.IsQuery())
				{
					return this.kerberosRealm;
				}
				// A null realm makes the GSS paths look up the default realm.
				this.kerberosRealm = setting.GetValueOrNull();
			}
			else if (setting.NameIs("KerberosDelegation"))
			{
				if (setting.IsQuery())
				{
					return this.kerberosDelegation + "";
				}
				this.kerberosDelegation = setting.GetBoolean();
			}
			else if (setting.NameIs("GSSAPIMechanisms"))
			{
				if (setting.IsQuery())
				{
					return this.GetGssApiMechanisms() + "";
				}
				this.SetGssApiMechanisms(setting.GetInt32());
			}
			else if (setting.NameIs("KerberosCacheCredentials"))
			{
				// The Kerberos cache settings act on static GssapiContext state shared by every
				// instance, and are refused off Windows with code 702.
				if (!EmptyBytes.IsWindows())
				{
					throw new EdiException(702, "KerberosCacheCredentials is not supported on this operating system.");
				}
				if (setting.IsQuery())
				{
					return GssapiContext.GetCacheCredentials() + "";
				}
				GssapiContext.SetCacheCredentials(setting.GetBoolean());
			}
			else if (setting.NameIs("KerberosCacheExpiration"))
			{
				if (!EmptyBytes.IsWindows())
				{
					throw new EdiException(702, "KerberosCacheExpiration is not supported on this operating system.");
				}
				if (setting.IsQuery())
				{
					return GssapiContext.GetCacheExpiration() + "";
				}
				GssapiContext.SetCacheExpiration(setting.GetInt32());
			}
			else if (setting.NameIs("KerberosReleaseCachedCredentials"))
			{
				if (!EmptyBytes.IsWindows())
				{
					throw new EdiException(702, "KerberosReleaseCachedCredentials is not supported on this operating system.");
				}
				// An action rather than a value: it releases the cached credentials whether or not
				// this is a query, and returns an empty string.
				GssapiContext.ReleaseCachedCredentials();
			}
			else if (setting.NameIs("PreferredDHGroupBits"))
			{
				if (setting.IsQuery())
				{
					return this.dhPreferredBits + "";
				}
				// GetKeepAliveCountMax sends the stored value as the preferred group size.
				this.dhPreferredBits = AlgorithmNames.NormalizePreferredDhBits(setting.GetInt32());
			}
			else if (setting.NameIs("MaxDHGroupBits"))
			{
				if (setting.IsQuery())
				{
					return this.dhMaxBits + "";
				}
				this.dhMaxBits = AlgorithmNames.NormalizeMaxDhBits(setting.GetInt32());
			}
			else if (setting.NameIs("AllowRejectedSignature"))
			{
				if (setting.IsQuery())
				{
					return this.allowRejectedSignature + "";
				}
				this.allowRejectedSignature = setting.GetBoolean();
			}
			else if (setting.NameIs("UpdateTerminalSize") && (!setting.IsQuery()))
			{
				// Expects four comma-separated parts: a channel, a width, a height and an
				// in-pixels flag compared with "true" without regard to case, e.g.
				// "3,80,24,false". Any other number of parts is ignored.
				string[] parts = StringUtil.Split(setting.GetValue(), ",");
				if (parts.Length == 4)
				{
					this.ResizeTerminal(this.GetChannel(parts[0]), (int)StringUtil.ParseLong(parts[1]), (int)StringUtil.ParseLong(parts[2]), ((EmptyBytes)this).CompareIgnoreCase(parts[3], "true") == 0);
				}
			}
			else if (setting.NameIs("SignedSSHCert"))
			{
				if (setting.IsQuery())
				{
					// A null certificate is answered as an empty string.
					return this.signedCertificate == null ? "" : this.signedCertificate;
				}
				this.signedCertificate = setting.GetValue();
			}
			else if (setting.NameIs("SSHPubKeyAuthSigAlgorithms"))
			{
				if (setting.IsQuery())
				{
					// Queries read the base class list, not this class's
					// GetSignatureAlgorithmList, which returns maxRetryCount.
					return base.GetSignatureAlgorithmList();
				}
				this.SetSignatureAlgorithms(setting.GetValue());
			}
			else if (setting.NameIs("PasswordPrompt"))
			{
				if (setting.IsQuery())
				{
					return this.passwordPrompt;
				}
				this.passwordPrompt = setting.GetValue();
			}
			else if (setting.NameIs("AutoReconnect"))
			{
				if (setting.IsQuery())
				{
					return this.autoReconnect + "";
				}
				this.autoReconnect = setting.GetInt32();
			}
			else if (setting.NameIs("MaxRetryCount"))
			{
				if (setting.IsQuery())
				{
					return this.maxRetryCount + "";
				}
				this.maxRetryCount = setting.GetInt32();
			}
			else if (setting.NameIs("RetryInterval"))
			{
				if (setting.IsQuery())
				{
					return (this.retryInterval) + "";
				}
				this.retryInterval = setting.GetInt32();
			}
			else if (setting.NameIs("SSHFingerprintHashAlgorithm"))
			{
				if (setting.IsQuery())
				{
					return this.IsLogSftpFileDataEnabled();
				}
				this.SetSshFingerprintHashAlgorithm(setting.GetValue());
			}
			else if (setting.NameIs("EnablePageantAuth"))
			{
				if (setting.IsQuery())
				{
					return this.pageantAuthMode + "";
				}
				// Only a non-zero value is refused off Windows, so 0 can always be set.
				if (!EmptyBytes.IsWindows() && setting.GetInt32() != 0)
				{
					throw new EdiException(702, "EnablePageantAuth is not supported on this operating system.");
				}
				this.pageantAuthMode = setting.GetInt32();
			}
			else if (setting.NameIs("FallbackKeyboardAuth"))
			{
				if (setting.IsQuery())
				{
					return this.fallbackKeyboardAuth + "";
				}
				this.fallbackKeyboardAuth = setting.GetBoolean();
			}
			else if (setting.NameIs("FallbackPasswordAuth"))
			{
				if (setting.IsQuery())
				{
					return this.fallbackPasswordAuth + "";
				}
				this.fallbackPasswordAuth = setting.GetBoolean();
			}
			else if (setting.NameIs("WaitForServerDisconnect"))
			{
				if (setting.IsQuery())
				{
					return this.waitForServerDisconnect + "";
				}
				this.waitForServerDisconnect = setting.GetBoolean();
			}
			else if (setting.NameIs("WaitForChannelClose"))
			{
				if (setting.IsQuery())
				{
					return this.waitForChannelClose + "";
				}
				this.waitForChannelClose = setting.GetBoolean();
			}
			else if (setting.NameIs("TryAllAvailableAuthMethods"))
			{
				if (setting.IsQuery())
				{
					return this.tryAllAuthMethods + "";
				}
				this.tryAllAuthMethods = setting.GetBoolean();
			}
			else if (setting.NameIs("SSHFingerPrintMD5") && setting.IsQuery())
			{
				// Answers only while a host key is being verified; at other times the query
				// returns an empty string.
				if ((!(this.pendingHostKey == null)))
				{
					return this.pendingHostKey.GetFingerprint("MD5");
				}
			}
			else if (setting.NameIs("SSHFingerPrintSHA1") && setting.IsQuery())
			{
				if ((!(this.pendingHostKey == null)))
				{
					return this.pendingHostKey.GetFingerprint("SHA1");
				}
			}
			else if (setting.NameIs("SSHFingerPrintSHA256") && setting.IsQuery())
			{
				if ((!(this.pendingHostKey == null)))
				{
					return this.pendingHostKey.GetFingerprint("SHA256");
				}
			}
			else if (setting.NameIs("SendExtInfoC"))
			{
				if (setting.IsQuery())
				{
					return this.sendExtInfo + "";
				}
				this.sendExtInfo = setting.GetBoolean();
			}
			else
			{
				return base.ApplyConfiguration(setting);
			}
			return "";
		}

		/// <summary>
		/// Stores the host and, through SetChannelBufferSize, the port, then connects while holding
		/// syncRoot. The finally block runs even when connecting threw: autoReconnect 2 sets
		/// reconnectEnabled, blocking ends and OnAfterConnect runs before the error propagates.
		/// </summary>
		public virtual void ConnectToHost(string host, int port)
		{
			bool lockTaken = false;
			try
			{
				System.Threading.Monitor.Enter(this.syncRoot, ref lockTaken);
				try
				{
					this.SetHostName(host);

					this.SetChannelBufferSize(port);

					this.SetConnectionState(true);
				}
				finally
				{
					if (this.GetAutoReconnect() == 2)
					{
						this.reconnectEnabled = true;
					}
					this.EndBlocking();
					this.OnAfterConnect();
				}
			}
			finally
			{
				if (lockTaken)
				{
					System.Threading.Monitor.Exit(this.syncRoot);
				}
			}
		}

		/// <summary>
		/// With connect true, it refuses with code 104 if already connected, then runs the whole
		/// handshake through ResetCipherState. With false, it logs off in order if connected and
		/// does nothing otherwise. Both paths lock syncRoot, which the same thread can re-enter
		/// from ConnectToHost or ReconnectOnce.
		/// </summary>
		public override void SetConnectionState(bool connect)
		{
			string message;

			lock (this.syncRoot)
			{
				if (connect)
				{
					if (this.IsConnected())
					{
						message = "Already connected. If you want to reconnect, close the current connection first.";
						throw new EdiException(104, message);
					}
					try
					{
						this.ResetCipherState();
						// Reached only after ResetCipherState returns, that is after
						// authentication succeeded.
						this.reconnectEnabled = true;
					}
					catch (System.Exception error)
					{
						// On any failure the base session is closed before the error is sorted
						// out.
						base.SetConnectionState(false);
						if (error is EdiException)
						{
							// Code 1200 restarts the connect by recursion, and every further 1200
							// recurses again.
							if (((EdiException)error).GetCode() == 1200 && connect)
							{
								this.SetConnectionState(true);	// reconnect
								return;
							}
							throw new EdiException(error);
						}
						// Errors that are not EdiException are wrapped with code 1036 and a
						// prefixed message.
						message = "SSH connection failed: " + EdiException.GetErrorMessage(error);
						throw new EdiException(error, 1036, message);
					}
				}
				else
				{
					if (this.IsConnected())
					{
						this.OnBeforeLogoff();
						this.reconnectEnabled = false;
						this.isLoggingOff = true;
						try
						{
							// Sends a close for every open channel, ignoring failures on single
							// channels, before the disconnect goes out.
							System.Collections.Hashtable channels = this.GetChannels();

							System.Collections.IEnumerator keys = CollectionUtil.GetKeyEnumerator(channels);
							while (keys.MoveNext())
							{
								string channelId = (string)keys.Current;
								try
								{
									((DataChannel2)CollectionUtil.Get(channels, channelId)).SendClose();
								}
								catch (System.Exception)
								{
									// ignore whatever exception it was
								}
							}

							// Disconnect reason 11 with the text "logoff".
							this.SendDisconnect(11, "logoff");

							// Blocking starts only when the socket is in blocking mode and a wait
							// flag is set; the inner finally block ends it under the same
							// condition.
							bool waiting = (((FtpSocketBase)this).IsBlocking && (this.waitForChannelClose || this.waitForServerDisconnect));
							try
							{
								if (waiting)
								{
									((FtpSocketBase)this).BeginBlocking();
								}

								if (this.waitForChannelClose)
								{
									// Pumps events until the channel table is empty or the
									// connection drops.
									while (!(this.IsConnected() == false || channels.Count == 0))
									{
										this.DoEvents();
									}
								}
							}
							finally
							{
								// The channel table is emptied on every path. With
								// waitForServerDisconnect, the method waits for the server to
								// close the connection; otherwise it closes its own side at once.
								channels.Clear();

								if (this.waitForServerDisconnect)
								{
									while (this.IsConnected())
									{
										this.DoEvents();
									}
								}
								else
								{
									base.SetConnectionState(false);
								}

								if (waiting)
								{
									this.EndBlocking();
								}
							}
						}
						finally
						{
							this.isLoggingOff = false;
						}
					}
				}
			}
		}

		private void OnBeforeLogoff()
		{

		}

		/// <summary>
		/// Full connect sequence: reset the socket, drop the accepted host key so it is checked
		/// afresh, apply the default options, enable keep-alive, initialise the session, run the
		/// base steps, then authenticate for "ssh-connection". Failures propagate to
		/// SetConnectionState, which closes the session.
		/// </summary>
		protected internal override void ResetCipherState()
		{
			this.ResetSocket();

			this.serverHostKey = null;
			this.ApplyOptions(EmptyBytes.DefaultOptions);

			this.EnableKeepAlive(true);

			base.InitializeSession(true, true);
			base.ResetCipherState();
			this.AuthenticateUser("ssh-connection");

			this.EndBlocking();
		}

		private void OnAfterConnect()
		{
		}

		public virtual void Logoff()
		{
			// Status level 1 is raised before SetConnectionState(false) does the work.
			this.NotifyStatus(1, "Starting SSH client logoff", "Info");
			this.SetConnectionState(false);
		}

		/// <summary>
		/// Port 22 is the default once the session starts.
		/// </summary>
		protected internal override void OnSessionStart()
		{
			this.SetDefaultPort(22);
		}

		protected internal override string PickCommonAlgorithm(string[] client, string[] server)
		{
			return SshSession.FindFirstMatch(client, server);
		}

		/// <summary>
		/// The big-number overloads serve classic and group DH: the local value is kept for
		/// sending, and the server's value for the shared secret.
		/// </summary>
		public override void SendKexValue(BigNumber value)
		{
			this.localPublicValue = value;
		}

		public override void ReceiveKexValue(BigNumber value)
		{
			this.remotePublicValue = value;
		}

		/// <summary>
		/// In the byte overloads, the client's own point goes into ecdhServerValue and the server's
		/// point into ecdhClientValue; ProcessKexInit and PrepareExchange read them under those
		/// names.
		/// </summary>
		public override void SendKexValue(byte[] value)
		{
			this.ecdhServerValue = value;
		}

		public override void ReceiveKexValue(byte[] value)
		{
			this.ecdhClientValue = value;
		}

		/// <summary>
		/// Computes sharedSecret for the negotiated method. ECDH and GSS-ECDH combine the local key
		/// pair with the server's point on the same curve. Other methods run classic DH from the
		/// server value, private value, prime and generator. Failures are reported as status 1038
		/// or 1034, not thrown.
		/// </summary>
		public override void PrepareExchange()
		{
			if (AlgorithmNames.IsEcdh(this.keyExchangeAlgorithm) || AlgorithmNames.IsGssEcdh(this.keyExchangeAlgorithm))
			{
				byte[] secret = null;
				try
				{
					secret = RsaCipher.ComputeEcdhSecret(this.ecdhKeyPair, new EcKeyPair(this.ecdhKeyPair.Curve, this.ecdhClientValue));
				}
				catch (System.Exception error)
				{
					this.OnStatusMessage(1038, EdiException.GetErrorMessage(error));
				}
				this.sharedSecret = new BigNumber(1, secret);
				return;
			}
			try
			{
				this.sharedSecret = RsaCipher.ComputeDhSecret(this.remotePublicValue, this.dhPrivateValue, this.dhPrime, this.dhGenerator);
			}
			catch (System.Exception error)
			{
				this.OnStatusMessage(1034, EdiException.GetErrorMessage(error));
			}
		}

		public override void OnLocalVersionSet(string version)
		{
			this.hashLocalVersion = version;
		}

		public override void OnRemoteVersionReceived(string version)
		{
			this.hashRemoteVersion = version;
		}

		public override string GetDisplayName()
		{
			return this.hashRemoteVersion;
		}

		public override void SetLocalKexPayload(byte[] payload)
		{
			this.localKexPayload = payload;
		}

		public override void SetRemoteKexPayload(byte[] payload)
		{
			this.remoteKexPayload = payload;
		}

		/// <summary>
		/// After the base class handles the server's algorithm offer, starts the client's half of
		/// the chosen exchange. Group exchange sends its size request, ECDH sends its point, and
		/// GSS methods send a token with the public value; any other method is run as classic DH.
		/// </summary>
		protected internal override void ProcessKexInit(ByteBuffer message)
		{
			base.ProcessKexInit(message);
			byte[] publicValue = EmptyBytes.Empty;
			if (AlgorithmNames.IsGroupExchange(this.keyExchangeAlgorithm))
			{
				this.GetKeepAliveCountMax();
				return;
			}
			if (AlgorithmNames.IsEcdh(this.keyExchangeAlgorithm))
			{
				this.GetKeyExchangeAlgorithmList();
				return;
			}
			// GSS variants send the client token and the public value in one type 30 message. For
			// GSS-ECDH, GetKeyExchangeAlgorithmList only makes the key pair, because it skips
			// sending for GSS methods.
			if (AlgorithmNames.IsGssKeyExchange(this.keyExchangeAlgorithm))
			{
				if (AlgorithmNames.IsGssEcdh(this.keyExchangeAlgorithm))
				{
					this.GetKeyExchangeAlgorithmList();
					publicValue = this.ecdhServerValue;
				}
				else
				{
					this.InitDhGroup();
					publicValue = this.GetLocalPublicValue().ToByteArray();
				}
				this.InitGssKeyExchange();
				// The message variable is reused for the outgoing packet.
				message = SshSession.CreateMessage(30);
				message.WriteBlob(this.gssClientToken);
				message.WriteBlob(publicValue);
				this.SendMessage(message, true);
				return;
			}
			this.InitDhGroup();
			this.LogInfo("Sending Diffie-Hellman key exchange initialization request.");
			message = SshSession.CreateMessage(30);
			message.WriteBlob(this.GetLocalPublicValue().ToByteArray());
			this.SendMessage(message, true);
		}

		/// <summary>
		/// Sends the group size request: minimum 1024, preferred dhPreferredBits, maximum
		/// dhMaxBits. When EmptyBytes.FipsMode is set, a preferred size above 4096 is refused with
		/// code 1034.
		/// </summary>
		protected internal void GetKeepAliveCountMax()
		{
			this.LogInfo("Sending Diffie-Hellman Group key exchange initialization request.");
			if (EmptyBytes.FipsMode && this.dhPreferredBits > 4096)
			{
				throw new EdiException(1034, "The DH key size should less than or equal to 4096 bits.");
			}
			ByteBuffer message = SshSession.CreateMessage(34);
			message.WriteInt32(1024);
			message.WriteInt32(this.dhPreferredBits);
			message.WriteInt32(this.dhMaxBits);
			this.SendMessage(message, true);
		}

		/// <summary>
		/// Makes the ECDH key pair for the negotiated curve and sets the matching exchange hash:
		/// nistp256 and curve25519 use SHA256, nistp384 uses SHA384 and nistp521 uses SHA512.
		/// Crypto errors become code 1038.
		/// </summary>
		protected internal void GetKeyExchangeAlgorithmList()
		{
			this.LogInfo("Sending ECDH key exchange initialization request.");
			try
			{
				ByteBuffer message = SshSession.CreateMessage(30);
				if (this.keyExchangeAlgorithm.Equals("ecdh-sha2-nistp256") || this.keyExchangeAlgorithm.Equals(AlgorithmNames.GssNistp256))
				{
					this.ecdhKeyPair = RsaCipher.CreateEcKeyPair(0);
					this.exchangeHashAlgorithm.SetAlgorithm("SHA256");
				}
				else if (this.keyExchangeAlgorithm.Equals("ecdh-sha2-nistp384"))
				{
					this.ecdhKeyPair = RsaCipher.CreateEcKeyPair(1);
					this.exchangeHashAlgorithm.SetAlgorithm("SHA384");
				}
				else if (this.keyExchangeAlgorithm.Equals("ecdh-sha2-nistp521"))
				{
					this.ecdhKeyPair = RsaCipher.CreateEcKeyPair(2);
					this.exchangeHashAlgorithm.SetAlgorithm("SHA512");
				}
				else if (this.keyExchangeAlgorithm.Equals("curve25519-sha256") || this.keyExchangeAlgorithm.Equals("curve25519-sha256@libssh.org") || this.keyExchangeAlgorithm.Equals(AlgorithmNames.GssCurve25519))
				{
					this.ecdhKeyPair = RsaCipher.CreateEcKeyPair(5);
					this.exchangeHashAlgorithm.SetAlgorithm("SHA256");
				}

				byte[] publicValue = EmptyBytes.Empty;

				// The curve25519 point goes out as raw key bytes, while NIST points use
				// EncodePublicKey(false).
				if (this.keyExchangeAlgorithm.Equals("curve25519-sha256") || this.keyExchangeAlgorithm.Equals("curve25519-sha256@libssh.org") || this.keyExchangeAlgorithm.Equals(AlgorithmNames.GssCurve25519))
				{
					publicValue = this.ecdhKeyPair.RawPublicKey;
				}
				else
				{
					publicValue = this.ecdhKeyPair.EncodePublicKey(false);
				}

				this.SendKexValue(publicValue);

				// The point is always stored through SendKexValue, but is sent here only for
				// non-GSS methods; ProcessKexInit sends it for GSS.
				if (!AlgorithmNames.IsGssKeyExchange(this.keyExchangeAlgorithm))
				{
					message.WriteBlob(publicValue);
					this.SendMessage(message, true);
				}
			}
			catch (System.Security.Cryptography.CryptographicException error)
			{
				throw new EdiException(1038, EdiException.GetErrorMessage(error));
			}
		}

		/// <summary>
		/// Takes the prime and generator the server chose and picks SHA256 for the SHA256 group
		/// exchange or SHA1 for the others. It then makes a key pair sized to the prime and sends
		/// its public half in a type 32 message. HandleKexMessage calls it only in kexState 1.
		/// </summary>
		protected internal void HandleDhGroupReply(ByteBuffer message)
		{
			this.dhPrime = new BigNumber(1, message.ReadBlob());
			this.dhGenerator = new BigNumber(1, message.ReadBlob());

			int primeBits = this.dhPrime.BitLength();
			try
			{
				if (this.keyExchangeAlgorithm.Equals(AlgorithmNames.DhGroupExchangeSha256))
				{
					this.exchangeHashAlgorithm.SetAlgorithm("SHA256");
				}
				else
				{
					this.exchangeHashAlgorithm.SetAlgorithm("SHA1");
				}
				// keyPair[0] is kept private, and keyPair[1] reaches localPublicValue through
				// SendKexValue, which the message below carries.
				BigNumber[] keyPair = RsaCipher.GenerateDhKeyPair(this.dhGenerator, this.dhPrime, primeBits);
				this.dhPrivateValue = keyPair[0];
				this.SendKexValue(keyPair[1]);
			}
			catch (System.Security.Cryptography.CryptographicException error)
			{
				string failure = "Cannot set diffie-hellman group: " + EdiException.GetErrorMessage(error);
				throw new EdiException(1034, failure);
			}

			LogInfo("Sending Diffie-Hellman group exchange init message. Server selected safe prime with order of " + primeBits + " bits.");

			message = CreateMessage(32);
			message.WriteBlob(this.localPublicValue.ToByteArray());
			SendMessage(message, true);
		}

		/// <summary>
		/// Handles the server's final exchange reply: it checks the host key, reads the server
		/// value and signature, computes the exchange hash, verifies the signature with the host
		/// key and derives the session keys. The first exchange decides whether the key is
		/// accepted; later exchanges only require the same public key.
		/// </summary>
		protected internal void HandleDhReply(ByteBuffer message)
		{
			this.LogInfo("Verifying server's Diffie-Hellman key exchange response.");
			byte[] hostKeyBlob = message.ReadBlob();
			this.SetHostKeyBlob(hostKeyBlob);
			byte[] caKey = EmptyBytes.Empty;
			bool signedKeyValid = false;
			string certSubject = "";
			string certIssuer = "";
			CertificateEntry hostKey = null;
			// For the RSA host certificate, ParseSignedHostKey returns the plain RSA key, the CA
			// key and a validity result. Other certificate algorithms are parsed for subject and
			// issuer, and anything else is treated as a bare key.
			if (StringUtil.EqualsIgnoreCase(this.serverHostKeyAlgorithm, "ssh-rsa-cert-v01@openssh.com"))
			{
				System.Collections.Hashtable parsed = ParseSignedHostKey(hostKeyBlob);
				hostKey = new CertificateEntry(10, (byte[])CollectionUtil.Get(parsed, "HostKey"), "",
								"");
				caKey = (byte[])CollectionUtil.Get(parsed, "CAKey");
				signedKeyValid = StringUtil.EqualsIgnoreCase("true", (string)CollectionUtil.Get(parsed, "Result"));
			}
			else if (IsCertificateAlgorithm(this.serverHostKeyAlgorithm))
			{
				hostKey = new CertificateEntry(hostKeyBlob);
				certSubject = hostKey.GetSubject();
				certIssuer = hostKey.GetIssuer();
			}
			else
			{
				hostKey = new CertificateEntry(10, hostKeyBlob, "", "");
			}
			if (this.serverHostKey == null)
			{
				this.serverHostKey = hostKey;

				bool[] accept = new bool[1];
				// Acceptance starts from acceptAnyServerCert. A known host key replaces that start
				// with an exact public key comparison; later checks may still accept.
				accept[0] = this.acceptAnyServerCert;

				if (this.knownHostKey != null)
				{
					PublicKeyInfo knownKey = this.knownHostKey.GetPublicKey();
					PublicKeyInfo currentKey = this.serverHostKey.GetPublicKey();

					if (knownKey != null && currentKey != null)
					{
						accept[0] = knownKey.Equals(currentKey);
					}
				}
				var fingerprint = this.serverHostKey.GetFingerprint(this.IsLogSftpFileDataEnabled());
				// Each listed fingerprint is compared, without regard to case, first with the
				// fingerprint under the configured hash, then under SHA256, SHA1 and MD5, skipping
				// the configured one. Example: with hash SHA256 and a list that holds only an MD5
				// fingerprint, the first pass fails and the MD5 pass matches.
				if (this.acceptedFingerprints != null && (this.acceptedFingerprints.Length > 0))
				{
					var accepted = StringUtil.Tokenize(this.acceptedFingerprints, ",", true, false);
					if (accepted != null && accepted.Length > 0)
					{
						for (int i = 0; i < accepted.Length && !accept[0]; i++)
						{
							accept[0] |= StringUtil.EqualsIgnoreCase(fingerprint, accepted[i]);
						}
						if (!accept[0])
						{
							string[] hashAlgorithms = new string[3];
							hashAlgorithms[0] = "SHA256";
							hashAlgorithms[1] = "SHA1";
							hashAlgorithms[2] = "MD5";
							for (int j = 0; j < hashAlgorithms.Length; j++)
							{
								if (StringUtil.EqualsIgnoreCase(hashAlgorithms[j], this.IsLogSftpFileDataEnabled()))
								{
									continue;
								}
								var otherFingerprint = this.serverHostKey.GetFingerprint(hashAlgorithms[j]);

								for (int k = 0; (!accept[0]) && k < accepted.Length; k++)
								{
									accept[0] |= StringUtil.EqualsIgnoreCase(otherFingerprint, accepted[k]);
								}
								if (accept[0])
								{
									break;
								}
							}
						}
					}
				}
				// A certificate that ParseSignedHostKey found valid is accepted when its CA key
				// bytes equal the decoded serverCaKey.
				if (!accept[0] && signedKeyValid && caKey.Length > 0 && (!StringUtil.IsNullOrEmpty(this.serverCaKey)))
				{
					if (StringUtil.BytesEqual(caKey, this.ParseCertificate(this.serverCaKey, null)))
					{
						accept[0] = true;
					}
				}

				var chainStatus = "";

				// When IsCertificateAlgorithm holds, the chain check overrides every earlier
				// decision: a result of 0 accepts and anything else rejects. If the check throws,
				// the earlier decision stands.
				if (SshSession.IsCertificateAlgorithm(this.serverHostKeyAlgorithm))
				{
					string[] chainError = new string[1];

					var chainInfo = new string[1];

					uint verifyResult = 0;
					try
					{
						verifyResult = CryptoFactory.VerifyCertificateChain(this.serverHostKey, new NodeList(), "", "", 0, "", "", chainError, chainInfo);
						accept[0] = verifyResult == 0;
					}
					catch (System.Exception)
					{
					}

					if (!StringUtil.IsNullOrEmpty(chainInfo[0]))
					{
						chainStatus = chainInfo[0];
					}
				}
				// The listener has the final say through accept[0]; with no listener, the decision
				// so far stands.
				this.pendingHostKey = this.serverHostKey;
				NotifyHostKeyVerify(hostKeyBlob, fingerprint, this.serverHostKeyAlgorithm, certSubject, certIssuer, chainStatus, accept);
				this.pendingHostKey = null;
				if (!accept[0])
				{
					throw new EdiException(1030, "Server's host key has been rejected by user.");
				}
			}
			else
			{
				this.LogInfo("Verifying that server's host key matches original.");
				PublicKeyInfo currentKey = hostKey.GetPublicKey();
				PublicKeyInfo originalKey = this.serverHostKey.GetPublicKey();

				// throw exception when public key is not equal.
				bool keysMatch = false;
				if (currentKey != null && originalKey != null)
				{
					keysMatch = currentKey.Equals(originalKey);
				}
				if (!keysMatch)
				{
					throw new EdiException(1030, "Server's host key was different during key renegotiation.");
				}
				this.LogInfo("Verified server's host key matched original.");
			}

			// ECDH replies carry the server point as bytes; the other methods carry an integer.
			if ((AlgorithmNames.IsEcdh(this.keyExchangeAlgorithm)))
			{
				this.ReceiveKexValue(message.ReadBlob());
			}
			else
			{
				this.ReceiveKexValue(new BigNumber(1, message.ReadBlob()));
			}
			byte[] signature = message.ReadBlob();
			// Computed only after ReceiveKexValue has stored the server value.
			this.ComputeExchangeHashFallback();
			var verifyAlgorithm = this.serverHostKeyAlgorithm;
			// The certificate's signature is checked as plain ssh-rsa, because serverHostKey holds
			// the RSA key extracted from it.
			if (verifyAlgorithm.Equals("ssh-rsa-cert-v01@openssh.com"))
			{
				verifyAlgorithm = "ssh-rsa";
			}
			if (!this.VerifySignature(this.serverHostKey, verifyAlgorithm, signature, this.GetExchangeHash()))
			{
				throw new EdiException(1031, "Cannot verify server host key.");
			}
			this.LogInfo("Diffie-Hellman key exchange complete. Calculating key sets.");
			this.DeriveSessionKeys();
			// When sendLocalKeysAfterRemoteKeys is false, the client's new-key packet goes out
			// right away.
			if (!this.sendLocalKeysAfterRemoteKeys)
			{
				this.SendLocalKeys();
			}
		}

		/// <summary>
		/// Sends the new-key packet first, then switches outgoing traffic to the client-to-server
		/// cipher, MAC and compression.
		/// </summary>
		protected internal override void SendLocalKeys()
		{
			this.LogInfo("Sending new key packet to server. Setting client keys.");
			this.SendMessage(SshSession.CreateMessage(21), true);

			this.SetupOutgoingCipher(this.clientCipherName, this.initialIvClientToServer, this.encryptionKeyClientToServer, this.clientMacName, this.integrityKeyClientToServer, this.clientCompressionName);
		}

		/// <summary>
		/// Switches incoming traffic to the server-to-client keys.
		/// </summary>
		protected internal override void ActivateKeys()
		{
			this.LogInfo("Received new key packet from server. Setting server keys.");
			this.SetupIncomingCipher(this.serverCipherName, this.initialIvServerToClient, this.encryptionKeyServerToClient, this.serverMacName, this.integrityKeyServerToClient, this.serverCompressionName);
		}

		/// <summary>
		/// Picks the signature algorithm for the local key by walking the configured list
		/// (base.GetSignatureAlgorithmList) in order. Each local key type yields only names of its
		/// own family, an empty list picks that family's default, and a list with no fitting entry
		/// throws code 1032.
		/// </summary>
		private string SelectSignatureAlgorithm()
		{
			string candidates = ",";
			string configured = base.GetSignatureAlgorithmList();
			if (configured != null)
			{
				candidates = configured + candidates;
			}
			string[] clientAlgorithms = StringUtil.Tokenize(candidates, ",", true, true);
			string[] serverAlgorithms = (this.remoteSignatureAlgorithms.Length > 0) ? StringUtil.Tokenize(this.remoteSignatureAlgorithms, ",", true, true) : null;
			for (int i = 0; i < clientAlgorithms.Length; i++)
			{
				string algorithm = clientAlgorithms[i].Trim();
				if (this.GetLocalKeyType() == 1)
				{
					if (serverAlgorithms != null)
					{
						// For key type 1 this check ignores loop order: when the server listed its
						// algorithms, rsa-sha2-256 beats rsa-sha2-512 whenever both sides list
						// both, even if 512 comes first in the configured list.
						if (StringUtil.ContainsIgnoreCase(clientAlgorithms, "rsa-sha2-256") && StringUtil.ContainsIgnoreCase(serverAlgorithms, "rsa-sha2-256"))
						{
							return "rsa-sha2-256";
						}
						else if (StringUtil.ContainsIgnoreCase(clientAlgorithms, "rsa-sha2-512") && StringUtil.ContainsIgnoreCase(serverAlgorithms, "rsa-sha2-512"))
						{
							return "rsa-sha2-512";
						}
					}
					// An empty configured list means ssh-rsa for key type 1.
					if (StringUtil.IsNullOrEmpty(configured) || StringUtil.EqualsIgnoreCase(algorithm, "ssh-rsa"))
					{
						return "ssh-rsa";
					}
					if (StringUtil.EqualsIgnoreCase(algorithm, "rsa-sha2-256"))
					{
						return "rsa-sha2-256";
					}
					else if (StringUtil.EqualsIgnoreCase(algorithm, "rsa-sha2-512"))
					{
						return "rsa-sha2-512";
					}
					else if (StringUtil.EqualsIgnoreCase(algorithm, "rsa-sha2-256-cert-v01@openssh.com"))
					{
						return "rsa-sha2-256-cert-v01@openssh.com";
					}
					else if (StringUtil.EqualsIgnoreCase(algorithm, "rsa-sha2-512-cert-v01@openssh.com"))
					{
						return "rsa-sha2-512-cert-v01@openssh.com";
					}
				}
				if (this.GetLocalKeyType() == 2 && (StringUtil.IsNullOrEmpty(configured) || StringUtil.EqualsIgnoreCase(algorithm, "ssh-dss")))
				{
					return "ssh-dss";
				}
				else if (this.GetLocalKeyType() == 3 && (StringUtil.IsNullOrEmpty(configured) || StringUtil.EqualsIgnoreCase(algorithm, "ecdsa-sha2-nistp256") ||
						StringUtil.EqualsIgnoreCase(algorithm, "ecdsa-sha2-nistp384") || StringUtil.EqualsIgnoreCase(algorithm, "ecdsa-sha2-nistp521")))
				{
					// ECDSA names come from the type string at the start of the encoded key blob,
					// so the key's own curve decides the name.
					byte[] keyBlob = this.EncodeHostKeyBlob(this.GetLocalKey());
					ByteBuffer reader = new ByteBuffer(keyBlob);
					return reader.ReadString();
				}
				else if (this.GetLocalKeyType() == 4 && (StringUtil.IsNullOrEmpty(configured) ? StringUtil.EqualsIgnoreCase(new ByteBuffer(this.EncodeHostKeyBlob(this.GetLocalKey())).ReadString(), "ssh-ed448") : StringUtil.EqualsIgnoreCase(algorithm, "ssh-ed448")))
				{
					return "ssh-ed448";
				}
				else if (this.GetLocalKeyType() == 4 && (StringUtil.IsNullOrEmpty(configured) || StringUtil.EqualsIgnoreCase(algorithm, "ssh-ed25519")))
				{
					return "ssh-ed25519";
				}
				else if (this.GetLocalKeyType() == 1 && !(this.GetLocalKey().IsSshKey()) && StringUtil.EqualsIgnoreCase(algorithm, "x509v3-sign-rsa"))
				{
					return "x509v3-sign-rsa";
				}
				else if (this.GetLocalKeyType() == 2 && !(this.GetLocalKey().IsSshKey()) && StringUtil.EqualsIgnoreCase(algorithm, "x509v3-sign-dss"))
				{
					return "x509v3-sign-dss";
				}
			}
			if (StringUtil.IsNullOrEmpty(configured))
			{
				var notFound = "Cannot find a valid client signing algorithm.";
				throw new EdiException(1032, notFound);
			}
			var notAvailable = "The client signing algorithm is not available: " + configured;
			throw new EdiException(1032, notAvailable);
		}

		protected internal void AuthenticateUser(string service)
		{
			this.RequestService("ssh-userauth");

			this.LogInfo("Authenticating user for service \"" + service + "\".");
			ByteBuffer request = SshSession.CreateMessage(50);
			request.WriteString(this.userName, "UTF-8");
			request.WriteString(service, "US-ASCII");

			// With useNone the opening request names "none"; otherwise it sends an empty method
			// name and a false flag.
			if (this.useNone)
			{
				request.WriteString("none", "US-ASCII");
			}
			else
			{
				request.WriteString("");
				request.WriteBoolean(false);
			}

			this.LogInfo("Requesting user's authentication mechanism list from SSH host.");
			// If this reply is success, the loop never runs; otherwise its first string is the
			// method list the loop works from.
			ByteBuffer reply = this.SendAndWaitForReply(request, new byte[] { 52, 51 });

			string methodList = "";
			if (SshSession.GetMessageType(reply) != 52)
			{
				methodList = reply.ReadString();
			}

			// Slots used: 2 password, 3 public key, 4 keyboard-interactive, 5 GSS with MIC, 7 GSS
			// key exchange.
			bool[] attempted = new bool[8];
			attempted[0] = true;
			// The agent window is looked up once, and only when pageantAuthMode is non-zero;
			// IntPtr.Zero means it is either not wanted or not found.
			IntPtr pageantWindow = this.pageantAuthMode != 0 ? FindWindow("Pageant", "Pageant") : IntPtr.Zero;
			bool passwordRetry = false;
			while (SshSession.GetMessageType(reply) != 52)
			{
				string[] methods = StringUtil.Split(methodList, ",");
				string methodName = "Anonymous";
				request = SshSession.CreateMessage(50);

				request.WriteString(this.userName, "UTF-8");
				request.WriteString(service, "US-ASCII");

				// Custom mode gives the listener the whole reply as text and sends back what it
				// writes into customData[0], after a zero Int32 and a zero UInt16. This repeats
				// until a success or failure reply.
				if (this.GetEncryptionAlgorithmList() == 6)
				{
					LogInfo("Attempting custom authentication.");

					do
					{
						string[] customData = new string[1];
						customData[0] = this.BytesToString(reply.ToArray());
						NotifyCredentialPrompt(customData);

						request = new ByteBuffer();
						request.WriteInt32(0);
						request.WriteUInt16(0);
						request.WriteRaw(StringToBytes(customData[0]));

						reply = SendAndWaitForReply(request, EmptyBytes.Empty);
					}
					while (SshSession.GetMessageType(reply) != 52 && SshSession.GetMessageType(reply) != 51);
				}
				else if (StringUtil.ContainsIgnoreCase(methods, "publickey") && (this.GetLocalKeyType() != 0 || this.pageantAuthMode == 2 || pageantWindow != IntPtr.Zero) && (!attempted[3]))
				{
					// Public key is tried when the server offers it and there is a local key,
					// agent mode 2, or a found agent window. The agent route is taken in mode 2,
					// or in mode 1 when no local key is loaded.
					methodName = "Public key";
					LogInfo("Attempting public key authentication.");

					if (this.pageantAuthMode == 2 || (this.GetLocalKeyType() == 0 && pageantWindow != IntPtr.Zero))
					{
						LogInfo("PageantAuth is enabled, attempting Pageant authentication.");
						try
						{
							reply = this.AuthenticateWithPageant(service, reply);
							LogInfo("Pageant authentication succeeded.");
						}
						catch (System.Exception error)
						{
							LogInfo("Pageant authentication falied: " + error.Message);
							// In mode 2 an agent failure is fatal; in mode 1 public key is marked
							// as tried and the loop moves to the next method.
							if (this.pageantAuthMode == 2)
							{
								throw error;
							}
							else if (this.pageantAuthMode == 1)
							{
								attempted[3] = true;
								continue; // Goto to next authentication method.
							}
						}
					}
					else
					{
						byte[] keyBlob = EmptyBytes.Empty;
						string signatureAlgorithm = "";
						int keyAlgorithm = 0;
						string hashAlgorithm = "";
						StoreKeySigner signer = null;
						// Keys held in a store are signed through StoreKeySigner. Their signature
						// algorithm follows the key algorithm and, for EC keys, the curve, which
						// also picks the hash: curve 1 gives ecdsa-sha2-nistp384 with SHA384.
						if (this.GetLocalKey() != null && this.GetLocalKey().IsStoreKey())
						{
							try
							{
								signer = new StoreKeySigner(null, this.syncRoot);
								signer.SetKey(this.GetLocalKey());

								keyAlgorithm = this.GetLocalKey().GetKeyAlgorithm();
								if (keyAlgorithm == 1)
								{
									signatureAlgorithm = "ssh-rsa";
								}
								else if (keyAlgorithm == 2)
								{
									signatureAlgorithm = "ssh-dss";
								}
								else if (keyAlgorithm == 3)
								{
									int curve = ((EcKeyPair)CryptoFactory.GetEcKey(this.GetLocalKey())).Curve;
									if (curve == 0)
									{
										hashAlgorithm = "SHA256";
										signatureAlgorithm = "ecdsa-sha2-nistp256";
									}
									else if (curve == 1)
									{
										hashAlgorithm = "SHA384";
										signatureAlgorithm = "ecdsa-sha2-nistp384";
									}
									else if (curve == 2)
									{
										hashAlgorithm = "SHA512";
										signatureAlgorithm = "ecdsa-sha2-nistp521";
									}
								}
								else if (keyAlgorithm == 4)
								{
									int curve = ((EcKeyPair)CryptoFactory.GetEdKey(this.GetLocalKey())).Curve;
									if (curve == 3)
									{
										signatureAlgorithm = "ssh-ed25519";
									}
									else if (curve == 4)
									{
										signatureAlgorithm = "ssh-ed448";
									}
								}
								keyBlob = this.EncodeHostKeyBlob(this.GetLocalKey());

							}
							catch (System.Exception)
							{
								if (signer.IsOpen())
								{
									signer.Close();
								}
								signer.Release();
								signer = null;
							}
						}

						if (signer == null)
						{
							// Without a store signer, the key comes from SignedSSHCert if set, or
							// else from SelectSignatureAlgorithm and SelectHostKeyBlob. A
							// certificate that fails to parse leaves an empty blob, which is still
							// sent.
							if (!StringUtil.IsNullOrEmpty(this.signedCertificate))
							{
								var certAlgorithm = new string[1];
								keyBlob = this.ParseCertificate(this.signedCertificate, certAlgorithm);
								signatureAlgorithm = certAlgorithm[0];
								if (keyBlob.Length == 0)
								{
									LogInfo("Failed to parse 'SignedSSHCert': \"" + this.signedCertificate + "\".");
								}
							}
							else
							{
								signatureAlgorithm = this.SelectSignatureAlgorithm();
								keyBlob = this.SelectHostKeyBlob(signatureAlgorithm);
								if (GetLogLevel() >= 2)
								{
									LogMessage(2, "Selected public key signature algorithm: " + signatureAlgorithm);
								}
							}
						}

						// The first request has the signature flag false and only asks whether the
						// key would be accepted. A signed request follows only after a 60 reply.
						request.WriteString("publickey", "US-ASCII");
						request.WriteBoolean(false);
						request.WriteString(signatureAlgorithm);
						request.WriteBlob(keyBlob);

						reply = this.SendAndWaitForReply(request, new byte[] { 60, 51, 52 });
						if (SshSession.GetMessageType(reply) == 60)
						{
							request = SshSession.CreateMessage(50);
							request.WriteString(this.userName, "UTF-8");
							request.WriteString(service, "US-ASCII");
							request.WriteString("publickey", "US-ASCII");
							request.WriteBoolean(true);
							request.WriteString(signatureAlgorithm);
							request.WriteBlob(keyBlob);

							// The signed data is the session id as a blob, followed by the request
							// bytes from offset 5 on. AuthenticateWithPageant builds it the same
							// way.
							var signedData = new ByteBuffer();
							signedData.WriteBlob(this.GetSessionId());
							signedData.WriteRaw(request.GetBytesFrom(5));
							if (signer != null)
							{
								try
								{
									// Store signers get RSA data unhashed with id 6, and EC data
									// pre-hashed with id 4161. The EC result is split into equal
									// halves, each encoded as an mpint; a 64-byte result gives two
									// 32-byte halves.
									if (keyAlgorithm == 1)
									{
										signer.SetAlgorithmId(6);
										signer.SetHashValue(signedData.ToArray());
									}
									else if (keyAlgorithm == 3)
									{
										byte[] digest = RsaCipher.Hash(hashAlgorithm, signedData.ToArray());
										signer.SetAlgorithmId(4161);
										signer.SetHashValue(digest);
									}
									signer.Sign();
									byte[] signature = signer.GetSignature();
									if (keyAlgorithm == 3)
									{
										ByteBuffer ecSignature = new ByteBuffer();
										int half = signature.Length / 2;
										ecSignature.WriteBlob(CipherFactory.EncodeMpint(StringUtil.SubArray(signature, 0, half)));
										ecSignature.WriteBlob(CipherFactory.EncodeMpint(StringUtil.SubArray(signature, half, half)));
										signature = ecSignature.ToArray();
									}
									// The outer length counts both inner strings plus their two
									// 4-byte length fields: "ssh-rsa" (7) with a 256-byte
									// signature gives 7 + 256 + 8 = 271.
									request.WriteInt32(signatureAlgorithm.Length + signature.Length + 8);
									request.WriteString(signatureAlgorithm);
									request.WriteBlob(signature);
								}
								finally
								{
									if (signer.IsOpen())
									{
										signer.Close();
									}

									signer.Release();
									signer = null;
								}
							}
							else
							{
								// Keys not in a store are signed by AppendSignature.
								AppendSignature(request, signedData.ToArray(), signatureAlgorithm);
							}

							reply = this.SendAndWaitForReply(request, new byte[] { 52, 51 });
							// The byte checked is the partial-success flag at the end of the
							// failure reply, the same flag read further down. Swapping in a
							// success message ends the loop.
							if (SshSession.GetMessageType(reply) == 51 && this.allowRejectedSignature)
							{
								// check reject signature
								if (reply.GetByteAt(reply.GetLength() - 1) == 0)
								{
									// The server rejected the public key, but allowed continuing the authentication.
									reply = CreateMessage(52); // 52: USERAUTH_SUCCESS
								}
							}
						}
					}
					// Set whatever the outcome, so with doNotRepeatAuthMethods a failed public key
					// attempt is not tried again.
					if (this.doNotRepeatAuthMethods)
					{
						attempted[3] = true;
					}

				}
				else if (EmptyBytes.GssApiEnabled && StringUtil.ContainsIgnoreCase(methods, "gssapi-keyex") && (AlgorithmNames.IsGssKeyExchange(this.keyExchangeAlgorithm)) && (!attempted[7]) && EmptyBytes.IsWindows())
				{
					// Offered only when the key exchange itself was GSS-based, GSS is enabled and
					// the platform is Windows. The MIC covers the session id, the byte 50, the
					// user, the service and the method name.
					methodName = "GSS-API KeyExchange";
					LogInfo("Attempting GSS-API KeyExchange authentication.");

					request.WriteString("gssapi-keyex", "US-ASCII");

					var micData = new ByteBuffer();
					micData.WriteBlob(this.GetSessionId());
					micData.WriteByte(50);
					micData.WriteString(this.userName, "UTF-8");
					micData.WriteString(service, "US-ASCII");
					micData.WriteString("gssapi-keyex");

					var mic = this.ComputeGssKeyExchangeMic(micData.ToArray());
					request.WriteBlob(mic);

					reply = this.SendAndWaitForReply(request, new byte[] { 52, 51, 64 });

					if (this.doNotRepeatAuthMethods)
					{
						attempted[7] = true;
					}
				}
				else if (EmptyBytes.GssApiEnabled && StringUtil.ContainsIgnoreCase(methods, "gssapi-with-mic") && GetEncryptionAlgorithmList() == 5 && (!attempted[5]) && EmptyBytes.IsWindows())
				{
					// Lists the mechanism OIDs chosen by gssApiMechanisms. After a 60 reply it
					// uses the server's chosen mechanism, resolves the realm and principal, swaps
					// tokens in type 61 messages until the context completes, then sends the MIC
					// in type 66.
					methodName = "GSS-API with MIC";
					LogInfo("Attempting GSS-API with MIC authentication.");

					request.WriteString("gssapi-with-mic", "US-ASCII");

					GssapiContext context = new GssapiContext();
					try
					{
						var mechanisms = AlgorithmNames.GetGssMechanismOids(this.GetGssApiMechanisms());
						request.WriteInt32(mechanisms.Length);

						for (var i = 0; i < mechanisms.Length; i++)
						{
							var oid = new BerWriter();
							oid.WriteObjectIdentifier(mechanisms[i]);
							request.WriteBlob(oid.ToArray());
						}

						reply = this.SendAndWaitForReply(request, new byte[] { 60, 51 });
						if (SshSession.GetMessageType(reply) == 60)
						{
							var isKerberos = true;
							var realm = this.kerberosRealm;
							var mechanism = AlgorithmNames.DecodeOid(reply.ReadBlob());
							context.SetMechanism(mechanism);
							isKerberos = context.IsKerberos();

							var hasPassword = GetCompressionAlgorithmList() != null && (GetCompressionAlgorithmList().Length > 0);

							// With no configured realm, the default realm is looked up unless a
							// service principal is set and there is no password.
							if (isKerberos && (realm == null || realm.Length == 0))
							{
								if (!(GetServicePrincipal() != null && GetServicePrincipal().Length != 0 && !hasPassword))
								{
									LogInfo("Looking up default Kerberos Realm.");
									realm = context.GetDefaultRealm(null); // Fills in the Realm with the current Realm for the user's credentials.
								}
							}

							if (realm != null && (realm.Length > 0))
							{
								LogInfo("Using Kerberos Realm '" + realm + "'.");
							}

							if (hasPassword)
							{
								// With Kerberos the login name is "user@realm"; with a null realm
								// it ends in "@".
								context.Login(this.GetCompressionAlgorithms() + (isKerberos ? "@" + realm : ""), null, GetCompressionAlgorithmList()); // Authenticates the user using the krb5 framework
							}

							var principal = GetServicePrincipal();
							if (isKerberos && (principal == null || principal.Length == 0))
							{
								// The default principal is "host/" plus the peer name, then "@"
								// and the realm.
								principal = "host/" + this.GetPeerName() + "@" + realm;
							}

							if (isKerberos)
							{
								LogInfo("Acquiring client Kerberos credentials with service principal '" + principal + "'.");
							}

							var micData = new ByteBuffer();
							micData.WriteBlob(this.GetSessionId());
							micData.WriteByte(50);
							micData.WriteString(this.userName, "UTF-8");
							micData.WriteString(service, "US-ASCII");
							micData.WriteString("gssapi-with-mic");

							context.AcquireCredentials(principal, false); // Request target acquires an access token of the client
							byte[] serverToken = null;
							byte[] clientToken = null;
							bool continueNeeded = true;
							// Each round feeds in the last server token. While more is needed, the
							// client token goes out and a 61 reply supplies the next server token.
							// Any other reply breaks the loop, and the MIC is still sent.
							while (continueNeeded)
							{
								LogInfo("Calling InitializeSecurityContext." + (serverToken != null ? " Server Token has " + serverToken.Length + " bytes." : ""));
								continueNeeded = context.InitializeSecurityContext(principal, this.kerberosDelegation, false, serverToken, out clientToken);
								if (continueNeeded)
								{
									request = CreateMessage(61);
									request.WriteBlob(clientToken);

									reply = this.SendAndWaitForReply(request, new byte[] { 61, 51 });
									if (SshSession.GetMessageType(reply) != 61)
									{
										LogInfo("GSSAPI-WITH-MIC authentication failed - invalid server response");
										break;
									}
									serverToken = reply.ReadBlob();
								}
							}

							// A last non-empty client token is sent without waiting for a reply.
							if (clientToken != null && clientToken.Length > 0)
							{
								request = CreateMessage(61);
								request.WriteBlob(clientToken);
								SendMessage(request);
							}

							LogInfo("Authenticating with username '" + context.GetUserName() + "'.");

							LogInfo("Signing GSSAPI MIC packet.");
							var mic = context.GetMic(micData.ToArray());

							request = CreateMessage(66);
							request.WriteBlob(mic);
							reply = this.SendAndWaitForReply(request, new byte[] { 52, 51, 64 });
						}
					}
					finally
					{
						// The context is released on every path, errors included.
						context.Release();
					}

					if (this.doNotRepeatAuthMethods)
					{
						attempted[5] = true;
					}
				}
				else if (StringUtil.ContainsIgnoreCase(methods, "password") && (this.fallbackPasswordAuth || (this.password != null && this.password.Length > 0)) && (!attempted[2]))
				{
					// Tried when the server offers password and either a password is set or
					// fallbackPasswordAuth is on. On a retry, or with that flag, the listener is
					// asked for the password first, and a null answer becomes empty.
					methodName = "Password";
					this.LogInfo("Attempting password authentication.");
					if (passwordRetry || this.fallbackPasswordAuth)
					{
						string[] enteredPassword = new string[] { "" };    // password.
						NotifyPromptInput("", "Please enter the password.", "Password: ", enteredPassword, true);
						this.password = (enteredPassword[0] == null ? "" : enteredPassword[0]);
					}
					request.WriteString("password", "US-ASCII");
					request.WriteBoolean(false);
					request.WriteString(this.password, "UTF-8");

					reply = this.SendAndWaitForReply(request, new byte[] { 52, 51, 60 });
					// A 60 reply here asks for a new password. The request sends the old and new
					// passwords, and the stored password becomes the new one unless the server
					// replies with failure.
					if (SshSession.GetMessageType(reply) == 60)
					{
						this.LogInfo("SSHHost has requested that the user change their password.");
						string[] newPassword = new string[] { "" }; // new password
						NotifyPromptInput("", "Please enter a new password.", "New password: ", newPassword, true);
						if (newPassword[0] == null)
						{
							// Empty password
							newPassword[0] = "";
						}
						this.LogInfo("Requesting new user password.");
						request = SshSession.CreateMessage(50);
						request.WriteString(this.userName, "UTF-8");
						request.WriteString(service, "US-ASCII");
						request.WriteString("password", "US-ASCII");
						request.WriteBoolean(true);
						request.WriteString(this.password, "UTF-8");
						request.WriteString(newPassword[0], "UTF-8");
						reply = this.SendAndWaitForReply(request, new byte[] { 52, 51 });
						if (SshSession.GetMessageType(reply) != 51)
						{
							this.password = newPassword[0];
						}
					}
					if (this.doNotRepeatAuthMethods)
					{
						attempted[2] = true;
					}
				}
				else if (StringUtil.ContainsIgnoreCase(methods, "keyboard-interactive") && (!attempted[4]))
				{
					methodName = "Keyboard-Interactive";
					this.LogInfo("Attempting keyboard-interactive authentication.");

					// Opens with two empty strings. Each 60 reply is a round of prompts, answered
					// in order in one 61 message.
					request.WriteString("keyboard-interactive", "US-ASCII");
					request.WriteString("");
					request.WriteString("");
					reply = this.SendAndWaitForReply(request, new byte[] { 52, 60, 51 });
					while (SshSession.GetMessageType(reply) == 60)
					{
						string name = reply.ReadString();
						string instruction = reply.ReadString();
						reply.ReadString();
						// A round with no prompts still shows the name and instruction to the
						// listener and answers with a count of zero.
						int promptCount = reply.ReadInt32();

						var response = new string[] { "" }; // response.

						request = CreateMessage(61);
						request.WriteInt32(promptCount);
						if (promptCount == 0)
						{
							NotifyPromptInput(name, instruction, "", response, false);
						}
						else
						{
							for (var i = 0; i < promptCount; i++)
							{
								var prompt = reply.ReadString(); // string prompt
								bool echo = reply.ReadBoolean(); //bool echo

								// The prompt is lowercased and trimmed before matching
								// passwordPrompt, also lowercased, so "Password: " is matched as
								// "password:". A match pre-fills the stored password before the
								// listener sees it.
								string normalizedPrompt = prompt.ToLower(System.Globalization.CultureInfo.InvariantCulture).Trim();
								// Generally, you can use fallback password authentication to supply the password to a keyboard-interactive which prompts the user as "password"
								if (FileMaskMatcher.Matches(normalizedPrompt, this.passwordPrompt.ToLower(System.Globalization.CultureInfo.InvariantCulture)))
								{
									response[0] = this.password;
								}
								NotifyPromptInput(name, instruction, prompt, response, echo);
								if (response[0] == null)
								{
									response[0] = ""; // empty response
								}
								request.WriteString(response[0]); // string response
								response[0] = ""; // Clear
							}
						}
						reply = this.SendAndWaitForReply(request, new byte[] { 52, 60, 51 });
					}
					if (this.doNotRepeatAuthMethods)
					{
						attempted[4] = true;
					}
				}
				else
				{
					// Reached when no remaining method fits the credentials; the message lists
					// what the server offers.
					string unavailable = "Cannot authenticate with provided credentials. The following authentication methods are available for this user: " + methodList + ".";
					throw new EdiException(1032, unavailable);
				}

				// A failure reply refreshes methodList. Partial success just loops on with the new
				// list. A full failure tries, in order: one more password try with a prompt,
				// keyboard-interactive (both when fallbackKeyboardAuth is set), password
				// (fallbackPasswordAuth), then any untried usable method (tryAllAuthMethods).
				// Otherwise it throws 1032. These checks use methods, the list split at the start
				// of the pass.
				if (SshSession.GetMessageType(reply) == 51)
				{
					methodList = reply.ReadString();
					var partialSuccess = reply.ReadBoolean();
					if (!partialSuccess)
					{
						if (this.fallbackKeyboardAuth && StringUtil.ContainsIgnoreCase(methods, "password") && attempted[2] && (!passwordRetry))
						{
							// retry password authentication
							attempted[2] = false;
							// passwordRetry allows only one extra password try, and makes that try
							// prompt for the password.
							passwordRetry = true;
							continue;
						}
						else if (this.fallbackKeyboardAuth && StringUtil.ContainsIgnoreCase(methods, "keyboard-interactive") && (!attempted[4]))
						{
							// retry keyboard authentication
							this.LogInfo(methodName + " authentication failed. Attemping keyboard-interactive authentication.");
							continue;
						}
						else if (this.fallbackPasswordAuth && StringUtil.ContainsIgnoreCase(methods, "password") && (!attempted[2]))
						{
							// retry password authentication
							this.LogInfo(methodName + " authentication failed. Attemping Password authentication.");
							continue;
						}
						else if (this.tryAllAuthMethods && ((StringUtil.ContainsIgnoreCase(methods, "password") && (!attempted[2]) && (this.password != null && this.password.Length > 0)) ||
							(StringUtil.ContainsIgnoreCase(methods, "publickey") && (!attempted[3]) && (this.GetLocalKeyType() != 0 || this.pageantAuthMode == 2 || pageantWindow != IntPtr.Zero)) ||
							(StringUtil.ContainsIgnoreCase(methods, "gssapi-with-mic") && (!attempted[5]) && EmptyBytes.GssApiEnabled && (GetEncryptionAlgorithmList() == 5)) ||
							(StringUtil.ContainsIgnoreCase(methods, "keyboard-interactive") && (!attempted[4]))))
						{
							// retry with another authentication method
							this.LogInfo(methodName + " authentication failed.");
							continue;
						}
						else
						{
							// authentication failed with no other alternatives available
							string reason = "";
							// After a failed public key attempt, the error names a reason when no
							// configured signature algorithm appears in the server's list.
							if (methodName.Equals("Public key") && this.remoteSignatureAlgorithms.Length > 0)
							{
								// Check for a loading error - mutually supported signing algorithm(s)
								bool found = false;
								string[] clientAlgorithms = StringUtil.Tokenize(base.GetSignatureAlgorithmList(), ",", true, true);
								string[] serverAlgorithms = StringUtil.Tokenize(this.remoteSignatureAlgorithms, ",", true, true);
								for (int i = 0; i < clientAlgorithms.Length; i++)
								{
									string algorithm = clientAlgorithms[i].Trim();
									if (!(StringUtil.ContainsIgnoreCase(serverAlgorithms, algorithm)))
									{
										continue;
									}
									found = true;
									break;
								}
								if (!(found))
								{
									reason = "no mutually supported public key signature algorithms (client: " + StringUtil.Join(",", clientAlgorithms)
																						 + " server: " + this.remoteSignatureAlgorithms + ")";
								}
							}
							string failure = methodName + " authentication failed. The following authentication methods are available for this user: " + methodList + ".";
							if (reason.Length > 0)
							{
								failure += " Possible reason: " + reason;
							}
							this.LogInfo(failure);
							throw new EdiException(1032, failure);
						}
					}
				}
				// Logged after every pass that did not end in a full failure, partial success
				// included.
				this.LogInfo(methodName + " authentication succeeded.");
			}
			if (this.serverCompressionName.Equals("zlib@openssh.com"))
			{
				this.EnableCompression();
			}
			this.LogInfo("Successfully authenticated user for service \"" + service + "\".");
			channelsAllowed = true;

		}

		/// <summary>
		/// Asks for a pseudo-terminal with want-reply set and waits for a 99 or 100 reply; anything
		/// but 100 throws 1033. With inPixels the character fields are sent as 0, otherwise the
		/// pixel fields are, so 80 by 24 in characters sends 80, 24, 0, 0.
		/// </summary>
		protected internal void OpenTerminal(DataChannel2 channel, string terminalType, int width, int height, bool inPixels, string terminalModes)
		{
			int channelId = channel.GetLocalChannelId();
			this.LogInfo("Attempting to open " + terminalType + " terminal for channel [" + channelId + "].");
			ByteBuffer request = SshSession.CreateMessage(98);
			request.WriteInt32(channel.GetRemoteId());
			request.WriteString("pty-req");
			request.WriteBoolean(true);
			request.WriteString(terminalType);
			request.WriteInt32(inPixels ? 0 : width);
			request.WriteInt32(inPixels ? 0 : height);
			request.WriteInt32(inPixels ? width : 0);
			request.WriteInt32(inPixels ? height : 0);
			// The terminal modes string goes out as one blob.
			request.WriteBlob(StringUtil.ToBytes(terminalModes));
			ByteBuffer reply = this.SendAndWaitForReply(request, new byte[] { 99, 100 });
			if (SshSession.GetMessageType(reply) != 100)
			{
				string failure = "Could not open " + terminalType + " terminal for channel [" + channelId + "].";
				throw new EdiException(1033, failure);
			}
			this.LogInfo("Successfully opened " + terminalType + " terminal for channel [" + channelId + "].");
		}

		/// <summary>
		/// Sends a window-change request without asking for a reply, so it never waits for the
		/// server. The size fields use the same layout as OpenTerminal.
		/// </summary>
		protected internal void ResizeTerminal(DataChannel2 channel, int width, int height, bool inPixels)
		{
			int channelId = channel.GetLocalChannelId();
			this.LogInfo("Attempting to update terminal size for channel [" + channelId + "].");
			ByteBuffer request = SshSession.CreateMessage(98);
			request.WriteInt32(channel.GetRemoteId());
			request.WriteString("window-change");
			request.WriteBoolean(false);
			request.WriteInt32(inPixels ? 0 : width);
			request.WriteInt32(inPixels ? 0 : height);
			request.WriteInt32(inPixels ? width : 0);
			request.WriteInt32(inPixels ? height : 0);
			this.SendMessage(request);
			this.LogInfo("Successfully update terminal size for channel [" + channelId + "].");
		}

		/// <summary>
		/// Sends a channel request of the given type with want-reply set, adding the command in the
		/// session charset when one is given; anything but a 100 reply throws 1033. For the logged
		/// name, a subsystem's command comes first, so subsystem "sftp" is logged as "sftp
		/// subsystem".
		/// </summary>
		protected internal void StartSubsystem(DataChannel2 channel, string requestType, string command)
		{
			string serviceName = "";
			if (StringUtil.EqualsIgnoreCase(requestType, "subsystem") && command != null && command.Length > 0)
			{
				serviceName += command + " ";
			}
			serviceName += requestType;
			int channelId = channel.GetLocalChannelId();
			this.LogInfo("Attempting to start service \"" + serviceName + "\" on channel [" + channelId + "].");
			ByteBuffer request = SshSession.CreateMessage(98);
			request.WriteInt32(channel.GetRemoteId());
			request.WriteString(requestType);
			request.WriteBoolean(true);
			if (!(command == null || command.Length <= 0))
			{
				request.WriteString(command, this.GetCharset());
			}
			ByteBuffer reply = this.SendAndWaitForReply(request, new byte[] { 99, 100 });

			if (SshSession.GetMessageType(reply) != 100)
			{
				string failure = "Channel request failed: could not start \"" + serviceName + "\".";
				throw new EdiException(1033, failure);
			}
			this.LogInfo("Successfully started service \"" + serviceName + "\" on channel [" + channelId + "].");
		}

		/// <summary>
		/// Until kexState is 4, every packet goes to HandleKexMessage. After that, the two types
		/// below are handled here and return true, and everything else goes to the base class.
		/// </summary>
		protected internal override bool HandleMessage(ByteBuffer message)
		{
			if (this.kexState != 4)
			{
				return this.HandleKexMessage(message);
			}

			switch (SshSession.GetMessageType(message))
			{
				case 53: // SSH_MSG_USERAUTH_BANNER
					this.LogInfo("Userauth banner: " + message.ReadString("UTF-8"));
					break;
				case 64: // SSH_MSG_USERAUTH_GSSAPI_ERROR
					// Formats the two integers and the text as "(a.b) text", e.g. codes 1 and 2
					// give "(1.2) text".
					string gssError = "(" + message.ReadInt32() + "." + message.ReadInt32() + ") " + message.ReadString("UTF-8");
					OnStatusMessage(1032, gssError);
					break;
				default:
					return base.HandleMessage(message);
			}

			return true;
		}

		/// <summary>
		/// Splits the text on spaces and, only when there are exactly three tokens, returns the
		/// Base64-decoded middle token and stores the first token in algorithm[0] if a slot is
		/// given. Empty input, any other token count or a decode error gives EmptyBytes.Empty.
		/// </summary>
		protected internal byte[] ParseCertificate(string certificate, string[] algorithm)
		{
			try
			{
				if (StringUtil.IsNullOrEmpty(certificate))
				{
					return EmptyBytes.Empty;
				}
				string[] parts = StringUtil.Tokenize(certificate, " ", true, false);
				if (parts.Length != 3)
				{
					return EmptyBytes.Empty;
				}
				if (algorithm != null && (algorithm.Length > 0))
				{
					algorithm[0] = parts[0];
				}
				return StringUtil.FromBase64(parts[1]);
			}
			catch (System.Exception)
			{
				return EmptyBytes.Empty;
			}
		}

		/// <summary>
		/// Starts a new context for GSS key exchange. It resolves the realm, logs in with
		/// user@realm and the password if one is set, and acquires credentials for the service
		/// principal. Then it makes a client token from gssServerToken, which is null on the first
		/// call. ProcessKexInit calls it, and HandleKexMessage calls it again for each server
		/// token, each time replacing gssContext.
		/// </summary>
		private void InitGssKeyExchange()
		{
			this.gssContext = new GssapiContext();
			bool isKerberos = true;
			string realm = this.kerberosRealm;
			this.gssContext.SetMechanism("Kerberos");
			isKerberos = this.gssContext.IsKerberos();

			var currentPassword = GetCompressionAlgorithmList();
			var hasPassword = (currentPassword != null && (currentPassword.Length > 0));

			if (isKerberos && (realm == null || realm.Length == 0))
			{
				if (!(GetServicePrincipal() != null && GetServicePrincipal().Length != 0 && !hasPassword))
				{
					LogInfo("Looking up default Kerberos Realm.");
					realm = this.gssContext.GetDefaultRealm(null); // Fills in the Realm with the current system's Realm
				}
			}

			if (realm != null && (realm.Length > 0))
			{
				LogInfo("Using Kerberos Realm '" + realm + "'.");
			}

			if (hasPassword)
			{
				this.gssContext.Login(this.GetCompressionAlgorithms() + (isKerberos ? "@" + realm : ""), null, currentPassword); // Authenticates the user using the krb5 framework
			}

			var principal = this.GetServicePrincipal();
			if (isKerberos && (principal == null || principal.Length == 0))
			{
				principal = "host/" + GetPeerName() + "@" + realm;
			}

			if (isKerberos)
			{
				LogInfo("Acquiring client Kerberos credentials with service principal '" + principal + "'.");
			}

			this.gssContext.AcquireCredentials(principal, false); // Request target acquires an access token of the client
			this.gssClientToken = null;
			LogInfo("Calling InitializeSecurityContext." + (gssServerToken != null ? " Server Token has " + gssServerToken.Length + " bytes." : ""));
			this.gssContext.InitializeSecurityContext(principal, this.kerberosDelegation, false, this.gssServerToken, out this.gssClientToken);
			LogInfo("Authenticating with username '" + this.gssContext.GetUserName() + "'.");
		}

		/// <summary>
		/// Reuses gssContext from the key exchange, repeating the realm, login, credential and
		/// context steps, and signs data with GetMic. It also overwrites gssClientToken.
		/// </summary>
		private byte[] ComputeGssKeyExchangeMic(byte[] data)
		{
			byte[] mic = null;
			bool isKerberos = true;
			string realm = this.kerberosRealm;

			isKerberos = this.gssContext.IsKerberos();

			var currentPassword = GetCompressionAlgorithmList();
			var hasPassword = (currentPassword != null && (currentPassword.Length > 0));

			if (isKerberos && (realm == null || realm.Length == 0))
			{
				if (!(GetServicePrincipal() != null && GetServicePrincipal().Length != 0 && !hasPassword))
				{
					this.LogInfo("Looking up default Kerberos Realm.");
					realm = this.gssContext.GetDefaultRealm(null); // Fills in the Realm with the current system's Realm
				}
			}

			if (realm != null && (realm.Length > 0))
			{
				LogInfo("Using Kerberos Realm '" + realm + "'.");
			}

			if (hasPassword)
			{
				this.gssContext.Login(this.GetCompressionAlgorithms() + (isKerberos ? "@" + realm : ""), null, currentPassword); // Authenticates the user using the krb5 framework
			}

			var principal = GetServicePrincipal();
			if (isKerberos && (principal == null || principal.Length == 0))
			{
				principal = "host/" + GetPeerName() + "@" + realm;
			}

			if (isKerberos)
			{
				LogInfo("Acquiring client Kerberos credentials with service principal '" + principal + "'.");
			}

			this.gssContext.AcquireCredentials(principal, false); // Request target acquires an access token of the client
			LogInfo("Calling InitializeSecurityContext." + (gssServerToken != null ? " Server Token has " + gssServerToken.Length + " bytes." : ""));
			this.gssContext.InitializeSecurityContext(principal, this.kerberosDelegation, false, this.gssServerToken, out this.gssClientToken);
			LogInfo("Authenticating with username '" + this.gssContext.GetUserName() + "'.");
			LogInfo("Signing GSSAPI MIC packet.");
			mic = this.gssContext.GetMic(data);
			return mic;
		}

		/// <summary>
		/// Talks to the agent in two rounds, each through a new 8192-byte named mapping. First it
		/// asks for the key list and offers each key to the server until one gets a 60 reply; then
		/// it has the agent sign the userauth data for that key and sends the signature. Every
		/// failure throws, and AuthenticateUser handles it according to pageantAuthMode.
		/// </summary>
		private ByteBuffer AuthenticateWithPageant(string service, ByteBuffer reply)
		{
			string keyType = "";
			byte[] keyBlob = null;
			byte[] encodedKey = null;
			IntPtr mapping = IntPtr.Zero;
			IntPtr readView = IntPtr.Zero;
			var pageantWindow = FindWindow("Pageant", "Pageant");
			if (pageantWindow == IntPtr.Zero)
			{
				throw new EdiException("Pageant is not running");
			}

			try
			{
				//Create the file mapping
				var mapName = System.IO.Path.GetRandomFileName();
				// The mapping gets a random name, and only that name is sent to the agent window.
				mapping = CreateFileMapping(new IntPtr(-1), 0, (uint)0x04, 0, 8192, mapName);

				if (mapping == IntPtr.Zero)
				{
					throw new EdiException("Failed to CreateFileMapping.");
				}

				// Write the query
				IntPtr writeView = IntPtr.Zero;
				try
				{
					writeView = MapViewOfFile(mapping, (uint)0x0002, 0, 0, 8192);
					if (writeView == IntPtr.Zero)
					{
						throw new EdiException("Failed to MapViewOfFile for hWrite.");
					}
					// The header is a big-endian length of 8188 (8 * 1024 - 4), followed by the
					// request byte at offset 4.
					System.Runtime.InteropServices.Marshal.WriteInt32(writeView, 0, System.Net.IPAddress.NetworkToHostOrder(8 * 1024 - 4));
					System.Runtime.InteropServices.Marshal.WriteByte(writeView, 4, 11);
				}
				finally
				{
					if (writeView != IntPtr.Zero)
					{
						UnmapViewOfFile(writeView);
						writeView = IntPtr.Zero;
					}
				}

				// Send the query
				CopyDataStruct copyData = new CopyDataStruct();
				if (IntPtr.Size == 4)
				{
					copyData.DataId = new IntPtr(-2142351174);
				}
				else
				{
					copyData.DataId = new IntPtr(2152616122L);
				}
				// The size counts the terminating zero that StringToCoTaskMemAnsi adds after the
				// name.
				copyData.DataSize = mapName.Length + 1;

				try
				{
					copyData.DataPointer = System.Runtime.InteropServices.Marshal.StringToCoTaskMemAnsi(mapName);
					// The send returns only after the window has handled the message, so the reply
					// can be read from the mapping straight after.
					SendWindowMessage(pageantWindow, 0x4a, IntPtr.Zero, ref copyData);
				}
				finally
				{
					if (copyData.DataPointer != IntPtr.Zero)
					{
						System.Runtime.InteropServices.Marshal.FreeCoTaskMem(copyData.DataPointer);
						copyData.DataPointer = IntPtr.Zero;
					}
				}

				// Read the query
				readView = MapViewOfFile(mapping, (uint)0x0004, 0, 0, 8192);
				if (readView == IntPtr.Zero)
				{
					throw new EdiException("Failed to MapViewOfFile for hRead.");
				}

				// The reply is checked by its type byte at offset 4; any other value is reported
				// as no response.
				if (System.Runtime.InteropServices.Marshal.ReadByte(readView, 4) != 12)
				{
					throw new EdiException("No response from Pageant. Verify this application and Pageant are running under the same user account.");
				}

				// Converts the big-endian key count to host order; the key entries start at offset
				// 9.
				int keyCount = System.Net.IPAddress.HostToNetworkOrder(System.Runtime.InteropServices.Marshal.ReadInt32(readView, 5));
				if (keyCount == 0)
				{
					throw new EdiException("No keys are available from Pageant.");
				}

				int offset = 9;

				// Each entry is a length-prefixed key blob followed by a length-prefixed comment,
				// and ReadPageantLength rejects lengths that would run past the view. Example: a
				// 51-byte blob at offset 9 has its data at 13 to 63, and the comment length at 64.
				for (int keyIndex = 0; keyIndex < keyCount; keyIndex++)
				{
					int blobLength = ReadPageantLength(readView, offset, 8192);
					offset += 4;
					keyBlob = new byte[blobLength];
					for (int b = 0; b < blobLength; b++)
					{
						keyBlob[b] = System.Runtime.InteropServices.Marshal.ReadByte(readView, offset + b);
					}
					offset += blobLength;

					int commentLength = ReadPageantLength(readView, offset, 8192);
					offset += 4;
					byte[] commentBytes = new byte[commentLength];
					for (int b = 0; b < commentLength; b++)
					{
						commentBytes[b] = System.Runtime.InteropServices.Marshal.ReadByte(readView, offset + b);
					}
					offset += commentLength;
					string comment = StringUtil.BytesToString(commentBytes);

					// The type string at the start of the blob is sent as the algorithm name in
					// the unsigned query.
					ByteBuffer query = new ByteBuffer(keyBlob);
					keyType = query.ReadString();

					CertificateEntry key = new CertificateEntry(10, keyBlob, "", "");
					encodedKey = this.EncodeHostKeyBlob(key);

					query = SshSession.CreateMessage(50);
					query.WriteString(this.userName, "UTF-8");
					query.WriteString(service, "US-ASCII");
					query.WriteString("publickey", "US-ASCII");
					query.WriteBoolean(false);
					query.WriteString(keyType);
					query.WriteBlob(encodedKey);

					// The loop stops at the first key the server would accept; if none is
					// accepted, reply holds the last answer and the method throws below.
					reply = this.SendAndWaitForReply(query, new byte[] { 60, 51, 52 });
					if (SshSession.GetMessageType(reply) == 60)
					{
						break;
					}
				}
			}
			finally
			{
				if (readView != IntPtr.Zero)
				{
					UnmapViewOfFile(readView);
					readView = IntPtr.Zero;
				}
				if (mapping != IntPtr.Zero)
				{
					CloseHandle(mapping);
					mapping = IntPtr.Zero;
				}
			}

			// Second round: builds the signed request for the accepted key and its signed data,
			// then checks that 13 header bytes plus the key and the data fit in 8192.
			if (reply != null && SshSession.GetMessageType(reply) == 60)
			{
				ByteBuffer request = SshSession.CreateMessage(50);
				request.WriteString(this.userName, "UTF-8");
				request.WriteString(service, "US-ASCII");
				request.WriteString("publickey", "US-ASCII");
				request.WriteBoolean(true);
				request.WriteString(keyType);
				request.WriteBlob(encodedKey);

				var signedData = new ByteBuffer();
				signedData.WriteBlob(this.GetSessionId());
				signedData.WriteRaw(request.GetBytesFrom(5));
				var dataToSign = signedData.ToArray();
				// Example: a 279-byte key with 300 bytes of data needs 13 + 279 + 300 = 592 bytes.
				if (13 + keyBlob.Length + dataToSign.Length > 8192)
				{
					throw new EdiException("Pageant sign request is too large.");
				}
				try
				{
					// Create the file mapping
					var mapName = System.IO.Path.GetRandomFileName();
					mapping = CreateFileMapping(new IntPtr(-1), 0, (uint)0x04, 0, 8192, mapName);

					if (mapping == IntPtr.Zero)
					{
						throw new EdiException("Failed to CreateFileMapping.");
					}

					// Write the query
					IntPtr writeView = IntPtr.Zero;
					try
					{
						writeView = MapViewOfFile(mapping, (uint)0x0002, 0, 0, 8192);
						if (writeView == IntPtr.Zero)
						{
							throw new EdiException("Failed to MapViewOfFile for hWrite.");
						}
						// Layout: length, request byte, then the key length and key bytes from
						// offset 9, then the data length and data bytes straight after the key.
						System.Runtime.InteropServices.Marshal.WriteInt32(writeView, 0, System.Net.IPAddress.NetworkToHostOrder(8 * 1024 - 4));
						System.Runtime.InteropServices.Marshal.WriteByte(writeView, 4, 13); // 13 Sign request

						System.Runtime.InteropServices.Marshal.WriteInt32(writeView, 5, System.Net.IPAddress.NetworkToHostOrder(keyBlob.Length));	// Public key blob
						for (int b = 0; b < keyBlob.Length; b++)
						{
							System.Runtime.InteropServices.Marshal.WriteByte(writeView, 9 + b, keyBlob[b]);
						}
						System.Runtime.InteropServices.Marshal.WriteInt32(writeView, 9 + keyBlob.Length, System.Net.IPAddress.NetworkToHostOrder(dataToSign.Length));	// Data
						for (int b = 0; b < dataToSign.Length; b++)
						{
							System.Runtime.InteropServices.Marshal.WriteByte(writeView, 13 + keyBlob.Length + b, dataToSign[b]);
						}
					}
					finally
					{
						if (writeView != IntPtr.Zero)
						{
							UnmapViewOfFile(writeView);
							writeView = IntPtr.Zero;
						}
					}

					// Send the query
					CopyDataStruct copyData = new CopyDataStruct();
					if (IntPtr.Size == 4)
					{
						copyData.DataId = new IntPtr(-2142351174);
					}
					else
					{
						copyData.DataId = new IntPtr(2152616122L);
					}
					copyData.DataSize = mapName.Length + 1;

					try
					{
						copyData.DataPointer = System.Runtime.InteropServices.Marshal.StringToCoTaskMemAnsi(mapName);
						SendWindowMessage(pageantWindow, 0x4a, IntPtr.Zero, ref copyData);
					}
					finally
					{
						if (copyData.DataPointer != IntPtr.Zero)
						{
							System.Runtime.InteropServices.Marshal.FreeCoTaskMem(copyData.DataPointer);
							copyData.DataPointer = IntPtr.Zero;
						}
					}

					// Read the query
					readView = MapViewOfFile(mapping, (uint)0x0004, 0, 0, 8192);
					if (readView == IntPtr.Zero)
					{
						throw new EdiException("Failed to MapViewOfFile for hRead.");
					}
					if (System.Runtime.InteropServices.Marshal.ReadByte(readView, 4) != 14)
					{
						throw new EdiException("No response from Pageant. Verify this application and Pageant are running under the same user account.");
					}

					// The signature is a length-prefixed blob at offset 5; it is copied out and
					// added to the request as a blob.
					int signatureLength = ReadPageantLength(readView, 5, 8192);
					byte[] signature = new byte[signatureLength];
					for (int b = 0; b < signatureLength; b++)
					{
						signature[b] = System.Runtime.InteropServices.Marshal.ReadByte(readView, 9 + b);
					}
					request.WriteBlob(signature);

					reply = this.SendAndWaitForReply(request, new byte[] { 52, 51 });
					// Anything other than success throws here, a partial success included.
					if (SshSession.GetMessageType(reply) != 52)
					{
						throw new EdiException("Sign get response SSH_MSG_USERAUTH_FAILURE.");
					}

					ByteBuffer result = reply; // Authentication Success
					return result;
				}
				finally
				{
					if (readView != IntPtr.Zero)
					{
						UnmapViewOfFile(readView);
						readView = IntPtr.Zero;
					}
					if (mapping != IntPtr.Zero)
					{
						CloseHandle(mapping);
						mapping = IntPtr.Zero;
					}
				}
			}
			else
			{
				throw new EdiException("Pageant does not contain the required key.");
			}

		}

		/// <summary>
		/// Reads a big-endian length at offset, checking that the field and the length both stay
		/// inside the view. Example: at offset 100 in 8192 bytes, the largest allowed length is
		/// 8192 - 100 - 4 = 8088; negative or larger values throw.
		/// </summary>
		private static int ReadPageantLength(IntPtr view, int offset, int viewSize)
		{
			if (offset < 0 || offset > viewSize - 4)
			{
				throw new EdiException("Invalid response from Pageant.");
			}
			int length = System.Net.IPAddress.HostToNetworkOrder(System.Runtime.InteropServices.Marshal.ReadInt32(view, offset));
			if (length < 0 || length > viewSize - offset - 4)
			{
				throw new EdiException("Invalid response from Pageant.");
			}
			return length;
		}

		/// <summary>
		/// Turns seconds since the Unix epoch into "yyyy-MM-dd HH:mm:ss" text for the expiry log
		/// line.
		/// </summary>
		private string FormatUnixTime(long seconds)
		{
			MessageOriginator time = new MessageOriginator("19700101000000+00:00").AddSeconds((int)seconds);
			string formatted = time.Format("yyyy-MM-dd HH:mm:ss");
			return formatted;
		}

		/// <summary>
		/// Reads an RSA host certificate and returns a table with HostKey, CAKey and Result ("True"
		/// or "False"). Defaults are stored first, so a parse error still returns the original blob
		/// and an empty CA key. Result becomes False when the integer read into serial is not 2,
		/// the peer name is not among the principals, the current time is outside the validity
		/// window, or the CA signature fails.
		/// </summary>
		protected internal System.Collections.Hashtable ParseSignedHostKey(byte[] blob)
		{
			System.Collections.Hashtable result = new System.Collections.Hashtable();
			CollectionUtil.Put(result, "HostKey", blob);
			CollectionUtil.Put(result, "CAKey", EmptyBytes.Empty);
			CollectionUtil.Put(result, "Result", "True");
			try
			{
				ByteBuffer reader = new ByteBuffer(blob);
				string keyType = reader.ReadString();
				byte[] hostKey = reader.ReadBlob(); // SshHostKey
				byte[] exponent = reader.ReadBlob(); // Exponent
				byte[] modulus = reader.ReadBlob(); // Modulus
				byte[] nonce = reader.ReadRaw(8); // nonce
				int serial = reader.ReadInt32(); // Certificate type
				string keyId = reader.ReadString(); // Key ID
				byte[] principals = reader.ReadBlob(); // SshPrincipals
				long validAfter = reader.ReadInt64(); // ValidAfter
				long validBefore = reader.ReadInt64(); // ValidBefore
				byte[] criticalOptions = reader.ReadBlob(); // Critical Options
				byte[] extensions = reader.ReadBlob(); // Extensions
				byte[] reserved = reader.ReadBlob(); // Unknown
				byte[] caKey = reader.ReadBlob(); // SshCAKey

				ByteBuffer caReader = new ByteBuffer(caKey);
				string caKeyType = caReader.ReadString(); // CAKey type
				byte[] caExponent = caReader.ReadBlob(); // CAKey Exponent
				byte[] caModulus = caReader.ReadBlob(); // CAKey Modulus

				// Validity is compared as unsigned, so a validBefore of -1 (all bits set) puts no
				// upper limit on validity.
				long now = StringUtil.CurrentUnixTime();
				if (serial != 2 || !CertificateHasPrincipal(principals, this.GetPeerName()))
				{
					CollectionUtil.Put(result, "Result", "False");
					LogInfo("The server host key certificate is not a host certificate for this host.");
				}
				else if (!((ulong)now >= (ulong)validAfter && (ulong)now <= (ulong)validBefore))
				{
					CollectionUtil.Put(result, "Result", "False");
					LogInfo("The server host key is expired.(valid after: " + FormatUnixTime(validAfter) + "  valid before: " + FormatUnixTime(validBefore) + ").");
				}
				else
				{
					// The signed data is every byte from the start of the blob up to the
					// signature, re-read after rewinding.
					int signedLength = reader.GetPosition();
					reader.Rewind();
					byte[] signedData = reader.ReadRaw(signedLength);
					byte[] signatureBlob = reader.ReadBlob(); // Signature

					caReader = new ByteBuffer(signatureBlob);
					string signatureType = caReader.ReadString();
					byte[] signature = caReader.ReadBlob();

					// The hash follows the signature type: rsa-sha2-512 gives SHA512, rsa-sha2-256
					// gives SHA256, and anything else SHA1.
					string hashName = StringUtil.EqualsIgnoreCase(signatureType, "rsa-sha2-512") ? "SHA512" :
						(StringUtil.EqualsIgnoreCase(signatureType, "rsa-sha2-256") ? "SHA256" : "SHA1");
					byte[] digest = RsaCipher.Hash(hashName, signedData);
					System.Security.Cryptography.RSAParameters parameters = new System.Security.Cryptography.RSAParameters
					{
						Exponent = caExponent,
						Modulus = caModulus
					};
					RsaCipher verifier = new RsaCipher();
					verifier.ImportParameters(parameters);
					if (!verifier.VerifyHash(signature, digest, hashName))
					{
						LogInfo("Failed to verify signed host key.");
						CollectionUtil.Put(result, "Result", "False");
					}
				}

				// The returned host key is a plain ssh-rsa blob rebuilt from the exponent and
				// modulus, which is why HandleDhReply verifies with ssh-rsa.
				ByteBuffer rsaKey = new ByteBuffer();
				rsaKey.WriteString("ssh-rsa");
				rsaKey.WriteBlob(exponent);
				rsaKey.WriteBlob(modulus);
				CollectionUtil.Put(result, "HostKey", rsaKey.ToArray());
				CollectionUtil.Put(result, "CAKey", caKey);
			}
			catch (System.Exception error)
			{
				LogInfo("Failed to parse signed host key: " + EdiException.GetErrorMessage(error));
				CollectionUtil.Put(result, "Result", "False");
			}

			return result;
		}

		/// <summary>
		/// An empty principal list matches any host; otherwise the blob is read as consecutive
		/// strings and compared with host, ignoring case.
		/// </summary>
		private bool CertificateHasPrincipal(byte[] principals, string host)
		{
			if (principals == null || principals.Length == 0)
				return true;
			ByteBuffer reader = new ByteBuffer(principals);
			while (reader.GetPosition() < principals.Length)
			{
				if (string.Equals(reader.ReadString(), host, System.StringComparison.OrdinalIgnoreCase))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Routes exchange replies by method family and enforces their order through kexState.
		/// Group exchange expects 31 in state 1, then 33 in state 2, ending in state 3. Plain DH
		/// and ECDH expect 31 in state 1, moving straight to 3. Out-of-order replies throw 13003,
		/// and other types go to the base class.
		/// </summary>
		private bool HandleKexMessage(ByteBuffer message)
		{
			if (AlgorithmNames.IsGroupExchange(this.keyExchangeAlgorithm))
			{
				switch (SshSession.GetMessageType(message))
				{
					case 31:
						if (this.kexState != 1)
						{
							string unexpected = "Received unexpected message SSH_MSG_KEX_DH_GEX_GROUP from server.";
							throw new EdiException(13003, unexpected);
						}
						this.HandleDhGroupReply(message);
						this.kexState = 2;
						break;
					case 33:
						if (this.kexState != 2)
						{
							string unexpected = "Received unexpected message SSH_MSG_KEX_DH_GEX_REPLY from server.";
							throw new EdiException(13003, unexpected);
						}
						this.HandleDhReply(message);
						this.kexState = 3;
						break;
					default:
						return base.HandleMessage(message);
				}
			}
			else if (AlgorithmNames.IsGssKeyExchange(this.keyExchangeAlgorithm))
			{
				// In GSS exchange, 31 carries a server token that is answered with a new client
				// token, and 33 stores the host key blob. 32 finishes the exchange, deriving the
				// keys only when it carries a MIC token. 34 is an error that aborts with 13003.
				switch (SshSession.GetMessageType(message))
				{
					case 31:
						this.gssServerToken = message.ReadBlob();
						this.InitGssKeyExchange();
						message = SshSession.CreateMessage(31);
						message.WriteBlob(gssClientToken);
						this.SendMessage(message, true);
						break;
					case 33:
						this.serverHostKeyBlob = message.ReadBlob();
						break;
					case 32:
						if (AlgorithmNames.IsGssEcdh(this.keyExchangeAlgorithm))
						{
							this.ReceiveKexValue(message.ReadBlob());
						}
						else
						{
							this.ReceiveKexValue(new BigNumber(1, message.ReadBlob()));
						}
						message.ReadString(); // Host (UTF-8)
						bool hasMic = message.ReadBoolean();
						if (hasMic)
						{
							this.gssServerToken = message.ReadBlob();
							this.kexState = 3;
							this.DeriveSessionKeys();
							if (!this.sendLocalKeysAfterRemoteKeys)
							{
								this.SendLocalKeys();
							}
						}
						break;
					case 34:
						message.ReadInt32(); // Error Code
						message.ReadInt32(); // Message Count
						string errorMessage = message.ReadString(); // Message (US-ASCII)
						message.ReadString(); // Language tag (US-ASCII)
						throw new EdiException(13003, "GSS Key exchange error: " + errorMessage);
					default:
						return base.HandleMessage(message);
				}
			}
			else
			{
				switch (SshSession.GetMessageType(message))
				{
					case 31:
						if (this.kexState != 1)
						{
							string unexpected = "Received unexpected message SSH_MSG_KEXDH_REPLY from server.";
							throw new EdiException(13003, unexpected);
						}
						this.HandleDhReply(message);
						this.kexState = 3;
						break;
					default:
						return base.HandleMessage(message);
				}
			}
			return true;
		}

		/// <summary>
		/// Hook called before each reconnect attempt; setting cancel[0] switches reconnection off.
		/// </summary>
		protected internal virtual void OnReconnectStatus(string host, int port, int attempt, int remaining, int maxAttempts, int interval, int code, int reserved, bool[] cancel)
		{

		}

		public override void OnConnected(int code, string description)
		{
			base.OnConnected(code, description);
			if (this.connectionEvents != null)
			{
				this.connectionEvents.FireConnected(code, description);
			}
		}

		/// <summary>
		/// The extra argument is not forwarded to the listener.
		/// </summary>
		public override void OnAuthPrompt(string message, int code, string detail, string extra)
		{
			if (this.connectionEvents != null)
			{
				this.connectionEvents.FireAuthPrompt(message, code, detail);
			}
		}

		/// <summary>
		/// Fires Disconnected after the base close, blocks channel use until the next
		/// authentication and empties the channel table.
		/// </summary>
		public override void OnClosed(int code, string description)
		{
			base.OnClosed(code, description);
			if (this.connectionEvents != null)
			{
				this.connectionEvents.FireDisconnected(code, description);
			}
			this.channelsAllowed = false;

			var channels = this.GetChannels();
			var keys = CollectionUtil.GetKeyEnumerator(channels);
			while (keys.MoveNext())
			{
				var channelId = (string)keys.Current;
				channels.Remove(channelId);
			}
		}

		public override void OnStatusMessage(int code, string description)
		{
			if (this.connectionEvents != null)
			{
				this.connectionEvents.FireStatusMessage(code, description);
			}
		}

		protected internal override void OnChannelOpened(DataChannel2 channel)
		{
			if (this.connectionEvents != null)
			{
				this.connectionEvents.FireChannelOpened(channel.GetLocalChannelId() + "");
			}
		}

		protected internal override void OnChannelClosed(DataChannel2 channel)
		{
			if (this.connectionEvents != null)
			{
				this.connectionEvents.FireChannelClosed(channel.GetLocalChannelId() + "");
			}
		}

		protected internal override void OnChannelDataEnd(DataChannel2 channel)
		{
			if (this.connectionEvents != null)
			{
				this.connectionEvents.FireChannelDataEnd(channel.GetLocalChannelId() + "");
			}
		}

		/// <summary>
		/// Hands the listener the next blob, read from the message's current position.
		/// </summary>
		protected internal override void OnChannelRequest(DataChannel2 channel, ByteBuffer message)
		{
			if (this.connectionEvents != null)
			{
				this.connectionEvents.FireChannelRequest(channel.GetChannelArgs(), message.ReadBlob());
			}
		}

		/// <summary>
		/// The listener decides through accept[0]; with no listener, the value passed in stands.
		/// </summary>
		protected internal override void HandleChannelRequest(DataChannel2 channel, string requestType, ByteBuffer message, bool[] accept)
		{
			if (this.connectionEvents != null)
			{
				this.connectionEvents.FireHandleChannelRequest(channel.GetChannelArgs(), requestType, message.ToArray(), accept);
			}
		}

		protected internal override void OnChannelRequestUnhandled(DataChannel2 channel, string requestType, ByteBuffer message)
		{
			if (this.connectionEvents != null)
			{
				this.connectionEvents.FireChannelRequestUnhandled(channel.GetChannelArgs(), requestType, message.ToArray());
			}
		}

		protected internal override void OnChannelReady(DataChannel2 channel)
		{
			if (this.connectionEvents != null)
			{
				this.connectionEvents.FireChannelReady(channel.GetChannelArgs());
			}
		}

		protected internal virtual void NotifyCredentialPrompt(string[] data)
		{
			if (this.userEvents != null)
			{
				this.userEvents.FireCredentialPrompt(data);
			}
		}

		/// <summary>
		/// The listener can accept or reject the host key through accept[0]; HandleDhReply throws
		/// 1030 if it ends false.
		/// </summary>
		protected internal virtual void NotifyHostKeyVerify(byte[] hostKey, string fingerprint, string algorithm, string certSubject, string certIssuer, string status, bool[] accept)
		{
			if (this.userEvents != null)
			{
				this.userEvents.FireHostKeyVerify(hostKey, fingerprint, algorithm, certSubject, certIssuer, status, accept);
			}
		}

		protected internal override void WriteDebugLog(string message)
		{
			if (this.userEvents != null)
			{
				this.userEvents.FireDebugLog(message);
			}
		}

		public override void NotifyStatus(int level, string message, string category)
		{
			if (this.userEvents != null)
			{
				this.userEvents.FireStatus(level, message, category);
			}
		}

		protected internal virtual void NotifyPromptInput(string name, string instruction, string prompt, string[] response, bool echo)
		{
			if (this.userEvents != null)
			{
				this.userEvents.FirePromptInput(name, instruction, prompt, response, echo);
			}
		}

		protected internal override void ApproveChannelOpen(string channelType, string origin, byte[] data, bool[] accept)
		{
			if (this.connectionEvents != null)
			{
				this.connectionEvents.FireApproveChannelOpen(channelType, origin, data, accept);
			}
		}
	}
}
