/*
 * Implements an FTP client connection with plain, explicit TLS/SSL and implicit FTPS modes. Every
 * user operation becomes a numeric action code for PerformAction, which holds the ekt lock,
 * refuses new work while currentAction is nonzero, logs in first when tS() is false, sends the
 * control commands and then winds down the data channel and reads the final reply. ReadReply and
 * ProcessReplyCode turn multi-line server replies into completion or PgpException errors.
 * OpenDataChannel prepares each transfer in passive (PASV/EPSV) or active (PORT/EPRT) mode, and
 * ParseDirEntry turns listing lines into entries. Callbacks made off the ChannelLifecycle W thread
 * are queued on the dispatcher and waited for.
 */
using System;
using System.Globalization;
using System.IO;

namespace Compression
{
	/// <summary>
	///	Implementation of a FTP connection (FTP and FTPS are supported).
	/// </summary>
	internal sealed class FtpConnection : FileUploadBase
	{
		/// <summary>
		/// Flag value passed to every PatternMatcher built here, both the three built-in listing
		/// patterns and the user DirEntryPattern.
		/// </summary>
		private const int ListPatternFlags = 5;

		/// <summary>
		/// When true, the login action sends CCC and then calls ic(). The setter also pushes
		/// "GracefullyShutDownSSL=true" through Sx. ConfigureSetting maps both UseClearChannel
		/// names to this flag.
		/// </summary>
		private bool	gracefulShutDownSsl					= false;
		/// <summary>
		/// When true, login sends PBSZ 0 / PROT C, explicit negotiation skips PBSZ 0 / PROT P, and
		/// OpenDataChannel uses Vr(3) without copying the SSL settings.
		/// </summary>
		private bool	clearDataChannel					= false;
		/// <summary>
		/// Chooses AUTH SSL over AUTH TLS. With SSL, Negotiate does not log in, so login happens
		/// later in action 2.
		/// </summary>
		private bool	authWithSsl							= false;
		/// <summary>
		/// When true, action 2 sends PBSZ 0 / PROT P after login if iN() is 1, or if iN() is 0 and
		/// the port is not 21.
		/// </summary>
		private bool	useProtWhenImplicit					= true;
		private	bool	stopSslBeforeDisconnecting			= false;
		private bool	disconnectWhenSslComplete			= false;
		private bool	reuseSslSession						= true;
		private bool	reusePiSslSession					= true;
		/// <summary>
		/// Raw command line for action 17. When it is empty, action 17 only reads a reply.
		/// </summary>
		private string	command								= "";
		private DataChannel	dataChannel						= null;
		/// <summary>
		/// Zero means idle. PerformAction sets the action code here and puts it back to 0 in its
		/// final block. ChangeDirectory and PerformAction throw 143 while it is nonzero.
		/// </summary>
		private	int		currentAction						= 0;
		internal int TransferType							= 0;
		/// <summary>
		/// Parsed with long.Parse at the start of every action, and text that does not parse fails
		/// the action with 202. Any non-empty value other than "0" also sends REST before RETR,
		/// STOR, APPE or STOU.
		/// </summary>
		private string	startByte							= "0";
		/// <summary>
		/// Three-character reply codes whose 4xx/5xx replies must not throw. PerformAction empties
		/// this list after every action, so it has to be set again before each one.
		/// </summary>
		private string[]ignorableErrors						= new string[0];
		/// <summary>
		/// Listing lines that start with any of these prefixes, compared case-insensitively, are
		/// dropped by ParseDirEntry.
		/// </summary>
		private string[]ignoreEntries						= new string[0];
		/// <summary>
		/// When true, Login keeps reading lines after USER until one starts with a digit.
		/// </summary>
		private bool	multilineBanner						= false;
		private bool	passiveMode							= false;
		private string	userName							= "";
		private string	proxyUser							= "";
		private string	proxyPassword						= "";
		/// <summary>
		/// Value 1 makes Login send a second USER (and PASS when set) with the proxy credentials.
		/// </summary>
		private	int		proxyType							= 0;
		private string	password							= "";
		private string	account								= "";
		private	bool	loggedIn							= false;
		private string	remotePath							= "";
		private string	remoteFile							= "";
		private string	renameTarget						= "";
		/// <summary>
		/// Passed as acceptPreliminary for action 17, so a 1xx reply ends that read.
		/// </summary>
		private bool	singleLineCommandResponse			= false;
		/// <summary>
		/// SendCommand sets this to false and ReadReply sets it to true. PerformAction reads one
		/// more reply at the end when it is still false.
		/// </summary>
		private bool	replyComplete						= false;
		private bool	overwriteLocal						= true;
		private bool	appendToLocalFile					= false;
		private bool	useEpsv								= false;
		private bool	useEprt								= false;
		private	bool	connectDataChannelFirst				= false;
		private bool	useRemoteHostAddressForPassive		= false;
		private bool	autoSelectDataIp					= true;
		private string	activeModePortAddress				= "";
		/// <summary>
		/// -1 stores every entry, a positive value caps how many are stored, and 0 stores none.
		/// Listener events fire in all three cases.
		/// </summary>
		private	int		maxDirEntries						= -1;
		private string	fileTimeFormat						= "M/d/yyyy hh:mm:ss tt";
		private string	activeModeIp						= "";
		private DirEntryFormatter	dirEntryFormatter		= null;
		private	PatternMatcher		dirEntryPattern			= null;
		/// <summary>
		/// Group indexes below come from SetDirEntryPattern. A value of -1 means that field is not
		/// read from the match.
		/// </summary>
		private string	dirEntryPatternSource				= "";
		private int		sizeGroup							= -1;
		private int		timeGroup							= -1;
		private int		nameGroup							= -1;
		private int		typeGroup							= -1;
		private string	directoryTypeValue					= "";
		/// <summary>
		/// Unix-style listing. ParseDirEntry reads group 1 as the type letter ("d" means
		/// directory), group 2 as size, group 3 as the date/time text and group 4 as the name.
		/// </summary>
		private PatternMatcher		unixListPattern			= new PatternMatcher("([dl\\-])(?:(?:[r\\-][w\\-][xst\\-]){3})\\s+\\d*\\s+(?:\\S+\\s+){0,2}\\S+\\s+(\\d+)\\s+((?:(?:[ \\d]\\d\\s+[A-Z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff])|(?:[A-Z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff]\\s+[ \\d]\\d)|(?:\\d?\\d\\w\\s+[ \\d]\\d\\w))\\s+(?:(?:\\d\\d\\d\\d\\w?)|(?:\\d{1,2}:\\d\\d(?:\\s+(?:AM|PM))?)))\\s+(.*)", ListPatternFlags);
		/// <summary>
		/// Windows-style listing. Group 1 is the timestamp, group 2 is "&lt;DIR&gt;" or a size and
		/// group 3 is the name.
		/// </summary>
		private PatternMatcher		windowsListPattern		= new PatternMatcher("(\\d\\d-\\d\\d-\\d\\d(?:\\d\\d)?\\s+\\d\\d:\\d\\d(?:AM|PM)?)\\s+(<DIR>|\\d+)\\s+(.*)", ListPatternFlags);
		/// <summary>
		/// Third listing style, tried last. Group 1 is size, group 2 is time and group 3 is name,
		/// and these entries are never marked as directories.
		/// </summary>
		private	PatternMatcher		alternateListPattern	= new PatternMatcher("[I-][AC-][R-][T-][E-][M-][U-][N-][P-]-(?:TCP|FTP)\\s+[A]\\s+[^\\s]+\\s+\\d+\\s+(\\d+)\\s+([A-Z][a-z][a-z]\\s?\\d\\d\\s+\\d\\d:\\d\\d)\\s+(.*)", ListPatternFlags);
		private	FtpEventListener	eventListener			= null;
		private	EventDispatcher		dispatcher				= null;
		/// <summary>
		/// When true, listener callbacks raised on a thread other than ChannelLifecycle W go
		/// through the dispatcher instead of straight to the listener.
		/// </summary>
		private	bool	synchronizeEvents					= true;
		/// <summary>
		/// Collected listing entries. Cleared on every successful CWD/CDUP and before every listing
		/// action.
		/// </summary>
		private HeaderCollection	dirEntries				= new HeaderCollection();
		private	bool	calculatePercentDone				= true;
		private	bool	preserveFileTime					= false;
		private	bool	useModeZ							= false;
		private	int		modeZLevel							= 7;
		private bool	useMlsd								= false;
		private bool	useMlst								= false;
		/// <summary>
		/// When true, listing lines starting with "total" (any case) are skipped.
		/// </summary>
		private	bool	checkTotalEntry						= true;
		/// <summary>
		/// Holds the body lines of the last multi-line reply, each followed by CRLF. The opening
		/// and closing lines are excluded. MLST parsing reads its fact line from here.
		/// </summary>
		private	string	multilineReply						= "";
		private	string	virtualHostName						= "";
		/// <summary>
		/// When true, listing commands go out with an empty argument and ParseDirEntry filters
		/// names against remoteFile with FileMask.B.
		/// </summary>
		private bool	applyFileMaskLocally				= false;
		private int		dataLocalPort						= 0;
		
		public byte[] RawDirListBytes = ByteDefaults.ekh;
		
		/// <summary>
		/// AttachListener runs before Initialize, so the typed eventListener is already set when
		/// Initialize runs.
		/// </summary>
		public FtpConnection(object listener, object context) : base(listener, context)
		{
			AttachListener(listener);
			Initialize();
		}
		
		/// <summary>
		/// Keeps a typed reference only for an FtpEventListener. Any other listener leaves
		/// eventListener unchanged but is still handed to the base class.
		/// </summary>
		public override void AttachListener(object listener)
		{
			if (listener is FtpEventListener)
			{
				this.eventListener = (FtpEventListener)listener;
			}
			base.AttachListener(listener);
		}
		
		/// <summary>
		/// Disposes any existing data channel with ReleaseResources(true) before creating a new
		/// one. It then restores the connection-mode defaults here and the remaining settings
		/// through ResetProperties.
		/// </summary>
		private void Initialize()
		{
			this.dispatcher = new EventDispatcher(this, ekt);
			if (this.dataChannel != null)
			{
				this.dataChannel.ReleaseResources(true);
				this.dataChannel = null;
			}
			this.dataChannel = new DataChannel(this, ekt);
			gB(21);
			go(ByteDefaults.p);
			Va(true);
			this.currentAction = 0;
			this.TransferType = 0;
			passiveMode = false;
			overwriteLocal = true;
			authWithSsl = false;
			useProtWhenImplicit = true;
			useEpsv = this.useEprt = false;
			this.connectDataChannelFirst = false;
			autoSelectDataIp = true;
			this.useRemoteHostAddressForPassive = false;
			this.loggedIn = false;
			singleLineCommandResponse = false;
			ResetProperties();
			SetServerUrl("");
		}
		
		/// <summary>
		/// The data channel is disposed before the base class releases its own resources.
		/// </summary>
		public override void ReleaseResources(bool disposing)
		{
			if (this.dataChannel != null)
			{
				this.dataChannel.Dispose();
			}
			base.ReleaseResources(disposing);
		}
		
