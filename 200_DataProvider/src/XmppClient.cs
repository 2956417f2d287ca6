/*
 * Runs an XMPP client session on top of a transfer session: it opens the XML stream, applies TLS,
 * authenticates with a SASL mechanism or legacy IQ auth, may switch to zlib compression, binds a
 * resource, starts a session, fetches the roster and announces presence. Outgoing text goes
 * through SendStanza, which writes it on the connection, through the inflater when one exists.
 * Incoming bytes enter OnDataArrived and are parsed by inputStream, and each complete stanza
 * reaches HandleIncomingXml, which hands it to the presence, message, IQ and stream-feature
 * handlers. Blocking request/reply steps use SendAndWait: it records the expected reply in shared
 * fields and pumps the connection until HandleIncomingXml clears awaitingResponse. File transfers
 * use stream initiation with in-band blocks tracked in the transfers list, and the HTML parser
 * callbacks at the end rebuild message markup and a plain-text copy.
 */
namespace DataProvider {
    using System;
    using System.Collections;
    using System.IO;
    using System.Security.Cryptography;
    using System.Threading;
    /// <summary>
    /// Sealed client that leaves connection handling, socket I/O and the lock object P to the base
    /// types, reached through short member names. It passes itself as owner to inputStream and
    /// htmlParser, and every Notify and On method forwards to the events sink only when one has
    /// been set.
    /// </summary>
    internal sealed class XmppClient : TransferSession3, IRssWriter {

        /// <summary>
        /// Closing tag of the client stream, sent by CloseXmlStream; it and its byte form are
        /// filled in by the static constructor.
        /// </summary>
        private static string StreamEnd;
        private static byte[] StreamEndBytes;

        /// <summary>
        /// Built with a null owner; SendStanza appends each outgoing text to it and then resets it,
        /// so a text it rejects is never written to the connection.
        /// </summary>
        private XmlStream outputStream = null;
        /// <summary>
        /// Built with this client as owner and fed the decoded incoming text by OnDataArrived;
        /// HandleStreamHeader reads the stream id and version attributes from it.
        /// </summary>
        private XmlStream inputStream = null;
        /// <summary>
        /// Builds a DOM of the current stanza, loaded by HandleIncomingXml, so the handlers can
        /// move over it with ValidateXPath; its cursor is shared, so each handler steps back with
        /// ".." after entering a child.
        /// </summary>
        private MarkupParser stanzaParser = null;
        /// <summary>
        /// Parser whose owner is this client; OnHtmlStartTag reads the attributes of the current
        /// tag from it.
        /// </summary>
        private MarkupParser htmlParser = null;
        // State
        private bool streamOpen = false;
        /// <summary>
        /// OpenXmlStream blocks until both this and featuresReceived are true; ResetStreams clears
        /// both for every new stream.
        /// </summary>
        private bool streamHeaderReceived = false;
        /// <summary>
        /// Set to 1 only when the stream header carries version 1.0; ParseStreamFeatures ignores
        /// the features element while it stays 0.
        /// </summary>
        private int streamVersion = 0;
        /// <summary>
        /// Set by ParseStreamFeatures from the current stream's features; RunLoginSequence binds a
        /// resource or starts a session only when the matching flag is set.
        /// </summary>
        private bool bindAvailable = false;
        private bool sessionAvailable = false;
        /// <summary>
        /// Guard checked by the mechanism loop in ParseStreamFeatures; ResetStreams sets it back to
        /// false for each stream.
        /// </summary>
        private bool stopMechanisms = false;
        /// <summary>
        /// When true, SetPresenceAvailable sends no presence stanza but still records the requested
        /// availability.
        /// </summary>
        private bool ignorePresence = false;
        private bool retrieveRoster = true;
        /// <summary>
        /// Compression is requested only when this is set and the server listed at least one
        /// compression method.
        /// </summary>
        private bool useCompression = false;
        /// <summary>
        /// Set only when the server offers starttls and mK() is true; RunLoginSequence fails with
        /// 606 when TLS is demanded and this stays false.
        /// </summary>
        private bool tlsAvailable = false;
        /// <summary>
        /// Holds the user, domain and resource parts; GetUserName, GetResource and GetJidString
        /// read its l, t and q members, and after binding HandleIq replaces it with the JID the
        /// server returns.
        /// </summary>
        private Jid jid = new Jid("", "", "");
        /// <summary>
        /// Passed to the PLAIN and DIGEST-MD5 encoders together with the user and password.
        /// </summary>
        private string authorizationIdentity = "";
        /// <summary>
        /// Empty means GetServerDomain falls back to the domain part of jid; BuildFullJid reads
        /// this field directly, without that fallback.
        /// </summary>
        private string serverDomain = "";
        /// <summary>
        /// Empty means GetServerName falls back to GetLocalStream; serverNameFromHost records that
        /// the value was set by SetConnectionHost, so only such a value is cleared when the host
        /// changes.
        /// </summary>
        private string serverName = "";
        private bool serverNameFromHost = false;
        private string domainOverride = "";
        private string password = "";
        /// <summary>
        /// Empty arrays passed to SendAndWait mean "wait for the IQ result whose id equals lastId,
        /// or for any non-IQ element".
        /// </summary>
        private static string[] NoNames = new string[]{};
        /// <summary>
        /// Filled from the second DIGEST-MD5 challenge, through GetServerAuth on the digest
        /// authenticator.
        /// </summary>
        private string serverAuth = "";
        /// <summary>
        /// Id attribute of the current stream header; ComputeDigest hashes it together with the
        /// password, so a digest is only valid for the stream it was computed on.
        /// </summary>
        private string streamId = "";
        /// <summary>
        /// Index into ShowValues and ShowDescriptions, starting at 1 ("chat"); SendPresence puts
        /// both the show value and presenceStatus in the stanza.
        /// </summary>
        private int presenceShow = 1;
        private string presenceStatus = ShowDescriptions[1];
        private bool presenceAvailable = false;
        /// <summary>
        /// Client preference order used by Authenticate; the first entry also offered by the server
        /// is the one tried.
        /// </summary>
        private string[] authMethods = AllAuthMethods;
        /// <summary>
        /// Kept and reported through the DefaultAuthMethods setting; SetAuthMethodList replaces it
        /// with the entries of a list that match AllAuthMethods.
        /// </summary>
        private string[] defaultAuthMethods = new string[]{"AuthIQ/Digest", "AuthIQ/Plaintext"};
        // SASL auth methods
        private ItemList serverAuthMethods = new ItemList();
        /// <summary>
        /// Parallel name/namespace arrays for SendAndWait: HandleIncomingXml accepts a reply only
        /// when its namespace matches entry i and its name matches name i at the same index.
        /// </summary>
        private static string[] SaslChallengeNames = new string[]{"success","challenge","failure",};
        private static string[] SaslChallengeNamespaces = new string[]{"urn:ietf:params:xml:ns:xmpp-sasl","urn:ietf:params:xml:ns:xmpp-sasl","urn:ietf:params:xml:ns:xmpp-sasl",};
        private static string[] SaslResultNames = new string[]{"success","failure",};
        private static string[] SaslResultNamespaces = new string[]{"urn:ietf:params:xml:ns:xmpp-sasl","urn:ietf:params:xml:ns:xmpp-sasl",};
        private static string[] NtlmNames = new string[]{"success","challenge","failure",};
        private static string[] NtlmNamespaces = new string[]{"urn:ietf:params:xml:ns:xmpp-sasl","urn:ietf:params:xml:ns:xmpp-sasl","urn:ietf:params:xml:ns:xmpp-sasl",};
        private static string[] GssapiNames = new string[]{"success","challenge","failure",};
        private static string[] GssapiNamespaces = new string[]{"urn:ietf:params:xml:ns:xmpp-sasl","urn:ietf:params:xml:ns:xmpp-sasl","urn:ietf:params:xml:ns:xmpp-sasl",};
        /// <summary>
        /// Method names read from the compression feature; NegotiateCompression looks for "zlib"
        /// among them and ResetStreams empties the list for each stream.
        /// </summary>
        private ItemList compressionMethods = new ItemList();
        /// <summary>
        /// Registration fields keyed by element name, rebuilt by ParseRegistrationFields on every
        /// registration query result.
        /// </summary>
        private Hashtable registrationFields = new Hashtable();
        /// <summary>
        /// Roster entries in server order; a slot may be null until GetBuddy or SetBuddy fills it
        /// with an empty Buddy.
        /// </summary>
        private ItemList buddies = new ItemList();
        /// <summary>
        /// SendAndWait compares its arrays with these by reference; only when this exact pair is
        /// passed does it skip the disconnect checks after waiting.
        /// </summary>
        private static string[] StreamErrorNames = new string[]{"stream:error",};
        private static string[] StreamErrorNamespaces = new string[]{"http://etherx.jabber.org/streams",};
        /// <summary>
        /// QueueRawXml stores text here under the lock P; a null argument is stored as empty text.
        /// </summary>
        private TextBuilder2 rawXml = new TextBuilder2();
        private static string[] CramMd5Names = new string[]{"success","challenge","failure",};
        private static string[] CramMd5Namespaces = new string[]{"urn:ietf:params:xml:ns:xmpp-sasl","urn:ietf:params:xml:ns:xmpp-sasl","urn:ietf:params:xml:ns:xmpp-sasl",};
        private string extraText1 = "";
        private string extraText2 = "";
        /// <summary>
        /// ParseHtmlText and OnHtmlText look at its last character to decide whether a space is
        /// already present in the plain-text output.
        /// </summary>
        private string lastHtmlText = "";
        private string extraText3 = "";
        /// <summary>
        /// Holds the raw text of a message stanza only while NotifyMessage runs, so the MessageXML
        /// setting returns it from inside that event and an empty string at other times.
        /// </summary>
        private string rawStanza = "";
        /// <summary>
        /// Stamp attribute of a delay element, set by HandleMessage and cleared after NotifyMessage
        /// returns.
        /// </summary>
        private string delayStamp = "";
        /// <summary>
        /// Plain-text and markup outputs of the HTML callbacks; Append skips a null builder, so
        /// either output can be left off.
        /// </summary>
        private TextBuilder2 htmlPlainText = null;
        private TextBuilder2 htmlMarkup = null;
        private bool parseHtml = false;
        /// <summary>
        /// Set between a PRE start tag and its end tag; while set, ParseHtmlText copies whitespace
        /// to the plain text unchanged instead of collapsing it.
        /// </summary>
        private bool inPreformatted = false;
        /// <summary>
        /// Error codes, wrapped in commas by the FireAsMessage setting, for which an error message
        /// is also raised as an ordinary message.
        /// </summary>
        private string fireAsMessage = "";
        private int extraCount = 0;
        /// <summary>
        /// Counter for IQ ids; ResetStreams sets it back to 0, so ids restart with each new stream.
        /// </summary>
        private int idCounter = 0;
        /// <summary>
        /// Counter for delivery-receipt message ids; ResetStreams does not reset it, and the
        /// MessageId setting can read or replace it.
        /// </summary>
        private int messageIdCounter = 0;
        /// <summary>
        /// Last id handed out by NextId or NextMessageId; HandleIncomingXml compares IQ results
        /// against it when SendAndWait waits with empty name arrays.
        /// </summary>
        private string lastId = "";
        private bool featuresReceived = false;
        /// <summary>
        /// True while SendAndWait is waiting; HandleIncomingXml clears it, together with both
        /// expected arrays, once the matching reply has been handled.
        /// </summary>
        private bool awaitingResponse = false;
        private string[] expectedNames = null;
        private string[] expectedNamespaces = null;
        /// <summary>
        /// Parallel to ShowDescriptions; HandlePresence maps an incoming show value to its index,
        /// and index 0 ("offline") is what any typed presence without a show value reports.
        /// </summary>
        private static string[] ShowValues = new string[]{"offline","chat","away","xa","dnd",};
        private static string[] ShowDescriptions = new string[]{"Offline.","Available for Chat.","Away.","Extended Away.","Do Not Disturb.",};
        /// <summary>
        /// Every method name this client knows; SetLocalFilePath accepts only entries of this
        /// array, and its order is the default preference.
        /// </summary>
        private static string[] AllAuthMethods = new string[]{"SASL/DIGEST-MD5","AuthIQ/Digest","SASL/PLAIN","AuthIQ/Plaintext","SASL/NTLM","SASL/GSSAPI","SASL/X-FACEBOOK-PLATFORM","SASL/X-MESSENGER-OAUTH2","SASL/EXTERNAL","SASL/CRAM-MD5",};
        /// <summary>
        /// The index of the matching entry is stored on a Buddy by ParseRosterItem; index 4
        /// ("remove") makes UpdateBuddy drop that entry from the roster.
        /// </summary>
        internal static string[] subscriptionTypes = new string[]{"none","to","from","both","remove",};
        /// <summary>
        /// HandleMessage passes the matching index to NotifyMessage; a missing or unknown type
        /// counts as 0, and 4 turns on error handling.
        /// </summary>
        private static string[] MessageTypes = new string[]{"normal","chat","groupchat","headline","error",};
        private bool sendSubscriptionResponse = true;
        /// <summary>
        /// Created by NegotiateCompression once zlib has been accepted; while set, SendStanza and
        /// OnDataArrived pass all traffic through it. CloseXmlStream and OnFailure release it and
        /// set it back to null.
        /// </summary>
        private Inflater inflater = null;
        private IDocumentLog events = null;
        private string accessToken = "";
        private string clientId = "";
        private bool escapeNameAndGroup = true;
        private string localFile = "";
        private string transferPath = "";
        private StreamWrapper sendStream = null;
        private string sendFileName = "";
        private StreamWrapper receiveStream = null;
        private bool overwrite = false;
        /// <summary>
        /// Open file transfers in both directions; additions and removals take the lock P, and
        /// FindTransfer looks items up in it by IQ id or by session id.
        /// </summary>
        private ItemList transfers = new ItemList();
        /// <summary>
        /// Size of the read buffer in SendNextBlock and the block-size announced in the in-band
        /// open request; the BlockSize setting reads or replaces it.
        /// </summary>
        private int blockSize = 4096;
        private bool deliveryReceipts = false;
        /// <summary>
        /// Id from the last receipt seen by HandleMessage; cleared after NotifyMessage, so the
        /// MessageDeliveryReceiptId setting returns it only from inside the message event.
        /// </summary>
        private string receiptId = "";
        /// <summary>
        /// Set by RunLoginSequence to 1 when the connection is secured from the start and to 0
        /// otherwise; OnConnectionState moves it through 2 and 3 to decide which code-0 reports
        /// reach the events sink.
        /// </summary>
        private int connectState = 0;

