/*
 * Implements an LDAP client on top of the connection base. It BER-encodes requests (bind, unbind,
 * search, modify, modify DN, add, delete, compare, abandon, extended) from its fields, sends them,
 * and decodes replies as they arrive. Callers set fields such as base DN, filter, attributes and
 * controls, then SendRequest builds and sends the message through WriteRequest. When a blocking
 * timeout is set, WriteRequest pumps WaitForData and DispatchEvents until the reply marks the
 * request tracker complete. ProcessIncoming is the single receive path: it splits buffered bytes
 * into whole messages, updates the result fields, parses entries into the shared attribute list
 * and fetches further search pages with the returned cookie. All results go to the owner that
 * implements ILdapHandler. StartTLS is started in NegotiateTls and finished in ProcessIncoming
 * through operationState.
 */
using System;

namespace ConnectionProperties {
 /// <summary>
 /// Holds the per-connection LDAP state. Initialize restores nearly every field below to its
 /// default; the filters, the two DNs, suppressEntryErrors and the handler are left as they are.
 /// </summary>
 internal sealed class LdapConnection : HttpClientBase {
  private int operationState = 0; // 0 idle, 1 StartTLS requested, 2 StartTLS established

  // bind related
  private byte[] saslCredentials = null;
  private DigestAuthenticator2 digestAuth = null;

  // search related
  private int protocolVersion = 3; // all servers support v3, so v3 is used for all operations
  /// <summary>
  /// Chooses how received entries are reported. 11, 12 and 13 raise user, group or user-detail
  /// events; other values raise an error code per entry unless suppressed. Mode 4 also changes how
  /// empty values are encoded in BuildAttributeList.
  /// </summary>
  private int searchMode = 0;
  private int abandonMessageId = 0;
  /// <summary>
  /// Next message id. WriteRequest takes it and then increments it, so ids start at 1 and grow by
  /// one per request, including each automatic next-page search.
  /// </summary>
  private int messageId = 1;
  /// <summary>
  /// Cap on how many entries ParseAttributes keeps per received search entry; -1 means no cap.
  /// </summary>
  private int maxAttributes = -1;
  /// <summary>
  /// Shared list. It is the input for add, modify, compare and the search attribute names, and also
  /// the output of ParseAttributes, which replaces it for each received entry. An entry with an
  /// empty name holds another value of the named entry before it.
  /// </summary>
  private ObjectList attributes = new ObjectList();
  /// <summary>
  /// Copy of the requested attribute names, taken when a paged search starts, because received
  /// entries overwrite attributes before the next page is requested.
  /// </summary>
  private ObjectList pagedAttributeNames = new ObjectList();

  private ObjectList referrals = new ObjectList(); // parsed referral URLs

  /// <summary>
  /// When true, each searchResRef URL is also raised as an error code.
  /// </summary>
  private bool raiseReferralErrors = false;
  /// <summary>
  /// True only while ProcessIncoming sends a follow-up page; it tells WriteRequest to use
  /// pagedAttributeNames.
  /// </summary>
  private bool continuingPagedSearch = false;

  private string baseDn = "";
  private string newRdn = "";
  private bool deleteOldRdn = true;
  private string newSuperior = "";
  private string password = "";
  private int resultCode = 0;
  private string resultMessage = "";
  private string matchedDn = "";
  private int derefAliases = 0;
  private string filter = "";
  private bool typesOnly = true;
  private int scope = 2;
  private int sizeLimit = 0;
  private int timeLimit = 0;
  private Asn1Stream incomingBuffer = new Asn1Stream(ConfigurableBase.EmptyBytes); // incoming tcp buffer
  private string sortSpec = "";
  /// <summary>
  /// Encoded sort control. A tag of 0 means none has been built, and WriteRequest then leaves
  /// controls out of the search unless paging is set.
  /// </summary>
  private Asn1Stream sortControl = new Asn1Stream();
  private int pageSize = 0;
  /// <summary>
  /// Cookie returned by the server for the next page; an empty cookie starts a paged search from
  /// the first page.
  /// </summary>
  private byte[] pageCookie = ConfigurableBase.EmptyBytes;

  /// <summary>
  /// Encoded paging control; a tag of 0 means paging is off.
  /// </summary>
  private Asn1Stream pagingControl = new Asn1Stream();

  // extendedReq/startTLS
  private byte[] extendedName = ConfigurableBase.EmptyBytes;
  private byte[] extendedValue = ConfigurableBase.EmptyBytes;
  private bool ignoreUnidentifiedPackets = false; // discard packets with an unexpected message id

  /// <summary>
  /// Parallel lists: item i of an OID list pairs with item i of its value list. The response lists
  /// are cleared at each request and filled by ParsePagingCookie.
  /// </summary>
  private ObjectList responseControlOids = new ObjectList();
  private ObjectList responseControlValues = new ObjectList();
  private ObjectList requestControlOids = new ObjectList();
  private ObjectList requestControlValues = new ObjectList();
  private bool friendlyGuid = false;
  private bool friendlySid = false;
  private bool suppressEntryErrors = false;

  private string groupsFilter = "objectclass=group";
  private string groupMembersFilter = "objectclass=user";
  private string computersFilter = "objectclass=computer";
  private string usersDn = "";
  private string computersDn = "";
  /// <summary>
  /// Receiver of all events; when it is null, every Raise method drops its event.
  /// </summary>
  private ILdapHandler handler = null;
  private bool useDefaultDc = false; // use the default domain controller or not

  /// <summary>
  /// The handler is taken only if the owner implements ILdapHandler; Initialize then sets the
  /// defaults.
  /// </summary>
  public LdapConnection(object owner, object context)
   : base(owner, context) {
   if (owner is ILdapHandler) {
    this.handler = (ILdapHandler) owner;
   }

   this.Initialize();
  }

  public override void Reset() {
   this.Initialize();
  }

  /// <summary>
  /// Puts the protocol state back to its defaults so the object can be reused after Reset.
  /// </summary>
  private void Initialize() {
   this.operationState = 0;
   this.saslCredentials = null;
   this.digestAuth = null;
   this.protocolVersion = 3;
   this.searchMode = 0;
   this.abandonMessageId = 0;
   this.messageId = 1;
   this.maxAttributes = -1;
   this.attributes = new ObjectList();
   this.pagedAttributeNames = new ObjectList();
   this.referrals = new ObjectList();
   this.raiseReferralErrors = false;
   this.continuingPagedSearch = false;
   this.baseDn = "";
   this.newRdn = "";
   this.deleteOldRdn = true;
   this.newSuperior = "";
   this.password = "";
   this.resultCode = 0;
   this.resultMessage = "";
   this.matchedDn = "";
   this.derefAliases = 0;
   this.filter = "";
   this.typesOnly = true;
   this.scope = 2;
   this.sizeLimit = 0;
   this.timeLimit = 0;
   this.incomingBuffer = new Asn1Stream(ConfigurableBase.EmptyBytes);
   this.sortSpec = "";
   this.sortControl = new Asn1Stream();
   this.pageSize = 0;
   this.pageCookie = ConfigurableBase.EmptyBytes;
   this.pagingControl = new Asn1Stream();
   this.extendedName = ConfigurableBase.EmptyBytes;
   this.extendedValue = ConfigurableBase.EmptyBytes;
   this.ignoreUnidentifiedPackets = false;
   this.responseControlOids = new ObjectList();
   this.responseControlValues = new ObjectList();
   this.requestControlOids = new ObjectList();
   this.requestControlValues = new ObjectList();
   this.friendlyGuid = false;
   this.friendlySid = false;
   this.useDefaultDc = false;

   // A failure to set the remote port is ignored so that construction and Reset still finish;
   // DefaultPort is set to 389 either way.
   try {
    this.SetRemotePort(389);
   }
   catch (PgpException) {
   }

   this.SetTimeout(60);
   this.DefaultPort = 389;
  }