		/// <summary>
		/// Returns "" when ArrayUtilities.iV accepts the value. Otherwise the text goes through a
		/// TextBuffer with o(), T() and e().
		/// </summary>
		private string DecodeUrlPart(string value)
		{
			string result;
			if (ArrayUtilities.iV(value))
			{
				result = "";
			}
			else
			{
				TextBuffer buffer = new TextBuffer();
				buffer.o(value);
				buffer.T();
				result = buffer.e();
			}
			return result;
		}
		
		/// <summary>
		/// Parses into locals only. Any parse failure returns false before the state-changing calls
		/// after the try block, so a rejected URL leaves every setting untouched.
		/// </summary>
		private bool ParseUrl(string url)
		{
			bool implicitSsl = false;
			bool bracketedHost = false;
			string urlUser = "";
			string urlPassword = "";
			string host = "";
			int port = 21;
			string path = "";
			string fileName = "";
			string type = "";
			try
			{
				int index = 0;
				int bracketIndex = 0;
				url = url.Trim();
				if (url.StartsWith("ftp://", StringComparison.Ordinal))
				{
					url = ArrayUtilities.Vk(url, "ftp://".Length);
					port = 21;
				}
				else if (url.StartsWith("ftps://", StringComparison.Ordinal))
				{
					url = ArrayUtilities.Vk(url, "ftps://".Length);
					implicitSsl = true;
					port = 990;
				}
				else
				{
					return false;
				}
				// Credentials are the text before the first '@'. A credential part with more than
				// one ':' is rejected, and a missing ':' gives an empty password.
				if (url.Contains("@"))
				{
					index = url.IndexOf("@", StringComparison.Ordinal);
					string credentials = ArrayUtilities.k(url, 0, index);
					url = ArrayUtilities.Vk(url, index + 1).Trim();
					string[] parts = ArrayUtilities.VX(credentials, ":");
					if (parts.Length != 2 && parts.Length != 1)
					{
						return false;
					}
					urlUser = parts[0];
					urlPassword = ((parts.Length > 1) ? parts[1] : "");
				}
				// The host part runs up to the first '/'. The rest keeps its leading '/' for the
				// path split below.
				index = url.IndexOf("/", StringComparison.Ordinal);
				if (index < 0)
				{
					index = url.Length;
				}
				string hostPart = ArrayUtilities.k(url, 0, index);
				url = ArrayUtilities.Vk(url, index);
				index = hostPart.LastIndexOf(":", StringComparison.Ordinal);
				bracketIndex = hostPart.LastIndexOf("]", StringComparison.Ordinal);
				// A port is split off only when the last ':' comes after the last ']', so the
				// colons of a bracketed IPv6 literal are not taken as a port. For example,
				// "[::1]:2121" gives host "::1" and port 2121, while "[::1]" keeps the scheme
				// default. A non-numeric port throws and is caught as false.
				if (index > 0 && index > bracketIndex)
				{
					string portText = ArrayUtilities.Vk(hostPart, index + 1);
					hostPart = ArrayUtilities.k(hostPart, 0, index);
					port = int.Parse(portText);
				}
				hostPart = hostPart.Trim();
				if (hostPart.StartsWith("[", StringComparison.Ordinal) && hostPart.EndsWith("]", StringComparison.Ordinal))
				{
					host = ArrayUtilities.k(hostPart, 1, hostPart.Length - 1);
					bracketedHost = true;
				}
				else
				{
					host = hostPart;
				}
				// Handles a ";type=x" suffix. For "/pub/a.bin;type=i", type becomes "i" and the
				// path part becomes "/pub/a.bin". A suffix not shaped like "type=" makes the whole
				// URL invalid, and anything from a '+' on is dropped.
				if (url.Contains(";"))
				{
					index = url.LastIndexOf(";", StringComparison.Ordinal);
					type = ArrayUtilities.Vk(url, index + 1).Trim();
					url = ArrayUtilities.k(url, 0, index).Trim();
					if (type.StartsWith("type", StringComparison.Ordinal))
					{
						type = ArrayUtilities.Vk(type, 4).Trim();
					}
					else
					{
						return false;
					}
					if (type.StartsWith("=", StringComparison.Ordinal))
					{
						type = ArrayUtilities.Vk(type, 1).Trim();
					}
					else
					{
						return false;
					}
					index = type.IndexOf("+", StringComparison.Ordinal);
					if (index >= 0)
					{
						type = ArrayUtilities.k(type, 0, index);
					}
					type = type.ToLower(CultureInfo.InvariantCulture);
				}
				// Splits directory from file name. "/a.txt" gives path "/" and file "a.txt", and
				// "/pub/a.txt" gives "/pub" and "a.txt". With no slash, both stay empty.
				index = url.LastIndexOf("/", StringComparison.Ordinal);
				if (index == 0)
				{
					path = "/";
					fileName = ArrayUtilities.Vk(url, 1);
				}
				else if (index > 0)
				{
					path = ArrayUtilities.k(url, 0, index);
					fileName = ArrayUtilities.Vk(url, index + 1);
				}
			}
			catch (Exception)
			{
				return false;
			}
			Vi(bracketedHost);
			Vy(implicitSsl);
			// User name and password are replaced only when the URL carries non-empty values, so
			// credentials set earlier survive a URL without them. Path and file name, by contrast,
			// are always overwritten.
			if (!ArrayUtilities.iV(DecodeUrlPart(urlUser)))
			{
				SetUserName(DecodeUrlPart(urlUser));
			}
			if (!ArrayUtilities.iV(DecodeUrlPart(urlPassword)))
			{
				SetPassword(DecodeUrlPart(urlPassword));
			}
			base.SetServerUrl(DecodeUrlPart(host));
			gB(port);
			// Runs outside the try, so a busy connection throws 143 to the caller here. When tS()
			// is true it also sends CWD right away.
			ChangeDirectory(DecodeUrlPart(path));
			SetRemoteFileName(DecodeUrlPart(fileName));
			// Only "i" selects type 2, which sends TYPE I. Any other type value leaves
			// TransferType as it was.
			if (type.Equals("i"))
			{
				SetTransferType(2);
			}
			return true;
		}
		
		/// <summary>
		/// The base value is set first. A successful ParseUrl then replaces it with the bare
		/// decoded host, while a non-FTP URL keeps the value as given.
		/// </summary>
		public override void SetServerUrl(string url)
		{
			base.SetServerUrl(url);
			ParseUrl(url);
		}
		
		public void SetGracefulShutDownSsl(bool value)
		{
			this.gracefulShutDownSsl = value;
			if (value)
			{
				Sx("GracefullyShutDownSSL=true");
			}
		}
		
		public bool GetGracefulShutDownSsl()
		{
			return this.gracefulShutDownSsl;
		}
		
		public void SetClearDataChannel(bool value)
		{
			this.clearDataChannel = value;
		}
		
		public bool GetClearDataChannel()
		{
			return this.clearDataChannel;
		}
		
		public void SetAuthWithSsl(bool value)
		{
			this.authWithSsl = value;
		}
		
		public bool GetAuthWithSsl()
		{
			return this.authWithSsl;
		}
		
		public bool GetDisconnectWhenSslComplete()
		{
			return this.disconnectWhenSslComplete;
		}
		
		public void SetDisconnectWhenSslComplete(bool value)
		{
			this.disconnectWhenSslComplete = value;
		}
		
		public bool GetReuseSslSession()
		{
			return this.reuseSslSession;
		}
		
		public void SetReuseSslSession(bool value)
		{
			this.reuseSslSession = value;
		}
		
		public bool GetReusePiSslSession()
		{
			return this.reusePiSslSession;
		}
		
		public void SetReusePiSslSession(bool value)
		{
			this.reusePiSslSession = value;
		}
		
		/// <summary>
		/// Action 24 re-runs Initialize, but it throws 143 while an action is running or while tS()
		/// is true.
		/// </summary>
		public override void ResetConnection()
		{
			PerformAction(24);
		}
		
		/// <summary>
		/// Cancels without sending ABOR. If no action is running, PerformAction(0) does nothing.
		/// </summary>
		public override void Abort()
		{
			CancelCurrentAction();
		}
		
		/// <summary>
		/// Connects and negotiates only when tS() is false. Login happens inside Negotiate only for
		/// explicit AUTH TLS, and otherwise in action 2.
		/// </summary>
		public override void OpenConnection()
		{
			if (!tS())
			{
				this.OnLog(2, "Connecting to FTP server at " + tM() + ":" + SD() + ".");
				HW(true);
				Negotiate();
			}
		}

