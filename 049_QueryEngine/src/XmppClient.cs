/*
 * Runs an XMPP client session on top of a MailTransport connection. Outgoing text goes through
 * Send, which passes it through outgoingParser and then writes its bytes, compressed once
 * compressor exists. Incoming bytes pass through ReceiveData into incomingParser, and each
 * stanza's text reaches ProcessIncomingXml, which loads it into stanzaParser and dispatches to the
 * features, presence, message or iq handlers. Requests that need an answer go through SendAndWait,
 * which records the expected reply and keeps calling sJ until ProcessIncomingXml clears
 * awaitingReply. ConnectToServer fixes the order: open the stream, TLS, authentication,
 * compression, bind, session, roster, presence. All of this shares state guarded by the asy lock.
 */
namespace QueryEngine
{
	using System;
	using System.IO;
	using System.Collections;

	internal sealed class XmppClient : MailTransport, IMailBuilder
	{
		/// <summary>
		/// Sent by CloseStream to end the outgoing XML stream.
		/// </summary>
		private static string StreamCloseTag = "</stream:stream>";
		private static byte[] StreamCloseBytes = AsciiBytes.uW(StreamCloseTag);

		/// <summary>
		/// Passing this for both the tags and the namespaces makes ProcessIncomingXml use its
		/// fallback rule: an iq result carrying lastRequestId, or any non-iq stanza, ends the wait.
		/// </summary>
		private static string[] EmptyStrings = new string[] { };
		/// <summary>
		/// Reply arrays are read in pairs by index in ProcessIncomingXml, which checks the
		/// namespace at i and then the tag at i, so each tag array must line up with its namespace
		/// array and have the same length.
		/// </summary>
		private static string[] SaslChallengeReplies = new string[] { "success", "challenge", "failure" };
		private static string[] SaslChallengeNamespaces = new string[] { "urn:ietf:params:xml:ns:xmpp-sasl", "urn:ietf:params:xml:ns:xmpp-sasl", "urn:ietf:params:xml:ns:xmpp-sasl" };
		private static string[] SaslResultReplies = new string[] { "success", "failure" };
		private static string[] SaslResultNamespaces = new string[] { "urn:ietf:params:xml:ns:xmpp-sasl", "urn:ietf:params:xml:ns:xmpp-sasl" };
		private static string[] NtlmReplies = new string[] { "success", "challenge", "failure" };
		private static string[] NtlmNamespaces = new string[] { "urn:ietf:params:xml:ns:xmpp-sasl", "urn:ietf:params:xml:ns:xmpp-sasl", "urn:ietf:params:xml:ns:xmpp-sasl" };
		private static string[] GssapiReplies = new string[] { "success", "challenge", "failure" };
		private static string[] GssapiNamespaces = new string[] { "urn:ietf:params:xml:ns:xmpp-sasl", "urn:ietf:params:xml:ns:xmpp-sasl", "urn:ietf:params:xml:ns:xmpp-sasl" };
		/// <summary>
		/// SendAndWait compares against these two arrays by reference, so only these exact
		/// instances count as a wait for a stream error.
		/// </summary>
		private static string[] StreamErrorReplies = new string[] { "stream:error" };
		private static string[] StreamErrorNamespaces = new string[] { "http://etherx.jabber.org/streams" };
		/// <summary>
		/// Indexed by the presence code: 0 offline up to 4 do-not-disturb. PresenceDescriptions
		/// must keep the same order, because HandlePresence and SendPresence use one index for both
		/// arrays.
		/// </summary>
		private static string[] PresenceShowValues = new string[] { "offline", "chat", "away", "xa", "dnd" };
		private static string[] PresenceDescriptions = new string[] { "Offline.", "Available for Chat.", "Away.", "Extended Away.", "Do Not Disturb." };
		/// <summary>
		/// Order sets preference: Authenticate walks the active list in this order and uses the
		/// first entry the server also offers. With the default active list, SASL/DIGEST-MD5 is
		/// tried before everything else.
		/// </summary>
		private static string[] AllAuthMethods = new string[] { "SASL/DIGEST-MD5", "AuthIQ/Digest", "SASL/PLAIN", "AuthIQ/Plaintext", "SASL/NTLM", "SASL/GSSAPI", "SASL/X-FACEBOOK-PLATFORM", "SASL/X-MESSENGER-OAUTH2", "SASL/EXTERNAL" };
		/// <summary>
		/// Index 4, "remove", is the value UpdateBuddy treats as deleting an entry from the roster.
		/// </summary>
		internal static string[] rosterSubscriptionValues = new string[] { "none", "to", "from", "both", "remove" };
		/// <summary>
		/// Indexed by messageType in SendMessage. HandleMessage maps an incoming type back to its
		/// index, and index 4 (error) goes through the error path.
		/// </summary>
		private static string[] MessageTypeValues = new string[] { "normal", "chat", "groupchat", "headline", "error" };

		/// <summary>
		/// Turns a comma-separated method list into the known method names. "*" returns the shared
		/// AllAuthMethods array itself, not a copy.
		/// </summary>
		public static string[] ParseAuthMethods(string methods)
		{
			if (methods.Equals("*"))
			{
				return AllAuthMethods;
			}
			// Each entry from AsciiBytes.k is added once for every known name that AsciiBytes.ey
			// accepts with it. Unknown entries are dropped, the request's order is kept, and an
			// entry repeated in the request appears twice in the result.
			string[] requested = AsciiBytes.k(methods, ",", true);
			LinkCollection found = new LinkCollection();
			for (int i = 0; i < requested.Length; i++)
			{
				string method = requested[i];
				for (int k = 0; k < AllAuthMethods.Length; k++)
				{
					if (AsciiBytes.ey(method, AllAuthMethods[k]))
					{
						found.Add((object)AllAuthMethods[k]);
					}
				}
			}
			return (string[])found.ToArray(typeof(string));
		}

		/// <summary>
		/// Built with no handler. Send pushes every outbound text through it before any bytes are
		/// written.
		/// </summary>
		private XmlStreamParser outgoingParser = null;

		/// <summary>
		/// Built with this client as its handler. It receives the decoded inbound text from
		/// ReceiveData, and HandleStreamHeader reads the stream header's id and version attributes
		/// from it.
		/// </summary>
		private XmlStreamParser incomingParser = null;

		/// <summary>
		/// Holds the stanza currently being handled. Its cursor is shared state: handlers move it
		/// with RR paths, and relative paths such as "[1]" or ".." depend on where the previous
		/// step left it.
		/// </summary>
		private HtmlParser stanzaParser = null;

		/// <summary>
		/// Built with this client as its handler. SetRawMessageBody feeds it raw message text, and
		/// the Write and Append callbacks below fill htmlBuilder and plainTextBuilder.
		/// </summary>
		private HtmlParser htmlParser = null;

		/// <summary>
		/// Set once the stream header has been sent and cleared by CloseStream. Disconnect sends
		/// the closing sequence only while this is set.
		/// </summary>
		private bool streamOpen = false;

		/// <summary>
		/// OpenStream blocks until this flag and featuresReceived are both true.
		/// </summary>
		private bool streamHeaderReceived = false;

		/// <summary>
		/// 1 when the server header declares version "1.0". ParseFeatures reads feature children
		/// only at version 1 or higher.
		/// </summary>
		private int streamVersion = 0;

		private bool bindSupported = false;

		private bool sessionSupported = false;

		/// <summary>
		/// Only ResetState writes this flag in this class, so the mechanism loop in ParseFeatures
		/// reads every mechanism.
		/// </summary>
		private bool stopMechanismScan = false;

		private bool ignorePresence = false;

		private bool retrieveRoster = true;

		private bool useCompression = false;

		private bool tlsAvailable = false;

		private JabberId jid = new JabberId("", "", "");

		/// <summary>
		/// Passed as the authorization identity to the PLAIN and DIGEST-MD5 exchanges. GetPassword
		/// and SetPassword read and write this field.
		/// </summary>
		private string authorizationIdentity = "";

		private string serviceDomain = "";

		private string serverHost = "";

		/// <summary>
		/// True when SetHost chose serverHost itself. A later host change then clears it, while a
		/// value set through SetServerHost is kept.
		/// </summary>
		private bool serverHostAutoSet = false;

		private string resourceName = "";

		private string authPassword = "";

		private string digestResponseAuth = "";

		/// <summary>
		/// Taken from the id attribute of the server's stream header. ComputeDigest combines it
		/// with the password, so the digest is valid only for the current stream.
		/// </summary>
		private string streamId = "";

		/// <summary>
		/// Index into PresenceShowValues and PresenceDescriptions; it must stay within 0 to 4, or
		/// SendPresence throws. The default 1 pairs with the status set on the next line.
		/// </summary>
		private int presenceCode = 1;

		private string presenceStatus = PresenceDescriptions[1];

		/// <summary>
		/// Lets SetAvailable(false) send an unavailable presence only after an available one was
		/// announced.
		/// </summary>
		private bool presenceAnnounced = false;

		/// <summary>
		/// The list Authenticate actually uses. defaultAuthMethods, below, is only read by
		/// GetAuthMethods and written by SetDefaultAuthMethods.
		/// </summary>
		private string[] activeAuthMethods = AllAuthMethods;

		private string[] defaultAuthMethods = new string[] { "AuthIQ/Digest", "AuthIQ/Plaintext" };

		/// <summary>
		/// Filled from the stream features, or from the legacy header in HandleStreamHeader.
		/// ResetState resets it, so each reopened stream supplies the list again.
		/// </summary>
		private LinkCollection serverAuthMethods = new LinkCollection();

		private LinkCollection compressionMethods = new LinkCollection();

		/// <summary>
		/// Keyed by element name. ParseRegistrationFields refills it from a jabber:iq:register
		/// query.
		/// </summary>
		private System.Collections.Hashtable registrationFields = new System.Collections.Hashtable();

		private LinkCollection buddies = new LinkCollection();

		/// <summary>
		/// Raw XML appended as-is to the next outgoing message. SendMessage clears it after
		/// building the stanza.
		/// </summary>
		private StringAccumulator bodyXml = new StringAccumulator();

		private string messageThread = "";

		private string messageSubject = "";

		private string messageText = "";

		private string messageHtml = "";

		/// <summary>
		/// Holds the raw incoming message XML only while RaiseMessageReceived runs. It is reset to
		/// empty afterwards, so reading it outside the handler gives "".
		/// </summary>
		private string lastMessageXml = "";

		private string delayTimestamp = "";

		/// <summary>
		/// Both builders stay null until SetRawMessageBody creates them. AppendText and AppendChar
		/// skip a null target, so callbacks that run before then write nothing.
		/// </summary>
		private StringAccumulator plainTextBuilder = null;

		private StringAccumulator htmlBuilder = null;

		private bool parseHtml = false;

		private bool inPreformatted = false;

		/// <summary>
		/// Stored with a comma on each side, so a substring search only matches whole codes. For
		/// example, "404,503" is stored as ",404,503,"; an error code 40 then searches for ",40,"
		/// and finds nothing.
		/// </summary>
		private string fireAsMessageCodes = "";

		private int messageType = 0;

		private int iqCounter = 0;

		private int messageCounter = 0;

		/// <summary>
		/// Written by both NextIqId and NextMessageId. An empty-expectation wait accepts only an iq
		/// result whose id equals this value.
		/// </summary>
		private string lastRequestId = "";

		private bool featuresReceived = false;

		/// <summary>
		/// Together with the two expected-reply arrays below, this forms the wait state that
		/// ExpectReply sets and ProcessIncomingXml clears.
		/// </summary>
		private bool awaitingReply = false;

		private string[] expectedReplyTags = null;

		private string[] expectedReplyNamespaces = null;

		private bool sendSubscriptionResponse = true;

		/// <summary>
		/// Exists only after zlib compression has been negotiated. Send compresses through it and
		/// ReceiveData decompresses through it. CloseStream and OnConnectionClosed drop it.
		/// </summary>
		private ZlibStream compressor = null;

		private XmppEventSink eventSink = null;

		private string accessToken = "";

		private string clientId = "";

		private bool escapeNameAndGroup = true;

		private string localFile = "";

		private string fileSavePath = "";

		private ContentType outboundStream = null;

		private string outboundStreamName = "";

		private ContentType receiveStream = null;

		private bool overwrite = false;

		private LinkCollection transfers = new LinkCollection();

		/// <summary>
		/// The number of bytes SendNextBlock reads for each in-band data chunk.
		/// HandleStreamInitiation also advertises this value as block-size in the open request.
		/// </summary>
		private int blockSize = 4096;

		private bool deliveryReceipts = false;

		private string receiptId = "";

		/// <summary>
		/// Counts how far the code-0 connection status events have progressed; OnConnectionStatus
		/// reads it. ConnectToServer sets it to 1 for an implicit-SSL connection and to 0
		/// otherwise.
		/// </summary>
		private int sslState = 0;

