/*
 * Runs the client side of an XMPP session over one connection. RunLoginSequence opens the XML
 * stream, may start TLS, authenticates, and may turn on compression, bind a resource, start a
 * session and fetch the roster, restarting the stream where the protocol requires it. Each request
 * goes through SendAndWait, which records the expected reply and calls Xy() until
 * HandleIncomingXml sees a matching stanza and clears waitingForResponse. Incoming bytes pass from
 * ReceiveBytes to inputParser, then to HandleStreamStart or HandleIncomingXml, which dispatches
 * presence, message, iq and in-band file-transfer stanzas. Shared state lives in navigator, which
 * holds the latest stanza, and in fields guarded by locks on C; results reach the owner through
 * eventSink when there is one.
 */
using System;
using System.Collections;
using System.IO;

namespace App.Messaging {

	/// <summary>
	/// This instance is passed as the host to inputParser and htmlNavigator, so the public stream
	/// and markup callbacks near the end of the class are reached through them.
	/// </summary>
	internal class XmppSession : XmppConnectionBase, IXmppHost {
		/// <summary>
		/// Written by CloseStreams to end the outgoing stream.
		/// </summary>
		private static string streamEndTag;

		/// <summary>
		/// An empty expectation array. When SendRequest passes it, HandleIncomingXml matches the
		/// reply by iq id instead of by element name.
		/// </summary>
		private static string[] noResponses;

		/// <summary>
		/// Read in parallel with digestResponseNamespaces: HandleIncomingXml compares namespace i
		/// and then name i, so each pair of arrays must have the same length and order.
		/// </summary>
		private static string[] digestResponseNames;

		private static string[] digestResponseNamespaces;

		/// <summary>
		/// Ends the wait on the last step of a SASL exchange, where the only answers are success or
		/// failure.
		/// </summary>
		private static string[] finalResponseNames;

		private static string[] finalResponseNamespaces;

		private static string[] ntlmResponseNames;

		private static string[] ntlmResponseNamespaces;

		private static string[] gssapiResponseNames;

		private static string[] gssapiResponseNamespaces;

		/// <summary>
		/// SendAndWait compares this array by reference, not by content, to skip its disconnect
		/// handling.
		/// </summary>
		private static string[] streamErrorNames;

		private static string[] streamErrorNamespaces;

		/// <summary>
		/// The index is the presence status code used throughout the class. presenceStatus starts
		/// at 1, "chat", and SendPresence indexes this array directly.
		/// </summary>
		private static string[] presenceShowValues;

		/// <summary>
		/// Parallel to presenceShowValues. It supplies default status text when a presence stanza
		/// carries none.
		/// </summary>
		private static string[] presenceStatusTexts;

		/// <summary>
		/// The order here is the preference order. Authenticate walks authMethods from the front
		/// and uses the first entry the server also offers.
		/// </summary>
		private static string[] allAuthMethods;

		/// <summary>
		/// The matching index is stored in buddy.X. Index 4, "remove", makes UpdateBuddy delete the
		/// entry.
		/// </summary>
		internal static string[] SubscriptionValues;

		/// <summary>
		/// messageType indexes this array when sending. HandleMessage gives index 4, "error", its
		/// own handling.
		/// </summary>
		private static string[] messageTypes;

		/// <summary>
		/// Turns a comma-separated list into known method names. "*" returns the shared
		/// allAuthMethods array itself.
		/// </summary>
		public static string[] ParseAuthMethods(string value) {
			string[] result;
			bool flag = !value.Equals("*");
			if (!flag) {
				result = allAuthMethods;
			} else {
				// Each piece is compared with every known name, so the result follows the input
				// order. Unknown pieces are dropped and repeated pieces repeat:
				// "SASL/PLAIN,foo,SASL/PLAIN" gives two "SASL/PLAIN" entries.
				string[] names = StringHelper2.R(value, ",", true);
				ObjectList methods = new ObjectList();
				for (int i = 0; i < names.Length; i++) {
					string name = names[i];
					for (int j = 0; j < allAuthMethods.Length; j++) {
						flag = StringHelper2.nX(name, allAuthMethods[j]);
						if (flag) {
							methods.Add(allAuthMethods[j]);
						}
					}
				}
				result = (string[])methods.ToArray(typeof(string));
			}
			return result;
		}

		/// <summary>
		/// Every outgoing string passes through this parser in Send before it is written. The
		/// parser is reset after each one.
		/// </summary>
		private XmlStreamParser outputParser = null;

		/// <summary>
		/// Receives the decoded incoming text from ReceiveBytes. Its header attributes are read in
		/// HandleStreamStart.
		/// </summary>
		private XmlStreamParser inputParser = null;

		/// <summary>
		/// Holds the stanza most recently loaded by HandleIncomingXml. Each handler reads from it,
		/// so handlers must finish before the next stanza replaces it.
		/// </summary>
		private XmlNavigator navigator = null;

		/// <summary>
		/// Used only by SetBodyText with parseHtml on. Its callbacks to this instance fill
		/// htmlBuffer and plainTextBuffer.
		/// </summary>
		private XmlNavigator htmlNavigator = null;

		/// <summary>
		/// Set once the stream header has been sent. CloseStreams and Disconnect do nothing while
		/// it is false.
		/// </summary>
		private bool streamsOpen = false;

		/// <summary>
		/// OpenStreams waits until both this flag and featuresReceived are true.
		/// </summary>
		private bool streamStarted = false;

		/// <summary>
		/// Set to 1 only when the server header carries version "1.0". ParseFeatures ignores
		/// features below that.
		/// </summary>
		private int streamVersion = 0;

		/// <summary>
		/// bindAvailable, sessionAvailable, tlsAvailable and compressionMethods come from the
		/// features element and are cleared by ResetState on every new stream.
		/// </summary>
		private bool bindAvailable = false;

		private bool sessionAvailable = false;

		private bool ignorePresence = false;

		private bool retrieveRoster = true;

		private bool useCompression = false;

		private bool tlsAvailable = false;

		private JabberId jid = new JabberId("", "", "");

		private string authorizationIdentity = "";

		private string server = "";

		private string domain = "";

		/// <summary>
		/// True only when SetServerAddress chose the domain itself from one of its fixed gateway
		/// host names. A later address can then clear it, while a domain the caller set stays.
		/// </summary>
		private bool domainFromGateway = false;

		private string resource = "";

		private string password = "";

		/// <summary>
		/// Filled from the second DIGEST-MD5 challenge in AuthenticateSasl.
		/// </summary>
		private string digestResponse = "";

		/// <summary>
		/// Taken from the server's stream header. ComputeDigest mixes it with the password, so the
		/// digest belongs to one stream.
		/// </summary>
		private string streamId = "";

		/// <summary>
		/// An index into presenceShowValues and presenceStatusTexts, valid from 0 to 4.
		/// </summary>
		private int presenceStatus = 1;

		private string statusText = presenceStatusTexts[1];

		private bool presenceAvailable = false;

		/// <summary>
		/// Starts as the shared allAuthMethods array, so by default every method may be tried.
		/// </summary>
		private string[] authMethods = allAuthMethods;

		/// <summary>
		/// Only read and written through the DefaultAuthMethods setting. Authenticate reads
		/// authMethods instead.
		/// </summary>
		private string[] defaultAuthMethods = new string[] { "AuthIQ/Digest", "AuthIQ/Plaintext" };

		/// <summary>
		/// Filled by ParseFeatures, or by HandleStreamStart for a pre-1.0 server, and emptied in
		/// ResetState.
		/// </summary>
		private ObjectList serverAuthMethods = new ObjectList();

		private ObjectList compressionMethods = new ObjectList();

		private Hashtable registrationFields = new Hashtable();

		private ObjectList buddies = new ObjectList();

		/// <summary>
		/// Appended verbatim to the next outgoing message, then cleared by SendMessage.
		/// </summary>
		private TextBuffer extraXml = new TextBuffer();

		/// <summary>
		/// The pending thread, subject, text and HTML parts are consumed and cleared by
		/// SendMessage.
		/// </summary>
		private string messageThread = "";

		private string messageSubject = "";

		private string messageText = "";

		private string messageHtml = "";

		/// <summary>
		/// Holds the raw stanza only while RaiseMessageReceived runs. It is empty at all other
		/// times.
		/// </summary>
		private string currentStanza = "";

		private string messageStamp = "";

		private TextBuffer plainTextBuffer = null;

		private TextBuffer htmlBuffer = null;

		private bool parseHtml = false;

		private bool inPreformatted = false;

		/// <summary>
		/// Stored wrapped in commas: "404,503" becomes ",404,503,". HandleMessage searches for
		/// ",code," so only whole codes match, and ",40," cannot match inside ",404,".
		/// </summary>
		private string fireAsMessageCodes = "";

		private int messageType = 0;

		/// <summary>
		/// The iq counter restarts at 0 with each new stream in ResetState. messageCounter keeps
		/// counting and can also be set through the MessageId setting.
		/// </summary>
		private int iqCounter = 0;

		private int messageCounter = 0;

		/// <summary>
		/// The id most recently made by NextIqId or NextMessageId. HandleIncomingXml matches an iq
		/// reply against it, so the request must be the last id generated before the wait.
		/// </summary>
		private string lastId = "";

		private bool featuresReceived = false;

		/// <summary>
		/// Set by ExpectResponse and cleared by HandleIncomingXml once the awaited stanza arrives.
		/// </summary>
		private bool waitingForResponse = false;

		private string[] expectedNames = null;

		private string[] expectedNamespaces = null;

		private bool sendSubscriptionResponse = true;

		/// <summary>
		/// Non-null once zlib is negotiated. Send then compresses everything it writes and
		/// ReceiveBytes decompresses everything it reads.
		/// </summary>
		private ZlibCompressor compressor = null;

		private XmppEventSink eventSink = null;

		private string accessToken = "";

		private string clientId = "";

		private bool escapeNameAndGroup = true;

		private string fileName = "";

		private string filePath = "";

		/// <summary>
		/// Handed to a receiving transfer together with filePath and overwrite when an IBB open
		/// arrives.
		/// </summary>
		private StreamWrapper outputStream = null;

		private bool overwrite = false;

		/// <summary>
		/// Adds and removals happen under the lock on C, because transfers are closed from several
		/// paths.
		/// </summary>
		private ObjectList transfers = new ObjectList();

		/// <summary>
		/// Bytes per IBB data block. The value is read both for the read buffer and for the
		/// block-size attribute in the open request.
		/// </summary>
		private int blockSize = 4096;

		private bool enableReceipts = false;

		/// <summary>
		/// Set from a receipt element only while RaiseMessageReceived runs.
		/// </summary>
		private string receiptId = "";

		public XmppSession(object owner, object context)
			: base(owner, context) {

			// The owner becomes the event sink only if it implements XmppEventSink. Otherwise
			// every Raise and On method below does nothing.
			bool flag1 = !(owner is XmppEventSink);
			if (!flag1) {
				eventSink = (XmppEventSink)owner;
			}
			((XmppStreamBase)this).b.b("utf-8");
			((XmppStreamBase)this).b.F("utf-8");
			// outputParser is built with no host. inputParser and htmlNavigator get this instance,
			// so their callbacks reach the methods below.
			outputParser = new XmlStreamParser(null, context);
			outputParser.F(false);
			inputParser = new XmlStreamParser(this, context);
			inputParser.F(false);
			navigator = new XmlNavigator(null, context);
			navigator.F(false);
			htmlNavigator = new XmlNavigator(this, context);
			htmlNavigator.F(false);
			// A MessageBase thrown by Initialize is swallowed, so construction succeeds and the
			// defaults it did not reach stay unset.
			try {
				Initialize();
			} catch (MessageBase) {

			}
		}

		/// <summary>
		/// A new owner replaces eventSink only if it is a sink. Otherwise the previous sink stays
		/// in place.
		/// </summary>
		public override void ew(object owner) {
			bool flag = !(owner is XmppEventSink);
			if (!flag) {
				eventSink = (XmppEventSink)owner;
			}
			base.ew(owner);
		}

		/// <summary>
		/// Disposes the two parsers and two navigators that exist, then hands on to the base class.
		/// </summary>
		public override void s(bool disposing) {
			bool flag = outputParser != null;
			if (flag) {
				outputParser.Dispose();
			}
			flag = inputParser != null;
			if (flag) {
				inputParser.Dispose();
			}
			flag = navigator != null;
			if (flag) {
				navigator.Dispose();
			}
			flag = htmlNavigator != null;
			if (flag) {
				htmlNavigator.Dispose();
			}
			base.s(disposing);
		}

		public string GetAuthorizationIdentity() {
			string result = authorizationIdentity;
			return result;
		}

		public void SetAuthorizationIdentity(string value) {
			authorizationIdentity = value;
		}