		/// <summary>
		/// Each recognised name either stores the value or, when setting.X() is true, returns the
		/// current value as text. Stores fall through to the final "". Names not matched here go to
		/// the base class.
		/// </summary>
		protected internal override string ConfigureSetting(ConfigReader setting)
		{
			if (setting.a("BlockConnectOnPASV") || setting.a("ConnectDIFirst"))
			{
				if (!setting.X())
				{
					SetConnectDataChannelFirst(setting.a());
				}
				else
				{
					// string.Concat of a boxed bool yields "True" or "False", the same text as the
					// branches that format booleans by hand.
					return string.Concat(new object[]
					{
						GetConnectDataChannelFirst()
					});
				}
			}
			else if (setting.a("MultilineBanner"))
			{
				if (!setting.X())
				{
					this.multilineBanner = setting.a();
				}
				else
				{
					return string.Concat(new object[]
					{
						this.multilineBanner
					});
				}
			}
			else if (setting.a("FTPProxyType"))
			{
				if (!setting.X())
				{
					this.proxyType = setting.e();
				}
				else
				{
					return string.Concat(new object[]
					{
						this.proxyType
					});
				}
			}
			else if (setting.a("FTPProxyUser"))
			{
				if (!setting.X())
				{
					this.proxyUser = setting.o();
				}
				else
				{
					return this.proxyUser;
				}
			}
			else if (setting.a("FTPProxyPassword"))
			{
				if (!setting.X())
				{
					this.proxyPassword = setting.o();
				}
				else
				{
					return this.proxyPassword;
				}
			}
			else if (setting.a("PortRange"))
			{
				if (!setting.X())
				{
					// Port range settings are forwarded to the data channel rather than kept here.
					this.dataChannel.v(setting.o());
				}
				else
				{
					return ((this.dataChannel.B() != null) ? this.dataChannel.B() : "");
				}
			}
			else if (setting.a("PortRangeLastPort"))
			{
				if (!setting.X())
				{
					this.dataChannel.s(setting.e());
				}
				else
				{
					return string.Concat(new object[]
					{
						this.dataChannel.X()
					});
				}
			}
			else if (setting.a("UseRemoteHostAddressForPassive"))
			{
				if (!setting.X())
				{
					this.useRemoteHostAddressForPassive = setting.a();
				}
				else
				{
					return string.Concat(new object[]
					{
						this.useRemoteHostAddressForPassive
					});
				}
			}
			else if (setting.a("ActiveModePORTAddress"))
			{
				if (!setting.X())
				{
					this.activeModePortAddress = setting.m();
				}
				else
				{
					return ((this.activeModePortAddress != null) ? this.activeModePortAddress : "");
				}
			}
			else if (setting.a("MaxDirEntries"))
			{
				if (!setting.X())
				{
					this.maxDirEntries = setting.e();
				}
				else
				{
					return string.Concat(new object[]
					{
						this.maxDirEntries
					});
				}
			}
			else if (setting.a("UseClearChannel") || setting.a("UseClearCommandChannel"))
			{
				if (!setting.X())
				{
					this.SetGracefulShutDownSsl(setting.a());
				}
				else
				{
					return string.Concat(new object[]
					{
						this.GetGracefulShutDownSsl()
					});
				}
			}
			else if (setting.a("UseClearDataChannel"))
			{
				if (!setting.X())
				{
					this.SetClearDataChannel(setting.a());
				}
				else
				{
					return string.Concat(new object[]
					{
						this.GetClearDataChannel()
					});
				}
			}
			else if (setting.a("IgnorableErrors"))
			{
				if (!setting.X())
				{
					// The comma-separated list is replaced as a whole. PerformAction clears it
					// again after each action.
					this.ignorableErrors = ArrayUtilities.VX(setting.m(), ",");
				}
				else
				{
					return ArrayUtilities.dm(this.ignorableErrors, ",");
				}
			}
			else if (setting.a("IgnoreDISSLHandshakeErrors"))
			{
				if (setting.X())
				{
					return string.Concat(new object[]
					{
						false
					});
				}
			}
			else if (setting.a("StopSSLBeforeDisconnecting"))
			{
				if (!setting.X())
				{
					this.stopSslBeforeDisconnecting = setting.a();
				}
				else
				{
					return string.Concat(new object[]
					{
						this.stopSslBeforeDisconnecting
					});
				}
			}
			else if (setting.a(""))
			{
				if (!setting.X())
				{
					this.SetAuthWithSsl(setting.a());
				}
				else
				{
					return string.Concat(new object[]
					{
						this.GetAuthWithSsl()
					});
				}
			}
			else if (setting.a("DisconnectDIWhenSSLComplete"))
			{
				if (!setting.X())
				{
					this.SetDisconnectWhenSslComplete(setting.a());
				}
				else
				{
					return string.Concat(new object[]
					{
						this.GetDisconnectWhenSslComplete()
					});
				}
			}
			else if (setting.a("ReuseSSLSessionInDI"))
			{
				if (!setting.X())
				{
					this.SetReuseSslSession(setting.a());
				}
				else
				{
					return string.Concat(new object[]
					{
						this.GetReuseSslSession()
					});
				}
			}
			else if (setting.a("ReusePISSLSessionInDI"))
			{
				if (!setting.X())
				{
					this.SetReusePiSslSession(setting.a());
				}
				else
				{
					return string.Concat(new object[]
					{
						this.GetReusePiSslSession()
					});
				}
			}
			else if (setting.a("UseProtWhenImplicit"))
			{
				if (!setting.X())
				{
					this.useProtWhenImplicit = setting.a();
				}
				else
				{
					return string.Concat(new object[]
					{
						this.useProtWhenImplicit
					});
				}
			}
			else if (setting.a("UseEPSV"))
			{
				if (!setting.X())
				{
					this.useEpsv = setting.a();
				}
				else
				{
					return string.Concat(new object[]
					{
						this.useEpsv
					});
				}
			}
			else if (setting.a("UseEPRT"))
			{
				if (!setting.X())
				{
					this.useEprt = setting.a();
				}
				else
				{
					return string.Concat(new object[]
					{
						this.useEprt
					});
				}
			}
			else if (setting.a("SingleLineCommandResponse"))
			{
				if (!setting.X())
				{
					this.singleLineCommandResponse = setting.a();
				}
				else
				{
					return string.Concat(new object[]
					{
						this.singleLineCommandResponse
					});
				}
			}
			else if (setting.a("DirEntryFormat"))
			{
				if (!setting.X())
				{
					// The formatter is consulted in ParseDirEntry only when no DirEntryPattern is
					// set or the pattern does not match.
					this.dirEntryFormatter = new DirEntryFormatter(setting.m());
				}
				else
				{
					return ((this.dirEntryFormatter != null) ? this.dirEntryFormatter.j() : "");
				}
			}
			else if (setting.a("DirEntryPattern"))
			{
				if (!setting.X())
				{
					// Expected text is "name,size,time,type[=dirValue]|regex". SetDirEntryPattern
					// explains the parsing.
					this.SetDirEntryPattern(setting.m());
				}
				else
				{
					return this.GetDirEntryPatternSource();
				}
			}
			else if (setting.a("IgnoreEntries"))
			{
				if (!setting.X())
				{
					this.ignoreEntries = ArrayUtilities.l(setting.m(), ",", true, false);
				}
				else
				{
					return ArrayUtilities.dm(this.ignoreEntries, ",");
				}
			}
			else if (setting.a("CheckTotalEntry"))
			{
				if (!setting.X())
				{
					this.checkTotalEntry = setting.a();
				}
				else
				{
					return (checkTotalEntry ? "True" : "False");
				}
			}
			else if (setting.a("SynchronizeDIEvents"))
			{
				if (!setting.X())
				{
					this.synchronizeEvents = setting.a();
				}
				else
				{
					return string.Concat(new object[]
					{
						this.synchronizeEvents
					});
				}
			}
			else if (setting.a("CalculatePercentDone"))
			{
				if (!setting.X())
				{
					this.SetCalculatePercentDone(setting.a());
				}
				else
				{
					return string.Concat(new object[]
					{
						this.GetCalculatePercentDone()
					});
				}
			}
			else if (setting.a("PreserveFileTime"))
			{
				if (!setting.X())
				{
					this.SetPreserveFileTime(setting.a());
				}
				else
				{
					return string.Concat(new object[]
					{
						this.GetPreserveFileTime()
					});
				}
			}
			else if (setting.a("FileTimeFormat"))
			{
				if (!setting.X())
				{
					this.fileTimeFormat = setting.m();
				}
				else
				{
					return this.fileTimeFormat;
				}
			}
			else if (setting.a("UseModeZ"))
			{
				if (!setting.X())
				{
					this.SetUseModeZ(setting.a());
				}
				else
				{
					return string.Concat(new object[]
					{
						this.GetUseModeZ()
					});
				}
			}
			else if (setting.a("ModeZCompressionLevel"))
			{
				if (!setting.X())
				{
					this.SetModeZLevel(setting.e());
				}
				else
				{
					return string.Concat(new object[]
					{
						this.GetModeZLevel()
					});
				}
			}
			else if (setting.a("DILinger"))
			{
				if (!setting.X())
				{
					this.dataChannel.gu(setting.a());
				}
				else
				{
					return string.Concat(new object[]
					{
						this.dataChannel.pN()
					});
				}
			}
			else if (setting.a("DILingerTime"))
			{
				if (!setting.X())
				{
					this.dataChannel.gr(setting.e());
				}
				else
				{
					return string.Concat(new object[]
					{
						this.dataChannel.pm()
					});
				}
			}
			else if (setting.a("DIMaxLineLength"))
			{
				if (!setting.X())
				{
					this.dataChannel.gk(setting.e());
				}
				else
				{
					return string.Concat(new object[]
					{
						this.dataChannel.pa()
					});
				}
			}
			else if (setting.a("RealTimeUpload"))
			{
				if (!setting.X())
				{
					this.dataChannel.h(setting.a());
				}
				else
				{
					return string.Concat(new object[]
					{
						this.dataChannel.h()
					});
				}
			}
			else if (setting.a("RealTimeUploadAgeLimit"))
			{
				if (!setting.X())
				{
					this.dataChannel.i(setting.e());
				}
				else
				{
					return string.Concat(new object[]
					{
						this.dataChannel.v()
					});
				}
			}
			else if (setting.a("MaxTransferRate"))
			{
				if (!setting.X())
				{
					this.dataChannel.Ti(setting.f());
				}
				else
				{
					return string.Concat(new object[]
					{
						this.dataChannel.pB()
					});
				}
			}
			else if (setting.a("AppendToLocalFile"))
			{
				if (!setting.X())
				{
					this.appendToLocalFile = setting.a();
				}
				else
				{
					return (this.appendToLocalFile ? "True" : "False");
				}
			}
			else if (setting.a("UseMLSD"))
			{
				if (!setting.X())
				{
					this.useMlsd = setting.a();
				}
				else
				{
					return (this.useMlsd ? "True" : "False");
				}
			}
			else if (setting.a("UseMLST"))
			{
				if (!setting.X())
				{
					this.useMlst = setting.a();
				}
				else
				{
					return (this.useMlst ? "True" : "False");
				}
			}
			else if (setting.a("ActiveModeIP"))
			{
				if (!setting.X())
				{
					this.activeModeIp = setting.m();
				}
				else
				{
					return ((this.activeModeIp != null) ? this.activeModeIp : "");
				}
			}
			else if (setting.a("DILocalPort"))
			{
				if (!setting.X())
				{
					this.dataLocalPort = setting.e();
				}
				else
				{
					return string.Concat(new object[]
					{
						this.dataLocalPort
					});
				}
			}
			else if (setting.a("VirtualHostName"))
			{
				if (!setting.X())
				{
					this.virtualHostName = setting.m();
				}
				else
				{
					return this.virtualHostName;
				}
			}
			else if (setting.a("AutoSelectDataIP"))
			{
				if (!setting.X())
				{
					this.autoSelectDataIp = setting.a();
				}
				else
				{
					return (this.autoSelectDataIp ? "True" : "False");
				}
			}
			else if (setting.a("RawDirListData") && setting.X())
			{
				// Only reads are handled for RawDirListData. A store falls through to the later
				// checks and then to the base class.
				return ArrayUtilities.ib(this.RawDirListBytes);
			}
			else if (setting.a("ApplyFileMaskLocally"))
			{
				if (!setting.X())
				{
					this.applyFileMaskLocally = setting.a();
				}
				else
				{
					return (this.applyFileMaskLocally ? "True" : "False");
				}
			}
			else
			{
				return base.ConfigureSetting(setting);
			}
			return "";
		}
		
		/// <summary>
		/// When base.Q is non-empty after the base setter, eop is cleared. Uploads then read from a
		/// FileHelper over base.Q instead of eop.
		/// </summary>
		public override void SetLocalPath(string path)
		{
			base.SetLocalPath(path);
			if (base.Q.Length != 0)
			{
				this.eop = null;
			}
		}
		
		public bool GetCalculatePercentDone()
		{
			return this.calculatePercentDone;
		}
		
		public void SetCalculatePercentDone(bool value)
		{
			this.calculatePercentDone = value;
		}
		
		public bool GetPreserveFileTime()
		{
			return this.preserveFileTime;
		}
		