		/// <summary>
		/// The owner becomes the event sink when it implements XmppEventSink. Both parsers are
		/// created before InitializeDefaults runs, because ResetState touches them. A
		/// CodecException from setting the defaults is swallowed, so construction does not fail.
		/// </summary>
		public XmppClient(object owner, object context) : base(owner, context)
		{
			if (owner is XmppEventSink)
			{
				eventSink = (XmppEventSink)owner;
			}
			CharsetSettings.X("utf-8");
			CharsetSettings.J("utf-8");
			outgoingParser = new XmlStreamParser(null, context);
			outgoingParser.a(false);
			incomingParser = new XmlStreamParser(this, context);
			incomingParser.a(false);
			stanzaParser = new HtmlParser(null, context);
			stanzaParser.a(false);
			this.htmlParser = new HtmlParser(this, context);
			this.htmlParser.a(false);
			try
			{
				this.InitializeDefaults();
			}
			catch (CodecException)
			{
			}
		}

		public override void Reset()
		{
			ResetState();
		}

		/// <summary>
		/// Updates the typed event sink only when the new sink is an XmppEventSink, then forwards
		/// the sink to the base class in every case.
		/// </summary>
		public override void SetEventSink(object sink)
		{
			if (sink is XmppEventSink)
			{
				eventSink = (XmppEventSink)sink;
			}
			base.SetEventSink(sink);
		}

		/// <summary>
		/// Disposes every parser that was created, then lets the base class release its own
		/// resources.
		/// </summary>
		public override void ReleaseResources(bool disposing)
		{
			if (outgoingParser != null)
			{
				outgoingParser.Dispose();
			}
			if (incomingParser != null)
			{
				incomingParser.Dispose();
			}
			if (stanzaParser != null)
			{
				stanzaParser.Dispose();
			}
			if (this.htmlParser != null)
			{
				this.htmlParser.Dispose();
			}
			base.ReleaseResources(disposing);
		}

		/// <summary>
		/// Despite the name, this reads authorizationIdentity. The account password is kept
		/// separately through SetAuthPassword.
		/// </summary>
		public string GetPassword()
		{
			return authorizationIdentity;
		}

		public void SetPassword(string value)
		{
			authorizationIdentity = value;
		}

		public string GetFullJid()
		{
			string result = jid.K;
			string domain = "";
			if (resourceName.Length > 0)
			{
				domain = resourceName;
			}
			else if (!AsciiBytes.ey(serviceDomain, GetServerHost()))
			{
				domain = serviceDomain;
			}
			else if (!AsciiBytes.ey(serverHost, this.GetTargetHost()))
			{
				domain = serverHost;
			}
			if (domain.Length > 0)
			{
				result = result + "@" + domain;
			}
			return result;
		}

		public string GetUserName()
		{
			return jid.K;
		}

		/// <summary>
		/// Refuses with code 602 while RE returns true, so the identity cannot change during a
		/// session.
		/// </summary>
		public void SetUserName(string user)
		{
			if (RE())
			{
				throw new CodecException(602, "Cannot change User while connected.");
			}
			SetIdentity(user, this.GetResource(), this.GetBindResource());
		}

		/// <summary>
		/// Falls back to part of the jid when no service domain was set explicitly.
		/// </summary>
		public string GetServiceDomain()
		{
			if (serviceDomain.Length > 0)
			{
				return serviceDomain;
			}
			return jid.W;
		}

		public void SetServiceDomain(string value)
		{
			serviceDomain = value != null ? value : "";
		}

		/// <summary>
		/// An empty serverHost means the target host is also used as the stream's "to" domain.
		/// </summary>
		public string GetServerHost()
		{
			if (serverHost.Length > 0)
			{
				return serverHost;
			}
			return this.GetTargetHost();
		}

		/// <summary>
		/// Null becomes "". An explicit value clears the auto-set mark, so SetHost will not
		/// overwrite it.
		/// </summary>
		public void SetServerHost(string value)
		{
			serverHost = value != null ? value : "";
			serverHostAutoSet = false;
		}

		public string GetResource()
		{
			return resourceName;
		}

		public void SetResource(string value)
		{
			resourceName = value != null ? value : "";
		}

		public string GetAuthPassword()
		{
			return authPassword;
		}

		public void SetAuthPassword(string value)
		{
			authPassword = value;
		}

		public string GetBindResource()
		{
			return jid.A;
		}

		/// <summary>
		/// Same 602 guard as SetUserName. It rebuilds the identity with the current user and
		/// service domain.
		/// </summary>
		public void SetBindResource(string value)
		{
			if (RE())
			{
				throw new CodecException(602, "Cannot change Resource while connected.");
			}
			SetIdentity(GetUserName(), GetServiceDomain(), value);
		}

		public JabberId MakeJid(string value)
		{
			return new JabberId(value, GetServiceDomain());
		}

		public string GetDefaultHost()
		{
			return jid.C;
		}

		/// <summary>
		/// The jid is reset with u() before i(...) refills it, so no part of the old identity is
		/// carried over.
		/// </summary>
		public void SetIdentity(string user, string domain, string resource)
		{
			jid.u();
			jid.i(user, domain, resource);
		}

		/// <summary>
		/// When value is true, sends a bare presence and then the stored show and status. When
		/// false, sends unavailable only if an available presence was announced. With
		/// ignorePresence set, or while RE is false, nothing is sent, but the flag is still
		/// recorded.
		/// </summary>
		public void SetAvailable(bool value)
		{
			if (RE() && !ignorePresence)
			{
				if (value)
				{
					Send("<presence/>");
					SetPresence(presenceCode, presenceStatus);
				}
				else if (presenceAnnounced)
				{
					Send("<presence type='unavailable'/>");
				}
			}
			presenceAnnounced = value;
		}

		/// <summary>
		/// Throws code 202 when no entry of the list is recognised.
		/// </summary>
		public void SetActiveAuthMethods(string methods)
		{
			activeAuthMethods = ParseAuthMethods(methods);
			if (activeAuthMethods.Length == 0)
			{
				string message = "Invalid argument: authentication method list contained no recognizable methods.";
				throw new CodecException(202, message);
			}
		}

		public string GetAuthMethods()
		{
			return AsciiBytes.ek(defaultAuthMethods, ",");
		}

		public void SetDefaultAuthMethods(string methods)
		{
			defaultAuthMethods = ParseAuthMethods(methods);
		}

		public string GetTargetHost()
		{
			return this.RR();
		}

		/// <summary>
		/// Two fixed host names make serverHost a fixed domain and mark it as auto-set. Any other
		/// host clears serverHost only when it had been auto-set, so a caller's own value is kept.
		/// </summary>
		public void SetHost(string host)
		{
			VS(host);
			if (AsciiBytes.ey(host, "talk.google.com") || AsciiBytes.ey(host, "talkx.l.google.com"))
			{
				SetServerHost("gmail.com");
				serverHostAutoSet = true;
			}
			else if (serverHostAutoSet)
			{
				SetServerHost("");
				serverHostAutoSet = false;
			}
		}

		public void SetPort(int port)
		{
			VU(port);
		}

		/// <summary>
		/// Replaces the raw extra XML under the shared lock, so a SendMessage running at the same
		/// time sees either the old value or the new one, never part of each. Null is stored as
		/// empty.
		/// </summary>
		public void SetBodyXml(string value)
		{
			lock (asy)
			{
				bodyXml.u(0);
				bodyXml.ly(value == null ? "" : value);
			}
		}

		public void SetMessageType(int value)
		{
			lock (asy)
			{
				messageType = value;
			}
		}

		/// <summary>
		/// With ParseHTML on, the text is parsed through htmlParser, whose callbacks fill fresh
		/// builders. Their results become messageHtml and the plain messageText. With ParseHTML
		/// off, only messageHtml is set and messageText keeps its previous value.
		/// </summary>
		public void SetRawMessageBody(string value)
		{
			if (parseHtml)
			{
				htmlBuilder = new StringAccumulator();
				plainTextBuilder = new StringAccumulator();
				this.htmlParser.yz(value);
				messageHtml = htmlBuilder.h();
				messageText = plainTextBuilder.h();
			}
			else
			{
				messageHtml = value;
			}
		}

		public string GetLastMessageXml()
		{
			return lastMessageXml;
		}

		public string GetDelayTimestamp()
		{
			return this.delayTimestamp;
		}

		public override string GetLocalFilePath()
		{
			return localFile;
		}

		public override void SetLocalFilePath(string value)
		{
			localFile = value;
		}

		public void SetFileSavePath(string value)
		{
			fileSavePath = value;
		}

		public RosterBuddy GetBuddy(int index)
		{
			EnsureBuddy(index);
			return (RosterBuddy)buddies.R(index);
		}

		private void SetBuddy(int index, RosterBuddy buddy)
		{
			EnsureBuddy(index);
			buddies.O(buddy, index);
		}

		/// <summary>
		/// Throws 202 for an index outside the current list. A null slot is filled with a new
		/// RosterBuddy, so callers never receive null.
		/// </summary>
		private void EnsureBuddy(int index)
		{
			if (!(index >= 0 && index < buddies.u()))
			{
				throw new CodecException(202, "Invalid XMPPBuddyIndex.");
			}
			if (buddies.R(index) == null)
			{
				buddies.O(new RosterBuddy(this), index);
			}
		}

		public LinkCollection GetBuddies()
		{
			return buddies;
		}

		public int GetBuddyCount()
		{
			return buddies.u();
		}

		/// <summary>
		/// Each recognised option name has two paths. When option.g() is true, the current value is
		/// returned as text; otherwise the field is set from the option (k for text, B for
		/// booleans, d for integers) and "" is returned. MessageXML, MessageDeliveryReceiptId and
		/// MessageDelayTimestamp have only the reading path. Unknown names go to the base class.
		/// </summary>
		protected internal override string GetSettingValue(OptionQuery option)
		{
			if (option.u("MessageXML"))
			{
				if (option.g())
				{
					return GetLastMessageXml();
				}
			}
			else if (option.u("ParseHTML"))
			{
				if (option.g())
				{
					return string.Concat((object)parseHtml);
				}
				parseHtml = option.B();
			}
			else if (option.u("AuthorizationIdentity"))
			{
				if (option.g())
				{
					return GetPassword();
				}
				SetPassword(option.k());
			}
			else if (option.u("DefaultAuthMethods"))
			{
				if (option.g())
				{
					return this.GetAuthMethods();
				}
				SetDefaultAuthMethods(option.k());
			}
			else if (option.u("IgnorePresence"))
			{
				if (option.g())
				{
					return string.Concat((object)ignorePresence);
				}
				ignorePresence = option.B();
			}
			else if (option.u("RetrieveRoster"))
			{
				if (option.g())
				{
					return string.Concat((object)retrieveRoster);
				}
				retrieveRoster = option.B();
			}
			else if (option.u("UseCompression"))
			{
				if (option.g())
				{
					return string.Concat((object)useCompression);
				}
				useCompression = option.B();
			}
			else if (option.u("SendSubscriptionResponse"))
			{
				if (option.g())
				{
					return string.Concat((object)sendSubscriptionResponse);
				}
				sendSubscriptionResponse = option.B();
			}
			else if (option.u("FireAsMessage"))
			{
				if (option.g())
				{
					// The range 1 to Length-1 drops the commas the setter adds, so ",404,503," is
					// returned as "404,503".
					return fireAsMessageCodes.Length > 0 ? AsciiBytes.rN(fireAsMessageCodes, 1, fireAsMessageCodes.Length - 1) : fireAsMessageCodes;
				}
				// Wrapping the value in commas lets HandleMessage look for ",code," without
				// matching part of a longer code.
				fireAsMessageCodes = "," + option.k() + ",";
			}
			else if (option.u("FacebookAccessToken") || option.u("AccessToken"))
			{
				if (option.g())
				{
					return accessToken;
				}
				accessToken = option.k();
			}
			else if (option.u("FacebookAppId") || option.u("ClientId"))
			{
				if (option.g())
				{
					return clientId;
				}
				clientId = option.k();
			}
			else if (option.u("EscapeNameAndGroup"))
			{
				if (option.g())
				{
					return string.Concat((object)escapeNameAndGroup);
				}
				escapeNameAndGroup = option.B();
			}
			else if (option.u("Overwrite"))
			{
				if (option.g())
				{
					return string.Concat((object)overwrite);
				}
				overwrite = option.B();
			}
			else if (option.u("BlockSize"))
			{
				if (option.g())
				{
					return string.Concat((object)blockSize);
				}
				blockSize = option.d();
			}
			else if (option.u("EnableMessageDeliveryReceipts"))
			{
				if (option.g())
				{
					return string.Concat((object)deliveryReceipts);
				}
				deliveryReceipts = option.B();
			}
			else if (option.u("MessageDeliveryReceiptId"))
			{
				if (option.g())
				{
					return receiptId;
				}
			}
			else if (option.u("MessageId"))
			{
				if (option.g())
				{
					return string.Concat((object)messageCounter);
				}
				messageCounter = option.d();
			}
			else if (option.u("MessageDelayTimestamp"))
			{
				if (option.g())
				{
					return this.GetDelayTimestamp();
				}
			}
			else
			{
				return base.GetSettingValue(option);
			}
			return "";
		}