        /// <summary>
        /// "*" returns the shared AllAuthMethods array itself. Any other list is cut at commas by
        /// StringHelper.yJ, and each part adds every entry of AllAuthMethods that it matches under
        /// StringHelper.sj, so the result follows the order of the given list, repeats a method
        /// named twice and leaves out parts that match nothing. A list in which no part matches
        /// gives an empty array, which SetAuthMethods rejects.
        /// </summary>
        public static string[] SetLocalFilePath(string methodList) {
            if( methodList.Equals("*") ) {
                return AllAuthMethods;
            }
            else {
                string[] parts = StringHelper.yJ(methodList,",",true);
                ItemList methods = new ItemList();
                int partIndex;
                int methodIndex;
                for (partIndex = 0; partIndex < parts.Length; partIndex++) {
                    // Search for an available auth method
                    for (methodIndex = 0; methodIndex < XmppClient.AllAuthMethods.Length; methodIndex++) {
                        if (StringHelper.sj(parts[partIndex],XmppClient.AllAuthMethods[methodIndex])) {
                            methods.Add(XmppClient.AllAuthMethods[methodIndex]);
                        }
                    }
                }
                return (string[])methods.ToArray(typeof(string));
            }
        }

        /// <summary>
        /// Computes the byte form of the closing stream tag once for the whole class.
        /// </summary>
        static XmppClient() {
            StreamEnd = "</stream:stream>";
            StreamEndBytes = StringHelper.rZ(StreamEnd);
        }

        /// <summary>
        /// The owner becomes the event sink when it implements IDocumentLog. Defaults are applied
        /// last; an ArchiveException raised while applying them is dropped, so construction still
        /// completes.
        /// </summary>
        public XmppClient(object owner, object context) : base(owner, context) {
            if ( owner is IDocumentLog) {
                events = (IDocumentLog)owner;
            }
            this.J.F("utf-8");
            this.J.o("utf-8");
            this.outputStream = new XmlStream(null, context);
            this.outputStream.SetCollectNamespaces(false);
            this.inputStream = new XmlStream(this, context);
            this.inputStream.SetCollectNamespaces(false);
            // Initialize encoders/decoders
            this.stanzaParser = new MarkupParser(null, context);
            this.stanzaParser.SetCollectNamespaces(false);
            this.htmlParser = new MarkupParser(this, context);
            this.htmlParser.SetCollectNamespaces(false);
            try {
                this.InitializeDefaults();
            }
            catch (ArchiveException) {
            }
        }

        /// <summary>
        /// Clears all parser and per-stream state before the session starts.
        /// </summary>
        public override void OnStarted() {
            this.ResetStreams();
        }

        /// <summary>
        /// Replaces the event sink only when the new object implements IDocumentLog; the base class
        /// still receives every sink.
        /// </summary>
        public override void SetEventSink(object sink) {
            if ( sink is IDocumentLog) {
                events = (IDocumentLog)sink;
            }
            base.SetEventSink(sink);
        }

        /// <summary>
        /// Disposes the two stream parsers and the two markup parsers before the base class cleans
        /// up.
        /// </summary>
        public override void Dispose(bool disposing) {
            if ( outputStream != null ) {
                outputStream.Dispose();
            }
            if ( inputStream != null ) {
                inputStream.Dispose();
            }
            if ( stanzaParser != null ) {
                stanzaParser.Dispose();
            }
            if ( htmlParser != null ) {
                htmlParser.Dispose();
            }
            base.Dispose(disposing);
        }

        public string GetAuthorizationIdentity() {
            return this.authorizationIdentity;
        }

        public void SetAuthorizationIdentity(string value) {
            authorizationIdentity = value;
        }

        /// <summary>
        /// Builds the user@domain form used by the PLAIN and EXTERNAL mechanisms. The domain comes
        /// from domainOverride first; otherwise from serverDomain when StringHelper.sj does not
        /// match it with GetServerName; otherwise from serverName when it does not match
        /// GetLocalStream. For example, user alice with domainOverride "corp" gives "alice@corp";
        /// when no branch supplies a domain the bare user name is returned.
        /// </summary>
        public string BuildFullJid() {
            string user = this.jid.l;
            string domain = "";

            if ( this.domainOverride.Length > 0 ) {
                domain = this.domainOverride;
            }
            else if ( !StringHelper.sj(serverDomain,this.GetServerName()) ) {
                domain = serverDomain;
            }
            else if ( !StringHelper.sj(this.serverName,this.GetLocalStream()) ) {
                domain = this.serverName;
            }

            if ( domain.Length > 0 ) user = user + '@' + domain;
            return user;
        }

        public string GetUserName() {
            return this.jid.l;
        }

        public void SetUserName(string value) {
            // Refused with 602 while Sb() is true; the new JID takes the domain override as its
            // domain part and keeps the current resource.
            if ( Sb() ) throw new ArchiveException(602, "Cannot change User while connected.");
            SetJidParts(value, GetDomainOverride(), GetResource());
        }

        /// <summary>
        /// Falls back to the domain part of jid when no server domain has been set.
        /// </summary>
        public string GetServerDomain() {
            if (this.serverDomain.Length > 0) {
                return serverDomain;
            } else {
                return this.jid.f;
            }
        }

        /// <summary>
        /// A null value is stored as an empty string, which brings back the fallback to the domain
        /// part of jid.
        /// </summary>
        public void SetServerDomain(string value) {
            serverDomain = value == null ? "" : value;
        }

        /// <summary>
        /// Falls back to GetLocalStream when no server name has been set; this value goes into the
        /// stream header and the DIGEST-MD5 digest URI.
        /// </summary>
        public string GetServerName() {
            if (this.serverName.Length > 0) {
                return this.serverName;
            } else {
                return this.GetLocalStream();
            }
        }

        /// <summary>
        /// Sets the server name explicitly and clears serverNameFromHost, so a later
        /// SetConnectionHost call does not clear this value.
        /// </summary>
        public void ExtractHeader(string value) {
            this.serverName = value == null ? "" : value;
            this.serverNameFromHost = false;
        }

        public string GetDomainOverride() {
            return this.domainOverride;
        }

        public void SetDomainOverride(string value) {
            domainOverride = value == null ? "" : value;
        }

        public string GetPassword() {
            return this.password;
        }

        /// <summary>
        /// Stored as given; the SASL encoders, the IQ password field and ComputeDigest all read it.
        /// </summary>
        public void SetPassword(string value) {
            password = value;
        }

        public string GetResource() {
            return this.jid.t;
        }

        public void SetResource(string value) {
            // Like SetUserName, refused with 602 while Sb() is true.
            if ( Sb() ) throw new ArchiveException(602, "Cannot change Resource while connected.");
            SetJidParts(GetUserName(), GetServerDomain(), value);
        }

        /// <summary>
        /// A value without a domain is completed with GetServerDomain through the two-argument Jid
        /// constructor.
        /// </summary>
        public Jid CreateJid(string value) {
            Jid userId = new Jid(value, GetServerDomain());
            return userId;
        }

        public string GetJidString() {
            return this.jid.q;
        }

        /// <summary>
        /// Clears jid with U() before storing the three new parts.
        /// </summary>
        public void SetJidParts(string user, string domain, string resource) {
            this.jid.U();
            this.jid.U(user,domain,resource);
        }

        /// <summary>
        /// Sends presence only while Sb() is true and ignorePresence is off. Becoming available
        /// sends a bare presence followed by the current show and status. Becoming unavailable
        /// sends the unavailable stanza only if the client was available. The flag is recorded in
        /// every case.
        /// </summary>
        public void SetPresenceAvailable(bool available) {
            if ( Sb() && !ignorePresence ) {
                if (available) {
                    SendStanza("<presence/>");
                    SetPresenceShow(presenceShow, presenceStatus);
                }
                else if (presenceAvailable) {
                    SendStanza("<presence type='unavailable'/>");
                }
            }
            presenceAvailable = available;
        }

        /// <summary>
        /// Rejects, with 202, a list in which no entry is recognised, so Authenticate never runs
        /// with an empty preference list.
        /// </summary>
        public void SetAuthMethods(string value) {
            authMethods = SetLocalFilePath(value);
            if ( authMethods.Length==0 ) {
                string str = "Invalid argument: authentication method list contained no recognizable methods.";
                throw new ArchiveException(202, str);
            }
        }

        /// <summary>
        /// Returns defaultAuthMethods joined with commas by StringHelper.sm, which is what the
        /// DefaultAuthMethods setting reads.
        /// </summary>
        public string HasPendingOutput() {
            return StringHelper.sm(defaultAuthMethods,",");
        }

        public void SetAuthMethodList(string value) {
            defaultAuthMethods = SetLocalFilePath(value);
        }

        public string GetLocalStream() {
            return Su();
        }

        /// <summary>
        /// Passes the host to fD. For the two fixed host names checked below the server name
        /// becomes the fixed domain shown, and serverNameFromHost records where it came from. Any
        /// other host clears the server name only if it had been set this way.
        /// </summary>
        public void SetConnectionHost(string host) {
            fD(host);
            if (StringHelper.sj(host,"talk.google.com") || StringHelper.sj(host,"talkx.l.google.com")) {
                ExtractHeader("gmail.com");
                serverNameFromHost = true;
            }
            else if (serverNameFromHost) {
                ExtractHeader("");
                serverNameFromHost = false;
            }
        }

        public void SetPort(int port) {
            vf(port);
        }

        /// <summary>
        /// Replaces the stored raw XML under the lock P, so the update cannot overlap other work
        /// that holds that lock.
        /// </summary>
        public void QueueRawXml(string xml) {
            lock(((ByteConstants)this).P) {
                rawXml.o(0);
                rawXml.byu(xml == null ? "" : xml);
            }
        }

        public string GetRawStanza() {
            return this.rawStanza;
        }

        public string GetDelayStamp() {
            return this.delayStamp;
        }

        public override string GetTargetPath() {
            return this.localFile;
        }

        public override void SetTargetPath(string value) {
            localFile = value;
        }

        public void SetTransferPath(string value) {
            transferPath = value;
        }

        /// <summary>
        /// Both reading and writing go through EnsureBuddy, so an index in range always yields a
        /// non-null Buddy.
        /// </summary>
        public Buddy GetBuddy(int index) {
            EnsureBuddy(index);
            Buddy buddy = (Buddy)buddies[index];
            return buddy;
        }

        private void SetBuddy(int index, Buddy buddy) {
            EnsureBuddy(index);
            buddies.SetAt(buddy, index);
        }

        /// <summary>
        /// Throws 202 for an index outside the list, then fills an empty slot with a new Buddy
        /// owned by this client.
        /// </summary>
        private void EnsureBuddy(int index) {
            if  (index < 0 || index >= buddies.Count) {
                throw new ArchiveException(202, "Invalid XMPPBuddyIndex.");
            }
            if ( buddies[index] == null ) {
                buddies.SetAt(new Buddy(this), index);
            }
        }

        public int GetBuddyCount() {
            int count = buddies.Count;
            return count;
        }
        /// <summary>
        /// Handles both reading and writing of named settings. A bare key returns the current
        /// value; a key with a value stores it and returns an empty string. MessageXML,
        /// MessageDeliveryReceiptId and MessageDelayTimestamp can only be read, and a value given
        /// for them is ignored. Unknown keys go to the base class.
        /// </summary>
        protected internal override string GetSettingValue(ConfigEntry setting) {
            if (setting.KeyIs("MessageXML")) {
                if (setting.IsBareKey()) {
                    return this.GetRawStanza();
                }
            }
            else if (setting.KeyIs("ParseHTML")) {
                if (setting.IsBareKey()) {
                    return parseHtml.ToString();
                }
                parseHtml = setting.GetBoolean();
            }
            else if (setting.KeyIs("AuthorizationIdentity")) {
                if (setting.IsBareKey()) {
                    return this.GetAuthorizationIdentity();
                }
                SetAuthorizationIdentity(setting.GetValue());
            }
            else if (setting.KeyIs("DefaultAuthMethods")) {
                if (setting.IsBareKey()) {
                    return this.HasPendingOutput();
                }
                SetAuthMethodList(setting.GetValue());
            }
            else if (setting.KeyIs("IgnorePresence")) {
                if (setting.IsBareKey()) {
                    return ignorePresence.ToString();
                }
                ignorePresence = setting.GetBoolean();
            }
            else if (setting.KeyIs("RetrieveRoster")) {
                if (setting.IsBareKey()) {
                    return this.retrieveRoster.ToString();
                }
                this.retrieveRoster = setting.GetBoolean();
            }
            else if (setting.KeyIs("UseCompression")) {
                if (setting.IsBareKey()) {
                    return this.useCompression.ToString();
                }
                this.useCompression = setting.GetBoolean();
            }
            else if (setting.KeyIs("SendSubscriptionResponse")) {
                if (setting.IsBareKey()) {
                    return this.sendSubscriptionResponse.ToString();
                }
                this.sendSubscriptionResponse = setting.GetBoolean();
            }
            else if (setting.KeyIs("FireAsMessage")) {
                if (setting.IsBareKey()) {
                    // Read back with the enclosing commas cut off by StringHelper.yN; an empty
                    // setting is returned as it is.
                    return this.fireAsMessage.Length > 0 ? StringHelper.yN(this.fireAsMessage,1,this.fireAsMessage.Length-1) : this.fireAsMessage;
                }
                // Stored with a comma at each end so HandleMessage can search for ",code," as a
                // whole item; for example "404,503" is kept as ",404,503,".
                this.fireAsMessage = "," + setting.GetValue() + ",";
            }
            else if (setting.KeyIs("FacebookAccessToken") || setting.KeyIs("AccessToken")) {
                if (setting.IsBareKey()) {
                    return accessToken;
                }
                this.accessToken = setting.GetValue();
            }
            else if (setting.KeyIs("FacebookAppId") || setting.KeyIs("ClientId")) {
                if (setting.IsBareKey()) {
                    return clientId;
                }
                this.clientId = setting.GetValue();
            }
            else if (setting.KeyIs("EscapeNameAndGroup")) {
                if (setting.IsBareKey()) {
                    return this.escapeNameAndGroup.ToString();
                }
                this.escapeNameAndGroup = setting.GetBoolean();
            }
            else if (setting.KeyIs("Overwrite")) {
                if (setting.IsBareKey()) {
                    return overwrite.ToString();
                }
                overwrite = setting.GetBoolean();
            }
            else if (setting.KeyIs("BlockSize")) {
                if (setting.IsBareKey()) {
                    return blockSize.ToString();
                }
                // Changes the size of later in-band blocks and the block-size announced in later
                // open requests.
                blockSize = setting.GetInt();
            }
            else if (setting.KeyIs("EnableMessageDeliveryReceipts")) {
                if (setting.IsBareKey()) {
                    return this.deliveryReceipts.ToString();
                }
                this.deliveryReceipts = setting.GetBoolean();
            }
            else if (setting.KeyIs("MessageDeliveryReceiptId")) {
                if (setting.IsBareKey()) {
                    return receiptId;
                }
            }
            else if (setting.KeyIs("MessageId")) {
                if (setting.IsBareKey()) {
                    return this.messageIdCounter.ToString();
                }
                // Sets the counter used for later receipt ids; NextMessageId adds 1 before using
                // it, so setting 9 makes the next id derive from 10.
                messageIdCounter = setting.GetInt();
            }
            else if (setting.KeyIs("MessageDelayTimestamp")) {
                if (setting.IsBareKey()) {
                    return GetDelayStamp();
                }
            }
            else {
                return base.GetSettingValue(setting);
            }
            return "";
        }
        /// <summary>
        /// Logs in again with the stored user name and password.
        /// </summary>
        public override void Reconnect() {
            this.Login(this.GetUserName(), this.GetPassword());
        }
        /// <summary>
        /// Clears the domain part of jid before setting the user, then runs the whole login
        /// sequence. Any ArchiveException during login first logs out, to leave no half-open
        /// stream, and is then thrown again.
        /// </summary>
        public void Login(string user, string userPassword) {
            this.jid.f = "";
            this.SetUserName(user);
            this.SetPassword(userPassword);
            ((ComponentBase)this).r();
            try {
                RunLoginSequence();
            }
            catch (ArchiveException error) {
                this.Logout();
                throw error;
            }
        }
        /// <summary>
        /// Default resource name, port 5222 and an empty connection host; the other calls set base
        /// options through short members.
        /// </summary>
        private void InitializeDefaults() {
            SetResource("IPWorks XMPP Agent");
            vd(true);
            cL(20);
            base.b = 2;
            SetConnectionHost("");
            this.SA(3);
            SetPort(5222);
            ResetStreams();
        }