		public void SetPreserveFileTime(bool value)
		{
			this.preserveFileTime = value;
		}
		
		private bool GetConnectDataChannelFirst()
		{
			return this.connectDataChannelFirst;
		}
		
		private void SetConnectDataChannelFirst(bool value)
		{
			this.connectDataChannelFirst = value;
		}
		
		/// <summary>
		/// The data channel may still be null here, so it is checked before forwarding. Both
		/// updates happen under ekt so a running action sees them together.
		/// </summary>
		public override void SetTimeout(int value)
		{
			lock (ekt)
			{
				if (this.dataChannel != null)
				{
					this.dataChannel.SetTimeout(value);
				}
				base.SetTimeout(value);
			}
		}
		
		/// <summary>
		/// Forwards to dataChannel without a null check, which relies on Initialize having created
		/// it.
		/// </summary>
		public override void SetDataTimeout(int value)
		{
			lock (ekt)
			{
				base.SetDataTimeout(value);
				this.dataChannel.SetDataTimeout(value);
			}
		}
		
		public override void SetDataBufferSize(int value)
		{
			lock (ekt)
			{
				base.SetDataBufferSize(value);
				this.dataChannel.SetDataBufferSize(value);
			}
		}
		
		private void ResetProperties()
		{
			// Clears user, password, account, base.Q, remote path and remote file in one chained
			// assignment.
			this.userName = (this.password = (this.account = (base.Q = (this.remotePath = (this.remoteFile = "")))));
			this.calculatePercentDone = true;
			this.preserveFileTime = false;
			this.gracefulShutDownSsl = false;
			this.clearDataChannel = false;
			this.stopSslBeforeDisconnecting = false;
			this.disconnectWhenSslComplete = false;
			this.reuseSslSession = true;
			this.reusePiSslSession = true;
			this.command = "";
			this.startByte = "0";
			this.ignoreEntries = new string[0];
			this.ignorableErrors = new string[0];
			this.multilineBanner = false;
			this.proxyUser = "";
			this.proxyPassword = "";
			this.proxyType = 0;
			this.renameTarget = "";
			this.replyComplete = false;
			this.appendToLocalFile = false;
			this.activeModePortAddress = "";
			this.maxDirEntries = -1;
			this.fileTimeFormat = "M/d/yyyy hh:mm:ss tt";
			this.activeModeIp = "";
			this.dirEntryFormatter = null;
			this.dirEntryPattern = null;
			this.dirEntryPatternSource = "";
			this.sizeGroup = -1;
			this.timeGroup = -1;
			this.nameGroup = -1;
			this.typeGroup = -1;
			this.directoryTypeValue = "";
			// The listing patterns and the entry collection are rebuilt rather than reused, so no
			// match state or old entries carry over.
			this.unixListPattern = new PatternMatcher("([dl\\-])(?:(?:[r\\-][w\\-][xst\\-]){3})\\s+\\d*\\s+(?:\\S+\\s+){0,2}\\S+\\s+(\\d+)\\s+((?:(?:[ \\d]\\d\\s+[A-Z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff])|(?:[A-Z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff][a-z\\u00C0-\\u00ff]\\s+[ \\d]\\d)|(?:\\d?\\d\\w\\s+[ \\d]\\d\\w))\\s+(?:(?:\\d\\d\\d\\d\\w?)|(?:\\d{1,2}:\\d\\d(?:\\s+(?:AM|PM))?)))\\s+(.*)", ListPatternFlags);
			this.windowsListPattern = new PatternMatcher("(\\d\\d-\\d\\d-\\d\\d(?:\\d\\d)?\\s+\\d\\d:\\d\\d(?:AM|PM)?)\\s+(<DIR>|\\d+)\\s+(.*)", ListPatternFlags);
			this.alternateListPattern = new PatternMatcher("[I-][AC-][R-][T-][E-][M-][U-][N-][P-]-(?:TCP|FTP)\\s+[A]\\s+[^\\s]+\\s+\\d+\\s+(\\d+)\\s+([A-Z][a-z][a-z]\\s?\\d\\d\\s+\\d\\d:\\d\\d)\\s+(.*)", ListPatternFlags);
			this.synchronizeEvents = true;
			this.dirEntries = new HeaderCollection();
			this.useModeZ = false;
			this.modeZLevel = 7;
			this.useMlsd = false;
			this.useMlst = false;
			this.checkTotalEntry = true;
			this.multilineReply = "";
			this.virtualHostName = "";
			this.dataLocalPort = 0;
			this.applyFileMaskLocally = false;
		}
		
		public void SetOverwriteLocal(bool value)
		{
			this.overwriteLocal = value;
		}
		
		public string GetDirEntryPatternSource()
		{
			return this.dirEntryPatternSource;
		}
		
		/// <summary>
		/// Example: "4,2,3,1=d|regex" sets name group 4, size group 2, time group 3, type group 1
		/// and directory value "d". A type group without "=value" compares against "". Fewer than
		/// four indexes throws IndexOutOfRangeException, and a non-numeric one throws
		/// FormatException.
		/// </summary>
		public void SetDirEntryPattern(string value)
		{
			if (value == null || value.Length == 0)
			{
				// An empty value removes the pattern but leaves the previous group indexes. They
				// are unused until a new pattern is set.
				this.dirEntryPattern = null;
			}
			else
			{
				int separator = value.IndexOf("|", StringComparison.Ordinal);
				string[] groups = ArrayUtilities.N(ArrayUtilities.k(value, 0, separator), ",", true);
				this.nameGroup = int.Parse(groups[0]);
				this.sizeGroup = int.Parse(groups[1]);
				this.timeGroup = int.Parse(groups[2]);
				string[] typeParts = ArrayUtilities.N(groups[3], "=", true);
				this.typeGroup = int.Parse(typeParts[0]);
				this.directoryTypeValue = "";
				if (typeParts.Length > 1)
				{
					this.directoryTypeValue = typeParts[1];
				}
				this.dirEntryPattern = new PatternMatcher(ArrayUtilities.Vk(value, separator + 1), ListPatternFlags);
			}
			this.dirEntryPatternSource = value;
		}
		
		private void SendCommand(string command)
		{
			SendCommand(command, null, false, true);
		}
		
		private void SendCommand(string command, string argument)
		{
			SendCommand(command, argument, false, true);
		}
		
		private void SendCommand(string command, string argument, bool acceptPreliminary)
		{
			SendCommand(command, argument, acceptPreliminary, true);
		}
		
		/// <summary>
		/// Builds "COMMAND argument" and sends it terminated by CRLF. For PASS, the log shows one
		/// '*' per argument character instead of the password. Callers passing readReply false must
		/// read the reply themselves, as Login and the ABOR path do.
		/// </summary>
		private void SendCommand(string command, string argument, bool acceptPreliminary, bool readReply)
		{
			string line = command;
			if (argument != null && argument.Length > 0)
			{
				line = line + " " + argument;
			}
			string logLine = line;
			if (command.Equals("PASS") && argument != null)
			{
				logLine = command + " ";
				for (int i = 0; i < argument.Length; i++)
				{
					logLine += "*";
				}
			}
			OnLog(0, logLine);
			// Marks a reply as outstanding before sending. PerformAction relies on this to read a
			// final reply left unread.
			replyComplete = false;
			y(line + "\r\n");
			if (readReply)
			{
				ReadReply(acceptPreliminary);
			}
		}
		
		protected internal override string DecodeResponse(byte[] data, int offset, int count)
		{
			return ((ByteDefaults)this).F.w(data, offset, count);
		}
		
		private void ReadReply(bool acceptPreliminary)
		{
			ReadReply(acceptPreliminary, true);
		}
		
		/// <summary>
		/// Reads lines until a complete reply is processed. A first line "xyz-" opens a multi-line
		/// reply, and later lines pile up in multilineReply until one starts with the same three
		/// characters plus a space. That closing line, or any single-line reply, is then passed to
		/// ProcessReplyCode. A 1xx with acceptPreliminary false makes it return false, so reading
		/// continues, for example from "150 ..." on to "226 ...".
		/// </summary>
		private void ReadReply(bool acceptPreliminary, bool throwOnError)
		{
			char[] multilineCode = new char[5];
			bool done = false;
			PgpException error = null;
			while (!done)
			{
				LF();
				OnLog(1, eoo);
				// Blank lines are ignored entirely and never end a reply.
				if (eoo.Length == 0)
				{
					continue;
				}
				if (multilineCode[0] == '\0')
				{
					if (eoo.Length > 3 && eoo[3] == '-')
					{
						multilineCode[0] = eoo[0];
						multilineCode[1] = eoo[1];
						multilineCode[2] = eoo[2];
						multilineCode[3] = ' ';
						multilineCode[4] = '\0';
						this.multilineReply = "";
						continue;
					}
				}
				else if (multilineCode[0] == eoo[0] && multilineCode[1] == eoo[1] && multilineCode[2] == eoo[2] && (eoo[3] == '\0' || multilineCode[3] == eoo[3]))
				{
					// Closing line of a multi-line reply. Clearing the marker makes the next reply
					// start fresh, and this line falls through to code processing.
					multilineCode[0] = '\0';
				}
				else
				{
					this.multilineReply = this.multilineReply + eoo + "\r\n";
					continue;
				}
				try
				{
					done = ProcessReplyCode(acceptPreliminary, throwOnError);
				}
				catch (PgpException ex)
				{
					// The error is kept rather than thrown at once, so replyComplete is still set.
					// It is rethrown only when throwOnError is true.
					error = ex;
					done = true;
				}
			}
			replyComplete = true;
			if (throwOnError && error != null)
			{
				throw error;
			}
		}
		
		/// <summary>
		/// Decides by the first character of eoo. Returns true when the reply is final. For 1xx it
		/// returns acceptPreliminary.
		/// </summary>
		public bool ProcessReplyCode(bool acceptPreliminary, bool throwOnError)
		{
			switch (eoo[0])
			{
			// Any first character other than 1 to 5 is treated as final. It throws 141 when errors
			// are wanted.
			default:
				if (throwOnError)
				{
					throw new PgpException(141, "Unexpected server response: " + eoo);
				}
				return true;
			case '1':
				// A 1xx reply calls dataChannel.e() before deciding whether reading should stop.
				this.dataChannel.e();
				if (!acceptPreliminary)
				{
					return false;
				}
				return true;
			case '2':
			case '3':
				return true;
			case '4':
			case '5':
			{
				// On 4xx/5xx the data channel is drained while Sy() holds and then closed. T(0) is
				// applied when the data channel's tS() is false, so a transfer loop waiting on it
				// can end.
				while (this.dataChannel.Sy())
				{
					this.dataChannel.tI();
				}
				this.dataChannel.c(false, false);
				if (!this.dataChannel.tS())
				{
					this.dataChannel.T(0);
				}
				string code = ArrayUtilities.k(eoo, 0, 3);
				// Matching compares the three-digit code exactly. For example, "550" in
				// ignorableErrors makes "550 No such file" return true without throwing.
				if (ArrayUtilities.Vm(this.ignorableErrors, code))
				{
					throwOnError = false;
				}
				if (throwOnError)
				{
					throw new PgpException(141, "FTP protocol error: " + eoo);
				}
				return true;
			}
			}
		}
		