		/// <summary>
		/// Stores the credentials and runs the full connection sequence. On a CodecException it
		/// disconnects before rethrowing, so a failed login leaves no half-open stream.
		/// </summary>
		public void Login(string user, string password)
		{
			jid.W = "";
			this.SetUserName(user);
			this.SetAuthPassword(password);
			((ParserBase)this).u();
			try
			{
				this.ConnectToServer();
			}
			catch (CodecException ex)
			{
				Disconnect();
				throw ex;
			}
		}

		/// <summary>
		/// Sets the default bind resource and port 5222. ResetState runs last so the parsers start
		/// clean.
		/// </summary>
		private void InitializeDefaults()
		{
			this.SetBindResource("IPWorks XMPP Agent");
			cX(true);
			AT(20);
			((ResultTarget)this).F = 2;
			SetHost("");
			VW(3);
			SetPort(5222);
			ResetState();
		}

		/// <summary>
		/// Clears everything learned on one stream. It runs before each reopened stream (after TLS,
		/// SASL success and compression), so the new features stanza is read fresh. iqCounter
		/// restarts, so request ids restart on each stream.
		/// </summary>
		private void ResetState()
		{
			incomingParser.yz();
			incomingParser.Tp(false);
			incomingParser.Ta(true);
			outgoingParser.yz();
			outgoingParser.Tp(false);
			outgoingParser.Ta(true);
			stanzaParser.yz();
			stanzaParser.TB(true);
			stanzaParser.Tp(true);
			streamId = "";
			streamVersion = 0;
			bindSupported = false;
			sessionSupported = false;
			tlsAvailable = false;
			stopMechanismScan = false;
			featuresReceived = false;
			iqCounter = 0;
			lastRequestId = "";
			azy = "";
			awaitingReply = false;
			streamOpen = false;
			streamHeaderReceived = false;
			// Both method lists get L(0), so the next features stanza supplies them again instead
			// of adding to stale entries.
			serverAuthMethods.L(0);
			compressionMethods.L(0);
		}

		public override void SetOnline(bool value)
		{
			if (value)
			{
				this.ConnectToServer();
			}
			else if (RE())
			{
				base.SetOnline(false);
			}
		}

		public void ConnectToServer()
		{
			lock (asy)
			{
				try
				{
					ResetState();
					aym = 0;
					// With Fg at 0, the port from RQ decides: 5222 means STARTTLS after the stream
					// opens, and any other port means FN runs before it. Fg 1 always takes FN, and
					// Fg 2 always demands STARTTLS. Example: Fg 0 and port 5223 give sslState 1,
					// run FN, and do not demand StartTls.
					bool implicitSsl = this.Fg() == 1 || this.Fg() == 0 && !(this.RQ() == 5222);
					RaiseLogMessage(2, "Connecting to server.");
					sslState = implicitSsl ? 1 : 0;
					this.B(true, true);
					if (this.Fg() == 1 || this.Fg() == 0 && this.RQ() != 5222)
					{
						FN();
					}
					RaiseLogMessage(2, "Opening XML streams.");
					this.OpenStream();
					// On this path the server must have offered starttls; otherwise connecting
					// fails with code 606.
					if (this.Fg() == 2 || this.Fg() == 0 && this.RQ() == 5222)
					{
						if (tlsAvailable)
						{
							this.StartTls();
						}
						else
						{
							throw new CodecException(606, "User requires SSL, but the server does not support it.");
						}
					}
					// Authentication comes after StartTls, because StartTls reopens the stream and
					// the mechanisms are read again from the new features.
					Authenticate();
					// Compression is negotiated only after authentication, and only when the
					// option is on and the server listed at least one method.
					if (useCompression && compressionMethods.u() > 0)
					{
						this.StartCompression();
					}
					// Bind and session run only if the latest features stanza advertised them, and
					// their flags come from the stream reopened after authentication.
					if (bindSupported)
					{
						RaiseLogMessage(2, "Binding resource.");
						BindResource();
					}
					if (sessionSupported)
					{
						RaiseLogMessage(2, "Initiating IM session.");
						this.StartSession();
					}
					if (retrieveRoster)
					{
						RequestRoster();
					}
					RaiseLogMessage(2, "Setting status to 'available'.");
					this.SetAvailable(true);
					RaiseLogMessage(2, "Login complete.");
				}
				finally
				{
					AK();
				}
			}
		}

		/// <summary>
		/// Does something only while the stream is open and RE is true. It cancels transfers,
		/// announces unavailability and closes the stream. The finally block still runs
		/// base.Disconnect and keeps calling sJ until RE turns false, even if sending fails.
		/// </summary>
		public override void Disconnect()
		{
			lock (asy)
			{
				if (streamOpen && RE())
				{
					try
					{
						((ParserBase)this).u();
						this.CancelTransfers();
						this.SetAvailable(false);
						CloseStream();
					}
					finally
					{
						base.Disconnect();
						while (RE())
						{
							base.sJ();
						}
						atf = 0L;
					}
				}
			}
		}

		/// <summary>
		/// Sends the stream header addressed to GetServerHost(). It then keeps calling sJ until
		/// HandleStreamHeader and ParseFeatures have set both flags; for a pre-1.0 server,
		/// HandleStreamHeader sets featuresReceived itself, so the wait ends without a features
		/// stanza.
		/// </summary>
		public void OpenStream()
		{
			string header = "<?xml version='1.0'?><stream:stream to='" + GetServerHost() + "' xmlns='jabber:client' xmlns:stream='http://etherx.jabber.org/streams' version='1.0'>";
			Send(header);
			streamOpen = true;
			lock (asy)
			{
				while (!streamHeaderReceived || !featuresReceived)
				{
					base.sJ();
				}
			}
		}

		/// <summary>
		/// The compressor is dropped only after the closing tag has been sent, so the tag still
		/// goes out through it. Calling this again does nothing once streamOpen is false.
		/// </summary>
		public void CloseStream()
		{
			if (streamOpen)
			{
				outgoingParser.Ta(false);
				incomingParser.Ta(false);
				Send(StreamCloseTag);
				streamOpen = false;
				if (compressor != null)
				{
					compressor.n();
					compressor = null;
				}
			}
		}

		/// <summary>
		/// Walks the children of the register query, one-based. The instructions child and a
		/// jabber:x:data form are skipped. Any parse failure becomes code 603 with the original
		/// message.
		/// </summary>
		private void ParseRegistrationFields()
		{
			try
			{
				registrationFields.Clear();
				stanzaParser.RR("/iq/query");
				int count = stanzaParser.tg().u();
				for (int i = 1; i <= count; i++)
				{
					stanzaParser.RR("/iq/query/[" + i + "]");
					string name = stanzaParser.tJ();
					if (!(AsciiBytes.ey(name, "instructions") || IsElement("x", "jabber:x:data")))
					{
						StreamUtil.a(registrationFields, name, new RegistrationField(name, stanzaParser.tF()));
					}
				}
			}
			catch (CodecException ex)
			{
				string message = "XML data is invalid: " + CodecException.R((System.Exception)ex);
				throw new CodecException(603, message);
			}
		}

		/// <summary>
		/// Legacy two-step login. A get request asks which fields the server wants, then a set
		/// request supplies them. The checks below reject combinations the server cannot accept:
		/// with useDigest true, usePlaintext false and a server offering only password, the second
		/// check throws the digest error.
		/// </summary>
		public void AuthenticateWithIq(bool useDigest, bool usePlaintext)
		{
			string[] parts = new string[5];
			parts[0] = "<iq type='get' id='";
			parts[1] = this.NextIqId();
			parts[2] = "'><query xmlns='jabber:iq:auth'><username>";
			parts[3] = GetUserName();
			parts[4] = "</username></query></iq>";
			SendAndWaitAny(string.Concat(parts));
			stanzaParser.RR("/iq/query/");
			bool hasDigest = stanzaParser.Rg("digest");
			bool hasPassword = stanzaParser.Rg("password");
			if (!(hasDigest || hasPassword))
			{
				throw new CodecException(607, "Cannot authenticate using known IQ authentication methods.");
			}
			if (!(usePlaintext || hasDigest))
			{
				throw new CodecException(607, "Cannot authenticate using digest IQ authentication.");
			}
			if (!(useDigest || hasPassword))
			{
				throw new CodecException(607, "Cannot authenticate using plaintext IQ authentication.");
			}
			// The loop copies every field the server listed. resource, username and the chosen
			// credential are filled in, and any other non-empty field is echoed with its own text.
			// RR("..") returns the cursor to the query after each child.
			int count = stanzaParser.tg().u();
			StringAccumulator request = new StringAccumulator();
			request.ly("<iq type='set' id='" + this.NextIqId() + "'>");
			request.ly("<query xmlns='jabber:iq:auth'>");
			for (int i = 1; i <= count; i++)
			{
				stanzaParser.RR("[" + i + "]");
				if (IsElement("resource"))
				{
					if (this.GetBindResource().Length > 0)
					{
						request.ly("<resource>" + this.GetBindResource() + "</resource>");
					}
					else
					{
						request.ly("<resource/>");
					}
				}
				else if (IsElement("username"))
				{
					request.ly("<username>" + GetUserName() + "</username>");
				}
				else if (IsElement("digest") && useDigest)
				{
					// Only the credential style chosen by useDigest is filled in. A digest field
					// with useDigest false falls through to the echo branch below.
					request.ly("<digest>" + ComputeDigest() + "</digest>");
				}
				else if (IsElement("password") && !useDigest)
				{
					request.ly("<password>" + this.GetAuthPassword() + "</password>");
				}
				else if (stanzaParser.tF().Length > 0)
				{
					string name = stanzaParser.tJ();
					request.ly("<" + name + ">" + stanzaParser.tF() + "</" + name + ">");
				}
				stanzaParser.RR("..");
			}
			request.ly("</query>");
			request.ly("</iq>");
			SendAndWaitAny(request.h());
		}