		/// <summary>
		/// The host part is chosen in order: resource if set, then server if set and it differs from the
		/// domain, then domain if it differs from the default. For example, user "a", empty
		/// resource and server, domain "x" and default "y" give "a@x".
		/// </summary>
		public string GetJid() {
			string user = jid.S;
			string host = "";
			string result;
			bool flag = resource.Length > 0;
			if (flag) {
				host = resource;
			} else {
				flag = server.Length > 0 && !StringHelper2.nX(server, GetDomain());
				if (flag) {
					host = server;
				} else {
					flag = !StringHelper2.nX(domain, GetDefaultDomain());
					if (flag) {
						host = domain;
					}
				}
			}
			// With no host chosen, the bare user is returned with no "@".
			flag = host.Length > 0;
			if (flag) {
				user = user + "@" + host;
			}
			result = user;
			return result;
		}

		public string GetUsername() {
			string user = jid.S;
			return user;
		}

		/// <summary>
		/// Throws 602 when XB() is true, then rebuilds jid through SetAccount.
		/// </summary>
		public void SetUser(string value) {
			bool flag = XB();
			if (flag) {
				throw new MessageBase(602, "Cannot change User while connected.");
			}
			SetAccount(value, GetResource(), GetDefaultResource());
		}

		/// <summary>
		/// An explicit server wins. Otherwise the host part of jid, jid.P, is used.
		/// </summary>
		public string GetServer() {
			string result;
			bool flag = server.Length > 0;
			if (flag) {
				result = server;
			} else {
				result = jid.P;
			}
			return result;
		}

		public void SetServer(string value) {
			server = ((value != null) ? value : "");
		}

		/// <summary>
		/// An empty domain falls back to GetDefaultDomain, which returns Xq().
		/// </summary>
		public string GetDomain() {
			string result;
			bool flag = domain.Length > 0;
			if (flag) {
				result = domain;
			} else {
				result = GetDefaultDomain();
			}
			return result;
		}

		/// <summary>
		/// A domain set here is no longer marked as gateway-derived, so SetServerAddress will not
		/// clear it later.
		/// </summary>
		public void SetDomain(string value) {
			domain = ((value != null) ? value : "");
			domainFromGateway = false;
		}

		public string GetResource() {
			string result = resource;
			return result;
		}

		public void SetResource(string value) {
			resource = ((value != null) ? value : "");
		}

		public string GetPassword() {
			string result = password;
			return result;
		}

		public void SetPassword(string value) {
			password = value;
		}

		public string GetDefaultResource() {
			string result = jid.F;
			return result;
		}

		/// <summary>
		/// Throws 602 when XB() is true. Otherwise it keeps the username and server and replaces
		/// the resource.
		/// </summary>
		public void SetAccountResource(string value) {
			bool flag = XB();
			if (flag) {
				throw new MessageBase(602, "Cannot change Resource while connected.");
			}
			SetAccount(GetUsername(), GetServer(), value);
		}

		/// <summary>
		/// Parses value with GetServer() as the fallback host. Message targets, subscription
		/// replies and roster jids all go through this.
		/// </summary>
		public JabberId CreateAddress(string value) {
			JabberId result = new JabberId(value, GetServer());
			return result;
		}

		public string GetAccountLabel() {
			string result = jid.X;
			return result;
		}

		public void SetAccount(string user, string host, string resourceName) {
			jid.j();
			jid.L(user, host, resourceName);
		}

		/// <summary>
		/// Sends nothing unless XB() is true and ignorePresence is false, but presenceAvailable is
		/// updated either way. "Unavailable" goes out only if presence was previously available, so
		/// repeated false calls send one stanza at most.
		/// </summary>
		public void SetPresence(bool available) {
			bool flag = !XB() || ignorePresence;
			if (!flag) {
				flag = available;
				if (flag) {
					Send("<presence/>");
					// A bare presence goes first, then SetPresenceStatus resends it with the
					// stored show and status values.
					SetPresenceStatus(presenceStatus, statusText);
				} else {
					flag = presenceAvailable;
					if (flag) {
						Send("<presence type='unavailable'/>");
					}
				}
			}
			presenceAvailable = available;
		}

		/// <summary>
		/// authMethods is replaced before the check. After the 202 exception it holds the empty
		/// list, and Authenticate then fails with 607.
		/// </summary>
		public void SetAuthMethods(string value) {
			authMethods = ParseAuthMethods(value);
			string result;
			bool flag = authMethods.Length == 0;
			if (flag) {
				result = "Invalid argument: authentication method list contained no recognizable methods.";
				throw new MessageBase(202, result);
			}
		}

		public string GetAuthMethodsText() {
			string result = StringHelper2.nt(defaultAuthMethods, ",");
			return result;
		}

		public void SetDefaultAuthMethods(string value) {
			defaultAuthMethods = ParseAuthMethods(value);
		}

		public string GetDefaultDomain() {
			string result = this.Xq();
			return result;
		}

		/// <summary>
		/// The value goes to jx. Two fixed gateway host names also set the domain to a fixed value
		/// and mark it as gateway-derived. Any other value clears the domain only when the gateway
		/// set it, so a domain the caller chose survives.
		/// </summary>
		public void SetServerAddress(string value) {
			jx(value);
			bool flag1 = StringHelper2.nX(value, "talk.google.com") || StringHelper2.nX(value, "talkx.l.google.com");
			if (flag1) {
				SetDomain("gmail.com");
				domainFromGateway = true;
			} else {
				bool flag = !domainFromGateway;
				if (!flag) {
					SetDomain("");
					domainFromGateway = false;
				}
			}
		}

		public void SetPort(int value) {
			jh(value);
		}

		/// <summary>
		/// Under the lock on C the buffer is emptied, then refilled. A null value is stored as
		/// empty text.
		/// </summary>
		public void SetRawXml(string value) {
			lock (((XmppStreamBase)this).C) {
				extraXml.i(0);
				extraXml.PC((value == null) ? "" : value);
			}
		}

		public void SetMessageType(int value) {
			lock (((XmppStreamBase)this).C) {
				messageType = value;
			}
		}

		/// <summary>
		/// With parseHtml on, value goes through htmlNavigator, and the callbacks below fill fresh
		/// buffers for both HTML and plain text. With it off, only messageHtml changes and is later
		/// sent as raw markup, while messageText keeps its earlier value.
		/// </summary>
		public void SetBodyText(string value) {
			bool flag = parseHtml;
			if (flag) {
				htmlBuffer = new TextBuffer();
				plainTextBuffer = new TextBuffer();
				htmlNavigator.ll(value);
				messageHtml = htmlBuffer.Y();
				messageText = plainTextBuffer.Y();
			} else {
				messageHtml = value;
			}
		}

		public string GetCurrentStanza() {
			string result = currentStanza;
			return result;
		}

		public string GetMessageStamp() {
			string result = messageStamp;
			return result;
		}

		public void SetFileName(string value) {
			fileName = value;
		}

		public void SetFilePath(string value) {
			filePath = value;
		}

		/// <summary>
		/// Validates the index and fills an empty slot with a blank XmppBuddy before returning it.
		/// </summary>
		public XmppBuddy GetBuddy(int index) {
			EnsureBuddy(index);
			XmppBuddy result = (XmppBuddy)buddies.p(index);
			return result;
		}

		private void SetBuddy(int index, XmppBuddy buddy) {
			EnsureBuddy(index);
			buddies.V(buddy, index);
		}

		/// <summary>
		/// Throws 202 for any index outside 0 to count-1. A null slot is filled in place.
		/// </summary>
		private void EnsureBuddy(int index) {
			bool flag = index >= 0 && index < buddies.W();
			if (!flag) {
				throw new MessageBase(202, "Invalid XMPPBuddyIndex.");
			}
			flag = buddies.p(index) == null;
			if (flag) {
				buddies.V(new XmppBuddy(this), index);
			}
		}

		public ObjectList GetBuddyList() {
			ObjectList result = buddies;
			return result;
		}

		public int GetBuddyCount() {
			int result = buddies.W();
			return result;
		}

		/// <summary>
		/// For each known name: when setting.c() is true the current value is returned as text,
		/// otherwise the field is set from the setting and "" is returned. MessageXML,
		/// MessageDeliveryReceiptId and MessageDelayTimestamp ignore writes. Unknown names go to
		/// the base class.
		/// </summary>
		protected internal override string GetSetting(XmlSettingReader setting) {
			if (setting.m("MessageXML")) {
				if (setting.c()) {
					return GetCurrentStanza();
				}
			} else if (setting.m("ParseHTML")) {
				if (setting.c()) {
					return parseHtml.ToString();
				}
				parseHtml = setting.l();
			} else if (setting.m("AuthorizationIdentity")) {
				if (setting.c()) {
					return this.GetAuthorizationIdentity();
				}
				this.SetAuthorizationIdentity(setting.m());
			} else if (setting.m("DefaultAuthMethods")) {
				if (setting.c()) {
					return this.GetAuthMethodsText();
				}
				this.SetDefaultAuthMethods(setting.m());
			} else if (setting.m("IgnorePresence")) {
				if (setting.c()) {
					return ignorePresence.ToString();
				}
				ignorePresence = setting.l();
			} else if (setting.m("RetrieveRoster")) {
				if (setting.c()) {
					return retrieveRoster.ToString();
				}
				retrieveRoster = setting.l();
			} else if (setting.m("UseCompression")) {
				if (setting.c()) {
					return useCompression.ToString();
				}
				useCompression = setting.l();
			} else if (setting.m("SendSubscriptionResponse")) {
				if (setting.c()) {
					return sendSubscriptionResponse.ToString();
				}
				sendSubscriptionResponse = setting.l();
			} else if (setting.m("FireAsMessage")) {
				if (setting.c()) {
					return (fireAsMessageCodes.Length > 0) ? StringHelper2.h(fireAsMessageCodes, 1, fireAsMessageCodes.Length - 1) : fireAsMessageCodes;
				}
				// The list is wrapped in commas to match the ",code," search in HandleMessage. An
				// empty list is stored as ",,".
				fireAsMessageCodes = "," + setting.m() + ",";
			} else if (setting.m("FacebookAccessToken") || setting.m("AccessToken")) {
				if (setting.c()) {
					return accessToken;
				}
				accessToken = setting.m();
			} else if (setting.m("FacebookAppId") || setting.m("ClientId")) {
				if (setting.c()) {
					return clientId;
				}
				clientId = setting.m();
			} else if (setting.m("EscapeNameAndGroup")) {
				if (setting.c()) {
					return escapeNameAndGroup.ToString();
				}
				escapeNameAndGroup = setting.l();
			} else if (setting.m("Overwrite")) {
				if (setting.c()) {
					return overwrite.ToString();
				}
				overwrite = setting.l();
			} else if (setting.m("BlockSize")) {
				if (setting.c()) {
					return blockSize.ToString();
				}
				blockSize = setting.r();
			} else if (setting.m("EnableMessageDeliveryReceipts")) {
				if (setting.c()) {
					return enableReceipts.ToString();
				}
				enableReceipts = setting.l();
			} else if (setting.m("MessageDeliveryReceiptId")) {
				if (setting.c()) {
					return receiptId;
				}
			} else if (setting.m("MessageId")) {
				if (setting.c()) {
					return messageCounter.ToString();
				}
				messageCounter = setting.r();
			} else if (setting.m("MessageDelayTimestamp")) {
				if (setting.c()) {
					return GetMessageStamp();
				}
			} else {
				return base.GetSetting(setting);
			}
			return "";
		}

		/// <summary>
		/// jid.P is cleared before SetUser rebuilds the address. If any step of the login throws a
		/// MessageBase, the connection is shut through Disconnect and the same exception is
		/// rethrown.
		/// </summary>
		public void Login(string user, string secret) {
			jid.P = "";
			SetUser(user);
			SetPassword(secret);
			((XmppTransportControl)this).Xk();
			try {
				RunLoginSequence();
			} catch (MessageBase) {
				Disconnect();
				throw;
			}
		}

		/// <summary>
		/// Sets the account resource label and other defaults, and clears the server address, which
		/// also drops any gateway-derived domain. The port is 5223 when N is true and XS() returns
		/// 1, otherwise 5222.
		/// </summary>
		private void Initialize() {
			SetAccountResource("IP*Works! XMPP Agent");
			jS(true);
			g(20);
			SetServerAddress("");
			jK(((XmppOptions)this).N ? 2 : 3);
			SetPort((((XmppOptions)this).N && XS() == 1) ? 5223 : 5222);
			ResetState();
		}

