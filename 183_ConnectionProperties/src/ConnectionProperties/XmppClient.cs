/*
 * Implements an XMPP client on a socket base class. Logon opens the XML stream, reads the
 * advertised features, can upgrade to TLS, authenticates with SASL or jabber:iq:auth, can switch
 * on zlib, binds a resource, starts a session, fetches the roster and announces presence. Outgoing
 * text always passes through SendXml. Request/response steps use SendAndWait: it records the reply
 * it expects and blocks on SyncRoot until HandleIncomingXml sees a match and pulses. ReceiveData
 * feeds HandleIncomingXml through incomingParser, and it dispatches presence, message and iq
 * stanzas to handlers. These raise IXmppEvents callbacks, keep the buddy list and run in-band file
 * transfers; the class also writes HTML message content as text and re-escaped HTML.
 */
using System;

namespace ConnectionProperties {
	#region XmppClient

	/// <summary>
	/// XMPP client agent: stream negotiation, authentication, roster, presence,
	/// messages and in-band file transfers.
	/// </summary>
	internal sealed class XmppClient : HttpClientBase, IDocumentWriter {

		/// <summary>
		/// Sent by CloseStream as the final element of the outgoing stream.
		/// </summary>
		private static string StreamEnd =                  "</stream:stream>";

		// expected response tags / namespaces while waiting for the server
		private static string[] NoResponse =               new string[0];

		/// <summary>
		/// The tag and namespace arrays are read in pairs by index in HandleIncomingXml: tag i is
		/// only accepted when namespace i matches. Every tag array must therefore have a namespace
		/// array of the same length and order.
		/// </summary>
		private static string[] SaslDigestTags =           new string[]{
			"success", "challenge", "failure"};
		private static string[] SaslDigestNamespaces =     new string[]{
			"urn:ietf:params:xml:ns:xmpp-sasl", "urn:ietf:params:xml:ns:xmpp-sasl", "urn:ietf:params:xml:ns:xmpp-sasl"};

		private static string[] SaslPlainTags =            new string[]{
			"success", "failure"};
		private static string[] SaslPlainNamespaces =      new string[]{
			"urn:ietf:params:xml:ns:xmpp-sasl", "urn:ietf:params:xml:ns:xmpp-sasl"};

		private static string[] SaslNtlmTags =             new string[]{
			"success", "challenge", "failure"};
		private static string[] SaslNtlmNamespaces =       new string[]{
			"urn:ietf:params:xml:ns:xmpp-sasl", "urn:ietf:params:xml:ns:xmpp-sasl", "urn:ietf:params:xml:ns:xmpp-sasl"};

		private static string[] SaslGssapiTags =           new string[]{
			"success", "challenge", "failure"};
		private static string[] SaslGssapiNamespaces =     new string[]{
			"urn:ietf:params:xml:ns:xmpp-sasl", "urn:ietf:params:xml:ns:xmpp-sasl", "urn:ietf:params:xml:ns:xmpp-sasl"};

		/// <summary>
		/// SendAndWait compares against these two arrays by reference, not by content. A caller
		/// must pass these exact instances to skip the disconnect handling after the wait; an equal
		/// copy would not count.
		/// </summary>
		private static string[] StreamErrorTags =          new string[]{
			"stream:error"};
		private static string[] StreamErrorNamespaces =    new string[]{
			"http://etherx.jabber.org/streams"};

		private static string[] SaslCramTags =             new string[]{
			"success", "challenge", "failure"};
		private static string[] SaslCramNamespaces =       new string[]{
			"urn:ietf:params:xml:ns:xmpp-sasl", "urn:ietf:params:xml:ns:xmpp-sasl", "urn:ietf:params:xml:ns:xmpp-sasl"};

		/// <summary>
		/// Indexed by presenceStatus in SendPresence and by the parsed show value in
		/// HandlePresence. Valid status numbers are therefore 0 to 4, and index 0 sends the
		/// 'offline' show value.
		/// </summary>
		private static string[] ShowValues =               new string[]{
			"offline", "chat", "away", "xa", "dnd"};

		/// <summary>
		/// Parallel to ShowValues: entry i is the default status text for show value i. For
		/// example, status 2 with no text becomes "Away.".
		/// </summary>
		private static string[] StatusDescriptions =       new string[]{
			"Offline.", "Available for Chat.", "Away.", "Extended Away.", "Do Not Disturb."};

		// the known authentication methods
		private static string[] AllAuthMethods =           new string[]{
			"SASL/DIGEST-MD5",
			"AuthIQ/Digest",
			"SASL/PLAIN",
			"AuthIQ/Plaintext",
			"SASL/NTLM",
			"SASL/GSSAPI",
			"SASL/X-FACEBOOK-PLATFORM",
			"SASL/X-MESSENGER-OAUTH2",
			"SASL/EXTERNAL",
			"SASL/CRAM-MD5"};

		/// <summary>
		/// ParseRosterItem stores the index of the matched value in the roster entry, and
		/// UpdateBuddy treats index 4 ("remove") as a deletion.
		/// </summary>
		internal static string[] SubscriptionValues =      new string[]{
			"none", "to", "from", "both", "remove"};

		/// <summary>
		/// HandleMessage passes the index of the matched type to the message event. Index 4
		/// ("error") triggers error reporting, and an unknown type falls back to index 0.
		/// </summary>
		private static string[] MessageTypes =             new string[]{
			"normal", "chat", "groupchat", "headline", "error"};

		// SSL modes reported by the connection
		private const int SslAutomatic =                   0;
		/// <summary>
		/// OpenConnection treats SslAutomatic like SslImplicit when DT() is not 5222, and like
		/// SslExplicit (STARTTLS required) when it is 5222.
		/// </summary>
		private const int SslImplicit =                    1;
		private const int SslExplicit =                    2;
		/// <summary>
		/// With SslNone, ParseStreamFeatures rejects a server whose starttls feature is marked
		/// required.
		/// </summary>
		private const int SslNone =                        3;

		// converts a comma separated list into the recognized authentication methods
		public static string[] ParseAuthMethods(string ah) {
			string[] ao;
			ObjectList aq;
			string[] bb;

			// "*" returns the shared static array itself rather than a copy.
			if (ah.Equals("*")) {
				bb = XmppClient.AllAuthMethods;
			} else {
				// split the string based on commas
				ao = StringUtil.g(ah, ",", true);

				// move any valid ones into our array
				aq = new ObjectList();
				// Every requested token is compared (StringUtil.DP) with every known method, so
				// output order follows the input and unrecognized tokens are dropped silently. For
				// example, "SASL/PLAIN,foo,AuthIQ/Digest" yields [SASL/PLAIN, AuthIQ/Digest]; a
				// token listed twice is added twice.
				foreach (string az in ao) {
					for (int ba = 0; ba < XmppClient.AllAuthMethods.Length; ba++) {
						if (StringUtil.DP(az, XmppClient.AllAuthMethods[ba]))
							aq.Add(XmppClient.AllAuthMethods[ba]);
					}
				}
				// The result can be empty. SetAuthMethods rejects an empty result, but
				// SetDefaultAuthMethods stores it as is.
				bb = (string[])aq.ToArray(typeof(string));
			}

			return bb;
		}


		/// <summary>
		/// SendXml hands every outgoing message to outgoingParser before writing it and resets the
		/// parser afterwards. incomingParser receives decoded socket data in ReceiveData, and
		/// HandleStreamHeader reads the stream id and version from it.
		/// </summary>
		private XmlStreamHandler outgoingParser = null;
		private XmlStreamHandler incomingParser = null;
		/// <summary>
		/// HandleIncomingXml reloads document with each stanza. All handlers read it through path
		/// strings, so its current position is shared state between them; code that walks children
		/// returns with ".." before the caller goes on.
		/// </summary>
		private SoapDocument document = null;
		/// <summary>
		/// Built with this instance as its handler, so the IDocumentWriter methods at the end of
		/// the class receive its output.
		/// </summary>
		private SoapDocument htmlDocument = null;

		/// <summary>
		/// Set once OpenStreams sends the stream header, and cleared by CloseStream and
		/// ResetStreamState. Disconnect only sends presence and the stream end while it is true.
		/// </summary>
		private bool streamOpen = false;
		/// <summary>
		/// OpenStreams waits until both this flag and featuresReceived are set. HandleStreamHeader
		/// sets this one and, for pre-1.0 servers, the other as well.
		/// </summary>
		private bool streamHeaderReceived = false;
		/// <summary>
		/// Becomes 1 only when the header's version is "1.0". Otherwise ParseStreamFeatures ignores
		/// the feature list.
		/// </summary>
		private int streamVersion = 0;
		private bool bindRequired = false;
		private bool sessionRequired = false;
		/// <summary>
		/// While true, ParseStreamFeatures adds no SASL mechanisms. ResetStreamState clears it for
		/// every new stream.
		/// </summary>
		private bool mechanismsLocked = false;
		/// <summary>
		/// When set, SetPresenceAvailable sends nothing but still records the requested
		/// availability.
		/// </summary>
		private bool ignorePresence = false;
		private bool retrieveRoster = true;
		private bool useCompression = false;
		private bool startTlsOffered = false;

		/// <summary>
		/// Holds the local part, domain and resource. SetUserName and SetResource rebuild it
		/// through SetJidParts, and a bind reply replaces it with the server-assigned JID.
		/// </summary>
		private Jid jid = new Jid("", "", "");
		private string authorizationIdentity = "";
		private string host = "";
		private string domain = "";
		private bool domainAutoSet = false;
		private string serviceName = "";
		private string password = "";
		private string serverResponse = "";
		private string streamId = "";
		/// <summary>
		/// Index into ShowValues and StatusDescriptions. The default 1 is "chat" / "Available for
		/// Chat.".
		/// </summary>
		private int presenceStatus = 1;
		private string presenceText = StatusDescriptions[1];
		private bool presenceAvailable = false;
		/// <summary>
		/// NegotiateAuthentication tries these in array order and uses the first one the server
		/// also lists.
		/// </summary>
		private string[] authMethods = AllAuthMethods;
		private string[] defaultAuthMethods = new string[]{"AuthIQ/Digest", "AuthIQ/Plaintext"};
		/// <summary>
		/// Filled from the current stream's features, or with both AuthIQ methods for a pre-1.0
		/// header. Emptied on every stream reset, so only the latest stream's offer counts.
		/// </summary>
		private ObjectList serverAuthMethods = new ObjectList();
		private ObjectList compressionMethods = new ObjectList();
		private System.Collections.Hashtable registrationFields = new System.Collections.Hashtable();
		private ObjectList buddies = new ObjectList();
		private TextBuilder output = new TextBuilder();
		private string lastText = "";
		private string messageRaw = "";
		private string delayTimestamp = "";
		private TextBuilder textOutput = null;
		private TextBuilder htmlOutput = null;
		private bool parseHtml = false;
		private bool preformatted = false;
		/// <summary>
		/// Stored with a leading and trailing comma so a lookup for ",code," matches whole codes
		/// only. For example, "404,503" is stored as ",404,503,", which matches ",404," but not
		/// ",40,".
		/// </summary>
		private string fireAsMessageCodes = "";
		/// <summary>
		/// Incremented by NextIqId and reset to 0 with each stream, so iq ids start over after TLS,
		/// SASL or compression restarts.
		/// </summary>
		private int iqCounter = 0;
		/// <summary>
		/// Drives the ids of receipt replies. It is never reset by ResetStreamState and can be set
		/// through the MessageId setting.
		/// </summary>
		private int messageId = 0;
		/// <summary>
		/// Last id produced by NextIqId or NextMessageId. When no reply tags are expected,
		/// HandleIncomingXml accepts an iq result with this id as the awaited reply.
		/// </summary>
		private string lastId = "";
		private bool featuresReceived = false;
		/// <summary>
		/// These three fields are the wait contract between SendAndWait and HandleIncomingXml.
		/// SetExpected fills them, and a matching stanza clears them and ends the wait.
		/// </summary>
		private bool awaitingResponse = false;
		private string[] expectedTags = null;
		private string[] expectedNamespaces = null;
		/// <summary>
		/// When false, a "subscribe" presence is not answered and goes through the normal status
		/// path instead.
		/// </summary>
		private bool sendSubscriptionResponse = true;
		/// <summary>
		/// Created once zlib is negotiated. It then wraps every outgoing message in SendXml and
		/// every incoming buffer in ReceiveData, and is released by CloseStream and OnDisconnected.
		/// </summary>
		private ZlibStream compressor = null;
		private IXmppEvents xmppEvents = null;
		private string accessToken = "";
		private string clientId = "";
		private bool escapeNameAndGroup = true;

		private string localFile = "";             // used for file transfers
		private string receiveFolder = "";         // used for file transfers
		private BodyStream sendStream = null;      // used for file transfers
		private string sendStreamName = "";        // used for file transfers
		private BodyStream receiveStream = null;   // used for file transfers
		private bool overwrite = false;            // used for file transfers

		/// <summary>
		/// Active FileTransfer objects, outgoing ones with Capacity 0 and incoming ones with
		/// Capacity 1. Adds and removes happen under SyncRoot.
		/// </summary>
		private ObjectList transfers = new ObjectList();
		/// <summary>
		/// Size of each read buffer in SendNextChunk, and the block-size announced in the in-band
		/// open request.
		/// </summary>
		private int blockSize = 4096;

		private bool receiptsEnabled = false;
		private string receiptId = "";
		/// <summary>
		/// State for OnStatusChange. OpenConnection sets it to 1 for an implicit-SSL connection and
		/// to 0 otherwise.
		/// </summary>
		private int connectState = 0;

