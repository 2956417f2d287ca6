/*
 * Drives the client side of an SSH session on top of SshSession. It connects and logs off under
 * SyncRoot. During key exchange it sends the client's half and checks the server's reply and host
 * key. It then authenticates the user by walking the server's method list until a success reply
 * arrives. Settings come in through ConfigureOption or the setters, and ResetSettings restores
 * them to defaults at construction and on disconnect. OnIdle drives automatic reconnection through
 * ReconnectWithRetries and TryReconnect, and events, prompts, log lines and host key decisions go
 * to the optional event and prompt sinks taken from the target.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Net.Security;
using System.Runtime.InteropServices;
using System.Threading;
namespace ConnectionProperties {
	/// <summary>
	/// Client specialization of SshSession. Its fields hold per-connection settings, which
	/// ResetSettings restores, plus transient state used only during key exchange, authentication
	/// or reconnection.
	/// </summary>
	internal class SshClientSession : SshSession
	{
		/// <summary>
		/// Windows calls used by AuthenticateWithPageant to pass requests to a running Pageant
		/// window through a named shared memory mapping; AuthenticateUser also uses FindWindow to
		/// detect that window.
		/// </summary>
		[DllImport("Kernel32", EntryPoint="CreateFileMapping")]
		private static extern IntPtr CreateFileMapping(IntPtr p0, uint p1, uint p2, uint p3, uint p4, string p5); 
		[DllImport("Kernel32", EntryPoint="MapViewOfFile")]
		private static extern IntPtr MapViewOfFile(IntPtr p0, uint p1, uint p2, uint p3, uint p4); 
		[DllImport("Kernel32", EntryPoint="UnmapViewOfFile")]
		private static extern Int32 UnmapViewOfFile(IntPtr p0); 
		[DllImport("Kernel32", EntryPoint="CloseHandle")]
		private static extern Int32 CloseHandle(IntPtr p0); 
		[DllImport("user32", EntryPoint="FindWindow")]
		private static extern IntPtr FindWindow(string p0, string p1); 
		[DllImport("user32", EntryPoint="SendMessage")]
		private static extern IntPtr SendMessage(IntPtr p0, Int32 p1, IntPtr p2, ref PageantCopyData p3); 
		
		/// <summary>
		/// When set, its fingerprint decides first-time host key acceptance and overrides
		/// acceptAnyHostKey whenever both fingerprints are available.
		/// </summary>
		private Certificate pinnedHostKey = null;
		/// <summary>
		/// Initial value of the acceptance flag in the first key exchange of a connection; later
		/// stages in VerifyKeyExchangeReply may change it.
		/// </summary>
		private bool acceptAnyHostKey = false;
		
		/// <summary>
		/// Comma-separated fingerprints accepted for the first host key. Entries are compared first
		/// with the fingerprint in the configured hash, then with fingerprints in SHA256, SHA1 and
		/// MD5.
		/// </summary>
		private string acceptedFingerprints = "";
		/// <summary>
		/// Text form of a CA public key. A signed RSA host certificate that ParseSignedHostKey
		/// validated and whose CA key matches this one is accepted. Setting it also reorders the
		/// public key algorithm list.
		/// </summary>
		private string serverCaKey = "";
		/// <summary>
		/// Signed user certificate text in three space-separated parts. When it is set and no agent
		/// key is in use, its key blob and algorithm replace the locally selected ones in public
		/// key authentication.
		/// </summary>
		private string signedCertificate = "";
		
		/// <summary>
		/// Credentials used in authentication. The password also feeds Kerberos credential setup
		/// and keyboard-interactive prefill, and a successful password change replaces it.
		/// </summary>
		private string userName = "";
		private string password = "";
		
		/// <summary>
		/// Host key accepted in the first exchange of a connection; later exchanges must present a
		/// key with an equal fingerprint. ResetSessionState clears it, so a new connection is
		/// treated as first contact.
		/// </summary>
		private Certificate serverHostKey = null;
		/// <summary>
		/// Pattern matched against lowercased, trimmed keyboard-interactive prompts. A matching
		/// prompt is prefilled with the stored password before the prompt sink sees it.
		/// </summary>
		private string passwordPrompt = "";
		/// <summary>
		/// Mode selector: 5 enables gssapi-with-mic, which needs Windows, and 6 replaces method
		/// selection with the custom prompt loop in AuthenticateUser. The default 2 selects neither
		/// branch.
		/// </summary>
		private int gssapiMode = 2;
		/// <summary>
		/// When true, the first authentication request names the none method, and the server's
		/// failure reply supplies the method list read in AuthenticateUser.
		/// </summary>
		private bool useNone = true;
		
		/// <summary>
		/// When true, each attempted method is marked in AuthenticateUser's tried list so it is not
		/// chosen again. When false, a method stays eligible on the next pass.
		/// </summary>
		private bool doNotRepeatAuthMethods = true;
		private string kerberosRealm = null;
		/// <summary>
		/// Passed to every GSS-API context step, both in authentication and in GSS key exchange.
		/// </summary>
		private bool kerberosDelegation = true;
		/// <summary>
		/// Lets AuthenticateUser treat a failure reply to a signed public key request as success
		/// when the reply's final byte is zero.
		/// </summary>
		private bool allowRejectedSignature = false;
		/// <summary>
		/// Selector handed to KexAlgorithms.F to build the mechanism list sent in gssapi-with-mic.
		/// </summary>
		private int gssapiMechanisms = 0;
		/// <summary>
		/// 0 disables reconnection in OnIdle. Any positive value enables it once reconnectEnabled
		/// is set. 2 also sets reconnectEnabled after a Connect that failed.
		/// </summary>
		private int autoReconnect = 0;
		/// <summary>
		/// Cap on consecutive failed reconnect attempts; zero or a negative value means no cap.
		/// </summary>
		private int maxRetryCount = 0;
		/// <summary>
		/// Seconds between reconnect attempts; ReconnectWithRetries multiplies it by 1000 to get a
		/// millisecond deadline.
		/// </summary>
		private int retryInterval = 5;
		/// <summary>
		/// Hash name for the fingerprint passed to ValidateHostKey and matched first against
		/// acceptedFingerprints.
		/// </summary>
		private string fingerprintHashAlgorithm = "SHA256";
		/// <summary>
		/// Non-null only while ValidateHostKey runs, so SSHFingerPrintMD5, SHA1 and SHA256 queries
		/// made from inside the callback can answer.
		/// </summary>
		private Certificate pendingHostKey = null;
		/// <summary>
		/// Unix time in milliseconds before which ReconnectWithRetries will not try again.
		/// </summary>
		private long nextRetryTime = 0;
		/// <summary>
		/// Consecutive failed reconnect attempts. It is reset by a successful attempt and by a
		/// failure with code 301.
		/// </summary>
		private int retryCount = 0;
		 
		/// <summary>
		/// Set after a successful connect, and by Connect when autoReconnect is 2. Cleared by
		/// logoff, by a cancelled reconnect, by a 301 failure and when the retry cap is reached.
		/// </summary>
		private bool reconnectEnabled = false;
		/// <summary>
		/// Re-entrancy guard that is true while ReconnectWithRetries is inside an attempt; it also
		/// makes OnIdle skip reconnecting.
		/// </summary>
		private bool reconnecting = false;
		/// <summary>
		/// 0 ignores Pageant. 1 uses Pageant only when there is no local signing key and a Pageant
		/// window exists, and falls back to other methods if it fails. 2 requires Pageant and
		/// rethrows its failure.
		/// </summary>
		private int pageantAuthMode = 0;
		/// <summary>
		/// After a full failure, allows one password retry with a prompted password, and a switch
		/// to keyboard-interactive if that method is not yet tried.
		/// </summary>
		private bool fallbackKeyboardAuth = false;
		/// <summary>
		/// During logoff, keep waiting after the disconnect is sent while channels remain in the
		/// table.
		/// </summary>
		private bool waitForChannelClose = true;
		/// <summary>
		/// During logoff, wait until BY() reports false instead of closing the connection locally
		/// through the base.
		/// </summary>
		private bool waitForServerDisconnect = false;
		/// <summary>
		/// True for the whole logoff block in SetConnectionState and reset in its finally clause.
		/// </summary>
		protected internal bool LoggingOff = false;
		/// <summary>
		/// After a failure, keep going while some other method is still eligible instead of
		/// throwing.
		/// </summary>
		private bool tryAllAuthMethods = false;
		/// <summary>
		/// Makes password authentication eligible with no stored password, and prompts for a
		/// password each time that method is tried.
		/// </summary>
		private bool fallbackPasswordAuth = false;
		/// <summary>
		/// Last GSS-API token produced for the server, and last token received from it, during GSS
		/// key exchange. The server token is the input to the next context step.
		/// </summary>
		private byte[] gssClientToken = null;
		private byte[] gssServerToken = null;
		/// <summary>
		/// Context shared by InitializeGssKeyExchange and ComputeGssKeyExchangeMic. The former
		/// replaces it, so the MIC is computed on the context of the latest exchange.
		/// </summary>
		private GssapiContext gssKexContext = new GssapiContext();
		/// <summary>
		/// Optional receivers taken from the target object. Each forwarding method does nothing
		/// while its sink is null.
		/// </summary>
		private ClientPromptSink promptSink = null;
		private ClientEventSink eventSink = null;

		/// <summary>
		/// The target is tested against both sink interfaces separately, so one object can serve as
		/// both. The base receives a null middle argument, and settings start at their defaults.
		/// </summary>
		public SshClientSession(object target, object context) : base(target, null, context)
		{
			if (target is ClientEventSink)
			{
				eventSink = (ClientEventSink) target;
			}
			
			if (target is ClientPromptSink)
			{
				promptSink = (ClientPromptSink) target;
			}
			
			ResetSettings();
		}

		/// <summary>
		/// Restores configuration and reconnect bookkeeping to defaults, which clears the user name
		/// and password, sets the client version string and sets PreferredDhBits to 2048. The
		/// fingerprint hash, Pageant mode, fallback flags and logoff waits are not touched here and
		/// keep their values.
		/// </summary>
		private void ResetSettings()
		{
			pinnedHostKey = null;
			acceptAnyHostKey = false;
			
			acceptedFingerprints = "";
			serverCaKey = "";
			signedCertificate = "";
			
			userName = "";
			password = "";
			
			serverHostKey = null;
			passwordPrompt = "";
			gssapiMode = 2;
			useNone = true;
			
			doNotRepeatAuthMethods = true;
			kerberosRealm = null;
			kerberosDelegation = true;
			allowRejectedSignature = false;
			gssapiMechanisms = 0;
			
			autoReconnect = 0;
			maxRetryCount = 0;
			retryInterval = 5;
			
			nextRetryTime = 0;
			retryCount = 0;
			 
			reconnectEnabled = false;
			reconnecting = false;
			SetVersionString("SSH-2.0-IPWorks SSH Client 2022");
			PreferredDhBits = 2048;
		}

		/// <summary>
		/// A sink is replaced only when the new target implements its interface; a target
		/// implementing neither interface leaves both earlier sinks in place.
		/// </summary>
		public override void SetTarget(object target)
		{
			if (target is ClientEventSink)
			{
				eventSink = (ClientEventSink) target;
			}
			
			if (target is ClientPromptSink)
			{
				promptSink = (ClientPromptSink) target;
			}
			
			base.SetTarget(target);
		}

		/// <summary>
		/// Both sink references are dropped before base.Jq runs, so nothing is forwarded from that
		/// point on.
		/// </summary>
		public override void Jq()
		{
			eventSink = null;
			promptSink = null;
			
			base.Jq();
		}
		
		/// <summary>
		/// Reports ChannelOpenAllowed, which AuthenticateUser sets after success and OnSocketError
		/// clears.
		/// </summary>
		public bool IsAuthenticated()
		{
			bool result;
			
			result = ChannelOpenAllowed;
			
			return result;
		}
		
		/// <summary>
		/// The getters from here to GetServerCaKey return raw fields, in order: autoReconnect,
		/// maxRetryCount, retryInterval, acceptAnyHostKey, userName, password, gssapiMode,
		/// gssapiMechanisms and serverCaKey. ConfigureOption uses some of them to answer name-only
		/// queries.
		/// </summary>
		public int GetSignatureAlgorithms()
		{
			int result;
			
			result = autoReconnect;
			
			return result;
		}
		
		public int GetConnectTimeout()
		{
			int result;
			
			result = maxRetryCount;
			
			return result;
		}
		
		public int GetMacAlgorithms()
		{
			int result;
			
			result = retryInterval;
			
			return result;
		}
		
		public bool GetKeepAliveCountMax()
		{
			bool result;
			
			result = acceptAnyHostKey;
			
			return result;
		}
		
		public string GetEncryptionAlgorithms()
		{
			string result;
			
			result = userName;
			
			return result;
		}
		
		public string GetPublicKeyAlgorithms()
		{
			string result;
			
			result = password;
			
			return result;
		}

		public int GetCompressionAlgorithms()
		{
			int result;
			
			result = gssapiMode;
			
			return result;
		}
		
		public int GetGssapiMechanisms()
		{
			int result;
			
			result = gssapiMechanisms;
			
			return result;
		}
		
		public string GetServerCaKey()
		{
			string result;
			
			result = serverCaKey;
			
			return result;
		}

		/// <summary>
		/// These setters store their value without checks; a new autoReconnect value is first
		/// consulted by the next Connect or idle pass.
		/// </summary>
		public void SetAutoReconnect(int value)
		{
			autoReconnect = value;
		}
		
		public void SetHostKeyAccepted(bool value)
		{
			acceptAnyHostKey = value;
		}
		
		public void SetUserName(string value)
		{
			userName = value;
		}
		
		public void SetPassword(string value)
		{
			password = value;
		}

		/// <summary>
		/// Value 5 is refused off Windows because the gssapi-with-mic branch in AuthenticateUser
		/// also requires Windows; other values are stored as given.
		/// </summary>
		public void SetGssapiMode(int value)
		{
			if (!ConfigurableBase.IsWindowsPlatform() && value == 5)
			{
				throw new PgpException(702, "GSSAPIWithMic mode is not supported on this operating system.");
			}
			
			gssapiMode = value;
		}
		
		/// <summary>
		/// Stores the mechanism selector used by gssapi-with-mic.
		/// </summary>
		public void SetMaxPacketSize(int value)
		{
			gssapiMechanisms = value;
		}
		
		public void SetServerCaKey(string value)
		{
			serverCaKey = value;
			string[] keys = GetPublicKeyList();
			ObjectList list = new ObjectList();
			int i;
			string name;
			if (!StringUtil.qR(value))
			{
				list.Add("ssh-rsa-cert-v01@openssh.com");
			}
			
			for (i = 0; i < keys.Length; i++)
			{
				name = keys[i];
				if (!StringUtil.DP(name, "ssh-rsa-cert-v01@openssh.com"))
				{
					list.Add(keys[i]);
				}
				
			}
			
			// The ObjectList is copied into a string array because SetPublicKeyList takes one.
			keys = new string[list.Count];
			for (i = 0; i < list.Count; i++)
			{
				keys[i] = (String) list[i];
			}
			
			SetPublicKeyList(keys);
		}
		
		/// <summary>
		/// Stores the hash name used for host key fingerprints.
		/// </summary>
		public void SetMacAlgorithms(string value)
		{
			fingerprintHashAlgorithm = value;
		}
		
		public string GetFingerprintHashAlgorithm()
		{
			string result;
			
			result = fingerprintHashAlgorithm;
			
			return result;
		}

		/// <summary>
		/// Base cleanup runs first, then every setting returns to its default, so credentials and
		/// host key options must be supplied again before the next Connect.
		/// </summary>
		public override void ResetOnDisconnect()
		{
			base.ResetOnDisconnect();
			ResetSettings();
		}
		
		/// <summary>
		/// Hook with an empty body, run after a reconnect that leaves BY() true.
		/// </summary>
		protected internal virtual void OnReconnected()
		{
			return;
		}

		/// <summary>
		/// Hook with an empty body that receives the error code, text, attempt number and remaining
		/// count from TryReconnect.
		/// </summary>
		protected internal virtual void OnReconnectError(int code, string description, int attempt, int remaining)
		{
			return;
		}
		
		/// <summary>
		/// Makes one reconnect attempt when BY() reports false. remaining is the number of attempts
		/// left after this one, or -1 with no cap; with maxRetryCount 3 and retryCount 0 it is 2.
		/// CheckReconnectAllowed can veto through cancel, which also disables reconnection. The
		/// connect runs under SyncRoot. A failure is reported to NotifyMessage and OnReconnectError
		/// only while BY() is still false, then rethrown wrapped so ReconnectWithRetries can count
		/// it.
		/// </summary>
		protected internal virtual void TryReconnect()
		{
			bool[] cancel;
			int remaining;
			object syncRoot = null;
			bool lockTaken;
			if (!BY())
			{
				cancel = new bool[1];
				remaining = maxRetryCount <= 0 ? -1 : maxRetryCount - retryCount - 1;
				// GetBanner() and base.GetConnectTimeout() fill the host and port slots, and
				// attempt numbers start at 1.
				CheckReconnectAllowed(GetBanner(), base.GetConnectTimeout(), retryCount + 1, remaining, maxRetryCount, retryInterval, 0, 0, cancel);
				if (cancel[0])
				{
					reconnectEnabled = false;
				}
				else
				{
					lockTaken = false;
					try
					{
						Monitor.Enter(syncRoot = SyncRoot, ref lockTaken);
						try
						{
							SetConnectionState(true);
							// retryCount is reset only when the connect left BY() true.
							if (BY())
							{
								retryCount = 0;
								OnReconnected();
							}
							
						} catch (Exception ex)
						{
							if (!BY())
							{
								NotifyMessage(PgpException.g(ex), PgpException.c(ex));
								OnReconnectError(PgpException.g(ex), PgpException.c(ex), retryCount + 1, remaining);
							}
							
							throw new PgpException(ex);
						}
						
					} finally
					{
						if (lockTaken)
						{
							Monitor.Exit(syncRoot);
						}
						
					}
					
				}
				
			}
			
		}
		
		/// <summary>
		/// Runs TryReconnect at most once per call, and only when no attempt is in progress, the
		/// cap is not reached and nextRetryTime has passed. A failure increments retryCount, and
		/// code 301 stops reconnection and clears the count. The next attempt is scheduled
		/// retryInterval seconds later in every case (5 gives 5000 ms). Reaching the cap, for
		/// example 3 of 3, disables reconnection and raises message 1037 while BY() is false.
		/// </summary>
		protected internal virtual void ReconnectWithRetries()
		{
			if (!reconnecting && !(maxRetryCount > 0 && retryCount >= maxRetryCount) && IoUtil.GetUnixMillis() >= nextRetryTime)
			{
				try
				{
					reconnecting = true;
					TryReconnect();
					// Also reached when TryReconnect returned early because BY() was true or the
					// hook cancelled.
					retryCount = 0;
				} catch (Exception ex)
				{
					retryCount++;
					if (ex is PgpException && ((PgpException) ex).w() == 301)
					{
						reconnectEnabled = false;
						retryCount = 0;
					}
					
				} finally
				{
					if (reconnectEnabled && maxRetryCount > 0 && retryCount >= maxRetryCount)
					{
						reconnectEnabled = false;
						if (!BY())
						{
							NotifyMessage(1037, "Reconnection attempts stopped. MaxRetryCount reached.");
						}
						
					}
					
					nextRetryTime = IoUtil.GetUnixMillis() + retryInterval * 1000;
					reconnecting = false;
				}
				
			}
			
		}

		/// <summary>
		/// An error from base.OnIdle is held back. When reconnection is active, the error is
		/// reported, state is reset and a reconnect is tried under SyncRoot, and the error is not
		/// rethrown; otherwise it is rethrown wrapped. With reconnection active and no error,
		/// ReconnectWithRetries still runs, and TryReconnect skips the attempt while BY() is true.
		/// </summary>
		internal override void OnIdle(int timeout)
		{
			object syncRoot = null;
			Exception error = null;
			bool lockTaken;
			try
			{
				base.OnIdle(timeout);
			} catch (Exception ex)
			{
				error = ex;
			}
			
			if (!(reconnecting || !reconnectEnabled || autoReconnect <= 0))
			{
				if (error != null)
				{
					NotifyMessage(PgpException.g(error), PgpException.c(error));
					ResetState();
				}
				
				lockTaken = false;
				try
				{
					Monitor.Enter(syncRoot = SyncRoot, ref lockTaken);
					ReconnectWithRetries();
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(syncRoot);
					}
				}
				
			}
			else if (error != null)
			{
				throw new PgpException(error);
			}
			
		}

		/// <summary>
		/// A name-only entry reads a key and returns its current value as text; any other entry
		/// writes the key and returns an empty string. Unknown keys go to the base. Read-only keys
		/// combine the key test with IsNameOnly, so an attempt to write them falls through the rest
		/// of the chain to base.ConfigureOption. Boolean values read back as True or False.
		/// </summary>
		protected internal override string ConfigureOption(SettingEntry entry)
		{
			string[] parts;
			if (entry.MatchesKey("UseNone"))
			{
				if (entry.IsNameOnly())
				{
					return "" + useNone;
				}
				
				useNone = entry.GetBool();
			}
			else if (entry.MatchesKey("AcceptAnyServerCert") || entry.MatchesKey("SSHAcceptAnyServerHostKey"))
			{
				if (entry.IsNameOnly())
				{
					// Reads acceptAnyHostKey through its getter.
					return "" + GetKeepAliveCountMax();
				}
				
				SetHostKeyAccepted(entry.GetBool());
			}
			else if (entry.MatchesKey("SSHAcceptServerHostKeyFingerPrint"))
			{
				if (entry.IsNameOnly())
				{
					return acceptedFingerprints;
				}
				
				acceptedFingerprints = entry.GetValue();
			}
			else if (entry.MatchesKey("SSHAcceptServerCAKey"))
			{
				if (entry.IsNameOnly())
				{
					return GetServerCaKey();
				}
				
				SetServerCaKey(entry.GetValue());
			}
			else if (entry.MatchesKey("DoNotRepeatAuthMethods"))
			{
				if (entry.IsNameOnly())
				{
					return "" + doNotRepeatAuthMethods;
				}
				
				doNotRepeatAuthMethods = entry.GetBool();
			}
			else if (entry.MatchesKey("ClientSSHVersion") || entry.MatchesKey("ClientSSHVersionString"))
			{
				if (entry.IsNameOnly())
				{
					return GetVersionString();
				}
				
				SetVersionString(entry.GetValue());
			}
			else if ((entry.MatchesKey("ServerSSHVersion") || entry.MatchesKey("ServerSSHVersionString")) && entry.IsNameOnly())
			{
				// Read-only value holding the server version recorded by StoreRemoteVersion.
				return GetHostVersion();
			}
			else if (entry.MatchesKey("KerberosRealm"))
			{
				if (entry.IsNameOnly())
				{
					return kerberosRealm;
				}
				
				kerberosRealm = entry.GetValueAsString();
			}
			else if (entry.MatchesKey("KerberosDelegation"))
			{
				if (entry.IsNameOnly())
				{
					return "" + kerberosDelegation;
				}
				
				kerberosDelegation = entry.GetBool();
			}
			else if (entry.MatchesKey("GSSAPIMechanisms"))
			{
				if (entry.IsNameOnly())
				{
					return "" + GetGssapiMechanisms();
				}
				
				// Goes through SetMaxPacketSize, which stores gssapiMechanisms.
				SetMaxPacketSize(entry.GetInteger());
			}
			else if (entry.MatchesKey("KerberosCacheCredentials"))
			{
				// The platform check comes before the name-only test, so even reading these
				// Kerberos cache options throws off Windows.
				if (!ConfigurableBase.IsWindowsPlatform())
				{
					throw new PgpException(702, "KerberosCacheCredentials is not supported on this operating system.");
				}
				
				if (entry.IsNameOnly())
				{
					return "" + GssapiContext.E();
				}
				
				GssapiContext.a(entry.GetBool());
			}
			else if (entry.MatchesKey("KerberosCacheExpiration"))
			{
				if (!ConfigurableBase.IsWindowsPlatform())
				{
					throw new PgpException(702, "KerberosCacheExpiration is not supported on this operating system.");
				}
				
				if (entry.IsNameOnly())
				{
					return "" + GssapiContext.y();
				}
				
				GssapiContext.E(entry.GetInteger());
			}
			else if (entry.MatchesKey("KerberosReleaseCachedCredentials"))
			{
				if (!ConfigurableBase.IsWindowsPlatform())
				{
					throw new PgpException(702, "KerberosReleaseCachedCredentials is not supported on this operating system.");
				}
				
				GssapiContext.s();
			}
			else if (entry.MatchesKey("PreferredDHGroupBits"))
			{
				if (entry.IsNameOnly())
				{
					return "" + PreferredDhBits;
				}
				
				// PreferredDHGroupBits and MaxDHGroupBits values pass through KexAlgorithms.dc and
				// dM before being stored.
				PreferredDhBits = KexAlgorithms.dc(entry.GetInteger());
			}
			else if (entry.MatchesKey("MaxDHGroupBits"))
			{
				if (entry.IsNameOnly())
				{
					return "" + MaxDhBits;
				}
				
				MaxDhBits = KexAlgorithms.dM(entry.GetInteger());
			}
			else if (entry.MatchesKey("AllowRejectedSignature"))
			{
				if (entry.IsNameOnly())
				{
					return "" + allowRejectedSignature;
				}
				
				allowRejectedSignature = entry.GetBool();
			}
			else if (entry.MatchesKey("UpdateTerminalSize") && !entry.IsNameOnly())
			{
				// Expects channel, width, height and a pixel flag separated by commas, for example
				// 0,80,24,false, which sends a character-cell window change. Any other part count
				// is ignored without error. The flag is true only when the last part matches true
				// with case ignored.
				parts = StringUtil.Dm(entry.GetValue(), ",");
				if (parts.Length == 4)
				{
					SendWindowChange(GetChannel(parts[0]), (int) StringUtil.Ga(parts[1]), (int) StringUtil.Ga(parts[2]), CompareIgnoreCase(parts[3], "true") == 0);
				}
				
			}
			else if (entry.MatchesKey("SignedSSHCert"))
			{
				if (entry.IsNameOnly())
				{
					// A null certificate is reported as an empty string.
					return signedCertificate ?? "";
				}
				
				signedCertificate = entry.GetValue();
			}
			else if (entry.MatchesKey("SSHPubKeyAuthSigAlgorithms"))
			{
				if (entry.IsNameOnly())
				{
					// This reads the base's signature algorithm list, not this class's getter of
					// the same name, which returns autoReconnect.
					return base.GetSignatureAlgorithms();
				}
				
				SetSignatureAlgorithms(entry.GetValue());
			}
			else if (entry.MatchesKey("PasswordPrompt"))
			{
				if (entry.IsNameOnly())
				{
					return passwordPrompt;
				}
				
				passwordPrompt = entry.GetValue();
			}
			else if (entry.MatchesKey("AutoReconnect"))
			{
				if (entry.IsNameOnly())
				{
					return "" + autoReconnect;
				}
				
				autoReconnect = entry.GetInteger();
			}
			else if (entry.MatchesKey("MaxRetryCount"))
			{
				if (entry.IsNameOnly())
				{
					return "" + maxRetryCount;
				}
				
				maxRetryCount = entry.GetInteger();
			}
			else if (entry.MatchesKey("RetryInterval"))
			{
				if (entry.IsNameOnly())
				{
					return "" + retryInterval;
				}
				
				retryInterval = entry.GetInteger();
			}
			else if (entry.MatchesKey("SSHFingerprintHashAlgorithm"))
			{
				if (entry.IsNameOnly())
				{
					return GetFingerprintHashAlgorithm();
				}
				
				SetMacAlgorithms(entry.GetValue());
			}
			else if (entry.MatchesKey("EnablePageantAuth"))
			{
				if (entry.IsNameOnly())
				{
					return "" + pageantAuthMode;
				}
				
				// Reading works on any platform, but writing a nonzero mode off Windows throws
				// because Pageant is reached through Windows window calls.
				if (!ConfigurableBase.IsWindowsPlatform() && entry.GetInteger() != 0)
				{
					throw new PgpException(702, "EnablePageantAuth is not supported on this operating system.");
				}
				
				pageantAuthMode = entry.GetInteger();
			}
			else if (entry.MatchesKey("FallbackKeyboardAuth"))
			{
				if (entry.IsNameOnly())
				{
					return "" + fallbackKeyboardAuth;
				}
				
				fallbackKeyboardAuth = entry.GetBool();
			}
			else if (entry.MatchesKey("FallbackPasswordAuth"))
			{
				if (entry.IsNameOnly())
				{
					return "" + fallbackPasswordAuth;
				}
				
				fallbackPasswordAuth = entry.GetBool();
			}
			else if (entry.MatchesKey("WaitForServerDisconnect"))
			{
				if (entry.IsNameOnly())
				{
					return "" + waitForServerDisconnect;
				}
				
				waitForServerDisconnect = entry.GetBool();
			}
			else if (entry.MatchesKey("WaitForChannelClose"))
			{
				if (entry.IsNameOnly())
				{
					return "" + waitForChannelClose;
				}
				
				waitForChannelClose = entry.GetBool();
			}
			else if (entry.MatchesKey("TryAllAvailableAuthMethods"))
			{
				if (entry.IsNameOnly())
				{
					return "" + tryAllAuthMethods;
				}
				
				tryAllAuthMethods = entry.GetBool();
			}
			else if (entry.MatchesKey("SSHFingerPrintMD5") && entry.IsNameOnly())
			{
				// pendingHostKey is set only during ValidateHostKey; outside the callback these
				// queries return the empty string at the end of the method.
				if (pendingHostKey != null)
				{
					return pendingHostKey.c("MD5");
				}
				
			}
			else if (entry.MatchesKey("SSHFingerPrintSHA1") && entry.IsNameOnly())
			{
				if (pendingHostKey != null)
				{
					return pendingHostKey.c("SHA1");
				}
				
			}
			else if (entry.MatchesKey("SSHFingerPrintSHA256") && entry.IsNameOnly())
			{
				if (pendingHostKey != null)
				{
					return pendingHostKey.c("SHA256");
				}
				
			}
			else if (entry.MatchesKey("SendExtInfoC"))
			{
				if (entry.IsNameOnly())
				{
					// Reads and writes the base's SendExtInfo flag.
					return "" + SendExtInfo;
				}
				
				SendExtInfo = entry.GetBool();
			}
			else
			{
				return base.ConfigureOption(entry);
			}
			
			return "";
		}
		
		/// <summary>
		/// Runs the connect under SyncRoot. The inner finally runs even when the connect throws.
		/// With autoReconnect 2 it enables reconnection, so OnIdle can retry a connection that
		/// never came up. With 1, reconnection is enabled only by a successful SetConnectionState.
		/// </summary>
		public virtual void Connect(string host, int port)
		{
			object syncRoot = null;
			bool lockTaken = false;
			try
			{
				Monitor.Enter(syncRoot = SyncRoot, ref lockTaken);
				try
				{
					// Host and port reach the base through SetServerIdentity and SetConnectTimeout
					// before the connect starts.
					SetServerIdentity(host);
					SetConnectTimeout(port);
					SetConnectionState(true);
				} finally
				{
					if (autoReconnect == 2)
					{
						reconnectEnabled = true;
					}
					
					RestoreMasterThread();
					OnConnectFinished();
				}
				
			} finally
			{
				if (lockTaken)
				{
					Monitor.Exit(syncRoot);
				}
			}
			
		}

		/// <summary>
		/// Connects or logs off under SyncRoot. Connecting throws code 104 when BY() already
		/// reports true; otherwise ResetSessionState does the whole setup, including
		/// authentication, and reconnection is then enabled. Logging off when BY() reports false
		/// does nothing.
		/// </summary>
		public override void SetConnectionState(bool connect)
		{
			object syncRoot = null;
			string message;
			System.Collections.Hashtable channels;
			System.Collections.IEnumerator enumerator;
			string key;
			bool synchronize;
			bool lockTaken = false;
			try
			{
				Monitor.Enter(syncRoot = SyncRoot, ref lockTaken);
				if (connect)
				{
					if (BY())
					{
						message = "Already connected. If you want to reconnect, close the current connection first.";
						throw new PgpException(104, message);
					}
					
					try
					{
						ResetSessionState();
						reconnectEnabled = true;
					} catch (Exception ex)
					{
						base.SetConnectionState(false);
						if (!(ex is PgpException))
						{
							message = "SSH connection failed: " + PgpException.c(ex);
							throw new PgpException(ex, 1036, message);
						}
						
						if (!(connect && ((PgpException) ex).w() == 1200))
						{
							throw new PgpException(ex);
						}
						
						SetConnectionState(true);
					}
					
				}
				else if (BY())
				{
					// Logoff disables reconnection, calls RL() on every channel while ignoring
					// per-channel errors, then sends the disconnect.
					OnLogoffStarting();
					reconnectEnabled = false;
					LoggingOff = true;
					try
					{
						channels = GetChannels();
						enumerator = SystemUtil.GetDictionaryEnumerator(channels);
						while (enumerator.MoveNext())
						{
							key = (string) (enumerator.Current);
							try
							{
								((SshChannel) SystemUtil.SyncGet(channels, key)).RL();
							} catch (Exception)
							{}
							
						}
						
						SendDisconnect(11, "logoff");
						// Only when SynchronizeEvents is on and at least one wait is requested are
						// the waits bracketed by GetConfig() and RestoreMasterThread().
						synchronize = SynchronizeEvents && (waitForChannelClose || waitForServerDisconnect);
						try
						{
							if (synchronize)
							{
								GetConfig();
							}
							
							if (waitForChannelClose)
							{
								// Waits while BY() holds and channels remain, with
								// WaitUntilDeadline pacing each pass.
								while (BY() && SystemUtil.GetCount(channels) > 0)
								{
									WaitUntilDeadline();
								}
								
							}
							
						} finally
						{
							// The channel table is cleared even if a wait throws. Without
							// waitForServerDisconnect the base closes the connection here; with
							// it, the loop waits until BY() reports false.
							channels.Clear();
							if (waitForServerDisconnect)
							{
								while (BY())
								{
									WaitUntilDeadline();
								}
								
							} 
							else
							{
								base.SetConnectionState(false);
							}
							
							if (synchronize)
							{
								RestoreMasterThread();
							}
							
						}
						
					} finally
					{
						LoggingOff = false;
					}
					
				}
				
			} finally
			{
				if (lockTaken)
				{
					Monitor.Exit(syncRoot);
				}
				
			}
			
		}
		
		private void OnLogoffStarting()
		{
			return;
		}

		/// <summary>
		/// Setup order for a connection: local state is reset, and serverHostKey is cleared so the
		/// coming exchange counts as first contact. wr then receives the CRLF bytes, qK and base.N
		/// run, and the base setup follows. Only after that is the user authenticated for
		/// ssh-connection, so a connect returns once the user is authenticated or throws.
		/// </summary>
		protected internal override void ResetSessionState()
		{
			ResetState();
			serverHostKey = null;
			
			wr(ConfigurableBase.CrLfBytes);
			
			qK(true);
			
			base.N(true, true);
			base.ResetSessionState();
			
			AuthenticateUser("ssh-connection");
			
			RestoreMasterThread();
		}
		
		private void OnConnectFinished()
		{
			return;
		}
		
		/// <summary>
		/// Writes a level 1 log line, then takes the logoff path of SetConnectionState.
		/// </summary>
		public virtual void Logoff()
		{
			WriteLog(1, "Starting SSH client logoff", "Info");
			SetConnectionState(false);
		}

		protected internal override void OnSessionInit()
		{
			wX(22);
		}

		/// <summary>
		/// Delegates to SshSession.FirstMatchingPattern, passing the client's list first.
		/// </summary>
		protected internal override string ChooseAlgorithm(string[] client, string[] server)
		{
			string result;
			result = SshSession.FirstMatchingPattern(client, server);
			return result;
		}

		/// <summary>
		/// These four setters map exchange values to base fields: a public BigNumber goes to
		/// ClientExchangeValue, a secret BigNumber to ServerExchangeValue, public bytes to
		/// SecretSuffix and secret bytes to SecretPrefix. The server's reply value is stored
		/// through the secret setters, and PrepareKeyExchange reads it back from those fields.
		/// </summary>
		public override void SetLocalPublicValue(BigNumber value)
		{
			ClientExchangeValue = value;
		}

		public override void SetLocalSecretValue(BigNumber value)
		{
			ServerExchangeValue = value;
		}

		public override void SetLocalPublicValue(byte[] value)
		{
			SecretSuffix = value;
		}
		
		public override void SetLocalSecretValue(byte[] value)
		{
			SecretPrefix = value;
		}

		/// <summary>
		/// Computes the shared secret into HostKeyNumber. When KexAlgorithms.M or Q holds, it
		/// combines the key pair that SendEcdhKexRequest stored in HostPublicKey with the server's
		/// point in SecretPrefix on the same curve. Otherwise it passes ServerExchangeValue,
		/// PrivateExchangeValue, PrimeModulus and Generator to CipherEngine.K. Errors are reported
		/// through NotifyMessage with codes 1038 and 1034 instead of being thrown.
		/// </summary>
		public override void PrepareKeyExchange()
		{
			byte[] secret;
			if (KexAlgorithms.M(NegotiatedKex) || KexAlgorithms.Q(NegotiatedKex))
			{
				secret = null;
				try
				{
					secret = CipherEngine.dY(HostPublicKey, new EcKey(HostPublicKey.CurveId, SecretPrefix));
				} catch (Exception ex)
				{
					NotifyMessage(1038, PgpException.c(ex));
				}
				
				HostKeyNumber = new BigNumber(1, secret);
			}
			else
			{
				try
				{
					HostKeyNumber = CipherEngine.K(ServerExchangeValue, PrivateExchangeValue, PrimeModulus, Generator);
				} catch (Exception ex)
				{
					NotifyMessage(1034, PgpException.c(ex));
				}
				
			}
			
		}
		
		/// <summary>
		/// These methods store identification strings and key exchange init payloads in base
		/// fields; none of them sends anything.
		/// </summary>
		public override void SendVersionString(string value)
		{
			ClientVersion = value;
		}
		
		public override void StoreRemoteVersion(string value)
		{
			ServerVersion = value;
		}
		
		public override string GetHostVersion()
		{
			string result;
			
			result = ServerVersion;
			
			return result;
		}
		
		public override void StoreLocalKexInit(byte[] value)
		{
			ClientKexInit = value;
		}
		
		public override void StoreRemoteKexInit(byte[] value)
		{
			ServerKexInit = value;
		}

		/// <summary>
		/// After the base has processed the server's algorithm packet, the client's first key
		/// exchange message is sent according to the negotiated method. That is a group-exchange
		/// request when KexAlgorithms.c holds, the ECDH value when M holds, a GSS-API init packet
		/// when O holds, and a classic Diffie-Hellman init otherwise.
		/// </summary>
		protected internal override void ReadRemoteAlgorithms(SshPacket packet)
		{
			byte[] publicValue;
			base.ReadRemoteAlgorithms(packet);
			if (KexAlgorithms.c(NegotiatedKex))
			{
				SendGroupKexRequest();
			} 
			else
			{
				if (KexAlgorithms.M(NegotiatedKex))
				{
					SendEcdhKexRequest();
				} 
				else
				{
					if (KexAlgorithms.O(NegotiatedKex))
					{
						// The GSS init packet carries the first GSS token and then the client's
						// public value. That value is the point stored by SendEcdhKexRequest when
						// Q holds, or else the value from SelectDhGroup. SendEcdhKexRequest does
						// not send its own packet when O holds, so only this combined packet goes
						// out.
						publicValue = ConfigurableBase.EmptyBytes;
						if (KexAlgorithms.Q(NegotiatedKex))
						{
							SendEcdhKexRequest();
							publicValue = SecretSuffix;
						} 
						else
						{
							SelectDhGroup();
							publicValue = this.GetServerPublicValue().T();
						}
						
						InitializeGssKeyExchange();
						packet = SshSession.CreatePacket(30);
						packet.tM(gssClientToken);
						packet.tM(publicValue);
						SendPacketWithFlag(packet, true);
					}
					else
					{
						SelectDhGroup();
						LogInfo("Sending Diffie-Hellman key exchange initialization request.");
						packet = SshSession.CreatePacket(30);
						packet.tM(this.GetServerPublicValue().T());
						SendPacketWithFlag(packet, true);
					}
					
				}
				
			}
			
			return;
		}
		
		/// <summary>
		/// Sends the minimum, preferred and maximum group sizes, with the minimum fixed at 1024. In
		/// FIPS mode a preferred size above 4096 is refused before anything is sent; 8192, for
		/// example, throws code 1034.
		/// </summary>
		protected internal void SendGroupKexRequest()
		{
			LogInfo("Sending Diffie-Hellman Group key exchange initialization request.");
			SshPacket packet;
			if (ConfigurableBase.UseFipsCompliant && PreferredDhBits > 4096)
			{
				throw new PgpException(1034, "The DH key size should less than or equal to 4096 bits.");
			}
			
			packet = SshSession.CreatePacket(34);
			packet.tg(1024);
			packet.tg(PreferredDhBits);
			packet.tg(MaxDhBits);
			SendPacketWithFlag(packet, true);
		}
		
		/// <summary>
		/// Creates the client's ephemeral key for the negotiated curve and sets the exchange hash.
		/// SHA256 is used for nistp256, the KexAlgorithms.J name and the curve25519 names, SHA384
		/// for nistp384 and SHA512 for nistp521. A curve25519 key is sent as its raw encoded public
		/// key and a NIST key as an uncompressed point. The value is stored in SecretSuffix and
		/// sent from here only outside GSS exchanges. Cryptographic errors become code 1038.
		/// </summary>
		protected internal void SendEcdhKexRequest()
		{
			LogInfo("Sending ECDH key exchange initialization request.");
			try
			{
				SshPacket packet = SshSession.CreatePacket(30);
				byte[] publicValue;
				if (NegotiatedKex.Equals("ecdh-sha2-nistp256") || NegotiatedKex.Equals(KexAlgorithms.J))
				{
					HostPublicKey = CipherEngine.bM(0);
					HashEngine.b("SHA256");
				} 
				else
				{
					if (NegotiatedKex.Equals("ecdh-sha2-nistp384"))
					{
						HostPublicKey = CipherEngine.bM(1);
						HashEngine.b("SHA384");
					} 
					else
					{
						if (NegotiatedKex.Equals("ecdh-sha2-nistp521"))
						{
							HostPublicKey = CipherEngine.bM(2);
							HashEngine.b("SHA512");
						} 
						else
						{
							if (NegotiatedKex.Equals("curve25519-sha256") || NegotiatedKex.Equals("curve25519-sha256@libssh.org") || NegotiatedKex.Equals(KexAlgorithms.lmc))
							{
								HostPublicKey = CipherEngine.bM(5);
								HashEngine.b("SHA256");
							}
							
						}
						
					}
					
				}
				
				publicValue = ConfigurableBase.EmptyBytes;
				if (NegotiatedKex.Equals("curve25519-sha256") || NegotiatedKex.Equals("curve25519-sha256@libssh.org") || NegotiatedKex.Equals(KexAlgorithms.lmc))
				{
					publicValue = HostPublicKey.EncodedPublicKey;
				} 
				else
				{
					publicValue = HostPublicKey.EncodePoint(false);
				}
				
				SetLocalPublicValue(publicValue);
				if (!KexAlgorithms.O(NegotiatedKex))
				{
					packet.tM(publicValue);
					SendPacketWithFlag(packet, true);
				}
				
			} catch (System.Security.Cryptography.CryptographicException ex)
			{
				throw new PgpException(1038, PgpException.c(ex));
			}
			
		}

		/// <summary>
		/// Takes the server's prime and generator, picks SHA256 for the KexAlgorithms.lmb name and
		/// SHA1 otherwise, and generates a key pair sized to the prime's bit length. It keeps the
		/// private half and sends the public half from ClientExchangeValue. Setup errors become
		/// code 1034.
		/// </summary>
		protected internal void HandleGroupExchangeGroup(SshPacket packet)
		{
			int bits;
			BigNumber[] keyPair;
			string message;
			PrimeModulus = new BigNumber(1, packet.R());
			Generator = new BigNumber(1, packet.R());
			bits = PrimeModulus.c();
			try
			{
				if (NegotiatedKex.Equals(KexAlgorithms.lmb))
				{
					HashEngine.b("SHA256");
				} 
				else
				{
					HashEngine.b("SHA1");
				}
				
				keyPair = CipherEngine.D(Generator, PrimeModulus, bits);
				PrivateExchangeValue = keyPair[0];
				SetLocalPublicValue(keyPair[1]);
			} catch (System.Security.Cryptography.CryptographicException ex)
			{
				message = "Cannot set diffie-hellman group: " + PgpException.c(ex);
				throw new PgpException(1034, message);
			}
			
			LogInfo("Sending Diffie-Hellman group exchange init message. Server selected safe prime with order of " + bits + " bits.");
			packet = SshSession.CreatePacket(32);
			packet.tM(ClientExchangeValue.T());
			SendPacketWithFlag(packet, true);
		}
		
		/// <summary>
		/// Handles the server's key exchange reply. It parses the host key, decides acceptance on
		/// the first exchange or checks the key against the original on later ones, stores the
		/// server's exchange value, verifies the host signature over the exchange hash and derives
		/// keys. The reply is read in the order host key, server value, signature, so these reads
		/// must keep that order.
		/// </summary>
		protected internal void VerifyKeyExchangeReply(SshPacket packet)
		{
			LogInfo("Verifying server's Diffie-Hellman key exchange response.");
			byte[] hostKeyBlob = packet.R();
			SetSessionIdentifier(hostKeyBlob);
			byte[] caKey = ConfigurableBase.EmptyBytes;
			bool signedKeyValid = false;
			string subject = "";
			string issuer = "";
			Certificate hostKey = null;
			System.Collections.Hashtable signedKey;
			bool[] accepted;
			KeyFingerprint pinnedFingerprint, serverFingerprint;
			string fingerprint;
			string[] fingerprints;
			string[] hashAlgorithms;
			string otherFingerprint;
			string chainError;
			string[] chainStatus, chainMessage;
			uint chainResult;
			KeyFingerprint newFingerprint, originalFingerprint;
			bool matched;
			byte[] signature;
			string signatureAlgorithm;
			// An RSA host certificate is split into a plain RSA key, its CA key and a validity
			// result. An X.509 key also supplies subject and issuer for the callback, and any
			// other blob is loaded as a plain key.
			if (StringUtil.DP(ServerHostKeyAlgorithm, "ssh-rsa-cert-v01@openssh.com"))
			{
				signedKey = ParseSignedHostKey(hostKeyBlob);
				hostKey = new Certificate(10, (byte[]) SystemUtil.SyncGet(signedKey, "HostKey"), "", "");
				caKey = (byte[]) SystemUtil.SyncGet(signedKey, "CAKey");
				signedKeyValid = StringUtil.DP("true", (string) SystemUtil.SyncGet(signedKey, "Result"));
			} 
			else
			{
				if (SshSession.IsX509Algorithm(ServerHostKeyAlgorithm))
				{
					hostKey = new Certificate(hostKeyBlob);
					subject = hostKey.KR();
					issuer = hostKey.KS();
				} 
				else
				{
					hostKey = new Certificate(10, hostKeyBlob, "", "");
				}
				
			}
			
			// Acceptance is decided in stages, each of which can change accepted: acceptAnyHostKey
			// as the start, then the pinned key, the fingerprint list, the CA key and the X.509
			// chain. Last comes the ValidateHostKey callback, which sees the result so far and may
			// change it.
			if (serverHostKey == null)
			{
				serverHostKey = hostKey;
				accepted = new bool[] {acceptAnyHostKey};
				
				// When both fingerprints exist, the pinned comparison replaces the starting value,
				// so a mismatch rejects the key even with acceptAnyHostKey set.
				if (pinnedHostKey != null)
				{
					pinnedFingerprint = pinnedHostKey.hM();
					serverFingerprint = serverHostKey.hM();
					if (pinnedFingerprint != null && serverFingerprint != null)
					{
						accepted[0] = pinnedFingerprint.Equals(serverFingerprint);
					} 
				}
				
				// This fingerprint in the configured hash is the first candidate for matching and
				// is also the value shown to the callback.
				fingerprint = serverHostKey.c(GetFingerprintHashAlgorithm());
				if (acceptedFingerprints != null && acceptedFingerprints.Length > 0)
				{
					fingerprints = StringUtil.P(acceptedFingerprints, ",", true, false);
					if (fingerprints != null && fingerprints.Length > 0)
					{
						for (int i = 0; (!accepted[0] && i < fingerprints.Length); i++)
						{
							accepted[0] = accepted[0] || StringUtil.DP(fingerprint, fingerprints[i]);
						}
						
						// As a fallback, the list is compared with fingerprints in SHA256, SHA1
						// and MD5, skipping the configured hash. With SHA256 configured and only
						// an MD5 entry listed, the SHA256 pass misses, SHA1 is tried next, and the
						// MD5 pass accepts.
						if (!accepted[0])
						{
							hashAlgorithms = new string[] {"SHA256", "SHA1", "MD5"};
							for (int i = 0; i < hashAlgorithms.Length; i++)
							{
								if (StringUtil.DP(hashAlgorithms[i], GetFingerprintHashAlgorithm()))
								{
									continue;
								}
								
								otherFingerprint = serverHostKey.c(hashAlgorithms[i]);
								for (int j = 0; (!accepted[0] && j < fingerprints.Length); j++)
								{
									accepted[0] = accepted[0] || StringUtil.DP(otherFingerprint, fingerprints[j]);
								}
								
								if (accepted[0])
								{
									break;
								}
								
							}
							
						}
						
					}
					
				}
				
				// The CA route needs a certificate that ParseSignedHostKey validated, a non-empty
				// CA key from it, and a configured serverCaKey whose parsed bytes pass
				// StringUtil.H against that CA key.
				if (!accepted[0] && signedKeyValid && caKey.Length > 0 && !StringUtil.qR(serverCaKey))
				{
					if (StringUtil.H(caKey, ParseCertificateKey(serverCaKey, (String[]) null)))
					{
						accepted[0] = true;
					}
					
				}
				
				chainError = "";
				if (SshSession.IsX509Algorithm(ServerHostKeyAlgorithm))
				{
					chainStatus = new string[1];
					chainMessage = new string[1];
					chainResult = 0;
					bool chainChecked = false;
					try
					{
						chainResult = CertificateChainValidator2.ExecuteDefault(serverHostKey, new ObjectList(), "", "", 0, "", "", chainStatus, chainMessage);
						chainChecked = true;
					} catch (Exception ex)
					{
						chainError = PgpException.c(ex);
					}
					
					// For X.509 host keys a completed chain check replaces every earlier decision. If
					// the chain check throws, the earlier decision stands.
					if (chainChecked)
					{
						accepted[0] = chainResult == 0;
					}
					if (!StringUtil.qR(chainMessage[0]))
					{
						chainError = chainMessage[0];
					}
					
				}
				
				// pendingHostKey is set only around the callback, so fingerprint queries through
				// ConfigureOption work inside it.
				pendingHostKey = serverHostKey;
				ValidateHostKey(hostKeyBlob, fingerprint, ServerHostKeyAlgorithm, subject, issuer, chainError, accepted);
				pendingHostKey = null;
				
				if (!accepted[0])
				{
					throw new PgpException(1030, "Server's host key has been rejected by user.");
				}
				
			}
			else
			{
				// On a later exchange the host key must have the same fingerprint as the key
				// accepted first; a missing fingerprint on either side also fails with code 1030.
				LogInfo("Verifying that server's host key matches original.");
				newFingerprint = hostKey.hM();
				originalFingerprint = serverHostKey.hM();
				matched = false;
				
				if (newFingerprint != null && originalFingerprint != null)
				{
					matched = newFingerprint.Equals(originalFingerprint);
				} 
				
				if (!matched)
				{
					throw new PgpException(1030, "Server's host key was different during key renegotiation.");
				}
				
				LogInfo("Verified server's host key matched original.");
			}
			
			// When KexAlgorithms.M holds, raw bytes go to SecretPrefix; otherwise a positive
			// BigNumber goes to ServerExchangeValue.
			if (KexAlgorithms.M(NegotiatedKex))
			{
				SetLocalSecretValue(packet.R());
			} 
			else
			{
				SetLocalSecretValue(new BigNumber(1, packet.R()));
			}
			
			// The signature is read before EnsureExchangeHash runs. An RSA certificate is verified
			// under the plain ssh-rsa name because its key was turned into a plain RSA key above.
			signature = packet.R();
			EnsureExchangeHash();
			signatureAlgorithm = ServerHostKeyAlgorithm.Equals("ssh-rsa-cert-v01@openssh.com") ? "ssh-rsa" : ServerHostKeyAlgorithm;
			if (!VerifySignature(serverHostKey, signatureAlgorithm, signature, GetExchangeHash()))
			{
				throw new PgpException(1031, "Cannot verify server host key.");
			}
			
			LogInfo("Diffie-Hellman key exchange complete. Calculating key sets.");
			DeriveKeys();
			
			// When ReExchangeOnDemand is false, the client sends its new-keys packet and switches
			// outgoing encryption right away.
			if (!ReExchangeOnDemand)
			{
				OnRekeyComplete();
			}
			
			return;
		}

		/// <summary>
		/// Sends the new-keys packet, then installs the client-to-server cipher, MAC and
		/// compression; the send comes first, so that packet goes out before the new keys are
		/// installed.
		/// </summary>
		protected internal override void OnRekeyComplete()
		{
			LogInfo("Sending new key packet to server. Setting client keys.");
			SendPacketWithFlag(SshSession.CreatePacket(21), true);
			InitializeEncryption(ClientCipherName, IvClientToServer, ClientEncryptionKey, ClientMacName, MacKeyClientToServer, ClientCompression);
		}

		/// <summary>
		/// Installs the server-to-client cipher, MAC and compression once the server's new-keys
		/// packet has arrived.
		/// </summary>
		protected internal override void OnNewKeysReceived()
		{
			LogInfo("Received new key packet from server. Setting server keys.");
			InitializeDecryption(ServerCipherName, IvServerToClient, EncryptionKeyServerToClient, ServerMacName, MacKeyServerToClient, ServerCompression);
		}

		/// <summary>
		/// Picks the public key signature name for the local key. The configured base list plus a
		/// trailing comma is split and walked in order, and the first rule that fits
		/// GetSignatureKeyType wins. Type 1 uses RSA names, 2 DSS, 3 the curve name read from the
		/// key blob, and 4 Ed448 or Ed25519; types 1 and 2 may also use X.509 names under the hO()
		/// condition. When qR holds for the configured list, the key type alone decides.
		/// </summary>
		private string SelectSignatureAlgorithm()
		{
			string separator;
			string list;
			string[] clientAlgorithms, serverAlgorithms;
			string candidate;
			byte[] keyBlob;
			separator = ",";
			list = separator;
			string configured = base.GetSignatureAlgorithms();
			if (configured != null)
			{
				list = configured + list;
			} 
			
			clientAlgorithms = StringUtil.P(list, ",", true, true);
			serverAlgorithms = ServerSigAlgorithms.Length > 0 ? StringUtil.P(ServerSigAlgorithms, ",", true, true) : null;
			for (int i = 0; i < clientAlgorithms.Length; i++)
			{
				candidate = clientAlgorithms[i].Trim();
				if (GetSignatureKeyType() == 1)
				{
					if (serverAlgorithms != null)
					{
						// These two checks ignore candidate. On the first pass an RSA key
						// therefore gets rsa-sha2-256, or else rsa-sha2-512, whenever both lists
						// pass the Da test, before the configured order counts.
						if (StringUtil.Da(clientAlgorithms, "rsa-sha2-256") && StringUtil.Da(serverAlgorithms, "rsa-sha2-256"))
						{
							return "rsa-sha2-256";
						}
						
						if (StringUtil.Da(clientAlgorithms, "rsa-sha2-512") && StringUtil.Da(serverAlgorithms, "rsa-sha2-512"))
						{
							return "rsa-sha2-512";
						}
						
					}
					
					// When qR holds for the configured list, this returns ssh-rsa; it is reached
					// only when the server checks above did not match.
					if (StringUtil.qR(configured) || StringUtil.DP(candidate, "ssh-rsa"))
					{
						return "ssh-rsa";
					}
					
					if (StringUtil.DP(candidate, "rsa-sha2-256"))
					{
						return "rsa-sha2-256";
					}
					
					if (StringUtil.DP(candidate, "rsa-sha2-512"))
					{
						return "rsa-sha2-512";
					}
					
					if (StringUtil.DP(candidate, "rsa-sha2-256-cert-v01@openssh.com"))
					{
						return "rsa-sha2-256-cert-v01@openssh.com";
					}
					
					if (StringUtil.DP(candidate, "rsa-sha2-512-cert-v01@openssh.com"))
					{
						return "rsa-sha2-512-cert-v01@openssh.com";
					}
					
				} 
				
				if (GetSignatureKeyType() == 2 && (StringUtil.qR(configured) || StringUtil.DP(candidate, "ssh-dss")))
				{
					return "ssh-dss";
				}
				
				if (GetSignatureKeyType() == 3 && (StringUtil.qR(configured) || StringUtil.DP(candidate, "ecdsa-sha2-nistp256") || StringUtil.DP(candidate, "ecdsa-sha2-nistp384") || StringUtil.DP(candidate, "ecdsa-sha2-nistp521")))
				{
					keyBlob = GetPublicKeyBlob(GetCertificate());
					return new SshPacket(keyBlob).w();
				}
				
				// For type 4 with no configured list, the name in the key blob decides between
				// ssh-ed448 here and the ssh-ed25519 rule below.
				if (GetSignatureKeyType() == 4 && (StringUtil.qR(configured) ? StringUtil.DP(new SshPacket(GetPublicKeyBlob(GetCertificate())).w(), "ssh-ed448") : StringUtil.DP(candidate, "ssh-ed448")))
				{
					return "ssh-ed448";
				}
				
				if (GetSignatureKeyType() == 4 && (StringUtil.qR(configured) || StringUtil.DP(candidate, "ssh-ed25519")))
				{
					return "ssh-ed25519";
				}
				
				if (GetSignatureKeyType() == 1 && !GetCertificate().hO() && StringUtil.DP(candidate, "x509v3-sign-rsa"))
				{
					return "x509v3-sign-rsa";
				}
				
				if (GetSignatureKeyType() == 2 && !GetCertificate().hO() && StringUtil.DP(candidate, "x509v3-sign-dss"))
				{
					return "x509v3-sign-dss";
				}
				
			}
			
			// No candidate matched; the message names the configured list when there is one.
			if (StringUtil.qR(configured))
			{
				throw new PgpException(1032, "Cannot find a valid client signing algorithm.");
			}
			
			throw new PgpException(1032, "The client signing algorithm is not available: " + configured);
		}
		
		/// <summary>
		/// Authenticates userName for service after requesting ssh-userauth. A probe learns the
		/// allowed methods. Each pass then picks the first eligible method in a fixed order: custom
		/// prompts when gssapiMode is 6, public key, GSS key exchange, GSS with MIC, password,
		/// keyboard-interactive. A failure reply refreshes the list and either continues under the
		/// fallback rules or throws code 1032. The loop ends once a type 52 reply is held, after
		/// which channels may be opened.
		/// </summary>
		protected internal void AuthenticateUser(string service)
		{
			SshPacket request;
			SshPacket response;
			string availableMethods;
			bool[] triedMethods;
			IntPtr pageantWindow;
			bool retryPassword;
			string[] methods;
			string methodName;
			RequestService("ssh-userauth");
			LogInfo("Authenticating user for service \"" + service + "\".");
			request = SshSession.CreatePacket(50);
			request.T(userName, "UTF-8");
			request.T(service, "US-ASCII");
			// With useNone off, the probe carries an empty method name instead.
			if (useNone)
			{
				request.T("none", "US-ASCII");
			} 
			else
			{
				request.tL("");
				request.E(false);
			}
			
			LogInfo("Requesting user's authentication mechanism list from SSH host.");
			response = SendAndWaitForAnyType(request, new byte[] {52, 51});
			availableMethods = "";
			// A type 52 reply to the probe means no credentials are needed and the loop is
			// skipped; for any other reply, its first string is the method list.
			if (SshSession.GetPacketType(response) != 52)
			{
				availableMethods = response.w();
			}
			
			// Indexes in triedMethods: 0 none, 2 password, 3 publickey, 4 keyboard-interactive, 5
			// gssapi-with-mic, 7 gssapi-keyex.
			triedMethods = new bool[8];
			triedMethods[0] = true;
			// The Pageant window is looked up once per call, and only when the Pageant mode is
			// nonzero.
			pageantWindow = pageantAuthMode != 0 ? FindWindow("Pageant", "Pageant") : IntPtr.Zero;
			retryPassword = false;
			while (SshSession.GetPacketType(response) != 52)
			{
				methods = StringUtil.Dm(availableMethods, ",");
				methodName = "Anonymous";
				
				request = SshSession.CreatePacket(50);
				request.T(userName, "UTF-8");
				request.T(service, "US-ASCII");
				// Custom mode shows each reply's bytes to the prompt sink and sends the answer
				// back raw, until a reply of type 52 or 51 arrives. The request built above is
				// replaced and not sent.
				if (gssapiMode == 6)
				{
					LogInfo("Attempting custom authentication.");
					while (true)
					{
						string[] prompt = new string[] {BytesToString(response.M())};
						NotifyKeyboardPrompt(prompt);
						request = new SshPacket();
						request.tg(0);
						request.j(0);
						request.O(StringToBytes(prompt[0]));
						response = SendAndWaitForAnyType(request, ConfigurableBase.EmptyBytes);
						if (SshSession.GetPacketType(response) == 52 || SshSession.GetPacketType(response) == 51)
						{
							break;
						}
						
					}
					
				} 
				else if (StringUtil.Da(methods, "publickey") && (GetSignatureKeyType() != 0 || pageantAuthMode == 2 || pageantWindow != IntPtr.Zero) && triedMethods[3] == false)
				{
					// Public key is eligible when the server lists it, it is untried, and there is
					// a local key, Pageant is required, or a Pageant window was found.
					methodName = "Public key";
					LogInfo("Attempting public key authentication.");
					// Pageant is used when it is required, or when there is no local key and a
					// window exists. In mode 1 a failure marks public key as tried and restarts
					// the loop; in mode 2 the failure propagates.
					if (pageantAuthMode == 2 || (GetSignatureKeyType() == 0 && pageantWindow != IntPtr.Zero))
					{
						LogInfo("PageantAuth is enabled, attempting Pageant authentication.");
						
						try
						{
							response = AuthenticateWithPageant(service, response);
							LogInfo("Pageant authentication succeeded.");
						} catch (Exception ex)
						{
							LogInfo("Pageant authentication falied: " + ex.Message);
							if (pageantAuthMode == 2)
							{
								throw;
							}
							
							if (pageantAuthMode == 1)
							{
								triedMethods[3] = true;
								continue;
							}
							
						}
						
					} 
					else
					{
						byte[] keyBlob = ConfigurableBase.EmptyBytes;
						string algorithm = "";
						int keyType = 0;
						string hashAlgorithm = "";
						PageantAgent agent = null;
						int curve;
						// A certificate for which TK() holds is signed through a PageantAgent. Its
						// algorithm name follows the key type and, for EC keys, the curve id. If
						// setup throws, the agent is released and the code falls back to
						// signedCertificate or the locally selected algorithm.
						if (GetCertificate() != null && GetCertificate().TK())
						{
							try
							{
								agent = new PageantAgent(null, SyncRoot);
								agent.O(GetCertificate());
								keyType = GetCertificate().Kw();
								if (keyType == 1)
								{
									algorithm = "ssh-rsa";
								} 
								else if (keyType == 2)
								{
									algorithm = "ssh-dss";
								} 
								else if (keyType == 3)
								{
									curve = ((EcKey) CertificateChainValidator2.ExtractEcKey(GetCertificate())).CurveId;
									if (curve == 0)
									{
										hashAlgorithm = "SHA256";
										algorithm = "ecdsa-sha2-nistp256";
									} 
									else if (curve == 1)
									{
										hashAlgorithm = "SHA384";
										algorithm = "ecdsa-sha2-nistp384";
									} 
									else if (curve == 2)
									{
										hashAlgorithm = "SHA512";
										algorithm = "ecdsa-sha2-nistp521";
									}
									
								} 
								else if (keyType == 4)
								{
									curve = ((EcKey) CertificateChainValidator2.ExtractEdKey(GetCertificate())).CurveId;
									if (curve == 3)
									{
										algorithm = "ssh-ed25519";
									} 
									else if (curve == 4)
									{
										algorithm = "ssh-ed448";
									}
									
								}
								
								keyBlob = GetPublicKeyBlob(GetCertificate());
							} catch (Exception)
							{
								if (agent.M())
								{
									agent.P();
								}
								
								agent.b();
								agent = null;
							}
							
						}
						
						// Without an agent, a configured signedCertificate supplies the blob and
						// algorithm. If it cannot be parsed, the blob stays empty and the failure
						// is only logged.
						if (agent == null)
						{
							if (!StringUtil.qR(signedCertificate))
							{
								string[] certificateAlgorithm = new string[1];
								keyBlob = ParseCertificateKey(signedCertificate, certificateAlgorithm);
								algorithm = certificateAlgorithm[0];
								if (keyBlob.Length == 0)
								{
									LogInfo("Failed to parse 'SignedSSHCert': \"" + signedCertificate + "\".");
								}
								
							} 
							else
							{
								algorithm = SelectSignatureAlgorithm();
								
								keyBlob = GetCertificateBlob(algorithm);
								if (GetLogLevel() >= 2)
								{
									LogMessage(2, "Selected public key signature algorithm: " + algorithm);
								}
								
							}
							
						}
						
						// The first request has the signature flag false and asks whether the key
						// is acceptable. Only a type 60 reply leads to the signed request; 51 or
						// 52 go straight to the common reply handling.
						request.T("publickey", "US-ASCII");
						request.E(false);
						request.tL(algorithm);
						request.tM(keyBlob);
						response = SendAndWaitForAnyType(request, new byte[] {60, 51, 52});
						if (SshSession.GetPacketType(response) == 60)
						{
							request = SshSession.CreatePacket(50);
							request.T(userName, "UTF-8");
							request.T(service, "US-ASCII");
							request.T("publickey", "US-ASCII");
							request.E(true);
							request.tL(algorithm);
							request.tM(keyBlob);
							
							// The signed data is the session identifier followed by the request
							// from x(5) onward, taken before the signature is appended.
							SshPacket signedData = new SshPacket();
							signedData.tM(GetSessionId());
							signedData.O(request.x(5));
							if (agent != null)
							{
								try
								{
									// Agent signing covers key types 1 and 3. An EC key's data is
									// hashed first with the curve's hash. The raw signature is
									// then split in half, and each half is passed through
									// BlobHelper.Ij and written as its own field; a 64-byte
									// signature becomes two 32-byte halves.
									if (keyType == 1)
									{
										agent.s(6);
										agent.M(signedData.M());
									} 
									else if (keyType == 3)
									{
										byte[] digest = CipherEngine.c(hashAlgorithm, signedData.M());
										agent.s(4161);
										agent.M(digest);
									}
									
									agent.H();
									byte[] signature = agent.g();
									if (keyType == 3)
									{
										SshPacket ecSignature = new SshPacket();
										int half = signature.Length / 2;
										ecSignature.tM(BlobHelper.Ij(StringUtil.w(signature, 0, half)));
										ecSignature.tM(BlobHelper.Ij(StringUtil.w(signature, half, half)));
										signature = ecSignature.M();
									}
									
									// The length written first covers the algorithm name, the
									// signature and 8 more bytes, one 4-byte length for each of
									// the two fields that follow.
									request.tg(algorithm.Length + signature.Length + 8);
									request.tL(algorithm);
									request.tM(signature);
								} finally
								{
									// This cleanup runs whether or not agent signing succeeds.
									if (agent.M())
									{
										agent.P();
									}
									
									agent.b();
									agent = null;
								}
								
							} 
							else
							{
								SignData(request, signedData.M(), algorithm);
							}
							
							response = SendAndWaitForAnyType(request, new byte[] {52, 51});
							// With allowRejectedSignature set, a failure whose final byte is zero
							// is replaced by an empty type 52 packet, which ends the loop as if
							// authentication had succeeded.
							if (SshSession.GetPacketType(response) == 51 && allowRejectedSignature && response.D(response.g() - 1) == 0)
							{
								response = SshSession.CreatePacket(52);
							} 
							
						}
						
					}
					
					if (doNotRepeatAuthMethods)
					{
						triedMethods[3] = true;
					}
					
				} 
				else if (ConfigurableBase.UseManagedSecurity && StringUtil.Da(methods, "gssapi-keyex") && KexAlgorithms.O(NegotiatedKex) && triedMethods[7] == false && ConfigurableBase.IsWindowsPlatform())
				{
					// Needs managed security, Windows, a GSS key exchange and the server listing
					// the method. The MIC covers the session id, byte 50, user, service and method
					// name, and is computed on the key exchange context.
					methodName = "GSS-API KeyExchange";
					LogInfo("Attempting GSS-API KeyExchange authentication.");
					request.T("gssapi-keyex", "US-ASCII");
					SshPacket micData = new SshPacket();
					micData.tM(GetSessionId());
					micData.H((byte) 50);
					micData.T(userName, "UTF-8");
					micData.T(service, "US-ASCII");
					micData.tL("gssapi-keyex");
					byte[] mic = ComputeGssKeyExchangeMic(micData.M());
					request.tM(mic);
					response = SendAndWaitForAnyType(request, new byte[] {52, 51, 64});
					if (doNotRepeatAuthMethods)
					{
						triedMethods[7] = true;
					}
					
				} 
				else if (ConfigurableBase.UseManagedSecurity && StringUtil.Da(methods, "gssapi-with-mic") && gssapiMode == 5 && triedMethods[5] == false && ConfigurableBase.IsWindowsPlatform())
				{
					methodName = "GSS-API with MIC";
					LogInfo("Attempting GSS-API with MIC authentication.");
					request.T("gssapi-with-mic", "US-ASCII");
					// A fresh context is made for each attempt, and context.a() runs in the
					// finally block whatever the outcome.
					GssapiContext context = new GssapiContext();
					
					try
					{
						// The mechanisms from gssapiMechanisms are sent count first, each written
						// through Asn1Stream.KC.
						string[] mechanisms = KexAlgorithms.F(gssapiMechanisms);
						request.tg(mechanisms.Length);
						for (int i = 0; i < mechanisms.Length; i++)
						{
							Asn1Stream oid = new Asn1Stream();
							oid.KC(mechanisms[i]);
							request.tM(oid.ce());
						}
						
						response = SendAndWaitForAnyType(request, new byte[] {60, 51});
						if (SshSession.GetPacketType(response) == 60)
						{
							bool isKerberos = true;
							string realm = kerberosRealm;
							
							context.w(KexAlgorithms.j(response.R()));
							isKerberos = context.w();
							bool hasPassword = password != null && password.Length > 0;
							// The default realm is looked up only for Kerberos, when no realm is
							// configured and either JS() is empty or a password is set. A password
							// is supplied as user@realm for Kerberos. Without a JS() principal,
							// one is built as host/ plus GetBanner() plus @realm.
							if (isKerberos && (realm == null || realm.Length == 0) && (JS() == null || JS().Length == 0 || hasPassword))
							{
								LogInfo("Looking up default Kerberos Realm.");
								realm = context.y(null);
							}
							
							if (realm != null && realm.Length > 0)
							{
								LogInfo("Using Kerberos Realm '" + realm + "'.");
							}
							
							if (hasPassword)
							{
								context.F(userName + (isKerberos ? "@" + realm : ""), null, password);
							}
							
							string principal = JS();
							if (isKerberos && (principal == null || principal.Length == 0))
							{
								principal = "host/" + GetBanner() + "@" + realm;
							}
							
							if (isKerberos)
							{
								LogInfo("Acquiring client Kerberos credentials with service principal '" + principal + "'.");
							}
							
							SshPacket micData = new SshPacket();
							micData.tM(GetSessionId());
							micData.H((byte) 50);
							micData.T(userName, "UTF-8");
							micData.T(service, "US-ASCII");
							micData.tL("gssapi-with-mic");
							context.H(principal, false);
							byte[] serverToken = null;
							byte[] clientToken = null;
							bool continueNeeded = true;
							// Each context step may produce a token for the server. While more
							// steps are needed, the server's type 61 reply supplies the next
							// input, and any other reply ends the loop early.
							while (continueNeeded)
							{
								LogInfo("Calling InitializeSecurityContext." + (serverToken != null ? " Server Token has " + serverToken.Length + " bytes." : ""));
								continueNeeded = context.K(principal, kerberosDelegation, false, serverToken, out clientToken);
								if (continueNeeded)
								{
									request = SshSession.CreatePacket(61);
									request.tM(clientToken);
									response = SendAndWaitForAnyType(request, new byte[] {61, 51});
									if (SshSession.GetPacketType(response) != 61)
									{
										LogInfo("GSSAPI-WITH-MIC authentication failed - invalid server response");
										break;
									}
									
									serverToken = response.R();
								}
								
							}
							
							// A token left by the last step is still sent, without waiting for a
							// reply.
							if (clientToken != null && clientToken.Length > 0)
							{
								request = SshSession.CreatePacket(61);
								request.tM(clientToken);
								SendPacket(request);
							}
							
							LogInfo("Authenticating with username '" + context.c() + "'.");
							
							LogInfo("Signing GSSAPI MIC packet.");
							// The MIC covers the same fields as in gssapi-keyex but names
							// gssapi-with-mic as the method.
							byte[] mic = context.R(micData.M());
							request = SshSession.CreatePacket(66);
							request.tM(mic);
							response = SendAndWaitForAnyType(request, new byte[] {52, 51, 64});
						}
						
					} finally
					{
						context.a();
					}
					
					if (doNotRepeatAuthMethods)
					{
						triedMethods[5] = true;
					}
					
				} 
				else if (StringUtil.Da(methods, "password") && (fallbackPasswordAuth || (password != null && password.Length > 0)) && triedMethods[2] == false)
				{
					// Password is eligible when the server lists it, it is untried, and either a
					// password is stored or fallbackPasswordAuth is set. A retry or fallback
					// prompts first, and a null answer becomes empty.
					methodName = "Password";
					LogInfo("Attempting password authentication.");
					if (retryPassword || fallbackPasswordAuth)
					{
						string[] answer = new string[] {""};
						PromptUser("", "Please enter the password.", "Password: ", answer, true);
						password = (answer[0] == null) ? "" : answer[0];
					}
					
					request.T("password", "US-ASCII");
					request.E(false);
					request.T(password, "UTF-8");
					response = SendAndWaitForAnyType(request, new byte[] {52, 51, 60});
					// A type 60 reply asks for a password change. The old and new passwords are
					// sent with the flag true, and the new one is kept unless the server answers
					// 51.
					if (SshSession.GetPacketType(response) == 60)
					{
						LogInfo("SSHHost has requested that the user change their password.");
						string[] newPassword = new string[] {""};
						PromptUser("", "Please enter a new password.", "New password: ", newPassword, true);
						if (newPassword[0] == null)
						{
							newPassword[0] = "";
						}
						
						LogInfo("Requesting new user password.");
						request = SshSession.CreatePacket(50);
						request.T(userName, "UTF-8");
						request.T(service, "US-ASCII");
						request.T("password", "US-ASCII");
						request.E(true);
						request.T(password, "UTF-8");
						request.T(newPassword[0], "UTF-8");
						
						response = SendAndWaitForAnyType(request, new byte[] {52, 51});
						if (SshSession.GetPacketType(response) != 51)
						{
							password = newPassword[0];
						}
						
					}
					
					if (doNotRepeatAuthMethods)
					{
						triedMethods[2] = true;
					}
					
				} 
				else if (StringUtil.Da(methods, "keyboard-interactive") && triedMethods[4] == false)
				{
					// Each type 60 info request gets one answer per prompt until a reply of
					// another type arrives, and the language string is skipped. A prompt matching
					// passwordPrompt starts with the stored password as its answer, which the sink
					// may replace. The answer is reset after each prompt so it does not carry into
					// the next one.
					methodName = "Keyboard-Interactive";
					LogInfo("Attempting keyboard-interactive authentication.");
					request.T("keyboard-interactive", "US-ASCII");
					request.tL("");
					request.tL("");
					response = SendAndWaitForAnyType(request, new byte[] {52, 60, 51});
					while (SshSession.GetPacketType(response) == 60)
					{
						string name = response.w();
						string instruction = response.w();
						response.w();
						int promptCount = response.H();
						string[] answer = new string[] {""};
						request = SshSession.CreatePacket(61);
						request.tg(promptCount);
						// A request with no prompts still calls the sink once with an empty
						// prompt, and the response carries a count of zero.
						if (promptCount == 0)
						{
							PromptUser(name, instruction, "", answer, false);
						} 
						else
						{
							for (int i = 0; i < promptCount; i++)
							{
								string prompt = response.w();
								bool echo = response.N();
								if (WildcardMatcher.Matches(prompt.ToLower(System.Globalization.CultureInfo.InvariantCulture).Trim(), passwordPrompt.ToLower(System.Globalization.CultureInfo.InvariantCulture)))
								{
									answer[0] = password;
								}
								
								PromptUser(name, instruction, prompt, answer, echo);
								if (answer[0] == null)
								{
									answer[0] = "";
								}
								
								request.tL(answer[0]);
								answer[0] = "";
							}
							
						}
						
						response = SendAndWaitForAnyType(request, new byte[] {52, 60, 51});
					}
					
					if (doNotRepeatAuthMethods)
					{
						triedMethods[4] = true;
					}
					
				} 
				else
				{
					// No eligible method remains, so the error lists what the server offered.
					throw new PgpException(1032, "Cannot authenticate with provided credentials. The following authentication methods are available for this user: " + availableMethods + ".");
				}
				
				// On failure the reply's method list replaces the old one. With partial success
				// the loop just continues. Otherwise the fallbacks are checked in order and the
				// first that applies restarts the loop; if none applies the call fails with code
				// 1032.
				if (SshSession.GetPacketType(response) == 51)
				{
					availableMethods = response.w();
					bool partialSuccess = response.N();
					if (!partialSuccess)
					{
						// This allows one password retry. With fallbackKeyboardAuth on and
						// password already tried, the tried flag is cleared and retryPassword
						// makes the next attempt prompt. A rejected stored password is therefore
						// followed by one prompt, and a second rejection moves on to the other
						// rules.
						if (fallbackKeyboardAuth && StringUtil.Da(methods, "password") && triedMethods[2] && !retryPassword)
						{
							triedMethods[2] = false;
							retryPassword = true;
							continue;
						}
						
						if (fallbackKeyboardAuth && StringUtil.Da(methods, "keyboard-interactive") && triedMethods[4] == false)
						{
							LogInfo(methodName + " authentication failed. Attemping keyboard-interactive authentication.");
							continue;
						}
						
						if (fallbackPasswordAuth && StringUtil.Da(methods, "password") && triedMethods[2] == false)
						{
							LogInfo(methodName + " authentication failed. Attemping Password authentication.");
							continue;
						}
						
						// tryAllAuthMethods continues only while another method is still eligible
						// under tests like those in the selection above, leaving out the
						// gssapi-keyex option and the Windows check.
						if (tryAllAuthMethods && ((StringUtil.Da(methods, "password") && triedMethods[2] == false && password != null && password.Length > 0) || (StringUtil.Da(methods, "publickey") && triedMethods[3] == false && (GetSignatureKeyType() != 0 || pageantAuthMode == 2 || pageantWindow != IntPtr.Zero)) || (StringUtil.Da(methods, "gssapi-with-mic") && triedMethods[5] == false && ConfigurableBase.UseManagedSecurity && gssapiMode == 5) || (StringUtil.Da(methods, "keyboard-interactive") && triedMethods[4] == false)))
						{
							LogInfo(methodName + " authentication failed.");
							continue;
						}
						
						string reason = "";
						// After a public key failure, the message adds a likely reason when no
						// configured signature name passes the Da test against the server's list.
						if (methodName.Equals("Public key") && ServerSigAlgorithms.Length > 0)
						{
							bool found = false;
							string[] clientList = StringUtil.P(base.GetSignatureAlgorithms(), ",", true, true);
							string[] serverList = StringUtil.P(ServerSigAlgorithms, ",", true, true);
							for (int i = 0; i < clientList.Length; i++)
							{
								if (!StringUtil.Da(serverList, clientList[i].Trim()))
								{
									continue;
								}
								
								found = true;
								break;
							}
							
							if (!found)
							{
								reason = "no mutually supported public key signature algorithms (client: " + StringUtil.DD(",", clientList) + " server: " + ServerSigAlgorithms + ")";
							}
							
						}
						
						string message = methodName + " authentication failed. The following authentication methods are available for this user: " + availableMethods + ".";
						if (reason.Length > 0)
						{
							message += " Possible reason: " + reason;
						}
						
						LogInfo(message);
						throw new PgpException(1032, message);
					}
					
				}
				
				LogInfo(methodName + " authentication succeeded.");
			}
			
			if (ServerCompression.Equals("zlib@openssh.com"))
			{
				ResetCompressionStreams();
			}
			
			LogInfo("Successfully authenticated user for service \"" + service + "\".");
			// Channels may be opened from here on, and IsAuthenticated reports this flag.
			ChannelOpenAllowed = true;
			
			return;
		}

		/// <summary>
		/// Sends a pty-req and waits for the reply; only a type 100 reply counts as success. The
		/// size goes in either the character fields or the pixel fields, with the other pair zero,
		/// so 80 by 24 without pixels sends 80, 24, 0, 0. modes is converted by StringUtil.nF
		/// before it is sent.
		/// </summary>
		protected internal void RequestTerminal(SshChannel channel, string terminalType, int width, int height, bool usePixels, string modes)
		{
			string message;
			int channelId = channel.j();
			SshPacket request, response;
			LogInfo("Attempting to open " + terminalType + " terminal for channel [" + channelId + "].");
			request = SshSession.CreatePacket(98);
			request.tg(channel.D());
			request.tL("pty-req");
			request.E(true);
			request.tL(terminalType);
			request.tg(usePixels ? 0 : width);
			request.tg(usePixels ? 0 : height);
			request.tg(usePixels ? width : 0);
			request.tg(usePixels ? height : 0);
			request.tM(StringUtil.nF(modes));
			response = SendAndWaitForAnyType(request, new byte[] {99, 100});
			if (SshSession.GetPacketType(response) != 100)
			{
				message = "Could not open " + terminalType + " terminal for channel [" + channelId + "].";
				throw new PgpException(1033, message);
			}
			
			LogInfo("Successfully opened " + terminalType + " terminal for channel [" + channelId + "].");
		}
		
		/// <summary>
		/// Uses the same size layout as RequestTerminal, but asks for no reply, so the success log
		/// only means the packet was sent.
		/// </summary>
		protected internal void SendWindowChange(SshChannel channel, int width, int height, bool usePixels)
		{
			int channelId = channel.j();
			LogInfo("Attempting to update terminal size for channel [" + channelId + "].");
			SshPacket request = SshSession.CreatePacket(98);
			request.tg(channel.D());
			request.tL("window-change");
			request.E(false);
			request.tg(usePixels ? 0 : width);
			request.tg(usePixels ? 0 : height);
			request.tg(usePixels ? width : 0);
			request.tg(usePixels ? height : 0);
			SendPacket(request);
			LogInfo("Successfully update terminal size for channel [" + channelId + "].");
		}
		
		/// <summary>
		/// Sends the requestType channel request with want-reply set, and fails with code 1033
		/// unless the reply is type 100. The log label puts a subsystem's argument first: subsystem
		/// with argument sftp logs as sftp subsystem. A non-empty argument is encoded with
		/// GetCharset().
		/// </summary>
		protected internal void StartChannelService(SshChannel channel, string requestType, string argument)
		{
			string service = "";
			int channelId;
			SshPacket request, response;
			string message;
			if (StringUtil.DP(requestType, "subsystem") && argument != null && argument.Length > 0)
			{
				service = service + argument + " ";
			} 
			
			service += requestType;
			
			channelId = channel.j();
			LogInfo("Attempting to start service \"" + service + "\" on channel [" + channelId + "].");
			request = SshSession.CreatePacket(98);
			request.tg(channel.D());
			request.tL(requestType);
			request.E(true);
			if (argument != null && argument.Length > 0)
			{
				request.T(argument, GetCharset());
			} 
			
			response = SendAndWaitForAnyType(request, new byte[] {99, 100});
			if (SshSession.GetPacketType(response) != 100)
			{
				message = "Channel request failed: could not start \"" + service + "\".";
				throw new PgpException(1033, message);
			}
			
			LogInfo("Successfully started service \"" + service + "\" on channel [" + channelId + "].");
		}
		
		/// <summary>
		/// Until SessionState reaches 4, every packet goes to ProcessKexMessage. At 4, banners of
		/// type 53 are logged, type 64 is reported as message 1032 with the two values read by H()
		/// in parentheses, and every other type goes to the base.
		/// </summary>
		protected internal override bool ProcessMessage(SshPacket packet)
		{
			string message;
			bool handled;
			if (SessionState != 4)
			{
				handled = ProcessKexMessage(packet);
			} 
			else
			{
				switch (SshSession.GetPacketType(packet))
				{
					case 53:
						LogInfo("Userauth banner: " + packet.tO("UTF-8"));
						break;
						
					case 64:
						message = "(" + packet.H() + "." + packet.H() + ") " + packet.tO("UTF-8");
						NotifyMessage(1032, message);
						break;
						
					default:
						return base.ProcessMessage(packet);
				}
				
				handled = true;
			}
			
			return handled;
		}
		
		/// <summary>
		/// Parses text made of an algorithm, key data and comment separated by spaces; exactly
		/// three parts are required. The algorithm goes into algorithm[0] when a slot is given, and
		/// StringUtil.x turns the second part into the returned bytes. Input for which qR holds, a
		/// wrong part count or any exception give EmptyBytes, which callers test by length.
		/// </summary>
		protected internal byte[] ParseCertificateKey(string certificate, string[] algorithm)
		{
			string[] parts;
			try
			{
				if (StringUtil.qR(certificate))
				{
					return ConfigurableBase.EmptyBytes;
				}
				
				parts = StringUtil.P(certificate, " ", true, false);
				if (parts.Length != 3)
				{
					return ConfigurableBase.EmptyBytes;
				}
				
				if (algorithm != null && algorithm.Length > 0)
				{
					algorithm[0] = parts[0];
				} 
				
				return StringUtil.x(parts[1]);
			} catch (Exception)
			{
				return ConfigurableBase.EmptyBytes;
			}
			
		}
		
		/// <summary>
		/// Starts or continues a GSS key exchange. A new context replaces gssKexContext, and the
		/// realm, password and service principal are set up as in gssapi-with-mic. One context step
		/// with the current gssServerToken then produces gssClientToken. ProcessKexMessage calls
		/// this again for each continue token from the server.
		/// </summary>
		private void InitializeGssKeyExchange()
		{
			gssKexContext = new GssapiContext();
			bool isKerberos = true;
			string realm = kerberosRealm;
			gssKexContext.w("Kerberos");
			isKerberos = gssKexContext.w();
			bool hasPassword = password != null && password.Length > 0;
			string principal;
			if (isKerberos && (realm == null || realm.Length == 0) && (JS() == null || JS().Length == 0 || hasPassword))
			{
				LogInfo("Looking up default Kerberos Realm.");
				realm = gssKexContext.y(null);
			}
			
			if (realm != null && realm.Length > 0)
			{
				LogInfo("Using Kerberos Realm '" + realm + "'.");
			}
			
			if (hasPassword)
			{
				gssKexContext.F(userName + (isKerberos ? "@" + realm : ""), null, password);
			}
			
			principal = JS();
			if (isKerberos && (principal == null || principal.Length == 0))
			{
				principal = "host/" + GetBanner() + "@" + realm;
			}
			
			if (isKerberos)
			{
				LogInfo("Acquiring client Kerberos credentials with service principal '" + principal + "'.");
			}
			
			gssKexContext.H(principal, false);
			gssClientToken = null;
			LogInfo("Calling InitializeSecurityContext." + (gssServerToken != null ? " Server Token has " + gssServerToken.Length + " bytes." : ""));
			gssKexContext.K(principal, kerberosDelegation, false, gssServerToken, out gssClientToken);
			LogInfo("Authenticating with username '" + gssKexContext.c() + "'.");
		}
		
		/// <summary>
		/// Repeats the credential setup and one context step on the current gssKexContext, which
		/// overwrites gssClientToken, and then returns the MIC of data produced by gssKexContext.R.
		/// </summary>
		private byte[] ComputeGssKeyExchangeMic(byte[] data)
		{
			byte[] mic = null;
			bool isKerberos = true;
			string realm = kerberosRealm;
			isKerberos = gssKexContext.w();
			bool hasPassword = password != null && password.Length > 0;
			string principal;
			if (isKerberos && (realm == null || realm.Length == 0) && (JS() == null || JS().Length == 0 || hasPassword))
			{
				LogInfo("Looking up default Kerberos Realm.");
				realm = gssKexContext.y(null);
			}
			
			if (realm != null && realm.Length > 0)
			{
				LogInfo("Using Kerberos Realm '" + realm + "'.");
			}
			
			if (hasPassword)
			{
				gssKexContext.F(userName + (isKerberos ? "@" + realm : ""), null, password);
			}
			
			principal = JS();
			if (isKerberos && (principal == null || principal.Length == 0))
			{
				principal = "host/" + GetBanner() + "@" + realm;
			}
			
			if (isKerberos)
			{
				LogInfo("Acquiring client Kerberos credentials with service principal '" + principal + "'.");
			}
			
			gssKexContext.H(principal, false);
			LogInfo("Calling InitializeSecurityContext." + (gssServerToken != null ? " Server Token has " + gssServerToken.Length + " bytes." : ""));
			gssKexContext.K(principal, kerberosDelegation, false, gssServerToken, out gssClientToken);
			LogInfo("Authenticating with username '" + gssKexContext.c() + "'.");
			LogInfo("Signing GSSAPI MIC packet.");
			mic = gssKexContext.R(data);
			return mic;
		}
		
		/// <summary>
		/// Makes two round trips with Pageant through an 8192-byte named mapping. The first fetches
		/// the key list and offers each key to the server until one draws a type 60 reply. The
		/// second has that key sign the session data and sends the signed request. Each trip writes
		/// the request into a write view, sends the mapping name to the Pageant window and reads
		/// the answer from a read view. Views and handles are released in finally blocks, and every
		/// failure throws.
		/// </summary>
		private SshPacket AuthenticateWithPageant(string service, SshPacket response)
		{
			string algorithm = "";
			byte[] keyBlob = null;
			byte[] publicKeyBlob = null;
			IntPtr mapping = System.IntPtr.Zero;
			IntPtr readView = System.IntPtr.Zero;
			IntPtr pageantWindow = FindWindow("Pageant", "Pageant");
			if (pageantWindow == System.IntPtr.Zero)
			{
				throw new PgpException("Pageant is not running");
			}
			
			try
			{
				string mapName;
				// A random name for each request keeps the mappings from colliding.
				mapName = System.IO.Path.GetRandomFileName();
				mapping = CreateFileMapping(new System.IntPtr(-1), 0, 4, 0, 8192, mapName);
				if (mapping == System.IntPtr.Zero)
				{
					throw new PgpException("Failed to CreateFileMapping.");
				}
				
				IntPtr writeView = System.IntPtr.Zero;
				try
				{
					writeView = MapViewOfFile(mapping, 2, 0, 0, 8192);
					if (writeView == System.IntPtr.Zero)
					{
						throw new PgpException("Failed to MapViewOfFile for hWrite.");
					}
					
					// The header is a big-endian length followed by the request code at offset 4;
					// 8188 is the view size minus the 4-byte length field.
					System.Runtime.InteropServices.Marshal.WriteInt32(writeView, 0, System.Net.IPAddress.NetworkToHostOrder(8188));
					System.Runtime.InteropServices.Marshal.WriteByte(writeView, 4, 11);
				} finally
				{
					if (writeView != System.IntPtr.Zero)
					{
						UnmapViewOfFile(writeView);
						writeView = System.IntPtr.Zero;
					}
					
				}
				
				PageantCopyData copyData = new PageantCopyData();
				// Both branches give the same 32-bit pattern. The 32-bit process uses the negative
				// int form because new IntPtr(long) throws there for values above int.MaxValue.
				if (System.IntPtr.Size == 4)
				{
					copyData.P = new IntPtr(-2142351174);
				} 
				else
				{
					copyData.P = new IntPtr(2152616122L);
				}
				
				// The length includes the terminating zero that StringToCoTaskMemAnsi writes after
				// the name.
				copyData.H = mapName.Length + 1;
				try
				{
					copyData.s = System.Runtime.InteropServices.Marshal.StringToCoTaskMemAnsi(mapName);
					SendMessage(pageantWindow, 74, System.IntPtr.Zero, ref copyData);
				} finally
				{
					if (copyData.s != System.IntPtr.Zero)
					{
						System.Runtime.InteropServices.Marshal.FreeCoTaskMem(copyData.s);
						copyData.s = System.IntPtr.Zero;
					}
					
				}
				
				readView = MapViewOfFile(mapping, 4, 0, 0, 8192);
				if (readView == System.IntPtr.Zero)
				{
					throw new PgpException("Failed to MapViewOfFile for hRead.");
				}
				
				// The reply code at offset 4 must be 12; any other value is reported as no
				// response.
				if (System.Runtime.InteropServices.Marshal.ReadByte(readView, 4) != 12)
				{
					throw new PgpException("No response from Pageant. Verify this application and Pageant are running under the same user account.");
				}
				
				int keyCount, offset;
				// HostToNetworkOrder turns the big-endian count at offset 5 into host order, since
				// the byte swap works in either direction.
				keyCount = System.Net.IPAddress.HostToNetworkOrder(System.Runtime.InteropServices.Marshal.ReadInt32(readView, 5));
				if (keyCount == 0)
				{
					throw new PgpException("No keys are available from Pageant.");
				}
				
				// Entries start at offset 9: 4 length bytes, 1 code byte and 4 count bytes. Each
				// key and comment length is checked to fit before it is read; a key length read at
				// offset 9 leaves offset 13, which allows at most 8179 bytes.
				offset = 9;
				for (int keyIndex = 0; keyIndex < keyCount; keyIndex++)
				{
					int keyLength, i;
					if (offset > 8192 - 4)
					{
						throw new PgpException("Invalid response from Pageant.");
					}
					
					keyLength = System.Net.IPAddress.HostToNetworkOrder(System.Runtime.InteropServices.Marshal.ReadInt32(readView, offset));
					offset += 4;
					if (keyLength < 0 || keyLength > 8192 - offset)
					{
						throw new PgpException("Invalid response from Pageant.");
					}
					
					keyBlob = new byte[keyLength];
					for (i = 0; i < keyLength; i++)
					{
						keyBlob[i] = System.Runtime.InteropServices.Marshal.ReadByte(readView, offset + i);
					}
					
					offset += keyLength;
					int commentLength;
					if (offset > 8192 - 4)
					{
						throw new PgpException("Invalid response from Pageant.");
					}
					
					commentLength = System.Net.IPAddress.HostToNetworkOrder(System.Runtime.InteropServices.Marshal.ReadInt32(readView, offset));
					offset += 4;
					if (commentLength < 0 || commentLength > 8192 - offset)
					{
						throw new PgpException("Invalid response from Pageant.");
					}
					
					offset += commentLength;
					// The key blob's leading name is its algorithm. The key is offered unsigned,
					// and the loop stops at the first type 60 reply, leaving keyBlob and algorithm
					// set for that key.
					SshPacket keyPacket = new SshPacket(keyBlob);
					algorithm = keyPacket.w();
					Certificate key;
					key = new Certificate(10, keyBlob, "", "");
					publicKeyBlob = GetPublicKeyBlob(key);
					keyPacket = SshSession.CreatePacket(50);
					keyPacket.T(userName, "UTF-8");
					keyPacket.T(service, "US-ASCII");
					keyPacket.T("publickey", "US-ASCII");
					keyPacket.E(false);
					keyPacket.tL(algorithm);
					keyPacket.tM(publicKeyBlob);
					response = SendAndWaitForAnyType(keyPacket, new byte[] {60, 51, 52});
					if (SshSession.GetPacketType(response) == 60)
					{
						break;
					}
					
				}
				
			} finally
			{
				if (readView != System.IntPtr.Zero)
				{
					UnmapViewOfFile(readView);
					readView = System.IntPtr.Zero;
				}
				
				if (mapping != System.IntPtr.Zero)
				{
					CloseHandle(mapping);
					mapping = System.IntPtr.Zero;
				}
				
			}
			
			// Only a type 60 reply leads to signing; if every key drew 51 or 52, the final throw
			// reports the key as missing.
			if (response != null && SshSession.GetPacketType(response) == 60)
			{
				SshPacket signRequest = SshSession.CreatePacket(50);
				signRequest.T(userName, "UTF-8");
				signRequest.T(service, "US-ASCII");
				signRequest.T("publickey", "US-ASCII");
				signRequest.E(true);
				signRequest.tL(algorithm);
				signRequest.tM(publicKeyBlob);
				SshPacket signedData = new SshPacket();
				signedData.tM(GetSessionId());
				// Signed data as in AuthenticateUser: the session id, then the request from x(5)
				// onward, taken before the signature is added.
				signedData.O(signRequest.x(5));
				byte[] dataToSign = signedData.M();
				try
				{
					string mapName;
					mapName = System.IO.Path.GetRandomFileName();
					mapping = CreateFileMapping(new System.IntPtr(-1), 0, 4, 0, 8192, mapName);
					if (mapping == System.IntPtr.Zero)
					{
						throw new PgpException("Failed to CreateFileMapping.");
					}
					
					IntPtr writeView = System.IntPtr.Zero;
					try
					{
						writeView = MapViewOfFile(mapping, 2, 0, 0, 8192);
						if (writeView == System.IntPtr.Zero)
						{
							throw new PgpException("Failed to MapViewOfFile for hWrite.");
						}
						
						System.Runtime.InteropServices.Marshal.WriteInt32(writeView, 0, System.Net.IPAddress.NetworkToHostOrder(8188));
						// The request takes 13 header bytes (total length, code and two 4-byte
						// lengths) plus the key and the data; a larger request is refused before
						// the key and data are written.
						if (13 + keyBlob.Length + dataToSign.Length > 8192)
						{
							throw new PgpException("Sign request is too large for Pageant.");
						}
						
						System.Runtime.InteropServices.Marshal.WriteByte(writeView, 4, 13);
						System.Runtime.InteropServices.Marshal.WriteInt32(writeView, 5, System.Net.IPAddress.NetworkToHostOrder(keyBlob.Length));
						for (int i = 0; i < keyBlob.Length; i++)
						{
							System.Runtime.InteropServices.Marshal.WriteByte(writeView, 9 + i, keyBlob[i]);
						}
						
						System.Runtime.InteropServices.Marshal.WriteInt32(writeView, 9 + keyBlob.Length, System.Net.IPAddress.NetworkToHostOrder(dataToSign.Length));
						for (int i = 0; i < dataToSign.Length; i++)
						{
							System.Runtime.InteropServices.Marshal.WriteByte(writeView, 13 + keyBlob.Length + i, dataToSign[i]);
						}
						
					} finally
					{
						if (writeView != System.IntPtr.Zero)
						{
							UnmapViewOfFile(writeView);
							writeView = System.IntPtr.Zero;
						}
						
					}
					
					PageantCopyData copyData = new PageantCopyData();
					if (System.IntPtr.Size == 4)
					{
						copyData.P = new IntPtr(-2142351174);
					} 
					else
					{
						copyData.P = new IntPtr(2152616122L);
					}
					
					copyData.H = mapName.Length + 1;
					try
					{
						copyData.s = System.Runtime.InteropServices.Marshal.StringToCoTaskMemAnsi(mapName);
						SendMessage(pageantWindow, 74, System.IntPtr.Zero, ref copyData);
					} finally
					{
						if (copyData.s != System.IntPtr.Zero)
						{
							System.Runtime.InteropServices.Marshal.FreeCoTaskMem(copyData.s);
							copyData.s = System.IntPtr.Zero;
						}
						
					}
					
					readView = MapViewOfFile(mapping, 4, 0, 0, 8192);
					if (readView == System.IntPtr.Zero)
					{
						throw new PgpException("Failed to MapViewOfFile for hRead.");
					}
					
					// The reply code must be 14, and the signature length at offset 5 must fit in
					// the 8183 bytes after the header.
					if (System.Runtime.InteropServices.Marshal.ReadByte(readView, 4) != 14)
					{
						throw new PgpException("No response from Pageant. Verify this application and Pageant are running under the same user account.");
					}
					
					int signatureLength;
					signatureLength = System.Net.IPAddress.HostToNetworkOrder(System.Runtime.InteropServices.Marshal.ReadInt32(readView, 5));
					if (signatureLength < 0 || signatureLength > 8192 - 9)
					{
						throw new PgpException("Invalid response from Pageant.");
					}
					
					byte[] signature = new byte[signatureLength];
					for (int i = 0; i < signatureLength; i++)
					{
						signature[i] = System.Runtime.InteropServices.Marshal.ReadByte(readView, 9 + i);
					}
					
					signRequest.tM(signature);
					response = SendAndWaitForAnyType(signRequest, new byte[] {52, 51});
					if (SshSession.GetPacketType(response) != 52)
					{
						throw new PgpException("Sign get response SSH_MSG_USERAUTH_FAILURE.");
					}
					
				} finally
				{
					if (readView != System.IntPtr.Zero)
					{
						UnmapViewOfFile(readView);
						readView = System.IntPtr.Zero;
					}
					
					if (mapping != System.IntPtr.Zero)
					{
						CloseHandle(mapping);
						mapping = System.IntPtr.Zero;
					}
					
				}
				
				return response;
			} 
			
			throw new PgpException("Pageant does not contain the required key.");
		}
		
		/// <summary>
		/// Formats a count of seconds after the Unix epoch for log messages; the value is cast to
		/// int before it is applied.
		/// </summary>
		private string FormatUnixTime(long seconds)
		{
			DateFormatter date = new DateFormatter("19700101000000+00:00").E((int) seconds);
			string text = date.Q("yyyy-MM-dd HH:mm:ss");
			return text;
		}
		
		/// <summary>
		/// Parses an RSA host certificate blob into a table. HostKey is rebuilt as a plain ssh-rsa
		/// key from the certificate's exponent and modulus, CAKey holds the raw CA key blob, and
		/// Result is True unless a check fails. The checks run in order: certificate type 2 naming
		/// this host among its principals, the current time inside the validity window, then the
		/// CA's RSA signature. Any parse error sets Result to False and leaves the original blob as
		/// HostKey.
		/// </summary>
		protected internal System.Collections.Hashtable ParseSignedHostKey(byte[] hostKeyBlob)
		{
			System.Collections.Hashtable result = new System.Collections.Hashtable();
			SystemUtil.SyncSet(result, "HostKey", hostKeyBlob);
			SystemUtil.SyncSet(result, "CAKey", ConfigurableBase.EmptyBytes);
			SystemUtil.SyncSet(result, "Result", "True");
			try
			{
				SshPacket packet;
				byte[] exponent, modulus;
				long validAfter, validBefore;
				byte[] caKey;
				SshPacket caPacket;
				byte[] caExponent, caModulus;
				packet = new SshPacket(hostKeyBlob);
				// Fields are read in order: name, one skipped field, exponent, modulus, 8 skipped
				// bytes, type, one skipped string, principals, the two validity times, three
				// skipped fields and the CA key, whose own blob supplies the CA exponent and
				// modulus.
				packet.w();
				packet.R();
				exponent = packet.R();
				modulus = packet.R();
				packet.tx(8);
				int certType = packet.H();
				packet.w();
				byte[] principals = packet.R();
				validAfter = packet.c();
				validBefore = packet.c();
				packet.R();
				packet.R();
				packet.R();
				caKey = packet.R();
				caPacket = new SshPacket(caKey);
				caPacket.w();
				caExponent = caPacket.R();
				caModulus = caPacket.R();
				long now;
				now = StringUtil.P();
				// A type other than 2 or a principal mismatch fails first. In the next test the
				// casts compare times as unsigned, so a validBefore with the top bit set, such as
				// all one bits (-1 as a long), counts as far in the future rather than in the
				// past.
				if (certType != 2 || !CertificateHasPrincipal(principals, GetBanner()))
				{
					LogInfo("The server host key certificate is not a host certificate for this host.");
					SystemUtil.SyncSet(result, "Result", "False");
				}
				else if ((ulong)now < (ulong)validAfter || (ulong)now > (ulong)validBefore)
				{
					LogInfo("The server host key is expired.(valid after: " + FormatUnixTime(validAfter) + "  valid before: " + FormatUnixTime(validBefore) + ").");
					SystemUtil.SyncSet(result, "Result", "False");
				} 
				else
				{
					int signedLength;
					signedLength = packet.D();
					packet.y();
					byte[] signedData = packet.tx(signedLength);
					byte[] signatureBlob = packet.R();
					caPacket = new SshPacket(signatureBlob);
					string signatureType = caPacket.w();
					byte[] signature = caPacket.R();
					byte[] digest;
					// The CA signature is checked as an RSA signature over the certificate bytes before
					// the signature field, with the hash its type names (SHA1, SHA256 or SHA512).
					string hashName = "rsa-sha2-512".Equals(signatureType) ? "SHA512" :
						("rsa-sha2-256".Equals(signatureType) ? "SHA256" : "SHA1");
					digest = CipherEngine.c(hashName, signedData);
					
					System.Security.Cryptography.RSAParameters parameters = new System.Security.Cryptography.RSAParameters();
					parameters.Exponent = caExponent;
					parameters.Modulus = caModulus;
					CipherEngine verifier = new CipherEngine();
					verifier.R(parameters);
					bool valid;
					valid = verifier.c(signature, digest, hashName);
					if (!valid)
					{
						LogInfo("Failed to verify signed host key.");
						SystemUtil.SyncSet(result, "Result", "False");
					}
					
				}
				
				// The plain RSA key is written as name, exponent and modulus so it loads as an
				// ordinary host key; these table entries are set even when Result is False.
				SshPacket rsaKey = new SshPacket();
				rsaKey.tL("ssh-rsa");
				rsaKey.tM(exponent);
				rsaKey.tM(modulus);
				SystemUtil.SyncSet(result, "HostKey", rsaKey.M());
				SystemUtil.SyncSet(result, "CAKey", caKey);
			} catch (Exception ex)
			{
				LogInfo("Failed to parse signed host key: " + PgpException.c(ex));
				SystemUtil.SyncSet(result, "Result", "False");
			}
			
			return result;
		}

		/// <summary>
		/// An empty or null principal list matches any host. Otherwise entries are read until D()
		/// reaches the blob length and compared with host ignoring case, so a principal Server1
		/// matches server1.
		/// </summary>
		private bool CertificateHasPrincipal(byte[] principals, string host)
		{
			if (principals == null || principals.Length == 0)
				return true;
			SshPacket reader = new SshPacket(principals);
			while (reader.D() < principals.Length)
			{
				if (string.Equals(reader.w(), host, System.StringComparison.OrdinalIgnoreCase))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Runs a key exchange state machine for each method family. Group exchange accepts type 31
		/// only at SessionState 1, moving to 2, and type 33 only at 2, moving to 3 after
		/// verification. Other non-GSS exchanges accept type 31 only at 1, then move to 3. GSS
		/// exchange: 31 carries a continue token that is answered with a new client token, 33 is
		/// stored as SessionIdentifier, 32 completes, and 34 throws. Other types go to
		/// base.ProcessMessage.
		/// </summary>
		private bool ProcessKexMessage(SshPacket packet)
		{
			string message;
			bool succeeded;
			string error;
			if (KexAlgorithms.c(NegotiatedKex))
			{
				switch (SshSession.GetPacketType(packet))
				{
					case 31 :
						if (SessionState != 1)
						{
							message = "Received unexpected message SSH_MSG_KEX_DH_GEX_GROUP from server.";
							throw new PgpException(13003, message);
						}
						
						HandleGroupExchangeGroup(packet);
						SessionState = 2;
						break;
						
					case 33 :
						if (SessionState != 2)
						{
							message = "Received unexpected message SSH_MSG_KEX_DH_GEX_REPLY from server.";
							throw new PgpException(13003, message);
						}
						
						VerifyKeyExchangeReply(packet);
						SessionState = 3;
						break;
						
					default:
						return base.ProcessMessage(packet);
				}
				
			} 
			else
			{
				if (KexAlgorithms.O(NegotiatedKex))
				{
					switch (SshSession.GetPacketType(packet))
					{
						case 31 :
							gssServerToken = packet.R();
							InitializeGssKeyExchange();
							packet = SshSession.CreatePacket(31);
							packet.tM(gssClientToken);
							SendPacketWithFlag(packet, true);
							break;
							
						case 33 :
							SessionIdentifier = packet.R();
							break;
							
						case 32 :
							if (KexAlgorithms.Q(NegotiatedKex))
							{
								SetLocalSecretValue(packet.R());
							} 
							else
							{
								SetLocalSecretValue(new BigNumber(1, packet.R()));
							}
							
							// One string is skipped before the success flag. When the flag is
							// false, the state stays as it was and no keys are derived.
							packet.w();
							succeeded = packet.N();
							if (succeeded)
							{
								gssServerToken = packet.R();
								SessionState = 3;
								DeriveKeys();
								if (!ReExchangeOnDemand)
								{
									OnRekeyComplete();
								}
								
							}
							
							break;
							
						case 34 :
							packet.H();
							packet.H();
							error = packet.w();
							packet.w();
							throw new PgpException(13003, "GSS Key exchange error: " + error);
							
						default:
							return base.ProcessMessage(packet);
					}
					
				} 
				else
				{
					switch (SshSession.GetPacketType(packet))
					{
						case 31 :
							if (SessionState != 1)
							{
								message = "Received unexpected message SSH_MSG_KEXDH_REPLY from server.";
								throw new PgpException(13003, message);
							}
							
							VerifyKeyExchangeReply(packet);
							SessionState = 3;
							break;
							
						default:
							return base.ProcessMessage(packet);
					}
					
				}
				
			}
			
			return true;
		}

		/// <summary>
		/// Hook with an empty body, called before each reconnect attempt; setting cancel[0] stops
		/// reconnection.
		/// </summary>
		protected internal virtual void CheckReconnectAllowed(string host, int port, int attempt, int remaining, int maxRetries, int interval, int reserved1, int reserved2, bool[] cancel)
		{
			return;
		}

		/// <summary>
		/// The methods from here on pass events to eventSink, and prompts, host key checks and log
		/// lines to promptSink; each does nothing while its sink is null. Here the base handles the
		/// close first.
		/// </summary>
		public override void OnSocketClosed(int code, string description)
		{
			base.OnSocketClosed(code, description);
			if (eventSink != null)
			{
				eventSink.Sp(code, description);
			}
			
		}

		/// <summary>
		/// Only the name, code and description are forwarded.
		/// </summary>
		public override void NotifyKeyEvent(string name, int code, string description, string detail)
		{
			if (eventSink != null)
			{
				eventSink.Ad(name, code, description);
			}
			
		}

		/// <summary>
		/// Besides forwarding the error, this withdraws permission to open channels and removes
		/// every channel from the table.
		/// </summary>
		public override void OnSocketError(int code, string description)
		{
			base.OnSocketError(code, description);
			if (eventSink != null)
			{
				eventSink.SG(code, description);
			}
			
			ChannelOpenAllowed = false;
			System.Collections.Hashtable channels = GetChannels();
			System.Collections.IEnumerator enumerator = SystemUtil.GetDictionaryEnumerator(channels);
			while (enumerator.MoveNext())
			{
				string key = (string) (enumerator.Current);
				channels.Remove(key);
			}
			
		}

		public override void NotifyMessage(int code, string description)
		{
			if (eventSink != null)
			{
				eventSink.St(code, description);
			}
			
		}

		protected internal override void OnChannelOpened(SshChannel channel)
		{
			if (eventSink != null)
			{
				eventSink.YtY("" + channel.j());
			}
			
		}

		protected internal override void OnChannelClosed(SshChannel channel)
		{
			if (eventSink != null)
			{
				eventSink.Ytm("" + channel.j());
			}
			
		}

		protected internal override void OnChannelEndOfData(SshChannel channel)
		{
			if (eventSink != null)
			{
				eventSink.Ytn("" + channel.j());
			}
			
		}

		/// <summary>
		/// Channel events identify the channel by i(), or by the text of j() for open, close and
		/// end-of-data.
		/// </summary>
		protected internal override void HandleChannelData(SshChannel channel, SshPacket packet)
		{
			if (eventSink != null)
			{
				eventSink.SI(channel.i(), packet.R());
			}
			
		}
		
		protected internal override void HandleChannelRequest(SshChannel channel, string requestType, SshPacket packet, bool[] accepted)
		{
			if (eventSink != null)
			{
				eventSink.pB(channel.i(), requestType, packet.M(), accepted);
			}
			
		}

		protected internal override void HandleWantReply(SshChannel channel, string requestType, SshPacket packet)
		{
			if (eventSink != null)
			{
				eventSink.Aq(channel.i(), requestType, packet.M());
			}
			
		}

		protected internal override void OnChannelReady(SshChannel channel)
		{
			if (eventSink != null)
			{
				eventSink.Ytf(channel.i());
			}
			
		}
		
		protected internal virtual void NotifyKeyboardPrompt(string[] prompt)
		{
			if (promptSink != null)
			{
				promptSink.YGB(prompt);
			}
			
		}

		/// <summary>
		/// The prompt sink receives the decision so far in accepted[0] and may change it; without a
		/// sink, the earlier stages decide alone.
		/// </summary>
		protected internal virtual void ValidateHostKey(byte[] hostKey, string fingerprint, string algorithm, string subject, string issuer, string chainError, bool[] accepted)
		{
			if (promptSink != null)
			{
				promptSink.e(hostKey, fingerprint, algorithm, subject, issuer, chainError, accepted);
			}
			
		}

		protected internal override void WriteLog(string message)
		{
			if (promptSink != null)
			{
				promptSink.YGJ(message);
			}
			
		}

		public override void WriteLog(int level, string message, string logType)
		{
			if (promptSink != null)
			{
				promptSink.AW(level, message, logType);
			}
			
		}

		/// <summary>
		/// Answers come back in response[0]. Without a prompt sink the caller's initial value
		/// stays, which in AuthenticateUser is an empty string or a prefilled password.
		/// </summary>
		protected internal virtual void PromptUser(string name, string instruction, string prompt, string[] response, bool echo)
		{
			if (promptSink != null)
			{
				promptSink.nm(name, instruction, prompt, response, echo);
			}
			
		}

		/// <summary>
		/// The sink decides through accepted[0]; without a sink, the value the caller put there
		/// stays.
		/// </summary>
		protected internal override void ApproveChannelOpen(string channelType, string origin, byte[] data, bool[] accepted)
		{
			if (eventSink != null)
			{
				eventSink.pJ(channelType, origin, data, accepted);
			}
			
		}
	}
}