		/// <summary>
		/// Runs before each new stream: at login, and after TLS, SASL success and compression, each
		/// of which makes the server send a fresh header and features. Negotiated flags, feature
		/// lists and the iq counter are cleared so that nothing from the old stream carries over.
		/// </summary>
		private void ResetState() {
			inputParser.vo();
			inputParser.z(false);
			inputParser.lJ(true);
			outputParser.vo();
			outputParser.z(false);
			outputParser.lJ(true);
			navigator.vo();
			navigator.O(true);
			navigator.z(true);
			streamId = "";
			streamVersion = 0;
			bindAvailable = false;
			sessionAvailable = false;
			tlsAvailable = false;
			featuresReceived = false;
			iqCounter = 0;
			lastId = "";
			adv = "";
			waitingForResponse = false;
			streamsOpen = false;
			streamStarted = false;
			serverAuthMethods.H(0);
			compressionMethods.H(0);
		}

		/// <summary>
		/// The steps must run in this order, under the lock on C, and base.D() always runs at the
		/// end. Example: with XS() returning 0 and port 5222, Xn() is skipped and StartTls runs
		/// once the features arrive. With port 5223, Xn() runs before the stream opens and no
		/// STARTTLS follows.
		/// </summary>
		public void RunLoginSequence() {
			lock (((XmppStreamBase)this).C) {
				try {
					ResetState();
					ada = 0;
					OnDebugLog(2, "Connecting to server.");
					T(true, true);
					int sslStartMode = XS();
					if (sslStartMode == 1 || (sslStartMode == 0 && this.Xh() != 5222)) {
						this.Xn();
					}
					OnDebugLog(2, "Opening XML streams.");
					OpenStreams();
					sslStartMode = XS();
					// Modes 2, and 0 on port 5222, demand STARTTLS. If the features did not offer
					// it, the login fails with 606.
					if (sslStartMode == 2 || (sslStartMode == 0 && this.Xh() == 5222)) {
						bool flag = tlsAvailable;
						if (flag) {
							StartTls();
						} else {
							throw new MessageBase(606, "User requires SSL, but the server does not support it.");
						}
					}
					Authenticate();
					// Compression is started only when the caller asked for it and the server
					// listed at least one method.
					bool flag2 = !useCompression || !(compressionMethods.W() > 0);
					if (!flag2) {
						StartCompression();
					}
					bool flag3 = !bindAvailable;
					if (!flag3) {
						OnDebugLog(2, "Binding resource.");
						BindResource();
					}
					bool flag4 = !sessionAvailable;
					if (!flag4) {
						OnDebugLog(2, "Initiating IM session.");
						StartSession();
					}
					bool flag5 = !retrieveRoster;
					if (!flag5) {
						RequestRoster();
					}
					OnDebugLog(2, "Setting status to 'available'.");
					SetPresence(true);
					OnDebugLog(2, "Login complete.");
				} finally {
					base.D();
				}
			}
		}

		/// <summary>
		/// Acts only when streamsOpen and XB() are both true. Transfers, presence and the stream
		/// are closed first. The finally block then calls Xu() and calls Xy() until XB() is false,
		/// even if closing threw.
		/// </summary>
		public void Disconnect() {
			lock (((XmppStreamBase)this).C) {
				bool flag = streamsOpen && XB();
				if (flag) {
					try {
						((XmppTransportControl)this).Xk();
						CloseAllTransfers();
						SetPresence(false);
						CloseStreams();
					} finally {
						Xu();
						while (XB()) {
							((XmppTransportControl)this).Xy();
						}
						((XmppTransportControl)this).y = 0L;
					}
				}
			}
		}

		/// <summary>
		/// Sends the header addressed to GetDomain() and then blocks, calling Xy(), until
		/// HandleStreamStart and ParseFeatures have set both flags. A pre-1.0 header sets
		/// featuresReceived by itself, so no features element is needed then.
		/// </summary>
		public void OpenStreams() {
			string header = "<?xml version='1.0'?><stream:stream to='" + GetDomain() + "' xmlns='jabber:client' xmlns:stream='http://etherx.jabber.org/streams' version='1.0'>";
			Send(header);
			streamsOpen = true;
			lock (((XmppStreamBase)this).C) {
				while (!streamStarted || !featuresReceived) {
					((XmppTransportControl)this).Xy();
				}
			}
		}

		/// <summary>
		/// The parsers are switched with lJ(false) before the end tag. The compressor is released
		/// only after the tag is sent, so the tag itself still goes out compressed.
		/// </summary>
		public void CloseStreams() {
			bool flag = !streamsOpen;
			if (!flag) {
				outputParser.lJ(false);
				inputParser.lJ(false);
				Send(streamEndTag);
				streamsOpen = false;
				flag = compressor != null;
				if (!flag) {
					return;
				}
				compressor.E();
				compressor = null;
			}
		}

		/// <summary>
		/// Rebuilds registrationFields from the children of the register query, keyed by element
		/// name, and skips "instructions" and jabber:x:data forms. Any MessageBase from the
		/// navigator becomes a 603 error.
		/// </summary>
		private void ReadRegistrationFields() {
			try {
				registrationFields.Clear();
				navigator.lU("/iq/query");
				int count = navigator.r().W();
				for (int i = 1; i <= count; i++) {
					navigator.lU("/iq/query/[" + i + "]");
					string name = navigator.tV();
					bool flag = StringHelper2.nX(name, "instructions") || IsElement("x", "jabber:x:data");
					if (!flag) {
						DictionaryHelper.y(registrationFields, name, new RosterEntry(name, navigator.tI()));
					}
				}
			} catch (MessageBase ex) {
				string message = "XML data is invalid: " + MessageBase.H(ex);
				throw new MessageBase(603, message);
			}
		}

		/// <summary>
		/// Works in two round trips: a get asks which fields the server wants, then a set answers
		/// each one. The server must offer digest or password, and the flags must fit what it
		/// offers. For example, useDigest false with only digest offered fails the third check with
		/// 607.
		/// </summary>
		public void AuthenticateIq(bool useDigest, bool allowPlaintext) {
			string query = string.Concat(new string[]
			{
				"<iq type='get' id='",
				NextIqId(),
				"'><query xmlns='jabber:iq:auth'><username>",
				GetUsername(),
				"</username></query></iq>"
			});
			SendRequest(query);
			navigator.lU("/iq/query/");
			bool hasDigest = navigator.la("digest");
			bool hasPassword = navigator.la("password");
			if (!hasDigest && !hasPassword) {
				throw new MessageBase(607, "Cannot authenticate using known IQ authentication methods.");
			}
			if (!allowPlaintext && !hasDigest) {
				throw new MessageBase(607, "Cannot authenticate using digest IQ authentication.");
			}
			if (!useDigest && !hasPassword) {
				throw new MessageBase(607, "Cannot authenticate using plaintext IQ authentication.");
			}
			int count = navigator.r().W();
			TextBuffer request = new TextBuffer();
			// A new id is generated here, so lastId now matches the set request and SendRequest
			// waits for its reply.
			request.PC("<iq type='set' id='" + NextIqId() + "'>");
			request.PC("<query xmlns='jabber:iq:auth'>");
			// Each listed field is answered in turn. Unknown fields with text are echoed back
			// unchanged, and every pass returns to the query with "..".
			for (int i = 1; i <= count; i++) {
				navigator.lU("[" + i + "]");
				if (IsElement("resource")) {
					if (GetDefaultResource().Length > 0) {
						request.PC("<resource>" + GetDefaultResource() + "</resource>");
					} else {
						request.PC("<resource/>");
					}
				} else if (IsElement("username")) {
					request.PC("<username>" + GetUsername() + "</username>");
				} else if (IsElement("digest") && useDigest) {
					request.PC("<digest>" + this.ComputeDigest() + "</digest>");
				} else if (IsElement("password") && !useDigest) {
					request.PC("<password>" + this.EscapeXml(this.GetPassword() ?? "") + "</password>");
				} else if (navigator.tI().Length > 0) {
					string name = navigator.tV();
					request.PC("<" + name + ">" + navigator.tI() + "</" + name + ">");
				}
				navigator.lU("..");
			}
			request.PC("</query>");
			request.PC("</iq>");
			this.SendRequest(request.Y());
		}

		/// <summary>
		/// Each mechanism sends its auth element and waits for the listed SASL replies. Afterwards
		/// the current stanza must be failure, which throws 607, or success, which anything else
		/// turns into 604. Success resets state and opens a new stream, as the protocol requires
		/// after SASL.
		/// </summary>
		private void AuthenticateSasl(string method) {
			OnDebugLog(2, "Authenticating using " + method + ".");
			bool flag = StringHelper2.nX(method, "SASL/PLAIN");
			if (flag) {
				SaslPlainEncoder plainEncoder = new SaslPlainEncoder();
				string value = StringHelper2.l(1, plainEncoder.X(this.GetJid(), this.GetPassword(), authorizationIdentity));
				SendAndWait("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='PLAIN'>" + value + "</auth>", finalResponseNames, finalResponseNamespaces, false);
			} else {
				flag = StringHelper2.nX(method, "SASL/DIGEST-MD5");
				if (flag) {
					// DIGEST-MD5 takes two challenges. The first yields the credential response.
					// The second is stored in digestResponse and answered with an empty response
					// before the final success or failure.
					SendAndWait("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='DIGEST-MD5'/>", "challenge", "urn:ietf:params:xml:ns:xmpp-sasl", false);
					SaslDigestMd5Client digestClient = new SaslDigestMd5Client();
					digestClient.r(1);
					digestClient.i("xmpp/" + GetDomain());
					digestClient.E(navigator.tI());
					string value2 = digestClient.X(this.GetUsername(), this.GetPassword(), authorizationIdentity);
					string responseStart = "<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>";
					// Line breaks are removed so that the response sits as one text node inside
					// the element.
					string text = value2.Replace("\r\n", "");
					string responseEnd = "</response>";
					SendAndWait(responseStart + text + responseEnd, digestResponseNames, digestResponseNamespaces, false);
					flag = IsElement("challenge", "urn:ietf:params:xml:ns:xmpp-sasl");
					if (flag) {
						digestClient.E(navigator.tI());
						digestResponse = digestClient.D();
						SendAndWait("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'/>", finalResponseNames, finalResponseNamespaces, false);
					}
				} else {
					flag = StringHelper2.nX(method, "SASL/NTLM");
					if (flag) {
						SendAndWait("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='NTLM'/>", "challenge", "urn:ietf:params:xml:ns:xmpp-sasl", false);
						// NTLM keeps answering for as long as the server sends challenges. A
						// challenge of "=" is the protocol's mark for empty data and is passed on
						// as "".
						while (IsElement("challenge", "urn:ietf:params:xml:ns:xmpp-sasl")) {
							string text2 = navigator.tI();
							flag = text2.Equals("=");
							if (flag) {
								text2 = "";
							}
							string text3 = base.b("NTLM", this.GetUsername(), this.GetPassword(), this.GetDomain(), text2);
							SendAndWait("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>" + text3 + "</response>", ntlmResponseNames, ntlmResponseNamespaces, false);
						}
					} else {
						flag = StringHelper2.nX(method, "SASL/GSSAPI");
						if (flag) {
							// The service principal comes from z(). When that is null or empty it
							// becomes "XMPP/" plus Xq().
							string servicePrincipal = z();
							flag = servicePrincipal == null || servicePrincipal.Length == 0;
							if (flag) {
								servicePrincipal = "XMPP/" + this.Xq();
							}
							string text4 = base.b("Kerberos", this.GetUsername(), this.GetPassword(), servicePrincipal, "");
							SendAndWait("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='GSSAPI'>" + text4 + "</auth>", "challenge", "urn:ietf:params:xml:ns:xmpp-sasl", false);
							flag = IsElement("challenge", "urn:ietf:params:xml:ns:xmpp-sasl");
							if (flag) {
								SendAndWait("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>=</response>", gssapiResponseNames, gssapiResponseNamespaces, false);
								flag = IsElement("challenge", "urn:ietf:params:xml:ns:xmpp-sasl");
								if (flag) {
									text4 = S(navigator.tI(), this.GetUsername());
									SendAndWait("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>" + text4 + "</response>", gssapiResponseNames, gssapiResponseNamespaces, false);
								}
							}
						} else {
							flag = StringHelper2.nX(method, "SASL/X-FACEBOOK-PLATFORM");
							if (flag) {
								SendAndWait("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='X-FACEBOOK-PLATFORM'/>", "challenge", "urn:ietf:params:xml:ns:xmpp-sasl", false);
								FormDataBuilder formData = new FormDataBuilder();
								formData.b(StringHelper2.n(1, navigator.tI()));
								formData.i('&');
								formData.j('&');
								formData.m("access_token=");
								formData.m(StringHelper2.r(3, accessToken));
								formData.j('&');
								formData.m("api_key=");
								formData.m(StringHelper2.r(3, clientId));
								SendAndWait("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>" + StringHelper2.r(1, formData.n()) + "</response>", finalResponseNames, finalResponseNamespaces, false);
							} else {
								flag = StringHelper2.nX(method, "SASL/X-MESSENGER-OAUTH2");
								if (flag) {
									SendAndWait("<auth xmlns=\"urn:ietf:params:xml:ns:xmpp-sasl\" mechanism=\"X-MESSENGER-OAUTH2\">" + accessToken + "</auth>", finalResponseNames, finalResponseNamespaces, false);
								} else {
									flag = StringHelper2.nX(method, "SASL/EXTERNAL");
									if (flag) {
										SendAndWait("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='EXTERNAL'>" + StringHelper2.l(1, this.GetJid()) + "</auth>", finalResponseNames, finalResponseNamespaces, false);
									}
								}
							}
						}
					}
				}
			}
			// A method string that matches no branch sends nothing, so these checks then judge
			// whatever stanza the navigator already holds.
			flag = IsElement("failure", "urn:ietf:params:xml:ns:xmpp-sasl");
			if (flag) {
				throw new MessageBase(607, "SASL authentication failed.");
			}
			flag = IsElement("success", "urn:ietf:params:xml:ns:xmpp-sasl");
			if (!flag) {
				throw new MessageBase(604, "Invalid server response during SASL authentication.");
			}
			OnDebugLog(2, "SASL authentication succeeded. Reopening XML streams.");
			ResetState();
			OpenStreams();
		}