		/// <summary>
		/// Uses the plugin as event sink when it implements IXmppEvents, fixes both encodings to
		/// UTF-8 and builds the parsers before applying defaults. A PgpException from
		/// InitializeDefaults is swallowed, so construction itself never fails for that reason.
		/// </summary>
		public XmppClient(object plugin, object manager) : base(plugin, manager) {
			if (plugin is IXmppEvents) {
				this.xmppEvents = (IXmppEvents)plugin;
			}

			// set our incoming encoding to utf-8
			base.Config.D("utf-8");

			// set our outgoing encoding to utf-8
			base.Config.y("utf-8");

			// Only incomingParser and htmlDocument receive this instance as handler. The outgoing
			// parser and the stanza document get null.
			this.outgoingParser = new XmlStreamHandler(null, manager);
			this.outgoingParser.ss(false);
			this.incomingParser = new XmlStreamHandler(this, manager);
			this.incomingParser.ss(false);

			this.document = new SoapDocument(null, manager);
			this.document.ss(false);
			this.htmlDocument = new SoapDocument(this, manager);
			this.htmlDocument.ss(false);

			try {
				this.InitializeDefaults();
			} catch (PgpException) {
			}
		}

		/// <summary>
		/// Clears the parsers and per-stream negotiation state through ResetStreamState.
		/// </summary>
		public override void Ju() {
			this.ResetStreamState();
		}


		/// <summary>
		/// Also takes the new object as event sink when it implements IXmppEvents, before passing
		/// it to the base.
		/// </summary>
		public override void em(object a) {
			if (a is IXmppEvents) {
				this.xmppEvents = (IXmppEvents)a;
			}
			base.em(a);
		}

		/// <summary>
		/// Disposes the two parsers and both documents that the constructor created, then lets the
		/// base release its own resources.
		/// </summary>
		public override void DisposeResources(bool ei) {
			if (this.outgoingParser != null) {
				this.outgoingParser.Dispose();
			}
			if (this.incomingParser != null) {
				this.incomingParser.Dispose();
			}
			if (this.document != null) {
				this.document.Dispose();
			}
			if (this.htmlDocument != null) {
				this.htmlDocument.Dispose();
			}


			base.DisposeResources(ei);
		}


		/// <summary>
		/// Authorization identity used in SASL authentication.
		/// </summary>
		public string GetAuthorizationIdentity() {
			string aj;

			aj = this.authorizationIdentity;
			return aj;
		}


		/// <summary>
		/// Authorization identity used in SASL authentication.
		/// </summary>
		public void SetAuthorizationIdentity(string ah) {
			this.authorizationIdentity = ah;
		}


		/// <summary>
		/// User name qualified with the service name, host or domain.
		/// </summary>
		public string GetJid() {
			// Chooses the domain part in this order: serviceName if set, else host if it does not
			// match GetDomain, else domain if it does not match GetDefaultDomain, else none. For
			// example, with no service name and a host equal to the domain, the result is the bare
			// user name.
			string ah;
			string ao = "";
			string aq;

			ah = this.jid.LocalPart;

			if (this.serviceName.Length > 0)
				ao = this.serviceName;
			else if (!StringUtil.DP(this.host, this.GetDomain()))
				ao = this.host;
			else if (!StringUtil.DP(this.domain, this.GetDefaultDomain()))
				ao = this.domain;

			if (ao.Length > 0)
				ah += "@" + ao;

			aq = ah;
			return aq;
		}


		/// <summary>
		/// User name used in the logon process.
		/// </summary>
		public string GetUserName() {
			string ah;

			ah = this.jid.LocalPart;
			return ah;
		}


		/// <summary>
		/// User name used in the logon process.
		/// </summary>
		public void SetUserName(string ah) {
			// Refuses the change while BY() returns true, with error 602.
			if (BY()) {
				throw new PgpException(602,
					"Cannot change User while connected.");
			}

			// The service name, not the host, becomes the domain part of the rebuilt jid.
			this.SetJidParts(ah, this.GetServiceName(), this.GetResource());
		}



		public string GetHost() {
			string ah;

			// An empty host falls back to the domain of the current jid.
			if (this.host.Length > 0)
				ah = this.host;
			else
				ah = this.jid.Domain;
			return ah;
		}


		public void SetHost(string ah) {
			// A null host is stored as "", so Length checks elsewhere never see null.
			this.host = ah == null ? "" : ah;
		}


		/// <summary>
		/// Domain of the server; defaults to the server's domain.
		/// </summary>
		public string GetDomain() {
			string ah;

			if (this.domain.Length > 0)
				ah = this.domain;
			else
				ah = this.GetDefaultDomain();
			return ah;
		}


		public void SetDomain(string ah) {
			this.domain = ah == null ? "" : ah;
			// An explicit domain clears domainAutoSet, so a later SetServer call will not clear
			// it.
			this.domainAutoSet = false;
		}


		public string GetServiceName() {
			string ah;

			ah = this.serviceName;
			return ah;
		}


		public void SetServiceName(string ah) {
			this.serviceName = ah == null ? "" : ah;
		}


		/// <summary>
		/// User's password for this server.
		/// </summary>
		public string GetPassword() {
			string ah;

			ah = this.password;
			return ah;
		}


		/// <summary>
		/// User's password for this server.
		/// </summary>
		public void SetPassword(string ah) {
			this.password = ah;
		}


		/// <summary>
		/// Resource used for bindings and sessions.
		/// </summary>
		public string GetResource() {
			string ah;

			ah = this.jid.Resource;
			return ah;
		}


		/// <summary>
		/// Resource used for bindings and sessions.
		/// </summary>
		public void SetResource(string ah) {
			if (BY()) {
				throw new PgpException(602,
					"Cannot change Resource while connected.");
			}

			// Unlike SetUserName, this passes GetHost as the domain part.
			this.SetJidParts(this.GetUserName(), this.GetHost(), ah);
		}


		public Jid CreateJid(string ah) {
			Jid ao;

			ao = new Jid(ah, this.GetHost());

			return ao;
		}


		public string GetJidSuffix() {
			string ah;

			ah = this.jid.FullJid;
			return ah;
		}



		public void SetJidParts(string ah, string ao, string aq) {
			// Clears all parts first, so a part left empty in the new values does not keep its old
			// value.
			this.jid.Reset();
			this.jid.Parse(ah, ao, aq);
		}


		/// <summary>
		/// Sets whether the user is available; sends the matching presence when connected.
		/// </summary>
		public void SetPresenceAvailable(bool ah) {
			// Presence is only sent while BY() returns true and presence is not ignored. The flag
			// is updated in every case, so the choice still applies later.
			if (this.BY() && !this.ignorePresence) {
				if (ah) {
					this.SendXml("<presence/>");
					// A bare available presence goes first, then SetPresence sends the current
					// show value and status text.
					this.SetPresence(this.presenceStatus, this.presenceText);
				} else {
					// "unavailable" is only sent if the user was marked available, which avoids a
					// duplicate on repeated calls.
					if (this.presenceAvailable)
						this.SendXml("<presence type='unavailable'/>");
				}
			}

			this.presenceAvailable = ah;
		}


		public void SetAuthMethods(string ah) {
			this.authMethods = ParseAuthMethods(ah);
			// An input with no recognizable method, e.g. "foo,bar", is rejected with error 202
			// after authMethods has already been replaced.
			if (this.authMethods.Length == 0) {
				string ao;

				ao = "Invalid argument: authentication method list contained no recognizable methods.";
				throw new PgpException(202, ao);
			}
		}

		public string GetDefaultAuthMethods() {
			string ah;

			ah = StringUtil.Dg(this.defaultAuthMethods, ",");
			return ah;
		}

		public void SetDefaultAuthMethods(string ah) {
			this.defaultAuthMethods = ParseAuthMethods(ah);
		}


		public string GetDefaultDomain() {
			string ah;

			ah = this.Bm();
			return ah;
		}



		/// <summary>
		/// Server to which to connect.
		/// </summary>
		public void SetServer(string host) {
			// For the two listed hosts, the domain is forced to the listed value and marked
			// automatic. Moving to any other host clears an automatic domain but keeps one set
			// through SetDomain.
			this.eI(host);

			if (StringUtil.DP(host, "talk.google.com") ||
					StringUtil.DP(host, "talkx.l.google.com"))
			{
				this.SetDomain("gmail.com");
				this.domainAutoSet = true;
			} else if (this.domainAutoSet) {
				this.SetDomain("");
				this.domainAutoSet = false;
			}
		}


		/// <summary>
		/// Port to connect to on server.
		/// </summary>
		public void SetPort(int ah) {
			this.wX(ah);
		}


		public void AppendOutput(string ah) {
			lock (this.SyncRoot) {
				// Runs under SyncRoot. The builder's v(0) call runs before the new text is added,
				// and null is added as "".
				this.output.v(0);
				this.output.YIA(ah == null ? "" : ah);
			}
		}

		/// <summary>
		/// Raw XML of the message being processed.
		/// </summary>
		public string GetMessageRaw() {
			string ah;

			ah = this.messageRaw;
			return ah;
		}



		/// <summary>
		/// Delay timestamp of the message being processed.
		/// </summary>
		public string GetDelayTimestamp() {
			string ah;

			ah = this.delayTimestamp;
			return ah;
		}


		public override string GetLocalFile() {
			string ah;

			ah = this.localFile;
			return ah;
		}


		public override void SetLocalFile(string ah) {
			this.localFile = ah;
		}

		public void SetReceiveFolder(string ah) {
			this.receiveFolder = ah;
		}

		/// <summary>
		/// Entry of the buddy list.
		/// </summary>
		public Presence GetBuddy(int ah) {
			Presence ao;

			// EnsureBuddy checks the index and fills an empty slot with a fresh Presence, so the
			// cast never sees null.
			this.EnsureBuddy(ah);
			ao = (Presence)this.buddies[ah];
			return ao;
		}

		private void SetBuddy(int ah, Presence ao) {
			this.EnsureBuddy(ah);
			this.buddies.R(ao, ah);
		}

		private void EnsureBuddy(int ah) {
			// Any index outside 0 to Count - 1 fails with error 202, including every index on an
			// empty list.
			if (!(ah >= 0 && ah < this.buddies.Count)) {
				throw new PgpException(202, "Invalid XMPPBuddyIndex.");
			}
			if (this.buddies[ah] == null) {
				this.buddies.R(new Presence(this), ah);
			}
		}

		public int GetBuddyCount() {
			int ah;

			ah = this.buddies.Count;
			return ah;
		}


		/// <summary>
		/// Returns the value of the given configuration setting.
		/// </summary>
		protected internal override string ApplyConfig(SettingEntry confProp) {
			// Each key reads the value when the entry carries only a name, and writes it
			// otherwise. MessageXML, MessageDeliveryReceiptId and MessageDelayTimestamp ignore
			// writes and return "". Boolean values read back as "True" or "False", and unknown
			// keys go to the base class.
			string ret;

			// initializations
			ret = "";

			if (confProp.MatchesKey("MessageXML")) {
				if (confProp.IsNameOnly())
					ret = this.GetMessageRaw();

				return ret;
			}
			if (confProp.MatchesKey("ParseHTML")) {
				if (confProp.IsNameOnly())
					ret = "" + this.parseHtml;
				else
					this.parseHtml = confProp.GetBool();

				return ret;
			}
			if (confProp.MatchesKey("AuthorizationIdentity")) {
				if (confProp.IsNameOnly())
					ret = this.GetAuthorizationIdentity();
				else
					this.SetAuthorizationIdentity(confProp.GetValue());

				return ret;
			}

			if (confProp.MatchesKey("DefaultAuthMethods")) {
				if (confProp.IsNameOnly())
					ret = this.GetDefaultAuthMethods();
				else
					this.SetDefaultAuthMethods(confProp.GetValue());

				return ret;
			}

			if (confProp.MatchesKey("IgnorePresence")) {
				if (confProp.IsNameOnly())
					ret = "" + this.ignorePresence;
				else
					this.ignorePresence = confProp.GetBool();

				return ret;
			}

			if (confProp.MatchesKey("RetrieveRoster")) {
				if (confProp.IsNameOnly())
					ret = "" + this.retrieveRoster;
				else
					this.retrieveRoster = confProp.GetBool();

				return ret;
			}

			if (confProp.MatchesKey("UseCompression")) {
				if (confProp.IsNameOnly())
					ret = "" + this.useCompression;
				else
					this.useCompression = confProp.GetBool();

				return ret;
			}

			if (confProp.MatchesKey("SendSubscriptionResponse")) {
				if (confProp.IsNameOnly())
					ret = "" + this.sendSubscriptionResponse;
				else
					this.sendSubscriptionResponse = confProp.GetBool();

				return ret;
			}

			if (confProp.MatchesKey("FireAsMessage")) {
				// The read strips the commas that wrap the stored value, so ",404,503," reads back
				// as "404,503". An empty stored value reads back as "".
				if (confProp.IsNameOnly())
					ret = (this.fireAsMessageCodes.Length > 0 ?
							StringUtil.wt(this.fireAsMessageCodes, 1, this.fireAsMessageCodes.Length - 1) :
							this.fireAsMessageCodes);
				else
					this.fireAsMessageCodes = "," + confProp.GetValue() + ",";

				return ret;
			}

			// Both key names reach the same token, which the X-FACEBOOK-PLATFORM and
			// X-MESSENGER-OAUTH2 SASL steps send.
			if (confProp.MatchesKey("FacebookAccessToken") || confProp.MatchesKey("AccessToken")) {
				if (confProp.IsNameOnly())
					ret = this.accessToken;
				else
					this.accessToken = confProp.GetValue();

				return ret;
			}

			if (confProp.MatchesKey("FacebookAppId") || confProp.MatchesKey("ClientId")) {
				if (confProp.IsNameOnly())
					ret = this.clientId;
				else
					this.clientId = confProp.GetValue();

				return ret;
			}

			if (confProp.MatchesKey("EscapeNameAndGroup")) {
				if (confProp.IsNameOnly())
					ret = "" + this.escapeNameAndGroup;
				else
					this.escapeNameAndGroup = confProp.GetBool();

				return ret;
			}

			if (confProp.MatchesKey("Overwrite")) {
				if (confProp.IsNameOnly())
					ret = "" + this.overwrite;
				else
					this.overwrite = confProp.GetBool();

				return ret;
			}

			// The value sizes the buffer of each outgoing chunk and is announced to the receiver
			// when a transfer opens.
			if (confProp.MatchesKey("BlockSize")) {
				if (confProp.IsNameOnly())
					ret = "" + this.blockSize;
				else
					this.blockSize = confProp.GetInteger();

				return ret;
			}

			if (confProp.MatchesKey("EnableMessageDeliveryReceipts")) {
				if (confProp.IsNameOnly())
					ret = "" + this.receiptsEnabled;
				else
					this.receiptsEnabled = confProp.GetBool();

				return ret;
			}

			if (confProp.MatchesKey("MessageDeliveryReceiptId")) {
				if (confProp.IsNameOnly())
					ret = this.receiptId;

				return ret;
			}

			// A written value sets the counter that NextMessageId increments before building the
			// next receipt id.
			if (confProp.MatchesKey("MessageId")) {
				if (confProp.IsNameOnly())
					ret = "" + this.messageId;
				else
					this.messageId = confProp.GetInteger();

				return ret;
			}

			if (confProp.MatchesKey("MessageDelayTimestamp")) {
				if (confProp.IsNameOnly())
					ret = this.GetDelayTimestamp();

				return ret;
			}


			ret = base.ApplyConfig(confProp);

			return ret;
		}