  /// <summary>
  /// A new owner that is not an ILdapHandler leaves the previous handler in place.
  /// </summary>
  public override void SetOwner(object owner) {
   if (owner is ILdapHandler) {
    this.handler = (ILdapHandler) owner;
   }

   base.SetOwner(owner);
  }

  /*
   * Goes through the current results to find the entry whose attribute name
   * matches the given name exactly, and returns its value.
   */

  public string FindAttributeValue(string name) {
   // Matching is exact and case-sensitive. Only the first value of a multi-valued attribute can be
   // found, because further values are stored under empty names. Returns an empty string when
   // nothing matches.
   for (int index = 0; index < this.attributes.Count; index++) {
    AttributeValue attribute = (AttributeValue) this.attributes[index];
    if (attribute.GetAttributeName().Equals(name)) {
     return this.DecodeUtf(this.GetAttributeBytes(attribute, false));
    }
   }

   return "";
  }

  /**
   * Returns the LDAP protocol version of the current connection.
   * @return LDAP protocol version of the current connection.
   */

  public int GetProtocolVersion() {
   return this.protocolVersion;
  }

  /*
   * Handles configuration settings set/get
   */

  protected internal override string GetOptionValue(SettingEntry entry) {
   // Each known key works in both directions. An entry with only a name returns the current value;
   // an entry with a value stores it, and the method then returns an empty string. Unknown keys
   // fall through to the base class.
   if (entry.MatchesKey("IgnoreUnidentifiedPackets")) {
    if (entry.IsNameOnly()) {
     return string.Concat(this.ignoreUnidentifiedPackets);
    }

    this.ignoreUnidentifiedPackets = entry.GetBool();
   }
   else if (entry.MatchesKey("RequestControls")) {
    if (entry.IsNameOnly()) {
     return this.FormatControls(this.requestControlOids, this.requestControlValues);
    }

    // The text replaces all request controls; see ParseRequestControls for the token layout.
    this.ParseRequestControls(entry.GetValueAsString(), this.requestControlOids, this.requestControlValues);
   }
   else if (entry.MatchesKey("ResponseControls")) {
    if (entry.IsNameOnly()) {
     return this.FormatControls(this.responseControlOids, this.responseControlValues);
    }

    this.ParseRequestControls(entry.GetValueAsString(), this.responseControlOids, this.responseControlValues);
   }
   else if (entry.MatchesKey("MaxAttributes")) {
    if (entry.IsNameOnly()) {
     return string.Concat(this.maxAttributes);
    }

    this.maxAttributes = entry.GetInteger();
   }
   else if (entry.MatchesKey("AuthMechanism") || entry.MatchesKey("AuthScheme")) {
    if (entry.IsNameOnly()) {
     return string.Concat(this.GetAuthMechanism());
    }

    // The mechanism number is stored through SetVersion, which replaces unsupported numbers with
    // 0.
    this.SetVersion(entry.GetInteger());
   }
   else if (entry.MatchesKey("FriendlyGUID")) {
    if (entry.IsNameOnly()) {
     return string.Concat(this.GetFriendlyGuid());
    }

    this.SetFriendlyGuid(entry.GetBool());
   }
   else if (entry.MatchesKey("FriendlySID")) {
    if (entry.IsNameOnly()) {
     return string.Concat(this.GetFriendlySid());
    }

    this.SetFriendlySid(entry.GetBool());
   }
   else if (entry.MatchesKey("ListGroupsFilter")) {
    if (entry.IsNameOnly()) {
     return this.groupsFilter;
    }

    this.groupsFilter = entry.GetValue();
   }
   else if (entry.MatchesKey("ListGroupMembersFilter")) {
    if (entry.IsNameOnly()) {
     return this.groupMembersFilter;
    }

    this.groupMembersFilter = entry.GetValue();
   }
   else if (entry.MatchesKey("ListComputersFilter")) {
    if (entry.IsNameOnly()) {
     return this.computersFilter;
    }

    this.computersFilter = entry.GetValue();
   }
   else if (entry.MatchesKey("UsersDN")) {
    if (entry.IsNameOnly()) {
     return this.usersDn;
    }

    this.usersDn = entry.GetValueAsString();
   }
   else if (entry.MatchesKey("ComputersDN")) {
    if (entry.IsNameOnly()) {
     return this.computersDn;
    }

    this.computersDn = entry.GetValueAsString();
   }
   else if (ConfigurableBase.IsWindowsPlatform() && entry.MatchesKey("DomainController") && entry.IsNameOnly()) {
    return LdapDefaults.GetDomainController(null);
   }
   else if (ConfigurableBase.IsWindowsPlatform() && entry.MatchesKey("UseDefaultDC")) {
    if (entry.IsNameOnly()) {
     return string.Concat(this.useDefaultDc);
    }

    this.useDefaultDc = entry.GetBool();
   }
   else {
    return base.GetOptionValue(entry);
   }

   return "";
  }

  /// <summary>
  /// Feeding an empty chunk makes ProcessIncoming handle any complete messages already waiting in
  /// incomingBuffer once the connection is up.
  /// </summary>
  public override void OnStateChanged(bool state) {
   base.OnStateChanged(state);
   if (this.IsConnected()) {
    this.ProcessIncoming(ConfigurableBase.EmptyBytes, false);
   }
  }

  internal override void NegotiateTls() {
   // When useDefaultDc is on and GetResultMessage is empty, the default domain controller name is
   // passed to SetCredential before the base negotiation.
   if (this.useDefaultDc && string.IsNullOrEmpty(this.GetResultMessage())) {
    this.SetCredential(LdapDefaults.GetDomainController(null));
   }

   base.NegotiateTls();

   // Mode 2 runs StartTLS. An extended request with the StartTLS OID is sent, operationState
   // becomes 1, and events are pumped until ProcessIncoming moves the state to 2 after a
   // successful reply.
   if (this.SslStartMode == 2) {
    this.extendedName = StartTlsOid;
    this.extendedValue = ConfigurableBase.EmptyBytes;
    this.operationState = 1;
    // Handles any data buffered before the StartTLS request goes out.
    this.OnStateChanged(true);

    try {
     // Request type 10 is the extended request built from extendedName and extendedValue.
     this.SendRequest(10);
    }
    catch (PgpException error) {
     // Error 336 raised while sending is reworded as an explicit SSL failure; other errors
     // propagate unchanged.
     if (error.GetCode() == 336) {
      throw new PgpException(336, "Explicit SSL Failed. Protocol Error.");
     }

     throw error;
    }

    while (this.operationState == 1) {
     // If WaitForData returns false, the wait ends with error 336.
     if (!this.WaitForData()) {
      throw new PgpException(336, "Explicit SSL Failed. Protocol Error.");
     }

     this.DispatchEvents();
    }
   }
  }

  internal override void ResetCounter() {
   // Zeroes ReceiveCounter in addition to the base counters.
   base.ResetCounter();
   this.ReceiveCounter = 0;
  }