		/// <summary>
		/// Tries only the first entry of authMethods that the server also listed, then returns
		/// whether or not it was an IQ or a SASL method. Example: with the default order and a
		/// server offering PLAIN and DIGEST-MD5, DIGEST-MD5 is used because it comes first.
		/// </summary>
		private void Authenticate() {
			int i;
			for (i = 0; i < authMethods.Length; i++) {
				for (int j = 0; j < serverAuthMethods.W(); j++) {
					bool flag = StringHelper2.nX(authMethods[i], (string)serverAuthMethods.p(j));
					if (flag) {
						flag = StringHelper2.nX(authMethods[i], "SASL/DIGEST-MD5") || StringHelper2.nX(authMethods[i], "SASL/PLAIN") || StringHelper2.nX(authMethods[i], "SASL/NTLM") || StringHelper2.nX(authMethods[i], "SASL/GSSAPI") || StringHelper2.nX(authMethods[i], "SASL/X-FACEBOOK-PLATFORM") || StringHelper2.nX(authMethods[i], "SASL/X-MESSENGER-OAUTH2") || StringHelper2.nX(authMethods[i], "SASL/EXTERNAL");
						if (flag) {
							this.AuthenticateSasl(authMethods[i]);
						} else {
							flag = StringHelper2.nX(authMethods[i], "AuthIQ/Digest") || StringHelper2.nX(authMethods[i], "AuthIQ/Plaintext");
							if (flag) {
								this.AuthenticateIq(StringHelper2.nX(authMethods[i], "AuthIQ/Digest"), StringHelper2.nX(authMethods[i], "AuthIQ/Plaintext"));
							}
						}
						return;
					}
				}
			}
			// With no shared method, IQ authentication is tried if either AuthIQ entry is allowed.
			// Otherwise the login fails with 607.
			bool digestAllowed = false;
			bool plaintextAllowed = false;
			for (i = 0; i < authMethods.Length; i++) {
				bool flag = StringHelper2.nX(authMethods[i], "AuthIQ/Digest");
				if (flag) {
					digestAllowed = true;
				} else {
					flag = StringHelper2.nX(authMethods[i], "AuthIQ/Plaintext");
					if (flag) {
						plaintextAllowed = true;
					}
				}
			}
			bool flag4 = digestAllowed || plaintextAllowed;
			if (!flag4) {
				string message = "Cannot authenticate using current AuthMethods.";
				throw new MessageBase(607, message);
			}
			this.AuthenticateIq(digestAllowed, plaintextAllowed);
		}

		/// <summary>
		/// For each advertised "zlib" entry, compression is requested and the stream restarted. The
		/// compressor is installed before OpenStreams, so the new header is already compressed.
		/// </summary>
		private void StartCompression() {
			int i = 0;
			while (i < compressionMethods.W()) {
				bool flag = StringHelper2.nX("zlib", (string)compressionMethods.p(i));
				if (flag) {
					this.SendRequest("<compress xmlns='http://jabber.org/protocol/compress'><method>zlib</method></compress>");
					compressor = new ZlibCompressor();
					ResetState();
					OpenStreams();
				}
				i++;
			}
		}

		/// <summary>
		/// Asks for the default resource, or sends an empty bind so the server assigns one.
		/// HandleIq replaces jid with the jid in the reply.
		/// </summary>
		public void BindResource() {
			string iqStart = "<iq type='set' id='" + NextIqId() + "'>";
			string text = "";
			string text2 = GetDefaultResource();
			bool flag = text2.Length > 0;
			if (flag) {
				text = "<bind xmlns='urn:ietf:params:xml:ns:xmpp-bind'><resource>" + text2 + "</resource></bind>";
			} else {
				text = "<bind xmlns='urn:ietf:params:xml:ns:xmpp-bind'/>";
			}
			string iqEnd = "</iq>";
			this.SendRequest(iqStart + text + iqEnd);
		}

		public void StartSession() {
			string text = "<iq type='set' id ='" + this.NextIqId() + "'><session xmlns='urn:ietf:params:xml:ns:xmpp-session'/></iq>";
			this.SendRequest(text);
		}

		/// <summary>
		/// HandleRoster handles the reply, which replaces the buddy list.
		/// </summary>
		public void RequestRoster() {
			OnDebugLog(2, "Retrieving roster (buddy list).");
			string text = "<iq id='" + this.NextIqId() + "' type='get'><query xmlns='jabber:iq:roster'/></iq>";
			this.SendRequest(text);
		}

		/// <summary>
		/// Builds one stanza from the pending parts and returns its id, "XMPPMessage" plus the next
		/// message id. When XB() was false at the call, it logs in first, sends, calls Xy() once
		/// and disconnects again.
		/// </summary>
		public string SendMessage(string to) {
			lock (((XmppStreamBase)this).C) {
				bool notConnected = !XB();
				string toAttribute = " to='" + this.CreateAddress(to).X + "'";
				string fromAttribute = " from='" + this.GetAccountLabel() + "'";
				string typeAttribute = " type='" + messageTypes[messageType] + "'";
				string id = "XMPPMessage" + this.NextMessageId();
				string text = "";
				string text2 = "";
				string text3 = "";
				string text4 = "";
				bool flag2 = this.messageThread.Length > 0;
				if (flag2) {
					text = "<thread>" + this.messageThread + "</thread>";
				}
				flag2 = this.messageSubject.Length > 0;
				if (flag2) {
					text2 = "<subject>" + this.messageSubject + "</subject>";
				}
				// Plain text is escaped into the body. With only HTML set, an empty body goes out
				// and the HTML follows it as raw markup.
				flag2 = this.messageText.Length > 0;
				if (flag2) {
					text3 = "<body>" + this.EscapeXml(this.messageText) + "</body>";
				} else {
					flag2 = this.messageHtml.Length > 0;
					if (flag2) {
						text3 = "<body/>";
					}
				}
				flag2 = this.enableReceipts;
				if (flag2) {
					text4 = "<request xmlns='urn:xmpp:receipts'/>";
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
					text,
					text2,
					text3,
					this.messageHtml,
					this.extraXml.Y(),
					text4,
					"</message>"
				});
				// The pending parts are cleared before any login attempt, so if the login throws,
				// they are already gone.
				this.messageText = (this.messageHtml = (this.messageSubject = (this.messageThread = "")));
				this.extraXml.i(0);
				flag2 = notConnected;
				if (flag2) {
					this.RunLoginSequence();
				}
				this.Send(message);
				flag2 = notConnected;
				if (flag2) {
					((XmppTransportControl)this).Xy();
					this.Disconnect();
				}
				return id;
			}
		}

		/// <summary>
		/// Sends "subscribed" and then the account's own presence to the escaped bare address.
		/// </summary>
		public void ApproveSubscription(string address) {
			address = this.EscapeXml(this.CreateAddress(address).k);
			this.Send("<presence to='" + address + "' type='subscribed'/>");
			this.Send("<presence to='" + address + "'/>");
		}

		public void DenySubscription(string address) {
			this.Send("<presence to='" + this.EscapeXml(this.CreateAddress(address).k) + "' type='unsubscribed'/>");
		}

		/// <summary>
		/// Stores the values every time, but sends a presence stanza only while XB() is true.
		/// </summary>
		public void SetPresenceStatus(int status, string text) {
			presenceStatus = status;
			statusText = text;
			bool flag = this.XB();
			if (flag) {
				this.SendPresence();
			}
		}

		public override void ReleaseResources() {
			this.CloseAllTransfers();
			base.ReleaseResources();
		}

		/// <summary>
		/// Calls V(acg) on each transfer, then empties the list without raising close events.
		/// </summary>
		private void CloseAllTransfers() {
			int i = 0;
			while (i < transfers.W()) {
				((FileTransferSession)transfers.n(i)).V(acg);
				i++;
			}
			transfers.Clear();
		}

		/// <summary>
		/// Must run before Send inside the same lock, so a reply that arrives at once still finds
		/// the expectation set.
		/// </summary>
		private void ExpectResponse(string[] names, string[] namespaces) {
			expectedNames = names;
			expectedNamespaces = namespaces;
			waitingForResponse = true;
			((XmppTransportControl)this).Xk();
		}

		/// <summary>
		/// Throws through ThrowStanzaError only for a root iq of type "error". Other stanzas and
		/// types pass through.
		/// </summary>
		private void CheckIqError() {
			navigator.lU("/");
			bool flag = IsElement("iq");
			if (flag) {
				string type = navigator.H("type");
				flag = !StringHelper2.nX(type, "result");
				if (flag) {
					flag = StringHelper2.nX(type, "error");
					if (flag) {
						this.ThrowStanzaError();
					}
				}
			}
		}

		/// <summary>
		/// Increments the counter first, so a new stream's first id comes from 1. The text result
		/// also becomes lastId.
		/// </summary>
		private string NextIqId() {
			byte[] data = StringHelper2.n(iqCounter = iqCounter + 1);
			string result = lastId = StringHelper2.FF(StringHelper2.G(8, data));
			return result;
		}

		private string NextMessageId() {
			byte[] data = StringHelper2.n(messageCounter = messageCounter + 1);
			string result = lastId = StringHelper2.FF(StringHelper2.G(8, data));
			return result;
		}

		private void SendAndWait(string xml, string name, string ns, bool resetOnDisconnect) {
			this.SendAndWait(xml, new string[]
			{
				name
			}, new string[]
			{
				ns
			}, resetOnDisconnect);
		}

		/// <summary>
		/// Registers the expectation, sends, and calls Xy() while waiting and XB() holds. If XB()
		/// turns false, a stream error or iq error in the last stanza is reported first. Then
		/// either the state is reset or 601 is thrown, so y is cleared only on the paths that do
		/// not throw.
		/// </summary>
		private void SendAndWait(string xml, string[] names, string[] namespaces, bool resetOnDisconnect) {
			lock (((XmppStreamBase)this).C) {
				this.ExpectResponse(names, namespaces);
				this.Send(xml);
				while (waitingForResponse && XB()) {
					((XmppTransportControl)this).Xy();
				}
			}
			bool flag2 = XB() || (names == streamErrorNames) || (namespaces == streamErrorNamespaces);
			if (!flag2) {
				navigator.lU("/");
				flag2 = IsElement("stream:error");
				if (flag2) {
					HandleStreamError(true);
				} else {
					CheckIqError();
				}
				flag2 = resetOnDisconnect;
				if (flag2) {
					ResetState();
				} else {
					throw new MessageBase(601, "Server disconnected.");
				}
			}
			((XmppTransportControl)this).y = 0L;
		}

		/// <summary>
		/// The empty arrays make HandleIncomingXml wait for an iq whose id equals lastId.
		/// </summary>
		private void SendRequest(string xml) {
			SendAndWait(xml, noResponses, noResponses, false);
		}

		/// <summary>
		/// r() runs first. Every string is checked by outputParser, whose errors propagate, but it
		/// is written only while XB() is true. The debug log replaces credential-bearing text, and
		/// the bytes come from b.V and are compressed when a compressor exists.
		/// </summary>
		private void Send(string xml) {
			r();
			lock (((XmppStreamBase)this).C) {
				try {
					outputParser.ll(xml);
				} finally {
					outputParser.vo();
				}
				bool flag = XB();
				if (flag) {
					OnDebugLog(0, ContainsCredentials(xml) ? "[credentials omitted]" : xml);
					adv = "";
					flag = compressor != null;
					if (flag) {
						jI(compressor.V(((XmppStreamBase)this).b.V(xml)));
					} else {
						jI(((XmppStreamBase)this).b.V(xml));
					}
				}
			}
		}