		public void SetUserName(string value)
		{
			this.userName = ((value != null) ? value : "");
		}
		
		public void SetPassword(string value)
		{
			this.password = ((value != null) ? value : "");
		}
		
		public void SetAccount(string value)
		{
			this.account = ((value != null) ? value : "");
		}
		
		/// <summary>
		/// Stores the path even when not connected, so the login action can CWD there later. When
		/// tS() is true, CWD (or CDUP for "..") is sent immediately through action 16.
		/// </summary>
		public void ChangeDirectory(string path)
		{
			if (this.currentAction != 0)
			{
				throw new PgpException(143, "Busy performing current action.");
			}
			if (path == null)
			{
				path = "";
			}
			this.remotePath = path;
			if (tS())
			{
				PerformAction(16);
			}
		}
		
		public void SetRemoteFileName(string value)
		{
			this.remoteFile = ((value != null) ? value : "");
		}
		
		public void SetPassiveMode(bool value)
		{
			this.passiveMode = value;
		}
		
		public void SetTransferType(int type)
		{
			if (tS())
			{
				if (type == 1)
				{
					PerformAction(14);
				}
				else if (type == 2)
				{
					PerformAction(15);
				}
			}
			this.TransferType = type;
		}
		
		/// <summary>
		/// When tS() is true, MODE Z or MODE S goes out now. The stored flag also makes the next
		/// login send MODE Z and the level.
		/// </summary>
		public void SetUseModeZ(bool value)
		{
			if (tS())
			{
				PerformAction(value ? 20 : 21);
			}
			this.useModeZ = value;
		}
		
		public bool GetUseModeZ()
		{
			return this.useModeZ;
		}
		
		/// <summary>
		/// The level is stored before action 22 runs, because that action reads modeZLevel when
		/// building the OPTS command.
		/// </summary>
		public void SetModeZLevel(int level)
		{
			this.modeZLevel = level;
			if (tS())
			{
				PerformAction(22);
			}
		}
		
		public int GetModeZLevel()
		{
			return this.modeZLevel;
		}
		
		/// <summary>
		/// Does nothing unless ChannelLifecycle m() returns non-empty text. Given an address, it
		/// derives the port from it. Parse failures or too few parts return without touching the
		/// data channel.
		/// </summary>
		private void SetDataLogFile(int port, string address, bool extended)
		{
			if (((ChannelLifecycle)this).m().Length > 0)
			{
				if (!ArrayUtilities.iV(address))
				{
					if (extended)
					{
						// Extended form "|1|ip|50000|" is indexed so that parts[3] is the port,
						// matching the EPSV parsing below.
						string[] parts = ArrayUtilities.l(address, "|", true, true);
						if (parts.Length < 4)
						{
							return;
						}
						try
						{
							port = int.Parse(parts[3]);
						}
						catch (FormatException)
						{
							return;
						}
					}
					else
					{
						string[] parts = ArrayUtilities.N(address, ",", true);
						if (parts.Length < 6)
						{
							return;
						}
						try
						{
							// The incoming port is multiplied too, so callers pass 0. For
							// "h1,h2,h3,h4,195,80", 0*256+195 = 195 and then 195*256+80 = 50000.
							for (int i = 0; i < 2; i++)
							{
								port *= 256;
								port += int.Parse(parts[4 + i]);
							}
						}
						catch (FormatException)
						{
							return;
						}
					}
				}
				// Inserts "_port_" plus ArrayCopier.m() before the last extension. For "ftp.log"
				// and port 50000 this gives "ftp_50000_" + m() + ".log". Without a dot, the suffix
				// is appended.
				int dot = ((ChannelLifecycle)this).m().LastIndexOf(".", StringComparison.Ordinal);
				if (dot > 0)
				{
					this.dataChannel.w(ArrayUtilities.k(((ChannelLifecycle)this).m(), 0, dot) + "_" + port + "_" + ArrayCopier.m() + ArrayUtilities.Vk(((ChannelLifecycle)this).m(), dot));
				}
				else
				{
					this.dataChannel.w(((ChannelLifecycle)this).m() + "_" + port + "_" + ArrayCopier.m());
				}
			}
		}
		
		/// <summary>
		/// Prepares the data channel for one transfer and either connects to the server's passive
		/// endpoint or announces a local active endpoint. Callers must set the data channel mode
		/// with T() before calling and attach their stream afterwards. Any failure resets the mode
		/// with T(0) and is rethrown as PgpException.
		/// </summary>
		private void OpenDataChannel()
		{
			this.dataChannel.gX("");
			this.dataChannel.c(false, false);
			// Waits, pumping tI() and ProcessStatus(20), until the data channel reports SX(), so
			// no earlier transfer is still winding down.
			while (!this.dataChannel.SX())
			{
				tI();
				this.dataChannel.ProcessStatus(20);
			}
			this.dataChannel.tO();
			// Unless iN() is 3 or clearDataChannel is set, the control connection's SSL-related
			// settings are copied to the data channel. Otherwise it is switched to Vr(3).
			if (iN() != 3 && !this.clearDataChannel)
			{
				this.dataChannel.Vr(2);
				this.dataChannel.@do(ir());
				this.dataChannel.df(Si());
				this.dataChannel.dQ(Sa());
				this.dataChannel.SZ(So());
				this.dataChannel.de(iz());
				this.dataChannel.dm(iX());
				this.dataChannel.VQ(this);
				this.dataChannel.Sx("SSLSecurityFlags=" + Sx("SSLSecurityFlags"));
				this.dataChannel.Sx("SSLAlgorithmList=" + Sx("SSLAlgorithmList"));
				this.dataChannel.a(base.l());
				this.dataChannel.e(((TransportBase)this).v());
				this.dataChannel.r(y());
				this.dataChannel.y(base.r());
				((TransportBase)this.dataChannel).c(((TransportBase)this).G());
				((TransportBase)this.dataChannel).X(j());
				this.dataChannel.VB(ip());
				this.dataChannel.Vm(ij());
			}
			else
			{
				this.dataChannel.Vr(3);
			}
			this.dataChannel.Vc(true);
			this.dataChannel.m(N());
			bool extendedPassive = this.useEpsv;
			bool extendedPort = this.useEprt;
			// When io() is true, extended commands are forced for both modes whatever useEpsv and
			// useEprt say.
			if (io())
			{
				extendedPassive = (extendedPort = true);
				this.dataChannel.Vi(true);
			}
			if (!ArrayUtilities.iV(this.elr))
			{
				this.dataChannel.HI(tx());
			}
			this.dataChannel.j(this.useModeZ, this.modeZLevel);
			this.dataChannel.HF(this.dataLocalPort);
			this.dataChannel.SetTimeout(HZ());
			try
			{
				if (this.passiveMode)
				{
					if (extendedPassive)
					{
						SendCommand("EPSV");
					}
					else
					{
						SendCommand("PASV");
					}
					// Only a reply beginning "22" continues to the connect step. Any other final
					// reply is reported through OnError 141 without an exception, and no data
					// connection is made.
					if (eoo[0] == '2' && eoo[1] == '2')
					{
						if (this.ema == null)
						{
							this.dataChannel.gi(null);
						}
						else
						{
							try
							{
								this.dataChannel.gi((SslSettings)this.ema.Clone());
							}
							catch (Exception)
							{
							}
						}
						// For PASV, the text inside parentheses is used. Without parentheses,
						// scanning starts at index 4, and non-digits are trimmed from both ends,
						// so "227 Entering Passive Mode (h1,h2,h3,h4,195,80)." yields the six
						// numbers.
						int start = eoo.IndexOf("(", StringComparison.Ordinal) + 1;
						int end = eoo.IndexOf(")", start, StringComparison.Ordinal);
						if (!extendedPassive)
						{
							if (start == 0)
							{
								start = 4;
							}
							if (end == -1)
							{
								end = eoo.Length;
							}
							while (start < eoo.Length && !char.IsDigit(eoo[start]))
							{
								start++;
							}
							while (end > start && !char.IsDigit(eoo[end - 1]))
							{
								end--;
							}
						}
						string reply = ArrayUtilities.k(eoo, start, end);
						int port = 0;
						string host = "";
						if (extendedPassive)
						{
							string[] parts = ArrayUtilities.l(reply, "|", true, true);
							if (parts.Length < 4)
							{
								string str = "FTP protocol error: invalid server response to EPSV command.";
								throw new PgpException(141, str);
							}
							// An EPSV reply "(|||50000|)" has an empty family field, so the
							// control host tM() is used with port 50000. A filled family field
							// makes parts[2] the host.
							if (parts[1].Length > 0)
							{
								host = parts[2];
							}
							else
							{
								host = tM();
							}
							try
							{
								port = int.Parse(parts[3]);
							}
							catch (FormatException ex)
							{
								string str = "FTP protocol error: cannot parse port (" + PgpException.o(ex) + ").";
								throw new PgpException(141, str);
							}
						}
						else
						{
							string[] parts = ArrayUtilities.N(reply, ",", true);
							if (parts.Length < 6)
							{
								string str = "FTP protocol error: invalid server response to PASV command.";
								throw new PgpException(141, str);
							}
							try
							{
								for (int i = 0; i < 2; i++)
								{
									port *= 256;
									port += int.Parse(parts[4 + i]);
								}
							}
							catch (FormatException ex)
							{
								string str = "FTP protocol error: cannot parse port (" + PgpException.o(ex) + ").";
								throw new PgpException(141, str);
							}
							// autoSelectDataIp takes precedence over
							// useRemoteHostAddressForPassive. The advertised address is used
							// unchanged only when both are false.
							if (this.autoSelectDataIp)
							{
								host = SelectPassiveHost(tM(), ArrayUtilities.N(".", parts, 0, 4));
							}
							else if (this.useRemoteHostAddressForPassive)
							{
								host = tM();
							}
							else
							{
								host = ArrayUtilities.N(".", parts, 0, 4);
							}
						}
						// When iW() holds and the control session is to be reused, an advertised
						// host equal to Sc() that differs from tM() makes gX receive tM() instead.
						if (this.dataChannel.iW() && GetReusePiSslSession())
						{
							if (host.Equals(this.Sc()) && !tM().Equals(this.Sc()))
							{
								this.dataChannel.gX(tM());
							}
						}
						this.dataChannel.SetServerUrl(host);
						this.dataChannel.gB(port);
						SetDataLogFile(port, null, false);
						// If connecting fails, the interface binding is cleared with HI("") and
						// one more attempt is made. That second failure is not caught here.
						try
						{
							this.dataChannel.m();
						}
						catch (PgpException ex)
						{
							OnError(ex.y(), "Could not open a connection bound to a specific interface, trying INADDR_ANY.");
							this.dataChannel.HI("");
							this.dataChannel.m();
						}
						// With connectDataChannelFirst, the method does not return until the data
						// connection's tS() is true, so RETR/STOR are sent only after it is up.
						if (this.connectDataChannelFirst)
						{
							while (!this.dataChannel.tS())
							{
								tI();
							}
						}
					}
					else
					{
						OnError(141, "Unexpected server reply.");
					}
				}
				else
				{
					this.dataChannel.AC(true);
					string address = this.activeModePortAddress;
					// An explicit activeModePortAddress is sent verbatim. Otherwise the address is
					// built from the data channel's td() port and tx(), or from activeModeIp when
					// that is set.
					if (address == null || address.Length == 0)
					{
						int localPort = this.dataChannel.td();
						string localIp = ArrayUtilities.iV(this.activeModeIp) ? this.dataChannel.tx() : this.activeModeIp;
						if (extendedPort)
						{
							int family = 1;
							if (io())
							{
								family = 2;
								// For family 2 any "%zone" suffix is cut from the IP before it
								// goes into "|2|ip|port|".
								int scopeIndex = localIp.IndexOf("%", StringComparison.Ordinal);
								if (scopeIndex > -1)
								{
									localIp = ArrayUtilities.k(localIp, 0, scopeIndex);
								}
							}
							address = "|" + family + "|" + localIp + "|" + localPort + "|";
						}
						else
						{
							string[] octets = ArrayUtilities.N(localIp, ".", true);
							// PORT splits the port into high and low bytes. Port 50000 becomes
							// ",195,80" after the four IP octets.
							address = ArrayUtilities.VT(",", octets) + "," + localPort / 256 + "," + localPort % 256;
						}
					}
					this.SetDataLogFile(0, address, extendedPort);
					if (extendedPort)
					{
						SendCommand("EPRT", address);
					}
					else
					{
						SendCommand("PORT", address);
					}
				}
			}
			catch (Exception ex)
			{
				this.dataChannel.T(0);
				throw new PgpException(ex);
			}
		}
		