		/// <summary>
		/// Logs you into the connection.
		/// </summary>
		public override void Login() {
			this.ConnectWithCredentials(this.GetUserName(), this.GetPassword());
		}

		/// <summary>
		/// Logs you into the connection with the given credentials.
		/// </summary>
		public void ConnectWithCredentials(string ah, string ao) {
			// The domain is cleared first so SetUserName rebuilds the jid with the service name as
			// its domain part.
			this.jid.Domain = "";

			this.SetUserName(ah);
			this.SetPassword(ao);

			this.UpdateDeadline();

			// attempt the logon sequence
			try {
				this.OpenConnection();
			} catch (PgpException eix) {
				// After any logon failure the connection is torn down before the same exception is
				// thrown again.
				this.Disconnect();
				throw eix;
			}
		}


		/// <summary>
		/// Runs from the constructor before any connection exists, so the SetResource check against
		/// BY() cannot fail there. Sets the default resource, a timeout of 20, port 5222 and an
		/// empty server, then clears stream state.
		/// </summary>
		private void InitializeDefaults() {
			this.SetResource("IPWorks XMPP Agent");
			this.wm(true);
			this.SetTimeout(20);
			this.eqe = 2;
			this.SetServer("");
			this.qT(3);
			this.SetPort(5222);
			this.ResetStreamState();
		}

		/// <summary>
		/// Resets the parsers and the negotiation state before a stream is (re)opened.
		/// </summary>
		private void ResetStreamState() {
			// initialize the incoming XML parser
			this.incomingParser.YfI();
			this.incomingParser.sV(false);
			this.incomingParser.sP(true);

			// initialize the outgoing XML parser
			this.outgoingParser.YfI();
			this.outgoingParser.sV(false);
			this.outgoingParser.sP(true);

			// initialize our DOM parser
			this.document.YfI();
			this.document.sB(true);
			this.document.sV(true);

			// reset some state info
			this.streamId = "";
			this.streamVersion = 0;
			this.bindRequired = false;
			this.sessionRequired = false;
			this.startTlsOffered = false;
			this.mechanismsLocked = false;
			this.featuresReceived = false;
			this.iqCounter = 0;
			this.lastId = "";
			this.est = "";
			this.awaitingResponse = false;
			this.streamOpen = false;
			this.streamHeaderReceived = false;
			// The server's methods are emptied here so the next features element defines them
			// again.
			this.serverAuthMethods.w(0);
			this.compressionMethods.w(0);
		}

		/// <summary>
		/// True runs the whole logon sequence. False is passed to the base only while BY() returns
		/// true.
		/// </summary>
		public override void SetConnected(bool ah) {
			if (ah) {
				this.OpenConnection();
			} else {
				if (this.BY()) {
					base.SetConnected(false);
				}
			}
		}


		/// <summary>
		/// Performs the logon sequence.
		/// </summary>
		public void OpenConnection() {
			bool ig;

			lock (this.SyncRoot) {
				try {
					// clear out any old state data
					this.ResetStreamState();
					this.ery = 0;

					// Example: with SslAutomatic and DT() returning 5223, ig is true, connectState
					// becomes 1 and WE() runs before any XML is sent. With 5222, the stream opens
					// first and STARTTLS is required.
					ig = (this.Gv() == SslImplicit) ||
						((this.Gv() == SslAutomatic) &&
							(this.DT() != 5222));

					this.OnLog(2, "Connecting to server.");
					this.connectState = ig ? 1 : 0;
					this.N(true, true);
					if (this.Gv() == SslImplicit ||
							(this.Gv() == SslAutomatic && this.DT() != 5222)) {
						this.WE();
					}

					// negotiate with the server
					this.OnLog(2, "Opening XML streams.");
					this.OpenStreams();
					// In explicit mode, and in automatic mode on 5222, a server that does not
					// offer STARTTLS fails logon with 606 instead of continuing in plaintext.
					if (this.Gv() == SslExplicit ||
							(this.Gv() == SslAutomatic && this.DT() == 5222)) {
						if (this.startTlsOffered) {
							this.StartTls();
						} else {
							throw new PgpException(606,
								"User requires SSL, but the server does not support it.");
						}
					}

					// Authentication comes after TLS because StartTls resets state and reopens the
					// stream, so the mechanism list used here is the one from the secured stream.
					this.NegotiateAuthentication();

					// negotiate compression, if supported and desired
					if (this.useCompression && (this.compressionMethods.Count > 0)) {
						this.NegotiateCompression();
					}

					// bindRequired and sessionRequired come from the features of the last stream
					// opened, i.e. after the SASL restart.
					if (this.bindRequired) {
						this.OnLog(2, "Binding resource.");
						this.BindResource();
					}

					if (this.sessionRequired) {
						this.OnLog(2, "Initiating IM session.");
						this.StartSession();
					}

					if (this.retrieveRoster) {
						this.RequestRoster();
					}

					this.OnLog(2, "Setting status to 'available'.");
					this.SetPresenceAvailable(true);

					this.OnLog(2, "Login complete.");
				} finally {
					// Runs on success and failure alike, after the lock-protected logon steps.
					this.RestoreMasterThread();
				}
			}
		}


		/// <summary>
		/// Logs out and closes the connection.
		/// </summary>
		public override void Disconnect() {
			lock (this.SyncRoot) {
				// Nothing at all happens unless the stream is open and BY() returns true.
				if (this.streamOpen && this.BY()) {
					try {
						this.UpdateDeadline();
						// Order matters: transfers are dropped without events, unavailable
						// presence and the stream end go out, and only then does the base
						// disconnect. The finally block then waits until BY() turns false.
						this.CancelFileTransfers();
						this.SetPresenceAvailable(false);
						this.CloseStream();
					} finally {
						base.Disconnect();

						while (this.BY()) {
							this.WaitUntilDeadline();
						}

						this.DeadlineTicks = 0;
					}
				}
			}
		}



		/// <summary>
		/// Opens the XML stream and waits for the stream header and features.
		/// </summary>
		public void OpenStreams() {
			string msg;
			// The stream is addressed to GetDomain, which falls back to the default domain when
			// none is set.
			msg = "<?xml version='1.0'?>" +
				"<stream:stream " +
				"to='" + this.GetDomain() + "' " +
				"xmlns='jabber:client' " +
				"xmlns:stream='http://etherx.jabber.org/streams' " +
				"version='1.0'>";

			this.SendXml(msg);
			// Set before waiting, so CloseStream can still send the end if the wait fails.
			this.streamOpen = true;

			lock (this.SyncRoot) {
				// Both flags are set from the receive side in HandleStreamHeader and
				// ParseStreamFeatures; HandleIncomingXml pulses SyncRoot after each stanza so this
				// loop re-checks them.
				while (!this.streamHeaderReceived || !this.featuresReceived)
					this.WaitUntilDeadline();
			}
		}

		/// <summary>
		/// Closes the open XML stream.
		/// </summary>
		public void CloseStream() {
			if (this.streamOpen) {
				// The parsers' sP setting is switched off before the closing tag is written.
				this.outgoingParser.sP(false);
				this.incomingParser.sP(false);

				this.SendXml(XmppClient.StreamEnd);

				this.streamOpen = false;
				// The compressor is released only after the end tag is sent, so the end tag itself
				// still goes through it.
				if (this.compressor != null) {
					this.compressor.L();
					this.compressor = null;
				}
			}
		}


		/// <summary>
		/// Rebuilds registrationFields from the children of /iq/query, keyed by element name. It
		/// skips "instructions" and any jabber:x:data form; a document error becomes PgpException
		/// 603 with the original message.
		/// </summary>
		private void ParseRegistrationFields() {
			int iza;
			int izb;
			string field;
			string izd;

			try {
				this.registrationFields.Clear();
				this.document.su("/iq/query");

				izb = this.document.RR().Count;
				// Child indexes in these path expressions are one-based, hence the loop from 1 to
				// the child count.
				for (iza = 1; iza <= izb; iza++) {
					this.document.su("/iq/query/[" + iza + "]");
					field = this.document.RK();
					if (!StringUtil.DP(field, "instructions") &&
							!this.IsCurrentElement("x", "jabber:x:data")) {
						SystemUtil.SyncSet(this.registrationFields, field,
							new NamedValue(field, this.document.Rw()));
					}
				}
			} catch (PgpException eix) {
				izd = "XML data is invalid: " + PgpException.c(eix);
				throw new PgpException(603, izd);
			}
		}


		/// <summary>
		/// Performs an authentication based on the jabber:iq:auth
		/// specification, XEP-0078.
		/// </summary>
		public void SendIqAuth(bool ah, bool ao) {
			string aq;
			bool at, az;
			string ba;
			int bb;
			TextBuilder bd;
			int be;
			string bf;

			// ah allows the digest method and ao allows plaintext. The first request asks the
			// server which fields it needs for this user.
			aq = "<iq type='get' id='" +
				this.NextIqId() +
				"'>" +
				"<query xmlns='jabber:iq:auth'>" +
				"<username>" + this.GetUserName() + "</username>" +
				"</query>" +
				"</iq>";
			// SendIq waits for the iq result carrying the id just generated, so document then
			// holds the server's field list.
			this.SendIq(aq);

			this.document.su("/iq/query/");
			at = this.document.sm("digest");
			az = this.document.sm("password");
			if (!at && !az) {
				ba = "Cannot authenticate using known IQ authentication methods.";
				throw new PgpException(607, ba);
			}

			// Each allowed method needs its matching field: plaintext-only needs "password" and
			// digest-only needs "digest", otherwise error 607.
			if (!ao && !at) {
				ba = "Cannot authenticate using digest IQ authentication.";
				throw new PgpException(607, ba);
			}
			if (!ah && !az) {
				ba = "Cannot authenticate using plaintext IQ authentication.";
				throw new PgpException(607, ba);
			}

			// The set request echoes every requested field. Resource and username are filled in,
			// the digest is sent when ah is true and the password when it is false. Any other
			// field is copied back with its text when that text is not empty.
			bb = this.document.RR().Count;

			bd = new TextBuilder();
			bd.YIA("<iq type='set' id='" + this.NextIqId() + "'>");
			bd.YIA("<query xmlns='jabber:iq:auth'>");
			for (be = 1; be <= bb; be++) {
				this.document.su("[" + be + "]");

				if (this.IsCurrentElement("resource")) {
					if (this.GetResource().Length > 0) {
						bd.YIA("<resource>" + this.GetResource() + "</resource>");
					} else {
						bd.YIA("<resource/>");
					}
				} else {
					if (this.IsCurrentElement("username")) {
						bd.YIA("<username>" + this.GetUserName() + "</username>");
					} else {
						if (this.IsCurrentElement("digest") && ah) {
							bd.YIA("<digest>" + this.ComputeDigest() + "</digest>");
						} else {
							if (this.IsCurrentElement("password") && !ah) {
								bd.YIA("<password>" + this.GetPassword() + "</password>");
							} else {
								if (this.document.Rw().Length > 0) {
									bf = this.document.RK();
									bd.YIA("<" + bf + ">" + this.document.Rw() + "</" + bf + ">");
								}
							}
						}
					}
				}
				this.document.su("..");
			}
			bd.YIA("</query>");
			bd.YIA("</iq>");

			this.SendIq(bd.g());
		}