		/// <summary>
		/// Each mechanism leaves the server's final reply in stanzaParser. The checks at the end
		/// map failure to 607 and anything other than success to 604. Success resets state and
		/// reopens the stream, because the session continues on a new stream after SASL.
		/// </summary>
		private void AuthenticateWithSasl(string method)
		{
			RaiseLogMessage(2, "Authenticating using " + method + ".");
			if (AsciiBytes.ey(method, "SASL/PLAIN"))
			{
				PlainAuthClient plain = new PlainAuthClient();
				// The credentials built from the full JID, the password and authorizationIdentity
				// go inside the auth element. Either a success or a failure reply ends the wait.
				string credentials = AsciiBytes.n(1, plain.D(GetFullJid(), this.GetAuthPassword(), authorizationIdentity));
				SendAndWait("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='PLAIN'>" + credentials + "</auth>", SaslResultReplies, SaslResultNamespaces, false);
			}
			else if (AsciiBytes.ey(method, "SASL/DIGEST-MD5"))
			{
				// First waits for the server's challenge. The digest object is given the service
				// name "xmpp/" plus the server host, together with the challenge text.
				SendAndExpect("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='DIGEST-MD5'/>", "challenge", "urn:ietf:params:xml:ns:xmpp-sasl", false);
				DigestAuthenticator digest = new DigestAuthenticator();
				digest.L(1);
				digest.Y("xmpp/" + GetServerHost());
				digest.J(stanzaParser.tF());
				string response = digest.D(GetUserName(), this.GetAuthPassword(), authorizationIdentity);
				string open = "<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>";
				// Line breaks are stripped so the response stays one continuous element body.
				string content = response.Replace("\r\n", "");
				string close = "</response>";
				SendAndWait(open + content + close, SaslChallengeReplies, SaslChallengeNamespaces, false);
				// A second challenge is answered with an empty response, and digestResponseAuth
				// keeps the value derived from it. Otherwise success or failure has already
				// arrived.
				if (IsElement("challenge", "urn:ietf:params:xml:ns:xmpp-sasl"))
				{
					digest.J(stanzaParser.tF());
					digestResponseAuth = digest.M();
					SendAndWait("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'/>", SaslResultReplies, SaslResultNamespaces, false);
				}
			}
			else if (AsciiBytes.ey(method, "SASL/NTLM"))
			{
				SendAndExpect("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='NTLM'/>", "challenge", "urn:ietf:params:xml:ns:xmpp-sasl", false);
				while (IsElement("challenge", "urn:ietf:params:xml:ns:xmpp-sasl"))
				{
					string challenge = stanzaParser.tF();
					// In XMPP SASL, "=" stands for zero-length data, so it becomes an empty
					// challenge before the next token is computed. The loop continues for as long
					// as the server keeps replying with challenges.
					if (challenge.Equals("="))
					{
						challenge = "";
					}
					string token = v("NTLM", GetUserName(), this.GetAuthPassword(), GetServerHost(), challenge);
					SendAndWait("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>" + token + "</response>", NtlmReplies, NtlmNamespaces, false);
				}
			}
			else if (AsciiBytes.ey(method, "SASL/GSSAPI"))
			{
				// Uses Fw as the service principal when it is set; otherwise "XMPP/" plus the
				// target host.
				string servicePrincipal = this.Fw();
				if (!(servicePrincipal != null && servicePrincipal.Length != 0))
				{
					servicePrincipal = "XMPP/" + this.RR();
				}
				string token = v("Kerberos", GetUserName(), this.GetAuthPassword(), servicePrincipal, "");
				SendAndExpect("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='GSSAPI'>" + token + "</auth>", "challenge", "urn:ietf:params:xml:ns:xmpp-sasl", false);
				if (IsElement("challenge", "urn:ietf:params:xml:ns:xmpp-sasl"))
				{
					// The first challenge gets an empty "=" response. A second challenge is
					// answered with a token from base.O built from that challenge.
					SendAndWait("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>=</response>", GssapiReplies, GssapiNamespaces, false);
					if (IsElement("challenge", "urn:ietf:params:xml:ns:xmpp-sasl"))
					{
						token = base.O(stanzaParser.tF(), GetUserName());
						SendAndWait("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>" + token + "</response>", GssapiReplies, GssapiNamespaces, false);
					}
				}
			}
			else if (AsciiBytes.ey(method, "SASL/X-FACEBOOK-PLATFORM"))
			{
				// Token-based mechanism. The challenge text is loaded into a DebugWriter,
				// access_token and api_key parameters from accessToken and clientId are appended
				// with '&' separators, and the result goes back through AsciiBytes.v inside a
				// response.
				SendAndExpect("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='X-FACEBOOK-PLATFORM'/>", "challenge", "urn:ietf:params:xml:ns:xmpp-sasl", false);
				DebugWriter builder = new DebugWriter();
				builder.t(AsciiBytes.q(1, stanzaParser.tF()));
				builder.aj('&');
				builder.M('&');
				builder.a("access_token=");
				builder.a(AsciiBytes.v(3, accessToken));
				builder.M('&');
				builder.a("api_key=");
				builder.a(AsciiBytes.v(3, clientId));
				SendAndWait("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>" + AsciiBytes.v(1, builder.C()) + "</response>", SaslResultReplies, SaslResultNamespaces, false);
			}
			else if (AsciiBytes.ey(method, "SASL/X-MESSENGER-OAUTH2"))
			{
				SendAndWait("<auth xmlns=\"urn:ietf:params:xml:ns:xmpp-sasl\" mechanism=\"X-MESSENGER-OAUTH2\">" + accessToken + "</auth>", SaslResultReplies, SaslResultNamespaces, false);
			}
			else if (AsciiBytes.ey(method, "SASL/EXTERNAL"))
			{
				SendAndWait("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='EXTERNAL'>" + AsciiBytes.n(1, GetFullJid()) + "</auth>", SaslResultReplies, SaslResultNamespaces, false);
			}
			if (IsElement("failure", "urn:ietf:params:xml:ns:xmpp-sasl"))
			{
				throw new CodecException(607, "SASL authentication failed.");
			}
			if (IsElement("success", "urn:ietf:params:xml:ns:xmpp-sasl"))
			{
				RaiseLogMessage(2, "SASL authentication succeeded. Reopening XML streams.");
				ResetState();
				this.OpenStream();
			}
			else
			{
				throw new CodecException(604, "Invalid server response during SASL authentication.");
			}
		}

		/// <summary>
		/// Client order wins: the outer loop walks activeAuthMethods, and the first entry the
		/// server also lists is used. After one attempt it returns; a failure throws rather than
		/// trying the next method.
		/// </summary>
		private void Authenticate()
		{
			for (int i = 0; i < activeAuthMethods.Length; i++)
			{
				for (int k = 0; k < serverAuthMethods.u(); k++)
				{
					string method = activeAuthMethods[i];
					if (AsciiBytes.ey(method, (string)serverAuthMethods.R(k)))
					{
						if (AsciiBytes.ey(method, "SASL/DIGEST-MD5") || AsciiBytes.ey(method, "SASL/PLAIN") || AsciiBytes.ey(method, "SASL/NTLM") || AsciiBytes.ey(method, "SASL/GSSAPI") || AsciiBytes.ey(method, "SASL/X-FACEBOOK-PLATFORM") || AsciiBytes.ey(method, "SASL/X-MESSENGER-OAUTH2") || AsciiBytes.ey(method, "SASL/EXTERNAL"))
						{
							AuthenticateWithSasl(method);
						}
						else if (AsciiBytes.ey(method, "AuthIQ/Digest") || AsciiBytes.ey(method, "AuthIQ/Plaintext"))
						{
							AuthenticateWithIq(AsciiBytes.ey(method, "AuthIQ/Digest"), AsciiBytes.ey(method, "AuthIQ/Plaintext"));
						}
						return;
					}
				}
			}
			// When nothing overlaps, legacy IQ auth is still tried if the active list names it,
			// even though the server did not advertise it. Example: active [SASL/PLAIN,
			// AuthIQ/Digest] and server [SASL/DIGEST-MD5] lead to AuthenticateWithIq(true, false).
			bool useDigest = false;
			bool usePlaintext = false;
			for (int i = 0; i < activeAuthMethods.Length; i++)
			{
				if (AsciiBytes.ey(activeAuthMethods[i], "AuthIQ/Digest"))
				{
					useDigest = true;
				}
				else if (AsciiBytes.ey(activeAuthMethods[i], "AuthIQ/Plaintext"))
				{
					usePlaintext = true;
				}
			}
			if (!(useDigest || usePlaintext))
			{
				throw new CodecException(607, "Cannot authenticate using current AuthMethods.");
			}
			AuthenticateWithIq(useDigest, usePlaintext);
		}

		/// <summary>
		/// The compress request goes out uncompressed. The compressor is created only afterwards,
		/// so the reopened stream's header is the first compressed data. The compressed reply is
		/// not an iq, so the empty-expectation wait accepts it.
		/// </summary>
		private void StartCompression()
		{
			for (int i = 0; i < compressionMethods.u(); i++)
			{
				if (AsciiBytes.ey("zlib", (string)compressionMethods.R(i)))
				{
					SendAndWaitAny("<compress xmlns='http://jabber.org/protocol/compress'><method>zlib</method></compress>");
					compressor = new ZlibStream();
					ResetState();
					this.OpenStream();
				}
			}
		}

		/// <summary>
		/// Asks for the configured resource, or an empty bind so the server assigns one. HandleIq's
		/// bind branch then replaces the identity with the returned jid.
		/// </summary>
		public void BindResource()
		{
			string open = "<iq type='set' id='" + this.NextIqId() + "'>";
			string bind = "";
			string resource = this.GetBindResource();
			if (resource.Length > 0)
			{
				bind = "<bind xmlns='urn:ietf:params:xml:ns:xmpp-bind'><resource>" + resource + "</resource></bind>";
			}
			else
			{
				bind = "<bind xmlns='urn:ietf:params:xml:ns:xmpp-bind'/>";
			}
			string close = "</iq>";
			SendAndWaitAny(open + bind + close);
		}

		public void StartSession()
		{
			string request = "<iq type='set' id ='" + this.NextIqId() + "'><session xmlns='urn:ietf:params:xml:ns:xmpp-session'/></iq>";
			SendAndWaitAny(request);
		}

		/// <summary>
		/// The result comes back through HandleIq to HandleRoster, which replaces the buddy list.
		/// </summary>
		public void RequestRoster()
		{
			RaiseLogMessage(2, "Retrieving roster (buddy list).");
			string request = "<iq id='" + this.NextIqId() + "' type='get'><query xmlns='jabber:iq:roster'/></iq>";
			SendAndWaitAny(request);
		}

		/// <summary>
		/// Builds and sends one message stanza and returns its id. When RE is false, it connects
		/// just for this message, calls sJ once after sending and then disconnects. messageType
		/// must be 0 to 4.
		/// </summary>
		public string SendMessage(string to)
		{
			lock (asy)
			{
				bool temporaryConnection = !RE();
				// MakeJid combines the name with the service domain before the address is written.
				string toAttr = " to='" + MakeJid(to).C + "'";
				string fromAttr = " from='" + GetDefaultHost() + "'";
				string typeAttr = " type='" + MessageTypeValues[messageType] + "'";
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
				// The plain text is escaped. When only HTML is present, an empty body element is
				// still included. The HTML and bodyXml are inserted raw after the body.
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
				string[] parts = new string[14];
				parts[0] = "<message";
				parts[1] = toAttr;
				parts[2] = fromAttr;
				parts[3] = typeAttr;
				parts[4] = " id='";
				parts[5] = id;
				parts[6] = "'>";
				parts[7] = thread;
				parts[8] = subject;
				parts[9] = body;
				parts[10] = messageHtml;
				parts[11] = bodyXml.h();
				parts[12] = receipt;
				parts[13] = "</message>";
				string message = string.Concat(parts);
				// The body parts are cleared once the stanza is built, so the next SendMessage
				// starts from empty parts.
				messageText = messageHtml = messageSubject = messageThread = "";
				bodyXml.u(0);
				if (temporaryConnection)
				{
					this.ConnectToServer();
				}
				Send(message);
				if (temporaryConnection)
				{
					base.sJ();
					Disconnect();
				}
				return id;
			}
		}

		/// <summary>
		/// After granting the subscription, it also sends a directed presence so the requester sees
		/// the current status.
		/// </summary>
		public void AcceptSubscription(string from)
		{
			from = MakeJid(from).q;
			Send("<presence to='" + from + "' type='subscribed'/>");
			Send("<presence to='" + from + "'/>");
		}

		public void DenySubscription(string from)
		{
			Send("<presence to='" + MakeJid(from).q + "' type='unsubscribed'/>");
		}

		/// <summary>
		/// Stores the values every time, but sends them only while RE is true; ConnectToServer
		/// sends them later through SetAvailable.
		/// </summary>
		public void SetPresence(int code, string status)
		{
			presenceCode = code;
			presenceStatus = status;
			if (RE())
			{
				SendPresence();
			}
		}

		/// <summary>
		/// Offers a file by stream initiation. It needs a local path or an outbound stream, and
		/// throws 610 when both are missing. Two fresh ids are drawn: j for the offer iq and T for
		/// the stream id. An open failure releases the transfer and throws 611.
		/// </summary>
		public override void SendFile(string to)
		{
			bool hasSource;
			if (localFile == null || localFile.Length <= 0)
			{
				hasSource = !(outboundStream == null);
			}
			else
			{
				hasSource = true;
			}
			if (!hasSource)
			{
				throw new CodecException(610, "LocalFile and SendStream cannot both empty.");
			}
			string toAttr = " to='" + MakeJid(to).C + "'";
			string fromAttr = " from='" + GetDefaultHost() + "'";
			FileTransferSession transfer = new FileTransferSession(0);
			transfer.j = this.NextIqId();
			transfer.T = this.NextIqId();
			try
			{
				transfer.O(localFile, outboundStream, outboundStreamName);
			}
			catch (IOException ex)
			{
				transfer.g(awb);
				throw new CodecException(611, "Cannot send file: " + ex.Message);
			}
			// Single-element arrays let the event handler rename the file or refuse it. A refusal
			// or an empty name releases the transfer; an empty name also throws 611.
			bool[] accept = new bool[] { true };
			string[] fileName = new string[] { transfer.c };
			this.RaiseFileRequest(transfer.y, transfer.T, to, fileName, transfer.cmd, transfer.e, accept);
			transfer.c = fileName[0];
			if (!(accept[0] && transfer.c != null && transfer.c.Length > 0))
			{
				CloseTransfer(transfer, (string)null, false, false);
				if (!(transfer.c != null && transfer.c.Length > 0))
				{
					throw new CodecException(611, "Cannot send file: filename cannot be empty.");
				}
			}
			else
			{
				string fileElement = "<file xmlns='http://jabber.org/protocol/si/profile/file-transfer'";
				fileElement = fileElement + " name='" + EscapeXml(transfer.c) + "'";
				if (transfer.cmd != null && transfer.cmd.Length > 0)
				{
					fileElement = fileElement + " date='" + transfer.cmd + "'";
				}
				fileElement = fileElement + " size='" + transfer.e + "'/>";
				// The offer lists only in-band bytestreams as the stream method. The peer's result
				// reaches HandleStreamInitiation, which sends the open request; each later iq
				// result then drives SendNextBlock.
				string[] parts = new string[] { "<iq type='set' id='", transfer.j, "'", toAttr, fromAttr, "><si xmlns='http://jabber.org/protocol/si' id='", transfer.T, "' profile='http://jabber.org/protocol/si/profile/file-transfer'>", fileElement, "<feature xmlns='http://jabber.org/protocol/feature-neg'><x xmlns='jabber:x:data' type='form'><field var='stream-method' type='list-single'><option><value>http://jabber.org/protocol/ibb</value></option></field></x></feature></si></iq>" };
				string request = string.Concat(parts);
				try
				{
					Send(request);
					lock (asy)
					{
						// The transfer is listed only after the offer has been sent, so
						// FindTransfer can match the peer's reply to it. A send failure closes it
						// instead.
						transfers.Add((object)transfer);
					}
				}
				catch (CodecException ex)
				{
					CloseTransfer(transfer, (string)null, false, false);
					throw ex;
				}
			}
		}