		/// <summary>
		/// The finally block runs even when base processing throws. When EdiHashLookup.v() equals W
		/// and dispatcher.e() is false, it calls dispatcher.m(), which pairs with the callbacks
		/// below that block in WaitForDispatcher.
		/// </summary>
		internal override void ProcessStatus(int interval)
		{
			try
			{
				base.ProcessStatus(interval);
			}
			finally
			{
				if (EdiHashLookup.v() == ((ChannelLifecycle)this).W && !this.dispatcher.e())
				{
					this.dispatcher.m();
				}
			}
		}
		
		/// <summary>
		/// Polls under ekt in 20-unit waits until dispatcher.e() is true, with EdiHashLookup.k(ekt)
		/// called before and after the loop.
		/// </summary>
		private void WaitForDispatcher()
		{
			lock (ekt)
			{
				EdiHashLookup.k(this.ekt);
				while (!this.dispatcher.e())
				{
					EdiHashLookup.B(this.ekt, 20);
				}
				EdiHashLookup.k(this.ekt);
			}
		}
		
		private string SelectPassiveHost(string controlHost, string passiveHost)
		{
			if (controlHost.Equals(passiveHost))
			{
				return controlHost;
			}
			string[] octets = ArrayUtilities.N(passiveHost, ".", true);
			int first = ArrayUtilities.Si(octets[0]);
			int second = ArrayUtilities.Si(octets[1]);
			if (first == 10 || (first == 172 && second > 15 && second < 32) || (first == 192 && second == 168))
			{
				return controlHost;
			}
			return passiveHost;
		}
		
		internal override void SetConnectedState()
		{
			base.V = 3;
		}
		
		/// <summary>
		/// iN() 0 on port 21 is handled as mode 2, which reads the greeting, sends AUTH, calls iD()
		/// and, for TLS, logs in and sets data protection here. Modes 0 (other ports) and 1 call
		/// iD() before reading the greeting, and mode 3 adds nothing. HOST is sent once, after AUTH
		/// when mode 2 sends it and otherwise after the greeting.
		/// </summary>
		private void Negotiate()
		{
			LI();
			bool greetingRead = false;
			bool hostSent = false;
			int securityMode = iN();
			if (securityMode == 0 && SD() == 21)
			{
				securityMode = 2;
			}
			switch (securityMode)
			{
			case 0:
				iD();
				break;
			case 2:
				ReadReply(false);
				greetingRead = true;
				SendCommand("AUTH", this.authWithSsl ? "SSL" : "TLS");
				iD();
				if (!this.authWithSsl)
				{
					if (!ArrayUtilities.iV(this.virtualHostName))
					{
						SendCommand("HOST", this.virtualHostName);
						hostSent = true;
					}
					Login();
					if (!this.clearDataChannel)
					{
						SendCommand("PBSZ 0");
						SendCommand("PROT P");
					}
				}
				break;
			case 1:
				iD();
				break;
			case 3:
				break;
			}
			if (!greetingRead)
			{
				ReadReply(false);
			}
			if (!hostSent && !ArrayUtilities.iV(this.virtualHostName))
			{
				SendCommand("HOST", this.virtualHostName);
			}
		}
		
		/// <summary>
		/// USER is sent without reading, and the reply lines are read by hand here. A reply
		/// starting "220-" gets a second USER with proxyUser or the part of userName before '@', so
		/// "name@server" sends "name". PASS follows when a password is set or the reply was 331.
		/// loggedIn is set even when no user name was given.
		/// </summary>
		private void Login()
		{
			if (this.userName.Length > 0)
			{
				SendCommand("USER", this.userName, false, false);
				do
				{
					LF();
					HU(false);
					OnLog(1, eoo);
				}
				while (eoo.Length == 0 || (this.multilineBanner && !char.IsDigit(eoo[0])));
				if (eoo.StartsWith("220-", StringComparison.Ordinal))
				{
					string user = this.proxyUser;
					if (user.Length == 0)
					{
						int atIndex = this.userName.IndexOf("@", StringComparison.Ordinal);
						if (atIndex > -1)
						{
							user = ArrayUtilities.k(this.userName, 0, atIndex);
						}
						else
						{
							user = this.userName;
						}
					}
					SendCommand("USER", user, false, true);
				}
				else if (eoo[3] == '-')
				{
					// A reply whose fourth character is '-' is multi-line, so ReadReply consumes
					// the rest of it.
					ReadReply(false);
				}
				else
				{
					// A single-line reply is already read, so it is marked complete and checked
					// here, with 1xx accepted as final.
					replyComplete = true;
					ProcessReplyCode(true, true);
				}
			}
			if (this.password.Length > 0 || eoo.StartsWith("331", StringComparison.Ordinal))
			{
				SendCommand("PASS", this.password);
			}
			if (proxyType == 1 && this.proxyUser.Length > 0)
			{
				SendCommand("USER", this.proxyUser, false, true);
				if (this.proxyPassword.Length > 0)
				{
					SendCommand("PASS", this.proxyPassword);
				}
			}
			if (this.account.Length > 0)
			{
				SendCommand("ACCT", this.account);
			}
			this.loggedIn = true;
		}
		
		/// <summary>
		/// True does the same as OpenConnection. False lets the base disconnect first and then
		/// closes the data channel.
		/// </summary>
		public override void SetConnected(bool connected)
		{
			if (connected)
			{
				if (!tS())
				{
					this.OnLog(2, "Connecting to FTP server at " + tM() + ":" + SD() + ".");
					HW(true);
					Negotiate();
				}
			}
			else
			{
				base.SetConnected(connected);
				this.dataChannel.c(false, false);
			}
		}
		
		internal override void CancelCurrentAction()
		{
			PerformAction(0);
		}
		
		/// <summary>
		/// dirEntries is cleared only after CWD/CDUP succeeds. A failing reply throws before the
		/// Clear.
		/// </summary>
		private void SendChangeDirectory()
		{
			if (this.remotePath.Equals(".."))
			{
				SendCommand("CDUP");
			}
			else
			{
				SendCommand("CWD", this.remotePath);
			}
			this.dirEntries.Clear();
		}
		