		/// <summary>
		/// Simple substring checks. Any SASL auth or response element, or any password or digest
		/// element, counts as sensitive.
		/// </summary>
		private static bool ContainsCredentials(string xml) {
			return xml != null && (xml.IndexOf("<auth ") >= 0 || xml.IndexOf("<response ") >= 0 || xml.IndexOf("<password>") >= 0 || xml.IndexOf("<digest>") >= 0);
		}

		/// <summary>
		/// presenceStatus must lie in 0 to 4 because it indexes presenceShowValues directly. Status
		/// text is escaped, and null becomes empty.
		/// </summary>
		private void SendPresence() {
			string presenceStart = "<presence><show>";
			string text = presenceShowValues[presenceStatus];
			string statusStart = "</show><status>";
			string text2 = EscapeXml(statusText ?? "");
			string presenceEnd = "</status></presence>";
			Send(presenceStart + text + statusStart + text2 + presenceEnd);
		}

		/// <summary>
		/// Builds the text from the first child's element name plus any str:text, for example
		/// "conflict: Replaced", and reports it as 600 through F and H(aau). Only closeConnection
		/// true calls r().
		/// </summary>
		private void HandleStreamError(bool closeConnection) {
			int code = 600;
			string str = "XMPP protocol error.";
			navigator.lU("/");
			bool flag = navigator.r().W() > 0;
			if (flag) {
				navigator.lU("[1]");
				str = navigator.tV();
				navigator.lU("..");
			}
			flag = navigator.la("str:text");
			if (flag) {
				navigator.lU("str:text");
				str = ((str.Length > 0) ? (str + ": ") : "") + navigator.tI();
				navigator.lU("..");
			}
			this.F(new MessageBase(code, str));
			this.H(aau);
			flag = closeConnection;
			if (flag) {
				r();
			}
		}

		private void ThrowStanzaError() {
			HandleStanzaError(true);
		}

		/// <summary>
		/// Builds messages such as "XMPP protocol error (404): Not found", or ends with "." when
		/// there is no text. Without a code, a cancel error with one child uses that child's k().
		/// Navigator failures become 603, which is thrown or passed to H according to throwError.
		/// </summary>
		private void HandleStanzaError(bool throwError) {
			string str = "XMPP protocol error";
			MessageBase error = null;
			try {
				navigator.lU("error");
				string code = navigator.H("code");
				string type = navigator.H("type");
				bool flag = code.Length > 0;
				if (flag) {
					str = str + " (" + code + ")";
				} else {
					flag = type.Equals("cancel") && navigator.tL() == 1;
					if (flag) {
						XmppErrorElement errorElement = (XmppErrorElement)navigator.r().n(0);
						str = str + " (" + errorElement.k() + ")";
					}
				}
				flag = navigator.la("text");
				if (flag) {
					navigator.lU("text");
				}
				string text = navigator.tI();
				flag = text.Length > 0;
				if (flag) {
					str = str + ": " + text;
				} else {
					str += ".";
				}
				error = new MessageBase(600, str);
			} catch (MessageBase ex) {
				str = "XML data is invalid: " + MessageBase.H(ex);
				error = new MessageBase(ex, 603, str);
			}
			if (throwError) {
				throw error;
			}
			this.H(error);
		}

		/// <summary>
		/// Reads features only on version 1.0 streams, but always sets featuresReceived so that
		/// OpenStreams stops waiting. SASL mechanisms are stored with a "SASL/" prefix to match the
		/// entries in allAuthMethods.
		/// </summary>
		private void ParseFeatures() {
			bool flag = streamVersion >= 1;
			if (flag) {
				for (int i = 1; i <= navigator.r().W(); i++) {
					navigator.lU("[" + i + "]");
					flag = IsElement("mechanisms", "urn:ietf:params:xml:ns:xmpp-sasl");
					if (flag) {
						for (int j = 1; j <= navigator.r().W(); j++) {
							navigator.lU("mechanism[" + j + "]");
							serverAuthMethods.Add("SASL/" + navigator.tI());
							navigator.lU("..");
						}
					} else {
						flag = IsElement("auth", "jabber:iq:auth");
						if (flag) {
							serverAuthMethods.Add("AuthIQ/Plaintext");
							serverAuthMethods.Add("AuthIQ/Digest");
						} else {
							flag = IsElement("bind", "urn:ietf:params:xml:ns:xmpp-bind");
							if (flag) {
								bindAvailable = true;
							} else {
								flag = IsElement("session", "urn:ietf:params:xml:ns:xmpp-session");
								if (flag) {
									sessionAvailable = true;
								} else {
									flag = IsElement("starttls", "urn:ietf:params:xml:ns:xmpp-tls");
									if (flag) {
										// A required STARTTLS throws 605 when N is false or XS()
										// returns 3. Otherwise TLS is only marked available, under
										// the same two conditions.
										flag = navigator.la("required");
										if (flag) {
											flag = ((XmppOptions)this).N;
											if (!flag) {
												throw new MessageBase(605, "TLS required but component is operating in plaintext mode.");
											}
											flag = (XS() == 3);
											if (flag) {
												throw new MessageBase(605, "TLS required but SSL has been disabled.");
											}
										}
										flag = (!((XmppOptions)this).N || XS() == 3);
										if (!flag) {
											tlsAvailable = true;
										}
									} else {
										flag = IsElement("compression", "http://jabber.org/features/compress");
										if (flag) {
											for (int j = 1; j <= navigator.r().W(); j++) {
												navigator.lU("method[" + j + "]");
												compressionMethods.Add(navigator.tI());
												navigator.lU("..");
											}
										}
									}
								}
							}
						}
					}
					navigator.lU("..");
				}
			}
			featuresReceived = true;
		}

		private bool IsElement(string name) {
			bool result = IsElement(name, "");
			return result;
		}

		/// <summary>
		/// An empty ns skips the namespace test. The name is compared with Equals, so prefixes and
		/// case must match exactly.
		/// </summary>
		private bool IsElement(string name, string ns) {
			bool result;
			bool flag = ns.Length > 0 && !navigator.te().Equals(ns);
			if (flag) {
				result = false;
			} else {
				result = navigator.tV().Equals(name);
			}
			return result;
		}

		private bool HasNamespace(string ns) {
			bool result = navigator.te().Equals(ns);
			return result;
		}

		/// <summary>
		/// Waits for "proceed", calls Xy(), and then restarts the stream, because the server sends
		/// new features after TLS.
		/// </summary>
		private void StartTls() {
			this.SendAndWait("<starttls xmlns='urn:ietf:params:xml:ns:xmpp-tls'/>", "proceed", "urn:ietf:params:xml:ns:xmpp-tls", false);
			OnDebugLog(2, "Starting TLS negotiation.");
			Xy();
			OnDebugLog(2, "TLS negotiation succeeded. Reopening XML streams.");
			ResetState();
			OpenStreams();
		}

		internal override void SetCloseStatus() {
			adc = 3;
		}

		/// <summary>
		/// Error presences are reported through H without throwing. A subscribe request asks the
		/// sink first, and the answer defaults to false, so with no sink the request is denied.
		/// </summary>
		private void HandlePresence() {
			string from = navigator.H("from");
			string type = navigator.H("type");
			bool flag2 = StringHelper2.nX(type, "error");
			if (flag2) {
				HandleStanzaError(false);
				return;
			}
			flag2 = StringHelper2.nX(type, "subscribe") && sendSubscriptionResponse;
			if (flag2) {
				bool[] accept = new bool[1];
				RaiseSubscribeRequest(from, accept);
				if (accept[0]) {
					ApproveSubscription(from);
				} else {
					DenySubscription(from);
				}
				return;
			}
			// Any type makes the status 0. An untyped presence starts at 1, so a subscribe ignored
			// while sendSubscriptionResponse is false is reported as status 0.
			int status = (type.Length > 0) ? 0 : 1;
			string text = "";
			int count = navigator.r().W();
			for (int i = 1; i <= count; i++) {
				navigator.lU("[" + i + "]");
				string name = navigator.tV();
				// Status text comes first from a status element, then from the matched show value,
				// then from the default for the status. Example: <show>away</show> alone gives
				// status 2 and "Away.".
				flag2 = StringHelper2.nX(name, "show");
				if (flag2) {
					string show = navigator.tI();
					for (int j = 0; j < presenceShowValues.Length; j++) {
						flag2 = StringHelper2.nX(show, presenceShowValues[j]);
						if (flag2) {
							status = j;
							flag2 = (text.Length == 0);
							if (flag2) {
								text = presenceStatusTexts[j];
							}
						}
					}
				} else {
					flag2 = StringHelper2.nX(name, "status");
					if (flag2) {
						text = navigator.tI();
					}
				}
				navigator.lU("..");
			}
			flag2 = (text.Length == 0);
			if (flag2) {
				text = presenceStatusTexts[status];
			}
			RaisePresenceChanged(from, status, text);
		}

		private void HandleMessage() {
			string from = navigator.H("from");
			string to = navigator.H("to");
			string id = navigator.H("id");
			string type = navigator.H("type");
			int typeIndex = 0;
			bool flag2;
			// An unknown or missing type leaves index 0, "normal".
			for (int i = 0; i < messageTypes.Length; i++) {
				flag2 = StringHelper2.nX(type, messageTypes[i]);
				if (flag2) {
					typeIndex = i;
					break;
				}
			}
			string codeKey = "";
			// An error message always raises OnError, with code 700 when the code attribute is not
			// a number. It continues as a message only if FireAsMessage lists that code: with
			// ",503," stored, code 503 is delivered with type 4.
			flag2 = (typeIndex == 4);
			if (flag2) {
				navigator.lU("error");
				int code = 700;
				try {
					code = int.Parse(navigator.H("code"));
				} catch (FormatException) {
				}
				string description = navigator.tP();
				this.OnError(code, description);
				codeKey = "," + code + ",";
			}
			flag2 = (typeIndex == 4 && (codeKey.Length <= 0 || fireAsMessageCodes.IndexOf(codeKey) < 0));
			if (flag2) {
				return;
			}
			string subject = "";
			string thread = "";
			string body = "";
			string html = "";
			TextBuffer extra = new TextBuffer();
			int count = navigator.r().W();
			for (int k = 1; k <= count; k++) {
				// The absolute path moves from the root on each pass, so no ".." is needed after
				// each child.
				navigator.lU("/message/[" + k + "]");
				string name = navigator.tV();
				if (StringHelper2.nX(name, "body")) {
					body = navigator.tI();
				} else if (StringHelper2.nX(name, "thread")) {
					thread = navigator.tI();
				} else if (StringHelper2.nX(name, "html")) {
					html = navigator.tt();
				} else if (StringHelper2.nX(name, "subject")) {
					subject = navigator.tI();
				} else if (enableReceipts && IsElement("received", "urn:xmpp:receipts")) {
					receiptId = navigator.H("id");
				} else if (enableReceipts && IsElement("request", "urn:xmpp:receipts")) {
					this.Send(string.Concat(new string[]
					{
						"<message from='",
						this.EscapeXml(to),
						"' to='",
						this.EscapeXml(from),
						"' id='XMPPMessage",
						this.NextMessageId(),
						"'><received xmlns='urn:xmpp:receipts' id='",
						this.EscapeXml(id),
						"'/></message>"
					}));
				} else if (IsElement("delay", "urn:xmpp:delay")) {
					messageStamp = navigator.H("stamp");
				} else {
					extra.PC(navigator.tt());
				}
			}
			// The raw stanza in adv is exposed as currentStanza only while the event runs. The
			// per-message fields are then cleared.
			lock (((XmppStreamBase)this).C) {
				currentStanza = adv;
				this.RaiseMessageReceived(id, from, typeIndex, subject, thread, body, html, extra.Y());
				currentStanza = "";
				receiptId = "";
				messageStamp = "";
			}
		}