		public override void SetSendStream(ContentType stream)
		{
			receiveStream = stream;
		}

		public override void Abort()
		{
			this.CancelTransfers();
			base.Abort();
		}

		/// <summary>
		/// Releases every transfer through g(awb) and then empties the list. No close iq and no
		/// closed event are produced.
		/// </summary>
		private void CancelTransfers()
		{
			for (int i = 0; i < transfers.u(); i++)
			{
				((FileTransferSession)transfers.M(i)).g(awb);
			}
			transfers.Clear();
		}

		/// <summary>
		/// Sets the wait state before the caller sends, so ProcessIncomingXml can recognise the
		/// reply as soon as it arrives.
		/// </summary>
		private void ExpectReply(string[] tags, string[] namespaces)
		{
			expectedReplyTags = tags;
			expectedReplyNamespaces = namespaces;
			awaitingReply = true;
			((ParserBase)this).u();
		}

		/// <summary>
		/// Used after the connection drops during a wait. An iq of type error is raised through
		/// HandleIqError, which throws; a result or any other stanza is ignored.
		/// </summary>
		private void CheckIqError()
		{
			stanzaParser.RR("/");
			if (IsElement("iq"))
			{
				string type = stanzaParser.Tg("type");
				if (AsciiBytes.ey(type, "result"))
				{
					return;
				}
				if (AsciiBytes.ey(type, "error"))
				{
					this.HandleIqError();
				}
			}
		}

		/// <summary>
		/// Increments the counter and derives the id through AsciiBytes.h and ue. It also records
		/// the id in lastRequestId, which NextMessageId overwrites as well.
		/// </summary>
		private string NextIqId()
		{
			byte[] counter = AsciiBytes.q(iqCounter = iqCounter + 1);
			string id = lastRequestId = AsciiBytes.ue(AsciiBytes.h(8, counter));
			return id;
		}

		private string NextMessageId()
		{
			byte[] counter = AsciiBytes.q(messageCounter = messageCounter + 1);
			string id = lastRequestId = AsciiBytes.ue(AsciiBytes.h(8, counter));
			return id;
		}

		private void SendAndExpect(string text, string tag, string ns, bool resetOnClose)
		{
			SendAndWait(text, new string[] { tag }, new string[] { ns }, resetOnClose);
		}

		/// <summary>
		/// Waits while awaitingReply is set and RE returns true. If RE turns false first (unless
		/// this was a wait for a stream error), the last stanza is checked: a stream error or iq
		/// error is raised, and otherwise resetOnClose decides between ResetState and throwing 601.
		/// Every caller in this class passes false.
		/// </summary>
		private void SendAndWait(string text, string[] tags, string[] namespaces, bool resetOnClose)
		{
			lock (asy)
			{
				ExpectReply(tags, namespaces);
				Send(text);
				while (awaitingReply && RE())
				{
					base.sJ();
				}
			}
			if (!(RE() || tags == StreamErrorReplies || namespaces == StreamErrorNamespaces))
			{
				stanzaParser.RR("/");
				if (IsElement("stream:error"))
				{
					HandleStreamError(true);
				}
				else
				{
					this.CheckIqError();
				}
				if (resetOnClose)
				{
					ResetState();
				}
				else
				{
					throw new CodecException(601, "Server disconnected.");
				}
			}
			atf = 0L;
		}

		private void SendAndWaitAny(string text)
		{
			SendAndWait(text, EmptyStrings, EmptyStrings, false);
		}

		/// <summary>
		/// The text always passes through outgoingParser, and yz() in the finally block runs even
		/// when that step throws. Bytes are written only while RE is true; the log gets the masked
		/// text and azy is cleared first.
		/// </summary>
		private void Send(string text)
		{
			((ByteConstants)this).k();
			lock (asy)
			{
				try
				{
					outgoingParser.yz(text);
				}
				finally
				{
					outgoingParser.yz();
				}
				if (RE())
				{
					RaiseLogMessage(0, MaskCredentials(text));
					azy = "";
					if (compressor != null)
					{
						this.cc(compressor.M(CharsetSettings.k(text)));
					}
					else
					{
						this.cc(CharsetSettings.k(text));
					}
				}
			}
		}

		/// <summary>
		/// Changes only the logged copy, never what is sent. Example: "&lt;auth ...
		/// mechanism='PLAIN'&gt;abc&lt;/auth&gt;" is logged as "&lt;auth ...
		/// mechanism='PLAIN'&gt;***&lt;/auth&gt;". A self-closing "&lt;auth .../&gt;" has no
		/// "&lt;/" and is logged unchanged. The offset 10 is the length of "&lt;password&gt;", and
		/// only the first password element is masked.
		/// </summary>
		private static string MaskCredentials(string text)
		{
			if (text == null)
			{
				return text;
			}
			if (text.StartsWith("<auth ", StringComparison.Ordinal) || text.StartsWith("<response ", StringComparison.Ordinal))
			{
				int start = text.IndexOf('>');
				int end = text.LastIndexOf("</", StringComparison.Ordinal);
				if (start > 0 && end > start + 1)
				{
					return text.Substring(0, start + 1) + "***" + text.Substring(end);
				}
			}
			int open = text.IndexOf("<password>", StringComparison.Ordinal);
			int close = text.IndexOf("</password>", StringComparison.Ordinal);
			if (open >= 0 && close > open)
			{
				return text.Substring(0, open + 10) + "***" + text.Substring(close);
			}
			return text;
		}

		/// <summary>
		/// Sends the show value and status chosen by SetPresence. presenceCode must index
		/// PresenceShowValues.
		/// </summary>
		private void SendPresence()
		{
			string[] parts = new string[] { "<presence><show>", PresenceShowValues[presenceCode], "</show><status>", presenceStatus, "</status></presence>" };
			Send(string.Concat(parts));
		}

		/// <summary>
		/// The message starts as the name of the first child element, then gains the text element's
		/// content after ": ". It is reported with code 600 through J and Aj. With closeConnection,
		/// k() is also called.
		/// </summary>
		private void HandleStreamError(bool closeConnection)
		{
			int code = 600;
			string message = "XMPP protocol error.";
			stanzaParser.RR("/");
			if (stanzaParser.tg().u() > 0)
			{
				stanzaParser.RR("[1]");
				message = stanzaParser.tJ();
				stanzaParser.RR("..");
			}
			if (stanzaParser.Rg("str:text"))
			{
				stanzaParser.RR("str:text");
				message = (message.Length > 0 ? message + ": " : "") + stanzaParser.tF();
				stanzaParser.RR("..");
			}
			J((Exception)new CodecException(code, message));
			Aj(((ByteConstants)this).S);
			if (closeConnection)
			{
				((ByteConstants)this).k();
			}
		}

		private void HandleIqError()
		{
			RaiseStanzaError(true);
		}

		/// <summary>
		/// Builds "XMPP protocol error", adds the numeric code or, for a cancel error with one
		/// child, that child's name, then ": text" or a final period. Example: an error with code
		/// 404 and text "gone" gives "XMPP protocol error (404): gone". Parse problems become 603.
		/// throwError decides between throwing and Aj.
		/// </summary>
		private void RaiseStanzaError(bool throwError)
		{
			string message = "XMPP protocol error";
			CodecException error = null;
			try
			{
				stanzaParser.RR("error");
				string code = stanzaParser.Tg("code");
				string type = stanzaParser.Tg("type");
				if (code.Length > 0)
				{
					message = message + " (" + code + ")";
				}
				else if (type.Equals("cancel") && stanzaParser.tE() == 1)
				{
					XmlNodeElement condition = (XmlNodeElement)stanzaParser.tg().M(0);
					message = message + " (" + condition.O() + ")";
				}
				if (stanzaParser.Rg("text"))
				{
					stanzaParser.RR("text");
				}
				string text = stanzaParser.tF();
				if (text.Length > 0)
				{
					message = message + ": " + text;
				}
				else
				{
					message += ".";
				}
				error = new CodecException(600, message);
			}
			catch (CodecException ex)
			{
				message = "XML data is invalid: " + CodecException.R((Exception)ex);
				error = new CodecException((Exception)ex, 603, message);
			}
			if (throwError)
			{
				throw error;
			}
			Aj(error);
		}

		/// <summary>
		/// Reads the features stanza only at version 1 or higher. featuresReceived is set in every
		/// case, so OpenStream's wait ends.
		/// </summary>
		private void ParseFeatures()
		{
			if (streamVersion >= 1)
			{
				for (int i = 1; i <= stanzaParser.tg().u(); i++)
				{
					stanzaParser.RR("[" + i + "]");
					if (IsElement("mechanisms", "urn:ietf:params:xml:ns:xmpp-sasl"))
					{
						for (int k = 1; k <= stanzaParser.tg().u() && !stopMechanismScan; k++)
						{
							stanzaParser.RR("mechanism[" + k + "]");
							// The "SASL/" prefix makes server names match AllAuthMethods, so
							// <mechanism>PLAIN</mechanism> becomes "SASL/PLAIN".
							serverAuthMethods.Add((object)("SASL/" + stanzaParser.tF()));
							stanzaParser.RR("..");
						}
					}
					else if (IsElement("auth", "jabber:iq:auth"))
					{
						serverAuthMethods.Add((object)"AuthIQ/Plaintext");
						serverAuthMethods.Add((object)"AuthIQ/Digest");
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
						// A required starttls fails with 605 when Fp is false or Fg is 3.
						// tlsAvailable is set only when Fp is true.
						if (stanzaParser.Rg("required"))
						{
							if (!this.Fp())
							{
								throw new CodecException(605, "TLS required but component is operating in plaintext mode.");
							}
							if (this.Fg() == 3)
							{
								throw new CodecException(605, "TLS required but SSL has been disabled.");
							}
						}
						if (this.Fp())
						{
							tlsAvailable = true;
						}
					}
					else if (IsElement("compression", "http://jabber.org/features/compress"))
					{
						for (int k = 1; k <= stanzaParser.tg().u(); k++)
						{
							stanzaParser.RR("method[" + k + "]");
							compressionMethods.Add((object)stanzaParser.tF());
							stanzaParser.RR("..");
						}
					}
					stanzaParser.RR("..");
				}
			}
			featuresReceived = true;
		}

		private bool IsElement(string name)
		{
			return IsElement(name, "");
		}

		/// <summary>
		/// An empty namespace skips the namespace test. Both tests use exact string Equals, not
		/// AsciiBytes.ey.
		/// </summary>
		private bool IsElement(string name, string ns)
		{
			if (!(ns.Length <= 0 || stanzaParser.tb().Equals(ns)))
			{
				return false;
			}
			return stanzaParser.tJ().Equals(name);
		}

		private bool HasNamespace(string ns)
		{
			return stanzaParser.tb().Equals(ns);
		}

		/// <summary>
		/// Waits for proceed before Fu runs. The stream is then reset and reopened so the features
		/// are read again over the secured channel.
		/// </summary>
		private void StartTls()
		{
			SendAndExpect("<starttls xmlns='urn:ietf:params:xml:ns:xmpp-tls'/>", "proceed", "urn:ietf:params:xml:ns:xmpp-tls", false);
			RaiseLogMessage(2, "Starting TLS negotiation.");
			this.Fu();
			RaiseLogMessage(2, "TLS negotiation succeeded. Reopening XML streams.");
			ResetState();
			this.OpenStream();
		}

		internal override void SetStateClosed()
		{
			ayo = 3;
		}

		/// <summary>
		/// Error presences are reported without throwing. A subscribe with SendSubscriptionResponse
		/// on asks the handler through a single-element array that starts false, so the request is
		/// denied unless the handler sets it. Any other presence, including a subscribe with the
		/// option off, is reported as a presence change.
		/// </summary>
		private void HandlePresence()
		{
			string from = stanzaParser.Tg("from");
			string to = stanzaParser.Tg("to");
			string type = stanzaParser.Tg("type");
			if (AsciiBytes.ey(type, "error"))
			{
				RaiseStanzaError(false);
			}
			else if (AsciiBytes.ey(type, "subscribe") && sendSubscriptionResponse)
			{
				bool[] accept = new bool[1];
				this.RaiseSubscriptionRequest(from, accept);
				if (accept[0])
				{
					AcceptSubscription(from);
				}
				else
				{
					DenySubscription(from);
				}
			}
			else
			{
				// No type means available (1), and any type means offline (0). A show child
				// overrides this, and its description is used as the status only when no status
				// text was read before it.
				int presence = type.Length <= 0 ? 1 : 0;
				string status = "";
				int count = stanzaParser.tg().u();
				for (int i = 1; i <= count; i++)
				{
					stanzaParser.RR("[" + i + "]");
					string name = stanzaParser.tJ();
					if (AsciiBytes.ey(name, "show"))
					{
						string show = stanzaParser.tF();
						for (int k = 0; k < PresenceShowValues.Length; k++)
						{
							if (AsciiBytes.ey(show, PresenceShowValues[k]))
							{
								presence = k;
								if (status.Length == 0)
								{
									status = PresenceDescriptions[k];
								}
							}
						}
					}
					else if (AsciiBytes.ey(name, "status"))
					{
						status = stanzaParser.tF();
					}
					stanzaParser.RR("..");
				}
				// Example: <presence from='a@b'><show>away</show></presence> is reported as
				// presence 2 with status "Away.".
				if (status.Length == 0)
				{
					status = PresenceDescriptions[presence];
				}
				this.RaisePresenceChanged(from, presence, status);
			}
		}