		/// <summary>
		/// Runs one action code end to end. The locked first part handles cancel (0), abort (1) and
		/// reset (24) and rejects other actions while busy. The main part sends the commands for
		/// the action, and the closing part drains the data channel, closes owned streams,
		/// optionally preserves file times, reads any outstanding reply and finally reports the
		/// error through SE.
		/// </summary>
		private void PerformAction(int action)
		{
			lock (ekt)
			{
				if (this.currentAction != 0)
				{
					if (action != 1 && action != 0)
					{
						throw new PgpException(143, "Busy performing current action.");
					}
					bool waitForCompletion = (action == 1);
					bool abortSent = false;
					// Abort sends the fixed byte sequence through ge, after gy(true), and then
					// ABOR without reading its reply. If sending fails, abort falls back to a
					// plain cancel.
					if (action == 1)
					{
						try
						{
							byte[] interrupt = new byte[]
							{
								255,
								244,
								255,
								242
							};
							gy(true);
							ge(interrupt);
							SendCommand("ABOR", null, false, false);
							abortSent = true;
						}
						catch (PgpException ex)
						{
							OnError(141, "Failed to send ABOR command: " + PgpException.o(ex));
							action = 0;
						}
					}
					if (action == 0)
					{
						base.CancelCurrentAction();
						this.dataChannel.c(false, false);
					}
					// Waits for the running action's final block to reset currentAction, polling
					// every 20. The deadline is ekx times ChannelLifecycle v when ekx > 0, for
					// example 60 × 1000 = 60000, and 10000 otherwise. Expiry throws 201.
					if (waitForCompletion)
					{
						EdiHashLookup.k(this.ekt);
						DateUtil deadline = new DateUtil().T((long)((this.ekx > 0) ? (this.ekx * ((ChannelLifecycle)this).v) : 10000));
						while (this.currentAction != 0)
						{
							if (deadline.m(DateUtil.o()) < 0)
							{
								throw new PgpException(201, "Timeout.");
							}
							EdiHashLookup.B(this.ekt, 20);
						}
					}
					// The ABOR reply is read only after the interrupted action has finished.
					if (abortSent)
					{
						ReadReply(false);
					}
					return;
				}
				// Cancel or abort with no running action does nothing.
				if (action == 0 || action == 1)
				{
					return;
				}
				if (action == 24)
				{
					if (tS())
					{
						throw new PgpException(143, "Busy performing current action.");
					}
					Initialize();
					return;
				}
				tO();
			}
			// When tS() is false, any action other than connect (2) or disconnect (3) first runs
			// the connect action recursively. That runs outside the lock and before currentAction
			// is set here.
			if (!tS())
			{
				if (action != 2 && action != 3)
				{
					PerformAction(2);
				}
			}
			this.currentAction = action;
			ByteStream uploadStream = null;
			ByteStream downloadStream = null;
			FileHelper localFile = null;
			if (base.Q.Length > 0)
			{
				localFile = new FileHelper(base.Q);
			}
			// ownsStreams starts from emn and becomes true whenever this method opens a stream
			// itself. It decides whether the streams are closed at the end.
			bool ownsStreams = this.emn;
			long startPosition = 0L;
			try
			{
				if (this.startByte != null && this.startByte.Length > 0)
				{
					startPosition = long.Parse(this.startByte);
				}
			}
			catch (FormatException ex)
			{
				string str = "Invalid StartByte: " + PgpException.o(ex);
				throw new PgpException(202, str);
			}
			this.dataChannel.a(startPosition);
			PgpException error = null;
			try
			{
				lock (ekt)
				{
					switch (action)
					{
					case 2:
					{
						// Cleared first so that Login runs here unless Negotiate already logged in
						// during explicit TLS.
						this.loggedIn = false;
						SetConnected(true);
						if (!this.loggedIn)
						{
							Login();
						}
						if (this.clearDataChannel)
						{
							SendCommand("PBSZ 0");
							SendCommand("PROT C");
						}
						else if (useProtWhenImplicit && (iN() == 1 || (iN() == 0 && SD() != 21)))
						{
							SendCommand("PBSZ 0");
							SendCommand("PROT P");
						}
						if (this.gracefulShutDownSsl)
						{
							SendCommand("CCC");
							ic();
						}
						if (this.TransferType == 1)
						{
							SendCommand("TYPE", "A");
						}
						else if (this.TransferType == 2)
						{
							SendCommand("TYPE", "I");
						}
						if (this.useModeZ)
						{
							SendCommand("MODE", "Z");
							SendCommand("OPTS MODE Z LEVEL", this.modeZLevel + "");
						}
						if (this.remotePath.Length != 0)
						{
							SendChangeDirectory();
						}
						break;
					}
					case 16:
					{
						SendChangeDirectory();
						break;
					}
					case 3:
					{
						if (tS())
						{
							try
							{
								try
								{
									SendCommand("QUIT");
								}
								catch (PgpException ex)
								{
									if (ex.y() == 301)
									{
										OnLog(2, "Forcing disconnection from FTP server.");
									}
									SE(ex);
								}
							}
							finally
							{
								// With stopSslBeforeDisconnecting and enu equal to 3, ic() runs
								// before the disconnect. The disconnect itself runs even when QUIT
								// fails.
								if (this.stopSslBeforeDisconnecting && this.enu == 3)
								{
									ic();
								}
								SetConnected(false);
							}
						}
						break;
					}
					case 4:
					{
						// Overwrite protection applies only when a local file exists and appending
						// is off. A resume (startPosition > 0) or an append requires
						// localFile.Q(), and then the output stream is opened in append mode.
						if (!this.overwriteLocal && localFile != null && localFile.Q() && !this.appendToLocalFile)
						{
							throw new PgpException(148, "LocalFile already exists and Overwrite is False.");
						}
						if (this.remoteFile == null || this.remoteFile.Length == 0)
						{
							throw new PgpException(146, "Please specify a remote file for download.");
						}
						if (localFile != null)
						{
							if (startPosition > 0L && !localFile.Q())
							{
								throw new PgpException(145, "Local file does not exist and StartByte > 0");
							}
							if (this.appendToLocalFile && !localFile.Q())
							{
								throw new PgpException(145, "Local file does not exist and AppendToLocalFile=True");
							}
							downloadStream = new ByteStreamWrapper(new FileOutputStream(localFile, startPosition > 0L || this.appendToLocalFile));
							ownsStreams = true;
						}
						else
						{
							// Without a local file, data goes to base.M, which this method does
							// not close unless emn was set.
							downloadStream = base.M;
						}
						this.eos[1].B = 0L;
						// SIZE gives the expected total for percent calculation, for example "213
						// 12345" gives 12345. A PgpException from SIZE is ignored and the total
						// stays 0.
						if (this.calculatePercentDone)
						{
							try
							{
								SendCommand("SIZE", this.remoteFile);
								this.eos[1].B = long.Parse(ArrayUtilities.Vk(eoo, 4));
							}
							catch (PgpException)
							{
							}
						}
						// The mode must be set before OpenDataChannel and the stream attached
						// after it. Mode 3 is used with a destination stream and 1 without.
						this.dataChannel.T((downloadStream != null) ? 3 : 1);
						OpenDataChannel();
						this.dataChannel.D(downloadStream);
						if (this.startByte.Length > 0 && !this.startByte.Equals("0"))
						{
							SendCommand("REST", this.startByte);
						}
						SendCommand("RETR", this.remoteFile);
						// Pumps tI() until the data channel's G() becomes nonzero, meaning this
						// transfer's data phase has moved on.
						while (this.dataChannel.G() == 0)
						{
							tI();
						}
						break;
					}
					case 5:
					case 12:
					case 13:
					{
						// STOU (13) may run with an empty remote file name. STOR and APPE require
						// one.
						if (action != 13 && (this.remoteFile == null || this.remoteFile.Length == 0))
						{
							throw new PgpException(146, "Please specify a remote file for upload.");
						}
						if (localFile == null && this.eop == null)
						{
							throw new PgpException(145, "Please specify a local file for upload.");
						}
						// A stream in eop is used before the local file, and only a FileByteStream
						// opened here counts as owned.
						uploadStream = this.eop;
						this.eos[1].B = 0L;
						if (uploadStream == null)
						{
							uploadStream = new ByteStreamReader(new FileByteStream(localFile));
							ownsStreams = true;
							if (this.calculatePercentDone)
							{
								this.eos[0].B = localFile.k();
							}
						}
						else if (this.calculatePercentDone)
						{
							try
							{
								this.eos[0].B = this.eop.Zt();
							}
							catch (IOException)
							{
							}
						}
						// For a resumed upload the source is advanced to startPosition, matching
						// the REST sent below.
						if (startPosition != 0L)
						{
							uploadStream.LH(startPosition);
						}
						this.dataChannel.T(2);
						OpenDataChannel();
						this.dataChannel.B(uploadStream);
						if (this.startByte.Length > 0 && !this.startByte.Equals("0"))
						{
							SendCommand("REST", this.startByte);
						}
						switch (action)
						{
						case 5:
							SendCommand("STOR", this.remoteFile);
							break;
						case 12:
							SendCommand("APPE", this.remoteFile);
							break;
						case 13:
							SendCommand("STOU", this.remoteFile);
							break;
						}
						while (this.dataChannel.G() == 0)
						{
							tI();
						}
						break;
					}
					case 6:
					{
						SendCommand("DELE", this.remoteFile);
						break;
					}
					case 7:
					{
						SendCommand("RNFR", this.remoteFile);
						SendCommand("RNTO", this.renameTarget);
						break;
					}
					case 8:
					{
						this.dirEntries.Clear();
						// MLST alone runs on the control channel. The fact line arrives in the
						// multi-line body with a leading space, so that space and the trailing
						// CRLF are stripped before parsing it as format 6.
						if (this.useMlst && !this.useMlsd)
						{
							SendCommand("MLST", this.applyFileMaskLocally ? "" : this.remoteFile);
							if (this.multilineReply.Length > 3 && this.multilineReply[0] == ' ')
							{
								ParseDirEntry(ArrayUtilities.k(this.multilineReply, 1, this.multilineReply.Length - "\r\n".Length), 6);
							}
						}
						else
						{
							// Listing data modes are 6 for MLSD, 4 for NLST and 5 for LIST.
							// ParseDirEntry receives the same number as its format.
							this.dataChannel.T(this.useMlsd ? 6 : 4);
							OpenDataChannel();
							SendCommand(this.useMlsd ? "MLSD" : "NLST", this.applyFileMaskLocally ? "" : this.remoteFile);
							while (this.dataChannel.G() == 0)
							{
								tI();
							}
						}
						break;
					}
					case 9:
					{
						this.dirEntries.Clear();
						if (this.useMlst && !this.useMlsd)
						{
							SendCommand("MLST", this.applyFileMaskLocally ? "" : this.remoteFile);
							if (this.multilineReply.Length > 3 && this.multilineReply[0] == ' ')
							{
								ParseDirEntry(ArrayUtilities.k(this.multilineReply, 1, this.multilineReply.Length - "\r\n".Length), 6);
							}
						}
						else
						{
							this.dataChannel.T(this.useMlsd ? 6 : 5);
							OpenDataChannel();
							SendCommand(this.useMlsd ? "MLSD" : "LIST", this.applyFileMaskLocally ? "" : this.remoteFile);
							while (this.dataChannel.G() == 0)
							{
								tI();
							}
						}
						break;
					}
					case 10:
					{
						SendCommand("MKD", this.remoteFile);
						break;
					}
					case 11:
					{
						SendCommand("RMD", this.remoteFile);
						break;
					}
					case 14:
					{
						SendCommand("TYPE", "A");
						this.TransferType = 1;
						break;
					}
					case 15:
					{
						SendCommand("TYPE", "I");
						this.TransferType = 2;
						break;
					}
					case 18:
					{
						SendCommand("SIZE", this.remoteFile);
						break;
					}
					case 19:
					{
						SendCommand("MDTM", this.remoteFile);
						break;
					}
					case 20:
					{
						SendCommand("MODE", "Z");
						break;
					}
					case 21:
					{
						SendCommand("MODE", "S");
						break;
					}
					case 22:
					{
						SendCommand("OPTS MODE Z LEVEL", this.modeZLevel + "");
						break;
					}
					case 17:
					{
						if (this.command != null && this.command.Length > 0)
						{
							// With a command set, it is sent and its reply read. Without one, only
							// a pending reply is read.
							SendCommand(this.command, null, this.singleLineCommandResponse);
						}
						else
						{
							ReadReply(this.singleLineCommandResponse);
						}
						break;
					}
					}
				}
			}
			catch (IOException ex)
			{
				string str = "Could not open LocalFile: " + PgpException.o(ex);
				error = new PgpException(303, str);
			}
			catch (PgpException ex)
			{
				error = new PgpException(ex);
			}
			catch (Exception ex)
			{
				string str = "Unknown error: " + PgpException.o(ex);
				error = new PgpException(ex, 0, str);
			}
			// With no error caught, any error from ByteDefaults r() is taken instead.
			if (error == null)
			{
				error = ((ByteDefaults)this).r();
			}
			SE(null);
			try
			{
				try
				{
					// Drains and closes the data channel and waits for G() to leave 0. Failures
					// here are kept only if no earlier error exists.
					lock (ekt)
					{
						while (this.dataChannel.Sy())
						{
							tI();
						}
						this.dataChannel.c(false, false);
						this.dataChannel.r();
						while (this.dataChannel.G() == 0)
						{
							tI();
						}
					}
				}
				catch (Exception ex)
				{
					if (error == null)
					{
						error = new PgpException(ex);
					}
				}
			}
			finally
			{
				// Streams are closed only when owned, and close errors are swallowed so cleanup
				// goes on.
				if (downloadStream != null && ownsStreams)
				{
					try
					{
						downloadStream.ZA();
					}
					catch (IOException)
					{
					}
					downloadStream = null;
				}
				try
				{
					if (uploadStream != null && ownsStreams)
					{
						uploadStream.ZA();
					}
					uploadStream = null;
				}
				catch (Exception)
				{
				}
				try
				{
					// After a download, MDTM text such as "213 " + 14 digits + ".mmm" is parsed.
					// Digits after the dot are added as milliseconds to the time since the Unix
					// epoch, with no time zone conversion. A value of another length is skipped.
					if (action == 4 && localFile != null && this.preserveFileTime)
					{
						SendCommand("MDTM", this.remoteFile);
						string timestamp = ArrayUtilities.Vk(eoo, 4);
						int dot = timestamp.IndexOf(".", StringComparison.Ordinal);
						int milliseconds = 0;
						if (dot > 0)
						{
							milliseconds = int.Parse(ArrayUtilities.Vk(timestamp, dot + 1));
							timestamp = ArrayUtilities.k(timestamp, 0, dot);
						}
						if (timestamp.Length == 14)
						{
							DateTime dateTime = DateTime.ParseExact(timestamp, "yyyyMMddHHmmss", null);
							localFile.N((long)(dateTime.Subtract(new DateTime(1970, 1, 1, 0, 0, 0)).TotalMilliseconds + (double)milliseconds));
						}
					}
					if (action == 5 && localFile != null && this.preserveFileTime)
					{
						long modified = localFile.P();
						DateUtil modifiedDate = new DateUtil(modified);
						string value = modifiedDate.j("");
						// After an upload, MFMT carries the local modification time formatted by
						// DateUtil j(""), with 1xx accepted as final.
						SendCommand("MFMT", value + " " + this.remoteFile, true, true);
					}
				}
				catch (Exception ex)
				{
					// File time failures are only reported through OnError 142 and do not fail the
					// action.
					OnError(142, "Failed to preserve file time. Error: " + PgpException.o(ex));
				}
			}
			if (error != null)
			{
				// For a failed download whose local file has k() equal to 0, localFile.u() is
				// called.
				if (action == 4 && localFile != null && localFile.k() == 0L)
				{
					localFile.u();
				}
				// Error 301 is reworded as "Interrupted." when tS() is still true and as
				// "Timeout." otherwise.
				if (error.y() == 301)
				{
					string str = tS() ? "Interrupted." : "Timeout.";
					error = new PgpException(error, error.y(), str);
				}
			}
			if (error == null)
			{
				error = ((ByteDefaults)this).r();
			}
			SE(null);
			try
			{
				try
				{
					// Reads a final reply still pending, such as the one after a transfer. It
					// throws only when no earlier error exists, so that error is not replaced.
					if (!this.replyComplete && tS())
					{
						ReadReply(false, error == null);
					}
				}
				catch (Exception ex)
				{
					if (error == null)
					{
						error = new PgpException(ex);
					}
				}
			}
			finally
			{
				// currentAction is reset in a finally block, which also releases an abort waiting
				// in the busy branch above. The ignorable codes and the data channel mode are
				// reset with it.
				this.HA();
				this.ignorableErrors = new string[0];
				this.dataChannel.T(0);
				this.currentAction = 0;
			}
			// A failed connect action leaves the connection closed rather than half open.
			if (error != null && action == 2 && tS())
			{
				SetConnected(false);
			}
			SE(error);
			((ByteDefaults)this).l();
		}
		