		/// <summary>
		/// The sink sees every iq first and can mark it handled, which skips all further
		/// processing. Otherwise an error iq closes any transfer with that iq id, sending no close,
		/// and then throws.
		/// </summary>
		private void HandleIq() {
			string id = "";
			string type = "";
			string from = "";
			id = navigator.H("id");
			type = navigator.H("type");
			from = navigator.H("from");
			bool[] handled = new bool[1];
			this.RaiseAuthRequest(this.adv, id, from, type, handled);
			bool flag2 = handled[0];
			if (!flag2) {
				flag2 = StringHelper2.nX(type, "error");
				if (flag2) {
					this.CloseTransfer(this.FindTransfer(id, false, -1), from, false, false, false);
					this.ThrowStanzaError();
				}
				// Tracks whether a reply was already sent, so the generic result below is not sent
				// as well.
				bool respondedInline = false;
				try {
					flag2 = navigator.r().W() > 0;
					if (flag2) {
						navigator.lU("[1]");
						flag2 = this.IsElement("query", "jabber:iq:roster");
						if (flag2) {
							this.HandleRoster(type);
						} else {
							flag2 = this.IsElement("query", "jabber:iq:register");
							if (flag2) {
								this.ReadRegistrationFields();
							} else {
								flag2 = this.IsElement("bind", "urn:ietf:params:xml:ns:xmpp-bind");
								if (flag2) {
									navigator.lU("jid");
									this.SetAccount(navigator.tI(), "", "");
								} else {
									flag2 = this.IsElement("query", "http://jabber.org/protocol/disco#info");
									if (flag2) {
										this.HandleDiscoInfo(id, type, from);
									} else {
										flag2 = this.IsElement("ping", "urn:xmpp:ping");
										if (flag2) {
											respondedInline = true;
											this.Send(string.Concat(new string[]
											{
												"<iq from='",
												this.GetAccountLabel(),
												"' to='",
												this.EscapeXml((from.Length > 0) ? from : this.GetDomain()),
												"' id='",
												this.EscapeXml(id),
												"' type='result'/>"
											}));
										} else {
											flag2 = this.IsElement("si", "http://jabber.org/protocol/si");
											if (flag2) {
												respondedInline = true;
												this.HandleStreamInitiation(id, type, from);
											} else {
												flag2 = HasNamespace("http://jabber.org/protocol/ibb");
												if (flag2) {
													respondedInline = true;
													this.HandleIbb(id, from);
												}
											}
										}
									}
								}
							}
						}
					}
				} catch (Exception) {
					// Any failure while handling a set that has an id is answered with an error
					// iq, and the rest is skipped.
					flag2 = StringHelper2.nX(type, "set") && id.Length > 0;
					if (flag2) {
						this.Send(string.Concat(new string[]
						{
							"<iq from='",
							this.GetAccountLabel(),
							"' to='",
							this.GetDomain(),
							"' id='",
							this.EscapeXml(id),
							"' type='error'/>"
						}));
					}
					return;
				}
				// A result not answered above advances the upload transfer waiting on that iq id
				// by one block.
				flag2 = StringHelper2.nX(type, "result");
				if (flag2) {
					flag2 = !respondedInline;
					if (flag2) {
						FileTransferSession transfer = this.FindTransfer(id, false, 0);
						flag2 = (transfer != null);
						if (flag2) {
							this.SendNextBlock(transfer, from);
						}
					}
				} else {
					// Any other set with an id gets an empty result.
					flag2 = !respondedInline && StringHelper2.nX(type, "set") && id.Length > 0;
					if (flag2) {
						this.Send(string.Concat(new string[]
						{
							"<iq from='",
							this.GetAccountLabel(),
							"' to='",
							this.GetDomain(),
							"' id='",
							this.EscapeXml(id),
							"' type='result'/>"
						}));
					}
				}
			}
		}

		/// <summary>
		/// Reads up to blockSize bytes and raises a progress event, which can cancel. It then sends
		/// one data iq with a fresh id stored in transfer.b, so the matching result reply calls
		/// this method again. Example: reads of 4096, 4096, 1808 and then 0 bytes send three blocks
		/// with consecutive seq values, then close the transfer as completed.
		/// </summary>
		private void SendNextBlock(FileTransferSession transfer, string to) {
			byte[] buffer = new byte[blockSize];
			try {
				int read = transfer.Q(buffer);
				bool flag = read > 0;
				if (flag) {
					bool[] cancel = new bool[1];
					this.RaiseFileData(transfer.x, transfer.o, transfer.J, transfer.arm, transfer.i(), XmppStreamBase.aan, cancel);
					bool flag3 = cancel[0];
					if (flag3) {
						this.CloseTransfer(transfer, to, false, true);
						return;
					}
					transfer.b = this.NextIqId();
					string data = string.Concat(new object[]
					{
						"<iq from='",
						this.GetAccountLabel(),
						"' to='",
						this.EscapeXml((to.Length > 0) ? to : this.GetDomain()),
						"' id='",
						transfer.b,
						"' type='set'><data xmlns='http://jabber.org/protocol/ibb' sid='",
						this.EscapeXml(transfer.o),
						"' seq='",
						transfer.C,
						"'>",
						StringHelper2.FF(StringHelper2.H(buffer, 0, read, false)),
						"</data></iq>"
					});
					transfer.C++;
					Send(data);
				} else {
					CloseTransfer(transfer, to, true, true);
				}
			} catch (IOException ex) {
				CloseTransfer(transfer, to, false, true);
				OnError(611, "Read file error: " + MessageBase.H(ex));
			}
		}

		/// <summary>
		/// A missing sender falls back to GetDomain(). The session is looked up by sid among
		/// direction 1 transfers, which HandleStreamInitiation creates for incoming offers.
		/// </summary>
		private void HandleIbb(string id, string from) {
			bool flag = from != null && from.Length > 0;
			if (!flag) {
				from = GetDomain();
			}
			FileTransferSession transfer = FindTransfer(navigator.H("sid"), true, 1);
			flag = transfer == null;
			if (flag) {
				OnError(612, "XMPP file transfer protocol error: Unknown file transfer session.");
				SendIqError(id, from, "item-not-found");
				return;
			}
			// open prepares the output with filePath, outputStream and overwrite. data is decoded,
			// reported with the new running total and written. close finishes as completed. Every
			// path that does not return is acknowledged with a result.
			flag = IsElement("open");
			if (flag) {
				try {
					transfer.B(filePath, outputStream, overwrite);
				} catch (MessageBase ex) {
					SendIqError(id, from, "not-acceptable");
					CloseTransfer(transfer, from, false, false);
					OnError(ex.H(), ex.r());
					return;
				}
			} else {
				flag = IsElement("data");
				if (flag) {
					byte[] data = StringHelper2.H(navigator.tI());
					bool[] cancel = new bool[1];
					RaiseFileData(transfer.x, transfer.o, transfer.J, transfer.arm + data.Length, transfer.m(transfer.arm + data.Length), (transfer.ark == null) ? data : XmppStreamBase.aan, cancel);
					bool flag4 = cancel[0];
					if (flag4) {
						SendIqError(id, from, "not-acceptable");
						CloseTransfer(transfer, from, false, false);
						return;
					}
					try {
						transfer.k(data);
					} catch (IOException ex2) {
						SendIqError(id, from, "not-acceptable");
						CloseTransfer(transfer, from, false, false);
						OnError(611, "Write file error: " + MessageBase.H(ex2));
						return;
					}
				} else {
					flag = IsElement("close");
					if (flag) {
						CloseTransfer(transfer, from, true, true);
					}
				}
			}
			string result = string.Concat(new string[]
			{
				"<iq from='",
				this.GetAccountLabel(),
				"' to='",
				this.EscapeXml(from),
				"' id='",
				this.EscapeXml(id),
				"' type='result'/>"
			});
			Send(result);
		}

		/// <summary>
		/// Same as the five-argument form, with sendClose true.
		/// </summary>
		private void CloseTransfer(FileTransferSession transfer, string to, bool completed, bool throwOnError) {
			this.CloseTransfer(transfer, to, completed, throwOnError, true);
		}

		/// <summary>
		/// Only a transfer whose S flag is set sends a close iq, and it clears the flag first so
		/// the close is sent at most once. A MessageBase while sending is ignored. In the finally
		/// block the transfer always raises the closed event and leaves the list; it counts as
		/// completed only if completed is true and arm is not below w.
		/// </summary>
		private void CloseTransfer(FileTransferSession transfer, string to, bool completed, bool throwOnError, bool sendClose) {
			bool flag = transfer != null;
			if (flag) {
				try {
					flag = transfer.S;
					if (flag) {
						transfer.S = false;
						transfer.b = this.NextIqId();
						flag = sendClose;
						if (flag) {
							string closeIq = string.Concat(new string[]
							{
								"<iq from='",
								this.GetAccountLabel(),
								"' to='",
								this.EscapeXml((to.Length > 0) ? to : this.GetDomain()),
								"' id='",
								transfer.b,
								"' type='set'><close xmlns='http://jabber.org/protocol/ibb' sid='",
								this.EscapeXml(transfer.o),
								"'/></iq>"
							});
							this.Send(closeIq);
						}
					}
				} catch (MessageBase) {
				}
				try {
					try {
						transfer.r(acg);
					} catch (IOException ex) {
						completed = false;
						flag = throwOnError;
						if (flag) {
							throw new MessageBase(ex);
						}
					}
				} finally {
					this.RaiseFileClosed(transfer.x, transfer.o, transfer.J, completed && !(transfer.arm < transfer.w));
					lock (((XmppStreamBase)this).C) {
						flag = transfers.Contains(transfer);
						if (flag) {
							transfers.r(transfer);
						}
					}
				}
			}
		}

		/// <summary>
		/// Matches on the iq id in b, or on the session id in o when bySessionId is true. direction
		/// -1 accepts any direction. The first match wins.
		/// </summary>
		private FileTransferSession FindTransfer(string id, bool bySessionId, int direction) {
			int i = 0;
			while (i < transfers.W()) {
				FileTransferSession transfer = (FileTransferSession)transfers.n(i);
				bool directionMatches = direction == -1 || transfer.x == direction;
				bool flag = !bySessionId && transfer.b.Equals(id) && directionMatches;
				if (flag) {
					return transfer;
				}
				flag = bySessionId && transfer.o.Equals(id) && directionMatches;
				if (flag) {
					return transfer;
				}
				i++;
			}
			return null;
		}

		/// <summary>
		/// A set is an incoming offer: it needs a file element and an IBB stream-method field
		/// before the sink is asked. The sink may rename the file or decline. Only an accepted
		/// offer with a non-empty name is answered with IBB and added to transfers.
		/// </summary>
		private void HandleStreamInitiation(string id, string type, string from) {
			bool flag = from != null && from.Length > 0;
			if (!flag) {
				from = GetDomain();
			}
			FileTransferSession transfer = null;
			string text = "";
			bool flag2 = StringHelper2.nX(type, "set");
			if (flag2) {
				transfer = new FileTransferSession(1);
				transfer.o = navigator.H("id");
				flag2 = navigator.lP("/iq/si/file");
				if (!flag2) {
					SendIqError(id, from, "");
				} else {
					transfer.J = navigator.H("name");
					transfer.s = navigator.H("date");
					transfer.b = id;
					transfer.w = StringHelper2.z(navigator.H("size"));
					flag2 = navigator.lP("/iq/si/feature/x/field");
					if (!flag2) {
						OnError(611, "XMPP file transfer protocol error: Miss field element.");
						SendIqError(id, from, "");
					} else {
						flag2 = (navigator.tt().IndexOf("http://jabber.org/protocol/ibb") >= 0);
						if (!flag2) {
							OnError(611, "XMPP file transfer protocol error: Cannot found IBB protocol.");
							SendIqError(id, from, "service-unavailable");
						} else {
							string[] names = new string[] { transfer.J };
							bool[] accept = new bool[] { true };
							this.RaiseFileOffer(transfer.x, transfer.o, from, names, transfer.s, transfer.w, accept);
							transfer.J = names[0];
							flag2 = (accept[0] && transfer.J != null && transfer.J.Length > 0);
							if (flag2) {
								text = string.Concat(new string[]
								{
									"<iq type='result' id='",
									this.EscapeXml(id),
									"' to='",
									this.EscapeXml(from),
									"' from='",
									this.GetAccountLabel(),
									"'><si xmlns='http://jabber.org/protocol/si'><feature xmlns='http://jabber.org/protocol/feature-neg'><x xmlns='jabber:x:data' type='submit'><field var='stream-method'><value>http://jabber.org/protocol/ibb</value></field></x></feature></si></iq>"
								});
								Send(text);
								lock (((XmppStreamBase)this).C) {
									transfers.Add(transfer);
								}
							} else {
								SendIqError(id, from, "not-acceptable");
								this.CloseTransfer(transfer, from, false, false);
								// A declined offer is refused and closed. If it was declined
								// because the name was empty, it then throws 611.
								flag2 = transfer.J == null || transfer.J.Length == 0;
								if (flag2) {
									throw new MessageBase(611, "Cannot send file: filename cannot be empty.");
								}
							}
						}
					}
				}
			} else {
				// A result means the peer accepted an outgoing offer. The IBB open sent here gets
				// a result that HandleIq turns into the first data block through SendNextBlock.
				flag2 = StringHelper2.nX(type, "result");
				if (flag2) {
					transfer = FindTransfer(id, false, 0);
					flag2 = (transfer == null);
					if (flag2) {
						OnError(612, "XMPP file transfer protocol error: Unknown file transfer session.");
						SendIqError(id, from, "item-not-found");
					} else {
						flag2 = (navigator.lP("/iq/si/feature/x/field") && navigator.tt().IndexOf("http://jabber.org/protocol/ibb") >= 0);
						if (!flag2) {
							SendIqError(id, from, "service-unavailable");
							OnError(611, "Unsupported file transfer protocol.");
							this.CloseTransfer(transfer, from, false, true);
						} else {
							transfer.b = NextIqId();
							text = string.Concat(new object[]
							{
								"<iq type='set' id='",
								transfer.b,
								"' to='",
								this.EscapeXml(from),
								"' from='",
								this.GetAccountLabel(),
								"'><open xmlns='http://jabber.org/protocol/ibb' sid='",
								this.EscapeXml(transfer.o),
								"' block-size='",
								this.blockSize,
								"'/></iq>"
							});
							Send(text);
							transfer.S = true;
						}
					}
				}
			}
		}