  private void SendRequest(int requestType) {
   // A tracker for the current message id is made only when BlockingTimeout is non-zero. Without a
   // tracker, WriteRequest returns right after sending and results arrive only as events.
   this.CurrentRequest = this.BlockingTimeout != 0L ? new LdapRequestTracker(this.messageId) : null;
   this.WriteRequest(requestType, this.CurrentRequest);
  }

  private void WriteRequest(int requestType, LdapRequestTracker tracker) {
   ByteBuffer2 log = new ByteBuffer2();

   // Response controls from the previous operation are cleared, so they reflect only this
   // request's reply.
   this.responseControlOids.SetCount(0);
   this.responseControlValues.SetCount(0);

   Asn1Stream message = new Asn1Stream();
   Asn1Stream operation = new Asn1Stream();
   Asn1Stream list = new Asn1Stream();
   // Post-increment: the id used here is messageId - 1, which is why every log call below passes
   // that expression.
   message.WriteInteger(this.messageId++);
   switch (requestType) {
   // Bind: version and DN, then either simple credentials under context tag 128 or a SASL sequence
   // under tag 163.
   case 1:
    this.LogOperation("bindRequest", this.messageId - 1, log);
    this.LogField(null, this.baseDn, log);
    operation.WriteInteger(this.protocolVersion);
    operation.WriteOctetString(this.EncodeString(this.baseDn));
    // Mechanism 0 is a simple bind that sends the password as plain octets.
    if (this.GetAuthMechanism() == 0) {
     this.LogField("simple", null, log);
     operation.WriteTaggedOctets(this.EncodeString(this.password), 128);
    }
    else {
     Asn1Stream sasl = new Asn1Stream();
     string mechanism = null;
     // Mechanism numbers map to SASL names: 1 is DIGEST-MD5; 2, 3 and 6 are GSS-SPNEGO; 7 is
     // EXTERNAL with empty credentials. Any other number leaves mechanism null.
     switch (this.GetAuthMechanism()) {
     case 1:
      mechanism = "DIGEST-MD5";
      this.LogField("sasl DIGEST-MD5", null, log);
      break;
     case 2:
     case 3:
     case 6:
      mechanism = "GSS-SPNEGO";
      this.LogField("sasl GSS-SPNEGO", null, log);
      break;
     case 7:
      mechanism = "EXTERNAL";
      this.saslCredentials = ConfigurableBase.EmptyBytes;
      this.LogField("sasl EXTERNAL", null, log);
      break;
     }

     sasl.WriteOctetString(this.EncodeString(mechanism));
     // saslCredentials is non-null after a saslBindInProgress reply or for EXTERNAL; otherwise the
     // SASL bind carries only the mechanism name.
     if (this.saslCredentials != null) {
      sasl.WriteOctetString(this.saslCredentials);
      this.LogField("saslToken", this.EncodeForLog(this.saslCredentials), log);
     }

     operation.WriteTaggedConstructed(sasl.ToArray(), 163);
    }

    // These tags are the LDAP BER application tags: 96 for bind, and in the other cases 99 search,
    // 102 modify, 108 modify DN, 104 add, 110 compare and 119 extended.
    operation.SetTag(96);
    break;
   case 2:
    this.LogOperation("unbindRequest", this.messageId - 1, log);
    // Unbind carries no content, so a single empty element tagged 66 is written.
    operation.WriteNullTag(66);
    break;
   case 3:
    this.LogOperation("searchRequest", this.messageId - 1, log);
    this.LogField(null, this.baseDn, log);
    operation.WriteOctetString(this.EncodeString(this.baseDn));
    operation.WriteEnumerated(this.scope);
    operation.WriteEnumerated(this.derefAliases);
    operation.WriteInteger(this.sizeLimit);
    operation.WriteInteger(this.timeLimit);
    operation.WriteBoolean(!this.typesOnly);
    // The filter text is encoded with EncodeString and turned into its BER form by FilterParser.
    FilterParser filterParser = new FilterParser(this.EncodeString(this.filter), 0);
    operation.AppendElement(filterParser.GetFilter());
    this.LogField("filter", this.filter, log);
    // A follow-up page requests the names saved when the search started, because attributes now
    // holds received entries.
    if (this.continuingPagedSearch) {
     this.LogField("size", string.Concat(this.pageSize), log);
     this.LogField("pageCookie", this.EncodeForLog(this.pageCookie), log);
     for (int index = 0; index < this.pagedAttributeNames.Count; index++) {
      list.WriteOctetString(this.EncodeString((string) this.pagedAttributeNames[index]));
     }
    }
    else {
     for (int index = 0; index < this.GetAttributeCount(); index++) {
      list.WriteOctetString(this.EncodeString(this.GetAttribute(index).GetAttributeName()));
     }

     // Starting a paged search saves the requested names for the later pages.
     if (this.pageSize > 0) {
      this.LogField("size", string.Concat(this.pageSize), log);
      this.pagedAttributeNames.Clear();
      for (int index = 0; index < this.GetAttributeCount(); index++) {
       this.pagedAttributeNames.Add(this.GetAttribute(index).GetAttributeName());
      }
     }
    }

    list.CloseSequence();
    operation.AppendElement(list);
    operation.SetTag(99);
    break;
   case 4:
    this.LogOperation("modifyRequest", this.messageId - 1, log);
    this.LogField(null, this.baseDn, log);
    operation.WriteOctetString(this.EncodeString(this.baseDn));
    // Passing true wraps each attribute in a change that carries its operation kind.
    operation.AppendElement(this.BuildAttributeList(true));
    operation.SetTag(102);
    break;
   case 5:
    this.LogOperation("modifyRDNRequest", this.messageId - 1, log);
    this.LogField(null, this.baseDn, log);
    this.LogField("newRDN", this.newRdn, log);
    operation.WriteOctetString(this.EncodeString(this.baseDn));
    operation.WriteOctetString(this.EncodeString(this.newRdn));
    operation.WriteBoolean(this.deleteOldRdn);
    // newSuperior is optional and is sent under context tag 128 only when it is set.
    if (this.newSuperior.Length != 0) {
     operation.WriteTaggedOctets(this.EncodeString(this.newSuperior), 128);
    }

    operation.SetTag(108);
    break;
   case 6:
    this.LogOperation("addRequest", this.messageId - 1, log);
    this.LogField(null, this.baseDn, log);
    operation.WriteOctetString(this.EncodeString(this.baseDn));
    operation.AppendElement(this.BuildAttributeList(false));
    operation.SetTag(104);
    break;
   case 7:
    this.LogOperation("delRequest", this.messageId - 1, log);
    this.LogField(null, this.baseDn, log);
    // Delete sends the DN itself as the body under tag 74, with no wrapping sequence.
    operation.WriteTaggedOctets(this.EncodeString(this.baseDn), 74);
    break;
   case 8:
    this.LogOperation("compareDNRequest", this.messageId - 1, log);
    this.LogField(null, this.baseDn, log);
    // Compare uses the first attribute entry as the assertion: its name and its raw bytes.
    // GetAttribute throws error 202 when the list is empty.
    list.WriteOctetString(this.EncodeString(this.GetAttribute(0).GetAttributeName()));
    list.WriteOctetString(this.GetAttributeBytes(this.GetAttribute(0), true));
    list.CloseSequence();
    operation.WriteOctetString(this.EncodeString(this.baseDn));
    operation.AppendElement(list);
    operation.SetTag(110);
    break;
   case 9:
    this.LogOperation("abandonRequest", this.messageId - 1, log);
    this.LogField("abandonMessageId", string.Concat(this.abandonMessageId), log);
    // Abandon carries only the target message id under tag 80.
    operation.WriteTaggedInteger(this.abandonMessageId, 80);
    break;
   case 10:
    this.LogOperation("extendedReq", this.messageId - 1, log);
    operation.SetTag(119);
    operation.WriteTaggedOctets(this.extendedName, 128);
    // The request value under tag 129 is optional and is left out when it is empty.
    if (this.extendedValue != null && this.extendedValue.Length > 0) {
     operation.WriteTaggedOctets(this.extendedValue, 129);
    }

    break;
   }

   message.AppendElement(operation);
   Asn1Stream controls = null;
   // Paging and sort controls are attached only to searches, and only when at least one of them
   // has been built.
   if (requestType == 3 && (this.pagingControl.GetTag() != 0 || this.sortControl.GetTag() != 0)) {
    controls = new Asn1Stream();
    controls.AppendElement(this.pagingControl);
    controls.AppendElement(this.sortControl);
   }

   // Custom request controls are attached to every request type. Each is written as its OID,
   // criticality false, and its value only when non-empty.
   if (this.requestControlOids.Count > 0) {
    if (controls == null) {
     controls = new Asn1Stream();
    }

    for (int index = 0; index < this.requestControlOids.Count; index++) {
     Asn1Stream control = new Asn1Stream();
     control.WriteOctetString((byte[]) this.requestControlOids[index]);
     control.WriteBoolean(false);
     byte[] value = (byte[]) this.requestControlValues[index];
     if (value.Length > 0) {
      control.WriteOctetString(value);
     }

     control.CloseSequence();
     controls.AppendElement(control);
    }
   }

   if (controls != null) {
    // 160 is the context tag for the message's controls field.
    controls.SetTag(160);
    message.AppendElement(controls);
   }

   message.CloseSequence();
   byte[] packet = message.ToArray();
   this.SendData(packet);
   // Direction 0 passes the sent request's text summary and hex dump to the handler.
   this.RaiseReferral(0, log.ToText(), this.HexDump(packet));

   // Unbind gets no reply, so it never waits. Other tracked requests block here, dispatching
   // events until ProcessIncoming marks the tracker complete.
   if (requestType != 2 && tracker != null) {
    while (!tracker.IsComplete()) {
     if (!this.WaitForData()) {
      throw new PgpException(336, "Protocol error.");
     }

     this.DispatchEvents();
    }
   }
  }