		/// <summary>
		/// Performs the SASL authentication sequence with the given mechanism.
		/// </summary>
		private void AuthenticateSasl(string ah) {
			// Each branch leaves document holding the server's last reply. The shared checks at
			// the end turn that reply into failure (607), a stream restart on success, or 604 for
			// anything else.
			this.OnLog(2, "Authenticating using " + ah + ".");

			if (StringUtil.DP(ah, "SASL/PLAIN")) {
				PlainAuthenticator anp;
				string ans;

				anp = new PlainAuthenticator();
				anp.F(1);

				// PLAIN sends the qualified JID from GetJid, while DIGEST-MD5, NTLM and CRAM-MD5
				// use the bare user name.
				ans = anp.pC(this.GetJid(), this.GetPassword(), this.authorizationIdentity);

				this.SendAndWait("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='PLAIN'>" +
									 ans + "</auth>", XmppClient.SaslPlainTags, XmppClient.SaslPlainNamespaces, false);
			} else if (StringUtil.DP(ah, "SASL/DIGEST-MD5")) {
				DigestAuthenticator2 ant;
				string ans;

				// The first wait accepts only a challenge, so a failure reply here ends the wait
				// only through the deadline or disconnect path.
				this.SendAndWait("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='DIGEST-MD5'/>",
									 "challenge", "urn:ietf:params:xml:ns:xmpp-sasl", false);

				ant = new DigestAuthenticator2();
				ant.F(1);
				ant.y("xmpp/" + this.GetDomain());
				ant.F(this.document.Rw());

				ans = ant.pC(this.GetUserName(), this.GetPassword(), this.authorizationIdentity);

				// remove any <CR><LF> chars from the response
				string ahp, aho;

				ahp = "<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>";
				aho = ans.Replace("\r\n", "");
				this.SendAndWait(ahp + aho +
					"</response>",
					XmppClient.SaslDigestTags, XmppClient.SaslDigestNamespaces, false);

				// Some servers send a second challenge after the digest response. Its content is
				// given to the authenticator, U() is kept in serverResponse, and an empty response
				// is sent.
				if (this.IsCurrentElement("challenge",
						"urn:ietf:params:xml:ns:xmpp-sasl")) {
					ant.F(this.document.Rw());
					this.serverResponse = ant.U();

					this.SendAndWait("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'/>",
						XmppClient.SaslPlainTags, XmppClient.SaslPlainNamespaces, false);
				}
			} else if (StringUtil.DP(ah, "SASL/NTLM")) {
				string zm;
				string asj;

				this.SendAndWait("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='NTLM'/>",
									 "challenge", "urn:ietf:params:xml:ns:xmpp-sasl", false);

				// The NTLM exchange loops as long as the server keeps sending challenges, and "="
				// is handled as an empty challenge.
				while (this.IsCurrentElement("challenge",
						"urn:ietf:params:xml:ns:xmpp-sasl")) {
					zm = this.document.Rw();
					if (zm.Equals("=")) {
						zm = "";
					}

					asj = this.O("NTLM", this.GetUserName(), this.GetPassword(),
						this.GetDomain(), zm);

					this.SendAndWait("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>" + asj +
									   "</response>", XmppClient.SaslNtlmTags, XmppClient.SaslNtlmNamespaces, false);
				}
			} else if (StringUtil.DP(ah, "SASL/GSSAPI")) {
				string aj;
				string ak;

				// When JS() gives null or empty text, the service name becomes "XMPP/" plus Bm().
				aj = this.JS();
				if (aj == null || aj.Length == 0) {
					aj = "XMPP/" + this.Bm();
				}

				ak = this.O("Kerberos", this.GetUserName(),
					this.GetPassword(), aj, "");
				this.SendAndWait("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='GSSAPI'>" + ak + "</auth>",
									 "challenge", "urn:ietf:params:xml:ns:xmpp-sasl", false);
				if (this.IsCurrentElement("challenge",
						"urn:ietf:params:xml:ns:xmpp-sasl")) {
					// The first challenge is answered with "=", an empty response. A second
					// challenge goes through s() together with the user name.
					this.SendAndWait("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>=</response>",
						XmppClient.SaslGssapiTags, XmppClient.SaslGssapiNamespaces, false);
					if (this.IsCurrentElement("challenge",
							"urn:ietf:params:xml:ns:xmpp-sasl")) {
						ak = this.s(this.document.Rw(), this.GetUserName());
						this.SendAndWait("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>" +
							ak + "</response>", XmppClient.SaslGssapiTags, XmppClient.SaslGssapiNamespaces, false);
					}
				}
			} else if (StringUtil.DP(ah, "SASL/X-FACEBOOK-PLATFORM")) {
				ByteBuffer2 afs;

				this.SendAndWait("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='X-FACEBOOK-PLATFORM'/>",
									 "challenge", "urn:ietf:params:xml:ns:xmpp-sasl", false);

				afs = new ByteBuffer2();

				// The decoded challenge text is extended with '&access_token=' and '&api_key='
				// parameters and encoded again before it is sent as the response.
				afs.O(StringUtil.s(1, this.document.Rw()));

				afs.DB('&');
				afs.T('&');
				afs.j("access_token=");
				afs.j(StringUtil.P(3, this.accessToken));
				afs.T('&');
				afs.j("api_key=");
				afs.j(StringUtil.P(3, this.clientId));

				this.SendAndWait("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>" + StringUtil.P(1, afs.a()) +
									 "</response>", XmppClient.SaslPlainTags, XmppClient.SaslPlainNamespaces, false);
			} else if (StringUtil.DP(ah, "SASL/X-MESSENGER-OAUTH2")) {
				this.SendAndWait("<auth xmlns=\"urn:ietf:params:xml:ns:xmpp-sasl\" mechanism=\"X-MESSENGER-OAUTH2\">" + this.accessToken + "</auth>",
									 XmppClient.SaslPlainTags, XmppClient.SaslPlainNamespaces, false);
			} else if (StringUtil.DP(ah, "SASL/EXTERNAL")) {
				// EXTERNAL sends only the encoded JID, so no password is involved.
				this.SendAndWait("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='EXTERNAL'>" +
									 StringUtil.y(1, this.GetJid()) + "</auth>",
									 XmppClient.SaslPlainTags, XmppClient.SaslPlainNamespaces, false);
			} else if (StringUtil.DP(ah, "SASL/CRAM-MD5")) {
				this.SendAndWait("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='CRAM-MD5'></auth>",
									 XmppClient.SaslCramTags, XmppClient.SaslCramNamespaces, false);

				byte[] aj;

				// Each challenge is answered with a keyed hash obtained for "hmacmd5", keyed from
				// the password and computed over the challenge. The response is the user name, a
				// space and StringUtil.ni of that hash, encoded. Hash setup errors are wrapped in
				// PgpException.
				while (this.IsCurrentElement("challenge",
					"urn:ietf:params:xml:ns:xmpp-sasl")) {
					string wu = this.document.Rw();
					aj = ConfigurableBase.EmptyBytes;
					try {
						System.Security.Cryptography.KeyedHashAlgorithm WC = BlobHelper.E("hmacmd5");
						BlobHelper.P(WC, StringUtil.nx(this.GetPassword()));

						aj = WC.ComputeHash(StringUtil.x(wu));
					} catch (Exception eix) {
						throw new PgpException(eix);
					}
					string ai;
					ai = this.GetUserName() + " " + StringUtil.ni(aj);

					this.SendAndWait("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>" +
						StringUtil.U(StringUtil.nx(ai)) + "</response>", XmppClient.SaslCramTags, XmppClient.SaslCramNamespaces,
						false);
				}
			}

			if (this.IsCurrentElement("failure", "urn:ietf:params:xml:ns:xmpp-sasl")) {
				throw new PgpException(607, "SASL authentication failed.");
			}

			// A SASL success requires a fresh stream: state is cleared and the stream header sent
			// again, which also reloads bind and session requirements.
			if (this.IsCurrentElement("success", "urn:ietf:params:xml:ns:xmpp-sasl")) {

				this.OnLog(2, "SASL authentication succeeded. Reopening XML streams.");

				// clear out any old state data
				this.ResetStreamState();

				// renegotiate the XML streams
				this.OpenStreams();
			} else {
				throw new PgpException(604,
					"Invalid server response during SASL authentication.");
			}
		}


		/// <summary>
		/// The client's list decides preference, and the server's list only filters it. Example:
		/// with authMethods [SASL/PLAIN, AuthIQ/Digest] and a server offering DIGEST-MD5 and PLAIN,
		/// PLAIN is used. Only the first match is attempted; a failure does not fall through to the
		/// next method.
		/// </summary>
		private void NegotiateAuthentication() {
			int iza;

			for (iza = 0; iza < this.authMethods.Length; iza++) {
				int iz;

				for (iz = 0; iz < this.serverAuthMethods.Count; iz++) {
					if (StringUtil.DP(this.authMethods[iza], (string)this.serverAuthMethods[iz])) {
						if (StringUtil.DP(this.authMethods[iza], "SASL/DIGEST-MD5") ||
								StringUtil.DP(this.authMethods[iza], "SASL/PLAIN") ||
								StringUtil.DP(this.authMethods[iza], "SASL/NTLM") ||
								StringUtil.DP(this.authMethods[iza], "SASL/GSSAPI") ||
								StringUtil.DP(this.authMethods[iza], "SASL/X-FACEBOOK-PLATFORM") ||
								StringUtil.DP(this.authMethods[iza], "SASL/X-MESSENGER-OAUTH2") ||
								StringUtil.DP(this.authMethods[iza], "SASL/EXTERNAL") ||
								StringUtil.DP(this.authMethods[iza], "SASL/CRAM-MD5")) {
							this.AuthenticateSasl(this.authMethods[iza]);
						} else {
							if (StringUtil.DP(this.authMethods[iza], "AuthIQ/Digest") ||
									StringUtil.DP(this.authMethods[iza], "AuthIQ/Plaintext")) {
								// Both flags come from the same method name, so exactly one of
								// them is true.
								this.SendIqAuth(
									StringUtil.DP(this.authMethods[iza], "AuthIQ/Digest"),
									StringUtil.DP(this.authMethods[iza], "AuthIQ/Plaintext"));
							}
						}

						return;
					}
				}
			}

			{
				bool iy, iya;
				int iz;
				string izb;

				iy = false;
				iya = false;

				for (iz = 0; iz < this.authMethods.Length; iz++) {
					if (StringUtil.DP(this.authMethods[iz], "AuthIQ/Digest"))
						iy = true;
					else if (StringUtil.DP(this.authMethods[iz], "AuthIQ/Plaintext"))
						iya = true;
				}

				if (!iy && !iya) {
					izb = "Cannot authenticate using current AuthMethods.";
					throw new PgpException(607, izb);
				}

				this.SendIqAuth(iy, iya);
			}
		}


		// Negotiate compression.  The only supported compression method is "zlib".
		private void NegotiateCompression() {
			int iza;

			for (iza = 0; iza < this.compressionMethods.Count; iza++) {
				if (StringUtil.DP("zlib", (string)this.compressionMethods[iza])) {
					// SendIq ends its wait on any non-iq reply, and the compressor is only created
					// after that. The request itself therefore travels uncompressed and the
					// restarted stream compressed.
					this.SendIq("<compress xmlns='http://jabber.org/protocol/compress'>" +
						"<method>zlib</method></compress>");

					this.compressor = new ZlibStream();

					// clear out any old state data
					this.ResetStreamState();

					// renegotiate the XML streams
					this.OpenStreams();
				}
			}
		}


		/// <summary>
		/// HandleIq's bind branch replaces jid with the JID the server returns. An empty resource
		/// asks the server to choose one.
		/// </summary>
		public void BindResource() {
			string msg1, msg2, msg3, resname;

			msg1 = "<iq type='set' id='" + this.NextIqId() + "'>";

			resname = this.GetResource();

			if (resname.Length > 0)
				msg2 = "<bind xmlns='urn:ietf:params:xml:ns:xmpp-bind'>" +
					"<resource>" + resname + "</resource>" +
					"</bind>";
			else
				msg2 = "<bind xmlns='urn:ietf:params:xml:ns:xmpp-bind'/>";
			msg3 = "</iq>";

			this.SendIq(msg1 + msg2 + msg3);
		}

		public void StartSession() {
			string msg = "<iq type='set' id ='" + this.NextIqId() + "'>" +
				"<session xmlns='urn:ietf:params:xml:ns:xmpp-session'/>" +
				"</iq>";

			this.SendIq(msg);
		}

		public void RequestRoster() {
			this.OnLog(2, "Retrieving roster (buddy list).");
			string msg = "<iq id='" + this.NextIqId() + "' type='get'>" +
				"<query xmlns='jabber:iq:roster'/>" +
				"</iq>";

			this.SendIq(msg);
		}


		public void ApproveSubscription(string id) {
			// Any resource is dropped, so the approval goes to the contact's bare JID.
			id = this.CreateJid(id).BareJid;

			this.SendXml("<presence to='" +
				id +
				"' type='subscribed'/>");

			// subscribe back to see the contact's presence
			this.SendXml("<presence to='" +
				id +
				"'/>");
		}


		public void RejectSubscription(string id) {
			this.SendXml("<presence to='" +
				this.CreateJid(id).BareJid +
				"' type='unsubscribed'/>");
		}


		/// <summary>
		/// aiz must be 0 to 4 because it indexes ShowValues and StatusDescriptions. When
		/// StringUtil.qR flags the text, the standard description is used, e.g. 3 with no text
		/// becomes "Extended Away.". The stanza is only sent while BY() returns true.
		/// </summary>
		public void SetPresence(int aiz, string aja) {
			this.presenceStatus = aiz;

			if (StringUtil.qR(aja)) {
				aja = XmppClient.StatusDescriptions[aiz];
			}

			this.presenceText = aja;

			if (this.BY()) {
				this.SendPresence();
			}
		}


		/// <summary>
		/// Offers a file to the given recipient (XEP-0096 over in-band bytestreams).
		/// </summary>
		public override void SendFile(string ah) {
			bool bo;
			string izd;
			string aiu;
			FileTransfer aiw;
			bool[] aiy;
			string[] ajg;
			string ajh;

			// A transfer needs either a local file name or a send stream; error 610 otherwise.
			if (this.localFile == null || this.localFile.Length <= 0)
				bo = !(this.sendStream == null);
			else
				bo = true;
			if (!bo) {
				throw new PgpException(610, "LocalFile and SendStream cannot both empty.");
			}

			izd = " to='" + this.CreateJid(ah).FullJid + "'";
			aiu = " from='" + this.GetJidSuffix() + "'";
			// Label is the iq request id that the peer's result must echo, and Description is the
			// session id used for si and all later in-band stanzas. Both come from NextIqId, so
			// they differ.
			aiw = new FileTransfer(0);
			aiw.Label = this.NextIqId();
			aiw.Description = this.NextIqId();

			try {
				aiw.OpenForRead(this.localFile, this.sendStream, this.sendStreamName);
			} catch (System.IO.IOException aix) {
				aiw.CloseQuietly(this.eqq);
				throw new PgpException(611, "Cannot send file: " + aix.Message);
			}

			aiy = new bool[]{true};
			ajg = new string[]{aiw.FileName};
			// The offer event may rename the file or cancel it through aiy[0]. A cancel with a
			// name closes the transfer silently, while an empty name after the event closes it and
			// throws 611.
			this.RaiseFileOffer(aiw.Capacity, aiw.Description, ah, ajg, aiw.ModifiedStamp, aiw.Total, aiy);
			aiw.FileName = ajg[0];
			if (!(aiy[0] && aiw.FileName != null && aiw.FileName.Length > 0)) {
				this.CloseTransfer(aiw, null, false, false);
				if (!(aiw.FileName != null && aiw.FileName.Length > 0)) {
					throw new PgpException(611, "Cannot send file: filename cannot be empty.");
				}
			} else {
				string ajk;

				ajk = "<file xmlns='http://jabber.org/protocol/si/profile/file-transfer'";
				ajk += " name='" + this.EscapeXml(aiw.FileName) + "'";
				if (!(aiw.ModifiedStamp == null || aiw.ModifiedStamp.Length <= 0)) {
					ajk += " date='" + aiw.ModifiedStamp + "'";
				}
				ajk += " size='" + aiw.Total + "'/>";
				// Only the in-band bytestream method is offered, so a peer that cannot use it will
				// decline in its result.
				ajh = "<iq type='set' id='" + aiw.Label + "'" +
					izd + aiu +
					"><si xmlns='http://jabber.org/protocol/si' id='" +
					aiw.Description + "' profile='http://jabber.org/protocol/si/profile/file-transfer'>" +
					ajk +
					"<feature xmlns='http://jabber.org/protocol/feature-neg'><x xmlns='jabber:x:data' type='form'><field var='stream-method' type='list-single'><option><value>http://jabber.org/protocol/ibb</value></option></field></x></feature></si></iq>";

				try {
					this.SendXml(ajh);

					lock (this.SyncRoot) {
						// The transfer is only recorded after the offer was sent. The peer's
						// result then reaches HandleStreamInitiation, which opens the in-band
						// stream.
						this.transfers.Add(aiw);
					}
				} catch (PgpException ajb) {
					this.CloseTransfer(aiw, null, false, false);
					throw ajb;
				}
			}
		}