		/// <summary>
		/// With an empty condition, the error iq has no error child. "item-not-found" becomes
		/// &lt;error type='cancel'&gt;&lt;item-not-found .../&gt;&lt;/error&gt;.
		/// </summary>
		private void SendIqError(string id, string to, string condition) {
			string text = string.Concat(new string[]
			{
				"<iq from='",
				GetAccountLabel(),
				"' to='",
				EscapeXml(to),
				"' id='",
				EscapeXml(id),
				"' type='error'>"
			});
			bool flag = condition != null && condition.Length > 0;
			if (flag) {
				text += "<error type='cancel'><";
				text += condition;
				text += " xmlns='urn:ietf:params:xml:ns:xmpp-stanzas'/></error>";
			}
			text += "</iq>";
			Send(text);
		}

		/// <summary>
		/// Answers only "get" queries with a fixed feature list, adding receipts when they are
		/// enabled.
		/// </summary>
		private void HandleDiscoInfo(string id, string type, string from) {
			bool flag = StringHelper2.nX(type, "get");
			if (flag) {
				string text = string.Concat(new string[]
				{
					"<iq type='result' id='",
					this.EscapeXml(id),
					"' to='",
					this.EscapeXml((from.Length > 0) ? from : this.GetDomain()),
					"' from='",
					this.GetAccountLabel(),
					"'><query xmlns='http://jabber.org/protocol/disco#info'><feature var='http://jabber.org/protocol/disco#info'/><feature var='http://jabber.org/protocol/si/profile/file-transfer'/><feature var='http://jabber.org/protocol/ibb'/><feature var='urn:xmpp:jingle:1'/>"
				});
				flag = enableReceipts;
				if (flag) {
					text += "<feature var='urn:xmpp:receipts'/>";
				}
				text += "</query></iq>";
				Send(text);
			}
		}

		/// <summary>
		/// A result replaces the whole list. A set pushes single updates into the existing list.
		/// RaiseRosterLoaded fires after either.
		/// </summary>
		private void HandleRoster(string type) {
			int count = navigator.r().W();
			bool flag = StringHelper2.nX(type, "result");
			if (flag) {
				buddies.Clear();
			}
			for (int i = 0; i < count; i++) {
				XmppBuddy buddy = this.ParseRosterItem(i);
				flag = StringHelper2.nX(type, "result");
				if (flag) {
					buddies.Add(buddy);
				} else {
					flag = StringHelper2.nX(type, "set");
					if (flag) {
						this.UpdateBuddy(buddy);
					}
				}
			}
			this.RaiseRosterLoaded();
		}

		/// <summary>
		/// index is 0-based, so the path uses index + 1. Any child other than item or group throws
		/// 603. Groups are joined with commas: "Friends" and "Work" give "Friends,Work".
		/// </summary>
		private XmppBuddy ParseRosterItem(int index) {
			XmppBuddy buddy = new XmppBuddy(this);
			navigator.lU("[" + (index + 1) + "]");
			bool flag = this.IsElement("item");
			string text;
			if (!flag) {
				text = "XML data is invalid: expected \"item\" tag but found \"" + navigator.tV() + "\".";
				throw new MessageBase(603, text);
			}
			buddy.v = this.CreateAddress(navigator.H("jid"));
			buddy.J = navigator.H("name");
			buddy.a = navigator.H("ask");
			buddy.l = navigator.H("nickname");
			text = navigator.H("subscription");
			// The last matching subscription value wins. An unknown value leaves buddy.X as it
			// was.
			for (int i = 0; i < SubscriptionValues.Length; i++) {
				flag = StringHelper2.nX(text, SubscriptionValues[i]);
				if (flag) {
					buddy.X = i;
				}
			}
			int count = navigator.r().W();
			for (int j = 1; j <= count; j++) {
				navigator.lU("[" + j + "]");
				flag = this.IsElement("group");
				if (!flag) {
					text = "XML data is invalid: expected \"group\" tag but found \"" + navigator.tV() + "\".";
					throw new MessageBase(603, text);
				}
				buddy.k = buddy.k + ((j > 1) ? "," : "") + navigator.tI();
				navigator.lU("..");
			}
			navigator.lU("..");
			XmppBuddy result = buddy;
			return result;
		}

		/// <summary>
		/// Finds the buddy by Equals. A non-removal is appended when it is new, then stored and
		/// announced. A removal is stored and announced before it is deleted, so the handler can
		/// still read the buddy at that index.
		/// </summary>
		private void UpdateBuddy(XmppBuddy buddy) {
			int i;
			bool flag;
			for (i = 0; i < GetBuddyCount(); i++) {
				flag = !this.GetBuddy(i).Equals(buddy);
				if (!flag) {
					break;
				}
			}
			flag = (buddy.X != 4);
			if (flag) {
				flag = (i == GetBuddyCount());
				if (flag) {
					buddies.Add(new XmppBuddy(this));
				}
				this.SetBuddy(i, buddy);
				this.RaiseBuddyChanged(i);
			} else {
				flag = (i == buddies.W());
				if (!flag) {
					this.SetBuddy(i, buddy);
					this.RaiseBuddyChanged(i);
					buddies.D(i);
				}
			}
		}

		/// <summary>
		/// The input is streamId followed by the password, so this must run after the current
		/// stream's header has arrived.
		/// </summary>
		private string ComputeDigest() {
			byte[] array = StringHelper2.Fw(this.streamId + this.password);
			array = StringHelper2.G(7, array);
			array = StringHelper2.G(8, array);
			string result = StringHelper2.FF(array);
			return result;
		}

		/// <summary>
		/// Decompresses when a compressor exists, decodes with b.E and feeds inputParser. A
		/// MessageBase goes to F instead of propagating to the caller.
		/// </summary>
		public override void ReceiveBytes(byte[] data, bool last) {
			try {
				bool flag = compressor != null;
				if (flag) {
					data = compressor.W(data, 0, data.Length);
				}
				inputParser.ll(((XmppStreamBase)this).b.E(data));
			} catch (MessageBase ex) {
				this.F(ex);
			}
		}

		/// <summary>
		/// Only version "1.0" leads to a features element. An older server is assumed to support
		/// only IQ authentication, and its features count as already received.
		/// </summary>
		public void HandleStreamStart(string xml) {
			this.OnDebugLog(1, xml);
			streamId = inputParser.H("id");
			string version = inputParser.H("version");
			bool flag = version.Equals("1.0");
			if (flag) {
				streamVersion = 1;
			} else {
				serverAuthMethods.Add("AuthIQ/Plaintext");
				serverAuthMethods.Add("AuthIQ/Digest");
				featuresReceived = true;
			}
			streamStarted = true;
		}

		/// <summary>
		/// A server stream end is answered by closing this side's stream.
		/// </summary>
		public void HandleStreamEnd(string xml) {
			OnDebugLog(1, xml);
			CloseStreams();
		}

		/// <summary>
		/// Stores the raw text in adv, loads it into navigator, and decides whether it is the
		/// awaited reply before dispatching it. With expectation arrays, namespace i and name i
		/// must both match: an SASL &lt;challenge&gt; matches pair 1 of the digest arrays.
		/// </summary>
		public void HandleIncomingXml(string xml) {
			adv = xml;
			OnDebugLog(1, xml);
			navigator.i(xml, true);
			string name = navigator.tV();
			string rootName = navigator.tJ();
			string ns = navigator.te();
			bool isResponse = false;
			bool flag2 = waitingForResponse;
			if (flag2) {
				flag2 = (expectedNames != null && expectedNames.Length > 0) || (expectedNamespaces != null && expectedNamespaces.Length > 0);
				if (flag2) {
					for (int i = 0; i < expectedNamespaces.Length && !isResponse; i++) {
						flag2 = StringHelper2.nX(ns, expectedNamespaces[i]);
						if (flag2) {
							isResponse = StringHelper2.nX(name, expectedNames[i]);
						}
					}
				} else {
					// With empty expectation arrays, as passed by SendRequest, an iq counts as the
					// reply only if its id equals lastId and its type is "result" or "error". Any other
					// top-level stanza also ends the wait here, so the reply's content is checked
					// later.
					navigator.lU("/");
					flag2 = IsElement("iq");
					if (flag2) {
						string id = navigator.H("id");
						string type = navigator.H("type");
						isResponse = (StringHelper2.nX(id, lastId)
							&& (StringHelper2.nX(type, "result") || StringHelper2.nX(type, "error")));
					} else {
						isResponse = true;
					}
				}
			}
			try {
				flag2 = StringHelper2.nX(name, "stream:features");
				if (flag2) {
					ParseFeatures();
				} else {
					flag2 = StringHelper2.nX(name, "presence");
					if (flag2) {
						HandlePresence();
					} else {
						flag2 = StringHelper2.nX(name, "message");
						if (flag2) {
							HandleMessage();
						} else {
							flag2 = StringHelper2.nX(name, "iq");
							if (flag2) {
								HandleIq();
							} else {
								// A stream error that is the awaited reply is left for SendAndWait
								// to report.
								flag2 = StringHelper2.nX(name, "stream:error") && !isResponse;
								if (flag2) {
									HandleStreamError(false);
								} else {
									// An unrecognised child of the stream is reported through F as
									// invalid data.
									flag2 = StringHelper2.nX(rootName, "stream:stream");
									if (flag2) {
										string value = "XML data is invalid: encountered unknown root element tag \"" + navigator.tV() + "\".";
										F(new MessageBase(603, value));
									}
								}
							}
						}
					}
				}
			} catch (MessageBase ex) {
				// Failures in the awaited reply go through F. Failures in background stanzas go
				// through H.
				flag2 = isResponse;
				if (flag2) {
					this.F(ex);
				} else {
					this.H(ex);
				}
			}
			// The wait ends only after the handler has run, so SendAndWait sees the reply's
			// effects.
			flag2 = (waitingForResponse && isResponse);
			if (flag2) {
				expectedNames = expectedNamespaces = null;
				waitingForResponse = false;
			}
			DictionaryHelper.E(((XmppStreamBase)this).C);
		}

		/// <summary>
		/// Each Raise and On forwarder below calls the sink only when eventSink is set. Without
		/// one, out arrays keep their default values.
		/// </summary>
		public void RaiseBuddyChanged(int index) {
			bool flag = eventSink != null;
			if (flag) {
				eventSink.Pq(index);
			}
		}

		public override void OnTransferNotice(string host, int port, string text, string extra) {
			bool flag = eventSink != null;
			if (flag) {
				eventSink.s(host, port, text);
			}
		}

		public override void OnNotify(int code, string text) {
			bool flag = eventSink != null;
			if (flag) {
				eventSink.ed(code, text);
			}
		}

		/// <summary>
		/// The compressor is dropped on disconnect, so the next connection starts uncompressed.
		/// </summary>
		public override void OnDisconnect(int code, string text) {
			bool flag = compressor != null;
			if (flag) {
				compressor.E();
				compressor = null;
			}
			flag = eventSink != null;
			if (flag) {
				eventSink.eU(code, text);
			}
		}

		public override void OnStateChanged() {
			bool flag = eventSink != null;
			if (flag) {
				eventSink.vJ();
			}
		}

		public override void OnError(int code, string text) {
			bool flag = eventSink != null;
			if (flag) {
				eventSink.eL(code, text);
			}
		}

		/// <summary>
		/// The sender address is split through JabberId into parts S, P and F before it is passed
		/// on.
		/// </summary>
		public void RaiseMessageReceived(string id, string from, int type, string subject, string thread, string body, string html, string extra) {
			bool flag = eventSink != null;
			if (flag) {
				JabberId sender = new JabberId(from);
				eventSink.t(id, sender.S, sender.P, sender.F, type, subject, thread, body, html, extra);
			}
		}

		public override void OnDebugLog(int level, string text) {
			bool flag = eventSink != null;
			if (flag) {
				eventSink.eI(level, text);
			}
		}