  private string HexDump(byte[] data) {
   // Builds rows of 16 bytes: an offset, each byte in hex, then the bytes as characters, where 32
   // to 126 are shown as is and all others as dots. The length is rounded up to a multiple of 16
   // so the last row is padded with blanks. For 20 bytes, paddedLength is 32, giving two rows with
   // 12 empty columns in the second.
   TextBuilder dump = new TextBuilder();
   TextBuilder printable = new TextBuilder();
   int length = data.Length;
   int paddedLength = length % 16 == 0 ? length : length + (16 - length % 16);
   int position = 0;
   while (position < paddedLength) {
    if (position > 0) {
     dump.Append("\r\n");
    }

    dump.Append(StringUtil.ToHex((long) position, 4, true));
    dump.Append("  ");
    printable.SetLength(0);
    for (int column = 0; column < 16; column++, position++) {
     char shown;
     if (position < length) {
      dump.Append(StringUtil.ToHex((long) data[position], 1, true));
      if (data[position] >= 32 && data[position] <= 126) {
       shown = (char) data[position];
      }
      else {
       shown = '.';
      }
     }
     else {
      dump.Append("  ");
      shown = ' ';
     }

     dump.Append(' ');
     printable.Append(shown);
    }

    dump.Append("  ").Append(printable.ToText());
   }

   return dump.ToText();
  }

  private string DescribeResultCode(int code) {
   // Returns the result name with its number for log lines. For example, 49 gives
   // invalidCredentials(49), and an unlisted code such as 9 gives unknown(9).
   string name;
   switch (code) {
   case 0:
    name = "success";
    break;
   case 1:
    name = "operationsError";
    break;
   case 2:
    name = "protocolError";
    break;
   case 3:
    name = "timeLimitExceeded";
    break;
   case 4:
    name = "sizeLimitExceeded";
    break;
   case 5:
    name = "compareFalse";
    break;
   case 6:
    name = "compareTrue";
    break;
   case 7:
    name = "authMethodNotSupported";
    break;
   case 8:
    name = "strongerAuthRequired";
    break;
   case 10:
    name = "referral";
    break;
   case 11:
    name = "adminLimitExceeded";
    break;
   case 12:
    name = "unavailableCriticalExtension";
    break;
   case 13:
    name = "confidentialityRequired";
    break;
   case 14:
    name = "saslBindInProgress";
    break;
   case 16:
    name = "noSuchAttribute";
    break;
   case 17:
    name = "undefinedAttributeType";
    break;
   case 18:
    name = "inappropriateMatching";
    break;
   case 19:
    name = "constraintViolation";
    break;
   case 20:
    name = "attributeOrValueExists";
    break;
   case 21:
    name = "invalidAttributeSyntax";
    break;
   case 32:
    name = "noSuchObject";
    break;
   case 33:
    name = "aliasProblem";
    break;
   case 34:
    name = "invalidDNSyntax";
    break;
   case 36:
    name = "aliasDereferencingProblem";
    break;
   case 48:
    name = "inappropriateAuthentication";
    break;
   case 49:
    name = "invalidCredentials";
    break;
   case 50:
    name = "insufficientAccessRights";
    break;
   case 51:
    name = "busy";
    break;
   case 52:
    name = "unavailable";
    break;
   case 53:
    name = "unwillingToPerform";
    break;
   case 54:
    name = "loopDetect";
    break;
   case 64:
    name = "namingViolation";
    break;
   case 65:
    name = "objectClassViolation";
    break;
   case 66:
    name = "notAllowedOnNonLeaf";
    break;
   case 67:
    name = "notAllowedOnRDN";
    break;
   case 68:
    name = "entryAlreadyExists";
    break;
   case 69:
    name = "objectClassModsProhibited";
    break;
   case 71:
    name = "affectsMultipleDSAs";
    break;
   case 80:
    name = "other";
    break;
   default:
    name = "unknown";
    break;
   }

   return string.Concat(name, "(", code, ")");
  }

  private string EncodeForLog(byte[] data) {
   // Converts binary values such as SASL tokens and page cookies to text through AsnReader so they
   // can appear in the log line.
   AsnReader reader = new AsnReader(null, new object());
   reader.SetDecoded(data);
   reader.SetFormat(8);
   reader.Convert(2);
   return StringUtil.BytesToString(reader.GetEncoded());
  }

  private void LogOperation(string operation, int id, ByteBuffer2 log) {
   log.Append(operation + "(" + id + ")");
  }

  private void LogField(string name, string value, ByteBuffer2 log) {
   // Appends name="value", the bare name, or "value" depending on which parts are non-empty, and
   // nothing when both are empty. For example, name size and value 100 append size="100".
   if (StringUtil.IsEmpty(name) && StringUtil.IsEmpty(value)) {
    return;
   }

   if (StringUtil.IsEmpty(name)) {
    log.Append(" \"" + value + "\"");
   }
   else if (StringUtil.IsEmpty(value)) {
    log.Append(" " + name);
   }
   else {
    log.Append(" " + name + "=\"" + value + "\"");
   }
  }