        /// <summary>
        /// Every new stream, whether the first one or one after TLS, SASL success or compression,
        /// needs fresh parser state and fresh feature flags, because the server sends its features
        /// again. Setting idCounter back to 0 means IQ ids repeat from stream to stream.
        /// </summary>
        private void ResetStreams() {
            // Reset decoders
            inputStream.ResetState();
            inputStream.SetBuildDom(false);
            inputStream.SetTrackElements(true);
            outputStream.ResetState();
            outputStream.SetBuildDom(false);
            outputStream.SetTrackElements(true);
            // The stanza parser caches content and builds a DOM, since the handlers move over each
            // stanza with XPath; the stream parsers only track elements.
            stanzaParser.ResetState();
            stanzaParser.SetCacheContent(true);
            stanzaParser.SetBuildDom(true);

            // State
            streamId = "";
            streamVersion = 0;
            bindAvailable = false;
            sessionAvailable = false;
            tlsAvailable = false;
            this.stopMechanisms = false;
            featuresReceived = false;
            idCounter = 0;
            lastId = "";
            base.N = "";
            awaitingResponse = false;
            streamOpen = false;
            streamHeaderReceived = false;

            // Reset collections
            serverAuthMethods.Resize(0);
            // Forgets the mechanisms and compression methods of the previous stream so that only
            // the new features element fills them.
            this.compressionMethods.Resize(0);
        }

        /// <summary>
        /// A new connection starts the login sequence; a report of lost connection is passed to the
        /// base only while Sb() is still true.
        /// </summary>
        public override void OnConnectedChanged(bool connected) {
            if ( connected ) {
                RunLoginSequence();
            }
            else if ( Sb() ) {
                base.OnConnectedChanged(false);
            }
        }
        /// <summary>
        /// The order is fixed: connect, optional TLS at the start, stream header and features,
        /// STARTTLS, authentication, compression, binding, session, roster, presence. Each step
        /// that restarts the stream calls ResetStreams and OpenXmlStream itself, so later steps see
        /// the features of the newest stream. The whole sequence holds the lock P, and fV() runs
        /// even when a step throws.
        /// </summary>
        public void RunLoginSequence() {
            lock(((ByteConstants)this).P) {
                try {
                    ResetStreams();
                    this.enk = 0;

                    // Determine if SSL must be negotiated from the start
                    bool useXMPPSecureConnection = (this.mO() == 1 || (this.mO() == 0 && Nz() != 5222));
                    this.OnStatus(2, "Connecting to server.");
                    connectState = useXMPPSecureConnection ? 1 : 0;
                    this.yZ(true,true);

                    if ( this.mO() == 1 || (this.mO() == 0 && this.Nz() != 5222) ) {
                        this.mV();
                    }

                    // Open XML streams
                    this.OnStatus(2, "Opening XML streams.");
                    this.OpenXmlStream();

                    // With mO() equal to 2, or 0 together with port 5222, the stream must offer
                    // starttls, or login fails with 606 before any credentials are sent.
                    if ( this.mO() == 2 || (this.mO() == 0 && this.Nz() == 5222) ) {
                        if ( tlsAvailable ) {
                            this.StartTls();
                        }
                        else {
                            throw new ArchiveException(606, "User requires SSL, but the server does not support it.");
                        }
                    }

                    this.Authenticate();

                    // Compression is negotiated after authentication and before binding, so the
                    // bind and session requests already use the compressed stream.
                    if ( useCompression && this.compressionMethods.Count>0 ) {
                        this.NegotiateCompression();
                    }

                    if ( bindAvailable ) {
                        this.OnStatus(2, "Binding resource.");
                        this.BindResource();
                    }

                    if ( sessionAvailable ) {
                        this.OnStatus(2, "Initiating IM session.");
                        this.StartSession();
                    }

                    if ( this.retrieveRoster ) {
                        this.RequestRoster();
                    }

                    this.OnStatus(2, "Setting status to 'available'.");
                    this.SetPresenceAvailable(true);

                    this.OnStatus(2, "Login complete.");
                }
                finally {
                    this.fV();
                }
            }
        }

