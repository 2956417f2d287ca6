/*
 * Runs an XMPP client session over the connection machinery of XmppEngine: it opens the XML
 * stream, negotiates TLS, authentication, compression, resource binding and session, then
 * exchanges presence, messages, roster updates and in-band file transfers. Incoming bytes go
 * through ReceiveData into incomingStream, which calls back HandleStreamHeader, HandleStreamEnd
 * and HandleIncomingXml; HandleIncomingXml reparses each element into xmlReader and dispatches it
 * to the feature, presence, message or iq handlers. Outgoing XML always passes through Send, and
 * blocking request/reply steps use SendAndWait, which sets waitingForResponse and loops until
 * HandleIncomingXml clears it. ResetState must run before every stream (re)open, because the
 * server announces its features again after TLS, SASL success and compression. The htmlReader
 * handler methods at the end convert an HTML body into paired HTML and plain-text buffers for
 * outgoing messages.
 */
namespace App.Records
{
	/// <summary>
	/// Acts as its own IStreamHandler: incomingStream and htmlReader are built with this instance
	/// as their handler, so the public Handle* and Write* methods are driven by those parsers, not
	/// by callers.
	/// </summary>
	internal sealed class XmppSession : XmppEngine, IStreamHandler
	{
		private static string StreamEnd;
		private static byte[] StreamEndBytes;
		/// <summary>
		/// Empty name and namespace lists; SendIq passes them to SendAndWait so that
		/// HandleIncomingXml matches an iq reply by id instead of by element name.
		/// </summary>
		private static string[] NoElements;
		/// <summary>
		/// Each *Names array is paired by index with the matching *Namespaces array;
		/// HandleIncomingXml walks the namespaces and reads the name at the same index, so both
		/// arrays of a pair must keep the same length and order.
		/// </summary>
		private static string[] SaslChallengeNames;
		private static string[] SaslChallengeNamespaces;
		private static string[] SaslResultNames;
		private static string[] SaslResultNamespaces;
		private static string[] NtlmResponseNames;
		private static string[] NtlmResponseNamespaces;
		private static string[] GssapiResponseNames;
		private static string[] GssapiResponseNamespaces;
		private static string[] StreamErrorNames;
		private static string[] StreamErrorNamespaces;
		/// <summary>
		/// Indexed by the presence "show" value: SendPresence and HandlePresence translate between
		/// these strings and the integer kept in presenceShow, and StatusDescriptions uses the same
		/// indices.
		/// </summary>
		private static string[] ShowValues;
		private static string[] StatusDescriptions;
		/// <summary>
		/// Order of this list is the default client preference, because authMethods starts as this
		/// array and Authenticate tries client methods in array order.
		/// </summary>
		private static string[] AllAuthMethods;
		internal static string[] SubscriptionTypes;
		private static string[] MessageTypes;
		/// <summary>
		/// Turns a comma-separated list into known method names, keeping the canonical spelling
		/// from AllAuthMethods and the order of the input; "*" returns the shared full array
		/// itself. Entries that match nothing are dropped, so a list with no known names yields an
		/// empty array.
		/// </summary>
		public static string[] ParseAuthMethodList(string list)
		{
			if (list.Equals("*"))
			{
				return AllAuthMethods;
			}
			string[] parts = StringHelper.W(list, ",", true);
			ObjectList methods = new ObjectList();
			for (int i = 0; i < parts.Length; i++)
			{
				string part = parts[i];
				// Every entry is compared with every known method, so an input that names the same
				// method twice yields it twice.
				for (int j = 0; j < AllAuthMethods.Length; j++)
				{
					if (StringHelper.EX(part, AllAuthMethods[j]))
					{
						methods.Add(AllAuthMethods[j]);
					}
				}
			}
			return (string[])methods.ToArray(typeof(string));
		}
		/// <summary>
		/// outgoingStream only parses what Send writes and has no handler; incomingStream is given
		/// this instance as handler, so parsing received data raises the stream callbacks.
		/// </summary>
		private XmlStreamWriter outgoingStream = null;
		private XmlStreamWriter incomingStream = null;
		/// <summary>
		/// xmlReader holds the current incoming element for all handlers; most handlers move its
		/// cursor with relative paths such as "[i]" and "..", so each descent must be matched by a
		/// step back up.
		/// </summary>
		private XmlStreamReader xmlReader = null;
		private XmlStreamReader htmlReader = null;
		/// <summary>
		/// streamOpen and streamHeaderReceived gate OpenStream's wait loop and CloseStream; both
		/// are cleared by ResetState.
		/// </summary>
		private bool streamOpen = false;
		private bool streamHeaderReceived = false;
		private int streamVersion = 0;
		private bool bindSupported = false;
		private bool sessionSupported = false;
		/// <summary>
		/// Once set, HandleFeatures stops collecting SASL mechanisms from the features element;
		/// ResetState clears it for each new stream.
		/// </summary>
		private bool stopMechanisms = false;
		private bool ignorePresence = false;
		private bool retrieveRoster = true;
		private bool useCompression = false;
		private bool tlsSupported = false;
		private JabberId jid = new JabberId("", "", "");
		private string authorizationIdentity = "";
		private string host = "";
		private string serverName = "";
		/// <summary>
		/// Marks serverName as filled in by SetServerHost rather than by the caller, so a later
		/// host change may clear it without discarding a name the caller set.
		/// </summary>
		private bool serverNameAutoSet = false;
		private string resource = "";
		private string password = "";
		private string serverRspAuth = "";
		private string streamId = "";
		/// <summary>
		/// Index into ShowValues and StatusDescriptions; 1 selects "chat" and its description. The
		/// static constructor fills those arrays before any instance initializer reads them.
		/// </summary>
		private int presenceShow = 1;
		private string presenceStatus = StatusDescriptions[1];
		private bool available = false;
		/// <summary>
		/// Client preference order for authentication; SetAuthMethods replaces it and refuses an
		/// empty result.
		/// </summary>
		private string[] authMethods = AllAuthMethods;
		private string[] defaultAuthMethods = new string[]
		{
			"AuthIQ/Digest",
			"AuthIQ/Plaintext"
		};
		private ObjectList serverAuthMethods = new ObjectList();
		private ObjectList compressionMethods = new ObjectList();
		private System.Collections.Hashtable registrationFields = new System.Collections.Hashtable();
		private ObjectList buddies = new ObjectList();
		private TextBuffer outgoingMessageText = new TextBuffer();
		private string messageThread = "";
		private string messageSubject = "";
		private string messageText = "";
		private string messageHtml = "";
		private string receivedBody = "";
		private string receivedStamp = "";
		private TextBuffer plainTextBuffer = null;
		private TextBuffer htmlBuffer = null;
		private bool parseHtml = false;
		private bool inPre = false;
		/// <summary>
		/// Stored wrapped in commas, for example ",404,503,", so HandleMessage can test for a whole
		/// error code with a plain substring search.
		/// </summary>
		private string fireAsMessageCodes = "";
		private int messageType = 0;
		/// <summary>
		/// Feeds NextIqId; ResetState sets it back to 0 for each stream.
		/// </summary>
		private int iqCounter = 0;
		private int messageCounter = 0;
		/// <summary>
		/// Id of the most recent iq or message id generated; HandleIncomingXml compares iq result
		/// ids with it when a caller waits with empty expected lists.
		/// </summary>
		private string lastId = "";
		private bool featuresReceived = false;
		/// <summary>
		/// Set by ExpectResponse and cleared by HandleIncomingXml once a matching element arrives;
		/// SendAndWait loops on it.
		/// </summary>
		private bool waitingForResponse = false;
		private string[] expectedNames = null;
		private string[] expectedNamespaces = null;
		private bool sendSubscriptionResponse = true;
		/// <summary>
		/// Non-null only between StartCompression and CloseStream or OnDisconnected; while set,
		/// Send compresses and ReceiveData decompresses all traffic.
		/// </summary>
		private ZlibCompressor compressor = null;
		private IXmppCallbacks callbacks = null;
		private string accessToken = "";
		private string clientId = "";
		private bool escapeNameAndGroup = true;
		private string localFile = "";
		private string remoteFile = "";
		private ReadableStream sendStream = null;
		private string sendStreamName = "";
		private ReadableStream receiveStream = null;
		private bool overwrite = false;
		/// <summary>
		/// Active file transfers, both offered and received; additions and removals happen under
		/// the sync lock, since handlers and the public send path both reach this list.
		/// </summary>
		private ObjectList transfers = new ObjectList();
		private int blockSize = 4096;
		private bool deliveryReceipts = false;
		private string deliveryReceiptId = "";
		/// <summary>
		/// Small state machine consulted by OnStateChanged to filter state-0 notifications; Login
		/// seeds it with 1 for implicit SSL and with 0 otherwise.
		/// </summary>
		private int connectionState = 0;
		/// <summary>
		/// The owner becomes the callback target only if it implements IXmppCallbacks; otherwise
		/// every Notify and On* method below does nothing.
		/// </summary>
		public XmppSession(object owner, object context) : base(owner, context)
		{
			if (owner is IXmppCallbacks)
			{
				callbacks = (IXmppCallbacks)owner;
			}
			// The codec setup runs before any stream object is created, so the parsers built next
			// use the same encoding setting.
			Utf8Codec.B("utf-8");
			Utf8Codec.W("utf-8");
			outgoingStream = new XmlStreamWriter(null, context);
			outgoingStream.U(false);
			incomingStream = new XmlStreamWriter(this, context);
			incomingStream.U(false);
			xmlReader = new XmlStreamReader(null, context);
			xmlReader.U(false);
			htmlReader = new XmlStreamReader(this, context);
			htmlReader.U(false);
			// A failure while applying defaults is swallowed, so the object can be constructed
			// even if one default is refused.
			try
			{
				InitDefaults();
			}
			catch (XmppException)
			{
			}
		}
		/// <summary>
		/// Called when the engine resets; clears only the per-stream negotiation state, not
		/// credentials or settings.
		/// </summary>
		public override void OnReset()
		{
			ResetState();
		}
		public override void Attach(object owner)
		{
			if (owner is IXmppCallbacks)
			{
				callbacks = (IXmppCallbacks)owner;
			}
			base.Attach(owner);
		}
		/// <summary>
		/// Disposes the two writers and two readers before handing off to the base class.
		/// </summary>
		public override void OnDispose(bool disposing)
		{
			if (outgoingStream != null)
			{
				outgoingStream.Dispose();
			}
			if (incomingStream != null)
			{
				incomingStream.Dispose();
			}
			if (xmlReader != null)
			{
				xmlReader.Dispose();
			}
			if (htmlReader != null)
			{
				htmlReader.Dispose();
			}
			base.OnDispose(disposing);
		}
		public string GetAuthorizationIdentity()
		{
			return authorizationIdentity;
		}
		public void SetAuthorizationIdentity(string value)
		{
			authorizationIdentity = value;
		}
		/// <summary>
		/// Builds "user" or "user@x", where x is the first that applies: the non-empty resource,
		/// the host when it differs from the server name, or serverName when it differs from the
		/// server domain. Example: user "bob", empty resource, host "h1" and server name "s1" gives
		/// "bob@h1". This is the identity sent by SASL PLAIN and EXTERNAL.
		/// </summary>
		public string GetFullUserName()
		{
			string user = jid.Y;
			string domain = "";
			if (resource.Length > 0)
			{
				domain = resource;
			}
			else if (!StringHelper.EX(host, GetServerName()))
			{
				domain = host;
			}
			else if (!StringHelper.EX(serverName, GetServerDomain()))
			{
				domain = serverName;
			}
			if (domain.Length > 0)
			{
				user += "@" + domain;
			}
			return user;
		}
		public string GetUserName()
		{
			return jid.Y;
		}
		public void SetUserName(string value)
		{
			// The user part cannot change while ad() holds; the check throws code 602 before the
			// jid is touched.
			if (ad())
			{
				throw new XmppException(602, "Cannot change User while connected.");
			}
			ReplaceJid(value, GetResource(), GetJidResource());
		}
		/// <summary>
		/// An explicit host wins; otherwise the domain part held in the jid is used.
		/// </summary>
		public string GetHost()
		{
			if (host.Length > 0)
			{
				return host;
			}
			return jid.B;
		}
		public void SetHost(string value)
		{
			host = (value != null) ? value : "";
		}
		/// <summary>
		/// Falls back to the value from au() when no name has been set; OpenStream sends this value
		/// in the stream's "to" attribute.
		/// </summary>
		public string GetServerName()
		{
			if (serverName.Length > 0)
			{
				return serverName;
			}
			return GetServerDomain();
		}
		public void SetServerName(string value)
		{
			serverName = (value != null) ? value : "";
			serverNameAutoSet = false;
		}
		public string GetResource()
		{
			return resource;
		}
		public void SetResource(string value)
		{
			resource = (value != null) ? value : "";
		}
		public string GetPassword()
		{
			return password;
		}
		public void SetPassword(string value)
		{
			password = value;
		}
		public string GetJidResource()
		{
			return jid.W;
		}
		/// <summary>
		/// Rebuilds the whole jid from the current user name and GetHost, so setting only the
		/// resource also fixes the domain part to the current host.
		/// </summary>
		public void SetJidResource(string value)
		{
			if (ad())
			{
				throw new XmppException(602, "Cannot change Resource while connected.");
			}
			ReplaceJid(GetUserName(), GetHost(), value);
		}
		public JabberId CreateJid(string value)
		{
			return new JabberId(value, GetHost());
		}
		public string GetJidServer()
		{
			return jid.a;
		}
		/// <summary>
		/// Clears the jid first, then refills all three parts, so any part passed as empty stays
		/// empty; the bind reply relies on this by passing the full server-assigned jid as the user
		/// part.
		/// </summary>
		public void ReplaceJid(string user, string domain, string jidResource)
		{
			jid.K();
			jid.f(user, domain, jidResource);
		}
		/// <summary>
		/// Presence goes out only when ad() holds and presence is not ignored; "unavailable" is
		/// sent only if the session was previously marked available. The flag is stored in every
		/// case, so it still takes effect at the next login.
		/// </summary>
		public void SetPresenceAvailable(bool value)
		{
			if (ad() && !ignorePresence)
			{
				if (value)
				{
					Send("<presence/>");
					SetPresence(presenceShow, presenceStatus);
				}
				else if (available)
				{
					Send("<presence type='unavailable'/>");
				}
			}
			available = value;
		}
		/// <summary>
		/// Rejects a list with no recognisable methods with code 202, but authMethods has already
		/// been replaced by the empty array at that point.
		/// </summary>
		public void SetAuthMethods(string value)
		{
			authMethods = ParseAuthMethodList(value);
			if (authMethods.Length == 0)
			{
				string message = "Invalid argument: authentication method list contained no recognizable methods.";
				throw new XmppException(202, message);
			}
		}
		public string GetDefaultAuthMethods()
		{
			return StringHelper.Eq(defaultAuthMethods, ",");
		}
		public void SetDefaultAuthMethods(string value)
		{
			defaultAuthMethods = ParseAuthMethodList(value);
		}
		public string GetServerDomain()
		{
			return au();
		}
		/// <summary>
		/// For two specific host names the server name is filled in automatically; switching later
		/// to another host clears only a name that was filled in this way.
		/// </summary>
		public void SetServerHost(string value)
		{
			Up(value);
			if (StringHelper.EX(value, "talk.google.com") || StringHelper.EX(value, "talkx.l.google.com"))
			{
				SetServerName("gmail.com");
				serverNameAutoSet = true;
			}
			else if (serverNameAutoSet)
			{
				SetServerName("");
				serverNameAutoSet = false;
			}
		}
		public void SetPort(int value)
		{
			UZ(value);
		}
		/// <summary>
		/// Replaces the buffer contents under the sync lock; SendMessage inserts this text verbatim
		/// and unescaped after the body and HTML parts.
		/// </summary>
		public void SetOutgoingMessageText(string value)
		{
			lock (((ISyncRoot)this).d)
			{
				outgoingMessageText.N(0);
				outgoingMessageText.Qk((value != null) ? value : "");
			}
		}
		public void SetMessageType(int value)
		{
			lock (((ISyncRoot)this).d)
			{
				messageType = value;
			}
		}
		/// <summary>
		/// With ParseHTML enabled, htmlReader parses the value and calls the Write* handlers, which
		/// fill fresh htmlBuffer and plainTextBuffer; both results become the outgoing HTML and
		/// plain body. Otherwise the value is used only as HTML and messageText keeps whatever was
		/// there.
		/// </summary>
		public void SetBodyText(string value)
		{
			if (parseHtml)
			{
				htmlBuffer = new TextBuffer();
				plainTextBuffer = new TextBuffer();
				htmlReader.Dm(value);
				messageHtml = htmlBuffer.K();
				messageText = plainTextBuffer.K();
			}
			else
			{
				messageHtml = value;
			}
		}
		public string GetReceivedBody()
		{
			return receivedBody;
		}
		public string GetReceivedStamp()
		{
			return receivedStamp;
		}
		public override string GetLocalFilePath()
		{
			return localFile;
		}
		public override void SetLocalFilePath(string value)
		{
			localFile = value;
		}
		public void SetRemoteFilePath(string value)
		{
			remoteFile = value;
		}
		/// <summary>
		/// Valid indices are 0 through GetBuddyCount() - 1; an empty slot is filled with a new
		/// Buddy before it is returned.
		/// </summary>
		public Buddy GetBuddy(int index)
		{
			EnsureBuddy(index);
			return (Buddy)buddies.e(index);
		}
		private void SetBuddy(int index, Buddy buddy)
		{
			EnsureBuddy(index);
			buddies.x(buddy, index);
		}
		/// <summary>
		/// Throws code 202 for an index outside the list, so callers never read past the end.
		/// </summary>
		private void EnsureBuddy(int index)
		{
			if (!(index >= 0 && index < buddies.P()))
			{
				throw new XmppException(202, "Invalid XMPPBuddyIndex.");
			}
			if (buddies.e(index) == null)
			{
				buddies.x(new Buddy(this), index);
			}
		}
		public ObjectList GetBuddies()
		{
			return buddies;
		}
		public int GetBuddyCount()
		{
			return buddies.P();
		}
		/// <summary>
		/// Handles named configuration values: when setting.f() is true the current value is
		/// returned as a string, otherwise the value in the setting is stored and an empty string
		/// is returned. MessageXML, MessageDeliveryReceiptId and MessageDelayTimestamp can only be
		/// read, and two pairs of names are aliases for the same field. Unknown names go to the
		/// base class.
		/// </summary>
		protected internal override string GetSetting(SettingReader setting)
		{
			if (setting.l("MessageXML"))
			{
				if (setting.f())
				{
					return GetReceivedBody();
				}
			}
			else if (setting.l("ParseHTML"))
			{
				if (setting.f())
				{
					return parseHtml.ToString();
				}
				parseHtml = setting.T();
			}
			else if (setting.l("AuthorizationIdentity"))
			{
				if (setting.f())
				{
					return GetAuthorizationIdentity();
				}
				SetAuthorizationIdentity(setting.A());
			}
			else if (setting.l("DefaultAuthMethods"))
			{
				if (setting.f())
				{
					return GetDefaultAuthMethods();
				}
				SetDefaultAuthMethods(setting.A());
			}
			else if (setting.l("IgnorePresence"))
			{
				if (setting.f())
				{
					return ignorePresence.ToString();
				}
				ignorePresence = setting.T();
			}
			else if (setting.l("RetrieveRoster"))
			{
				if (setting.f())
				{
					return retrieveRoster.ToString();
				}
				retrieveRoster = setting.T();
			}
			else if (setting.l("UseCompression"))
			{
				if (setting.f())
				{
					return useCompression.ToString();
				}
				useCompression = setting.T();
			}
			else if (setting.l("SendSubscriptionResponse"))
			{
				if (setting.f())
				{
					return sendSubscriptionResponse.ToString();
				}
				sendSubscriptionResponse = setting.T();
			}
			else if (setting.l("FireAsMessage"))
			{
				if (setting.f())
				{
					// Strips the wrapping commas added when the value was set, so ",404,503,"
					// reads back as "404,503".
					return (fireAsMessageCodes.Length > 0) ? StringHelper.M(fireAsMessageCodes, 1, fireAsMessageCodes.Length - 1) : fireAsMessageCodes;
				}
				// Wraps the list in commas so that HandleMessage can test ",code," without
				// matching part of a longer code.
				fireAsMessageCodes = "," + setting.A() + ",";
			}
			else if (setting.l("FacebookAccessToken") || setting.l("AccessToken"))
			{
				if (setting.f())
				{
					return accessToken;
				}
				accessToken = setting.A();
			}
			else if (setting.l("FacebookAppId") || setting.l("ClientId"))
			{
				if (setting.f())
				{
					return clientId;
				}
				clientId = setting.A();
			}
			else if (setting.l("EscapeNameAndGroup"))
			{
				if (setting.f())
				{
					return escapeNameAndGroup.ToString();
				}
				escapeNameAndGroup = setting.T();
			}
			else if (setting.l("Overwrite"))
			{
				if (setting.f())
				{
					return overwrite.ToString();
				}
				overwrite = setting.T();
			}
			else if (setting.l("BlockSize"))
			{
				if (setting.f())
				{
					return blockSize.ToString();
				}
				blockSize = setting.o();
			}
			else if (setting.l("EnableMessageDeliveryReceipts"))
			{
				if (setting.f())
				{
					return deliveryReceipts.ToString();
				}
				deliveryReceipts = setting.T();
			}
			else if (setting.l("MessageDeliveryReceiptId"))
			{
				if (setting.f())
				{
					return deliveryReceiptId;
				}
			}
			else if (setting.l("MessageId"))
			{
				if (setting.f())
				{
					return messageCounter.ToString();
				}
				messageCounter = setting.o();
			}
			else if (setting.l("MessageDelayTimestamp"))
			{
				if (setting.f())
				{
					return GetReceivedStamp();
				}
			}
			else
			{
				return base.GetSetting(setting);
			}
			return "";
		}
		/// <summary>
		/// The domain part is cleared before the user is set so the jid is rebuilt from the current
		/// host. If Login throws an XmppException, the session is disconnected before the exception
		/// is rethrown, so a failed Connect leaves no half-open stream.
		/// </summary>
		public void Connect(string user, string pass)
		{
			jid.B = "";
			SetUserName(user);
			SetPassword(pass);
			z();
			try
			{
				Login();
			}
			catch (XmppException)
			{
				Disconnect();
				throw;
			}
		}
		/// <summary>
		/// Applies construction-time defaults: the jid resource, port 5222 and an empty server
		/// host, then a clean stream state.
		/// </summary>
		private void InitDefaults()
		{
			SetJidResource("IPWorks XMPP Agent");
			Fs(true);
			OO(20);
			ark = 2;
			SetServerHost("");
			Ug(3);
			SetPort(5222);
			ResetState();
		}
		/// <summary>
		/// Clears everything that depends on one XML stream: parser state, stream id and version,
		/// feature flags, the iq counter, pending waits and the lists of server auth and
		/// compression methods. It must run before each OpenStream, since the new stream's features
		/// refill these fields.
		/// </summary>
		private void ResetState()
		{
			incomingStream.Dn();
			incomingStream.IE(false);
			incomingStream.Ia(true);
			outgoingStream.Dn();
			outgoingStream.IE(false);
			outgoingStream.Ia(true);
			xmlReader.Dn();
			xmlReader.Im(true);
			xmlReader.IE(true);
			streamId = "";
			streamVersion = 0;
			bindSupported = false;
			sessionSupported = false;
			tlsSupported = false;
			stopMechanisms = false;
			featuresReceived = false;
			iqCounter = 0;
			lastId = "";
			E = "";
			waitingForResponse = false;
			streamOpen = false;
			streamHeaderReceived = false;
			serverAuthMethods.j(0);
			compressionMethods.j(0);
		}
		/// <summary>
		/// Setting true runs the full login; setting false only takes effect while ad() holds.
		/// </summary>
		public override void SetConnected(bool value)
		{
			if (value)
			{
				Login();
			}
			else if (ad())
			{
				base.SetConnected(false);
			}
		}
		/// <summary>
		/// Runs the whole negotiation under the sync lock, in this order: connect, optional
		/// immediate TLS, open stream, STARTTLS, authenticate (which reopens the stream on
		/// success), compression, bind, session, roster, presence. Each later step relies on
		/// features announced on the stream reopened by the step before it.
		/// </summary>
		public void Login()
		{
			lock (((ISyncRoot)this).d)
			{
				try
				{
					ResetState();
					aui = 0;
					// Immediate TLS applies when WI() returns 1, or returns 0 with a port other
					// than 5222; in the same case connectionState starts at 1, which changes how
					// OnStateChanged filters notifications.
					bool implicitSsl = WI() == 1 || (WI() == 0 && aK() != 5222);
					OnStatus(2, "Connecting to server.");
					connectionState = implicitSsl ? 1 : 0;
					m(true, true);
					if (WI() == 1 || (WI() == 0 && aK() != 5222))
					{
						WO();
					}
					OnStatus(2, "Opening XML streams.");
					OpenStream();
					// Upgrading to TLS on a plain stream applies when WI() returns 2, or returns 0
					// on port 5222; if the server offered no usable STARTTLS, login stops with
					// code 606.
					if (WI() == 2 || (WI() == 0 && aK() == 5222))
					{
						if (tlsSupported)
						{
							StartTls();
						}
						else
						{
							throw new XmppException(606, "User requires SSL, but the server does not support it.");
						}
					}
					// Authentication is attempted before compression and binding because both
					// depend on the features of the authenticated stream.
					Authenticate();
					if (useCompression && compressionMethods.P() > 0)
					{
						StartCompression();
					}
					if (bindSupported)
					{
						OnStatus(2, "Binding resource.");
						BindResource();
					}
					if (sessionSupported)
					{
						OnStatus(2, "Initiating IM session.");
						StartSession();
					}
					if (retrieveRoster)
					{
						RequestRoster();
					}
					OnStatus(2, "Setting status to 'available'.");
					SetPresenceAvailable(true);
					OnStatus(2, "Login complete.");
				}
				finally
				{
					// Runs whether login succeeded or failed.
					Ou();
				}
			}
		}
		/// <summary>
		/// Does nothing unless the stream is open and ad() holds. Transfers are closed and
		/// unavailable presence is sent before the closing stream tag, and base.Disconnect always
		/// runs afterwards, even if sending fails.
		/// </summary>
		public override void Disconnect()
		{
			lock (((ISyncRoot)this).d)
			{
				if (streamOpen && ad())
				{
					try
					{
						z();
						CloseTransfers();
						SetPresenceAvailable(false);
						CloseStream();
					}
					finally
					{
						base.Disconnect();
						// Keeps calling Fj until ad() turns false before a is reset.
						while (ad())
						{
							Fj();
						}
						a = 0L;
					}
				}
			}
		}
		/// <summary>
		/// Sends the opening stream tag, then blocks under the sync lock until HandleStreamHeader
		/// has marked the header as received and HandleFeatures (or a pre-1.0 header) has marked
		/// the features as received. ResetState must have cleared both flags first, or this returns
		/// at once with stale state.
		/// </summary>
		public void OpenStream()
		{
			string header = "<?xml version='1.0'?><stream:stream to='" + GetServerName() + "' xmlns='jabber:client' xmlns:stream='http://etherx.jabber.org/streams' version='1.0'>";
			Send(header);
			streamOpen = true;
			lock (((ISyncRoot)this).d)
			{
				while (!streamHeaderReceived || !featuresReceived)
				{
					Fj();
				}
			}
		}
		/// <summary>
		/// Writers are switched to closing mode before the end tag is sent. The compressor is
		/// released only after that, so the end tag itself goes out compressed when compression is
		/// active.
		/// </summary>
		public void CloseStream()
		{
			if (streamOpen)
			{
				outgoingStream.Ia(false);
				incomingStream.Ia(false);
				Send(StreamEnd);
				streamOpen = false;
				if (compressor != null)
				{
					compressor.q();
					compressor = null;
				}
			}
		}
		/// <summary>
		/// Rebuilds registrationFields from the children of the registration query, skipping the
		/// instructions element and data forms. Parsing failures are rethrown with code 603 and the
		/// reader's message.
		/// </summary>
		private void ParseRegistration()
		{
			try
			{
				registrationFields.Clear();
				xmlReader.Is("/iq/query");
				int count = xmlReader.ST().P();
				// Child positions in reader paths start at 1, so the loop runs from 1 through
				// count inclusive.
				for (int i = 1; i <= count; i++)
				{
					xmlReader.Is("/iq/query/[" + i + "]");
					string name = xmlReader.SO();
					if (!(StringHelper.EX(name, "instructions") || IsElement("x", "jabber:x:data")))
					{
						CollectionUtil.q(registrationFields, name, new RosterEntry(name, xmlReader.Sj()));
					}
				}
			}
			catch (XmppException ex)
			{
				string message = "XML data is invalid: " + XmppException.P(ex);
				throw new XmppException(603, message);
			}
		}
		/// <summary>
		/// Legacy iq authentication in two round trips: first asks the server which fields it wants
		/// for this user name, then answers every requested field. The digest is used whenever
		/// useDigest is true, so with both flags set a digest is sent, not the password.
		/// </summary>
		public void AuthenticateIq(bool useDigest, bool usePlaintext)
		{
			string query = "<iq type='get' id='" + NextIqId() + "'><query xmlns='jabber:iq:auth'><username>" + GetUserName() + "</username></query></iq>";
			SendIq(query);
			xmlReader.Is("/iq/query/");
			bool hasDigest = xmlReader.IK("digest");
			bool hasPassword = xmlReader.IK("password");
			string message;
			// Fails with code 607 when the server offers neither field, or when the only field
			// offered is one the caller has not allowed.
			if (!hasDigest && !hasPassword)
			{
				message = "Cannot authenticate using known IQ authentication methods.";
				throw new XmppException(607, message);
			}
			if (!usePlaintext && !hasDigest)
			{
				message = "Cannot authenticate using digest IQ authentication.";
				throw new XmppException(607, message);
			}
			if (!useDigest && !hasPassword)
			{
				message = "Cannot authenticate using plaintext IQ authentication.";
				throw new XmppException(607, message);
			}
			// The child count is read at the query level before the loop moves the cursor into
			// each child and back with "..".
			int count = xmlReader.ST().P();
			TextBuffer request = new TextBuffer();
			request.Qk("<iq type='set' id='" + NextIqId() + "'>");
			request.Qk("<query xmlns='jabber:iq:auth'>");
			for (int i = 1; i <= count; i++)
			{
				xmlReader.Is("[" + i + "]");
				if (IsElement("resource"))
				{
					if (GetJidResource().Length > 0)
					{
						request.Qk("<resource>" + GetJidResource() + "</resource>");
					}
					else
					{
						request.Qk("<resource/>");
					}
				}
				else if (IsElement("username"))
				{
					request.Qk("<username>" + GetUserName() + "</username>");
				}
				else if (IsElement("digest") && useDigest)
				{
					// The digest depends on streamId, so this only works after the stream header
					// of the current stream has been received.
					request.Qk("<digest>" + ComputeDigest() + "</digest>");
				}
				else if (IsElement("password") && !useDigest)
				{
					request.Qk("<password>" + GetPassword() + "</password>");
				}
				else if (xmlReader.Sj().Length > 0)
				{
					string name = xmlReader.SO();
					request.Qk("<" + name + ">" + xmlReader.Sj() + "</" + name + ">");
				}
				xmlReader.Is("..");
			}
			request.Qk("</query>");
			request.Qk("</iq>");
			SendIq(request.K());
		}
		/// <summary>
		/// Runs one SASL exchange for the chosen method, then checks the final element left in
		/// xmlReader: failure throws 607, success resets state and reopens the stream, and anything
		/// else, such as a challenge still pending, throws 604.
		/// </summary>
		private void AuthenticateSasl(string method)
		{
			OnStatus(2, "Authenticating using " + method + ".");
			string token;
			// PLAIN sends one token in the auth element and waits directly for success or failure.
			if (StringHelper.EX(method, "SASL/PLAIN"))
			{
				PlainSaslEncoder encoder = new PlainSaslEncoder();
				token = StringHelper.P(1, encoder.J(GetFullUserName(), GetPassword(), authorizationIdentity));
				SendAndWait("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='PLAIN'>" + token + "</auth>", SaslResultNames, SaslResultNamespaces, false);
			}
			else if (StringHelper.EX(method, "SASL/DIGEST-MD5"))
			{
				// DIGEST-MD5 takes two rounds: the first challenge produces the response with
				// digest-uri "xmpp/" plus the server name; a second challenge carries the server's
				// reply, which is stored in serverRspAuth and acknowledged with an empty response.
				SendAndWait("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='DIGEST-MD5'/>", "challenge", "urn:ietf:params:xml:ns:xmpp-sasl", false);
				DigestMd5Client digest = new DigestMd5Client();
				digest.M(1);
				digest.X("xmpp/" + GetServerName());
				digest.h(xmlReader.Sj());
				token = digest.J(GetUserName(), GetPassword(), authorizationIdentity);
				string start = "<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>";
				string body = token.Replace("\r\n", "");
				string end = "</response>";
				// A second challenge is allowed here, so the expected set includes it along with
				// success and failure.
				SendAndWait(start + body + end, SaslChallengeNames, SaslChallengeNamespaces, false);
				if (IsElement("challenge", "urn:ietf:params:xml:ns:xmpp-sasl"))
				{
					digest.h(xmlReader.Sj());
					serverRspAuth = digest.T();
					SendAndWait("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'/>", SaslResultNames, SaslResultNamespaces, false);
				}
			}
			else if (StringHelper.EX(method, "SASL/NTLM"))
			{
				SendAndWait("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='NTLM'/>", "challenge", "urn:ietf:params:xml:ns:xmpp-sasl", false);
				// NTLM keeps answering as long as the server sends challenges; each answer waits
				// for success, challenge or failure.
				while (IsElement("challenge", "urn:ietf:params:xml:ns:xmpp-sasl"))
				{
					string challenge = xmlReader.Sj();
					// A lone "=" is the SASL way of sending an empty payload, so it is turned into
					// an empty challenge.
					if (challenge.Equals("="))
					{
						challenge = "";
					}
					string response = G("NTLM", GetUserName(), GetPassword(), GetServerName(), challenge);
					SendAndWait("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>" + response + "</response>", NtlmResponseNames, NtlmResponseNamespaces, false);
				}
			}
			else if (StringHelper.EX(method, "SASL/GSSAPI"))
			{
				// The service principal from WG() is used when set, otherwise "XMPP/" plus au().
				// The first token goes in the auth element itself, a first challenge is answered
				// with "=", and a second challenge is answered from base.G.
				string servicePrincipal = WG();
				if (string.IsNullOrEmpty(servicePrincipal))
				{
					servicePrincipal = "XMPP/" + au();
				}
				string response = G("Kerberos", GetUserName(), GetPassword(), servicePrincipal, "");
				SendAndWait("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='GSSAPI'>" + response + "</auth>", "challenge", "urn:ietf:params:xml:ns:xmpp-sasl", false);
				if (IsElement("challenge", "urn:ietf:params:xml:ns:xmpp-sasl"))
				{
					SendAndWait("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>=</response>", GssapiResponseNames, GssapiResponseNamespaces, false);
					if (IsElement("challenge", "urn:ietf:params:xml:ns:xmpp-sasl"))
					{
						response = base.G(xmlReader.Sj(), GetUserName());
						SendAndWait("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>" + response + "</response>", GssapiResponseNames, GssapiResponseNamespaces, false);
					}
				}
			}
			else if (StringHelper.EX(method, "SASL/X-FACEBOOK-PLATFORM"))
			{
				// The challenge is read into URL parameters, which are then extended with
				// access_token and api_key from the AccessToken and ClientId settings before the
				// encoded result is sent back.
				SendAndWait("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='X-FACEBOOK-PLATFORM'/>", "challenge", "urn:ietf:params:xml:ns:xmpp-sasl", false);
				UrlParamBuilder parameters = new UrlParamBuilder();
				parameters.d(StringHelper.X(1, xmlReader.Sj()));
				parameters.yE('&');
				parameters.B('&');
				parameters.o("access_token=");
				parameters.o(StringHelper.K(3, accessToken));
				parameters.B('&');
				parameters.o("api_key=");
				parameters.o(StringHelper.K(3, clientId));
				SendAndWait("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>" + StringHelper.K(1, parameters.T()) + "</response>", SaslResultNames, SaslResultNamespaces, false);
			}
			else if (StringHelper.EX(method, "SASL/X-MESSENGER-OAUTH2"))
			{
				SendAndWait("<auth xmlns=\"urn:ietf:params:xml:ns:xmpp-sasl\" mechanism=\"X-MESSENGER-OAUTH2\">" + accessToken + "</auth>", SaslResultNames, SaslResultNamespaces, false);
			}
			else if (StringHelper.EX(method, "SASL/EXTERNAL"))
			{
				SendAndWait("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='EXTERNAL'>" + StringHelper.P(1, GetFullUserName()) + "</auth>", SaslResultNames, SaslResultNamespaces, false);
			}
			// Reached by every branch, so an unrecognised method name with no exchange falls
			// through to the 604 error.
			if (IsElement("failure", "urn:ietf:params:xml:ns:xmpp-sasl"))
			{
				throw new XmppException(607, "SASL authentication failed.");
			}
			// The server starts a fresh stream after SASL success, so all negotiation state is
			// cleared and the stream is reopened before returning.
			if (IsElement("success", "urn:ietf:params:xml:ns:xmpp-sasl"))
			{
				OnStatus(2, "SASL authentication succeeded. Reopening XML streams.");
				ResetState();
				OpenStream();
				return;
			}
			throw new XmppException(604, "Invalid server response during SASL authentication.");
		}
		/// <summary>
		/// Picks the first method in the client's authMethods order that the server also
		/// advertised, so client preference wins over server order. If none matches, iq
		/// authentication is still tried when the client list allows it, even if the server did not
		/// advertise it; otherwise code 607 is thrown.
		/// </summary>
		private void Authenticate()
		{
			for (int i = 0; i < authMethods.Length; i++)
			{
				string method = authMethods[i];
				for (int j = 0; j < serverAuthMethods.P(); j++)
				{
					if (StringHelper.EX(method, (string)serverAuthMethods.e(j)))
					{
						if (StringHelper.EX(method, "SASL/DIGEST-MD5") || StringHelper.EX(method, "SASL/PLAIN") || StringHelper.EX(method, "SASL/NTLM") || StringHelper.EX(method, "SASL/GSSAPI") || StringHelper.EX(method, "SASL/X-FACEBOOK-PLATFORM") || StringHelper.EX(method, "SASL/X-MESSENGER-OAUTH2") || StringHelper.EX(method, "SASL/EXTERNAL"))
						{
							AuthenticateSasl(method);
						}
						else if (StringHelper.EX(method, "AuthIQ/Digest") || StringHelper.EX(method, "AuthIQ/Plaintext"))
						{
							AuthenticateIq(StringHelper.EX(method, "AuthIQ/Digest"), StringHelper.EX(method, "AuthIQ/Plaintext"));
						}
						return;
					}
				}
			}
			// Fallback path: records which legacy iq variants are allowed by the client list.
			bool digest = false;
			bool plaintext = false;
			for (int i = 0; i < authMethods.Length; i++)
			{
				if (StringHelper.EX(authMethods[i], "AuthIQ/Digest"))
				{
					digest = true;
				}
				else if (StringHelper.EX(authMethods[i], "AuthIQ/Plaintext"))
				{
					plaintext = true;
				}
			}
			if (!digest && !plaintext)
			{
				string message = "Cannot authenticate using current AuthMethods.";
				throw new XmppException(607, message);
			}
			AuthenticateIq(digest, plaintext);
		}
		/// <summary>
		/// Any "zlib" entry in the server's list triggers the compress request. The compressor is
		/// created only after the request is answered, so the request itself goes out uncompressed,
		/// and the stream is then reset and reopened compressed.
		/// </summary>
		private void StartCompression()
		{
			for (int i = 0; i < compressionMethods.P(); i++)
			{
				if (StringHelper.EX("zlib", (string)compressionMethods.e(i)))
				{
					SendIq("<compress xmlns='http://jabber.org/protocol/compress'><method>zlib</method></compress>");
					compressor = new ZlibCompressor();
					ResetState();
					OpenStream();
				}
			}
		}
		/// <summary>
		/// Asks the server to bind the configured resource, or to assign one when it is empty;
		/// HandleIq's bind branch takes the jid from the reply and replaces the local jid with it.
		/// </summary>
		public void BindResource()
		{
			string start = "<iq type='set' id='" + NextIqId() + "'>";
			string bind = "";
			string jidResource = GetJidResource();
			if (jidResource.Length > 0)
			{
				bind = "<bind xmlns='urn:ietf:params:xml:ns:xmpp-bind'><resource>" + jidResource + "</resource></bind>";
			}
			else
			{
				bind = "<bind xmlns='urn:ietf:params:xml:ns:xmpp-bind'/>";
			}
			string end = "</iq>";
			SendIq(start + bind + end);
		}
		/// <summary>
		/// Waits for the matching iq result like every SendIq call, so login does not continue
		/// until the session is confirmed.
		/// </summary>
		public void StartSession()
		{
			string request = "<iq type='set' id ='" + NextIqId() + "'><session xmlns='urn:ietf:params:xml:ns:xmpp-session'/></iq>";
			SendIq(request);
		}
		/// <summary>
		/// The roster reply is handled by HandleRoster, which replaces the buddy list and raises
		/// the roster notification.
		/// </summary>
		public void RequestRoster()
		{
			OnStatus(2, "Retrieving roster (buddy list).");
			string request = "<iq id='" + NextIqId() + "' type='get'><query xmlns='jabber:iq:roster'/></iq>";
			SendIq(request);
		}
		/// <summary>
		/// Builds and sends one message stanza from the pending thread, subject, text, HTML and raw
		/// text, and returns its generated id. If ad() was false at entry, it logs in, sends, runs
		/// Fj once and disconnects again.
		/// </summary>
		public string SendMessage(string to)
		{
			lock (((ISyncRoot)this).d)
			{
				bool wasDisconnected = !ad();
				string toAttribute = " to='" + CreateJid(to).a + "'";
				string fromAttribute = " from='" + GetJidServer() + "'";
				// messageType indexes MessageTypes directly, so it must be 0 through 4 or the
				// array access throws.
				string typeAttribute = " type='" + MessageTypes[messageType] + "'";
				string id = "XMPPMessage" + NextMessageId();
				string thread = "";
				string subject = "";
				string body = "";
				string receipt = "";
				if (messageThread.Length > 0)
				{
					thread = "<thread>" + messageThread + "</thread>";
				}
				if (messageSubject.Length > 0)
				{
					subject = "<subject>" + messageSubject + "</subject>";
				}
				// Plain text is escaped into the body element; when only HTML exists an empty body
				// element is sent, so the stanza still carries a body.
				if (messageText.Length > 0)
				{
					body = "<body>" + EscapeXml(messageText) + "</body>";
				}
				else if (messageHtml.Length > 0)
				{
					body = "<body/>";
				}
				if (deliveryReceipts)
				{
					receipt = "<request xmlns='urn:xmpp:receipts'/>";
				}
				string message = string.Concat(new string[]
				{
					"<message",
					toAttribute,
					fromAttribute,
					typeAttribute,
					" id='",
					id,
					"'>",
					thread,
					subject,
					body,
					messageHtml,
					outgoingMessageText.K(),
					receipt,
					"</message>"
				});
				// All pending parts are cleared before any login, so each call sends its content
				// once and the next message starts empty.
				messageText = (messageHtml = (messageSubject = (messageThread = "")));
				outgoingMessageText.N(0);
				// The temporary connection is made after the stanza is built and before it is
				// sent.
				if (wasDisconnected)
				{
					Login();
				}
				Send(message);
				if (wasDisconnected)
				{
					Fj();
					Disconnect();
				}
				return id;
			}
		}
		/// <summary>
		/// Approval sends "subscribed" followed by the caller's own presence to the same bare
		/// address.
		/// </summary>
		public void ApproveSubscription(string to)
		{
			to = EscapeXml(CreateJid(to).T);
			Send("<presence to='" + to + "' type='subscribed'/>");
			Send("<presence to='" + to + "'/>");
		}
		public void RejectSubscription(string to)
		{
			Send("<presence to='" + EscapeXml(CreateJid(to).T) + "' type='unsubscribed'/>");
		}
		/// <summary>
		/// Stores the values even while ad() is false, so they are used by the presence sent at the
		/// next login.
		/// </summary>
		public void SetPresence(int show, string status)
		{
			presenceShow = show;
			presenceStatus = status;
			if (ad())
			{
				SendPresence();
			}
		}
		/// <summary>
		/// Starts an outgoing in-band transfer. It needs LocalFile or a send stream, opens the
		/// source, lets the callback accept or rename, then sends a stream-initiation offer that
		/// proposes only IBB. The transfer joins the list only after the offer is sent.
		/// </summary>
		public override void SendFile(string to)
		{
			if (string.IsNullOrEmpty(localFile) && sendStream == null)
			{
				throw new XmppException(610, "LocalFile and SendStream cannot both empty.");
			}
			string toAttribute = " to='" + CreateJid(to).a + "'";
			string fromAttribute = " from='" + GetJidServer() + "'";
			FileTransfer transfer = new FileTransfer(0);
			// Two ids per transfer: h holds the id of the latest iq sent for it, and w is the
			// session id; FindTransfer searches by one or the other.
			transfer.h = NextIqId();
			transfer.w = NextIqId();
			try
			{
				transfer.j(localFile, sendStream, sendStreamName);
			}
			catch (System.IO.IOException ex)
			{
				transfer.i(ary);
				throw new XmppException(611, "Cannot send file: " + ex.Message);
			}
			bool[] accept = new bool[]
			{
				true
			};
			string[] fileName = new string[]
			{
				transfer.U
			};
			// Arrays of length one let the callback return values: accept[0] may refuse, and
			// fileName[0] may replace the name shown to the receiver.
			NotifyFileTransfer(transfer.F, transfer.w, to, fileName, transfer.y, transfer.s, accept);
			transfer.U = fileName[0];
			// A refusal or an empty name ends the transfer without sending anything; an empty name
			// also raises code 611 after clean-up.
			if (!accept[0] || transfer.U == null || transfer.U.Length <= 0)
			{
				FinishTransfer(transfer, null, false, false);
				if (transfer.U == null || transfer.U.Length <= 0)
				{
					throw new XmppException(611, "Cannot send file: filename cannot be empty.");
				}
				return;
			}
			string file = "<file xmlns='http://jabber.org/protocol/si/profile/file-transfer'";
			file = file + " name='" + EscapeXml(transfer.U) + "'";
			if (transfer.y != null && transfer.y.Length > 0)
			{
				file = file + " date='" + transfer.y + "'";
			}
			file = file + " size='" + transfer.s + "'/>";
			string request = string.Concat(new string[]
			{
				"<iq type='set' id='",
				transfer.h,
				"'",
				toAttribute,
				fromAttribute,
				"><si xmlns='http://jabber.org/protocol/si' id='",
				transfer.w,
				"' profile='http://jabber.org/protocol/si/profile/file-transfer'>",
				file,
				"<feature xmlns='http://jabber.org/protocol/feature-neg'><x xmlns='jabber:x:data' type='form'><field var='stream-method' type='list-single'><option><value>http://jabber.org/protocol/ibb</value></option></field></x></feature></si></iq>"
			});
			// If the offer cannot be sent, the transfer is finished as failed before the exception
			// propagates.
			try
			{
				Send(request);
				lock (((ISyncRoot)this).d)
				{
					transfers.Add(transfer);
				}
			}
			catch (XmppException)
			{
				FinishTransfer(transfer, null, false, false);
				throw;
			}
		}
		public override void SetReceiveStream(ReadableStream stream)
		{
			receiveStream = stream;
		}
		public override void CancelTransfers()
		{
			CloseTransfers();
			base.CancelTransfers();
		}
		/// <summary>
		/// Transfers are closed first and the list is cleared afterwards, so no entry is removed
		/// while the loop is still indexing it.
		/// </summary>
		private void CloseTransfers()
		{
			for (int i = 0; i < transfers.P(); i++)
			{
				((FileTransfer)transfers.A(i)).i(ary);
			}
			transfers.Clear();
		}
		/// <summary>
		/// Registers what HandleIncomingXml should treat as the reply before anything is sent, so a
		/// fast reply cannot arrive unmatched.
		/// </summary>
		private void ExpectResponse(string[] names, string[] namespaces)
		{
			expectedNames = names;
			expectedNamespaces = namespaces;
			waitingForResponse = true;
			z();
		}
		/// <summary>
		/// Only an iq whose type is "error" reaches ThrowStanzaError, which always throws.
		/// </summary>
		private void CheckIqError()
		{
			xmlReader.Is("/");
			if (IsElement("iq"))
			{
				string type = xmlReader.Il("type");
				if (!StringHelper.EX(type, "result") && StringHelper.EX(type, "error"))
				{
					ThrowStanzaError();
				}
			}
		}
		/// <summary>
		/// Increments the counter, derives an id from it and records it as lastId; every iq sent
		/// with SendIq must use the id returned last, since that is the id HandleIncomingXml waits
		/// for.
		/// </summary>
		private string NextIqId()
		{
			byte[] counter = StringHelper.yw(iqCounter = iqCounter + 1);
			return lastId = StringHelper.yE(StringHelper.q(8, counter));
		}
		private string NextMessageId()
		{
			byte[] counter = StringHelper.yw(messageCounter = messageCounter + 1);
			return lastId = StringHelper.yE(StringHelper.q(8, counter));
		}
		/// <summary>
		/// Convenience overload for one expected element name and namespace.
		/// </summary>
		private void SendAndWait(string data, string name, string ns, bool allowDisconnect)
		{
			string[] names = new string[]
			{
				name
			};
			string[] namespaces = new string[]
			{
				ns
			};
			SendAndWait(data, names, namespaces, allowDisconnect);
		}
		/// <summary>
		/// Sends data and blocks under the sync lock while a reply is awaited and ad() holds. If
		/// ad() has become false, a stream or iq error in the last element is raised first;
		/// otherwise code 601 is thrown, unless allowDisconnect is set, in which case state is
		/// reset instead.
		/// </summary>
		private void SendAndWait(string data, string[] names, string[] namespaces, bool allowDisconnect)
		{
			lock (((ISyncRoot)this).d)
			{
				ExpectResponse(names, namespaces);
				Send(data);
				while (waitingForResponse && ad())
				{
					Fj();
				}
			}
			// Callers waiting for a stream error are excluded from this check, because for them
			// ad() turning false is the normal outcome.
			if (!(ad() || names == StreamErrorNames || namespaces == StreamErrorNamespaces))
			{
				xmlReader.Is("/");
				if (IsElement("stream:error"))
				{
					HandleStreamError(true);
				}
				else
				{
					CheckIqError();
				}
				if (!allowDisconnect)
				{
					throw new XmppException(601, "Server disconnected.");
				}
				ResetState();
			}
			a = 0L;
		}
		private void SendIq(string data)
		{
			SendAndWait(data, NoElements, NoElements, false);
		}
		/// <summary>
		/// Writes every outgoing string through outgoingStream first, then resets that writer in a
		/// finally block so a failed write does not leave it in a half-written state. Bytes go out
		/// only when ad() holds: each string is logged, E is cleared, and the string is UTF-8
		/// encoded and compressed when a compressor exists.
		/// </summary>
		private void Send(string data)
		{
			((ISyncRoot)this).q();
			lock (((ISyncRoot)this).d)
			{
				try
				{
					outgoingStream.Dm(data);
				}
				finally
				{
					outgoingStream.Dn();
				}
				if (ad())
				{
					OnStatus(0, data);
					E = "";
					if (compressor == null)
					{
						FD(Utf8Codec.K(data));
					}
					else
					{
						FD(compressor.f(Utf8Codec.K(data)));
					}
				}
			}
		}
		/// <summary>
		/// ShowValues[presenceShow] must be in range; the status text is inserted as given, without
		/// escaping.
		/// </summary>
		private void SendPresence()
		{
			string[] parts = new string[]
			{
				"<presence><show>",
				ShowValues[presenceShow],
				"</show><status>",
				presenceStatus,
				"</status></presence>"
			};
			Send(string.Concat(parts));
		}
		/// <summary>
		/// Builds an error message from the stream error: the name of its first child, followed by
		/// ": " and the text element when present. For example, a "conflict" child with text
		/// "Replaced" gives "conflict: Replaced".
		/// </summary>
		private void HandleStreamError(bool closeConnection)
		{
			string message = "XMPP protocol error.";
			xmlReader.Is("/");
			if (xmlReader.ST().P() > 0)
			{
				xmlReader.Is("[1]");
				message = xmlReader.SO();
				xmlReader.Is("..");
			}
			if (xmlReader.IK("str:text"))
			{
				xmlReader.Is("str:text");
				message = ((message.Length > 0) ? (message + ": ") : "") + xmlReader.Sj();
				xmlReader.Is("..");
			}
			W(new XmppException(600, message));
			Z(aqc);
			// Only the blocking caller path asks for the extra ISyncRoot.q call; the unsolicited
			// path from HandleIncomingXml passes false.
			if (closeConnection)
			{
				((ISyncRoot)this).q();
			}
		}
		private void ThrowStanzaError()
		{
			HandleStanzaError(true);
		}
		/// <summary>
		/// Builds a readable message from the error child of the current stanza and either throws
		/// it or passes it to Z. For example, code "404" with text "Not found" gives "XMPP protocol
		/// error (404): Not found", and code alone gives "XMPP protocol error (404).".
		/// </summary>
		private void HandleStanzaError(bool throwError)
		{
			string text = "XMPP protocol error";
			XmppException error = null;
			try
			{
				xmlReader.Is("error");
				string code = xmlReader.Il("code");
				string type = xmlReader.Il("type");
				// A numeric code attribute wins; only a "cancel" error with exactly one child uses
				// that child's condition name instead.
				if (code.Length > 0)
				{
					text = text + " (" + code + ")";
				}
				else if (type.Equals("cancel") && xmlReader.SG() == 1)
				{
					ErrorElement condition = (ErrorElement)xmlReader.ST().A(0);
					text = text + " (" + condition.s() + ")";
				}
				// With a text element the cursor moves into it, so the description comes from that
				// text; otherwise it is the error element's own text.
				if (xmlReader.IK("text"))
				{
					xmlReader.Is("text");
				}
				string description = xmlReader.Sj();
				if (description.Length > 0)
				{
					text = text + ": " + description;
				}
				else
				{
					text += ".";
				}
				// If reading the error fails, a 603 error that wraps the failure replaces it.
				error = new XmppException(600, text);
			}
			catch (XmppException ex)
			{
				text = "XML data is invalid: " + XmppException.P(ex);
				error = new XmppException(ex, 603, text);
			}
			if (throwError)
			{
				throw error;
			}
			Z(error);
		}
		/// <summary>
		/// Collects the server features: SASL mechanisms as "SASL/" names, legacy iq auth as both
		/// AuthIQ variants, bind, session, STARTTLS and compression methods. Features are read only
		/// for version 1.0 streams, but featuresReceived is always set, which releases OpenStream's
		/// wait.
		/// </summary>
		private void HandleFeatures()
		{
			if (streamVersion >= 1)
			{
				for (int i = 1; i <= xmlReader.ST().P(); i++)
				{
					xmlReader.Is("[" + i + "]");
					if (IsElement("mechanisms", "urn:ietf:params:xml:ns:xmpp-sasl"))
					{
						int j = 1;
						// Collection stops early once stopMechanisms is set.
						while (j <= xmlReader.ST().P() && !stopMechanisms)
						{
							xmlReader.Is("mechanism[" + j + "]");
							serverAuthMethods.Add("SASL/" + xmlReader.Sj());
							xmlReader.Is("..");
							j++;
						}
					}
					else if (IsElement("auth", "jabber:iq:auth"))
					{
						serverAuthMethods.Add("AuthIQ/Plaintext");
						serverAuthMethods.Add("AuthIQ/Digest");
					}
					else if (IsElement("bind", "urn:ietf:params:xml:ns:xmpp-bind"))
					{
						bindSupported = true;
					}
					else if (IsElement("session", "urn:ietf:params:xml:ns:xmpp-session"))
					{
						sessionSupported = true;
					}
					else if (IsElement("starttls", "urn:ietf:params:xml:ns:xmpp-tls"))
					{
						// A required STARTTLS fails at once with code 605 when WN() is false or
						// WI() returns 3, instead of continuing on an unprotected stream.
						if (xmlReader.IK("required"))
						{
							if (!WN())
							{
								throw new XmppException(605, "TLS required but component is operating in plaintext mode.");
							}
							if (WI() == 3)
							{
								throw new XmppException(605, "TLS required but SSL has been disabled.");
							}
						}
						if (WN())
						{
							tlsSupported = true;
						}
					}
					else if (IsElement("compression", "http://jabber.org/features/compress"))
					{
						for (int k = 1; k <= xmlReader.ST().P(); k++)
						{
							xmlReader.Is("method[" + k + "]");
							compressionMethods.Add(xmlReader.Sj());
							xmlReader.Is("..");
						}
					}
					xmlReader.Is("..");
				}
			}
			featuresReceived = true;
		}
		private bool IsElement(string name)
		{
			return IsElement(name, "");
		}
		/// <summary>
		/// An empty namespace skips the namespace test, so IsElement(name) matches the local name
		/// in any namespace.
		/// </summary>
		private bool IsElement(string name, string ns)
		{
			if (!(ns.Length <= 0 || xmlReader.Sp().Equals(ns)))
			{
				return false;
			}
			return xmlReader.SO().Equals(name);
		}
		private bool HasNamespace(string ns)
		{
			return xmlReader.Sp().Equals(ns);
		}
		/// <summary>
		/// Waits for "proceed" before calling Wp, then resets and reopens the stream, because
		/// negotiation restarts over TLS.
		/// </summary>
		private void StartTls()
		{
			SendAndWait("<starttls xmlns='urn:ietf:params:xml:ns:xmpp-tls'/>", "proceed", "urn:ietf:params:xml:ns:xmpp-tls", false);
			OnStatus(2, "Starting TLS negotiation.");
			Wp();
			OnStatus(2, "TLS negotiation succeeded. Reopening XML streams.");
			ResetState();
			OpenStream();
		}
		internal override void SetTlsState()
		{
			auk = 3;
		}
		/// <summary>
		/// Handles one incoming presence: errors are reported through HandleStanzaError without
		/// throwing, subscription requests are answered, and anything else becomes a presence
		/// notification with show index and status text.
		/// </summary>
		private void HandlePresence()
		{
			string from = xmlReader.Il("from");
			string type = xmlReader.Il("type");
			if (StringHelper.EX(type, "error"))
			{
				HandleStanzaError(false);
			}
			else if (StringHelper.EX(type, "subscribe") && sendSubscriptionResponse)
			{
				// accept[0] starts false, so with no callback attached, or a callback that leaves
				// it unchanged, the request is rejected.
				bool[] accept = new bool[1];
				NotifyPresenceQuery(from, accept);
				if (accept[0])
				{
					ApproveSubscription(from);
				}
				else
				{
					RejectSubscription(from);
				}
			}
			else
			{
				// Without a type attribute the default is 1 ("chat"); any other type, such as
				// "unavailable", starts from 0 ("offline").
				int show = (type.Length <= 0) ? 1 : 0;
				string status = "";
				int count = xmlReader.ST().P();
				for (int i = 1; i <= count; i++)
				{
					xmlReader.Is("[" + i + "]");
					string name = xmlReader.SO();
					if (StringHelper.EX(name, "show"))
					{
						string value = xmlReader.Sj();
						// A show value sets the index, and fills the status only if no status
						// element was seen earlier, so an explicit status always wins.
						for (int j = 0; j < ShowValues.Length; j++)
						{
							if (StringHelper.EX(value, ShowValues[j]))
							{
								show = j;
								if (status.Length == 0)
								{
									status = StatusDescriptions[j];
								}
							}
						}
					}
					else if (StringHelper.EX(name, "status"))
					{
						status = xmlReader.Sj();
					}
					xmlReader.Is("..");
				}
				// With no status text, the description for the final show index is used, for
				// example "Away." for "away".
				if (status.Length == 0)
				{
					status = StatusDescriptions[show];
				}
				NotifySubscription(from, show, status);
			}
		}
		/// <summary>
		/// Handles one incoming message: unknown types count as "normal". Error messages are always
		/// reported through OnErrorMessage, and are processed further only when their code is
		/// listed in the FireAsMessage setting.
		/// </summary>
		private void HandleMessage()
		{
			string from = xmlReader.Il("from");
			string to = xmlReader.Il("to");
			string id = xmlReader.Il("id");
			string type = xmlReader.Il("type");
			int typeIndex = 0;
			for (int i = 0; i < MessageTypes.Length; i++)
			{
				if (StringHelper.EX(type, MessageTypes[i]))
				{
					typeIndex = i;
					break;
				}
			}
			string errorCode = "";
			// Index 4 is "error" in MessageTypes.
			if (typeIndex == 4)
			{
				xmlReader.Is("error");
				int code = 700;
				try
				{
					// A missing or non-numeric code leaves the default 700; the empty attribute
					// value fails to parse and is caught.
					code = int.Parse(xmlReader.Il("code"));
				}
				catch (System.FormatException)
				{
				}
				string description = xmlReader.SW();
				OnErrorMessage(code, description);
				errorCode = "," + code + ",";
			}
			// Example: with FireAsMessage "404", an error with code 404 builds ",404,", which is
			// found in ",404,", so it is processed like a normal message.
			if (typeIndex != 4 || (errorCode.Length > 0 && fireAsMessageCodes.IndexOf(errorCode, System.StringComparison.Ordinal) >= 0))
			{
				string subject = "";
				string thread = "";
				string body = "";
				string html = "";
				TextBuffer other = new TextBuffer();
				int count = xmlReader.ST().P();
				for (int i = 1; i <= count; i++)
				{
					xmlReader.Is("/message/[" + i + "]");
					string name = xmlReader.SO();
					if (StringHelper.EX(name, "body"))
					{
						body = xmlReader.Sj();
					}
					else if (StringHelper.EX(name, "thread"))
					{
						thread = xmlReader.Sj();
					}
					else if (StringHelper.EX(name, "html"))
					{
						html = xmlReader.Sr();
					}
					else if (StringHelper.EX(name, "subject"))
					{
						subject = xmlReader.Sj();
					}
					else if (deliveryReceipts && IsElement("received", "urn:xmpp:receipts"))
					{
						deliveryReceiptId = xmlReader.Il("id");
					}
					else if (deliveryReceipts && IsElement("request", "urn:xmpp:receipts"))
					{
						// Answers a receipt request with a "received" element naming the original
						// id, swapping the to and from addresses.
						Send(string.Concat(new string[]
						{
							"<message from='",
							EscapeXml(to),
							"' to='",
							EscapeXml(from),
							"' id='XMPPMessage",
							NextMessageId(),
							"'><received xmlns='urn:xmpp:receipts' id='",
							EscapeXml(id),
							"'/></message>"
						}));
					}
					else if (IsElement("delay", "urn:xmpp:delay"))
					{
						receivedStamp = xmlReader.Il("stamp");
					}
					else
					{
						other.Qk(xmlReader.Sr());
					}
				}
				// receivedBody, deliveryReceiptId and receivedStamp are set only for the length of
				// the callback, so the matching settings can be read inside it and return empty
				// afterwards.
				lock (((ISyncRoot)this).d)
				{
					receivedBody = E;
					NotifyPresence(id, from, typeIndex, subject, thread, body, html, other.K());
					receivedBody = "";
					deliveryReceiptId = "";
					receivedStamp = "";
				}
			}
		}
		/// <summary>
		/// Handles one incoming iq: the raw XML is offered to the callback first and nothing more
		/// is done if it sets handled[0]. Otherwise the first child selects roster, registration,
		/// bind, disco, ping, stream initiation or IBB handling, and an unanswered "set" is
		/// acknowledged with an empty result.
		/// </summary>
		private void HandleIq()
		{
			string id = xmlReader.Il("id");
			string type = xmlReader.Il("type");
			string from = xmlReader.Il("from");
			bool[] handled = new bool[1];
			NotifyFileRequest(E, id, from, type, handled);
			if (handled[0])
			{
				return;
			}
			if (StringHelper.EX(type, "error"))
			{
				// An error reply ends the transfer whose last iq id matches, in either direction
				// and without sending a close, then throws the stanza error.
				FinishTransfer(FindTransfer(id, false, -1), from, false, false, false);
				ThrowStanzaError();
			}
			// Set by branches that already sent their own reply, so the generic result for "set"
			// is not sent a second time.
			bool replied = false;
			try
			{
				if (xmlReader.ST().P() > 0)
				{
					xmlReader.Is("[1]");
					if (IsElement("query", "jabber:iq:roster"))
					{
						HandleRoster(type);
					}
					else if (IsElement("query", "jabber:iq:register"))
					{
						ParseRegistration();
					}
					else if (IsElement("bind", "urn:ietf:params:xml:ns:xmpp-bind"))
					{
						xmlReader.Is("jid");
						ReplaceJid(xmlReader.Sj(), "", "");
					}
					else if (IsElement("query", "http://jabber.org/protocol/disco#info"))
					{
						HandleDiscoInfo(id, type, from);
					}
					else if (IsElement("ping", "urn:xmpp:ping"))
					{
						replied = true;
						Send("<iq from='" + GetJidServer() + "' to='" + EscapeXml((from.Length > 0) ? from : GetServerName()) + "' id='" + EscapeXml(id) + "' type='result'/>");
					}
					else if (IsElement("si", "http://jabber.org/protocol/si"))
					{
						replied = true;
						HandleStreamInitiation(id, type, from);
					}
					else if (HasNamespace("http://jabber.org/protocol/ibb"))
					{
						replied = true;
						HandleIbb(id, from);
					}
				}
			}
			catch (System.Exception)
			{
				// Any failure inside a handler answers a "set" that carries an id with a bare
				// error iq and stops.
				if (StringHelper.EX(type, "set") && id.Length > 0)
				{
					Send("<iq from='" + GetJidServer() + "' to='" + GetServerName() + "' id='" + EscapeXml(id) + "' type='error'/>");
				}
				return;
			}
			// An iq result that no branch answered may acknowledge an outgoing transfer's last
			// data block; finding one sends the next block, so every acknowledgement drives the
			// next chunk.
			if (StringHelper.EX(type, "result"))
			{
				if (!replied)
				{
					FileTransfer transfer = FindTransfer(id, false, 0);
					if (transfer != null)
					{
						SendNextBlock(transfer, from);
					}
				}
			}
			else if (!replied && StringHelper.EX(type, "set") && id.Length > 0)
			{
				// Acknowledges other "set" requests so the sender does not wait for a reply.
				Send("<iq from='" + GetJidServer() + "' to='" + GetServerName() + "' id='" + EscapeXml(id) + "' type='result'/>");
			}
		}
		/// <summary>
		/// Reads up to blockSize bytes into a fresh buffer. A non-empty read reports progress, may
		/// be cancelled, then goes out as an IBB data element with the next sequence number and a
		/// new iq id. An empty read finishes the transfer as successful and sends the close.
		/// </summary>
		private void SendNextBlock(FileTransfer transfer, string to)
		{
			byte[] buffer = new byte[blockSize];
			try
			{
				int count = transfer.j(buffer);
				if (count > 0)
				{
					bool[] cancel = new bool[1];
					NotifyFileChunk(transfer.F, transfer.w, transfer.U, transfer.L, transfer.R(), ISyncRoot.apx, cancel);
					if (cancel[0])
					{
						FinishTransfer(transfer, to, false, true);
						return;
					}
					// The new iq id becomes the one HandleIq looks for when the acknowledgement
					// arrives.
					transfer.h = NextIqId();
					string data = string.Concat(new object[]
					{
						"<iq from='",
						GetJidServer(),
						"' to='",
						EscapeXml((to.Length > 0) ? to : GetServerName()),
						"' id='",
						transfer.h,
						"' type='set'><data xmlns='http://jabber.org/protocol/ibb' sid='",
						transfer.w,
						"' seq='",
						transfer.x,
						"'>",
						StringHelper.yE(StringHelper.B(buffer, 0, count, false)),
						"</data></iq>"
					});
					// The sequence number is advanced before sending, so each block carries the
					// value it had before the increment, starting from the transfer's initial
					// value.
					transfer.x++;
					Send(data);
				}
				else
				{
					// Passing throwOnError true means a failure to finish the source propagates as
					// an XmppException.
					FinishTransfer(transfer, to, true, true);
				}
			}
			catch (System.IO.IOException ex)
			{
				FinishTransfer(transfer, to, false, true);
				OnErrorMessage(611, "Read file error: " + XmppException.P(ex));
			}
		}
		/// <summary>
		/// Handles IBB open, data and close for an incoming transfer, looked up by session id and
		/// direction 1. An unknown session gets "item-not-found"; each handled case ends with a
		/// result iq unless it returned early with an error.
		/// </summary>
		private void HandleIbb(string id, string from)
		{
			if (from == null || from.Length <= 0)
			{
				from = GetServerName();
			}
			// Only transfers created by HandleStreamInitiation carry direction 1, so data for an
			// outgoing session is treated as unknown.
			FileTransfer transfer = FindTransfer(xmlReader.Il("sid"), true, 1);
			if (transfer == null)
			{
				OnErrorMessage(612, "XMPP file transfer protocol error: Unknown file transfer session.");
				SendIqError(id, from, "item-not-found");
				return;
			}
			// Open prepares the destination from RemoteFile or the receive stream; if that fails,
			// "not-acceptable" is returned and the transfer ends.
			if (IsElement("open"))
			{
				try
				{
					transfer.R(remoteFile, receiveStream, overwrite);
				}
				catch (XmppException ex)
				{
					SendIqError(id, from, "not-acceptable");
					FinishTransfer(transfer, from, false, false);
					OnErrorMessage(ex.f(), ex.o());
					return;
				}
			}
			else if (IsElement("data"))
			{
				byte[] data = StringHelper.h(xmlReader.Sj());
				bool[] cancel = new bool[1];
				// Progress is reported with the byte total including this block, and the callback
				// receives the decoded bytes only when transfer.q is null.
				NotifyFileChunk(transfer.F, transfer.w, transfer.U, transfer.L + data.Length, transfer.X(transfer.L + data.Length), (transfer.q == null) ? data : ISyncRoot.apx, cancel);
				if (cancel[0])
				{
					SendIqError(id, from, "not-acceptable");
					FinishTransfer(transfer, from, false, false);
					return;
				}
				try
				{
					transfer.R(data);
				}
				catch (System.IO.IOException ex)
				{
					SendIqError(id, from, "not-acceptable");
					FinishTransfer(transfer, from, false, false);
					OnErrorMessage(611, "Write file error: " + XmppException.P(ex));
					return;
				}
			}
			else if (IsElement("close"))
			{
				// Close ends the transfer as successful; FinishTransfer sends no close of its own
				// here, because the incoming side never sets transfer.t.
				FinishTransfer(transfer, from, true, true);
			}
			Send("<iq from='" + GetJidServer() + "' to='" + EscapeXml(from) + "' id='" + EscapeXml(id) + "' type='result'/>");
		}
		private void FinishTransfer(FileTransfer transfer, string to, bool success, bool throwOnError)
		{
			FinishTransfer(transfer, to, success, throwOnError, true);
		}
		/// <summary>
		/// Ends one transfer. If transfer.t is set, it is cleared and an IBB close may be sent,
		/// with send errors ignored. The transfer's own finishing step follows, where an I/O
		/// failure marks it unsuccessful and is rethrown only when throwOnError is set. Completion
		/// is always reported, and the transfer is always removed from the list.
		/// </summary>
		private void FinishTransfer(FileTransfer transfer, string to, bool success, bool throwOnError, bool sendClose)
		{
			if (transfer == null)
			{
				return;
			}
			try
			{
				// Clearing t first means a second call for the same transfer never sends a second
				// close.
				if (transfer.t)
				{
					transfer.t = false;
					transfer.h = NextIqId();
					if (sendClose)
					{
						string close = string.Concat(new string[]
						{
							"<iq from='",
							GetJidServer(),
							"' to='",
							EscapeXml((to.Length > 0) ? to : GetServerName()),
							"' id='",
							transfer.h,
							"' type='set'><close xmlns='http://jabber.org/protocol/ibb' sid='",
							EscapeXml(transfer.w),
							"'/></iq>"
						});
						Send(close);
					}
				}
			}
			catch (XmppException)
			{
			}
			try
			{
				try
				{
					transfer.Y(ary);
				}
				catch (System.IO.IOException ex)
				{
					success = false;
					if (throwOnError)
					{
						throw new XmppException(ex);
					}
				}
			}
			finally
			{
				// Success is reported only when the byte count reached the declared size; for
				// example, 600 of 1000 bytes reports failure even when success was passed as true.
				NotifyFileComplete(transfer.F, transfer.w, transfer.U, success && transfer.L >= transfer.s);
				lock (((ISyncRoot)this).d)
				{
					if (transfers.Contains(transfer))
					{
						transfers.l(transfer);
					}
				}
			}
		}
		/// <summary>
		/// Matches by iq id (h) or by session id (w). A direction of -1 accepts either direction;
		/// otherwise transfer.F must equal it. The first match in list order wins, and null means
		/// none.
		/// </summary>
		private FileTransfer FindTransfer(string id, bool bySession, int direction)
		{
			for (int i = 0; i < transfers.P(); i++)
			{
				FileTransfer transfer = (FileTransfer)transfers.A(i);
				bool directionMatches = direction == -1 || transfer.F == direction;
				if (!bySession && transfer.h.Equals(id) && directionMatches)
				{
					return transfer;
				}
				if (bySession && transfer.w.Equals(id) && directionMatches)
				{
					return transfer;
				}
			}
			return null;
		}
		/// <summary>
		/// For "set", parses an offered file, checks that IBB is among the stream methods, lets the
		/// callback accept or rename it, then replies choosing IBB and lists the transfer. For
		/// "result", finds the offer sent by SendFile and, if IBB was accepted, sends the IBB open.
		/// </summary>
		private void HandleStreamInitiation(string id, string type, string from)
		{
			if (from == null || from.Length <= 0)
			{
				from = GetServerName();
			}
			string response;
			if (StringHelper.EX(type, "set"))
			{
				FileTransfer transfer = new FileTransfer(1);
				transfer.w = xmlReader.Il("id");
				if (!xmlReader.Iw("/iq/si/file"))
				{
					SendIqError(id, from, "");
					return;
				}
				transfer.U = xmlReader.Il("name");
				transfer.y = xmlReader.Il("date");
				transfer.h = id;
				transfer.s = StringHelper.yg(xmlReader.Il("size"));
				if (!xmlReader.Iw("/iq/si/feature/x/field"))
				{
					OnErrorMessage(611, "XMPP file transfer protocol error: Miss field element.");
					SendIqError(id, from, "");
					return;
				}
				// The check searches the raw XML of the field for the IBB namespace, so any
				// mention of it inside the field passes.
				if (xmlReader.Sr().IndexOf("http://jabber.org/protocol/ibb", System.StringComparison.Ordinal) < 0)
				{
					OnErrorMessage(611, "XMPP file transfer protocol error: Cannot found IBB protocol.");
					SendIqError(id, from, "service-unavailable");
					return;
				}
				string[] fileName = new string[]
				{
					transfer.U
				};
				bool[] accept = new bool[]
				{
					true
				};
				// As in SendFile, the callback can refuse through accept[0] or replace the name
				// through fileName[0].
				NotifyFileTransfer(transfer.F, transfer.w, from, fileName, transfer.y, transfer.s, accept);
				transfer.U = fileName[0];
				// A refusal or empty name sends "not-acceptable"; an empty name then also throws
				// code 611.
				if (!accept[0] || transfer.U == null || transfer.U.Length <= 0)
				{
					SendIqError(id, from, "not-acceptable");
					FinishTransfer(transfer, from, false, false);
					if (transfer.U == null || transfer.U.Length <= 0)
					{
						throw new XmppException(611, "Cannot send file: filename cannot be empty.");
					}
					return;
				}
				response = string.Concat(new string[]
				{
					"<iq type='result' id='",
					EscapeXml(id),
					"' to='",
					EscapeXml(from),
					"' from='",
					GetJidServer(),
					"'><si xmlns='http://jabber.org/protocol/si'><feature xmlns='http://jabber.org/protocol/feature-neg'><x xmlns='jabber:x:data' type='submit'><field var='stream-method'><value>http://jabber.org/protocol/ibb</value></field></x></feature></si></iq>"
				});
				Send(response);
				lock (((ISyncRoot)this).d)
				{
					transfers.Add(transfer);
				}
			}
			else if (StringHelper.EX(type, "result"))
			{
				// Direction 0 matches only transfers created by SendFile, and the lookup uses the
				// iq id of the offer.
				FileTransfer transfer = FindTransfer(id, false, 0);
				if (transfer == null)
				{
					OnErrorMessage(612, "XMPP file transfer protocol error: Unknown file transfer session.");
					SendIqError(id, from, "item-not-found");
					return;
				}
				// A reply without an IBB choice ends the transfer with an error.
				if (!xmlReader.Iw("/iq/si/feature/x/field") || xmlReader.Sr().IndexOf("http://jabber.org/protocol/ibb", System.StringComparison.Ordinal) < 0)
				{
					SendIqError(id, from, "service-unavailable");
					OnErrorMessage(611, "Unsupported file transfer protocol.");
					FinishTransfer(transfer, from, false, true);
					return;
				}
				transfer.h = NextIqId();
				response = string.Concat(new object[]
				{
					"<iq type='set' id='",
					transfer.h,
					"' to='",
					EscapeXml(from),
					"' from='",
					GetJidServer(),
					"'><open xmlns='http://jabber.org/protocol/ibb' sid='",
					transfer.w,
					"' block-size='",
					blockSize,
					"'/></iq>"
				});
				Send(response);
				// Marks the transfer as open so that FinishTransfer later sends the IBB close.
				transfer.t = true;
			}
		}
		/// <summary>
		/// Addresses and id are escaped; an empty or null condition sends a bare error iq without
		/// an error child.
		/// </summary>
		private void SendIqError(string id, string to, string condition)
		{
			string response = string.Concat(new string[]
			{
				"<iq from='",
				GetJidServer(),
				"' to='",
				EscapeXml(to),
				"' id='",
				EscapeXml(id),
				"' type='error'>"
			});
			if (condition != null && condition.Length > 0)
			{
				response += "<error type='cancel'><";
				response += condition;
				response += " xmlns='urn:ietf:params:xml:ns:xmpp-stanzas'/></error>";
			}
			response += "</iq>";
			Send(response);
		}
		/// <summary>
		/// Answers only "get" queries; the receipts feature is listed only while delivery receipts
		/// are enabled.
		/// </summary>
		private void HandleDiscoInfo(string id, string type, string from)
		{
			if (StringHelper.EX(type, "get"))
			{
				string response = string.Concat(new string[]
				{
					"<iq type='result' id='",
					EscapeXml(id),
					"' to='",
					EscapeXml((from.Length > 0) ? from : GetServerName()),
					"' from='",
					GetJidServer(),
					"'><query xmlns='http://jabber.org/protocol/disco#info'><feature var='http://jabber.org/protocol/disco#info'/><feature var='http://jabber.org/protocol/si/profile/file-transfer'/><feature var='http://jabber.org/protocol/ibb'/><feature var='urn:xmpp:jingle:1'/>"
				});
				if (deliveryReceipts)
				{
					response += "<feature var='urn:xmpp:receipts'/>";
				}
				response += "</query></iq>";
				Send(response);
			}
		}
		/// <summary>
		/// A "result" replaces the whole buddy list; a "set" updates entries one by one through
		/// UpdateBuddy. Either way the roster notification fires once at the end.
		/// </summary>
		private void HandleRoster(string type)
		{
			int count = xmlReader.ST().P();
			if (StringHelper.EX(type, "result"))
			{
				buddies.Clear();
			}
			for (int i = 0; i < count; i++)
			{
				Buddy buddy = ParseRosterItem(i);
				if (StringHelper.EX(type, "result"))
				{
					buddies.Add(buddy);
				}
				else if (StringHelper.EX(type, "set"))
				{
					UpdateBuddy(buddy);
				}
			}
			NotifyRosterUpdated();
		}
		/// <summary>
		/// Reads the item child at a 0-based index (the reader path is 1-based). Every child of the
		/// item must be a group; anything else throws code 603.
		/// </summary>
		private Buddy ParseRosterItem(int index)
		{
			Buddy buddy = new Buddy(this);
			xmlReader.Is("[" + (index + 1) + "]");
			string message;
			if (!IsElement("item"))
			{
				message = "XML data is invalid: expected \"item\" tag but found \"" + xmlReader.SO() + "\".";
				throw new XmppException(603, message);
			}
			buddy.b = CreateJid(xmlReader.Il("jid"));
			buddy.cbn = xmlReader.Il("name");
			buddy.cbo = xmlReader.Il("ask");
			buddy.D = xmlReader.Il("nickname");
			string subscription = xmlReader.Il("subscription");
			// The subscription string maps to its index in SubscriptionTypes; an unknown value
			// leaves the Buddy's default.
			for (int i = 0; i < SubscriptionTypes.Length; i++)
			{
				if (StringHelper.EX(subscription, SubscriptionTypes[i]))
				{
					buddy.L = i;
				}
			}
			int count = xmlReader.ST().P();
			for (int j = 1; j <= count; j++)
			{
				xmlReader.Is("[" + j + "]");
				if (!IsElement("group"))
				{
					message = "XML data is invalid: expected \"group\" tag but found \"" + xmlReader.SO() + "\".";
					throw new XmppException(603, message);
				}
				// Group names are joined with commas in document order; for example, groups
				// "Friends" and "Work" give "Friends,Work".
				buddy.Q = buddy.Q + ((j > 1) ? "," : "") + xmlReader.Sj();
				xmlReader.Is("..");
			}
			xmlReader.Is("..");
			return buddy;
		}
		/// <summary>
		/// Finds the existing entry with Equals by linear search. Any subscription other than index
		/// 4 ("remove") adds or replaces the entry and notifies. For "remove", an unknown buddy is
		/// ignored; a known one is written and notified before the list call that takes its index.
		/// </summary>
		private void UpdateBuddy(Buddy buddy)
		{
			int index = 0;
			while (index < GetBuddyCount() && !GetBuddy(index).Equals(buddy))
			{
				index++;
			}
			// For a new buddy the search ends at the count, so a placeholder is appended first and
			// SetBuddy then fills that new last slot.
			if (buddy.L != 4)
			{
				if (index == GetBuddyCount())
				{
					buddies.Add(new Buddy(this));
				}
				SetBuddy(index, buddy);
				NotifyBuddyChanged(index);
				return;
			}
			if (index == buddies.P())
			{
				return;
			}
			SetBuddy(index, buddy);
			NotifyBuddyChanged(index);
			buddies.P(index);
		}
		/// <summary>
		/// Combines the current stream id with the password, so the result differs for every stream
		/// and must be computed after the stream header has arrived.
		/// </summary>
		private string ComputeDigest()
		{
			byte[] data = StringHelper.yS(streamId + password);
			data = StringHelper.q(7, data);
			data = StringHelper.q(8, data);
			return StringHelper.yE(data);
		}
		/// <summary>
		/// Decompresses first when compression is active, then decodes UTF-8 and feeds
		/// incomingStream, whose parser calls back the Handle* methods. Parse errors go to W
		/// instead of propagating to the caller.
		/// </summary>
		public override void ReceiveData(byte[] data, bool last)
		{
			try
			{
				if (compressor != null)
				{
					data = compressor.X(data, 0, data.Length);
				}
				incomingStream.Dm(Utf8Codec.M(data));
			}
			catch (XmppException ex)
			{
				W(ex);
			}
		}
		/// <summary>
		/// Records the stream id and version. Any version other than "1.0" means no features
		/// element will follow, so both AuthIQ methods are assumed and featuresReceived is set here
		/// to release OpenStream.
		/// </summary>
		public void HandleStreamHeader(string data)
		{
			OnStatus(1, data);
			streamId = incomingStream.Il("id");
			string version = incomingStream.Il("version");
			if (version.Equals("1.0"))
			{
				streamVersion = 1;
			}
			else
			{
				serverAuthMethods.Add("AuthIQ/Plaintext");
				serverAuthMethods.Add("AuthIQ/Digest");
				featuresReceived = true;
			}
			streamHeaderReceived = true;
		}
		/// <summary>
		/// Answers the server's closing tag with our own through CloseStream, which sends it only
		/// if the stream is still open.
		/// </summary>
		public void HandleStreamEnd(string data)
		{
			OnStatus(1, data);
			CloseStream();
		}
		/// <summary>
		/// Entry point for each complete incoming element. The raw text is kept in E, the element
		/// is parsed into xmlReader, and the code decides whether it is the reply a SendAndWait
		/// caller expects. It then dispatches by element name, routes handler exceptions to W when
		/// expected and to Z otherwise, and clears the wait once the reply is matched.
		/// </summary>
		public void HandleIncomingXml(string data)
		{
			E = data;
			OnStatus(1, data);
			xmlReader.Y(data, true);
			string name = xmlReader.SO();
			string parentName = xmlReader.Sf();
			string ns = xmlReader.Sp();
			bool expected = false;
			if (waitingForResponse)
			{
				// With expected lists, a match needs the namespace and the name at the same index
				// to agree.
				if ((expectedNames != null && expectedNames.Length > 0) || (expectedNamespaces != null && expectedNamespaces.Length > 0))
				{
					for (int i = 0; i < expectedNamespaces.Length && !expected; i++)
					{
						if (StringHelper.EX(ns, expectedNamespaces[i]))
						{
							expected = StringHelper.EX(name, expectedNames[i]);
						}
					}
				}
				else
				{
					// With empty lists, an iq counts only if its id equals lastId and its type is
					// "result"; any non-iq element also ends the wait.
					xmlReader.Is("/");
					if (IsElement("iq"))
					{
						string id = xmlReader.Il("id");
						string type = xmlReader.Il("type");
						expected = StringHelper.EX(id, lastId) && StringHelper.EX(type, "result");
					}
					else
					{
						expected = true;
					}
				}
			}
			try
			{
				if (StringHelper.EX(name, "stream:features"))
				{
					HandleFeatures();
				}
				else if (StringHelper.EX(name, "presence"))
				{
					HandlePresence();
				}
				else if (StringHelper.EX(name, "message"))
				{
					HandleMessage();
				}
				else if (StringHelper.EX(name, "iq"))
				{
					HandleIq();
				}
				else if (StringHelper.EX(name, "stream:error") && !expected)
				{
					// A stream error that a caller is waiting for is left to SendAndWait; only an
					// unexpected one is handled here.
					HandleStreamError(false);
				}
				else if (StringHelper.EX(parentName, "stream:stream"))
				{
					string message = "XML data is invalid: encountered unknown root element tag \"" + xmlReader.SO() + "\".";
					W(new XmppException(603, message));
				}
			}
			catch (XmppException ex)
			{
				if (expected)
				{
					W(ex);
				}
				else
				{
					Z(ex);
				}
			}
			// The wait is cleared after the handler runs, so SendAndWait sees the handler's
			// effects on xmlReader and state once it wakes.
			if (waitingForResponse && expected)
			{
				expectedNames = (expectedNamespaces = null);
				waitingForResponse = false;
			}
			CollectionUtil.j(((ISyncRoot)this).d);
		}
		public void NotifyBuddyChanged(int index)
		{
			if (callbacks != null)
			{
				callbacks.rH(index);
			}
		}
		public override void OnErrorWithCode(string source, int code, string description, string extra)
		{
			if (callbacks != null)
			{
				callbacks.Or(source, code, description);
			}
		}
		/// <summary>
		/// Filters state-0 notifications with connectionState: from 0 or 2 it moves to 3 and
		/// forwards, from 1 it moves to 2 and swallows, and at 3 it swallows. So one state-0
		/// notification reaches the callback per login; with immediate TLS it is the second one.
		/// Other states always pass through.
		/// </summary>
		public override void OnStateChanged(int state, string description)
		{
			if (state == 0)
			{
				switch (connectionState)
				{
				case 0:
					connectionState = 3;
					break;
				case 1:
					connectionState = 2;
					return;
				case 2:
					connectionState = 3;
					break;
				case 3:
					return;
				}
			}
			if (callbacks != null)
			{
				callbacks.Ou(state, description);
			}
		}
		public override void OnDisconnected(int code, string description)
		{
			if (compressor != null)
			{
				compressor.q();
				compressor = null;
			}
			if (callbacks != null)
			{
				callbacks.Ow(code, description);
			}
		}
		public override void OnClosed()
		{
			if (callbacks != null)
			{
				callbacks.Dx();
			}
		}
		public override void OnErrorMessage(int code, string description)
		{
			if (callbacks != null)
			{
				callbacks.Ot(code, description);
			}
		}
		public void NotifyPresence(string id, string from, int type, string subject, string thread, string text, string html, string other)
		{
			if (callbacks != null)
			{
				JabberId sender = new JabberId(from);
				callbacks.O(id, sender.Y, sender.B, sender.W, type, subject, thread, text, html, other);
			}
		}
		public override void OnStatus(int direction, string text)
		{
			if (callbacks != null)
			{
				callbacks.Ok(direction, text);
			}
		}
		public void NotifyFileRequest(string xml, string id, string from, string type, bool[] handled)
		{
			if (callbacks != null)
			{
				callbacks.y(xml, id, from, type, handled);
			}
		}
		public void NotifyRosterUpdated()
		{
			if (callbacks != null)
			{
				callbacks.Dm();
			}
		}
		public void NotifySubscription(string from, int show, string status)
		{
			if (callbacks != null)
			{
				JabberId sender = new JabberId(from);
				callbacks.k(sender.Y, sender.B, sender.W, show, status);
			}
		}
		public void NotifyPresenceQuery(string from, bool[] accept)
		{
			if (callbacks != null)
			{
				JabberId sender = new JabberId(from);
				callbacks.OC(sender.Y, sender.B, accept);
			}
		}
		public void NotifyFileTransfer(int direction, string sessionId, string user, string[] fileName, string date, long size, bool[] accept)
		{
			if (callbacks != null)
			{
				JabberId peer = new JabberId(user);
				callbacks.F(direction, sessionId, peer.Y, peer.B, peer.W, fileName, date, size, accept);
			}
		}
		public void NotifyFileChunk(int direction, string sessionId, string fileName, long bytesTransferred, int percentDone, byte[] data, bool[] cancel)
		{
			if (callbacks != null)
			{
				callbacks.O(direction, sessionId, fileName, bytesTransferred, percentDone, data, cancel);
			}
		}
		public void NotifyFileComplete(int direction, string sessionId, string fileName, bool success)
		{
			if (callbacks != null)
			{
				callbacks.b(direction, sessionId, fileName, success);
			}
		}
		/// <summary>
		/// Replaces the five XML special characters with entities and copies everything else; for
		/// example "a&lt;b" becomes "a&amp;lt;b".
		/// </summary>
		private string EscapeXml(string value)
		{
			TextBuffer result = new TextBuffer();
			for (int i = 0; i < value.Length; i++)
			{
				char c = value[i];
				switch (c)
				{
				case '<':
					result.Qk("&lt;");
					break;
				case '>':
					result.Qk("&gt;");
					break;
				case '\'':
					result.Qk("&apos;");
					break;
				case '"':
					result.Qk("&quot;");
					break;
				case '&':
					result.Qk("&amp;");
					break;
				default:
					result.Qk(c);
					break;
				}
			}
			return result.K();
		}
		private static void Append(TextBuffer buffer, string text)
		{
			if (buffer != null)
			{
				buffer.Qk(text);
			}
		}
		private static void Append(TextBuffer buffer, char c)
		{
			if (buffer != null)
			{
				buffer.Qk(c);
			}
		}
		/// <summary>
		/// Called by htmlReader for each text run while SetBodyText parses HTML. Outside PRE, any
		/// run of whitespace becomes a single space in the plain text while the HTML keeps it as
		/// written; the placeholder characters from ResolveEntity are written as the literal
		/// character in plain text and as the entity in HTML.
		/// </summary>
		public void WriteTextNode(string text)
		{
			// The space state is seeded from the last character of messageText, not from
			// plainTextBuffer.
			bool lastWasSpace = false;
			if (messageText.Length > 0)
			{
				char last = messageText[messageText.Length - 1];
				if (last == ' ' || last == '\n')
				{
					lastWasSpace = true;
				}
			}
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				// Example outside PRE: "a \n b" writes "a b" to plain text and "a \n b" to HTML.
				switch (c)
				{
				case '\t':
				case '\n':
				case '\r':
				case ' ':
					Append(htmlBuffer, c);
					if (inPre)
					{
						Append(plainTextBuffer, c);
					}
					else if (!lastWasSpace)
					{
						Append(plainTextBuffer, ' ');
					}
					lastWasSpace = true;
					break;
				case '\u0001':
					Append(plainTextBuffer, '<');
					lastWasSpace = false;
					Append(htmlBuffer, "&lt;");
					break;
				case '\u0002':
					Append(plainTextBuffer, '>');
					lastWasSpace = false;
					Append(htmlBuffer, "&gt;");
					break;
				case '\u0003':
					Append(plainTextBuffer, '&');
					lastWasSpace = false;
					Append(htmlBuffer, "&amp;");
					break;
				case '\u0004':
					Append(plainTextBuffer, ' ');
					lastWasSpace = true;
					Append(htmlBuffer, "&nbsp;");
					break;
				case '\u0005':
					Append(plainTextBuffer, '"');
					lastWasSpace = false;
					Append(htmlBuffer, "&quot;");
					break;
				default:
					Append(plainTextBuffer, c);
					lastWasSpace = false;
					Append(htmlBuffer, c);
					break;
				}
			}
		}
		public void OnIgnoredNotification(string name, string value)
		{
		}
		public void OnIgnoredMarker(string text)
		{
		}
		/// <summary>
		/// Adds a separating space to the plain text unless messageText already ends in a space or
		/// newline, and copies the text unchanged into the HTML.
		/// </summary>
		public void WriteSpaceAndText(string text)
		{
			if (messageText.Length > 0)
			{
				char last = messageText[messageText.Length - 1];
				if (last != ' ' && last != '\n')
				{
					Append(plainTextBuffer, ' ');
				}
			}
			Append(htmlBuffer, text);
		}
		public void ResolveEntity(string entity, string[] replacement)
		{
			if (StringHelper.EX(entity, "lt"))
			{
				replacement[0] = "\u0001";
			}
			else if (StringHelper.EX(entity, "gt"))
			{
				replacement[0] = "\u0002";
			}
			else if (StringHelper.EX(entity, "amp"))
			{
				replacement[0] = "\u0003";
			}
			else if (StringHelper.EX(entity, "nbsp"))
			{
				replacement[0] = "\u0004";
			}
			else if (StringHelper.EX(entity, "quot"))
			{
				replacement[0] = "\u0005";
			}
		}
		/// <summary>
		/// Rebuilds the tag in HTML, including attributes, restoring entity placeholders in their
		/// values. In the plain text, paragraphs add a blank line, block tags add a line break, and
		/// cells and list items add a two-space indent; for example LI adds a line break followed
		/// by two spaces. Entering PRE turns off whitespace collapsing.
		/// </summary>
		public void WriteOpenTag(string ns, string localName, string name, bool empty)
		{
			Append(htmlBuffer, "<" + name);
			if (StringHelper.EX(name, "PRE"))
			{
				inPre = true;
			}
			for (int i = 0; i < htmlReader.bwq.P(); i++)
			{
				XmlAttribute attribute = (XmlAttribute)htmlReader.bwq.e(i);
				string attributeName = attribute.h();
				string value = attribute.e();
				Append(htmlBuffer, " " + attributeName);
				if (value.Length > 0)
				{
					// A value containing a double quote is wrapped in single quotes, so the value
					// never has to be escaped for its own quote.
					char quote = (value.IndexOf("\"", System.StringComparison.Ordinal) >= 0) ? '\'' : '"';
					Append(htmlBuffer, "=" + quote);
					char[] chars = value.ToCharArray();
					for (int j = 0; j < chars.Length; j++)
					{
						switch (chars[j])
						{
						case '\u0001':
							Append(htmlBuffer, "&lt;");
							break;
						case '\u0002':
							Append(htmlBuffer, "&gt;");
							break;
						case '\u0003':
							Append(htmlBuffer, "&amp;");
							break;
						case '\u0004':
							Append(htmlBuffer, "&nbsp;");
							break;
						case '\u0005':
							Append(htmlBuffer, "&quot;");
							break;
						default:
							Append(htmlBuffer, chars[j]);
							break;
						}
					}
					Append(htmlBuffer, quote);
				}
			}
			Append(htmlBuffer, ">");
			if (StringHelper.EX(name, "P"))
			{
				Append(plainTextBuffer, "\r\n\r\n");
			}
			else if (StringHelper.EX(name, "BR") || StringHelper.EX(name, "LI") || StringHelper.EX(name, "DT") || StringHelper.EX(name, "DD") || StringHelper.EX(name, "UL") || StringHelper.EX(name, "H1") || StringHelper.EX(name, "H2") || StringHelper.EX(name, "H3") || StringHelper.EX(name, "H4") || StringHelper.EX(name, "H5") || StringHelper.EX(name, "H6") || StringHelper.EX(name, "H7") || StringHelper.EX(name, "H8") || StringHelper.EX(name, "H9") || StringHelper.EX(name, "DIV") || StringHelper.EX(name, "OL") || StringHelper.EX(name, "TR"))
			{
				Append(plainTextBuffer, "\r\n");
			}
			if (StringHelper.EX(name, "TD") || StringHelper.EX(name, "TH") || StringHelper.EX(name, "LI") || StringHelper.EX(name, "DT") || StringHelper.EX(name, "DD"))
			{
				Append(plainTextBuffer, "  ");
			}
		}
		/// <summary>
		/// Leaving PRE turns whitespace collapsing back on before the close tag is written.
		/// </summary>
		public void WriteCloseTag(string ns, string localName, string name, bool empty)
		{
			if (StringHelper.EX(name, "PRE"))
			{
				inPre = false;
			}
			Append(htmlBuffer, "</" + name + ">");
		}
		public void WriteProcessingInstruction(string text)
		{
			Append(htmlBuffer, "<?" + text + ">");
		}
		public void WriteComment(string text)
		{
			Append(htmlBuffer, "<!--" + text + "-->");
		}
		public void WriteCData(string name, string text)
		{
			Append(htmlBuffer, string.Concat(new string[]
			{
				"<![ ",
				name,
				" [",
				text,
				"]]>"
			}));
		}
		public void WriteDeclaration(string text)
		{
			Append(htmlBuffer, "<!" + text + ">");
		}
		/// <summary>
		/// Runs before any instance is created, so the instance initializers that read
		/// StatusDescriptions and AllAuthMethods see filled arrays.
		/// </summary>
		static XmppSession()
		{
			StreamEnd = "</stream:stream>";
			StreamEndBytes = StringHelper.yS(StreamEnd);
			NoElements = new string[0];
			SaslChallengeNames = new string[]
			{
				"success",
				"challenge",
				"failure"
			};
			SaslChallengeNamespaces = new string[]
			{
				"urn:ietf:params:xml:ns:xmpp-sasl",
				"urn:ietf:params:xml:ns:xmpp-sasl",
				"urn:ietf:params:xml:ns:xmpp-sasl"
			};
			SaslResultNames = new string[]
			{
				"success",
				"failure"
			};
			SaslResultNamespaces = new string[]
			{
				"urn:ietf:params:xml:ns:xmpp-sasl",
				"urn:ietf:params:xml:ns:xmpp-sasl"
			};
			NtlmResponseNames = new string[]
			{
				"success",
				"challenge",
				"failure"
			};
			NtlmResponseNamespaces = new string[]
			{
				"urn:ietf:params:xml:ns:xmpp-sasl",
				"urn:ietf:params:xml:ns:xmpp-sasl",
				"urn:ietf:params:xml:ns:xmpp-sasl"
			};
			GssapiResponseNames = new string[]
			{
				"success",
				"challenge",
				"failure"
			};
			GssapiResponseNamespaces = new string[]
			{
				"urn:ietf:params:xml:ns:xmpp-sasl",
				"urn:ietf:params:xml:ns:xmpp-sasl",
				"urn:ietf:params:xml:ns:xmpp-sasl"
			};
			StreamErrorNames = new string[]
			{
				"stream:error"
			};
			StreamErrorNamespaces = new string[]
			{
				"http://etherx.jabber.org/streams"
			};
			// Index order matters: HandlePresence, SendPresence and StatusDescriptions all share
			// these positions.
			ShowValues = new string[]
			{
				"offline",
				"chat",
				"away",
				"xa",
				"dnd"
			};
			StatusDescriptions = new string[]
			{
				"Offline.",
				"Available for Chat.",
				"Away.",
				"Extended Away.",
				"Do Not Disturb."
			};
			// The default preference order used by Authenticate, and the source of canonical names
			// for ParseAuthMethodList.
			AllAuthMethods = new string[]
			{
				"SASL/DIGEST-MD5",
				"AuthIQ/Digest",
				"SASL/PLAIN",
				"AuthIQ/Plaintext",
				"SASL/NTLM",
				"SASL/GSSAPI",
				"SASL/X-FACEBOOK-PLATFORM",
				"SASL/X-MESSENGER-OAUTH2",
				"SASL/EXTERNAL"
			};
			SubscriptionTypes = new string[]
			{
				"none",
				"to",
				"from",
				"both",
				"remove"
			};
			MessageTypes = new string[]
			{
				"normal",
				"chat",
				"groupchat",
				"headline",
				"error"
			};
		}
	}
}