  // builds and returns a ber with the attribute list inside
  private Asn1Stream BuildAttributeList(bool withOperations) {
   // Groups the flat attribute list into BER attributes. A named entry starts a new attribute, and
   // following entries with empty names add values to it. The loop runs one step past the end so
   // the last attribute is flushed. For entries cn=a, (empty)=b, sn=c the result holds cn with
   // values a and b, then sn with value c. With operations, each attribute is wrapped in a change
   // that carries the value kind of its named entry as an enumerated value (tag 10).
   Asn1Stream result = new Asn1Stream();
   Asn1Stream attribute = null;
   Asn1Stream values = null;
   int operation = -1;
   for (int index = 0; index <= this.GetAttributeCount(); index++) {
    // values are only reset if there is a new attribute name
    if (index == this.GetAttributeCount() || this.GetAttribute(index).GetAttributeName().Length > 0) {
     if (values != null) {
      values.MarkAsSet();
      attribute.AppendElement(values);
      attribute.CloseSequence();
      if (operation != -1) {
       Asn1Stream change = new Asn1Stream();
       change.WriteTaggedInteger(operation, 10);
       change.AppendElement(attribute);
       change.CloseSequence();
       result.AppendElement(change);
      }
      else {
       result.AppendElement(attribute);
      }
     }

     attribute = new Asn1Stream();
     values = new Asn1Stream();
     if (index < this.GetAttributeCount()) {
      attribute.WriteOctetString(this.EncodeString(this.GetAttribute(index).GetAttributeName()));
      operation = withOperations ? this.GetAttribute(index).GetValueKind() : -1;
     }
    }

    if (index < this.GetAttributeCount()) {
     byte[] value = this.GetAttributeBytes(this.GetAttribute(index), true);
     // In searchMode 4, an empty value on an operation of kind 1 is left out, so that attribute is
     // sent with an empty value set.
     if (!(this.searchMode == 4 && operation == 1 && (value == null || value.Length == 0))) {
      values.WriteOctetString(value);
     }
    }
   }

   result.CloseSequence();
   return result;
  }

  // Parses result ber string into LDAP attributes
  private void ParseAttributes(Asn1Stream source) {
   // Replaces attributes with the received entry's values. The first value of each attribute is
   // stored under its name and any further values as entries with empty names, the same layout
   // BuildAttributeList reads. maxAttributes counts all stored entries: with a cap of 2, an
   // attribute with three values keeps its name with the first value plus one unnamed value.
   this.attributes = new ObjectList();
   for (int index = 0; ; index++) {
    Asn1Stream attribute = source.FindElement(index, 447);
    if (attribute == null) {
     break;
    }

    Asn1Stream values = attribute.GetElement(1);
    byte[] firstValue = ConfigurableBase.EmptyBytes;
    // If the first value cannot be read, the attribute is stored with an empty value.
    try {
     firstValue = values.GetOctets(0);
    }
    catch (PgpException) {
    }

    if (this.maxAttributes == -1 || this.attributes.Count < this.maxAttributes) {
     this.attributes.Add(new AttributeValue(this, this.DecodeUtf(attribute.GetOctets(0)), firstValue, 0));
    }

    int valueIndex = 1;
    while (true) {
     // FindOctets returns null after the last value, which ends the loop.
     byte[] value = values.FindOctets(valueIndex++, 447);
     if (value == null) {
      break;
     }

     if (this.maxAttributes == -1 || this.attributes.Count < this.maxAttributes) {
      this.attributes.Add(new AttributeValue(this, "", value, 0));
     }
    }
   }
  }

  public AttributeValue GetAttribute(int index) {
   this.CheckAttributeIndex(index);

   return (AttributeValue) this.attributes[index];
  }

  internal void CheckAttributeIndex(int index) {
   // Valid indexes are 0 to Count - 1; any other index throws error 202.
   if (!(index >= 0 && index < this.attributes.Count)) {
    throw new PgpException(202, "Invalid LDAPAttributeIndex.");
   }
  }

  public int GetAttributeCount() {
   return this.attributes.Count;
  }

  public void SetBaseDn(string value) {
   // Null becomes an empty string, so the encoder never receives null.
   this.baseDn = value != null ? value : "";
  }

  /*
   * Set & Get methods for certain Connection instance
   */
  #region get set methods
  public override void SetVersion(int value) {
   // Accepted values are 0 to 3, 6 and 7; any other value is stored as 0.
   bool valid = value == 6 || value == 7 || value >= 0 && value < 4;
   if (!valid) {
    value = 0;
   }

   base.SetVersion(value);
  }

  public override string GetEncoding() {
   string encoding;
   // Below version 3 the configured encoding name is reported; from version 3 it is always UTF-8.
   if (this.protocolVersion < 3) {
    encoding = base.Config.GetEncodingName();
   }
   else {
    encoding = "UTF-8";
   }

   return encoding;
  }

  public void SetSizeLimit(int value) {
   this.derefAliases = value;
  }

  public void SetTypesOnly(bool value) {
   this.typesOnly = value;
  }

  public void SetScope(int value) {
   this.scope = value;
  }

  public void SetDerefAliases(int value) {
   this.sizeLimit = value;
  }

  public void SetTimeLimit(int value) {
   this.timeLimit = value;
  }

  public string GetResultMessage() {
   return this.GetRemoteHost();
  }

  public void SetCredential(string value) {
   this.SetRemoteHost(value);
  }

  public void ParseRequestControls(string text, ObjectList oids, ObjectList values) {
   // Reads space-separated tokens in pairs: an OID, then an encoded value that AsnReader converts
   // to bytes. A trailing OID without a value gets an empty value, so "a b c" gives a with value b
   // and c with an empty value. Both lists are cleared first, so the text replaces all earlier
   // controls.
   HeaderParser parser = new HeaderParser(text);
   AsnReader reader = new AsnReader(null, this.SyncRoot);
   reader.SetFormat(8);

   oids.SetCount(0);
   values.SetCount(0);
   while (parser.HasMoreTokens()) {
    string oid = parser.NextToken();
    byte[] value = ConfigurableBase.EmptyBytes;
    if (parser.HasMoreTokens()) {
     reader.SetEncoded(StringUtil.StringToBytes(parser.NextToken()));
     reader.Convert(1);
     value = reader.GetDecoded();
    }

    oids.Add(StringUtil.StringToBytes(oid));
    values.Add(value);
   }
  }

  public string FormatControls(ObjectList oids, ObjectList values) {
   // Writes the pairs as "oid value" separated by spaces. Values are converted back to text, and
   // an empty value is written as "-".
   TextBuilder text = new TextBuilder();
   AsnReader reader = new AsnReader(null, this.SyncRoot);
   reader.SetFormat(8);

   for (int index = 0; index < oids.Count; index++) {
    if (index > 0) {
     text.Append(' ');
    }
    reader.SetDecoded((byte[]) values[index]);
    reader.Convert(2);
    text.Append(StringUtil.BytesToString((byte[]) oids[index]));
    text.Append(' ');
    byte[] encoded = reader.GetEncoded();

    string value = encoded.Length > 0 ? StringUtil.BytesToString(encoded) : "-";
    text.Append(value);
   }

   return text.ToText();
  }