		public void RaiseAuthRequest(string stanza, string id, string from, string type, bool[] handled) {
			bool flag = eventSink != null;
			if (flag) {
				eventSink.U(stanza, id, from, type, handled);
			}
		}

		public void RaiseRosterLoaded() {
			bool flag = eventSink != null;
			if (flag) {
				eventSink.vs();
			}
		}

		public void RaisePresenceChanged(string from, int status, string text) {
			bool flag = eventSink != null;
			if (flag) {
				JabberId sender = new JabberId(from);
				eventSink.d(sender.S, sender.P, sender.F, status, text);
			}
		}

		public void RaiseSubscribeRequest(string from, bool[] accept) {
			bool flag = eventSink != null;
			if (flag) {
				JabberId sender = new JabberId(from);
				eventSink.N(sender.S, sender.P, accept);
			}
		}

		public void RaiseFileOffer(int direction, string sessionId, string from, string[] names, string date, long size, bool[] accept) {
			bool flag = eventSink != null;
			if (flag) {
				JabberId sender = new JabberId(from);
				eventSink.K(direction, sessionId, sender.S, sender.P, sender.F, names, date, size, accept);
			}
		}

		public void RaiseFileData(int direction, string sessionId, string name, long transferred, int percent, byte[] data, bool[] cancel) {
			bool flag = eventSink != null;
			if (flag) {
				eventSink.t(direction, sessionId, name, transferred, percent, data, cancel);
			}
		}

		public void RaiseFileClosed(int direction, string sessionId, string name, bool completed) {
			bool flag = eventSink != null;
			if (flag) {
				eventSink.L(direction, sessionId, name, completed);
			}
		}

		/// <summary>
		/// Escapes the five XML special characters: "a&lt;b &amp; 'c'" becomes "a&amp;lt;b
		/// &amp;amp; &amp;apos;c&amp;apos;". value must not be null, so callers pass "" in its
		/// place.
		/// </summary>
		private string EscapeXml(string value) {
			TextBuffer buffer = new TextBuffer();
			int i = 0;
			while (i < value.Length) {
				char c = value[i];
				switch (c) {
				case '<':
					buffer.PC("&lt;");
					break;
				case '>':
					buffer.PC("&gt;");
					break;
				case '\'':
					buffer.PC("&apos;");
					break;
				case '"':
					buffer.PC("&quot;");
					break;
				case '&':
					buffer.PC("&amp;");
					break;
				default:
					buffer.PC(c);
					break;
				}
				i++;
			}
			string result = buffer.Y();
			return result;
		}

		/// <summary>
		/// A null buffer is skipped, so these callbacks write nothing before SetBodyText creates
		/// the buffers.
		/// </summary>
		private static void AppendText(TextBuffer buffer, string text) {
			bool flag = buffer != null;
			if (flag) {
				buffer.PC(text);
			}
		}

		private static void AppendChar(TextBuffer buffer, char c) {
			bool flag = buffer != null;
			if (flag) {
				buffer.PC(c);
			}
		}

		/// <summary>
		/// Each byte becomes one char. The marks 1 to 5 that MapEntity produces are escaped again
		/// for the HTML and written literally to the plain text. Outside PRE, whitespace runs
		/// become one space in the plain text while the HTML keeps them: "a \n b" gives "a b".
		/// </summary>
		public void ProcessRichText(byte[] data) {
			bool lastWasSpace = false;
			bool flag3;
			bool flag2 = (messageText.Length > 0);
			if (flag2) {
				char c = messageText[messageText.Length - 1];
				flag3 = ((c == ' ') || (c == '\n'));
				if (flag3) {
					lastWasSpace = true;
				}
			}
			int num = 0;
			while (num < data.Length) {
				char c2 = (char)data[num];
				switch (c2) {
				case '\t':
				case '\n':
				case '\r':
				case ' ':
					AppendChar(htmlBuffer, c2);
					flag3 = inPreformatted;
					if (flag3) {
						AppendChar(plainTextBuffer, c2);
					} else {
						flag3 = lastWasSpace;
						if (flag3) {
							break;
						}
						AppendChar(plainTextBuffer, ' ');
					}
					lastWasSpace = true;
					break;
				case '\u0001':
					AppendChar(plainTextBuffer, '<');
					lastWasSpace = false;
					AppendText(htmlBuffer, "&lt;");
					break;
				case '\u0002':
					AppendChar(plainTextBuffer, '>');
					lastWasSpace = false;
					AppendText(htmlBuffer, "&gt;");
					break;
				case '\u0003':
					AppendChar(plainTextBuffer, '&');
					lastWasSpace = false;
					AppendText(htmlBuffer, "&amp;");
					break;
				case '\u0004':
					AppendChar(plainTextBuffer, ' ');
					lastWasSpace = true;
					AppendText(htmlBuffer, "&nbsp;");
					break;
				case '\u0005':
					AppendChar(plainTextBuffer, '"');
					lastWasSpace = false;
					AppendText(htmlBuffer, "&quot;");
					break;
				default:
					AppendChar(plainTextBuffer, c2);
					lastWasSpace = false;
					AppendChar(htmlBuffer, c2);
					break;
				}
				num++;
			}
		}

		public void OnElementStart(string name, string ns) {
		}

		public void OnDocumentStart(string text) {
		}

		/// <summary>
		/// The text goes to the HTML unchanged. The plain text gets a space first unless
		/// messageText already ends in a space or newline.
		/// </summary>
		public void AppendRichText(string text) {
			bool flag = messageText.Length > 0;
			if (flag) {
				char c = messageText[messageText.Length - 1];
				flag = !(c == ' ' || c == '\n');
				if (flag) {
					AppendChar(plainTextBuffer, ' ');
				}
			}
			AppendText(htmlBuffer, text);
		}

		/// <summary>
		/// Maps five entity names to the marks 1 to 5 that ProcessRichText and WriteStartElement
		/// translate back. Any other name leaves result[0] unchanged.
		/// </summary>
		public void MapEntity(string name, string[] result) {
			bool flag = StringHelper2.nX(name, "lt");
			if (flag) {
				result[0] = string.Concat((object)'\u0001');
			} else {
				flag = StringHelper2.nX(name, "gt");
				if (flag) {
					result[0] = string.Concat((object)'\u0002');
				} else {
					flag = StringHelper2.nX(name, "amp");
					if (flag) {
						result[0] = string.Concat((object)'\u0003');
					} else {
						flag = StringHelper2.nX(name, "nbsp");
						if (flag) {
							result[0] = string.Concat((object)'\u0004');
						} else {
							flag = StringHelper2.nX(name, "quot");
							if (flag) {
								result[0] = string.Concat((object)'\u0005');
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Rebuilds the tag with its attributes, written bare when empty. A value with a double
		/// quote after its first character is wrapped in single quotes. In the plain text, P adds a
		/// blank line, block tags add a line break, and cells and list items add two spaces:
		/// "&lt;P&gt;Hi&lt;BR&gt;there" gives "\r\n\r\nHi\r\nthere".
		/// </summary>
		public void WriteStartElement(string ns, string prefix, string name, bool isEmpty) {
			AppendText(htmlBuffer, "<" + name);
			bool flag = StringHelper2.nX(name, "PRE");
			if (flag) {
				inPreformatted = true;
			}
			for (int i = 0; i < htmlNavigator.ano.W(); i++) {
				XmlAttribute attribute = (XmlAttribute)htmlNavigator.ano.p(i);
				string text = attribute.V();
				string text2 = attribute.F();
				AppendText(htmlBuffer, " " + text);
				flag = (text2.Length > 0);
				if (flag) {
					char quote = (text2.IndexOf("\"") > 0) ? '\'' : '"';
					AppendText(htmlBuffer, "=" + quote);
					char[] array = text2.ToCharArray();
					for (int j = 0; j < array.Length; j++) {
						switch (array[j]) {
						case '\u0001':
							AppendText(htmlBuffer, "&lt;");
							break;
						case '\u0002':
							AppendText(htmlBuffer, "&gt;");
							break;
						case '\u0003':
							AppendText(htmlBuffer, "&amp;");
							break;
						case '\u0004':
							AppendText(htmlBuffer, "&nbsp;");
							break;
						case '\u0005':
							AppendText(htmlBuffer, "&quot;");
							break;
						default:
							AppendChar(htmlBuffer, array[j]);
							break;
						}
					}
					AppendChar(htmlBuffer, quote);
				}
			}
			AppendText(htmlBuffer, ">");
			flag = StringHelper2.nX(name, "P");
			if (flag) {
				AppendText(plainTextBuffer, "\r\n\r\n");
			} else {
				flag = (StringHelper2.nX(name, "BR") || StringHelper2.nX(name, "LI") || StringHelper2.nX(name, "DT") || StringHelper2.nX(name, "DD") || StringHelper2.nX(name, "UL") || StringHelper2.nX(name, "H1") || StringHelper2.nX(name, "H2") || StringHelper2.nX(name, "H3") || StringHelper2.nX(name, "H4") || StringHelper2.nX(name, "H5") || StringHelper2.nX(name, "H6") || StringHelper2.nX(name, "H7") || StringHelper2.nX(name, "H8") || StringHelper2.nX(name, "H9") || StringHelper2.nX(name, "DIV") || StringHelper2.nX(name, "OL") || StringHelper2.nX(name, "TR"));
				if (flag) {
					AppendText(plainTextBuffer, "\r\n");
				}
			}
			flag = (StringHelper2.nX(name, "TD") || StringHelper2.nX(name, "TH") || StringHelper2.nX(name, "LI") || StringHelper2.nX(name, "DT") || StringHelper2.nX(name, "DD"));
			if (flag) {
				AppendText(plainTextBuffer, "  ");
			}
		}

		/// <summary>
		/// Leaving PRE turns whitespace collapsing back on before the closing tag is written.
		/// </summary>
		public void WriteEndElement(string ns, string prefix, string name, bool isEmpty) {
			bool flag = StringHelper2.nX(name, "PRE");
			if (flag) {
				inPreformatted = false;
			}
			AppendText(htmlBuffer, "</" + name + ">");
		}

		public void WriteProcessingInstruction(string text) {
			AppendText(htmlBuffer, "<?" + text + ">");
		}

		public void WriteComment(string text) {
			AppendText(htmlBuffer, "<!--" + text + "-->");
		}

		public void WriteEvdeFen(string name, string text) {
			AppendText(htmlBuffer, string.Concat(new string[]
			{
				"<![ ",
				name,
				" [",
				text,
				"]]>"
			}));
		}

		public void WriteDeclaration(string text) {
			AppendText(htmlBuffer, "<!" + text + ">");
		}

		/// <summary>
		/// The name and namespace arrays are paired by index, and the order of each value list
		/// fixes the codes used elsewhere in the class.
		/// </summary>
		static XmppSession() {
			streamEndTag = "</stream:stream>";
			noResponses = new string[0];
			digestResponseNames = new string[]
			{
				"success",
				"challenge",
				"failure"
			};
			digestResponseNamespaces = new string[]
			{
				"urn:ietf:params:xml:ns:xmpp-sasl",
				"urn:ietf:params:xml:ns:xmpp-sasl",
				"urn:ietf:params:xml:ns:xmpp-sasl"
			};
			finalResponseNames = new string[]
			{
				"success",
				"failure"
			};
			finalResponseNamespaces = new string[]
			{
				"urn:ietf:params:xml:ns:xmpp-sasl",
				"urn:ietf:params:xml:ns:xmpp-sasl"
			};
			ntlmResponseNames = new string[]
			{
				"success",
				"challenge",
				"failure"
			};
			ntlmResponseNamespaces = new string[]
			{
				"urn:ietf:params:xml:ns:xmpp-sasl",
				"urn:ietf:params:xml:ns:xmpp-sasl",
				"urn:ietf:params:xml:ns:xmpp-sasl"
			};
			gssapiResponseNames = new string[]
			{
				"success",
				"challenge",
				"failure"
			};
			gssapiResponseNamespaces = new string[]
			{
				"urn:ietf:params:xml:ns:xmpp-sasl",
				"urn:ietf:params:xml:ns:xmpp-sasl",
				"urn:ietf:params:xml:ns:xmpp-sasl"
			};
			streamErrorNames = new string[]
			{
				"stream:error"
			};
			streamErrorNamespaces = new string[]
			{
				"http://etherx.jabber.org/streams"
			};
			presenceShowValues = new string[]
			{
				"offline",
				"chat",
				"away",
				"xa",
				"dnd"
			};
			presenceStatusTexts = new string[]
			{
				"Offline.",
				"Available for Chat.",
				"Away.",
				"Extended Away.",
				"Do Not Disturb."
			};
			allAuthMethods = new string[]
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
			SubscriptionValues = new string[]
			{
				"none",
				"to",
				"from",
				"both",
				"remove"
			};
			messageTypes = new string[]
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