		/// <summary>
		/// Tries the sources in order: ignore prefixes, "total" lines, NLST names, MLSD facts, the
		/// custom pattern, the formatter, then the Unix, Windows and alternate patterns. A line
		/// matching none of them adds an entry with empty name, size 0 and no time. Any exception,
		/// such as an unparsable size, adds the raw line as the name instead.
		/// </summary>
		public void ParseDirEntry(string line, int format)
		{
			for (int i = 0; i < this.ignoreEntries.Length; i++)
			{
				if (line.ToLower(CultureInfo.InvariantCulture).StartsWith(this.ignoreEntries[i].ToLower(CultureInfo.InvariantCulture), StringComparison.Ordinal))
				{
					return;
				}
			}
			try
			{
				if (line.ToLower(CultureInfo.InvariantCulture).StartsWith("total", StringComparison.Ordinal) && this.checkTotalEntry)
				{
					return;
				}
				string name = "";
				string time = "";
				long size = 0L;
				bool isDirectory = false;
				PatternMatch match = null;
				if (format == 4)
				{
					name = line;
				}
				else if (format == 6)
				{
					// MLSD facts are split on ';' until no ';' is left or the rest begins with a
					// space, and the name is the rest minus its first character. For
					// "type=dir;size=42; docs", type is dir, size is 42 and the name is "docs".
					// Fact values are lower-cased, including modify.
					string facts = line;
					while (true)
					{
						int separator = facts.IndexOf(";", StringComparison.Ordinal);
						if (separator < 0 || facts[0] == ' ')
						{
							name = ArrayUtilities.Vk(facts, 1);
							break;
						}
						string fact = ArrayUtilities.k(facts, 0, separator);
						facts = ArrayUtilities.Vk(facts, separator + 1);
						int equalsIndex = fact.IndexOf("=", StringComparison.Ordinal);
						if (equalsIndex > 0)
						{
							string key = ArrayUtilities.k(fact, 0, equalsIndex);
							string value = ArrayUtilities.Vk(fact, equalsIndex + 1);
							key = key.ToLower(CultureInfo.InvariantCulture);
							value = value.ToLower(CultureInfo.InvariantCulture);
							if (key.Equals("type"))
							{
								isDirectory = value.Equals("dir");
							}
							else if (key.Equals("modify"))
							{
								time = value;
							}
							else if (key.Equals("size"))
							{
								size = long.Parse(value);
							}
						}
					}
				}
				else if (this.dirEntryPattern != null && (match = this.dirEntryPattern.qpU(line)).l())
				{
					if (this.typeGroup != -1)
					{
						isDirectory = match.h(this.typeGroup).Equals(this.directoryTypeValue);
					}
					if (this.sizeGroup != -1)
					{
						string sizeText = match.h(this.sizeGroup);
						if (sizeText != null && sizeText.Length > 0)
						{
							// Commas are removed before parsing, so "1,234" gives 1234. The Unix
							// branch does not strip commas.
							size = long.Parse(PatternMatcher.m(sizeText, ",", ""));
						}
					}
					if (this.timeGroup != -1)
					{
						time = match.h(this.timeGroup);
					}
					if (this.nameGroup != -1)
					{
						name = match.h(this.nameGroup);
					}
				}
				else if (this.dirEntryFormatter != null)
				{
					this.dirEntryFormatter.i(line);
					isDirectory = this.dirEntryFormatter.i();
					size = this.dirEntryFormatter.N();
					time = this.dirEntryFormatter.c();
					name = this.dirEntryFormatter.Q();
				}
				else if ((match = this.unixListPattern.qpU(line)).l())
				{
					isDirectory = ArrayUtilities.VQ(match.h(1), "d");
					size = long.Parse(match.h(2));
					time = match.h(3);
					name = match.h(4);
				}
				else if ((match = this.windowsListPattern.qpU(line)).l())
				{
					time = match.h(1);
					isDirectory = ArrayUtilities.VQ(match.h(2), "<DIR>");
					if (!isDirectory)
					{
						size = long.Parse(PatternMatcher.m(match.h(2), ",", ""));
					}
					name = match.h(3);
				}
				else if ((match = this.alternateListPattern.qpU(line)).l())
				{
					name = match.h(3);
					string sizeText = match.h(1);
					if (sizeText != null && sizeText.Length > 0)
					{
						size = long.Parse(PatternMatcher.m(sizeText, ",", ""));
					}
					time = match.h(2);
					isDirectory = false;
				}
				// With local masking, entries whose name does not match remoteFile under
				// FileMask.B are dropped.
				if (this.applyFileMaskLocally && !FileMask.B(name, this.remoteFile, true))
				{
					return;
				}
				AddListEntry(line, name, isDirectory, size, time);
			}
			catch (Exception)
			{
				AddListEntry(line, line, false, 0L, "");
			}
		}
		
		/// <summary>
		/// Only message, code and description reach the listener, and detail is not passed on.
		/// </summary>
		public override void ForwardMessage(string message, int code, string description, string detail)
		{
			if (this.eventListener != null)
			{
				this.eventListener.q(message, code, description);
			}
		}
		
		/// <summary>
		/// Off the W thread, with synchronizeEvents set, the event is queued and this call blocks
		/// until the dispatcher finishes. Otherwise the listener is called directly, if there is
		/// one.
		/// </summary>
		public override void OnProgress(int progress)
		{
			if (this.synchronizeEvents && ((ChannelLifecycle)this).W != null && EdiHashLookup.v() != ((ChannelLifecycle)this).W)
			{
				this.dispatcher.m(progress);
				WaitForDispatcher();
			}
			else if (this.eventListener != null)
			{
				this.eventListener.W(progress);
			}
		}
		
		public override void OnDataReceived(int direction, long bytes, byte[] data)
		{
			if (this.synchronizeEvents && ((ChannelLifecycle)this).W != null && EdiHashLookup.v() != ((ChannelLifecycle)this).W)
			{
				this.dispatcher.m(direction, bytes, data);
				WaitForDispatcher();
			}
			else if (this.eventListener != null)
			{
				// The third argument is eos[direction].e(bytes) when percent calculation is on and
				// 0 otherwise.
				this.eventListener.q(direction, bytes, this.calculatePercentDone ? this.eos[direction].e(bytes) : 0, data);
			}
		}
		
		public override void OnTransferFinished(int direction)
		{
			if (this.synchronizeEvents && ((ChannelLifecycle)this).W != null && EdiHashLookup.v() != ((ChannelLifecycle)this).W)
			{
				this.dispatcher.e(direction);
				WaitForDispatcher();
			}
			else if (this.eventListener != null)
			{
				this.eventListener.b(direction);
			}
		}
		
		public override void OnError(int code, string message)
		{
			if (this.eventListener != null)
			{
				this.eventListener.U(code, message);
			}
		}
		
		public override void OnLog(int level, string message)
		{
			if (this.eventListener != null)
			{
				this.eventListener.bL(level, message);
			}
		}
		
		/// <summary>
		/// On the direct path the entry is stored subject to maxDirEntries and then reported to the
		/// listener. On the dispatched path neither happens here, since the entry goes to the
		/// dispatcher.
		/// </summary>
		public void AddListEntry(string line, string name, bool isDirectory, long size, string time)
		{
			if (this.synchronizeEvents && ((ChannelLifecycle)this).W != null && EdiHashLookup.v() != ((ChannelLifecycle)this).W)
			{
				this.dispatcher.m(line, name, isDirectory, size, time);
				WaitForDispatcher();
			}
			else
			{
				if (this.maxDirEntries == -1 || (this.maxDirEntries > 0 && this.dirEntries.Count < this.maxDirEntries))
				{
					DirEntry entry = new DirEntry(line, name, isDirectory, false, size, time);
					this.dirEntries.Add(entry);
				}
				if (this.eventListener != null)
				{
					this.eventListener.qZ(line, name, isDirectory, size, time);
				}
			}
		}
	}
}