  public void BuildSortControl(string spec) {
   // Each token in the spec is one sort key. A leading '-' sets reverse order, and text after '/'
   // becomes the ordering rule. For "-cn/rule sn" the keys are cn with ordering rule "rule" in
   // reverse, then sn in normal order. An empty spec leaves sortControl empty with tag 0.
   this.sortControl = new Asn1Stream();
   this.sortSpec = StringUtil.Normalize(spec);

   if (this.sortSpec.Length != 0) {
    HeaderParser parser = new HeaderParser(StringUtil.Normalize(this.sortSpec));
    Asn1Stream keys = new Asn1Stream();
    while (parser.HasMoreTokens()) {
     string orderingRule = null;
     string attribute = parser.NextToken();
     bool reverse = attribute.StartsWith("-", System.StringComparison.Ordinal);
     if (reverse) {
      attribute = StringUtil.SubstringFrom(attribute, 1);
     }

     int slash = attribute.IndexOf("/", System.StringComparison.Ordinal);
     if (slash != -1) {
      orderingRule = StringUtil.SubstringFrom(attribute, slash + 1);
      attribute = StringUtil.SubstringRange(attribute, 0, slash);
     }

     Asn1Stream key = new Asn1Stream();
     key.WriteOctetString(base.Config.GetBytes(attribute));
     if (orderingRule != null) {
      key.WriteTaggedOctets(base.Config.GetBytes(orderingRule), 128);
     }

     // The reverse flag is written under tag 129 for every key, including when it is false.
     key.WriteTaggedBoolean(reverse, 129);
     key.CloseSequence();
     keys.AppendElement(key);
    }

    keys.CloseSequence();
    // Criticality is false, and the encoded sequence of keys becomes the control value octets.
    this.sortControl.WriteOctetString(SortControlOid);
    this.sortControl.WriteBoolean(false);
    this.sortControl.WriteOctetString(keys.ToArray());
    this.sortControl.CloseSequence();
   }
  }

  internal void BuildPagingControl() {
   // Rebuilds the paging control from pageSize and the current pageCookie. A pageSize of 0 leaves
   // it empty (tag 0), which turns paging off in WriteRequest and ProcessIncoming.
   this.pagingControl = new Asn1Stream();
   if (this.pageSize != 0) {
    Asn1Stream value = new Asn1Stream();
    value.WriteInteger(this.pageSize);
    value.WriteOctetString(this.pageCookie);
    value.CloseSequence();
    this.pagingControl.WriteOctetString(PagedResultsOid);
    this.pagingControl.WriteBoolean(false);
    this.pagingControl.WriteOctetString(value.ToArray());
    this.pagingControl.CloseSequence();
   }
  }

  public void SetPageSize(int value) {
   // Changing the page size drops any cookie, so the next search starts at the first page.
   this.pageSize = value;
   this.pageCookie = ConfigurableBase.EmptyBytes;
   this.BuildPagingControl();
  }
  #endregion
  /*
   * Converts the ldap error code to a String
   */
  internal static string GetResultDescription(int code) {
   // Short bracketed text stored as resultMessage when the server sends an empty message. Codes
   // not listed, such as 10 or 14, give an empty string.
   switch (code) {
   case 0:
    return "[ok]";
   case 1:
    return "[operations error]";
   case 2:
    return "[protocol error]";
   case 3:
    return "[time limit exceeded]";
   case 4:
    return "[size limit exceeded]";
   case 5:
    return "[false]";
   case 6:
    return "[true]";
   case 7:
    return "[auth method not supported]";
   case 8:
    return "[strong auth required]";
   case 16:
    return "[no such attribute]";
   case 17:
    return "[undefined attribute type]";
   case 18:
    return "[inappropriate matching]";
   case 19:
    return "[constraint violation]";
   case 20:
    return "[attribute or value exists]";
   case 21:
    return "[invalid attribute syntax]";
   case 32:
    return "[no such object]";
   case 33:
    return "[alias problem]";
   case 34:
    return "[invalid dn syntax]";
   case 35:
    return "[is leaf]";
   case 36:
    return "[alias dereferencing problem]";
   case 48:
    return "[inappropriate authentication]";
   case 49:
    return "[invalid credentials]";
   case 50:
    return "[insufficient access rights]";
   case 51:
    return "[busy]";
   case 52:
    return "[unavailable]";
   case 53:
    return "[unwilling to perform]";
   case 54:
    return "[loop detect]";
   case 64:
    return "[naming violation]";
   case 65:
    return "[object class violation]";
   case 66:
    return "[not allowed on non leaf]";
   case 67:
    return "[not allowed on rdn]";
   case 68:
    return "[entry already exists]";
   case 69:
    return "[object class mods prohibited]";
   case 80:
    return "[other]";
   default:
    return "";
   }
  }

  internal void ParsePagingCookie(Asn1Stream controls) {
   Asn1Stream value = null;
   // Walks the response controls until GetElement or GetOctets throws, which ends the method. Each
   // control is an OID, an optional criticality boolean (tag 1, skipped when present) and an
   // optional value. The paged-results control sets pageCookie; while paging is active it is not
   // copied to the response lists. Every other control is recorded as OID and value.
   for (int index = 0; ; index++) {
    byte[] oid, data;
    int position;
    try {
     Asn1Stream control = controls.GetElement(index);
     oid = control.GetOctets(0);

     position = 1;
     try {
      value = control.GetElement(position);
     }
     catch (PgpException) {
     }

     if (value != null && value.GetTag() == 1) {
      try {
       value = control.GetElement(position = position + 1);
      }
      catch (PgpException) {
      }
     }

     // A control without a value is recorded with empty data.
     data = value != null ? control.GetOctets(position) : ConfigurableBase.EmptyBytes;
    }
    catch (PgpException) {
     return;
    }

    try {
     if (ByteBuffer.ContentEquals(oid, PagedResultsOid)) {
      // The value is decoded in place so its second element, the cookie, can be read.
      value.Decode();
      this.pageCookie = value.GetOctets(1);
      if (this.pagingControl.GetTag() != 0) {
       continue;
      }
     }

     this.responseControlOids.Add(oid);
     this.responseControlValues.Add(data);
    }
    catch (PgpException) {
    }
   }
  }

  private void ParseReferrals(int responseType, Asn1Stream source, int id) {
   // Clears the list, then adds each URL until GetOctets throws past the last one. For
   // searchResRef (115), each URL is also raised as an update, and as an error code when
   // raiseReferralErrors is set. The LDAPResult path passes 101, so those URLs are only stored.
   try {
    this.referrals.Clear();
    for (int index = 0; ; index++) {
     string url = this.DecodeUtf(source.GetOctets(index));
     this.referrals.Add(new TextValue(url));
     if (responseType == 115) {
      this.RaiseUpdate(id, url);
      if (this.raiseReferralErrors) {
       this.RaiseErrorCode(id, url);
      }
     }
    }
   }
   catch (PgpException) {
   }
  }

  /*
   * Returns the attribute bytes, converting a string value with the connection's encoding first.
   */
  public byte[] GetAttributeBytes(AttributeValue attribute, bool raw) {
   // A string value is encoded with the connection's charset and stored as raw bytes on every
   // call, so a change to protocolVersion takes effect on the next read.
   if (attribute.GetStringValue() != null) {
    byte[] encoded = this.EncodeString(attribute.GetStringValue());
    attribute.SetRawBytes(encoded);
    attribute.SetContext(this);
   }

   return raw ? attribute.GetRawBytes() : attribute.GetDecodedBytes();
  }