		/// <summary>
		/// An unknown or missing type maps to index 0. An error message is raised with its code, or
		/// 700 when the code is not a number. It is then dropped unless FireAsMessage lists that
		/// code, in which case it continues as a message with type 4.
		/// </summary>
		private void HandleMessage()
		{
			string from = stanzaParser.Tg("from");
			string to = stanzaParser.Tg("to");
			string id = stanzaParser.Tg("id");
			string type = stanzaParser.Tg("type");
			int typeIndex = 0;
			for (int i = 0; i < MessageTypeValues.Length; i++)
			{
				if (AsciiBytes.ey(type, MessageTypeValues[i]))
				{
					typeIndex = i;
					break;
				}
			}
			string errorCode = "";
			if (typeIndex == 4)
			{
				stanzaParser.RR("error");
				int code = 700;
				try
				{
					code = int.Parse(stanzaParser.Tg("code"));
				}
				catch (FormatException)
				{
				}
				string description = stanzaParser.tH();
				RaiseError(code, description);
				errorCode = "," + code + ",";
			}
			if (typeIndex == 4 && (errorCode.Length <= 0 || fireAsMessageCodes.IndexOf(errorCode, StringComparison.Ordinal) < 0))
			{
				return;
			}
			string subject = "";
			string thread = "";
			string text = "";
			string html = "";
			StringAccumulator other = new StringAccumulator();
			int count = stanzaParser.tg().u();
			for (int i = 1; i <= count; i++)
			{
				// The absolute path "/message/[i]" makes each child lookup independent of where
				// the error branch left the cursor.
				stanzaParser.RR("/message/[" + i + "]");
				string name = stanzaParser.tJ();
				if (AsciiBytes.ey(name, "body"))
				{
					text = stanzaParser.tF();
				}
				else if (AsciiBytes.ey(name, "thread"))
				{
					thread = stanzaParser.tF();
				}
				else if (AsciiBytes.ey(name, "html"))
				{
					html = stanzaParser.tN();
				}
				else if (AsciiBytes.ey(name, "subject"))
				{
					subject = stanzaParser.tF();
				}
				else if (deliveryReceipts && IsElement("received", "urn:xmpp:receipts"))
				{
					receiptId = stanzaParser.Tg("id");
				}
				else if (deliveryReceipts && IsElement("request", "urn:xmpp:receipts"))
				{
					// A receipt request is answered at once, with from and to swapped and the
					// incoming id echoed.
					Send("<message from='" + to + "' to='" + from + "' id='XMPPMessage" + NextMessageId() + "'><received xmlns='urn:xmpp:receipts' id='" + id + "'/></message>");
				}
				else if (IsElement("delay", "urn:xmpp:delay"))
				{
					this.delayTimestamp = stanzaParser.Tg("stamp");
				}
				else
				{
					other.ly(stanzaParser.tN());
				}
			}
			// Under the lock, the raw XML, receipt id and delay stamp are readable only during the
			// event, and are cleared right after it.
			lock (asy)
			{
				lastMessageXml = azy;
				RaiseMessageReceived(id, from, typeIndex, subject, thread, text, html, other.h());
				lastMessageXml = "";
				receiptId = "";
				this.delayTimestamp = "";
			}
		}

		/// <summary>
		/// The event handler gets the first chance at every iq and can mark it handled.
		/// HandleIqError always throws, so an error iq ends here once any transfer with that id is
		/// finished without sending a close.
		/// </summary>
		private void HandleIq()
		{
			string id = stanzaParser.Tg("id");
			string type = stanzaParser.Tg("type");
			string from = stanzaParser.Tg("from");
			bool[] handled = new bool[1];
			RaiseIqRequest(azy, id, from, type, handled);
			if (handled[0])
			{
				return;
			}
			if (AsciiBytes.ey(type, "error"))
			{
				this.FinishTransfer(FindTransfer(id, false, -1), from, false, false, false);
				this.HandleIqError();
			}
			bool answered = false;
			try
			{
				// Dispatches on the first child. Ping, stream initiation and in-band data count as
				// answered. Any exception inside ends handling, and for a set with an id it first
				// sends a bare error reply.
				if (stanzaParser.tg().u() > 0)
				{
					stanzaParser.RR("[1]");
					if (IsElement("query", "jabber:iq:roster"))
					{
						HandleRoster(type);
					}
					else if (IsElement("query", "jabber:iq:register"))
					{
						ParseRegistrationFields();
					}
					else if (IsElement("bind", "urn:ietf:params:xml:ns:xmpp-bind"))
					{
						stanzaParser.RR("jid");
						SetIdentity(stanzaParser.tF(), "", "");
					}
					else if (IsElement("query", "http://jabber.org/protocol/disco#info"))
					{
						HandleDiscoInfo(id, type, from);
					}
					else if (IsElement("ping", "urn:xmpp:ping"))
					{
						answered = true;
						string[] parts = new string[] { "<iq from='", GetDefaultHost(), "' to='", from.Length > 0 ? from : GetServerHost(), "' id='", id, "' type='result'/>" };
						Send(string.Concat(parts));
					}
					else if (IsElement("si", "http://jabber.org/protocol/si"))
					{
						answered = true;
						HandleStreamInitiation(id, type, from);
					}
					else if (HasNamespace("http://jabber.org/protocol/ibb"))
					{
						answered = true;
						HandleInBandData(id, from);
					}
				}
			}
			catch (Exception)
			{
				if (AsciiBytes.ey(type, "set") && id.Length > 0)
				{
					string[] parts = new string[] { "<iq from='", GetDefaultHost(), "' to='", GetServerHost(), "' id='", id, "' type='error'/>" };
					Send(string.Concat(parts));
				}
				return;
			}
			// An unanswered result is matched to an outgoing transfer by id and drives the next
			// data block. An unanswered set with an id gets an empty result, so requests this
			// client does not understand are still acknowledged.
			if (AsciiBytes.ey(type, "result"))
			{
				if (!answered)
				{
					FileTransferSession transfer = FindTransfer(id, false, 0);
					if (transfer != null)
					{
						SendNextBlock(transfer, from);
					}
				}
			}
			else if (!answered && AsciiBytes.ey(type, "set") && id.Length > 0)
			{
				string[] parts = new string[] { "<iq from='", GetDefaultHost(), "' to='", GetServerHost(), "' id='", id, "' type='result'/>" };
				Send(string.Concat(parts));
			}
		}

		/// <summary>
		/// Sends up to blockSize bytes as one in-band data iq. The handler can cancel first. Each
		/// block uses a fresh iq id, so its result can be matched again, and seq comes from
		/// transfer.V before it is incremented. A read of 0 closes the transfer as a success, and a
		/// read error closes it and raises 611.
		/// </summary>
		private void SendNextBlock(FileTransferSession transfer, string to)
		{
			byte[] buffer = new byte[blockSize];
			try
			{
				int read = transfer.h(buffer);
				if (read > 0)
				{
					bool[] cancel = new bool[1];
					RaiseFileData(transfer.y, transfer.T, transfer.c, transfer.q, transfer.X(), ByteConstants.M, cancel);
					if (cancel[0])
					{
						CloseTransfer(transfer, to, false, true);
						return;
					}
					transfer.j = this.NextIqId();
					object[] parts = new object[] { "<iq from='", GetDefaultHost(), "' to='", to.Length > 0 ? to : GetServerHost(), "' id='", transfer.j, "' type='set'><data xmlns='http://jabber.org/protocol/ibb' sid='", transfer.T, "' seq='", (object)transfer.V, "'>", AsciiBytes.ue(AsciiBytes.B(buffer, 0, read, false)), "</data></iq>" };
					string data = string.Concat(parts);
					transfer.V++;
					Send(data);
				}
				else
				{
					CloseTransfer(transfer, to, true, true);
				}
			}
			catch (IOException ex)
			{
				CloseTransfer(transfer, to, false, true);
				RaiseError(611, string.Concat("Read file error: ", CodecException.R((Exception)ex)));
			}
		}

		/// <summary>
		/// Incoming in-band stream handling, looked up by sid among incoming transfers. An unknown
		/// sid raises 612 and replies item-not-found. open prepares the destination, data writes
		/// the chunk, and close finishes the transfer as a success. Every path that does not return
		/// early acknowledges with a result.
		/// </summary>
		private void HandleInBandData(string id, string from)
		{
			if (!(from != null && from.Length > 0))
			{
				from = GetServerHost();
			}
			FileTransferSession transfer = FindTransfer(stanzaParser.Tg("sid"), true, 1);
			if (transfer == null)
			{
				RaiseError(612, "XMPP file transfer protocol error: Unknown file transfer session.");
				SendIqError(id, from, "item-not-found");
				return;
			}
			if (IsElement("open"))
			{
				try
				{
					transfer.g(fileSavePath, receiveStream, overwrite);
				}
				catch (CodecException ex)
				{
					SendIqError(id, from, "not-acceptable");
					CloseTransfer(transfer, from, false, false);
					RaiseError(ex.R(), ex.E());
					return;
				}
			}
			else if (IsElement("data"))
			{
				byte[] data = AsciiBytes.n(stanzaParser.tF());
				bool[] cancel = new bool[1];
				// The progress values count the new chunk. The bytes themselves reach the handler
				// only when transfer.H is null. A cancel replies not-acceptable and closes the
				// transfer.
				RaiseFileData(transfer.y, transfer.T, transfer.c, transfer.q + data.Length, transfer.t(transfer.q + data.Length), transfer.H == null ? data : ByteConstants.M, cancel);
				if (cancel[0])
				{
					SendIqError(id, from, "not-acceptable");
					CloseTransfer(transfer, from, false, false);
					return;
				}
				try
				{
					transfer.Y(data);
				}
				catch (IOException ex)
				{
					SendIqError(id, from, "not-acceptable");
					CloseTransfer(transfer, from, false, false);
					RaiseError(611, string.Concat("Write file error: ", CodecException.R((Exception)ex)));
					return;
				}
			}
			else if (IsElement("close"))
			{
				CloseTransfer(transfer, from, true, true);
			}
			string[] parts = new string[] { "<iq from='", GetDefaultHost(), "' to='", from, "' id='", id, "' type='result'/>" };
			Send(string.Concat(parts));
		}

		private void CloseTransfer(FileTransferSession transfer, string to, bool success, bool throwOnError)
		{
			this.FinishTransfer(transfer, to, success, throwOnError, true);
		}

		/// <summary>
		/// Does nothing for a null transfer. When cme marks that an open was sent, it is cleared,
		/// and a close iq is sent if sendClose is set; send failures are ignored here. The closed
		/// event reports success only if every byte arrived: e=1000 with q=800 reports false.
		/// </summary>
		private void FinishTransfer(FileTransferSession transfer, string to, bool success, bool throwOnError, bool sendClose)
		{
			if (transfer == null)
			{
				return;
			}
			try
			{
				if (transfer.cme)
				{
					transfer.cme = false;
					transfer.j = this.NextIqId();
					if (sendClose)
					{
						string[] parts = new string[] { "<iq from='", GetDefaultHost(), "' to='", to.Length > 0 ? to : GetServerHost(), "' id='", transfer.j, "' type='set'><close xmlns='http://jabber.org/protocol/ibb' sid='", transfer.T, "'/></iq>" };
						Send(string.Concat(parts));
					}
				}
			}
			catch (CodecException)
			{
			}
			try
			{
				try
				{
					transfer.p(awb);
				}
				catch (IOException ex)
				{
					success = false;
					if (throwOnError)
					{
						throw new CodecException((Exception)ex);
					}
				}
			}
			finally
			{
				// This finally block always removes the transfer and raises the event, even when
				// releasing it throws.
				NotifyFileClosed(transfer.y, transfer.T, transfer.c, success && !(transfer.q < transfer.e));
				lock (asy)
				{
					if (transfers.Contains((object)transfer))
					{
						transfers.E(transfer);
					}
				}
			}
		}

		/// <summary>
		/// Returns the first transfer whose iq id (or stream id, when byStreamId is set) equals id
		/// and whose direction matches. A direction of -1 accepts either direction.
		/// </summary>
		private FileTransferSession FindTransfer(string id, bool byStreamId, int direction)
		{
			for (int i = 0; i < transfers.u(); i++)
			{
				FileTransferSession transfer = (FileTransferSession)transfers.M(i);
				if (!byStreamId && transfer.j.Equals(id) && (direction == -1 || transfer.y == direction))
				{
					return transfer;
				}
				if (byStreamId && transfer.T.Equals(id) && (direction == -1 || transfer.y == direction))
				{
					return transfer;
				}
			}
			return null;
		}