		public override void SetSendStream(BodyStream ah) {
			this.receiveStream = ah;
		}


		/// <summary>
		/// Transfers are dropped first, then the base interrupt runs.
		/// </summary>
		public override void Interrupt() {
			this.CancelFileTransfers();

			base.Interrupt();
		}



		private void CancelFileTransfers() {
			int ahp;

			// CloseQuietly is called for each transfer without close events or close stanzas, and
			// the list is then emptied.
			for (ahp = 0; ahp < this.transfers.Count; ahp++) {
				((FileTransfer)this.transfers[ahp]).CloseQuietly(this.eqq);
			}

			this.transfers.Clear();
		}



		// sets the expected XML response we are waiting for
		private void SetExpected(string[] ah, string[] ao) {
			// UpdateDeadline starts the wait's deadline when the expectation is recorded.
			this.expectedTags = ah;
			this.expectedNamespaces = ao;
			this.awaitingResponse = true;

			this.UpdateDeadline();
		}


		private void CheckIqError() {
			// Only an iq root with type "error" throws, through ThrowIqError; anything else
			// returns quietly.
			this.document.su("/");

			if (this.IsCurrentElement("iq")) {
				string ah;

				ah = this.document.sE("type");
				if (StringUtil.DP(ah, "error")) {
					this.ThrowIqError();
				}
			}
		}

		private string NextIqId() {
			string ajl;

			// The counter is incremented before use, so the first id of each stream is derived
			// from 1. The same StringUtil steps turn it into text, and the result is kept in
			// lastId.
			byte[] ajh = StringUtil.GT(this.iqCounter = this.iqCounter + 1);
			ajl = this.lastId = StringUtil.nR(StringUtil.E(8, ajh));

			return ajl;
		}

		private string NextMessageId() {
			string ajl;

			// Same derivation as NextIqId, but from messageId, which keeps counting across
			// streams.
			byte[] ajh = StringUtil.GT(this.messageId = this.messageId + 1);
			ajl = this.lastId = StringUtil.nR(StringUtil.E(8, ajh));

			return ajl;
		}

		private void SendAndWait(string msg, string ok, string ism, bool ajo) {
			this.SendAndWait(msg, new string[]{ok}, new string[]{ism}, ajo);
		}

		/// <summary>
		/// The expectation is recorded under the same lock before sending, so a reply handled right
		/// after the write already finds awaitingResponse set. The loop ends when a match clears
		/// the flag or BY() turns false.
		/// </summary>
		private void SendAndWait(string msg, string[] ok, string[] ism, bool ajo) {
			lock (this.SyncRoot) {
				// set our expected XML response tags
				this.SetExpected(ok, ism);

				this.SendXml(msg);

				// wait for the response
				while (this.awaitingResponse && this.BY())
					this.WaitUntilDeadline();
			}

			// After a drop, the last stanza is checked first: a stream error throws its own
			// message, and an iq error throws through CheckIqError. Otherwise ajo chooses between
			// resetting state and error 601.
			if (!this.BY() && ok != XmppClient.StreamErrorTags && ism != XmppClient.StreamErrorNamespaces) {
				// the server has closed the connection
				this.document.su("/");
				if (this.IsCurrentElement("stream:error")) {
					this.HandleStreamError(true);
				} else {
					this.CheckIqError();
				}
				if (ajo) {
					this.ResetStreamState();
				} else {
					throw new PgpException(601, "Server disconnected.");
				}
			}

			this.DeadlineTicks = 0;
		}

		/// <summary>
		/// With empty expectations, HandleIncomingXml accepts an iq result whose id equals lastId,
		/// or any root element that is not an iq. Callers generate their id with NextIqId just
		/// before, so lastId names this request.
		/// </summary>
		private void SendIq(string msg) {
			this.SendAndWait(msg, XmppClient.NoResponse, XmppClient.NoResponse, false);
		}


		private void SendXml(string msg) {
			// Errors stored by the receive side are thrown here, so they surface on the caller's
			// next send.
			this.ThrowPendingErrors();

			lock (this.SyncRoot) {
				try {
					this.outgoingParser.YmC(msg);
				} finally {
					this.outgoingParser.YfI();
				}
				// Text is logged with credentials masked and only written while BY() returns true.
				// est is cleared, so the raw text of a stanza is only available between receipt
				// and the next send.
				if (this.BY()) {
					this.OnLog(0, XmppClient.MaskCredentials(msg));

					this.est = "";

					if (this.compressor != null)
						this.wc(this.compressor.L(base.Config.a(msg)));
					else
						this.wc(base.Config.a(msg));
				}
			}
		}

		// keeps authentication data out of the data log
		private static string MaskCredentials(string msg) {
			// Anything starting with <auth or <response, or containing <password> or <digest>, is
			// logged as a fixed placeholder.
			if (msg != null &&
					(msg.StartsWith("<auth ", StringComparison.Ordinal) ||
					msg.StartsWith("<response ", StringComparison.Ordinal) ||
					msg.IndexOf("<password>", StringComparison.Ordinal) >= 0 ||
					msg.IndexOf("<digest>", StringComparison.Ordinal) >= 0)) {
				return "[credentials omitted]";
			}
			return msg;
		}

		/// <summary>
		/// presenceStatus picks the show value, e.g. 4 sends "dnd", and presenceText is used as the
		/// status text.
		/// </summary>
		private void SendPresence() {
			string msg;
			msg = "<presence>" +
				"<show>" + XmppClient.ShowValues[this.presenceStatus] + "</show>" +
				"<status>" + this.presenceText + "</status>" +
				"</presence>";

			this.SendXml(msg);
		}



		// reports a <stream:error> received from the server
		private void HandleStreamError(bool ah) {
			// The error text is the first child's name plus the text of a "str:text" child. For
			// example, a conflict child with text "Replaced" gives "conflict: Replaced" under code
			// 600.
			int ani;
			string ann;

			ani = 600;
			ann = "XMPP protocol error.";

			this.document.su("/");

			if (this.document.RR().Count > 0) {
				this.document.su("[1]");

				ann = this.document.RK();
				this.document.su("..");
			}

			if (this.document.sm("str:text")) {
				this.document.su("str:text");

				ann = (ann.Length > 0 ? ann + ": " : "") + this.document.Rw();
				this.document.su("..");
			}
			this.SetError(new PgpException(ani, ann));

			this.ReportError(this.PendingError);

			// The error is always stored and reported, and is only thrown when ah is true.
			if (ah) {
				this.ThrowPendingErrors();
			}
		}


		private void ThrowIqError() {
			this.HandleIqError(true);
		}

		/// <summary>
		/// Builds "XMPP protocol error" with the code attribute, or for a cancel error with Rx()
		/// equal to 1 the first child's E(), followed by the text. Example: code 404 and text "Not
		/// here" give "XMPP protocol error (404): Not here"; with no text the message ends with
		/// ".".
		/// </summary>
		private void HandleIqError(bool que) {
			string ahp = "XMPP protocol error";
			PgpException aho = null;

			try {
				this.document.su("error");

				string code;
				string type;

				code = this.document.sE("code");
				type = this.document.sE("type");

				if (code.Length > 0) {
					ahp = ahp + " (" + code + ")";
				} else if (type.Equals("cancel") &&
						(this.document.Rx() == 1)) {
					XmlElement ajh;

					ajh = (XmlElement)this.document.RR()[0];
					ahp = ahp + " (" + ajh.E() + ")";
				}

				if (this.document.sm("text")) {
					this.document.su("text");
				}
				{
					string ajh;
					ajh = this.document.Rw();
					if (ajh.Length > 0) {
						ahp = ahp + ": " + ajh;
					} else {
						ahp += ".";
					}

					aho = new PgpException(
						600,
						ahp);
				}
			} catch (PgpException eix) {
				ahp = "XML data is invalid: " + PgpException.c(eix);

				aho = new PgpException(eix,
					603,
					ahp);
			}

			// que chooses between throwing and only reporting; HandlePresence uses reporting so an
			// error presence does not abort processing.
			if (que) {
				throw aho;
			}
			this.ReportError(aho);
		}


		private void ParseStreamFeatures() {
			int ahp;
			int izb;

			// Features are only read for version 1 streams. featuresReceived is set in every case
			// so OpenStreams can stop waiting.
			if (this.streamVersion >= 1) {
				for (ahp = 1; ahp <= this.document.RR().Count; ahp++) {
					this.document.su("[" + ahp + "]");

					if (this.IsCurrentElement("mechanisms", "urn:ietf:params:xml:ns:xmpp-sasl")) {
						for (izb = 1; izb <= this.document.RR().Count && !this.mechanismsLocked; izb++) {
							this.document.su("mechanism[" + izb + "]");
							// Mechanism names get the "SASL/" prefix so they compare directly with
							// authMethods, e.g. PLAIN becomes "SASL/PLAIN".
							this.serverAuthMethods.Add("SASL/" + this.document.Rw());
							this.document.su("..");
						}
					} else if (this.IsCurrentElement("auth", "jabber:iq:auth")) {
						// The legacy auth feature makes both AuthIQ variants available.
						this.serverAuthMethods.Add("AuthIQ/Plaintext");
						this.serverAuthMethods.Add("AuthIQ/Digest");
					} else if (this.IsCurrentElement("bind", "urn:ietf:params:xml:ns:xmpp-bind")) {
						this.bindRequired = true;
					} else if (this.IsCurrentElement("session", "urn:ietf:params:xml:ns:xmpp-session")) {
						this.sessionRequired = true;
					} else if (this.IsCurrentElement("starttls", "urn:ietf:params:xml:ns:xmpp-tls")) {
						// A required starttls fails with 605 when Gc() is false or SSL is set to
						// none. startTlsOffered is only set when Gc() is true.
						if (this.document.sm("required")) {
							if (!this.Gc()) {
								throw new PgpException(605,
									"TLS required but component is operating in plaintext mode.");
							}
							if (this.Gv() == SslNone) {
								throw new PgpException(605,
									"TLS required but SSL has been disabled.");
							}
						}
						if (this.Gc()) {
							this.startTlsOffered = true;
						}
					} else if (this.IsCurrentElement("compression", "http://jabber.org/features/compress")) {
						// Method names are stored as sent; NegotiateCompression only acts on
						// "zlib".
						for (izb = 1; izb <= this.document.RR().Count; izb++) {
							this.document.su("method[" + izb + "]");
							this.compressionMethods.Add(this.document.Rw());
							this.document.su("..");
						}
					}
					this.document.su("..");
				}
			}
			this.featuresReceived = true;
		}


		/// <summary>
		/// An empty namespace skips the namespace test and compares only the element name.
		/// </summary>
		private bool IsCurrentElement(string ani) {
			bool ano;

			ano = this.IsCurrentElement(ani, "");
			return ano;
		}

		private bool IsCurrentElement(string ani, string ask) {
			bool ano;
			if (ask.Length > 0 && !this.document.RB().Equals(ask)) {
				ano = false;
			} else {
				ano = this.document.RK().Equals(ani);
			}
			return ano;
		}

		private bool HasCurrentNamespace(string ah) {
			bool ao;

			ao = this.document.RB().Equals(ah);
			return ao;
		}


		private void StartTls() {
			// Waits for "proceed" before WH() starts TLS on the socket. The stream is then reset
			// and reopened, since earlier features no longer apply.
			this.SendAndWait(
					"<starttls xmlns='urn:ietf:params:xml:ns:xmpp-tls'/>",
					"proceed", "urn:ietf:params:xml:ns:xmpp-tls", false);

			this.OnLog(2, "Starting TLS negotiation.");
			this.WH();
			this.OnLog(2, "TLS negotiation succeeded. Reopening XML streams.");

			// clear out any old state data
			this.ResetStreamState();

			// renegotiate the XML streams
			this.OpenStreams();
		}


		internal override void SetFatalState() {
			this.esa = 3;
		}