  public string DecodeUtf(byte[] data) {
   string text;
   // Below protocol version 3 the text is Latin-1, otherwise UTF-8. EncodeString follows the same
   // rule, so values round-trip.
   if (this.protocolVersion < 3) {
    text = StringUtil.DecodeLatin1(data);
   }
   else {
    text = StringUtil.DecodeUtf8(data);
   }

   return text;
  }

  public byte[] EncodeString(string text) {
   byte[] data;
   if (this.protocolVersion < 3) {
    data = StringUtil.EncodeLatin1(text);
   }
   else {
    data = StringUtil.EncodeUtf8(text);
   }

   return data;
  }

  public bool GetFriendlyGuid() {
   return this.friendlyGuid;
  }

  public void SetFriendlyGuid(bool value) {
   this.friendlyGuid = value;
  }

  public bool GetFriendlySid() {
   return this.friendlySid;
  }

  public void SetFriendlySid(bool value) {
   this.friendlySid = value;
  }

  public override void ProcessIncoming(byte[] data, bool flag) {
   // Appends the new chunk and handles every complete BER message in the buffer; a partial message
   // waits for the next call. Each message is logged, decoded by its response tag and its controls
   // read, then reported to the handler with direction 1. A PgpException stops the loop and is
   // passed to ReportError; Compact then drops the consumed bytes.
   this.incomingBuffer.AppendData(data);
   try {
    while (this.incomingBuffer.HasCompleteMessage()) {
     // Once disconnected, the remaining messages stay in the buffer and Compact is skipped.
     if (!this.IsConnected()) {
      return;
     }

     Asn1Stream message = this.incomingBuffer.ReadMessage();
     // Element 0 of each message is its id, element 1 the operation and element 2 the optional
     // controls.
     int responseId = message.GetInteger(0);
     // When IgnoreUnidentifiedPackets is on, a message whose id differs from the pending request's
     // id, or that arrives after that request has finished, is skipped, and the later messages in
     // the buffer are still processed.
     if (this.ignoreUnidentifiedPackets && this.CurrentRequest != null && (this.CurrentRequest.GetMessageId() != responseId || this.CurrentRequest.IsComplete())) {
      continue;
     }

     Asn1Stream response = message.GetElement(1);
     int responseType = response.GetTag();
     ByteBuffer2 log = new ByteBuffer2();
     // This first switch only names the response for the log.
     switch (responseType) {
     case 97:
      this.LogOperation("bindResponse", responseId, log);
      break;
     case 103:
      this.LogOperation("modifyResponse", responseId, log);
      break;
     case 105:
      this.LogOperation("addResponse", responseId, log);
      break;
     case 107:
      this.LogOperation("delResponse", responseId, log);
      break;
     case 109:
      this.LogOperation("modifyRDNResponse", responseId, log);
      break;
     case 111:
      this.LogOperation("compareDNResponse", responseId, log);
      break;
     case 101:
      this.LogOperation("searchResDone", responseId, log);
      break;
     case 115:
      this.LogOperation("searchResRef", responseId, log);
      break;
     case 100:
      this.LogOperation("searchResEntry", responseId, log);
      break;
     case 120:
      this.LogOperation("extendedResp", responseId, log);
      break;
     }

     // LDAPResult replies (bind, search done, modify, add, delete, modify DN, compare) share one
     // layout: result code, matched DN, message, then an optional element 3 with referrals or SASL
     // credentials.
     switch (responseType) {
     case 97:
     case 101:
     case 103:
     case 105:
     case 107:
     case 109:
     case 111:
      this.resultCode = response.GetInteger(0);
      this.LogField(this.DescribeResultCode(this.resultCode), null, log);
      this.matchedDn = this.DecodeUtf(response.GetOctets(1));

      // Note: RootDSE has null matched DN and there is no need to log it as empty string.
      this.LogField(null, this.matchedDn, log);

      this.resultMessage = this.DecodeUtf(response.GetOctets(2));
      if (this.resultMessage.Length == 0) {
       this.resultMessage = GetResultDescription(this.resultCode);
      }
      else {
       this.LogField("desc", this.resultMessage, log);
      }

      // saslBindInProgress (14): the server challenge is kept in saslCredentials for the next bind
      // request, and the request is completed without raising a bind result.
      if (this.resultCode == 14) {
       this.saslCredentials = response.GetOctets(3);
       this.LogField("saslToken", this.EncodeForLog(this.saslCredentials), log);
       if (this.CurrentRequest != null) {
        this.CurrentRequest.SetComplete(true);
       }
      }
      else {
       try {
        // A missing referral element throws and is ignored.
        this.ParseReferrals(101, response.GetElement(3), responseId);
       }
       catch (Exception) {
       }

       // Every LDAPResult reply except searchResDone is reported through RaiseBindResult.
       // searchResDone is finished in the third switch, after its paging cookie is read.
       if (responseType != 101) {
        this.RaiseBindResult(responseId, this.matchedDn, this.resultCode, this.resultMessage);
        // Referrals are kept only until the result has been raised.
        this.referrals = new ObjectList();
        if (this.CurrentRequest != null) {
         this.CurrentRequest.SetComplete(true);
        }
       }
      }

      break;
     case 115:
      this.ParseReferrals(115, response, responseId);
      break;
     case 100:
      // SearchResultEntry
      this.matchedDn = this.DecodeUtf(response.GetOctets(0));
      this.LogField(null, this.matchedDn, log);
      this.ParseAttributes(response.GetElement(1));
      // Entries are reported by searchMode: 11 raises user info, and 12 raises group info. 13
      // raises user details, with logonCount parsed as an integer (0 when missing). Any other mode
      // raises an error code with the entry DN unless suppressEntryErrors is set.
      if (this.searchMode == 11) {
       this.RaiseUserInfo(this.FindAttributeValue("name"), this.FindAttributeValue("description"), this.FindAttributeValue("distinguishedName"));
      }
      else if (this.searchMode == 12) {
       this.RaiseGroupInfo(this.FindAttributeValue("name"), this.FindAttributeValue("description"), this.FindAttributeValue("lastLogon"), this.FindAttributeValue("memberOf"), this.FindAttributeValue("distinguishedName"));
      }
      else if (this.searchMode == 13) {
       string logonCountText = this.FindAttributeValue("logonCount");
       int logonCount = logonCountText.Length == 0 ? 0 : int.Parse(logonCountText);
       this.RaiseUserDetails(this.FindAttributeValue("name"), this.FindAttributeValue("operatingSystem"), this.FindAttributeValue("lastLogon"), logonCount, this.FindAttributeValue("distinguishedName"));
      }
      else if (!this.suppressEntryErrors) {
       this.RaiseErrorCode(responseId, this.matchedDn);
      }

      break;
     case 120:
      this.resultCode = response.GetInteger(0);

      this.LogField(this.DescribeResultCode(this.resultCode), null, log);
      this.matchedDn = this.DecodeUtf(response.GetOctets(1));

      this.LogField(null, this.matchedDn, log);

      this.resultMessage = this.DecodeUtf(response.GetOctets(2));
      if (this.resultMessage.Length == 0) {
       this.resultMessage = GetResultDescription(this.resultCode);
      }
      else {
       this.LogField("desc", this.resultMessage, log);
      }

      // responseName and responseValue are optional; a missing one becomes empty.
      try {
       this.extendedName = response.GetOctets(3);
      }
      catch (PgpException) {
       this.extendedName = ConfigurableBase.EmptyBytes;
      }

      try {
       this.extendedValue = response.GetOctets(4);
      }
      catch (PgpException) {
       this.extendedValue = ConfigurableBase.EmptyBytes;
      }

      // While StartTLS is pending, a reply with an empty name or the StartTLS OID and code 0
      // starts TLS and sets operationState to 2, which ends the wait in NegotiateTls. A non-zero
      // code or any other name sets error 336 instead.
      if (this.operationState == 1) {
       if (this.extendedName.Length == 0 || ByteBuffer.ContentEquals(this.extendedName, StartTlsOid)) {
        if (this.resultCode == 0) {
         this.StartTls();
         this.operationState = 2;
        }
        else {
         string error = string.Concat("Cannot establish secure connection. Server error code [", this.resultCode, "]");
         this.SetError(new PgpException(336, error));
        }
       }
       else {
        this.SetError(new PgpException(336, "Protocol error."));
       }

       // Both fields are cleared so a later extended request does not reuse the StartTLS values.
       this.extendedName = this.extendedValue = ConfigurableBase.EmptyBytes;
      }
      else {
       this.RaiseExtendedResult(responseId, this.matchedDn, this.resultCode, this.resultMessage, base.Config.GetString(this.extendedName), this.extendedValue);
      }

      if (this.CurrentRequest != null) {
       this.CurrentRequest.SetComplete(true);
      }

      break;
     default:
      // Any other tag is a protocol error: code 336 is stored and reported, and the loop goes on
      // to the next message.
      this.resultCode = 336;
      this.resultMessage = string.Concat("unknown response type: ", response.GetTag(), ".");
      this.LogField(this.resultMessage, null, log);
      this.SetError(new PgpException(336, string.Concat("LDAP protocol error. ", this.resultMessage)));
      this.ReportError(this.PendingError);
      break;
     }

     // The third switch reads the message controls at element 2. For searchResDone this happens
     // before the page or done event, so pageCookie is current when the handler sees it.
     switch (responseType) {
     case 97:
     case 103:
     case 105:
     case 107:
     case 109:
     case 111:
      try {
       this.ParsePagingCookie(message.GetElement(2));
      }
      catch (PgpException) {
      }

      break;
     case 101:
      // The cookie is cleared first, so a reply without a paged-results control is treated as the
      // last page.
      this.pageCookie = ConfigurableBase.EmptyBytes;
      try {
       this.ParsePagingCookie(message.GetElement(2));
      }
      catch (PgpException) {
      }

      // A non-empty cookie means more pages, and the handler can cancel through cancel[0]. If
      // paging is active and not cancelled, the control is rebuilt with the new cookie and the
      // search is sent again with a new message id and no tracker. The current request stays
      // incomplete until the final page arrives.
      if (this.pageCookie.Length > 0) {
       this.LogField("pageCookie", this.EncodeForLog(this.pageCookie), log);
       bool[] cancel = new bool[1];
       this.RaisePageResult(responseId, this.matchedDn, this.resultCode, this.resultMessage, cancel);

       if (this.pagingControl.GetTag() != 0 && !cancel[0]) {
        this.BuildPagingControl();
        try {
         this.continuingPagedSearch = true;
         this.WriteRequest(3, null);
        }
        finally {
         // Reset in finally, so a send failure does not leave later searches using the saved
         // names.
         this.continuingPagedSearch = false;
        }
       }
       else if (this.CurrentRequest != null) {
        // A reply with a cookie that is cancelled, or that arrives while paging is off, completes
        // the request without RaiseSearchDone.
        this.CurrentRequest.SetComplete(true);
       }
      }
      else {
       // Last page: with the cookie now empty, the paging control is rebuilt for a fresh search,
       // and referrals gathered during the search are dropped after the event.
       this.RaiseSearchDone(responseId, this.matchedDn, this.resultCode, this.resultMessage);
       this.BuildPagingControl();
       this.referrals = new ObjectList();
       if (this.CurrentRequest != null) {
        this.CurrentRequest.SetComplete(true);
       }
      }

      break;
     }

     this.RaiseReferral(1, log.ToText(), this.HexDump(message.Data));
    }
   }
   catch (PgpException error) {
    this.ReportError(error);
   }

   this.incomingBuffer.Compact();
  }