		/// <summary>
		/// A set is an incoming offer. It needs a file element and an in-band option, strips the
		/// offered name to a base name, and asks the handler. On acceptance it answers selecting
		/// in-band transfer and lists the transfer to await the open. A result means the peer
		/// accepted our offer: we send the open with a new id and set cme.
		/// </summary>
		private void HandleStreamInitiation(string id, string type, string from)
		{
			if (!(from != null && from.Length > 0))
			{
				from = GetServerHost();
			}
			if (AsciiBytes.ey(type, "set"))
			{
				FileTransferSession transfer = new FileTransferSession(1);
				transfer.T = stanzaParser.Tg("id");
				if (!stanzaParser.RM("/iq/si/file"))
				{
					SendIqError(id, from, "");
				}
				else
				{
					transfer.c = StripDirectory(stanzaParser.Tg("name"));
					transfer.cmd = stanzaParser.Tg("date");
					transfer.j = id;
					transfer.e = AsciiBytes.uB(stanzaParser.Tg("size"));
					if (!stanzaParser.RM("/iq/si/feature/x/field"))
					{
						RaiseError(611, "XMPP file transfer protocol error: Miss field element.");
						SendIqError(id, from, "");
					}
					else if (stanzaParser.tN().IndexOf("http://jabber.org/protocol/ibb", StringComparison.Ordinal) < 0)
					{
						RaiseError(611, "XMPP file transfer protocol error: Cannot found IBB protocol.");
						SendIqError(id, from, "service-unavailable");
					}
					else
					{
						string[] fileName = new string[] { transfer.c };
						bool[] accept = new bool[] { true };
						this.RaiseFileRequest(transfer.y, transfer.T, from, fileName, transfer.cmd, transfer.e, accept);
						transfer.c = fileName[0];
						if (!(accept[0] && transfer.c != null && transfer.c.Length > 0))
						{
							SendIqError(id, from, "not-acceptable");
							CloseTransfer(transfer, from, false, false);
							if (!(transfer.c != null && transfer.c.Length > 0))
							{
								throw new CodecException(611, "Cannot send file: filename cannot be empty.");
							}
						}
						else
						{
							string[] parts = new string[] { "<iq type='result' id='", id, "' to='", from, "' from='", GetDefaultHost(), "'><si xmlns='http://jabber.org/protocol/si'><feature xmlns='http://jabber.org/protocol/feature-neg'><x xmlns='jabber:x:data' type='submit'><field var='stream-method'><value>http://jabber.org/protocol/ibb</value></field></x></feature></si></iq>" };
							Send(string.Concat(parts));
							lock (asy)
							{
								transfers.Add((object)transfer);
							}
						}
					}
				}
			}
			else if (AsciiBytes.ey(type, "result"))
			{
				FileTransferSession transfer = FindTransfer(id, false, 0);
				if (transfer == null)
				{
					RaiseError(612, "XMPP file transfer protocol error: Unknown file transfer session.");
					SendIqError(id, from, "item-not-found");
				}
				else if (!(stanzaParser.RM("/iq/si/feature/x/field") && stanzaParser.tN().IndexOf("http://jabber.org/protocol/ibb", StringComparison.Ordinal) >= 0))
				{
					SendIqError(id, from, "service-unavailable");
					RaiseError(611, "Unsupported file transfer protocol.");
					CloseTransfer(transfer, from, false, true);
				}
				else
				{
					transfer.j = this.NextIqId();
					string[] parts = new string[] { "<iq type='set' id='", transfer.j, "' to='", from, "' from='", GetDefaultHost(), "'><open xmlns='http://jabber.org/protocol/ibb' sid='", transfer.T, "' block-size='", blockSize.ToString(), "'/></iq>" };
					Send(string.Concat(parts));
					transfer.cme = true;
				}
			}
		}

		/// <summary>
		/// Keeps only the text after the last '/', '\\' or ':'. A name made only of dots and spaces
		/// becomes "". Example: "../dir/a.txt" gives "a.txt", "a/.." gives "".
		/// </summary>
		private static string StripDirectory(string name)
		{
			if (name == null)
			{
				return name;
			}
			int cut = name.LastIndexOfAny(new char[] { '/', '\\', ':' });
			string result = cut >= 0 ? name.Substring(cut + 1) : name;
			if (result.Trim().Trim('.').Length == 0)
			{
				return "";
			}
			return result;
		}

		/// <summary>
		/// An empty condition sends a bare error iq. Otherwise a cancel error carries the condition
		/// in the stanza namespace, for example &lt;item-not-found
		/// xmlns='urn:ietf:params:xml:ns:xmpp-stanzas'/&gt;.
		/// </summary>
		private void SendIqError(string id, string to, string condition)
		{
			string[] parts = new string[] { "<iq from='", GetDefaultHost(), "' to='", to, "' id='", id, "' type='error'>" };
			string response = string.Concat(parts);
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
		/// Answers only get requests. It lists the file transfer, in-band and jingle features, plus
		/// receipts when they are enabled.
		/// </summary>
		private void HandleDiscoInfo(string id, string type, string from)
		{
			if (AsciiBytes.ey(type, "get"))
			{
				string[] parts = new string[] { "<iq type='result' id='", id, "' to='", from.Length > 0 ? from : GetServerHost(), "' from='", GetDefaultHost(), "'><query xmlns='http://jabber.org/protocol/disco#info'><feature var='http://jabber.org/protocol/disco#info'/><feature var='http://jabber.org/protocol/si/profile/file-transfer'/><feature var='http://jabber.org/protocol/ibb'/><feature var='urn:xmpp:jingle:1'/>" };
				string response = string.Concat(parts);
				if (deliveryReceipts)
				{
					response += "<feature var='urn:xmpp:receipts'/>";
				}
				response += "</query></iq>";
				Send(response);
			}
		}

		/// <summary>
		/// A result replaces the whole list, while a set merges each item through UpdateBuddy. The
		/// completion event fires after either. The child count is read at the query, which
		/// ParseRosterItem expects as its starting cursor.
		/// </summary>
		private void HandleRoster(string type)
		{
			int count = stanzaParser.tg().u();
			if (AsciiBytes.ey(type, "result"))
			{
				buddies.Clear();
			}
			for (int i = 0; i < count; i++)
			{
				RosterBuddy buddy = ParseRosterItem(i);
				if (AsciiBytes.ey(type, "result"))
				{
					buddies.Add((object)buddy);
				}
				else if (AsciiBytes.ey(type, "set"))
				{
					UpdateBuddy(buddy);
				}
			}
			this.RaiseRosterComplete();
		}

		/// <summary>
		/// Each item child must be an item, and each child of the item must be a group; otherwise
		/// 603 is thrown. The subscription index goes into buddy.j, and groups are joined into
		/// buddy.S, so groups "A" and "B" give "A,B".
		/// </summary>
		private RosterBuddy ParseRosterItem(int index)
		{
			RosterBuddy buddy = new RosterBuddy(this);
			stanzaParser.RR("[" + (index + 1) + "]");
			if (!IsElement("item"))
			{
				string message = "XML data is invalid: expected \"item\" tag but found \"" + stanzaParser.tJ() + "\".";
				throw new CodecException(603, message);
			}
			buddy.G = MakeJid(stanzaParser.Tg("jid"));
			buddy.Q = stanzaParser.Tg("name");
			buddy.t = stanzaParser.Tg("ask");
			buddy.i = stanzaParser.Tg("nickname");
			string subscription = stanzaParser.Tg("subscription");
			for (int k = 0; k < rosterSubscriptionValues.Length; k++)
			{
				if (AsciiBytes.ey(subscription, rosterSubscriptionValues[k]))
				{
					buddy.j = k;
				}
			}
			int groupCount = stanzaParser.tg().u();
			for (int k = 1; k <= groupCount; k++)
			{
				stanzaParser.RR("[" + k + "]");
				if (!IsElement("group"))
				{
					string message = "XML data is invalid: expected \"group\" tag but found \"" + stanzaParser.tJ() + "\".";
					throw new CodecException(603, message);
				}
				buddy.S = buddy.S + (k > 1 ? "," : "") + stanzaParser.tF();
				stanzaParser.RR("..");
			}
			stanzaParser.RR("..");
			return buddy;
		}

		/// <summary>
		/// Searches the list with Equals. For index 4 ("remove"), a found entry is updated,
		/// announced and then removed, so the handler can still read it at that index; an entry
		/// that is not found is ignored. Any other value appends a placeholder when needed and
		/// stores the entry.
		/// </summary>
		private void UpdateBuddy(RosterBuddy buddy)
		{
			int index = 0;
			while (index < GetBuddyCount())
			{
				if (GetBuddy(index).Equals((object)buddy))
				{
					break;
				}
				index++;
			}
			if (buddy.j != 4)
			{
				if (index == GetBuddyCount())
				{
					buddies.Add((object)new RosterBuddy(this));
				}
				SetBuddy(index, buddy);
				NotifyBuddyChanged(index);
			}
			else
			{
				if (index == buddies.u())
				{
					return;
				}
				SetBuddy(index, buddy);
				NotifyBuddyChanged(index);
				buddies.v(index);
			}
		}

		/// <summary>
		/// The digest input is the stream id followed by the password, passed through AsciiBytes.h
		/// twice and then ue.
		/// </summary>
		private string ComputeDigest()
		{
			byte[] data = AsciiBytes.uW(streamId + authPassword);
			data = AsciiBytes.h(7, data);
			data = AsciiBytes.h(8, data);
			return AsciiBytes.ue(data);
		}

		/// <summary>
		/// Decompresses first when compression is active, then decodes the text for incomingParser.
		/// Errors are handed to J instead of being thrown.
		/// </summary>
		public override void ReceiveData(byte[] data, bool last)
		{
			try
			{
				if (compressor != null)
				{
					data = compressor.v(data, 0, data.Length);
				}
				incomingParser.yz(CharsetSettings.h(data));
			}
			catch (CodecException ex)
			{
				J((Exception)ex);
			}
		}

		/// <summary>
		/// A server that does not declare version 1.0 sends no features stanza, so legacy IQ auth
		/// is assumed and featuresReceived is set here to release OpenStream.
		/// </summary>
		public void HandleStreamHeader(string xml)
		{
			RaiseLogMessage(1, xml);
			streamId = incomingParser.Tg("id");
			string version = incomingParser.Tg("version");
			if (version.Equals("1.0"))
			{
				streamVersion = 1;
			}
			else
			{
				serverAuthMethods.Add((object)"AuthIQ/Plaintext");
				serverAuthMethods.Add((object)"AuthIQ/Digest");
				featuresReceived = true;
			}
			streamHeaderReceived = true;
		}

		/// <summary>
		/// CloseStream answers with our own closing tag only if our stream is still open.
		/// </summary>
		public void HandleStreamClosed(string xml)
		{
			RaiseLogMessage(1, xml);
			CloseStream();
		}

		/// <summary>
		/// Keeps the raw stanza in azy for the message and iq events, then decides whether it ends
		/// the pending wait before dispatching. With expected arrays, the namespace and tag at the
		/// same index must match. With empty arrays, an iq must be a result carrying lastRequestId,
		/// while any other stanza counts as a reply.
		/// </summary>
		public void ProcessIncomingXml(string xml)
		{
			azy = xml;
			RaiseLogMessage(1, xml);
			stanzaParser.q(xml, true);
			string name = stanzaParser.tJ();
			string parentName = stanzaParser.tR();
			string ns = stanzaParser.tb();
			bool isReply = false;
			if (awaitingReply)
			{
				if ((expectedReplyTags != null && expectedReplyTags.Length > 0) || (expectedReplyNamespaces != null && expectedReplyNamespaces.Length > 0))
				{
					for (int i = 0; i < expectedReplyNamespaces.Length && !isReply; i++)
					{
						if (AsciiBytes.ey(ns, expectedReplyNamespaces[i]))
						{
							isReply = AsciiBytes.ey(name, expectedReplyTags[i]);
						}
					}
				}
				else
				{
					stanzaParser.RR("/");
					if (IsElement("iq"))
					{
						string replyId = stanzaParser.Tg("id");
						string replyType = stanzaParser.Tg("type");
						isReply = AsciiBytes.ey(replyId, lastRequestId) && AsciiBytes.ey(replyType, "result");
					}
					else
					{
						isReply = true;
					}
				}
			}
			try
			{
				if (AsciiBytes.ey(name, "stream:features"))
				{
					this.ParseFeatures();
				}
				else if (AsciiBytes.ey(name, "presence"))
				{
					this.HandlePresence();
				}
				else if (AsciiBytes.ey(name, "message"))
				{
					this.HandleMessage();
				}
				else if (AsciiBytes.ey(name, "iq"))
				{
					this.HandleIq();
				}
				else if (AsciiBytes.ey(name, "stream:error") && !isReply)
				{
					HandleStreamError(false);
				}
				else if (AsciiBytes.ey(parentName, "stream:stream"))
				{
					string message = "XML data is invalid: encountered unknown root element tag \"" + stanzaParser.tJ() + "\".";
					J((Exception)new CodecException(603, message));
				}
			}
			catch (CodecException ex)
			{
				if (isReply)
				{
					J((Exception)ex);
				}
				else
				{
					Aj(ex);
				}
			}
			// The wait is cleared only after the reply has been handled, so SendAndWait resumes
			// with stanzaParser still holding it.
			if (awaitingReply && isReply)
			{
				expectedReplyTags = expectedReplyNamespaces = null;
				awaitingReply = false;
			}
			StreamUtil.M(asy);
		}

		public void NotifyBuddyChanged(int index)
		{
			if (eventSink != null)
			{
				eventSink.Ve(index);
			}
		}

		public override void RaiseNotification(string name, int code, string description, string extra)
		{
			if (eventSink != null)
			{
				eventSink.As(name, code, description);
			}
		}

		/// <summary>
		/// Non-zero codes are always forwarded. Code 0 moves sslState along: from 0 or 2 it becomes
		/// 3 and is forwarded, from 1 it becomes 2 and is swallowed, and at 3 it is swallowed. A
		/// plain connection therefore forwards its first code-0 event, and an implicit-SSL
		/// connection its second.
		/// </summary>
		public override void OnConnectionStatus(int code, string description)
		{
			if (code == 0)
			{
				switch (sslState)
				{
				case 0:
					sslState = 3;
					break;
				case 2:
					sslState = 3;
					break;
				case 1:
					sslState = 2;
					return;
				case 3:
					return;
				}
			}
			if (eventSink != null)
			{
				eventSink.AN(code, description);
			}
		}

		/// <summary>
		/// Dropping the compressor means the next connection starts uncompressed.
		/// </summary>
		public override void OnConnectionClosed(int code, string description)
		{
			if (compressor != null)
			{
				compressor.n();
				compressor = null;
			}
			if (eventSink != null)
			{
				eventSink.AU(code, description);
			}
		}

		public override void RaiseConnected()
		{
			if (eventSink != null)
			{
				eventSink.VT();
			}
		}

		public override void RaiseError(int code, string description)
		{
			if (eventSink != null)
			{
				eventSink.Az(code, description);
			}
		}

		/// <summary>
		/// The sender address is split into JabberId parts before reaching the handler, and nothing
		/// is raised without an event sink.
		/// </summary>
		public void RaiseMessageReceived(string id, string from, int type, string subject, string thread, string text, string html, string other)
		{
			if (eventSink != null)
			{
				JabberId sender = new JabberId(from);
				eventSink.A(id, sender.K, sender.W, sender.A, type, subject, thread, text, html, other);
			}
		}

		public override void RaiseLogMessage(int level, string message)
		{
			if (eventSink != null)
			{
				eventSink.Tj(level, message);
			}
		}

		public void RaiseIqRequest(string xml, string id, string from, string type, bool[] handled)
		{
			if (eventSink != null)
			{
				eventSink.F(xml, id, from, type, handled);
			}
		}

		public void RaiseRosterComplete()
		{
			if (eventSink != null)
			{
				eventSink.Vy();
			}
		}

		public void RaisePresenceChanged(string from, int presence, string status)
		{
			if (eventSink != null)
			{
				JabberId sender = new JabberId(from);
				eventSink.s(sender.K, sender.W, sender.A, presence, status);
			}
		}

		public void RaiseSubscriptionRequest(string from, bool[] accept)
		{
			if (eventSink != null)
			{
				JabberId sender = new JabberId(from);
				eventSink.AF(sender.K, sender.W, accept);
			}
		}

		public void RaiseFileRequest(int direction, string streamId, string user, string[] fileName, string date, long size, bool[] accept)
		{
			if (eventSink != null)
			{
				JabberId peer = new JabberId(user);
				eventSink.A(direction, streamId, peer.K, peer.W, peer.A, fileName, date, size, accept);
			}
		}

		public void RaiseFileData(int direction, string streamId, string fileName, long bytesTransferred, int percentDone, byte[] data, bool[] cancel)
		{
			if (eventSink != null)
			{
				eventSink.A(direction, streamId, fileName, bytesTransferred, percentDone, data, cancel);
			}
		}

		public void NotifyFileClosed(int direction, string streamId, string fileName, bool success)
		{
			if (eventSink != null)
			{
				eventSink.x(direction, streamId, fileName, success);
			}
		}

		/// <summary>
		/// Escapes the five XML special characters. Example: "a&lt;b &amp; 'c'" gives "a&amp;lt;b
		/// &amp;amp; &amp;apos;c&amp;apos;".
		/// </summary>
		private string EscapeXml(string text)
		{
			StringAccumulator result = new StringAccumulator();
			for (int i = 0; i < text.Length; i++)
			{
				char ch = text[i];
				switch (ch)
				{
				case '<':
					result.ly("&lt;");
					break;
				case '>':
					result.ly("&gt;");
					break;
				case '\'':
					result.ly("&apos;");
					break;
				case '"':
					result.ly("&quot;");
					break;
				case '&':
					result.ly("&amp;");
					break;
				default:
					result.ly(ch);
					break;
				}
			}
			return result.h();
		}

		private static void AppendText(StringAccumulator target, string text)
		{
			if (target != null)
			{
				target.ly(text);
			}
		}

		private static void AppendChar(StringAccumulator target, char ch)
		{
			if (target != null)
			{
				target.ly(ch);
			}
		}

		/// <summary>
		/// Writes parsed text into both builders. Outside PRE, whitespace runs collapse to one
		/// space in the plain text, while the HTML keeps them. The control characters set by
		/// DecodeEntity come back as literal characters in the plain text and as entities in the
		/// HTML. The space state starts from the last character of messageText.
		/// </summary>
		public void AppendHtmlText(string text)
		{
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
				char ch = text[i];
				switch (ch)
				{
				case '\t':
				case '\n':
				case '\r':
				case ' ':
					AppendChar(htmlBuilder, ch);
					if (inPreformatted)
					{
						AppendChar(plainTextBuilder, ch);
					}
					else
					{
						if (lastWasSpace)
						{
							break;
						}
						AppendChar(plainTextBuilder, ' ');
					}
					lastWasSpace = true;
					break;
				case '\u0001':
					AppendChar(plainTextBuilder, '<');
					lastWasSpace = false;
					AppendText(htmlBuilder, "&lt;");
					break;
				case '\u0002':
					AppendChar(plainTextBuilder, '>');
					lastWasSpace = false;
					AppendText(htmlBuilder, "&gt;");
					break;
				case '\u0003':
					AppendChar(plainTextBuilder, '&');
					lastWasSpace = false;
					AppendText(htmlBuilder, "&amp;");
					break;
				case '\u0004':
					AppendChar(plainTextBuilder, ' ');
					lastWasSpace = true;
					AppendText(htmlBuilder, "&nbsp;");
					break;
				case '\u0005':
					AppendChar(plainTextBuilder, '"');
					lastWasSpace = false;
					AppendText(htmlBuilder, "&quot;");
					break;
				default:
					AppendChar(plainTextBuilder, ch);
					lastWasSpace = false;
					AppendChar(htmlBuilder, ch);
					break;
				}
			}
		}