		/// <summary>
		/// An error presence is reported without throwing. A subscribe request is answered through
		/// the event's answer flag when sendSubscriptionResponse is set. Any other presence becomes
		/// a show index and a status text for the presence event.
		/// </summary>
		private void HandlePresence() {
			string hf;
			string hg;

			hf = this.document.sE("from");
			hg = this.document.sE("type");

			if (StringUtil.DP(hg, "error"))
				this.HandleIqError(false);
			else {
				if (StringUtil.DP(hg, "subscribe") && this.sendSubscriptionResponse) {
					bool[] ajs = new bool[1];
					this.RaiseSubscribe(hf, ajs);
					if (ajs[0])
						this.ApproveSubscription(hf);
					else
						this.RejectSubscription(hf);
				} else {
					// parse the status
					int ajt;

					// Without a type the default is 1 (available); any other type starts at 0
					// (offline). Example: type "unavailable" gives 0 and "Offline."; a show of
					// "away" gives 2 and "Away.".
					int _in = (hg.Length <= 0 ?
						1 : 0);
					int izd;
					string her = "";	// status
					string hd;

					izd = this.document.RR().Count;

					for (ajt = 1; ajt <= izd; ajt++) {
						this.document.su("[" + ajt + "]");

						hd = this.document.RK();

						if (StringUtil.DP(hd, "show")) {
							string he;
							he = this.document.Rw();

							int hh;

							for (hh = 0; hh < XmppClient.ShowValues.Length; hh++) {
								if (StringUtil.DP(he, XmppClient.ShowValues[hh])) {
									_in = hh;
									// A show description is only used when no status text has been
									// read yet, so a status child overrides it whatever their
									// order. For example, show "away" with status "Lunch" gives 2
									// and "Lunch".
									if (her.Length == 0)
										her = XmppClient.StatusDescriptions[hh];
								}
							}
						} else {
							if (StringUtil.DP(hd, "status")) {
								her = this.document.Rw();
							}
						}
						this.document.su("..");
					}

					if (her.Length == 0)
						her = XmppClient.StatusDescriptions[_in];

					this.RaisePresence(hf, _in, her);
				}
			}
		}

		private void HandleMessage() {
			string him;
			string hij;
			string hik;
			string ili;

			him = this.document.sE("from");
			hij = this.document.sE("to");
			hik = this.document.sE("id");
			ili = this.document.sE("type");

			int forEnd = 0;
			for (int for_ = 0; for_ < XmppClient.MessageTypes.Length; for_++) {
				// The first matching type wins, and an unknown or missing type keeps index 0
				// ("normal").
				if (StringUtil.DP(ili, XmppClient.MessageTypes[for_])) {
					forEnd = for_;
					break;
				}
			}

			string ilj = "";
			if (forEnd == 4) {
				this.document.su("error");

				int izb = 700;

				try {
					// A code that is not a number keeps the default 700; an empty code takes the
					// same path.
					izb = int.Parse(this.document.sE("code"));
				} catch (FormatException) {
					// non-numeric codes keep the default
				}

				string ilk = this.document.Rv();

				this.OnError(izb, ilk);

				// The code is wrapped in commas to match fireAsMessageCodes, e.g. 404 becomes
				// ",404,". Error messages reach the message event only when their code is listed
				// there.
				ilj = "," + izb + ",";
			}

			// error messages are fired as messages only for the configured codes
			if (!(forEnd == 4 && (ilj.Length <= 0 || this.fireAsMessageCodes.IndexOf(ilj, StringComparison.Ordinal) < 0))) {
				string ill = "";
				string ilm = "";
				string ilp = "";
				string ilq = "";

				TextBuilder ilr;
				int ils;
				int ilt;

				ilr = new TextBuilder();

				ils = this.document.RR().Count;
				for (ilt = 1; ilt <= ils; ilt++) {
					// The absolute path re-anchors each step at the message root, so earlier
					// handling cannot shift the child index.
					this.document.su("/message/[" + ilt + "]");

					string iln = this.document.RK();

					if (StringUtil.DP(iln, "body")) {
						ilp = this.document.Rw();
					} else if (StringUtil.DP(iln, "thread")) {
						ilm = this.document.Rw();
					} else if (StringUtil.DP(iln, "html")) {
						ilq = this.document.RL();
					} else if (StringUtil.DP(iln, "subject")) {
						ill = this.document.Rw();
					} else if (this.receiptsEnabled && this.IsCurrentElement("received", "urn:xmpp:receipts")) {
						this.receiptId = this.document.sE("id");
					} else if (this.receiptsEnabled && this.IsCurrentElement("request", "urn:xmpp:receipts")) {
						this.SendXml("<message from='" +
							hij + "' " +
							"to='" +
							him + "' " +
							"id='XMPPMessage" +
							this.NextMessageId() +
							"'>" +
							"<received xmlns='urn:xmpp:receipts' id='" +
							hik +
							"'/>" +
							"</message>");
					} else if (this.IsCurrentElement("delay", "urn:xmpp:delay")) {
						// XEP-0203
						this.delayTimestamp = this.document.sE("stamp");
					} else {
						// Children the client does not handle are collected and passed as the
						// message event's last argument.
						ilr.YIA(this.document.RL());
					}
				}

				// messageRaw comes from est, the text HandleIncomingXml stored for this stanza,
				// and is only visible while the event runs. Afterwards it is cleared together with
				// the receipt id and delay timestamp.
				lock (this.SyncRoot) {
					this.messageRaw = this.est;
					this.RaiseMessage(hik, him, forEnd, ill, ilm, ilp, ilq, ilr.g());
					this.messageRaw = "";
					this.receiptId = "";
					this.delayTimestamp = "";
				}
			}
		}

		/// <summary>
		/// The event runs first and can claim the stanza through ajt[0], in which case nothing else
		/// happens. An error iq closes any transfer with that request id, without sending a close,
		/// and then throws. Other iqs are dispatched on their first child.
		/// </summary>
		private void HandleIq() {
			string hj;
			string hk;
			string hf;
			bool[] ajt;
			bool izd;

			hj = this.document.sE("id");
			hk = this.document.sE("type");
			hf = this.document.sE("from");

			ajt = new bool[1];
			this.RaiseSubscriptionRequest(this.est, hj, hf, hk, ajt);
			if (!ajt[0]) {
				if (StringUtil.DP(hk, "error")) {
					this.CloseTransfer(this.FindTransfer(hj, false, -1), hf, false, false, false);
					this.ThrowIqError();
				}

				// izd records that a branch already sent its own reply, so no generic result is
				// added below.
				izd = false;
				try {
					if (this.document.RR().Count > 0) {
						this.document.su("[1]");

						if (this.IsCurrentElement("query", "jabber:iq:roster")) {
							this.HandleRoster(hk);
						} else if (this.IsCurrentElement("query", "jabber:iq:register")) {
							this.ParseRegistrationFields();
						} else if (this.IsCurrentElement("bind", "urn:ietf:params:xml:ns:xmpp-bind")) {
							this.document.su("jid");
							// The bind result carries the full JID assigned by the server, which
							// replaces the local one.
							this.SetJidParts(this.document.Rw(), "", "");
						} else if (this.IsCurrentElement("query", "http://jabber.org/protocol/disco#info")) {
							this.HandleDiscoInfo(hj, hk, hf);
						} else if (this.IsCurrentElement("ping", "urn:xmpp:ping")) {
							// XEP-0199
							izd = true;
							this.SendXml("<iq from='" +
								this.GetJidSuffix() +
								"' to='" +
								((hf.Length > 0) ? hf : this.GetDomain()) +
								"' id='" +
								hj +
								"' type='result'/>");
						} else if (this.IsCurrentElement("si", "http://jabber.org/protocol/si")) {
							// XEP-0096
							izd = true;
							this.HandleStreamInitiation(hj, hk, hf);
						} else if (this.HasCurrentNamespace("http://jabber.org/protocol/ibb")) {
							// XEP-0047
							izd = true;
							this.HandleIbb(hj, hf);
						}
					}
				} catch (Exception) {
					// When a handler throws, a "set" request with an id is answered with an error
					// iq and the exception is swallowed.
					if (StringUtil.DP(hk, "set") && hj.Length > 0) {
						this.SendXml("<iq from='" +
							this.GetJidSuffix() +
							"' to='" +
							this.GetDomain() +
							"' id='" +
							hj +
							"' type='error'/>");
					}
					return;
				}

				// A result not handled above may acknowledge an outgoing transfer step. The Label
				// search finds the transfer and sends its next chunk.
				if (StringUtil.DP(hk, "result")) {
					if (!izd) {
						// acknowledgement of an outgoing transfer step
						FileTransfer dez = this.FindTransfer(hj, false, 0);
						if (dez != null) {
							this.SendNextChunk(dez, hf);
						}
					}
				} else {
					// A "set" no branch answered still gets an empty result, so the sender is not
					// left waiting.
					if (!izd && StringUtil.DP(hk, "set") &&
							(hj.Length > 0)) {
						this.SendXml("<iq from='" +
							this.GetJidSuffix() +
							"' to='" +
							this.GetDomain() +
							"' id='" +
							hj +
							"' type='result'/>");
					}
				}
			}
		}

		/// <summary>
		/// Reads up to blockSize bytes and sends them as one in-band data iq. A fresh Label per
		/// chunk lets the peer's result find the transfer again. Example: blockSize 4096 and a
		/// 10000-byte file give chunks of 4096, 4096 and 1808 bytes, then a read of 0 closes the
		/// transfer as successful.
		/// </summary>
		private void SendNextChunk(FileTransfer aja, string izd) {
			byte[] izb = new byte[this.blockSize];

			try {
				int ajt = aja.ReadChunk(izb);

				if (ajt > 0) {
					bool[] ajb;
					string ajl;
					ajb = new bool[1];
					this.RaiseFileData(aja.Capacity, aja.Description, aja.FileName, aja.BytesTransferred, aja.GetProgress(), ConfigurableBase.EmptyBytes, ajb);

					// The data event can cancel the transfer; it is then closed as unsuccessful
					// and a close is sent to the peer.
					if (ajb[0]) {
						this.CloseTransfer(aja, izd, false, true);
						return;
					}

					aja.Label = this.NextIqId();
					ajl = "<iq from='" +
						this.GetJidSuffix() +
						"' to='" +
						((izd.Length > 0) ? izd : this.GetDomain()) +
						"' id='" +
						aja.Label +
						"' type='set'><data xmlns='http://jabber.org/protocol/ibb' " +
						"sid='" + aja.Description + "' seq='" + aja.Sequence + "'>" +
						StringUtil.nR(StringUtil.c(izb, 0, ajt, false)) +
						"</data></iq>";
					aja.Sequence++;

					this.SendXml(ajl);
				} else {
					this.CloseTransfer(aja, izd, true, true);
				}
			} catch (System.IO.IOException exception_0) {
				this.CloseTransfer(aja, izd, false, true);
				this.OnError(611, "Read file error: " + PgpException.c(exception_0));
			}
		}

		/// <summary>
		/// Handles open, data and close for an incoming transfer found by sid. Every path that does
		/// not return early ends with a result iq to the sender. An unknown sid is reported as 612
		/// and answered with item-not-found.
		/// </summary>
		private void HandleIbb(string hk, string hf) {
			string izb;
			FileTransfer aja;

			if (hf == null || hf.Length <= 0) {
				hf = this.GetDomain();
			}

			aja = this.FindTransfer(this.document.sE("sid"), true, 1);
			if (aja == null) {
				this.OnError(612, "XMPP file transfer protocol error: Unknown file transfer session.");
				this.SendIqError(hk, hf, "item-not-found");
				return;
			}

			if (this.IsCurrentElement("open")) {
				try {
					// Writes go to the receive folder or stream, honoring the overwrite setting. A
					// failure is answered with not-acceptable and reported with its own code.
					aja.OpenForWrite(this.receiveFolder, this.receiveStream, this.overwrite);
				} catch (PgpException aix) {
					this.SendIqError(hk, hf, "not-acceptable");
					this.CloseTransfer(aja, hf, false, false);
					this.OnError(aix.w(), aix.N());
					return;
				}
			} else if (this.IsCurrentElement("data")) {
				byte[] ajh = StringUtil.x(this.document.Rw());

				bool[] aji = new bool[1];
				// The event gets the running total including this chunk, and the chunk bytes only
				// when no output stream is attached. Setting aji[0] rejects the data and closes
				// the transfer.
				this.RaiseFileData(aja.Capacity, aja.Description, aja.FileName, aja.BytesTransferred + ajh.Length, aja.GetPercent(aja.BytesTransferred + ajh.Length), (aja.OutputStream == null) ? ajh : ConfigurableBase.EmptyBytes, aji);
				if (aji[0]) {
					this.SendIqError(hk, hf, "not-acceptable");
					this.CloseTransfer(aja, hf, false, false);
					return;
				}

				try {
					aja.WriteChunk(ajh);
				} catch (System.IO.IOException ajk) {
					this.SendIqError(hk, hf, "not-acceptable");
					this.CloseTransfer(aja, hf, false, false);
					this.OnError(611, "Write file error: " + PgpException.c(ajk));
					return;
				}
			}
			else if (this.IsCurrentElement("close"))
			{
				// A close from the peer ends the transfer as successful, subject to the byte count
				// check in CloseTransfer.
				this.CloseTransfer(aja, hf, true, true);
			}

			izb = "<iq from='" +
				this.GetJidSuffix() +
				"' to='" +
				hf +
				"' id='" +
				hk +
				"' type='result'/>";
			this.SendXml(izb);
		}

		private void CloseTransfer(FileTransfer izd, string ahp, bool aiu, bool izb) {
			this.CloseTransfer(izd, ahp, aiu, izb, true);
		}

		/// <summary>
		/// An active transfer is marked inactive and, when sendClose is set, gets a close iq under
		/// a new id; send errors are ignored. A stream close failure clears success and is rethrown
		/// when izb is set. The close event always runs, reporting success only when aiu holds and
		/// all Total bytes were transferred, and the transfer is removed from the list.
		/// </summary>
		private void CloseTransfer(FileTransfer izd, string ahp, bool aiu, bool izb, bool sendClose) {
			string izj;

			if (izd != null) {
				try {
					if (izd.IsActive) {
						izd.IsActive = false;
						izd.Label = this.NextIqId();

						if (sendClose) {
							izj =
								"<iq from='" + this.GetJidSuffix() + "' to='" + ((ahp.Length > 0) ? ahp : this.GetDomain()) +
								"' id='" + izd.Label + "' type='set'><close xmlns='http://jabber.org/protocol/ibb' sid='" + izd.Description + "'/></iq>";
							this.SendXml(izj);
						}
					}
				} catch (PgpException) {
				}
				try {
					try {
						izd.CloseStreams(this.eqq);
					} catch (System.IO.IOException exception_0) {
						aiu = false;
						if (izb) {
							throw new PgpException(exception_0);
						}
					}
				} finally {
					this.RaiseFileClose(izd.Capacity, izd.Description, izd.FileName, aiu && (izd.BytesTransferred >= izd.Total));
					lock (this.SyncRoot) {
						if (this.transfers.Contains(izd)) {
							this.transfers.BJ(izd);
						}
					}
				}
			}
		}