        /// <summary>
        /// Runs only while the stream is open and Sb() is true. It cancels transfers, sends
        /// unavailable presence and closes the stream. The finally block then calls base.Logout and
        /// pumps fy() until Sb() turns false, so the call returns only once the connection is down.
        /// </summary>
        public override void Logout() {
            lock(((ByteConstants)this).P) {
                if (streamOpen && this.Sb()) {
                    try {
                        ((ComponentBase)this).r();
                        this.CancelTransfers();
                        this.SetPresenceAvailable(false);
                        this.CloseXmlStream();
                    }
                    finally {
                        base.Logout();
                        while(this.Sb()) {
                            this.fy();
                        }
                        ((ComponentBase)this).T = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Sends the header addressed to GetServerName and then pumps fy() until both the header
        /// and the features have been handled. A pre-1.0 header marks the features as received
        /// itself, so this wait does not depend on a features element.
        /// </summary>
        public void OpenXmlStream() {
            string xmlBegin = "<?"+"xml version='1.0'?>"+"<stream:stream to='"+this.GetServerName()+"' xmlns='jabber:client' xmlns:stream='http://etherx.jabber.org/streams' version='1.0'>";
            SendStanza(xmlBegin);
            streamOpen = true;
            lock(((ByteConstants)this).P) {
                while (!streamHeaderReceived || !featuresReceived) {
                    this.fy();
                }
            }
        }
        /// <summary>
        /// Acts only while the stream is open. Element tracking is turned off first because the
        /// closing tag passes through the parsers without its opening tag, which was handled in an
        /// earlier call. The inflater is released because compression ends with the stream.
        /// </summary>
        public void CloseXmlStream() {
            if ( streamOpen) {
                outputStream.SetTrackElements(false);
                inputStream.SetTrackElements(false);
                SendStanza(StreamEnd);
                streamOpen = false;
                if (this.inflater != null) {
                    this.inflater.d();
                    this.inflater = null;
                }
            }
        }
        /// <summary>
        /// Rebuilds registrationFields from the children of the query, using 1-based XPath indexes.
        /// It skips the instructions element and a jabber:x:data form, and turns any parse error
        /// into 603.
        /// </summary>
        private void ParseRegistrationFields() {
            int count, i;
            string name;
            string str;
            try {
                registrationFields.Clear();
                stanzaParser.ValidateXPath("/iq/query");
                count = stanzaParser.GetChildNodes().Count;
                for(i = 1; i <= count; i++) {
                    stanzaParser.ValidateXPath("/iq/query/[" + i + "]");
                    name = stanzaParser.GetNodeName();
                    if ( !StringHelper.sj(name,"instructions") && !IsElement("x","jabber:x:data") ) {
                        SystemUtils.SyncSet(registrationFields,name,new DiscoveredItem(name,stanzaParser.GetNodeContent()));
                    }
                }
            }
            catch (ArchiveException e) {
                str = "XML data is invalid: " + ArchiveException.A(e);
                throw new ArchiveException(603, str);
            }
        }
        /// <summary>
        /// Legacy IQ auth takes two round trips. The first asks which fields the server wants; the
        /// second sends them filled in. Both flags come from Authenticate, and each check below
        /// fails with 607 when the server does not offer a field the chosen mode needs. For
        /// example, a server that offers only &lt;password&gt; while usePlainText is false fails
        /// the digest check. While useDigest is true the digest is sent and the password element is
        /// never filled.
        /// </summary>
        public void AuthenticateIq(bool useDigest, bool usePlainText) {
            string str;
            bool supportsDigest, supportsClearText;
            string errorText;
            int count, i;
            TextBuilder2 buffer;
            string fieldName;

            str = "<iq type='get' id='" + NextId() + "'>"+
            "<query xmlns='jabber:iq:auth'>"+
            "<username>" + GetUserName() + "</username>"+
            "</query>"+
            "</iq>";

            this.SendAndWaitForResult(str);
            // Moves the cursor onto the query of the reply that SendAndWaitForResult accepted; the
            // loop below then moves relative to it.
            stanzaParser.ValidateXPath("/iq/query/");
            supportsDigest = stanzaParser.IsNodeAvailable("digest");
            supportsClearText = stanzaParser.IsNodeAvailable("password");
            if ( !supportsDigest && !supportsClearText) {
                errorText = "Cannot authenticate using known IQ authentication methods.";
                throw new ArchiveException(607, errorText);
            }
            if ( !usePlainText && !supportsDigest) {
                errorText = "Cannot authenticate using digest IQ authentication.";
                throw new ArchiveException(607, errorText);
            }
            if ( !useDigest && !supportsClearText) {
                errorText = "Cannot authenticate using plaintext IQ authentication.";
                throw new ArchiveException(607, errorText);
            }
            count = stanzaParser.GetChildNodes().Count;
            buffer = new TextBuilder2();
            buffer.byu("<iq type='set' id='" + NextId() + "'>");
            buffer.byu("<query xmlns='jabber:iq:auth'>");
            // Walks the requested fields with 1-based indexes and returns to the query with ".."
            // after each one, so the next relative index resolves correctly.
            for (i = 1; i <= count; i++) {
                stanzaParser.ValidateXPath("[" + i + "]");
                if (IsNamed("resource")) {
                    if ( this.GetResource().Length > 0 ) {
                        buffer.byu("<resource>" + this.GetResource() + "</resource>");
                    }
                    else {
                        buffer.byu("<resource/>");
                    }
                }
                else if (IsNamed("username")) {
                    buffer.byu("<username>" + GetUserName() + "</username>");
                }
                else if (IsNamed("digest") && useDigest ) {
                    buffer.byu("<digest>" + ComputeDigest() + "</digest>");
                }
                else if (IsNamed("password") && !useDigest) {
                    buffer.byu("<password>" + GetPassword() + "</password>");
                }
                else {
                    // Any other requested field is echoed back only when the server already put
                    // content in it; empty unknown fields are left out.
                    if (stanzaParser.GetNodeContent().Length > 0) {
                        fieldName = stanzaParser.GetNodeName();
                        buffer.byu("<" + fieldName + ">" + stanzaParser.GetNodeContent() + "</" + fieldName + ">");
                    }
                }
                stanzaParser.ValidateXPath("..");
            }
            
            buffer.byu("</query>");
            buffer.byu("</iq>");
            
            this.SendAndWaitForResult(buffer.d());
        }

        /// <summary>
        /// Runs one SASL exchange for the chosen mechanism, waiting after each step for the reply
        /// names allowed next. Whatever the branch, the final element decides: failure gives 607,
        /// success restarts the stream as the protocol requires, and any other reply gives 604.
        /// </summary>
        private void AuthenticateSasl(string method) {
            OnStatus(2, "Authenticating using " + method + ".");
            if (StringHelper.sj(method, "SASL/PLAIN")) {
                // PLAIN takes a single round trip: the encoded full JID, password and
                // authorization identity are sent with the auth element.
                SaslPlainEncoder saslPlain = new SaslPlainEncoder();
                saslPlain.I(1);
                string plainResponse = saslPlain.Qb(this.BuildFullJid(), this.GetPassword(), this.authorizationIdentity);
                this.SendAndWait("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='PLAIN'>" + plainResponse + "</auth>", SaslResultNames, SaslResultNamespaces, false);
            }
            else if (StringHelper.sj(method, "SASL/DIGEST-MD5")) {
                // DIGEST-MD5 waits for the first challenge, answers with a digest for the URI
                // "xmpp/" plus the server name, and removes CRLF pairs from the answer before
                // sending.
                this.SendAndWait("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='DIGEST-MD5'/>", "challenge", "urn:ietf:params:xml:ns:xmpp-sasl", false);
                DigestAuthenticator saslDigest = new DigestAuthenticator();
                saslDigest.I(1);
                saslDigest.SetDigestUri("xmpp/" + this.GetServerName());
                saslDigest.ParseChallenge(this.stanzaParser.GetNodeContent());
                string digestResponse = saslDigest.ComputeResponse(this.GetUserName(), this.GetPassword(), this.authorizationIdentity);
                string responseStart = "<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>";
                string responseBody = digestResponse.Replace("\r\n", "");
                string responseEnd = "</response>";
                this.SendAndWait(responseStart + responseBody + responseEnd, SaslChallengeNames, SaslChallengeNamespaces, false);
                // A second challenge carries the server's proof, which is kept in serverAuth and
                // answered with an empty response before the final success or failure.
                if (IsElement("challenge", "urn:ietf:params:xml:ns:xmpp-sasl")) {
                    saslDigest.ParseChallenge(stanzaParser.GetNodeContent());
                    serverAuth = saslDigest.GetServerAuth();
                    this.SendAndWait("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'/>", SaslResultNames, SaslResultNamespaces, false);
                }
            }
            else if (StringHelper.sj(method, "SASL/NTLM")) {
                this.SendAndWait("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='NTLM'/>", "challenge", "urn:ietf:params:xml:ns:xmpp-sasl", false);
                // NTLM keeps answering while the server sends challenges; r() builds each response
                // from the credentials, the server name and the challenge text.
                while (IsElement("challenge", "urn:ietf:params:xml:ns:xmpp-sasl")) {
                    string targetInfo = stanzaParser.GetNodeContent();
                    // An '=' challenge stands for an empty one
                    if(targetInfo.Equals("=")){
                        targetInfo = "";
                    }
                    string ntlmResponse = this.r("NTLM", this.GetUserName(), this.GetPassword(), this.GetServerName(), targetInfo);
                    this.SendAndWait("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>" + ntlmResponse + "</response>", NtlmNames, NtlmNamespaces, false);
                }
            }
            else if (StringHelper.sj(method, "SASL/GSSAPI")) {
                // The service principal comes from fN(), or is built as "XMPP/" plus Su() when
                // fN() returns nothing.
                string servicePrincipal = fN();
                if ((servicePrincipal == null) || (servicePrincipal.Length == 0)) {
                    servicePrincipal = "XMPP/" + Su();
                }
                string token = this.r("Kerberos", this.GetUserName(), this.GetPassword(), servicePrincipal, "");
                this.SendAndWait("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='GSSAPI'>" + token + "</auth>", "challenge", "urn:ietf:params:xml:ns:xmpp-sasl", false);
                // After the initial token, an empty response ("=") is sent; if another challenge
                // follows, Gb() builds the final token from it.
                if (IsElement("challenge", "urn:ietf:params:xml:ns:xmpp-sasl")) {
                    this.SendAndWait("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>=</response>", GssapiNames, GssapiNamespaces, false);
                    if (IsElement("challenge", "urn:ietf:params:xml:ns:xmpp-sasl")) {
                        token = this.Gb(this.stanzaParser.GetNodeContent(), this.GetUserName());
                        this.SendAndWait("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>" + token + "</response>", GssapiNames, GssapiNamespaces, false);
                    }
                }
            }
            else if (StringHelper.sj(method, "SASL/X-FACEBOOK-PLATFORM")) {
                // This token mechanism takes the challenge text through StringHelper.x, adds
                // access_token and api_key pairs built from accessToken and clientId, and sends
                // the whole through StringHelper.H(1, ...).
                this.SendAndWait("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='X-FACEBOOK-PLATFORM'/>", "challenge", "urn:ietf:params:xml:ns:xmpp-sasl", false);
                TextBuilder urlEncoder = new TextBuilder();
                urlEncoder.C(StringHelper.x(1, this.stanzaParser.GetNodeContent()));
                urlEncoder.GC('&');
                urlEncoder.Np('&');
                urlEncoder.q("access_token=");
                urlEncoder.q(StringHelper.H(3, this.accessToken));
                urlEncoder.Np('&');
                urlEncoder.q("api_key=");
                urlEncoder.q(StringHelper.H(3, this.clientId));
                this.SendAndWait("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>" + StringHelper.H(1, urlEncoder.E()) + "</response>", SaslResultNames, SaslResultNamespaces, false);
            }
            else if (StringHelper.sj(method, "SASL/X-MESSENGER-OAUTH2")) {
                // The access token is sent as given in the auth element, with no challenge round
                // trip.
                this.SendAndWait("<auth xmlns=\"urn:ietf:params:xml:ns:xmpp-sasl\" mechanism=\"X-MESSENGER-OAUTH2\">" + this.accessToken + "</auth>", SaslResultNames, SaslResultNamespaces, false);
            }
            else if (StringHelper.sj(method, "SASL/EXTERNAL")) {
                // EXTERNAL sends only the full JID, passed through StringHelper.m, as the
                // authorization identity.
                this.SendAndWait("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='EXTERNAL'>" + StringHelper.m(1, this.BuildFullJid()) + "</auth>", SaslResultNames, SaslResultNamespaces, false);
            }
            else if (StringHelper.sj(method, "SASL/CRAM-MD5")) {
                this.SendAndWait("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='CRAM-MD5'></auth>", CramMd5Names, CramMd5Namespaces, false);
                // Each challenge is answered with the user name, a space, and the HMAC of the
                // challenge keyed with the password bytes, rendered by StringHelper.rP; the loop
                // ends when the reply is no longer a challenge.
                while (IsElement("challenge", "urn:ietf:params:xml:ns:xmpp-sasl")) {
                    string challenge = this.stanzaParser.GetNodeContent();
                    byte[] buffer = ByteConstants.DefaultKey;
                    try {
                        KeyedHashAlgorithm hashAlgorithm = ArrayUtil.x("hmacmd5");
                        ArrayUtil.H(hashAlgorithm, StringHelper.rZ(this.GetPassword()));
                        buffer = hashAlgorithm.ComputeHash(StringHelper.A(challenge));
                    }
                    catch (Exception exception) {
                        throw new ArchiveException(exception);
                    }
                    string cramResponse = this.GetUserName() + " " + StringHelper.rP(buffer);
                    this.SendAndWait("<response xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>" + StringHelper.rr(StringHelper.rZ(cramResponse)) + "</response>", CramMd5Names, CramMd5Namespaces, false);
                }
            }
            if (IsElement("failure", "urn:ietf:params:xml:ns:xmpp-sasl")) {
                throw new ArchiveException(607, "SASL authentication failed.");
            }
            if (IsElement("success", "urn:ietf:params:xml:ns:xmpp-sasl")) {
                this.OnStatus(2, "SASL authentication succeeded. Reopening XML streams.");
                this.ResetStreams();
                this.OpenXmlStream();
            }
            else {
                throw new ArchiveException(604, "Invalid server response during SASL authentication.");
            }
        }

        /// <summary>
        /// Tries exactly one method: the first entry of authMethods, in client order, that also
        /// appears in serverAuthMethods. For example, preferences [SASL/DIGEST-MD5, AuthIQ/Digest,
        /// ...] against a server offering SASL/PLAIN and SASL/DIGEST-MD5 pick DIGEST-MD5. A failure
        /// of that method is not followed by another attempt.
        /// </summary>
        private void Authenticate() {
            int i;
            for (i = 0; i < authMethods.Length; i++) {
                int x;
                for (x = 0; x < serverAuthMethods.Count; x++) {
                    if (StringHelper.sj(authMethods[i], (string)serverAuthMethods[x])) {
                        if (StringHelper.sj(authMethods[i],"SASL/DIGEST-MD5") || StringHelper.sj(authMethods[i],"SASL/PLAIN") || StringHelper.sj(authMethods[i],"SASL/NTLM") || StringHelper.sj(authMethods[i],"SASL/GSSAPI") || StringHelper.sj(authMethods[i],"SASL/X-FACEBOOK-PLATFORM") || StringHelper.sj(authMethods[i],"SASL/X-MESSENGER-OAUTH2") || StringHelper.sj(authMethods[i],"SASL/EXTERNAL") || StringHelper.sj(authMethods[i],"SASL/CRAM-MD5")) {
                            this.AuthenticateSasl(authMethods[i]);
                        }
                        else if (StringHelper.sj(authMethods[i],"AuthIQ/Digest") || StringHelper.sj(authMethods[i],"AuthIQ/Plaintext")) {
                            this.AuthenticateIq(StringHelper.sj(authMethods[i],"AuthIQ/Digest"), StringHelper.sj(authMethods[i],"AuthIQ/Plaintext"));
                        }
                        return;
                    }
                }
            }
            // With no common method, legacy IQ auth is still tried when authMethods allows it, as
            // with a server that listed no mechanisms; otherwise login fails with 607.
            bool useDigest = false;
            bool usePlainText = false;
            for (i = 0; i < authMethods.Length; i++) {
                if (StringHelper.sj(authMethods[i],"AuthIQ/Digest")) {
                    useDigest = true;
                }
                else if (StringHelper.sj(authMethods[i],"AuthIQ/Plaintext")) {
                    usePlainText = true;
                }
            }
            if (!useDigest && !usePlainText) {
                string str = "Cannot authenticate using current AuthMethods.";
                throw new ArchiveException(607, str);
            }
            this.AuthenticateIq(useDigest, usePlainText);
        }

        /// <summary>
        /// For each advertised "zlib" entry it sends the compress request and waits. The reply is
        /// not an IQ, so with empty name arrays any non-IQ element ends the wait. The inflater is
        /// created before the stream is reopened, so the new header already goes through it.
        /// </summary>
        private void NegotiateCompression() {
            int i;
            for (i = 0; i < this.compressionMethods.Count; i++) {
                if (StringHelper.sj("zlib", (string)this.compressionMethods[i])) {
                    SendAndWaitForResult("<compress xmlns='http://jabber.org/protocol/compress'><method>zlib</method></compress>");
                    this.inflater = new Inflater();
                    this.ResetStreams();
                    this.OpenXmlStream();
                }
            }
        }
        /// <summary>
        /// Asks the server to bind the configured resource, or to assign one when it is empty;
        /// HandleIq stores the JID returned in the result.
        /// </summary>
        public void BindResource() {
            string xmlBegin = "<iq type='set' id='"+NextId()+"'>";
            string bodyXml = "";
            string userResource = GetResource();
            if ( userResource.Length > 0 ) {
                bodyXml = "<bind xmlns='urn:ietf:params:xml:ns:xmpp-bind'><resource>" + userResource + "</resource></bind>";
            }
            else {
                bodyXml = "<bind xmlns='urn:ietf:params:xml:ns:xmpp-bind'/>";
            }
            string xmlEnd = "</iq>";

            SendAndWaitForResult(xmlBegin + bodyXml + xmlEnd);
        }
        /// <summary>
        /// Completes with the IQ result whose id equals the one just handed out by NextId.
        /// </summary>
        public void StartSession() {
            string xmlStanza = "<iq type='set' id ='"+NextId()+"'><session xmlns='urn:ietf:params:xml:ns:xmpp-session'/></iq>";

            SendAndWaitForResult(xmlStanza);
        }
        /// <summary>
        /// The result reaches HandleRoster with type "result", which replaces the whole buddy list
        /// before this call returns.
        /// </summary>
        public void RequestRoster() {
            OnStatus(2, "Retrieving roster (buddy list).");

            string xmlStanza = "<iq id='"+NextId()+"' type='get'><query xmlns='jabber:iq:roster'/></iq>";

            SendAndWaitForResult(xmlStanza);
        }

        /// <summary>
        /// Accepts the request and then sends directed presence to the new contact. The JID is
        /// completed with the server domain and escaped before it enters the attributes.
        /// </summary>
        public void ApproveSubscription(string user) {
            user = EscapeXml(CreateJid(user).c);
            SendStanza("<presence to='" + user + "' type='subscribed'/>");
            SendStanza("<presence to='" + user + "'/>");
        }

        public void DenySubscription(string user) {
            SendStanza("<presence to='" + EscapeXml(CreateJid(user).c) + "' type='unsubscribed'/>");
        }

        /// <summary>
        /// An index into ShowValues, with an empty status (as judged by StringHelper.yC) replaced
        /// by the matching description; for example index 2 gives "Away.". The presence is sent
        /// only while Sb() is true.
        /// </summary>
        public void SetPresenceShow(int show, string status) {
            presenceShow = show;
            if ( StringHelper.yC(status) ) status = ShowDescriptions[show];
            this.presenceStatus = status;
            if ( Sb() ) SendPresence();
        }

        /// <summary>
        /// Offers a file through stream initiation, with in-band transfer as the only method.
        /// transfer.D carries the IQ id that FindTransfer matches when bySessionId is false;
        /// transfer.b is the si id, later used as the sid. The accept event may rename the file or
        /// decline it. A decline closes the transfer, and an empty name also throws 611. The
        /// transfer is recorded only after the offer was sent.
        /// </summary>
        public override void SendFile(string target) {
            if ((this.localFile == null || this.localFile.Length <= 0) && (sendStream == null))
                throw new ArchiveException(610, "LocalFile and SendStream cannot both empty.");

            string to = " to='" + CreateJid(target).q + "'";
            string from = " from='" + GetJidString() + "'";
            FileTransfer transfer = new FileTransfer(0);
            transfer.D = NextId();
            transfer.b = NextId();

            try {
                // Opens the source from localFile, sendStream and sendFileName; an IOException
                // ends the transfer through q(emc) and is reported as 611.
                transfer.W(localFile,this.sendStream,this.sendFileName);
            }
            catch ( IOException ioError ) {
                transfer.q(emc);
                throw new ArchiveException(611, "Cannot send file: " + ioError.Message);
            }

            // One-element arrays serve as out parameters, so the event handler can change the name
            // and the accept flag.
            bool[] accept = new bool[]{ true };
            string[] fileName = new string[]{ transfer.hia };
            this.NotifyFileAccept(transfer.m, transfer.b, target, fileName, transfer.S, transfer.V, accept);
            transfer.hia = fileName[0];

            if (!(accept[0] && transfer.hia != null && transfer.hia.Length > 0)) {
                this.CloseTransfer(transfer, null, false, false);
                if (!(transfer.hia != null && transfer.hia.Length > 0))
                    throw new ArchiveException(611, "Cannot send file: filename cannot be empty.");
                    
                return;
            }

            string fileData = "<file xmlns='http://jabber.org/protocol/si/profile/file-transfer'"
                       + " name='" + this.EscapeXml(transfer.hia) + "'";

            if (transfer.S != null && transfer.S.Length > 0)
                fileData += " date='" + transfer.S + "'";

            fileData = fileData + " size='" + transfer.V + "'/>";

            string xmlStanza = "<iq type='set' id='" + transfer.D + "'" + to + from + ">"
                     + "<si xmlns='http://jabber.org/protocol/si' id='" + transfer.b + "' profile='http://jabber.org/protocol/si/profile/file-transfer'>"
                     + fileData
                     + "<feature xmlns='http://jabber.org/protocol/feature-neg'><x xmlns='jabber:x:data' type='form'><field var='stream-method' type='list-single'><option><value>http://jabber.org/protocol/ibb</value></option></field></x></feature></si></iq>";

            try {
                SendStanza(xmlStanza);
                bool lockTaken = false;
                object syncRoot = null;
                try {
                    syncRoot = ((ByteConstants)this).P;
                    Monitor.Enter(syncRoot,ref lockTaken);
                    transfers.Add(transfer);
                }
                finally {
                    if (lockTaken) {
                        Monitor.Exit(syncRoot);
                    }
                }
            }
            catch (ArchiveException error) {
                this.CloseTransfer(transfer, null, false, false);
                throw error;
            }
        }

        public override void SetSendStream(StreamWrapper stream) {
            receiveStream = stream;
        }

        /// <summary>
        /// Open transfers are cancelled before the base handles the disconnect.
        /// </summary>
        public override void OnDisconnecting() {
            CancelTransfers();
            base.OnDisconnecting();
        }

        /// <summary>
        /// Ends every transfer through q(emc), with no close stanza and no closed event, and then
        /// empties the list.
        /// </summary>
        private void CancelTransfers() {
            int i;
            for (i = 0; i < transfers.Count; i++) {
                ((FileTransfer)transfers[i]).q(emc);
            }
            transfers.Clear();
        }

        /// <summary>
        /// Called under the lock before the request is sent, so a reply handled right after the
        /// send still finds the expectation set.
        /// </summary>
        private void ExpectResponse(string[] names, string[] namespaces) {
            expectedNames = names;
            expectedNamespaces = namespaces;
            awaitingResponse = true;
            ((ComponentBase)this).r();
        }

        /// <summary>
        /// Looks only at the root; an IQ of type "error" is turned into a thrown stanza error, and
        /// any other stanza passes.
        /// </summary>
        private void CheckIqError() {
            stanzaParser.ValidateXPath("/");
            if (IsNamed("iq")) {
                string str = stanzaParser.GetAttributeValue("type");
                if (!StringHelper.sj(str, "result")) {
                    if (StringHelper.sj(str, "error")) {
                        ThrowStanzaError();
                    }
                }
            }
        }

        /// <summary>
        /// The incremented counter is turned into bytes, taken through StringHelper.q(8, ...) and
        /// rendered by StringHelper.rf; the result is also kept in lastId for reply matching.
        /// </summary>
        private string NextId() {
            idCounter++;
            byte[] buffer = StringHelper.ru(idCounter);
            lastId = StringHelper.rf(StringHelper.q(8, buffer));
            return lastId;
        }

        /// <summary>
        /// Builds an id the same way from its own counter; it too overwrites lastId.
        /// </summary>
        private string NextMessageId() {
            messageIdCounter++;
            byte[] buffer = StringHelper.ru(messageIdCounter);
            lastId = StringHelper.rf(StringHelper.q(8, buffer));
            return lastId;
        }

        /// <summary>
        /// Wraps a single expected name and namespace into one-element parallel arrays.
        /// </summary>
        private void SendAndWait(string xml, string expectedName, string expectedNamespace, bool resetOnClose) {
            string[] names = new string[]{expectedName};
            this.SendAndWait(xml, names, new string[]{expectedNamespace}, resetOnClose);
        }

        /// <summary>
        /// Sets the expectation, sends, and pumps fy() under the lock P until the reply arrives or
        /// Sb() turns false. After a disconnect, unless the caller waited for the stream-error
        /// arrays, the last stanza is examined: a stream error is handled and the connection
        /// closed, an IQ error is thrown, and otherwise the call either resets the streams or
        /// throws 601, as resetOnClose decides.
        /// </summary>
        private void SendAndWait(string xml, string[] names, string[] namespaces, bool resetOnClose) {
            lock(((ByteConstants)this).P) {
                this.ExpectResponse(names, namespaces);
                SendStanza(xml);
                while (awaitingResponse && Sb()) {
                    this.fy();
                }
            }
            
            if (!Sb() && names != StreamErrorNames && namespaces != StreamErrorNamespaces) {
                stanzaParser.ValidateXPath("/");
                if (IsNamed("stream:error")) {
                    HandleStreamError(true);
                }
                else {
                    CheckIqError();
                }
                if (resetOnClose) {
                    ResetStreams();
                }
                else {
                    throw new ArchiveException(601, "Server disconnected.");
                }
            }
            ((ComponentBase)this).T = 0;
        }

        /// <summary>
        /// Waits, with empty name arrays, for the IQ result with the id just handed out by NextId,
        /// or for the first non-IQ element.
        /// </summary>
        private void SendAndWaitForResult(string xml) {
            this.SendAndWait(xml, XmppClient.NoNames, XmppClient.NoNames, false);
        }

        /// <summary>
        /// Calls H() first, then checks the text by passing it through outputStream, which is reset
        /// even when it throws, so a rejected text is never written. Only while Sb() is true is the
        /// text reported at level 0, base.N cleared and the encoded bytes written, compressed when
        /// an inflater exists.
        /// </summary>
        private void SendStanza(string xml) {
            this.H();
            lock(((ByteConstants)this).P) {
                try {
                    outputStream.AppendText(xml);
                }
                finally {
                    outputStream.ResetState();
                }
                if (Sb()) {
                    OnStatus(0, xml);
                    base.N = "";
                    if (this.inflater != null) {
                        vw(this.inflater.m(this.J.v(xml)));
                    }
                    else {
                        vw(this.J.v(xml));
                    }
                }
            }
        }
        /// <summary>
        /// Presence with the current show value and status; used whenever the show changes while
        /// connected.
        /// </summary>
        private void SendPresence() {
            string str = "<presence><show>" + ShowValues[presenceShow] + "</show><status>" + presenceStatus + "</status></presence>";
            SendStanza(str);
        }

        /// <summary>
        /// Builds the text from the name of the first child and, when present, the str:text
        /// content. For example, a conflict child with text "Replaced" gives "conflict: Replaced".
        /// The error is reported with code 600 and the connection is closed when asked.
        /// </summary>
        private void HandleStreamError(bool closeConnection) {
            int errorCode = 600;
            string detailedError = "XMPP protocol error.";
            stanzaParser.ValidateXPath("/");
            if (stanzaParser.GetChildNodes().Count>0) {
                stanzaParser.ValidateXPath("[1]");
                detailedError = stanzaParser.GetNodeName();
                stanzaParser.ValidateXPath("..");
            }
            if (stanzaParser.IsNodeAvailable("str:text")) {
                stanzaParser.ValidateXPath("str:text");
                detailedError = (detailedError.Length > 0 ? detailedError + ": " : "") + stanzaParser.GetNodeContent();
                stanzaParser.ValidateXPath("..");
            }
            this.ct(new ArchiveException(errorCode, detailedError));
            this.cM(ekk);
            if (closeConnection) {
                this.H();
            }
        }

        private void ThrowStanzaError() {
            HandleStanzaError(true);
        }

        /// <summary>
        /// Reads the error child of the current stanza. A code attribute is added in parentheses;
        /// with no code, a "cancel" type at depth 1 adds the first child's bDG() instead. The text
        /// element, or the error element itself, supplies the detail, ending with "." when empty.
        /// For example, code 404 with no text gives "XMPP protocol error (404).". A parse failure
        /// becomes 603 wrapping the cause.
        /// </summary>
        private void HandleStanzaError(bool throwError) {
            string detailedError = "XMPP protocol error";
            ArchiveException exception = null;
            try {
                stanzaParser.ValidateXPath("error");
                string code = stanzaParser.GetAttributeValue("code");
                string type = stanzaParser.GetAttributeValue("type");
                if ( code.Length > 0 ) {
                    detailedError = detailedError + " (" + code + ")";
                }
                else if ( type.Equals("cancel") && stanzaParser.GetNodeDepth() ==1 ) {
                    ElementDefinition streamErrorNode = (ElementDefinition)stanzaParser.GetChildNodes()[0];
                    detailedError = detailedError + " (" + streamErrorNode.bDG() + ")";
                }
                if ( stanzaParser.IsNodeAvailable("text") ) {
                    stanzaParser.ValidateXPath("text");
                }
                string detailedErrorPart = stanzaParser.GetNodeContent();
                if ( detailedErrorPart.Length > 0 ) {
                    detailedError = detailedError + ": " + detailedErrorPart;
                }
                else {
                    detailedError += ".";
                }
                exception = new ArchiveException(600, detailedError);
            }
            catch (ArchiveException parseError) {
                detailedError = "XML data is invalid: " + ArchiveException.A(parseError);
                exception = new ArchiveException(parseError, 603, detailedError);
            }
            if (throwError) {
                throw exception;
            }
            else {
                this.cM(exception);
            }
        }

        /// <summary>
        /// Only streams of version 1.0 are read. Children are walked with 1-based indexes. SASL
        /// mechanisms are stored with a "SASL/" prefix, so &lt;mechanism&gt;PLAIN&lt;/mechanism&gt;
        /// becomes "SASL/PLAIN" and compares directly with authMethods. featuresReceived is set
        /// last, which releases the wait in OpenXmlStream.
        /// </summary>
        private void ParseStreamFeatures() {
            if (streamVersion >= 1) {
                for (int i = 1; i <= stanzaParser.GetChildNodes().Count; i++) {
                    stanzaParser.ValidateXPath("[" + i + "]");
                    if (IsElement("mechanisms","urn:ietf:params:xml:ns:xmpp-sasl")) {
                        for (int j=1; j<=stanzaParser.GetChildNodes().Count && !this.stopMechanisms; j++) {
                            stanzaParser.ValidateXPath("mechanism[" + j + "]");
                            serverAuthMethods.Add("SASL/" + stanzaParser.GetNodeContent());
                            stanzaParser.ValidateXPath("..");
                        }
                    }
                    else if (IsElement("auth", "jabber:iq:auth")) {
                        // A legacy auth feature offers both IQ modes, and Authenticate chooses
                        // between them.
                        serverAuthMethods.Add("AuthIQ/Plaintext");
                        serverAuthMethods.Add("AuthIQ/Digest");
                    }
                    else if (IsElement("bind", "urn:ietf:params:xml:ns:xmpp-bind")) {
                        bindAvailable = true;
                    }
                    else if (IsElement("session", "urn:ietf:params:xml:ns:xmpp-session")) {
                        sessionAvailable = true;
                    }
                    else if (IsElement("starttls", "urn:ietf:params:xml:ns:xmpp-tls")) {
                        // A required starttls fails with 605 when mK() is false or mO() returns 3,
                        // before any login data is sent.
                        if (stanzaParser.IsNodeAvailable("required")) {
                            if (!this.mK()) {
                                throw new ArchiveException(605, "TLS required but component is operating in plaintext mode.");
                            }
                            if (this.mO() == 3) {
                                throw new ArchiveException(605, "TLS required but SSL has been disabled.");
                            }
                        }
                        if (this.mK()) {
                            tlsAvailable = true;
                        }
                    }
                    else if (IsElement("compression", "http://jabber.org/features/compress")) {
                        for (int j=1; j<=stanzaParser.GetChildNodes().Count; j++) {
                            stanzaParser.ValidateXPath("method[" + j + "]");
                            this.compressionMethods.Add(stanzaParser.GetNodeContent());
                            stanzaParser.ValidateXPath("..");
                        }
                    }
                    stanzaParser.ValidateXPath("..");
                }
            }
            this.featuresReceived = true;
        }

        /// <summary>
        /// An empty namespace makes IsElement compare the name only.
        /// </summary>
        private bool IsNamed(string name) {
            bool isRequestedChild = IsElement(name, "");
            return isRequestedChild;
        }

        /// <summary>
        /// The namespace test compares ns with GetNodePrefix(), which this class compares with
        /// namespace URIs everywhere; an empty ns skips the test.
        /// </summary>
        private bool IsElement(string name, string ns) {
            bool isRequestedChild;
            if (ns.Length <= 0 || stanzaParser.GetNodePrefix().Equals(ns)) {
                isRequestedChild = stanzaParser.GetNodeName().Equals(name);
            }
            else {
                isRequestedChild = false;
            }
            return isRequestedChild;
        }

        private bool HasNamespace(string ns) {
            bool isRequestedNamespace = stanzaParser.GetNodePrefix().Equals(ns);
            return isRequestedNamespace;
        }

        /// <summary>
        /// Waits for proceed, calls mL(), then restarts the stream; ResetStreams drops the features
        /// of the plain stream, so authentication uses only those offered over TLS.
        /// </summary>
        private void StartTls() {
            this.SendAndWait("<starttls xmlns='urn:ietf:params:xml:ns:xmpp-tls'/>", "proceed", "urn:ietf:params:xml:ns:xmpp-tls", false);
            this.OnStatus(2, "Starting TLS negotiation.");
            this.mL();
            this.OnStatus(2, "TLS negotiation succeeded. Reopening XML streams.");
            this.ResetStreams();
            this.OpenXmlStream();
        }

        internal override void ResolveState() {
            ((ChannelInfo)this).N = 3;
        }

        /// <summary>
        /// Handles one presence stanza. Errors are reported without throwing. A subscription
        /// request, when sendSubscriptionResponse is on, is approved or denied by the event; the
        /// flag starts false, so with no sink the request is denied. Anything else becomes an
        /// availability index and a status text for NotifyPresence.
        /// </summary>
        private void HandlePresence() {
            string from = stanzaParser.GetAttributeValue("from");
            string to = stanzaParser.GetAttributeValue("to");
            string type = stanzaParser.GetAttributeValue("type");
            if (StringHelper.sj(type,"error")) {
                this.HandleStanzaError(false);
            }
            else if (StringHelper.sj(type,"subscribe") && sendSubscriptionResponse) {
                bool[] validSubscriber = new bool[1];
                NotifySubscriptionRequest(from,validSubscriber);
                if (validSubscriber[0]) {
                    this.ApproveSubscription(from);
                }
                else {
                    this.DenySubscription(from);
                }
            }
            else {
                int presence;
                
                // An untyped presence counts as available (1); any other type, such as
                // "unavailable", counts as 0 unless a show element overrides it.
                if ( type.Length <= 0) {
                    presence = 1;
                }
                else {
                    presence = 0;
                }
                
                string status = "";
                int count = stanzaParser.GetChildNodes().Count;
                int i;
                for (i = 1; i <= count; i++) {
                    stanzaParser.ValidateXPath("[" + i + "]");
                    string childName = stanzaParser.GetNodeName();
                    if (StringHelper.sj(childName,"show")) {
                        string showValue = stanzaParser.GetNodeContent();
                        int x;
                        for (x = 0; x < XmppClient.ShowValues.Length; x++) {
                            if (StringHelper.sj(showValue,XmppClient.ShowValues[x])) {
                                presence = x;
                                // A status element wins over the show description whether it comes
                                // before or after the show. For example, <show>dnd</show> alone
                                // gives 4 with "Do Not Disturb.", and <presence
                                // type='unavailable'/> gives 0 with "Offline.".
                                if (status.Length == 0) {
                                    status = XmppClient.ShowDescriptions[x];
                                }
                            }
                        }
                    }
                    else if (StringHelper.sj(childName,"status")) {
                        status = stanzaParser.GetNodeContent();
                    }
                    stanzaParser.ValidateXPath("..");
                }
                if (status.Length == 0) {
                    status = XmppClient.ShowDescriptions[presence];
                }
                this.NotifyPresence(from,presence,status);
            }
        }

        /// <summary>
        /// Handles one message stanza. An error message is reported through OnMessage with its
        /// code, and is also raised as a message only when that code is listed in fireAsMessage;
        /// other types always go on to NotifyMessage.
        /// </summary>
        private void HandleMessage() {
            string from = stanzaParser.GetAttributeValue("from");
            string to = stanzaParser.GetAttributeValue("to");
            string id = stanzaParser.GetAttributeValue("id");
            string type = stanzaParser.GetAttributeValue("type");
            int messageTypeIndex = 0;

            for (int i = 0; i < MessageTypes.Length; i++) {
                if (StringHelper.sj(type, MessageTypes[i])) {
                    messageTypeIndex = i;
                    break;
                }
            }
            string messageTypeFilter = "";
            if ( messageTypeIndex == 4 ) {
                stanzaParser.ValidateXPath("error");
                int errorCode = 700;
                try {
                    // A missing or non-numeric code attribute leaves the default 700 in place.
                    errorCode = int.Parse(stanzaParser.GetAttributeValue("code"));
                }
                catch ( FormatException ) {
                }
                string errorMessage = stanzaParser.GetNodeRawValue();
                this.OnMessage(errorCode, errorMessage);
                messageTypeFilter = "," + errorCode + ",";
            }
            // For example, with fireAsMessage ",404," an error with code 404 is reported and then
            // also raised as a message, while code 503 is only reported.
            if (messageTypeIndex != 4 || (messageTypeFilter.Length > 0 && fireAsMessage.IndexOf(messageTypeFilter, StringComparison.Ordinal) >= 0)) {
                string subject = "";
                string threadId = "";
                string body = "";
                string html = "";
                TextBuilder2 otherXml = new TextBuilder2();
                int count = stanzaParser.GetChildNodes().Count;
                for (int i = 1; i <= count; i++) {
                    // Uses an absolute path because the error branch may have moved the cursor to
                    // the error element.
                    stanzaParser.ValidateXPath("/message/[" + i + "]");

                    string key = stanzaParser.GetNodeName();
                    if (StringHelper.sj(key, "body")) {
                        body = stanzaParser.GetNodeContent();
                    }
                    else if (StringHelper.sj(key, "thread")) {
                        threadId = stanzaParser.GetNodeContent();
                    }
                    else if (StringHelper.sj(key, "html")) {
                        html = stanzaParser.GetNodeValue();
                    }
                    else if (StringHelper.sj(key, "subject")) {
                        subject = stanzaParser.GetNodeContent();
                    }
                    else if (deliveryReceipts && IsElement("received", "urn:xmpp:receipts")) {
                        receiptId = stanzaParser.GetAttributeValue("id");
                    }
                    else if (deliveryReceipts && IsElement("request", "urn:xmpp:receipts")) {
                        // Answers a receipt request right away, swapping to and from and echoing
                        // the message id inside the received element.
                        SendStanza("<message from='" + EscapeXml(to) + "' to='" + EscapeXml(from) + "' " + "id='XMPPMessage" + NextMessageId() + "'>" + "<received xmlns='urn:xmpp:receipts' id='" + EscapeXml(id) + "'/></message>");
                    }
                    else if (IsElement("delay", "urn:xmpp:delay")) {
                        delayStamp = stanzaParser.GetAttributeValue("stamp");
                    }
                    else {
                        otherXml.byu(stanzaParser.GetNodeValue());
                    }
                    stanzaParser.ValidateXPath("..");
                }
                // Holding the lock while the event runs keeps rawStanza, receiptId and delayStamp
                // set for that message only; all three are cleared before the lock is released.
                bool lockTaken = false;
                object syncRoot = null;
                try {
                    syncRoot = ((ByteConstants)this).P;
                    Monitor.Enter(syncRoot,ref lockTaken);
                    rawStanza = base.N;
                    this.NotifyMessage(id, from, messageTypeIndex, subject, threadId, body, html, otherXml.d());
                    rawStanza = "";
                    receiptId = "";
                    this.delayStamp = "";
                }
                finally {
                    if (lockTaken) {
                        Monitor.Exit(syncRoot);
                    }
                }
            }
        }

        /// <summary>
        /// The file-offer event sees the raw stanza first and can claim it completely. Otherwise an
        /// error ends the transfer with that IQ id and is thrown, and the first child chooses the
        /// handler. isServerStream marks the handlers that reply themselves. A handler exception
        /// answers a "set" with an error and stops. An unclaimed result triggers the next block of
        /// an outgoing transfer, and an unclaimed "set" gets an empty result.
        /// </summary>
        private void HandleIq() {
            string id = "";
            string type = "";
            string from = "";
            id = stanzaParser.GetAttributeValue("id");
            type = stanzaParser.GetAttributeValue("type");
            from = stanzaParser.GetAttributeValue("from");

            bool[] handled = new bool[1];
            this.NotifyFileOffer(base.N, id, from, type, handled);
            if (!handled[0]) {
                if (StringHelper.sj(type, "error")) {
                    // The peer rejected a request, so any transfer in either direction waiting on
                    // that IQ id is ended without sending a close.
                    this.EndTransfer(FindTransfer(id, false, -1), from, false, false, false);
                    this.ThrowStanzaError();
                }

                bool isServerStream = false;
                try {
                    if (stanzaParser.GetChildNodes().Count > 0) {
                        stanzaParser.ValidateXPath("[1]");

                        if (IsElement("query", "jabber:iq:roster")) {
                            this.HandleRoster(type);
                        }
                        else if (IsElement("query", "jabber:iq:register")) {
                            this.ParseRegistrationFields();
                        }
                        else if (IsElement("bind", "urn:ietf:params:xml:ns:xmpp-bind")) {
                            stanzaParser.ValidateXPath("jid");
                            // The bound JID from the server replaces all three parts, so later
                            // stanzas use the server-assigned resource.
                            this.SetJidParts(stanzaParser.GetNodeContent(), "", "");
                        }
                        else if (IsElement("query", "http://jabber.org/protocol/disco#info")) {
                            this.HandleDiscoInfo(id, type, from);
                        }
                        else if (IsElement("ping", "urn:xmpp:ping")) {
                            isServerStream = true;
                            SendStanza("<iq from='" + this.GetJidString() + "' to='" + EscapeXml(from.Length > 0 ? from : this.GetServerName()) + "' id='" + EscapeXml(id) + "' type='result'/>");
                        }
                        else if (IsElement("si", "http://jabber.org/protocol/si")) {
                            isServerStream = true;
                            this.HandleStreamInitiation(id, type, from);
                        }
                        else if (this.HasNamespace("http://jabber.org/protocol/ibb")) {
                            isServerStream = true;
                            this.HandleInBandData(id, from);
                        }
                    }
                }
                catch (Exception) {
                    if (StringHelper.sj(type, "set") && id.Length > 0) {
                        SendStanza("<iq from='" + this.GetJidString() + "' to='" + this.GetServerName() + "' id='" + EscapeXml(id) + "' type='error'/>");
                    }

                    return;
                }

                // Each acknowledged block or open request of an outgoing transfer triggers the
                // next block, which drives in-band sending one round trip at a time.
                if (StringHelper.sj(type, "result")) {
                    if (!isServerStream) {
                        FileTransfer transfer = FindTransfer(id, false, 0);
                        if (transfer != null) {
                            this.SendNextBlock(transfer, from);
                        }
                    }
                }
                else if (!isServerStream && StringHelper.sj(type, "set") && id.Length > 0) {
                    SendStanza("<iq from='" + this.GetJidString() + "' to='" + this.GetServerName() + "' id='" + EscapeXml(id) + "' type='result'/>");
                }
            }
        }

        /// <summary>
        /// transfer.l(block) returns num. While num is positive, the first num bytes go out as one
        /// data stanza with sequence transfer.p, under a new IQ id kept in transfer.D so that the
        /// acknowledgement finds this transfer. For example, returns of 4096, 4096, 1808 and then 0
        /// send three stanzas with sequences p, p+1 and p+2, and the fourth acknowledgement closes
        /// the transfer as completed. The block event may cancel before each send.
        /// </summary>
        private void SendNextBlock(FileTransfer transfer, string target) {
            byte[] block = new byte[blockSize];
            try {
                int num = transfer.l(block);
                if (num > 0) {
                    bool[] cancel = new bool[1];
                    this.NotifyFileBlock(transfer.m, transfer.b, transfer.hia, transfer.hhz, transfer.A(), ByteConstants.DefaultKey, cancel);
                    if (cancel[0]) {
                        this.CloseTransfer(transfer, target, false, true);
                        return;
                    }
                    transfer.D = NextId();
                    string xmlStanza = "<iq from='" + this.GetJidString()
                                        + "' to='" + EscapeXml(target.Length > 0 ? target : this.GetServerName())
                                        + "' id='" + transfer.D + "' type='set'>"
                                        + "<data xmlns='http://jabber.org/protocol/ibb' sid='" + transfer.b + "' seq='" + transfer.p + "'>"
                                        + StringHelper.rf(StringHelper.A(block, 0, num, false)) + "</data></iq>";
                    transfer.p = transfer.p + 1;
                    this.SendStanza(xmlStanza);
                }
                else {
                    this.CloseTransfer(transfer, target, true, true);
                }
            }
            catch (IOException readError) {
                this.CloseTransfer(transfer, target, false, true);
                this.OnMessage(611, "Read file error: " + ArchiveException.A(readError));
            }
        }

        /// <summary>
        /// Handles open, data and close for an incoming transfer, found by sid among direction-1
        /// transfers. An unknown sid gets item-not-found. Any failure replies not-acceptable,
        /// closes the transfer and returns before the final acknowledgement; every other child,
        /// including unknown ones, is acknowledged.
        /// </summary>
        private void HandleInBandData(string id, string from) {
            if (from == null || from.Length <= 0) {
                from = this.GetServerName();
            }
            FileTransfer transfer = this.FindTransfer(stanzaParser.GetAttributeValue("sid"), true, 1);
            if (transfer == null) {
                this.OnMessage(612, "XMPP file transfer protocol error: Unknown file transfer session.");
                this.SendIqError(id, from, "item-not-found");
                return;
            }
            if (IsNamed("open")) {
                try {
                    transfer.d(transferPath,receiveStream,overwrite);
                }
                catch ( ArchiveException openError ) {
                    this.SendIqError(id, from, "not-acceptable");
                    this.CloseTransfer(transfer, from, false, false);
                    this.OnMessage(openError.U(), openError.A());
                    return;
                }
            }
            else if (IsNamed("data")) {
                // The block event gets the new byte total and the value of transfer.x for it; the
                // decoded bytes are passed only when transfer.Q is null, and
                // ByteConstants.DefaultKey otherwise.
                byte[] data = StringHelper.A(stanzaParser.GetNodeContent());
                bool[] cancel = new bool[1];
                this.NotifyFileBlock(transfer.m, transfer.b, transfer.hia, transfer.hhz+data.Length, transfer.x(transfer.hhz+data.Length), transfer.Q == null? data : ByteConstants.DefaultKey, cancel);
                if ( cancel[0] ) {
                    this.SendIqError(id, from, "not-acceptable");
                    this.CloseTransfer(transfer, from, false, false);
                    return;
                }
                try {
                    transfer.A(data);
                }
                catch ( IOException writeError ) {
                    this.SendIqError(id, from, "not-acceptable");
                    this.CloseTransfer(transfer, from, false, false);
                    this.OnMessage(611, "Write file error: " + ArchiveException.A(writeError));
                    return;
                }
            }
            else if (IsNamed("close")) {
                this.CloseTransfer(transfer, from, true, true);
            }
            this.SendStanza("<iq from='" + this.GetJidString() + "' to='" + EscapeXml(from) + "' id='" + EscapeXml(id) + "' type='result'/>");
        }

        /// <summary>
        /// Ends a transfer and sends the in-band close when one is due.
        /// </summary>
        private void CloseTransfer(FileTransfer transfer, string target, bool completed, bool throwOnError) {
            this.EndTransfer(transfer, target, completed, throwOnError, true);
        }

        /// <summary>
        /// A null transfer does nothing. When transfer.s is set it is cleared, a new id is taken
        /// and, when asked, an in-band close is sent; a send failure there is ignored so the local
        /// cleanup still runs. A closing IOException marks the transfer incomplete and is thrown
        /// only when throwOnError is set. The closed event and the removal from the list happen in
        /// every case.
        /// </summary>
        private void EndTransfer(FileTransfer transfer, string target, bool completed, bool throwOnError, bool sendClose) {
            if (transfer != null) {
                try {
                    if (transfer.s) {
                        transfer.s = false;
                        transfer.D = this.NextId();
                        if (sendClose) {
                            string xml = "<iq from='" + this.GetJidString() +
                                          "' to='" + EscapeXml(target.Length > 0 ? target : this.GetServerName()) +
                                          "' id='" + transfer.D + "' type='set'>" +
                                          "<close xmlns='http://jabber.org/protocol/ibb' sid='" + EscapeXml(transfer.b) + "'/></iq>";
                            this.SendStanza(xml);
                        }
                    }
                }
                catch (ArchiveException) {
                }
                try {
                    transfer.E(emc);
                }
                catch ( IOException closeError ) {
                    completed = false;
                    if (throwOnError) {
                        throw new ArchiveException(closeError);
                    }
                }
                finally {
                    // Counts as completed only when the caller said so and the byte count
                    // transfer.hhz has reached the size transfer.V.
                    this.NotifyFileClosed(transfer.m, transfer.b, transfer.hia, completed && (transfer.hhz >= transfer.V));
                    bool lockTaken = false;
                    object syncRoot = null;
                    try {
                        syncRoot = ((ByteConstants)this).P;
                        Monitor.Enter(syncRoot,ref lockTaken);
                        if (this.transfers.Contains(transfer)) {
                            this.transfers.RemoveItem(transfer);
                        }
                    }
                    finally {
                        if (lockTaken) {
                            Monitor.Exit(syncRoot);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first transfer whose IQ id (transfer.D), or session id (transfer.b) when
        /// bySessionId is set, equals id and whose direction transfer.m equals direction; -1
        /// accepts either direction, and null means no match.
        /// </summary>
        private FileTransfer FindTransfer(string id, bool bySessionId, int direction) {
            for (int i = 0; i < this.transfers.Count; i++) {
                FileTransfer transfer = (FileTransfer)this.transfers[i];
                if (!bySessionId && transfer.D.Equals(id) && (direction == -1 || transfer.m == direction)) {
                    return transfer;
                }
                if (bySessionId && transfer.b.Equals(id) && (direction == -1 || transfer.m == direction)) {
                    return transfer;
                }
            }
            return null;
        }

        /// <summary>
        /// A "set" is a peer's offer. The file name, date and size are read, the in-band method is
        /// required, and the accept event may rename or decline. Accepting answers with in-band as
        /// the chosen method and records the transfer. A "result" is the peer accepting one of this
        /// client's offers: the open request is sent with blockSize and transfer.s is set, and the
        /// acknowledgement of that open then reaches HandleIq, which starts sending blocks.
        /// </summary>
        private void HandleStreamInitiation(string id, string type, string from) {
            if (from == null || from.Length <= 0) {
                from = this.GetServerName();
            }
            FileTransfer transfer = null;
            string xml = "";
            if (StringHelper.sj(type, "set")) {
                transfer = new FileTransfer(1);
                transfer.b = stanzaParser.GetAttributeValue("id");
                // An offer without a file element is refused with an error that has no condition.
                if (!this.stanzaParser.TrySelectNode("/iq/si/file")) {
                    this.SendIqError(id, from, "");
                }
                else {
                    transfer.hia = this.stanzaParser.GetAttributeValue("name");
                    transfer.S = this.stanzaParser.GetAttributeValue("date");
                    transfer.D = id;
                    transfer.V = StringHelper.rj(stanzaParser.GetAttributeValue("size"));
                    if (!this.stanzaParser.TrySelectNode("/iq/si/feature/x/field")) {
                        this.OnMessage(611, "XMPP file transfer protocol error: Miss field element.");
                        this.SendIqError(id, from, "");
                    }
                    else if (stanzaParser.GetNodeValue().IndexOf("http://jabber.org/protocol/ibb", StringComparison.Ordinal) < 0) {
                        this.OnMessage(611, "XMPP file transfer protocol error: Cannot found IBB protocol.");
                        this.SendIqError(id, from, "service-unavailable");
                    }
                    else {
                        string[] fileName = new string[]{ transfer.hia };
                        bool[] accept = new bool[]{ true };
                        this.NotifyFileAccept(transfer.m, transfer.b, from, fileName, transfer.S, transfer.V, accept);
                        transfer.hia = fileName[0];
                        // A decline or an empty name answers not-acceptable and closes the
                        // transfer; an empty name also throws 611 to the caller.
                        if (!accept[0] || transfer.hia == null || transfer.hia.Length <= 0) {
                            this.SendIqError(id, from, "not-acceptable");
                            this.CloseTransfer(transfer, from, false, false);
                            if (!(transfer.hia != null && transfer.hia.Length > 0))
                                throw new ArchiveException(611, "Cannot send file: filename cannot be empty.");
                            
                        }
                        else {
                            xml = "<iq type='result' id='" + EscapeXml(id) + "' to='" + EscapeXml(from) + "' from='" + this.GetJidString() + "'><si xmlns='http://jabber.org/protocol/si'><feature xmlns='http://jabber.org/protocol/feature-neg'><x xmlns='jabber:x:data' type='submit'><field var='stream-method'><value>http://jabber.org/protocol/ibb</value></field></x></feature></si></iq>";
                            this.SendStanza(xml);
                            bool lockTaken = false;
                            object syncRoot = null;
                            try {
                                syncRoot = ((ByteConstants)this).P;
                                Monitor.Enter(syncRoot,ref lockTaken);
                                this.transfers.Add(transfer);
                            }
                            finally {
                                if (lockTaken) {
                                    Monitor.Exit(syncRoot);
                                }
                            }
                        }
                    }
                }
            }
            else if (StringHelper.sj(type, "result")) {
                transfer = this.FindTransfer(id, false, 0);
                if (transfer == null) {
                    this.OnMessage(612, "XMPP file transfer protocol error: Unknown file transfer session.");
                    this.SendIqError(id, from, "item-not-found");
                }
                else {
                    if (stanzaParser.TrySelectNode("/iq/si/feature/x/field") && stanzaParser.GetNodeValue().IndexOf("http://jabber.org/protocol/ibb", StringComparison.Ordinal) >= 0) {
                        // The open request gets a new id stored on the transfer, so its
                        // acknowledgement is matched to this transfer in HandleIq.
                        transfer.D = NextId();
                        string xmlStanza = "<iq type='set' id='" + transfer.D + "' to='" + EscapeXml(from) + "' from='" + this.GetJidString() + "'><open xmlns='http://jabber.org/protocol/ibb' sid='" + EscapeXml(transfer.b) + "' block-size='" + blockSize + "'/></iq>";
                        this.SendStanza(xmlStanza);
                        transfer.s = true;
                    }
                    else {
                        this.SendIqError(id, from, "service-unavailable");
                        this.OnMessage(611, "Unsupported file transfer protocol.");
                        this.CloseTransfer(transfer, from, false, true);
                    }
                }
            }
        }

        /// <summary>
        /// With an empty condition a bare error IQ is sent; otherwise the condition becomes an
        /// element in the stanza-error namespace inside a cancel error. For example
        /// "item-not-found" gives &lt;item-not-found
        /// xmlns='urn:ietf:params:xml:ns:xmpp-stanzas'/&gt;.
        /// </summary>
        private void SendIqError(string id, string to, string condition) {
            string xml = "<iq from='" + this.GetJidString() + "' to='" + EscapeXml(to) + "' id='" + EscapeXml(id) + "' type='error'>";
            if (condition != null && condition.Length > 0) {
                xml += "<error type='cancel'><";
                xml += condition;
                xml += " xmlns='urn:ietf:params:xml:ns:xmpp-stanzas'/></error>";
            }
            xml += "</iq>";
            this.SendStanza(xml);
        }

        /// <summary>
        /// Answers only "get" queries, listing disco, file transfer, in-band and jingle, plus
        /// receipts when they are enabled.
        /// </summary>
        private void HandleDiscoInfo(string id, string type, string from) {
            if (StringHelper.sj(type, "get")) {
                string xml = "<iq type='result' id='" + EscapeXml(id) + "' to='" + EscapeXml(from.Length > 0 ? from : this.GetServerName()) + "' from='" + GetJidString() + "'>" +
                               "<query xmlns='http://jabber.org/protocol/disco#info'>" +
                               "<feature var='http://jabber.org/protocol/disco#info'/>" +
                               "<feature var='http://jabber.org/protocol/si/profile/file-transfer'/>" +
                               "<feature var='http://jabber.org/protocol/ibb'/>" +
                               "<feature var='urn:xmpp:jingle:1'/>";
                if ( deliveryReceipts ) {
                    xml += "<feature var='urn:xmpp:receipts'/>";
                }
                xml += "</query></iq>";
                this.SendStanza(xml);
            }
        }

        /// <summary>
        /// A "result" replaces the whole list; a "set" merges each item through UpdateBuddy. The
        /// cursor is on the query element, so items are read as its children, and the roster-end
        /// event follows either way.
        /// </summary>
        private void HandleRoster(string type) {
            
            int count = stanzaParser.GetChildNodes().Count;
            if ( StringHelper.sj(type, "result") ) {
                buddies.Clear();
            }
            for ( int i = 0; i < count; i++ ) {
                Buddy friend = this.ParseRosterItem(i);
                if (StringHelper.sj(type, "result")) {
                    buddies.Add(friend);
                } else if ( StringHelper.sj(type, "set") ) {
                    this.UpdateBuddy(friend);
                }
            }
            
            this.NotifyRosterEnd();
        }

        /// <summary>
        /// Reads the item at a 0-based position relative to the query and returns the cursor to the
        /// query with ".." before it returns. A non-item child, or a non-group child inside an
        /// item, fails with 603.
        /// </summary>
        private Buddy ParseRosterItem(int index) {
            //  Add 1 because the indexes are based on 1
            index = index + 1;
            
            Buddy friend = new Buddy(this);
            this.stanzaParser.ValidateXPath("[" + index + "]");

            if ( !IsNamed("item") ) {
                string detailedError = "XML data is invalid: expected \"item\" tag but found \"" + this.stanzaParser.GetNodeName() + "\".";
                throw new ArchiveException(603, detailedError);
            }

            friend.c = CreateJid(stanzaParser.GetAttributeValue("jid"));
            friend.d = stanzaParser.GetAttributeValue("name");
            friend.W = stanzaParser.GetAttributeValue("ask");
            friend.R = stanzaParser.GetAttributeValue("nickname");
            
            String subscription = stanzaParser.GetAttributeValue("subscription");

            // A subscription value not found in subscriptionTypes leaves the value the new Buddy
            // already holds.
            for (int i = 0; i < subscriptionTypes.Length; i++) {
                if (StringHelper.sj(subscription, subscriptionTypes[i])) {
                    friend.D = i;
                }
            }
            
            int groupCount = stanzaParser.GetChildNodes().Count;
            for (int i = 1; i <= groupCount; i++) {
                this.stanzaParser.ValidateXPath("[" + i + "]");
                if (!IsNamed("group")) {
                    string detailedError = "XML data is invalid: expected \"group\" tag but found \"" + this.stanzaParser.GetNodeName() + "\".";
                    throw new ArchiveException(603, detailedError);
                }
                // Groups are joined with commas in document order; for example the groups Friends
                // and Work give "Friends,Work".
                friend.X = friend.X + (i > 1 ? "," : "") + stanzaParser.GetNodeContent();
                this.stanzaParser.ValidateXPath("..");
            }
            this.stanzaParser.ValidateXPath("..");

            return friend;
        }

        /// <summary>
        /// Finds the entry equal to buddy, where GetBuddy fills empty slots on the way. Any state
        /// but "remove" (4) updates the match or appends a new entry, then raises the change event.
        /// "remove" of a known entry stores it, raises the event while it is still at that index,
        /// and then deletes it; an unknown one is ignored.
        /// </summary>
        private void UpdateBuddy(Buddy buddy) {
            int index;
            for (index = 0; index < this.GetBuddyCount() && !GetBuddy(index).Equals(buddy); index++) {
            }

            if (buddy.D != 4) {
                if (index == this.GetBuddyCount()) {
                    this.buddies.Add(new Buddy(this));
                }
                SetBuddy(index, buddy);
                NotifyBuddyChanged(index);
            }
            else if (index != buddies.Count) {
                SetBuddy(index, buddy);
                NotifyBuddyChanged(index);
                buddies.RemoveAt(index);
            }
        }

        /// <summary>
        /// Concatenates the current stream id with the password, takes the bytes through
        /// StringHelper.q(7, ...) and then StringHelper.q(8, ...), and renders them with
        /// StringHelper.rf. The result depends on streamId, so it must be computed on the stream
        /// the request is sent on.
        /// </summary>
        private string ComputeDigest() {
            byte[] data = StringHelper.rZ(streamId+password);
            data = StringHelper.q(7, data);
            data = StringHelper.q(8, data);
            string digest = StringHelper.rf(data);
            return digest;
        }

        /// <summary>
        /// Incoming bytes pass through the inflater when compression is active, are turned into
        /// text by J.B and are appended to inputStream. A parse error is handed to ct() instead of
        /// being thrown to the caller.
        /// </summary>
        public override void OnDataArrived(byte[] data, bool last) {
            try {
                if (this.inflater != null) {
                    data = this.inflater.r(data,0,data.Length);
                }
                inputStream.AppendText(this.J.B(data));
            }
            catch (ArchiveException error) {
                this.ct(error);
            }
        }

        /// <summary>
        /// Keeps the stream id used by ComputeDigest. A header without version 1.0 only offers both
        /// legacy auth modes and marks the features as received, so OpenXmlStream stops waiting
        /// without a features element.
        /// </summary>
        public void HandleStreamHeader(string xml) {
            this.OnStatus(1, xml);
            streamId = inputStream.GetAttributeValue("id");
            string version = inputStream.GetAttributeValue("version");

            if (version.Equals("1.0"))
                streamVersion = 1;
            else {
                serverAuthMethods.Add("AuthIQ/Plaintext");
                serverAuthMethods.Add("AuthIQ/Digest");
                featuresReceived = true;
            }

            streamHeaderReceived = true;
        }

        /// <summary>
        /// Answers the server's closing tag with this client's own, when the stream is still open.
        /// </summary>
        public void HandleStreamEnd(string xml) {
            this.OnStatus(1, xml);
            this.CloseXmlStream();
        }

        /// <summary>
        /// Central handler for every complete stanza. It keeps the raw text in base.N, loads the
        /// stanza into stanzaParser, decides whether it is the reply SendAndWait is waiting for,
        /// hands it to a handler, and then clears the expectation and wakes the threads waiting on
        /// P.
        /// </summary>
        public void HandleIncomingXml(string xml) {
            base.N = xml;
            this.OnStatus(1, xml);
            stanzaParser.WriteElementPath(xml, true);
            string name = this.stanzaParser.GetNodeName();
            // The local names are swapped: prefix holds the node namespace and ns holds
            // GetNodePrefix(), which is the value compared with the expected namespaces, as in
            // IsElement.
            string prefix = this.stanzaParser.GetNodeNamespace();
            string ns = this.stanzaParser.GetNodePrefix();
            bool isExpected = false;
            if (this.awaitingResponse) {
                if ((this.expectedNames != null && this.expectedNames.Length > 0) || (this.expectedNamespaces != null && this.expectedNamespaces.Length > 0)) {
                    // Expected names and namespaces are parallel, so only a name at the same index
                    // as its matching namespace counts.
                    for (int i = 0; i < this.expectedNamespaces.Length && !isExpected; i++) {
                        if (StringHelper.sj(ns, this.expectedNamespaces[i])) {
                            isExpected = StringHelper.sj(name, this.expectedNames[i]);
                        }
                    }
                }
                else {
                    // With empty arrays, only an IQ result whose id equals lastId counts, or any
                    // non-IQ element such as the compressed reply.
                    this.stanzaParser.ValidateXPath("/");
                    if (this.IsNamed("iq")) {
                        string responseId = this.stanzaParser.GetAttributeValue("id");
                        string responseType = this.stanzaParser.GetAttributeValue("type");
                        isExpected = StringHelper.sj(responseId, this.lastId) && StringHelper.sj(responseType, "result");
                    }
                    else {
                        isExpected = true;
                    }
                }
            }
            try {
                if (StringHelper.sj(name, "stream:features")) {
                    this.ParseStreamFeatures();
                }
                else if (StringHelper.sj(name, "presence")) {
                    this.HandlePresence();
                }
                else if (StringHelper.sj(name, "message")) {
                    this.HandleMessage();
                }
                else if (StringHelper.sj(name, "iq")) {
                    this.HandleIq();
                }
                else if (StringHelper.sj(name, "stream:error") && !isExpected) {
                    this.HandleStreamError(false);
                }
                else if (StringHelper.sj(prefix, "stream:stream")) {
                    string errorText = "XML data is invalid: encountered unknown root element tag \"" + this.stanzaParser.GetNodeName() + "\".";
                    this.ct(new ArchiveException(603, errorText));
                }
            }
            catch (ArchiveException error) {
                // A handler error on the awaited reply goes to ct(), and any other one to cM(); in
                // both cases the expectation is still cleared below.
                if (isExpected) {
                    this.ct(error);
                }
                else {
                    this.cM(error);
                }
            }
            if (this.awaitingResponse && isExpected) {
                this.expectedNames = null;
                this.expectedNamespaces = null;
                this.awaitingResponse = false;
            }
            SystemUtils.PulseAll(((ByteConstants)this).P);
        }

        /// <summary>
        /// Every Notify and On method below forwards only when a sink is set, and does nothing
        /// otherwise.
        /// </summary>
        public void NotifyBuddyChanged(int index) {
            if (this.events != null) {
                this.events.f(index);
            }
        }

        public override void OnFileProgress(string sid, int percent, string fileName, string unused) {
            if (this.events != null) {
                this.events.t(sid,percent,fileName);
            }
        }

        /// <summary>
        /// Filters code-0 reports by connectState. With TLS at connect time, the first report moves
        /// 1 to 2 and is swallowed, the second moves 2 to 3 and is passed on, and later ones are
        /// swallowed. On a plain connection the first moves 0 to 3 and is passed on. Other codes
        /// are always passed on.
        /// </summary>
        public override void OnConnectionState(int code, string description) {
            if ( code == 0) {
                switch (this.connectState) {
                    case 0:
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
            if ( this.events!=null ) {
                this.events.c(code,description);
            }
        }

        /// <summary>
        /// Releases the inflater so a later connection starts without compression.
        /// </summary>
        public override void OnFailure(int code, string description) {
            if (this.inflater != null) {
                this.inflater.d();
                this.inflater = null;
            }
            if ( this.events!=null ) {
                this.events.f(code,description);
            }
        }

        public override void OnLoginComplete() {
            if ( this.events!=null ) {
                this.events.L();
            }
        }

        public override void OnMessage(int code, string description) {
            if ( this.events!=null ) {
                this.events.S(code,description);
            }
        }

        /// <summary>
        /// Splits the sender into its l, f and t parts before raising the message event; the other
        /// event methods split their JIDs the same way.
        /// </summary>
        public void NotifyMessage(string id, string from, int messageType, string subject, string threadId, string body, string html, string other) {
            if (this.events != null) {
                Jid userId = new Jid(from);
                this.events.u(id, userId.l, userId.f, userId.t, messageType, subject, threadId, body, html, other);
            }
        }

        public override void OnStatus(int level, string text) {
            if ( this.events!=null ) {
                this.events.Z(level,text);
            }
        }

        public void NotifyFileOffer(string xml, string id, string from, string type, bool[] handled) {
            if ( this.events!=null ) {
                this.events.D(xml,id,from,type,handled);
            }
        }

        public void NotifyRosterEnd() {
            if ( this.events!=null ) {
                this.events.N();
            }
        }

        public void NotifyPresence(string from, int availability, string status) {
            if ( this.events!=null ) {
                Jid userId = new Jid(from);
                this.events.e(userId.l,userId.f,userId.t,availability,status);
            }
        }

        public void NotifySubscriptionRequest(string from, bool[] accept) {
            if ( this.events!=null ) {
                Jid userId = new Jid(from);
                this.events.J(userId.l,userId.f,accept);
            }
        }

        public void NotifyFileAccept(int direction, string sid, string user, string[] fileName, string date, long size, bool[] accept) {
            if ( this.events!=null ) {
                Jid userId = new Jid(user);
                this.events.u(direction,sid,userId.l,userId.f,userId.t,fileName,date,size,accept);
            }
        }

        public void NotifyFileBlock(int direction, string sid, string fileName, long transferred, int percent, byte[] data, bool[] cancel) {
            if ( this.events!=null ) {
                this.events.b(direction,sid,fileName,transferred,percent,data,cancel);
            }
        }

        public void NotifyFileClosed(int direction, string sid, string fileName, bool completed) {
            if ( this.events!=null ) {
                this.events.D(direction,sid,fileName,completed);
            }
        }

        // Special characters that XML does not see.
        private const char CHAR_LT = ('\u0001');
        /// <summary>
        /// ResolveHtmlEntity turns the five named entities into these placeholders. ParseHtmlText
        /// and OnHtmlStartTag turn them back into the real character in plain text and the entity
        /// in markup.
        /// </summary>
        private const char CHAR_GT = ('\u0002');
        private const char CHAR_AMP = ('\u0003');
        private const char CHAR_NBSP = ('\u0004');
        private const char CHAR_QUOT = ('\u0005');

        /// <summary>
        /// Replaces the five characters that are special in XML text and attributes; for example
        /// a&lt;b&amp;'c becomes a&amp;lt;b&amp;amp;&amp;apos;c.
        /// </summary>
        private String EscapeXml(String text) {
            int i;
            char x;
            TextBuilder2 sb = new TextBuilder2();
            for(i = 0; i < text.Length; i++) {
                x = text[i];
                switch(x) {
                    case '<': sb.byu("&lt;"); break;
                    case '>': sb.byu("&gt;"); break;
                    case '\'': sb.byu("&apos;"); break;
                    case '\"': sb.byu("&quot;"); break;
                    case '&': sb.byu("&amp;"); break;
                    default: sb.byu(x); break;
                }
            }
            String str = sb.d();
            return str;
        }
    
        /// <summary>
        /// A null target is skipped, which lets the HTML callbacks run when either output builder
        /// is absent.
        /// </summary>
        private static void Append(TextBuilder2 target, string text) {
            if (target != null) {
                target.byu(text);
            }
        }

        private static void Append(TextBuilder2 target, char value) {
            if (target != null) {
                target.byu(value);
            }
        }

        /// <summary>
        /// Markup keeps the text exactly, with placeholders turned back into entities. Plain text
        /// collapses each run of whitespace into one space, unless inside PRE, and starts collapsed
        /// when lastHtmlText ends in a space or newline. For example "a  \n b" outside PRE gives
        /// plain "a b". A non-breaking space gives a plain space and counts as whitespace.
        /// </summary>
        public void ParseHtmlText(string text) {
            bool afterSpace = false;
            if (this.lastHtmlText.Length > 0) {
                char x = (this.lastHtmlText[this.lastHtmlText.Length - 1]);
                if (x == ' ' || x == '\n')
                    afterSpace = true;
            }

            int i;
            char current;
            for(i = 0; i < text.Length; i++) {
                current = text[i];
                switch(current) {
                case '\u0009': // horizontal tabulation
                case '\u000A': // line feed
                case '\u000D': // carriage return
                case '\u0020': // space
                    XmppClient.Append(this.htmlMarkup,current);
                    if ( this.inPreformatted) {
                        XmppClient.Append(this.htmlPlainText,current);
                    }
                    else if (!afterSpace) {
                        XmppClient.Append(this.htmlPlainText,'\u0020');
                    }
                    
                    afterSpace = true;
                    break;
                case '\u0001': // escaped '<'
                    XmppClient.Append(this.htmlPlainText,'\u003c');
                    afterSpace = false;
                    XmppClient.Append(this.htmlMarkup,"&lt;"); 
                    break;
                case '\u0002': // escaped '>'
                    XmppClient.Append(this.htmlPlainText,'\u003e');
                    afterSpace = false;
                    XmppClient.Append(this.htmlMarkup,"&gt;");
                    break;
                case '\u0003': // escaped '&' which isn't part of an entity
                    XmppClient.Append(this.htmlPlainText,'\u0026');
                    afterSpace = false;
                    XmppClient.Append(this.htmlMarkup,"&amp;"); 
                    break;
                case '\u0004': // escaped '\u00A0'
                    XmppClient.Append(this.htmlPlainText,'\u0020');
                    afterSpace = true;
                    XmppClient.Append(this.htmlMarkup,"&nbsp;");
                    break;
                case '\u0005': // escaped '\"' (because within an XML attribute)
                    XmppClient.Append(this.htmlPlainText,'\u0022');
                    afterSpace = false;
                    XmppClient.Append(this.htmlMarkup,"&quot;");
                    break;
                default:
                    XmppClient.Append(this.htmlPlainText,current);
                    afterSpace = false;
                    XmppClient.Append(this.htmlMarkup,current);
                    break;
                }
            }
        }

        public void OnHtmlDeclarationIgnored(String tag, String value) {
        }
        
        public void OnHtmlEvdeFenIgnored(String tag) {
        }

        /// <summary>
        /// Adds a separating space to the plain text when lastHtmlText does not end in one; the
        /// text itself goes only into the markup.
        /// </summary>
        public void OnHtmlText(string text) {
            if (this.lastHtmlText.Length > 0) {
                char x = (this.lastHtmlText[this.lastHtmlText.Length - 1]);
                if (!(x == ' ' || x == '\n')) {
                    XmppClient.Append(this.htmlPlainText,'\u0020');
                }
            }

            XmppClient.Append(this.htmlMarkup,text);
        }

        /// <summary>
        /// Only these five entities get placeholders; for any other entity result[0] is left as the
        /// caller set it.
        /// </summary>
        public void ResolveHtmlEntity(String tag, String[] result) {
            if (StringHelper.sj(tag,"lt")) result[0] = ""+CHAR_LT;
            else if (StringHelper.sj(tag,"gt")) result[0] = ""+CHAR_GT;
            else if (StringHelper.sj(tag,"amp")) result[0] = ""+CHAR_AMP;
            else if (StringHelper.sj(tag,"nbsp")) result[0] = ""+CHAR_NBSP;
            else if (StringHelper.sj(tag,"quot")) result[0] = ""+CHAR_QUOT;
        }

        /// <summary>
        /// Rebuilds the start tag in the markup. An attribute value is wrapped in single quotes
        /// when it contains a double quote after its first character, and in double quotes
        /// otherwise; placeholders in the value become entities again. For example title = say "hi"
        /// gives title='say "hi"'. A value that is empty yields the bare attribute name.
        /// </summary>
        public void OnHtmlStartTag(String tag, String ns, String tagName, bool empty) {
            XmppClient.Append(this.htmlMarkup,"\u003c"+tagName);

            if (StringHelper.sj(tagName, "PRE")) {
                this.inPreformatted = true;
            }
            
            int i;
            for (i = 0; i < htmlParser.attributes.Count; i++) {
                XmlAttribute attribute = (XmlAttribute)this.htmlParser.attributes[i];
                String key = attribute.GetLocalName();
                String value = attribute.GetValue();
                XmppClient.Append(this.htmlMarkup," "+key);
                if ( value.Length > 0 ) {
                    char delim = value.IndexOf("\"", StringComparison.Ordinal)>0 ? '\'' : '"';
                    XmppClient.Append(this.htmlMarkup,"="+delim);
                    char[] chars = value.ToCharArray();
                    int y;
                    for (y = 0; y < chars.Length; y++) {
                        switch (chars[y]) {
                        case CHAR_LT: XmppClient.Append(this.htmlMarkup,"&lt;"); break;
                        case CHAR_GT: XmppClient.Append(this.htmlMarkup,"&gt;"); break;
                        case CHAR_AMP: XmppClient.Append(this.htmlMarkup,"&amp;"); break;
                        case CHAR_NBSP: XmppClient.Append(this.htmlMarkup,"&nbsp;"); break;
                        case CHAR_QUOT: XmppClient.Append(this.htmlMarkup,"&quot;"); break;
                        default:
                            XmppClient.Append(this.htmlMarkup,chars[y]);
                            break;
                        }
                    }
                    
                    XmppClient.Append(this.htmlMarkup,delim);
                }
            }
            
            XmppClient.Append(this.htmlMarkup,"\u003e");
            
            // Insert newlines for some tags
            if ( StringHelper.sj(tagName,"P") ) {
                XmppClient.Append(this.htmlPlainText,"\r\n\r\n");
            }
            else if (StringHelper.sj(tagName,"BR") || StringHelper.sj(tagName,"LI") || 
                    StringHelper.sj(tagName,"DT") || StringHelper.sj(tagName,"DD") ||
                    StringHelper.sj(tagName,"UL") || StringHelper.sj(tagName,"H1") ||
                    StringHelper.sj(tagName,"H2") || StringHelper.sj(tagName,"H3") ||
                    StringHelper.sj(tagName,"H4") || StringHelper.sj(tagName,"H5") ||
                    StringHelper.sj(tagName,"H6") || StringHelper.sj(tagName,"H7") ||
                    StringHelper.sj(tagName,"H8") || StringHelper.sj(tagName,"H9") ||
                    StringHelper.sj(tagName,"DIV") || StringHelper.sj(tagName,"OL") || 
                    StringHelper.sj(tagName,"TR")) {
                XmppClient.Append(this.htmlPlainText,"\r\n");
            }
            
            if ( StringHelper.sj(tagName,"TD") || StringHelper.sj(tagName,"TH") || 
                    StringHelper.sj(tagName,"LI") || StringHelper.sj(tagName,"DT") ||
                    StringHelper.sj(tagName,"DD")) {
                XmppClient.Append(this.htmlPlainText,"  ");
            }
            
        }

        /// <summary>
        /// Closing PRE ends preformatted mode; the end tag is written to the markup only.
        /// </summary>
        public void OnHtmlEndTag(String tag, String ns, String tagName, bool empty) {
            if (StringHelper.sj(tagName, "PRE")) {
                this.inPreformatted = false;
            }
            XmppClient.Append(this.htmlMarkup,"\u003c/"+tagName+"\u003e");
        }

        /// <summary>
        /// The remaining callbacks put processing instructions, comments, bracketed sections and
        /// declarations back into the markup only, never into the plain text.
        /// </summary>
        public void OnHtmlProcessingInstruction(string text) {
            XmppClient.Append(this.htmlMarkup,"\u003c?"+text+"\u003e");
        }

        public void OnHtmlComment(string text) {
            XmppClient.Append(this.htmlMarkup,"\u003c!--"+text+"--\u003e");
        }

        public void OnHtmlEvdeFen(string name, string text) {
            XmppClient.Append(this.htmlMarkup,"\u003c![ "+name+" ["+text+"]]\u003e");
        }

        public void OnHtmlDeclaration(string text) {
            XmppClient.Append(this.htmlMarkup,"\u003c!"+text+"\u003e");
        }

    }
}