		/// <summary>
		/// Has no body, so events of this kind are dropped.
		/// </summary>
		public void IgnoreEvent(string name, string value)
		{
		}

		public void IgnoreNotification(string text)
		{
		}

		/// <summary>
		/// Adds one space to the plain text unless messageText already ends in a space or newline.
		/// The HTML gets the text verbatim.
		/// </summary>
		public void AppendWhitespaceText(string text)
		{
			if (messageText.Length > 0)
			{
				char last = messageText[messageText.Length - 1];
				if (!(last == ' ' || last == '\n'))
				{
					AppendChar(plainTextBuilder, ' ');
				}
			}
			AppendText(htmlBuilder, text);
		}

		/// <summary>
		/// Maps five entities to control characters 1 to 5, so the later steps can tell a decoded
		/// entity from a literal character. Any other entity leaves result[0] untouched.
		/// </summary>
		public void DecodeEntity(string entity, string[] result)
		{
			if (AsciiBytes.ey(entity, "lt"))
			{
				result[0] = "\u0001";
			}
			else if (AsciiBytes.ey(entity, "gt"))
			{
				result[0] = "\u0002";
			}
			else if (AsciiBytes.ey(entity, "amp"))
			{
				result[0] = "\u0003";
			}
			else if (AsciiBytes.ey(entity, "nbsp"))
			{
				result[0] = "\u0004";
			}
			else if (AsciiBytes.ey(entity, "quot"))
			{
				result[0] = "\u0005";
			}
		}

		/// <summary>
		/// Rebuilds the start tag and its attributes into the HTML. Attribute values switch to
		/// single quotes when IndexOf finds a double quote past the first character. Tag names are
		/// compared in upper case.
		/// </summary>
		public void WriteStartTag(string prefix, string ns, string tagName, bool isEmpty)
		{
			AppendText(htmlBuilder, "<" + tagName);
			if (AsciiBytes.ey(tagName, "PRE"))
			{
				inPreformatted = true;
			}
			for (int i = 0; i < this.htmlParser.cdx.u(); i++)
			{
				HtmlAttribute attribute = (HtmlAttribute)this.htmlParser.cdx.R(i);
				string name = attribute.d();
				string value = attribute.u();
				AppendText(htmlBuilder, " " + name);
				if (value.Length > 0)
				{
					char quote = value.IndexOf("\"", StringComparison.Ordinal) > 0 ? '\'' : '"';
					AppendText(htmlBuilder, "=" + quote);
					char[] chars = value.ToCharArray();
					for (int k = 0; k < chars.Length; k++)
					{
						switch (chars[k])
						{
						case '\u0001':
							AppendText(htmlBuilder, "&lt;");
							break;
						case '\u0002':
							AppendText(htmlBuilder, "&gt;");
							break;
						case '\u0003':
							AppendText(htmlBuilder, "&amp;");
							break;
						case '\u0004':
							AppendText(htmlBuilder, "&nbsp;");
							break;
						case '\u0005':
							AppendText(htmlBuilder, "&quot;");
							break;
						default:
							AppendChar(htmlBuilder, chars[k]);
							break;
						}
					}
					AppendChar(htmlBuilder, quote);
				}
			}
			AppendText(htmlBuilder, ">");
			// Block tags add line breaks to the plain text: two CRLFs for P and one for the
			// others. Cells and list items are indented by two spaces.
			if (AsciiBytes.ey(tagName, "P"))
			{
				AppendText(plainTextBuilder, "\r\n\r\n");
			}
			else if (AsciiBytes.ey(tagName, "BR") || AsciiBytes.ey(tagName, "LI") || AsciiBytes.ey(tagName, "DT") || AsciiBytes.ey(tagName, "DD") || AsciiBytes.ey(tagName, "UL") || AsciiBytes.ey(tagName, "H1") || AsciiBytes.ey(tagName, "H2") || AsciiBytes.ey(tagName, "H3") || AsciiBytes.ey(tagName, "H4") || AsciiBytes.ey(tagName, "H5") || AsciiBytes.ey(tagName, "H6") || AsciiBytes.ey(tagName, "H7") || AsciiBytes.ey(tagName, "H8") || AsciiBytes.ey(tagName, "H9") || AsciiBytes.ey(tagName, "DIV") || AsciiBytes.ey(tagName, "OL") || AsciiBytes.ey(tagName, "TR"))
			{
				AppendText(plainTextBuilder, "\r\n");
			}
			if (AsciiBytes.ey(tagName, "TD") || AsciiBytes.ey(tagName, "TH") || AsciiBytes.ey(tagName, "LI") || AsciiBytes.ey(tagName, "DT") || AsciiBytes.ey(tagName, "DD"))
			{
				AppendText(plainTextBuilder, "  ");
			}
		}

		/// <summary>
		/// Leaving PRE turns whitespace collapsing back on for the plain text.
		/// </summary>
		public void WriteEndTag(string prefix, string ns, string tagName, bool isEmpty)
		{
			if (AsciiBytes.ey(tagName, "PRE"))
			{
				inPreformatted = false;
			}
			AppendText(htmlBuilder, "</" + tagName + ">");
		}

		public void WriteProcessingInstruction(string text)
		{
			AppendText(htmlBuilder, "<?" + text + ">");
		}

		public void WriteComment(string text)
		{
			AppendText(htmlBuilder, "<!--" + text + "-->");
		}

		/// <summary>
		/// Reproduces a marked section as "&lt;![ name [text]]&gt;" in the HTML only.
		/// </summary>
		public void WriteEvdeFen(string name, string text)
		{
			AppendText(htmlBuilder, "<![ " + name + " [" + text + "]]>");
		}

		public void WriteDocType(string text)
		{
			AppendText(htmlBuilder, "<!" + text + ">");
		}
	}
}