		// finds a transfer by request id, or by session id when bySession is set
		private FileTransfer FindTransfer(string aji, bool bySession, int direction) {
			for (int izb = 0; izb < this.transfers.Count; ++izb) {
				FileTransfer ajh = (FileTransfer)this.transfers[izb];
				if (!bySession && ajh.Label.Equals(aji) && (direction == -1 || ajh.Capacity == direction))
					return ajh;
				if (bySession && ajh.Description.Equals(aji) && (direction == -1 || ajh.Capacity == direction))
					return ajh;
			}

			return null;
		}

		// XEP-0096 stream initiation
		private void HandleStreamInitiation(string hk, string hj, string hf) {
			FileTransfer aiw;
			string izj;

			if (hf == null || hf.Length <= 0) {
				hf = this.GetDomain();
			}

			if (StringUtil.DP(hj, "set")) {
				aiw = new FileTransfer(1);
				aiw.Description = this.document.sE("id");
				if (!this.document.sz("/iq/si/file")) {
					this.SendIqError(hk, hf, "");
				} else {
					// Only the last path component of the offered name is kept, so a name cannot
					// point outside the receive folder.
					aiw.FileName = XmppClient.GetBaseFileName(this.document.sE("name"));
					aiw.ModifiedStamp = this.document.sE("date");
					aiw.Label = hk;
					aiw.Total = StringUtil.Ga(this.document.sE("size"));
					if (!this.document.sz("/iq/si/feature/x/field")) {
						this.OnError(611, "XMPP file transfer protocol error: Miss field element.");
						this.SendIqError(hk, hf, "");
					} else if (this.document.RL().IndexOf("http://jabber.org/protocol/ibb", StringComparison.Ordinal) < 0) {
						this.OnError(611, "XMPP file transfer protocol error: Cannot found IBB protocol.");
						this.SendIqError(hk, hf, "service-unavailable");
					} else {
						string[] ajg = new string[]{aiw.FileName};
						bool[] aiy = new bool[]{true};
						this.RaiseFileOffer(aiw.Capacity, aiw.Description, hf, ajg, aiw.ModifiedStamp, aiw.Total, aiy);
						aiw.FileName = ajg[0];
						// A declined offer or an emptied file name is answered with
						// not-acceptable, and an empty name also throws 611.
						if (!(aiy[0] && aiw.FileName != null && aiw.FileName.Length > 0)) {
							this.SendIqError(hk, hf, "not-acceptable");
							this.CloseTransfer(aiw, hf, false, false);
							if (!(aiw.FileName != null && aiw.FileName.Length > 0)) {
								throw new PgpException(611, "Cannot send file: filename cannot be empty.");
							}
						} else {
							izj = "<iq type='result' id='" + hk +
								"' to='" + hf +
								"' from='" + this.GetJidSuffix() +
								"'><si xmlns='http://jabber.org/protocol/si'><feature xmlns='http://jabber.org/protocol/feature-neg'><x xmlns='jabber:x:data' type='submit'><field var='stream-method'><value>http://jabber.org/protocol/ibb</value></field></x></feature></si></iq>";
							this.SendXml(izj);

							lock (this.SyncRoot) {
								this.transfers.Add(aiw);
							}
						}
					}
				}
			} else if (StringUtil.DP(hj, "result")) {
				aiw = this.FindTransfer(hk, false, 0);
				if (aiw == null) {
					this.OnError(612, "XMPP file transfer protocol error: Unknown file transfer session.");
					this.SendIqError(hk, hf, "item-not-found");
				} else if (!(this.document.sz("/iq/si/feature/x/field") &&
						this.document.RL().IndexOf("http://jabber.org/protocol/ibb", StringComparison.Ordinal) >= 0)) {
					this.SendIqError(hk, hf, "service-unavailable");
					this.OnError(611, "Unsupported file transfer protocol.");
					this.CloseTransfer(aiw, hf, false, true);
				} else {
					// The open request gets a new Label, and the peer's result to it triggers the
					// first SendNextChunk in HandleIq.
					aiw.Label = this.NextIqId();
					izj = "<iq type='set' id='" + aiw.Label +
						"' to='" + hf +
						"' from='" + this.GetJidSuffix() +
						"'><open xmlns='http://jabber.org/protocol/ibb' sid='" + aiw.Description +
						"' block-size='" + this.blockSize +
						"'/></iq>";
					this.SendXml(izj);
					aiw.IsActive = true;
				}
			}
		}

		// reduces an offered file name to its last path component
		private static string GetBaseFileName(string name) {
			// The cut is made after the last '/', '\' or ':'. Example: "dir\sub:a.txt" gives
			// "a.txt", and "dir/.." gives "", which the offer logic then treats as an unusable
			// name.
			if (name == null) {
				return "";
			}
			int sep = Math.Max(Math.Max(name.LastIndexOf('/'), name.LastIndexOf('\\')), name.LastIndexOf(':'));
			name = name.Substring(sep + 1);
			if (name.Equals(".") || name.Equals("..")) {
				return "";
			}
			return name;
		}

		private void SendIqError(string hk, string hf, string ahp) {
			string izb;

			izb = "<iq from='" +
				this.GetJidSuffix() +
				"' to='" +
				hf +
				"' id='" +
				hk +
				"' type='error'>";
			// With an empty condition the error iq has no error child.
			if (ahp != null && ahp.Length > 0) {
				izb += "<error type='cancel'><" +
					ahp +
					" xmlns='urn:ietf:params:xml:ns:xmpp-stanzas'/></error>";
			}
			izb += "</iq>";

			this.SendXml(izb);
		}

		// answers service discovery requests
		private void HandleDiscoInfo(string hk, string hj, string hf) {
			string izj;
			// Only "get" requests are answered. The receipts feature is listed only when receipts
			// are enabled.
			if (StringUtil.DP(hj, "get")) {
				izj = "<iq type='result' id='" +
					hk +
					"' to='" +
					((hf.Length > 0) ? hf : this.GetDomain()) +
					"' from='" +
					this.GetJidSuffix() +
					"'><query xmlns='http://jabber.org/protocol/disco#info'>" +
					"<feature var='http://jabber.org/protocol/disco#info'/>" +
					"<feature var='http://jabber.org/protocol/si/profile/file-transfer'/>" +
					"<feature var='http://jabber.org/protocol/ibb'/>" +
					"<feature var='urn:xmpp:jingle:1'/>";

				if (this.receiptsEnabled) {
					izj += "<feature var='urn:xmpp:receipts'/>";
				}

				izj += "</query></iq>";

				this.SendXml(izj);
			}
		}

		private void HandleRoster(string hj) {
			int ahp;
			int izb;

			ahp = this.document.RR().Count;
			// A "result" replaces the whole buddy list, while a "set" (a roster push) updates
			// entries one by one. The roster end event fires in both cases.
			if (StringUtil.DP(hj, "result")) {
				this.buddies.Clear();
			}
			for (izb = 0; izb < ahp; izb++) {
				Presence ajh;

				ajh = this.ParseRosterItem(izb);

				if (StringUtil.DP(hj, "result")) {
					this.buddies.Add(ajh);
				} else if (StringUtil.DP(hj, "set")) {
					this.UpdateBuddy(ajh);
				}
			}

			this.RaiseRosterEnd();
		}

		private Presence ParseRosterItem(int izb) {
			Presence aji;
			string ajh;

			aji = new Presence(this);
			// izb is zero-based and the path index one-based, so item 0 is read as "[1]". Any
			// child other than an item fails with 603.
			this.document.su("[" + (izb + 1) + "]");

			if (!this.IsCurrentElement("item")) {
				ajh = "XML data is invalid: expected \"item\" tag but found \"" +
					this.document.RK() + "\".";

				throw new PgpException(603, ajh);
			}

			// The attributes are stored as shown: name in Show, ask in Group and nickname in
			// Status. Group children are joined with commas into Nickname, e.g. "Friends" and
			// "Work" give "Friends,Work".
			aji.Address = this.CreateJid(this.document.sE("jid"));
			aji.Show = this.document.sE("name");
			aji.Group = this.document.sE("ask");
			aji.Status = this.document.sE("nickname");

			{
				string subscription;
				int aizb;

				subscription = this.document.sE("subscription");

				for (aizb = 0; aizb < XmppClient.SubscriptionValues.Length; aizb++) {
					if (StringUtil.DP(subscription, XmppClient.SubscriptionValues[aizb])) {
						// An unmatched subscription value leaves ico at its default.
						aji.ico = aizb;
					}
				}
			}

			{
				int iz, aiza;
				aiza = this.document.RR().Count;
				for (iz = 1; iz <= aiza; iz++) {
					this.document.su("[" + iz + "]");

					if (!this.IsCurrentElement("group")) {
						ajh = "XML data is invalid: expected \"group\" tag but found \"" +
							this.document.RK() + "\".";

						throw new PgpException(603, ajh);
					}

					aji.Nickname = aji.Nickname + ((iz > 1) ? "," : "") +
						this.document.Rw();
					this.document.su("..");
				}
			}

			this.document.su("..");

			return aji;
		}

		private void UpdateBuddy(Presence izd) {
			int izb;

			// Finds the entry that Equals the pushed item, with izb ending at the count when none
			// does.
			for (izb = 0; izb < this.GetBuddyCount(); izb++) {
				if (this.GetBuddy(izb).Equals(izd))
					break;
			}

			// A non-remove push adds a placeholder slot for a new entry, stores the item and
			// notifies. A remove of an unknown entry is ignored; a known one is stored and
			// notified before it is deleted, so the handler still sees it at that index.
			if (izd.ico != 4) {
				if (izb == this.GetBuddyCount()) {
					this.buddies.Add(new Presence(this));
				}

				this.SetBuddy(izb, izd);
				this.NotifyBuddyChanged(izb);
			} else {
				if (izb == this.buddies.Count) {
					return;
				}
				this.SetBuddy(izb, izd);
				this.NotifyBuddyChanged(izb);
				this.buddies.RemoveAt(izb);
			}
		}


		// digest for jabber:iq:auth
		private string ComputeDigest() {
			string x;

			{
				byte[] ajh;

				// The digest covers the stream id from the current header plus the password. It
				// has to be computed on the stream the auth request uses, which is why
				// ResetStreamState clears the id.
				ajh = StringUtil.nx(this.streamId + this.password);
				ajh = StringUtil.E(7, ajh);
				ajh = StringUtil.E(8, ajh);
				x = StringUtil.nR(ajh);
			}

			return x;
		}


		/// <summary>
		/// Called when the socket has new data.
		/// </summary>
		public override void ReceiveData(byte[] b, bool eh) {
			// Bytes are decompressed first when compression is active, then decoded and parsed.
			// Errors are stored with SetError and thrown by the next SendXml.
			try {
				// push it through the decompressor
				if (this.compressor != null)
					b = this.compressor.i(b, 0, b.Length);
				// push the response through the XML parser
				this.incomingParser.YmC(base.Config.T(b));
			} catch (PgpException eix) {
				this.SetError(eix);
			}
		}

		public void HandleStreamHeader(string ahp) {
			this.OnLog(1, ahp);

			this.streamId = this.incomingParser.sE("id");
			{
				string izb;

				// A header without version "1.0" means no features element will come, so both
				// AuthIQ methods are assumed and featuresReceived is set here.
				izb = this.incomingParser.sE("version");
				if (izb.Equals("1.0")) {
					this.streamVersion = 1;
				} else {
					this.serverAuthMethods.Add("AuthIQ/Plaintext");
					this.serverAuthMethods.Add("AuthIQ/Digest");
					this.featuresReceived = true;
				}
			}

			this.streamHeaderReceived = true;
		}

		public void HandleStreamEnd(string ahp) {
			this.OnLog(1, ahp);

			// A closing tag from the server also closes the outgoing stream.
			this.CloseStream();
		}

		/// <summary>
		/// Stores and loads the stanza, decides whether it is the awaited reply, dispatches it by
		/// root tag, ends a matching wait and pulses SyncRoot. Errors from an awaited reply go to
		/// SetError so the waiting caller sees them; others are only reported.
		/// </summary>
		public void HandleIncomingXml(string ahp) {
			this.est = ahp;
			this.OnLog(1, ahp);
			this.document.D(ahp, true);

			string ajh = this.document.RK();
			string parent = this.document.Rh();
			string ns = this.document.RB();

			bool wa = false;
			if (this.awaitingResponse) {
				if ((this.expectedTags != null && this.expectedTags.Length > 0) ||
					(this.expectedNamespaces != null && this.expectedNamespaces.Length > 0)) {
					int _in = 0;
					// Namespace i and tag i are compared together. Example: with SaslPlainTags, a
					// <failure> in the SASL namespace matches at index 1.
					while (_in < this.expectedNamespaces.Length && !wa) {
						if (StringUtil.DP(ns, this.expectedNamespaces[_in])) {
							wa = StringUtil.DP(ajh, this.expectedTags[_in]);
						}
						++_in;
					}
				} else {
					this.document.su("/");

					if (this.IsCurrentElement("iq")) {
						string id, type;
						id = this.document.sE("id");
						type = this.document.sE("type");

						wa = StringUtil.DP(id, this.lastId) && StringUtil.DP(type, "result");
					} else {
						wa = true;
					}
				}
			}

			try {
				if (StringUtil.DP(ajh, "stream:features")) {
					this.ParseStreamFeatures();
				} else if (StringUtil.DP(ajh, "presence")) {
					this.HandlePresence();
				} else if (StringUtil.DP(ajh, "message")) {
					this.HandleMessage();
				} else if (StringUtil.DP(ajh, "iq")) {
					this.HandleIq();
				} else if (StringUtil.DP(ajh, "stream:error") && !wa) {
					this.HandleStreamError(false);
				} else if (StringUtil.DP(parent, "stream:stream")) {
					string ani;

					ani = "XML data is invalid: encountered unknown root element tag \"" +
						this.document.RK() + "\".";
					this.SetError(new PgpException(603, ani));
				}
			} catch (PgpException eix) {
				if (wa) {
					this.SetError(eix);
				} else {
					this.ReportError(eix);
				}
			}

			if (this.awaitingResponse && wa) {
				// we got what we were expecting
				this.expectedTags = this.expectedNamespaces = null;
				this.awaitingResponse = false;
			}

			// Wakes every thread blocked in SendAndWait or OpenStreams so they re-check their
			// conditions.
			SystemUtil.PulseAll(this.SyncRoot);
		}