  public override void RaiseStatus(int code, string text) {
   // This and the Raise methods below forward to the handler and do nothing when no handler is
   // set.
   if (this.handler != null) {
    this.handler.OnStatus(code, text);
   }
  }

  public override void RaiseEntryReceived(string name, int code, string text, string extra) {
   // The extra argument is not passed on to the handler.
   if (this.handler != null) {
    this.handler.OnEntryReceived(name, code, text);
   }
  }

  public override void RaiseWarning(int code, string text) {
   if (this.handler != null) {
    this.handler.OnWarning(code, text);
   }
  }

  public override void RaiseInfo(int code, string text) {
   if (this.handler != null) {
    this.handler.OnInfo(code, text);
   }
  }

  public void RaiseBindResult(int id, string dn, int code, string description) {
   if (this.handler != null) {
    this.handler.OnBindResult(id, dn, code, description);
   }
  }

  public void RaiseErrorCode(int id, string text) {
   if (this.handler != null) {
    this.handler.OnErrorCode(id, text);
   }
  }

  public void RaiseUpdate(int id, string text) {
   if (this.handler != null) {
    this.handler.OnUpdate(id, text);
   }
  }

  public void RaiseSearchDone(int id, string dn, int code, string description) {
   if (this.handler != null) {
    this.handler.OnSearchDone(id, dn, code, description);
   }
  }

  public void RaisePageResult(int id, string dn, int code, string description, bool[] cancel) {
   if (this.handler != null) {
    this.handler.OnPageResult(id, dn, code, description, cancel);
   }
  }

  public void RaiseExtendedResult(int id, string dn, int code, string description, string name, byte[] value) {
   if (this.handler != null) {
    this.handler.OnExtendedResult(id, dn, code, description, name, value);
   }
  }

  public void RaiseReferral(int direction, string description, string dump) {
   if (this.handler != null) {
    this.handler.OnReferral(direction, description, dump);
   }
  }

  public void RaiseUserInfo(string name, string description, string dn) {
   if (this.handler != null) {
    this.handler.OnUserInfo(name, description, dn);
   }
  }

  public void RaiseGroupInfo(string name, string description, string lastLogon, string memberOf, string dn) {
   if (this.handler != null) {
    this.handler.OnGroupInfo(name, description, lastLogon, memberOf, dn);
   }
  }

  public void RaiseUserDetails(string name, string operatingSystem, string lastLogon, int logonCount, string dn) {
   if (this.handler != null) {
    this.handler.OnUserDetails(name, operatingSystem, lastLogon, logonCount, dn);
   }
  }

  /// <summary>
  /// Control and extended-operation OIDs as ASCII bytes; they are written into requests and
  /// compared byte by byte with received OIDs.
  /// </summary>
  private static byte[] PagedResultsOid = StringUtil.StringToBytes("1.2.840.113556.1.4.319");
  private static byte[] SortControlOid = StringUtil.StringToBytes("1.2.840.113556.1.4.473");
  private static byte[] StartTlsOid = StringUtil.StringToBytes("1.3.6.1.4.1.1466.20037");
 }
}