		/// <summary>
		/// These forwarders do nothing while no IXmppEvents sink is set.
		/// </summary>
		public void NotifyBuddyChanged(int ahp) {
			if (this.xmppEvents != null)
				this.xmppEvents.B(ahp);
		}


		public override void OnUpdate(string ajp, int aiz, string fh, string aja) {
			if (this.xmppEvents != null)
				this.xmppEvents.d(ajp, aiz, fh);
		}

		/// <summary>
		/// Only status 0 is filtered. Without implicit SSL the first one is forwarded and later
		/// ones dropped; with implicit SSL the first is dropped, the second forwarded and the rest
		/// dropped.
		/// </summary>
		public override void OnStatusChange(int ahp, string ajp) {
			if (ahp == 0) {
				switch (this.connectState) {
					case 0:
						this.connectState = 3;
						break;

					case 2:
						this.connectState = 3;
						break;

					case 1:
						this.connectState = 2;
						return;

					case 3:
						return;
				}
			}

			if (this.xmppEvents != null)
				this.xmppEvents.J(ahp, ajp);
		}

		/// <summary>
		/// Releases the decompressor so a later connection starts uncompressed.
		/// </summary>
		public override void OnDisconnected(int ahp, string ajp) {
			// release the decompressor
			if (this.compressor != null) {
				this.compressor.L();
				this.compressor = null;
			}

			if (this.xmppEvents != null)
				this.xmppEvents.B(ahp, ajp);
		}

		public override void OnStreamReset() {
			if (this.xmppEvents != null)
				this.xmppEvents.C();
		}

		public override void OnError(int code, string description) {
			if (this.xmppEvents != null)
				this.xmppEvents.V(code, description);
		}

		/// <summary>
		/// The sender text is split into local part, domain and resource before the message event
		/// is raised.
		/// </summary>
		public void RaiseMessage(string id, string ha, int cl, string bd, string sj,
				string msg, string html, string fh) {

			Jid clientAddr;

			if (this.xmppEvents != null) {
				clientAddr = new Jid(ha);

				this.xmppEvents.m(id, clientAddr.LocalPart, clientAddr.Domain, clientAddr.Resource, cl,
					bd, sj, msg, html, fh);
			}
		}


		public override void OnLog(int errorCode, string errorDescription) {
			if (this.xmppEvents != null)
				this.xmppEvents.z(errorCode, errorDescription);
		}

		public void RaiseSubscriptionRequest(string jk, string fh, string hp, string ha, bool[] cancel) {
			if (this.xmppEvents != null)
				this.xmppEvents.n(jk, fh, hp, ha, cancel);
		}


		public void RaiseRosterEnd() {
			if (this.xmppEvents != null)
				this.xmppEvents.S();
		}


		public void RaisePresence(string ha, int mood, string sessionid) {
			Jid pa;

			if (this.xmppEvents != null) {
				pa = new Jid(ha);

				this.xmppEvents.f(pa.LocalPart, pa.Domain, pa.Resource, mood, sessionid);
			}
		}


		public void RaiseSubscribe(string ha, bool[] cancel) {
			Jid clientAddr;

			if (this.xmppEvents != null) {
				clientAddr = new Jid(ha);

				this.xmppEvents.q(clientAddr.LocalPart, clientAddr.Domain, cancel);
			}
		}


		public void RaiseFileOffer(int ma, string jrc, string fh, string[] ud, string ajo, long usf, bool[] uda) {
			Jid clientAddr;

			if (this.xmppEvents != null) {
				clientAddr = new Jid(fh);

				this.xmppEvents.m(ma, jrc, clientAddr.LocalPart, clientAddr.Domain, clientAddr.Resource, ud,
				ajo, usf, uda);
			}
		}

		public void RaiseFileData(int ma, string jrc, string fh, long wai, int bf, byte[] rs, bool[] wbh) {

			if (this.xmppEvents != null) {
				this.xmppEvents.Y(ma, jrc, fh, wai, bf, rs, wbh);
			}
		}


		public void RaiseFileClose(int ma, string jrc, string fh, bool rm) {
			if (this.xmppEvents != null) {
				this.xmppEvents.n(ma, jrc, fh, rm);
			}
		}

		/// <summary>
		/// Replaces the five XML special characters with entities, e.g. "a&lt;b&amp;c" becomes
		/// "a&amp;lt;b&amp;amp;c".
		/// </summary>
		private string EscapeXml(string s) {
			TextBuilder ot;
			int hmj;
			char wkm;

			ot = new TextBuilder();

			for (hmj = 0; hmj < s.Length; hmj++){
				wkm = s[hmj];
				switch(wkm) {
					case '<':
						ot.YIA("&lt;");
						break;
					case '>':
						ot.YIA("&gt;");
						break;
					case '\'':
						ot.YIA("&apos;");
						break;
					case '\"':
						ot.YIA("&quot;");
						break;
					case '&':
						ot.YIA("&amp;");
						break;
					default:
						ot.YIA(wkm);
						break;
				}
			}

			return ot.g();
		}


		/// <summary>
		/// A null target builder is ignored, so the HTML callbacks can run with textOutput or
		/// htmlOutput unset.
		/// </summary>
		private static void AppendTo(TextBuilder wfs, string file) {
			if (wfs != null) {
				wfs.YIA(file);
			}
		}

		private static void AppendTo(TextBuilder wfs, char file) {
			if (wfs != null) {
				wfs.YIA(file);
			}
		}

		// character data of HTML content: plain text and re-escaped HTML
		public void WriteText(string cbca) {
			bool f1 = false;
			char wuh;
			int hmj;
			char wkm;

			if (this.lastText.Length > 0) {
				wuh = this.lastText[this.lastText.Length - 1];
				if (wuh == ' ' || wuh == '\n') {
					f1 = true;
				}
			}

			for (hmj = 0; hmj < cbca.Length; hmj++) {
				wkm = cbca[hmj];
				switch(wkm) {
					case '\t':
					case '\n':
					case '\r':
					case ' ':
						XmppClient.AppendTo(this.htmlOutput, wkm);
						if (this.preformatted) {
							XmppClient.AppendTo(this.textOutput, wkm);
						} else {
							if (f1) {
								break;
							}
							XmppClient.AppendTo(this.textOutput, ' ');
						}

						f1 = true;
						break;
					// The marker characters from ResolveEntity are turned back into the literal
					// character for the text output and the matching entity for the HTML output.
					case '\u0001':
						XmppClient.AppendTo(this.textOutput, '<');
						f1 = false;
						XmppClient.AppendTo(this.htmlOutput, "&lt;");

						break;
					case '\u0002':
						XmppClient.AppendTo(this.textOutput, '>');
						f1 = false;
						XmppClient.AppendTo(this.htmlOutput, "&gt;");

						break;
					case '\u0003':
						XmppClient.AppendTo(this.textOutput, '&');
						f1 = false;
						XmppClient.AppendTo(this.htmlOutput, "&amp;");

						break;
					case '\u0004':
						XmppClient.AppendTo(this.textOutput, ' ');
						f1 = true;
						XmppClient.AppendTo(this.htmlOutput, "&nbsp;");

						break;
					case '\u0005':
						XmppClient.AppendTo(this.textOutput, '\"');
						f1 = false;
						XmppClient.AppendTo(this.htmlOutput, "&quot;");

						break;
					default:
						XmppClient.AppendTo(this.textOutput, wkm);
						f1 = false;
						XmppClient.AppendTo(this.htmlOutput, wkm);

						break;
				}
			}

		}

		public void OnUnparsedEntity(string izd, string izb) {
		}

		public void OnEntityEnd(string aan) {
		}

		/// <summary>
		/// Entities not mapped by ResolveEntity are written as given to the HTML output, and the
		/// text output gets a separating space.
		/// </summary>
		public void WriteEntity(string wtq) {
			char hoc;

			if (this.lastText.Length > 0) {
				hoc = this.lastText[this.lastText.Length - 1];
				if (hoc != ' ' && hoc != '\n')
					XmppClient.AppendTo(this.textOutput, ' ');
			}

			XmppClient.AppendTo(this.htmlOutput, wtq);
		}

		// maps the predefined entities to placeholder characters
		public void ResolveEntity(string ek, string[] eh) {
			if (StringUtil.DP(ek, "lt")) {
				eh[0] = "" + '\u0001';
			} else if (StringUtil.DP(ek, "gt")) {
				eh[0] = "" + '\u0002';
			} else if (StringUtil.DP(ek, "amp")) {
				eh[0] = "" + '\u0003';
			} else if (StringUtil.DP(ek, "nbsp")) {
				eh[0] = "" + '\u0004';
			} else if (StringUtil.DP(ek, "quot")) {
				eh[0] = "" + '\u0005';
			}
		}

		/// <summary>
		/// Writes the tag and its attributes to the HTML output. A value is wrapped in apostrophes
		/// when IndexOf finds a double quote past the first position, otherwise in double quotes,
		/// and marker characters become entities again.
		/// </summary>
		public void WriteStartElement(string eh, string ah, string hp, bool ao) {

			XmppClient.AppendTo(this.htmlOutput, "<" + hp);
			if (StringUtil.DP(hp, "PRE"))
				this.preformatted = true;

			{
				int hmj;
				for (hmj = 0; hmj < this.htmlDocument.hxd.Count; hmj++) {
					XmlAttribute2 hoc = (XmlAttribute2)this.htmlDocument.hxd[hmj];
					string wfs = hoc.GetLocalName();
					string wxy = hoc.GetValue();

					XmppClient.AppendTo(this.htmlOutput, " " + wfs);
					if (wxy.Length > 0) {
						char wux;

						if (wxy.IndexOf("\"", StringComparison.Ordinal) > 0)
							wux = '\'';
						else
							wux = '\"';

						XmppClient.AppendTo(this.htmlOutput, "=" + wux);
						foreach (char wkm in wxy.ToCharArray()) {
							switch (wkm) {
								case '\u0001':
									XmppClient.AppendTo(this.htmlOutput, "&lt;");
									break;
								case '\u0002':
									XmppClient.AppendTo(this.htmlOutput, "&gt;");
									break;
								case '\u0003':
									XmppClient.AppendTo(this.htmlOutput, "&amp;");
									break;
								case '\u0004':
									XmppClient.AppendTo(this.htmlOutput, "&nbsp;");
									break;
								case '\u0005':
									XmppClient.AppendTo(this.htmlOutput, "&quot;");
									break;
								default:
									XmppClient.AppendTo(this.htmlOutput, wkm);
									break;
							}
						}

						XmppClient.AppendTo(this.htmlOutput, wux);
					}
				}
			}
			XmppClient.AppendTo(this.htmlOutput, ">");

			// P starts a blank line, block-level tags start a new line, and cells and list items
			// add a two-space indent in the text output.
			if (StringUtil.DP(hp, "P")) {
				XmppClient.AppendTo(this.textOutput, "\r\n\r\n");
			} else if (StringUtil.DP(hp, "BR") ||
					StringUtil.DP(hp, "LI") ||
					StringUtil.DP(hp, "DT") ||
					StringUtil.DP(hp, "DD") ||
					StringUtil.DP(hp, "UL") ||
					StringUtil.DP(hp, "H1") ||
					StringUtil.DP(hp, "H2") ||
					StringUtil.DP(hp, "H3") ||
					StringUtil.DP(hp, "H4") ||
					StringUtil.DP(hp, "H5") ||
					StringUtil.DP(hp, "H6") ||
					StringUtil.DP(hp, "H7") ||
					StringUtil.DP(hp, "H8") ||
					StringUtil.DP(hp, "H9") ||
					StringUtil.DP(hp, "DIV") ||
					StringUtil.DP(hp, "OL") ||
					StringUtil.DP(hp, "TR")) {
				XmppClient.AppendTo(this.textOutput, "\r\n");
			}

			if (StringUtil.DP(hp, "TD") ||
					StringUtil.DP(hp, "TH") ||
					StringUtil.DP(hp, "LI") ||
					StringUtil.DP(hp, "DT") ||
					StringUtil.DP(hp, "DD")) {
				XmppClient.AppendTo(this.textOutput, "  ");
			}

		}


		/// <summary>
		/// Leaving PRE returns WriteText to collapsing whitespace.
		/// </summary>
		public void WriteEndElement(string eh, string ah, string hp, bool ao) {
			if (StringUtil.DP(hp, "PRE"))
				this.preformatted = false;
			XmppClient.AppendTo(this.htmlOutput, "</" + hp + ">");
		}

		/// <summary>
		/// Processing instructions, comments, marked sections and declarations are only written to
		/// the HTML output.
		/// </summary>
		public void WriteProcessingInstruction(string ek) {
			XmppClient.AppendTo(this.htmlOutput, "<?" + ek + ">");
		}

		public void WriteComment(string izd) {
			XmppClient.AppendTo(this.htmlOutput, "<!--" + izd + "-->");
		}

		public void WriteEvdeFen(string ahp, string aho) {
			XmppClient.AppendTo(this.htmlOutput, "<![ " + ahp + " [" + aho + "]]>");
		}

		public void WriteDeclaration(string ek) {
			XmppClient.AppendTo(this.htmlOutput, "<!" + ek + ">");
		}
	}
	#endregion

}
