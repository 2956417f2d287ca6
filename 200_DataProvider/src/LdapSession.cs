/*
 * Runs the client side of an LDAP session. SendRequest encodes one operation from the session's
 * fields into a BER message, sends it and, when a pending marker exists, blocks until
 * OnDataArrived marks the reply handled. OnDataArrived takes complete messages from the receive
 * buffer and records the result code, matched DN and description. It also flattens search entries
 * into the attributes list, resends paged searches while the server returns a cookie, and
 * completes StartTLS. Settings are read and written through ProcessOption, and outcomes reach the
 * attached SessionListener through the Notify and On methods, which do nothing while no listener
 * is set.
 */
using System;

namespace DataProvider
{
    /// <summary>
    /// Holds all per-connection state in fields that ResetFields restores to the same values as
    /// their initialisers, so a reset session behaves like a new one.
    /// </summary>
    internal sealed class LdapSession : TransferSession3
    {
        /// <summary>
        /// StartTLS progress. 0 means not started, 1 means DisconnectLocked has sent the extended
        /// request and is waiting, and 2 means the extendedResp succeeded. The wait loop runs only
        /// while this stays at 1.
        /// </summary>
        private int tlsState = 0;
        /// <summary>
        /// SASL data from the last saslBindInProgress reply, or the value set for EXTERNAL. When it
        /// is non-null, the next bindRequest carries it after the mechanism name.
        /// </summary>
        private byte[] saslToken = null;
        private DigestAuthenticator digestAuthenticator = null;

        /// <summary>
        /// Versions 3 and above take the first branch in EncodeString and DecodeValue and make
        /// GetEncodingName return "UTF-8". Lower versions use the other conversions. The value is
        /// also written into bindRequest.
        /// </summary>
        private int protocolVersion = 3;
        /// <summary>
        /// Decides how searchResEntry is reported: 11, 12 and 13 go to the typed user, group and
        /// computer notifications, and other values go to NotifyEntry. The value 4 also changes
        /// which empty values BuildAttributeList leaves out.
        /// </summary>
        private int operation = 0;
        private int abandonMessageId = 0;
        /// <summary>
        /// Id for the next request. SendRequest stamps the current value and then increments it, so
        /// ids start at 1. The marker made in SendOperation from the value before the increment
        /// therefore matches the id on the wire.
        /// </summary>
        private int messageId = 1;
        /// <summary>
        /// Caps how many entries ParseAttributes keeps. Every value counts, not every attribute,
        /// and -1 means no cap.
        /// </summary>
        private int maxAttributes = -1;
        /// <summary>
        /// Flat entry list. An AttributeValue with a non-empty name starts an attribute, and the
        /// entries after it with an empty name hold its further values. ParseAttributes builds this
        /// layout and BuildAttributeList reads it.
        /// </summary>
        private ItemList attributes = new ItemList();
        /// <summary>
        /// Copy of the requested attribute names, taken when a paged search starts. It is needed
        /// because ParseAttributes replaces attributes with entry data before the next page is
        /// requested.
        /// </summary>
        private ItemList pagedAttributeNames = new ItemList();
        private ItemList referrals = new ItemList();
        /// <summary>
        /// When true, each searchResRef URL is also reported through NotifyEntry in addition to
        /// NotifySearchDone.
        /// </summary>
        private bool notifyReferralEntries = false;
        /// <summary>
        /// True only while OnDataArrived resends a search for the next page. It makes SendRequest
        /// use pagedAttributeNames instead of the current attributes.
        /// </summary>
        private bool continuingPage = false;
        private string distinguishedName = "";
        private string newRdn = "";
        private bool deleteOldRdn = true;
        /// <summary>
        /// Written into modifyRDNRequest only when non-empty.
        /// </summary>
        private string newSuperior = "";
        private string password = "";
        private int lastResultCode = 0;
        private string resultDescription = "";
        private string matchedDn = "";
        private int derefAliases = 0;
        private string searchFilter = "";
        private bool returnValues = true;
        private int searchScope = 2;
        private int timeLimit = 0;
        private int sizeLimit = 0;
        /// <summary>
        /// Collects incoming bytes across OnDataArrived calls, so a message split over several
        /// reads can be taken out once it is complete.
        /// </summary>
        private BerWriter receiveBuffer = new BerWriter(ByteConstants.DefaultKey);
        private string sortSpec = "";
        /// <summary>
        /// Built by ParseControlSpec. It stays an empty writer when no sort spec is given, and then
        /// no sort control is attached.
        /// </summary>
        private BerWriter sortControl = new BerWriter();
        /// <summary>
        /// 0 disables paging. A positive value makes BuildPageControl produce a paged-results
        /// control.
        /// </summary>
        private int pageSize = 0;
        /// <summary>
        /// Cookie sent in the paged control. It is replaced from the paged response control of each
        /// searchResDone, and SetPageSize resets it.
        /// </summary>
        private byte[] pageCookie = ByteConstants.DefaultKey;
        private BerWriter pageControl = new BerWriter();
        private byte[] extendedName = ByteConstants.DefaultKey;
        private byte[] extendedValue = ByteConstants.DefaultKey;
        /// <summary>
        /// When true, OnDataArrived drops messages that do not belong to the pending request.
        /// </summary>
        private bool ignoreUnidentifiedPackets = false;
        /// <summary>
        /// Parallel lists: index i of the OIDs pairs with index i of the values. SendRequest
        /// empties them before each request, so they hold only controls from replies to the latest
        /// request.
        /// </summary>
        private ItemList responseControlOids = new ItemList();
        private ItemList responseControlValues = new ItemList();
        /// <summary>
        /// Parallel OID and value lists filled by the RequestControls option. They are attached to
        /// every request.
        /// </summary>
        private ItemList requestControlOids = new ItemList();
        private ItemList requestControlValues = new ItemList();
        private bool friendlyGuid = false;
        private bool friendlySid = false;

        /// <summary>
        /// When true, search entries are not reported through NotifyEntry for the generic operation
        /// values.
        /// </summary>
        private bool suppressEntries = false;

        private string groupsFilter = "objectclass=group";
        private string groupMembersFilter = "objectclass=user";
        private string computersFilter = "objectclass=computer";
        private string usersDn = "";
        private string computersDn = "";

        /// <summary>
        /// Null until the owner given to the constructor, or a target given to AttachListener, is a
        /// SessionListener. While it is null, every callback and notification is dropped.
        /// </summary>
        private SessionListener listener = null;
        private bool useDefaultDc = false;

        /// <summary>
        /// Takes the listener from owner when owner is a SessionListener. ResetFields then applies
        /// the defaults, including the calls it makes on the base.
        /// </summary>
        public LdapSession(object owner, object context) : base(owner, context)
        {
            if (owner is SessionListener)
            {
                listener = (SessionListener)owner;
            }

            ResetFields();
        }

        /// <summary>
        /// Returns the session to its initial state through the same routine the constructor uses.
        /// </summary>
        public override void ResetSession()
        {
            ResetFields();
        }

        /// <summary>
        /// Replaces lists and writers with new instances instead of clearing them, so a collection
        /// handed out earlier keeps its contents. protocolVersion goes back to 3 and messageId back
        /// to 1.
        /// </summary>
        private void ResetFields()
        {
            tlsState = 0;
            saslToken = null;
            digestAuthenticator = null;

            protocolVersion = 3;
            operation = 0;
            abandonMessageId = 0;
            messageId = 1;
            maxAttributes = -1;
            attributes = new ItemList();
            pagedAttributeNames = new ItemList();
            referrals = new ItemList();
            notifyReferralEntries = false;
            continuingPage = false;
            this.distinguishedName = "";
            newRdn = "";
            deleteOldRdn = true;
            newSuperior = "";
            password = "";
            lastResultCode = 0;
            resultDescription = "";
            matchedDn = "";
            derefAliases = 0;
            searchFilter = "";
            this.returnValues = true;
            searchScope = 2;
            timeLimit = 0;
            sizeLimit = 0;
            receiveBuffer = new BerWriter(ByteConstants.DefaultKey);
            sortSpec = "";
            sortControl = new BerWriter();
            pageSize = 0;
            pageCookie = ByteConstants.DefaultKey;
            pageControl = new BerWriter();
            extendedName = ByteConstants.DefaultKey;
            this.extendedValue = ByteConstants.DefaultKey;
            ignoreUnidentifiedPackets = false;
            responseControlOids = new ItemList();
            responseControlValues = new ItemList();
            requestControlOids = new ItemList();
            requestControlValues = new ItemList();
            this.friendlyGuid = false;
            friendlySid = false;
            useDefaultDc = false;

            // An ArchiveException from vf(389) is swallowed, so cL(60) and ExpectedResult are
            // still set.
            try
            {
                vf(389);
            }
            catch (ArchiveException)
            {
            }

            cL(60);
            ExpectedResult = 389;
        }

        /// <summary>
        /// A target that is not a SessionListener leaves the current listener in place. The base
        /// receives the target either way.
        /// </summary>
        public override void AttachListener(object target)
        {
            if (target is SessionListener)
            {
                listener = (SessionListener)target;
            }

            base.AttachListener(target);
        }

        /// <summary>
        /// Returns the first value of the first entry whose name matches exactly, using an ordinal,
        /// case-sensitive comparison, decoded with DecodeValue. Continuation entries have empty
        /// names, so only an attribute's first value can be reached. For example, entries
        /// ("cn","x") and ("","y") give "x" for "cn". An unknown name gives "".
        /// </summary>
        public string GetAttribute(string name)
        {
            for (int index = 0; index < attributes.Count; index++)
            {
                if (((AttributeValue)attributes[index]).GetName().Equals(name))
                {
                    return DecodeValue(GetValueBytes((AttributeValue)attributes[index], false));
                }
            }

            return "";
        }

        public int GetProtocolVersion()
        {
            int version = protocolVersion;
            return version;
        }

        /// <summary>
        /// A bare key is a query and returns the current value as text. A key with a value sets it
        /// and returns "". Booleans print as True or False through string concatenation. Keys not
        /// handled here fall through to base.ProcessOption.
        /// </summary>
        protected internal override string ProcessOption(ConfigEntry entry)
        {
            if (entry.KeyIs("IgnoreUnidentifiedPackets"))
            {
                if (!entry.IsBareKey())
                {
                    ignoreUnidentifiedPackets = entry.GetBoolean();
                }
                else
                {
                    return ignoreUnidentifiedPackets + "";
                }
            }
            else if (entry.KeyIs("RequestControls"))
            {
                if (!entry.IsBareKey())
                {
                    // ParseControls empties both lists first, so each RequestControls value
                    // replaces the earlier set instead of adding to it.
                    ParseControls(entry.GetRawValue(), requestControlOids, requestControlValues);
                }
                else
                {
                    return FormatControls(requestControlOids, requestControlValues);
                }
            }
            else if (entry.KeyIs("ResponseControls"))
            {
                if (!entry.IsBareKey())
                {
                    ParseControls(entry.GetRawValue(), responseControlOids, responseControlValues);
                }
                else
                {
                    return FormatControls(responseControlOids, responseControlValues);
                }
            }
            else if (entry.KeyIs("MaxAttributes"))
            {
                if (!entry.IsBareKey())
                {
                    maxAttributes = entry.GetInt();
                }
                else
                {
                    return maxAttributes + "";
                }
            }
            else if (entry.KeyIs("AuthMechanism") || entry.KeyIs("AuthScheme"))
            {
                // Both names store through SetResultCode, which this class overrides to clamp the
                // value. SendRequest reads the value back with GetResultCode to pick the bind
                // mechanism. For example, setting 5 stores 0 and gives a simple bind.
                if (!entry.IsBareKey())
                {
                    SetResultCode(entry.GetInt());
                }
                else
                {
                    return GetResultCode() + "";
                }
            }
            else if (entry.KeyIs("FriendlyGUID"))
            {
                if (entry.IsBareKey())
                {
                    return this.IsFriendlyGuidEnabled() + "";
                }

                SetFriendlyGuid(entry.GetBoolean());
            }
            else if (entry.KeyIs("FriendlySID"))
            {
                if (entry.IsBareKey())
                {
                    return this.IsFriendlySidEnabled() + "";
                }

                SetFriendlySid(entry.GetBoolean());
            }
            else if (entry.KeyIs("ListGroupsFilter"))
            {
                if (entry.IsBareKey())
                {
                    return groupsFilter;
                }

                groupsFilter = entry.GetValue();
            }
            else if (entry.KeyIs("ListGroupMembersFilter"))
            {
                if (entry.IsBareKey())
                {
                    return groupMembersFilter;
                }

                groupMembersFilter = entry.GetValue();
            }
            else if (entry.KeyIs("ListComputersFilter"))
            {
                if (entry.IsBareKey())
                {
                    return computersFilter;
                }

                computersFilter = entry.GetValue();
            }
            else if (entry.KeyIs("UsersDN"))
            {
                if (entry.IsBareKey())
                {
                    return usersDn;
                }

                // The DN keys keep the raw value, while the filter keys above use GetValue.
                usersDn = entry.GetRawValue();
            }
            else if (entry.KeyIs("ComputersDN"))
            {
                if (entry.IsBareKey())
                {
                    return this.computersDn;
                }

                this.computersDn = entry.GetRawValue();
            }
            else if (ByteConstants.W() && (entry.KeyIs("DomainController") && entry.IsBareKey()))
            {
                return ComponentHelper.v(null);
            }
            else if (ByteConstants.W() && entry.KeyIs("UseDefaultDC"))
            {
                if (entry.IsBareKey())
                {
                    return useDefaultDc + "";
                }

                useDefaultDc = entry.GetBoolean();
            }
            else
            {
                return base.ProcessOption(entry);
            }

            return "";
        }

        /// <summary>
        /// After the base handles the change, OnDataArrived is called with ByteConstants.DefaultKey
        /// when tU() holds, so messages already waiting in receiveBuffer get processed.
        /// </summary>
        public override void OnStateChanged(bool state)
        {
            base.OnStateChanged(state);

            if (this.tU())
            {
                OnDataArrived(ByteConstants.DefaultKey, false);
            }
        }

        /// <summary>
        /// After the base step, when ChannelInfo.N is 2, a StartTLS extended request is sent. The
        /// call then blocks until OnDataArrived moves tlsState off 1. If Sb() returns false first,
        /// the wait ends with error 336.
        /// </summary>
        internal override void DisconnectLocked()
        {
            // With UseDefaultDC on and no server name from Su(), the value of
            // ComponentHelper.v(null) is passed to SetEncoding before the base step runs.
            if (useDefaultDc && string.IsNullOrEmpty(GetServerName()))
            {
                SetEncoding(ComponentHelper.v(null));
            }

            base.DisconnectLocked();

            if (((ChannelInfo)this).N == 2)
            {
                extendedName = StartTlsOid;

                this.extendedValue = ByteConstants.DefaultKey;

                // tlsState must be 1 before the send, because OnDataArrived treats an extendedResp
                // as the StartTLS answer only in that state. Otherwise the reply would go to
                // NotifyExtendedResult.
                tlsState = 1;

                OnStateChanged(true);

                try
                {
                    SendOperation(10);
                }
                catch (ArchiveException ex)
                {
                    // Error 336 from the send is rethrown with a StartTLS-specific message. Other
                    // codes pass through unchanged.
                    if (ex.U() == 336)
                    {
                        throw new ArchiveException(336, "Explicit SSL Failed. Protocol Error.");
                    }

                    throw ex;
                }

                while (tlsState == 1)
                {
                    if (!this.Sb())
                    {
                        throw new ArchiveException(336, "Explicit SSL Failed. Protocol Error.");
                    }

                    this.fy();
                }
            }
        }

        internal override void ResetState()
        {
            base.ResetState();

            enk = 0;
        }

        /// <summary>
        /// Creates the pending marker from messageId before SendRequest increments it, so the
        /// marker's number equals the id of the message being sent. When the base's T is 0L, no
        /// marker exists and SendRequest returns right after sending.
        /// </summary>
        private void SendOperation(int request)
        {
            // The marker stays in ekq after the call. OnDataArrived uses it to filter messages
            // under IgnoreUnidentifiedPackets and sets its flag when the reply is handled.
            ekq = ((ComponentBase)this).T != 0L ? new NumberedFlag(messageId) : null;

            SendRequest(request, ekq);
        }

        /// <summary>
        /// Builds a message of the id, one operation body and an optional controls element. It
        /// sends the message, logs it with direction 0 and a hex dump, then waits on pending unless
        /// the request is an unbind or pending is null. OnDataArrived calls it with null for
        /// follow-up pages, so that path never blocks.
        /// </summary>
        private void SendRequest(int request, NumberedFlag pending)
        {
            TextBuilder log = new TextBuilder();

            // Controls from the previous exchange are dropped, so the response lists describe
            // replies to this request only.
            responseControlOids.Resize(0);
            responseControlValues.Resize(0);

            BerWriter message = new BerWriter();
            BerWriter body = new BerWriter();
            BerWriter list = new BerWriter();

            // messageId is stamped and then incremented, which is why each log call below passes
            // messageId - 1.
            message.tr(messageId++);

            switch (request)
            {
                case 1:
                    {
                        AppendOperation("bindRequest", messageId - 1, log);

                        AppendField(null, this.distinguishedName, log);
                        body.tr(protocolVersion);
                        body.tU(EncodeString(this.distinguishedName));

                        // GetResultCode holds the clamped AuthMechanism. 0 gives a simple bind
                        // carrying password. Otherwise 1 selects DIGEST-MD5, 2, 3 and 6 select
                        // GSS-SPNEGO, and 7 selects EXTERNAL.
                        if (GetResultCode() == 0)
                        {
                            AppendField("simple", null, log);
                            body.A(EncodeString(password), 128);
                        }
                        else
                        {
                            BerWriter mechanismData = new BerWriter();
                            string mechanism = null;

                            switch (GetResultCode())
                            {
                                case 1:
                                    mechanism = "DIGEST-MD5";
                                    AppendField("sasl DIGEST-MD5", null, log);
                                    break;
                                case 2:
                                case 3:
                                case 6:
                                    mechanism = "GSS-SPNEGO";
                                    AppendField("sasl GSS-SPNEGO", null, log);
                                    break;
                                case 7:
                                    mechanism = "EXTERNAL";
                                    // EXTERNAL always sends ByteConstants.DefaultKey as its token
                                    // and overwrites any token left from an earlier exchange.
                                    saslToken = ByteConstants.DefaultKey;
                                    AppendField("sasl EXTERNAL", null, log);
                                    break;
                            }

                            mechanismData.tU(EncodeString(mechanism));

                            // A token saved from a saslBindInProgress reply follows the mechanism
                            // name. This is how the next step of a multi-step SASL bind is sent
                            // after OnDataArrived stores the server's token.
                            if (saslToken != null)
                            {
                                mechanismData.tU(saslToken);
                                AppendField("saslToken", FormatToken(saslToken), log);
                            }

                            body.E(mechanismData.Ur(), 163);
                        }

                        body.m(96);
                    }
                    break;
                case 2:
                    {
                        AppendOperation("unbindRequest", messageId - 1, log);

                        body.tH(66);
                    }
                    break;
                case 3:
                    {
                        AppendOperation("searchRequest", messageId - 1, log);

                        AppendField(null, this.distinguishedName, log);
                        body.tU(EncodeString(this.distinguishedName));
                        body.tg(searchScope);
                        body.tg(derefAliases);
                        body.tr(sizeLimit);
                        body.tr(timeLimit);
                        // The flag written is the negation of returnValues, so setting
                        // returnValues to false asks for attribute types without their values.
                        body.tC(!this.returnValues);
                        // The filter text is encoded with EncodeString and parsed by FilterParser
                        // from offset 0, and the parsed result becomes the filter element.
                        byte[] filterBytes = EncodeString(searchFilter);
                        FilterParser filterParser = new FilterParser(filterBytes, 0);
                        body.tF(filterParser.BuildFilter());

                        AppendField("filter", searchFilter, log);

                        // A follow-up page requests the names saved in pagedAttributeNames,
                        // because attributes holds entry data from ParseAttributes by then.
                        if (continuingPage)
                        {
                            AppendField("size", pageSize + "", log);
                            AppendField("pageCookie", FormatToken(pageCookie), log);
                            for (int index = 0; index < pagedAttributeNames.Count; index++)
                            {
                                list.tU(EncodeString((string)pagedAttributeNames[index]));
                            }
                        }
                        else
                        {
                            for (int index = 0; index < GetAttributeCount(); index++)
                            {
                                list.tU(EncodeString(GetAttributeAt(index).GetName()));
                            }
                            // When paging is on, the names of this first request are saved for
                            // later pages. Clear runs first, so names from an earlier search do
                            // not carry over.
                            if (pageSize > 0)
                            {
                                AppendField("size", pageSize + "", log);
                                pagedAttributeNames.Clear();
                                for (int index = 0; index < GetAttributeCount(); index++)
                                {
                                    pagedAttributeNames.Add(GetAttributeAt(index).GetName());
                                }
                            }
                        }
                        list.Ut();
                        body.tF(list);

                        body.m(99);
                    }
                    break;
                case 4:
                    {
                        AppendOperation("modifyRequest", messageId - 1, log);

                        AppendField(null, this.distinguishedName, log);
                        body.tU(EncodeString(this.distinguishedName));
                        // Passing true makes BuildAttributeList wrap each attribute in a change
                        // element that carries the entry's GetValueKind.
                        body.tF(this.BuildAttributeList(true));

                        body.m(102);
                    }
                    break;
                case 5:
                    {
                        AppendOperation("modifyRDNRequest", messageId - 1, log);

                        AppendField(null, this.distinguishedName, log);
                        AppendField("newRDN", newRdn, log);

                        body.tU(EncodeString(this.distinguishedName));
                        body.tU(EncodeString(newRdn));
                        body.tC(deleteOldRdn);

                        if (newSuperior.Length != 0)
                        {
                            body.A(EncodeString(newSuperior), 128);
                        }

                        body.m(108);
                    }
                    break;
                case 6:
                    {
                        AppendOperation("addRequest", messageId - 1, log);

                        AppendField(null, this.distinguishedName, log);
                        body.tU(EncodeString(this.distinguishedName));
                        // Passing false writes each attribute without a change element.
                        body.tF(this.BuildAttributeList(false));

                        body.m(104);
                    }
                    break;
                case 7:
                    {
                        AppendOperation("delRequest", messageId - 1, log);

                        AppendField(null, this.distinguishedName, log);

                        body.A(EncodeString(this.distinguishedName), 74);
                    }
                    break;
                case 8:
                    {
                        AppendOperation("compareDNRequest", messageId - 1, log);

                        AppendField(null, this.distinguishedName, log);
                        // Only the first entry is used as the compare assertion: its name and its
                        // raw value bytes. With no entries, GetAttributeAt throws error 202 before
                        // anything is sent.
                        list.tU(EncodeString(GetAttributeAt(0).GetName()));
                        list.tU(GetValueBytes(GetAttributeAt(0), true));
                        list.Ut();

                        body.tU(EncodeString(this.distinguishedName));
                        body.tF(list);

                        body.m(110);
                    }
                    break;
                case 9:
                    {
                        AppendOperation("abandonRequest", messageId - 1, log);

                        AppendField("abandonMessageId", abandonMessageId + "", log);

                        body.q(abandonMessageId, 80);
                    }
                    break;
                case 10:
                    {
                        AppendOperation("extendedReq", messageId - 1, log);

                        body.m(119);
                        body.A(extendedName, 128);

                        // The value is added only when it is non-null and non-empty.
                        // DisconnectLocked sets ByteConstants.DefaultKey here before StartTLS.
                        if (this.extendedValue != null && this.extendedValue.Length > 0)
                        {
                            body.A(this.extendedValue, 129);
                        }
                    }
                    break;
            }

            message.tF(body);

            BerWriter controls = null;

            // Page and sort controls are attached only to searches. Both writers are added
            // together once either gives a nonzero C(), so a search can carry a paged control
            // alone, a sort control alone or both.
            if (request == 3 && (pageControl.C() != 0 || sortControl.C() != 0))
            {
                controls = new BerWriter();
                controls.tF(pageControl);
                controls.tF(sortControl);
            }

            // Controls from the RequestControls option go on every operation, searches included.
            // Each one is its OID, a false flag and, only when non-empty, its value.
            if (requestControlOids.Count > 0)
            {
                if (controls == null)
                {
                    controls = new BerWriter();
                }
                for (int index = 0; index < requestControlOids.Count; index++)
                {
                    BerWriter control = new BerWriter();
                    control.tU((byte[])requestControlOids[index]);
                    control.tC(false);
                    byte[] controlValue = (byte[])(requestControlValues[index]);
                    if (controlValue.Length > 0)
                    {
                        control.tU(controlValue);
                    }

                    control.Ut();
                    controls.tF(control);
                }
            }

            // The controls element is wrapped and added only when at least one control was built.
            // Otherwise the message has just the id and the body.
            if (controls != null)
            {
                controls.m(160);
                message.tF(controls);
            }

            message.Ut();

            byte[] packet = message.Ur();

            SendData(packet);

            NotifyMessage(0, log.E(), FormatHexDump(packet));

            // An unbind is never waited on. For other requests the loop runs until OnDataArrived
            // sets the marker's flag. If Sb() returns false first, the wait ends with error 336.
            if (request != 2 && pending != null)
            {
                while (!pending.GetFlag())
                {
                    if (!this.Sb())
                    {
                        throw new ArchiveException(336, "Protocol error.");
                    }

                    this.fy();
                }
            }
        }

        /// <summary>
        /// Lays out data as rows of 16 bytes. Each row has an offset column, one text cell per byte
        /// from StringHelper.yk, and a column showing the characters ' ' through '~' as themselves
        /// and every other byte as '.'. Rows are joined by CRLF with no trailing break, and empty
        /// data produces no row.
        /// </summary>
        private string FormatHexDump(byte[] data)
        {
            TextBuilder2 dump = new TextBuilder2();

            TextBuilder2 line = new TextBuilder2();

            int length = data.Length;

            // Rounds the length up to a multiple of 16 so the last row is padded. For example, 20
            // bytes give 32, which is two rows, the second with 4 byte cells followed by 12 blank
            // cells and 12 spaces in the character column.
            int padded = length % 16 == 0 ? length : length + (16 - length % 16);

            int offset = 0;

            while (offset < padded)
            {
                if (offset > 0)
                {
                    dump.byu("\r\n");
                }

                dump.byu(StringHelper.yk(offset, 4, true));
                dump.byu("  ");

                line.o(0);

                int column = 0;
                char ch;

                while (column < 16)
                {
                    // Columns past the real data get two spaces in place of the byte text, which
                    // keeps the character column aligned on the last row.
                    if (offset < length)
                    {
                        dump.byu(StringHelper.yk(data[offset], 1, true));

                        ch = data[offset] >= ' ' && data[offset] <= '~' ? (char)data[offset] : '.';
                    }
                    else
                    {
                        dump.byu("  ");

                        ch = ' ';
                    }

                    dump.byu(' ');
                    line.byu(ch);

                    column++;
                    offset++;
                }

                dump.byu("  ").byu(line.d());
            }

            string result = dump.d();
            return result;
        }

        /// <summary>
        /// Builds the log label for a result code in the form name(code). For example, 49 gives
        /// "invalidCredentials(49)". Codes not listed, such as 9 or 35, give "unknown(9)" and
        /// "unknown(35)".
        /// </summary>
        private string GetResultCodeName(int code)
        {
            string name = "";
            switch(code)
            {
                case 0:
                    name += "success(" + code + ")";
                    break;
                case 1:
                    name += "operationsError(" + code + ")";
                    break;
                case 2:
                    name += "protocolError(" + code + ")";
                    break;
                case 3:
                    name += "timeLimitExceeded(" + code + ")";
                    break;
                case 4:
                    name += "sizeLimitExceeded(" + code + ")";
                    break;
                case 5:
                    name += "compareFalse(" + code + ")";
                    break;
                case 6:
                    name += "compareTrue(" + code + ")";
                    break;
                case 7:
                    name += "authMethodNotSupported(" + code + ")";
                    break;
                case 8:
                    name += "strongerAuthRequired(" + code + ")";
                    break;
                case 10:
                    name += "referral(" + code + ")";
                    break;
                case 11:
                    name += "adminLimitExceeded(" + code + ")";
                    break;
                case 12:
                    name += "unavailableCriticalExtension(" + code + ")";
                    break;
                case 13:
                    name += "confidentialityRequired(" + code + ")";
                    break;
                case 14:
                    name += "saslBindInProgress(" + code + ")";
                    break;
                case 16:
                    name += "noSuchAttribute(" + code + ")";
                    break;
                case 17:
                    name += "undefinedAttributeType(" + code + ")";
                    break;
                case 18:
                    name += "inappropriateMatching(" + code + ")";
                    break;
                case 19:
                    name += "constraintViolation(" + code + ")";
                    break;
                case 20:
                    name += "attributeOrValueExists(" + code + ")";
                    break;
                case 21:
                    name += "invalidAttributeSyntax(" + code + ")";
                    break;
                case 32:
                    name += "noSuchObject(" + code + ")";
                    break;
                case 33:
                    name += "aliasProblem(" + code + ")";
                    break;
                case 34:
                    name += "invalidDNSyntax(" + code + ")";
                    break;
                case 36:
                    name += "aliasDereferencingProblem(" + code + ")";
                    break;
                case 48:
                    name += "inappropriateAuthentication(" + code + ")";
                    break;
                case 49:
                    name += "invalidCredentials(" + code + ")";
                    break;
                case 50:
                    name += "insufficientAccessRights(" + code + ")";
                    break;
                case 51:
                    name += "busy(" + code + ")";
                    break;
                case 52:
                    name += "unavailable(" + code + ")";
                    break;
                case 53:
                    name += "unwillingToPerform(" + code + ")";
                    break;
                case 54:
                    name += "loopDetect(" + code + ")";
                    break;
                case 64:
                    name += "namingViolation(" + code + ")";
                    break;
                case 65:
                    name += "objectClassViolation(" + code + ")";
                    break;
                case 66:
                    name += "notAllowedOnNonLeaf(" + code + ")";
                    break;
                case 67:
                    name += "notAllowedOnRDN(" + code + ")";
                    break;
                case 68:
                    name += "entryAlreadyExists(" + code + ")";
                    break;
                case 69:
                    name += "objectClassModsProhibited(" + code + ")";
                    break;
                case 71:
                    name += "affectsMultipleDSAs(" + code + ")";
                    break;
                case 80:
                    name += "other(" + code + ")";
                    break;
                default:
                    name += "unknown(" + code + ")";
                    break;
            }
            return name;
        }

        /// <summary>
        /// Converts token or cookie bytes into text for log fields only. The result is never parsed
        /// back.
        /// </summary>
        private string FormatToken(byte[] data)
        {
            BerBuffer encoder = new BerBuffer(null, new object());
            encoder.C(data);
            encoder.m(8);
            encoder.Ky(2);
            string text = StringHelper.rG(encoder.beM());

            return text;
        }

        /// <summary>
        /// Starts a log line with the operation name and message id, for example "searchRequest(5)"
        /// for the fifth request.
        /// </summary>
        private void AppendOperation(string operationName, int id, TextBuilder log)
        {
            log.q(operationName + "(" + id + ")");
        }

        /// <summary>
        /// Appends one field in one of three shapes: a space and the quoted value, a space and the
        /// bare name, or a space and name="value" when both are given. Callers pass null for the
        /// part they leave out, and nothing is written when neither part applies. For example,
        /// ("filter", "(cn=x)") appends  filter="(cn=x)".
        /// </summary>
        private void AppendField(string name, string value, TextBuilder log)
        {
            if (StringHelper.yC(name) && StringHelper.yC(value))
            {
                return;
            }

            if (StringHelper.yC(name) && !StringHelper.yC(value))
            {
                log.q(" \"" + value + "\"");
            }
            else if (!StringHelper.yC(name) && StringHelper.yC(value))
            {
                log.q(" " + name);
            }
            else
            {
                log.q(" " + name + "=\"" + value + "\"");
            }
        }

        /// <summary>
        /// Groups the flat entry list into attributes. A named entry opens a new attribute, and
        /// each entry, named or not, adds its raw value. For example, ("cn","a"), ("","b"),
        /// ("sn","c") become cn with [a, b] and sn with [c]. With modify true, each attribute is
        /// wrapped with its change kind. The first entry is expected to have a name, because the
        /// writers are created only at a named entry.
        /// </summary>
        private BerWriter BuildAttributeList(bool modify)
        {
            BerWriter list = new BerWriter();
            BerWriter attribute = null;
            BerWriter change, values = null;

            int changeKind = -1, index = 0;

            // The loop runs one step past the last index so the attribute still open at the end
            // gets flushed. An empty list therefore gives an empty result.
            while (index <= GetAttributeCount())
            {
                if (index == GetAttributeCount() || GetAttributeAt(index).GetName().Length > 0)
                {
                    // values is still null at the first named entry, so nothing is flushed until a
                    // second name or the end is reached.
                    if (values != null)
                    {
                        values.UU();
                        attribute.tF(values);
                        attribute.Ut();

                        // changeKind stays -1 when building an add, so the attribute is written
                        // directly without a change wrapper.
                        if (changeKind != -1)
                        {
                            change = new BerWriter();
                            change.q(changeKind, 10);
                            change.tF(attribute);
                            change.Ut();
                            list.tF(change);
                        }
                        else
                        {
                            list.tF(attribute);
                        }
                    }

                    attribute = new BerWriter();
                    values = new BerWriter();

                    // At the end position new writers are created but never filled, because there
                    // is no entry to read.
                    if (index < GetAttributeCount())
                    {
                        attribute.tU(EncodeString(GetAttributeAt(index).GetName()));
                        changeKind = modify ? GetAttributeAt(index).GetValueKind() : -1;
                    }
                }

                if (index < GetAttributeCount())
                {
                    byte[] value = GetValueBytes(GetAttributeAt(index), true);

                    // Under operation 4, a change of kind 1 leaves out null or empty values, so
                    // that attribute is sent with an empty value set.
                    if (!(operation == 4 && changeKind == 1 && (value == null || !(value.Length > 0))))
                    {
                        values.tU(value);
                    }
                }

                index++;
            }

            list.Ut();

            BerWriter result = list;
            return result;
        }

        /// <summary>
        /// Replaces attributes with the flattened attributes of one entry. The first value of each
        /// attribute is stored under its name, and each further value is stored under an empty
        /// name. For example, cn [x, y] and sn [z] become ("cn",x), ("",y), ("sn",z).
        /// </summary>
        private void ParseAttributes(BerWriter attributePack)
        {
            attributes = new ItemList();

            for (int index = 0; ; index++)
            {
                BerWriter attribute = attributePack.v(index, 447);
                byte[] firstValue;
                int valueIndex;
                byte[] value;

                // Reading stops at the first index where v returns null.
                if (attribute == null)
                {
                    break;
                }

                BerWriter values = attribute.C(1);

                // An attribute with no values keeps ByteConstants.DefaultKey as its first value,
                // because the exception from o(0) is swallowed.
                firstValue = ByteConstants.DefaultKey;

                try
                {
                    firstValue = values.o(0);
                }
                catch (ArchiveException)
                {
                }

                // The cap counts stored entries. With maxAttributes 2 the example keeps ("cn",x)
                // and ("",y) and drops sn, while the loops still read every attribute.
                if (maxAttributes == -1 || attributes.Count < maxAttributes)
                {
                    attributes.Add(new AttributeValue(this, DecodeValue(attribute.o(0)), firstValue, 0));
                }

                for (valueIndex = 1; ; )
                {
                    value = values.I(valueIndex++, 447);

                    if (value == null)
                    {
                        break;
                    }

                    if (maxAttributes == -1 || attributes.Count < maxAttributes)
                    {
                        attributes.Add(new AttributeValue(this, "", value, 0));
                    }
                }
            }
        }

        /// <summary>
        /// Throws error 202 for an index outside 0 to count - 1, through CheckAttributeIndex.
        /// </summary>
        public AttributeValue GetAttributeAt(int index)
        {
            CheckAttributeIndex(index);

            AttributeValue attribute = (AttributeValue)attributes[index];
            return attribute;
        }

        internal void CheckAttributeIndex(int index)
        {
            if (index < 0 || index >= attributes.Count)
            {
                throw new ArchiveException(202, "Invalid LDAPAttributeIndex.");
            }
        }

        public int GetAttributeCount()
        {
            int count = attributes.Count;
            return count;
        }

        /// <summary>
        /// The DN serves as the bind name, search base and target of modify, add, delete, compare
        /// and modify-RDN. Null becomes "".
        /// </summary>
        public void SetBaseDn(string dn)
        {
            this.distinguishedName = dn != null ? dn : "";
        }

        /// <summary>
        /// Clamps the mechanism to 0, 1, 2, 3, 6 or 7. Anything else, including 4, 5 or a negative
        /// number, becomes 0, which SendRequest encodes as a simple bind.
        /// </summary>
        public override void SetResultCode(int mechanism)
        {
            if (!(mechanism == 6 || mechanism == 7 || (mechanism >= 0 && mechanism < 4)))
            {
                mechanism = 0;
            }

            base.SetResultCode(mechanism);
        }

        /// <summary>
        /// Returns "UTF-8" for protocol version 3 and above. Otherwise it returns the name from
        /// base.J.p(), matching the split in EncodeString and DecodeValue.
        /// </summary>
        public override string GetEncodingName()
        {
            string encoding;

            if (protocolVersion >= 3)
            {
                encoding = "UTF-8";
            }
            else
            {
                encoding = base.J.p();
            }

            return encoding;
        }

        public void SetDerefAliases(int value)
        {
            derefAliases = value;
        }

        public void SetReturnValues(bool value)
        {
            this.returnValues = value;
        }

        public void SetSearchScope(int value)
        {
            searchScope = value;
        }

        public void SetTimeLimit(int value)
        {
            timeLimit = value;
        }

        public void SetSizeLimit(int value)
        {
            sizeLimit = value;
        }

        /// <summary>
        /// Returns the value from Su(). DisconnectLocked treats a null or empty result as no server
        /// name.
        /// </summary>
        public string GetServerName()
        {
            string server = Su();
            return server;
        }

        public void SetEncoding(string value)
        {
            this.fD(value);
        }

        /// <summary>
        /// Reads tokens in pairs of OID and value. A value is converted by the BerBuffer and
        /// stored, and the OIDs are stored as bytes. A trailing OID without a value gets
        /// ByteConstants.DefaultKey. For example, "1.2.3 abc 4.5.6" gives two controls, the second
        /// with the default value. Both lists are emptied first, so the spec replaces any earlier
        /// set.
        /// </summary>
        public void ParseControls(string spec, ItemList oids, ItemList values)
        {
            PathSegment tokens = new PathSegment(spec);
            BerBuffer encoder = new BerBuffer(null, ((ByteConstants)this).P);

            encoder.m(8);
            oids.Resize(0);
            values.Resize(0);

            while (tokens.p())
            {
                string oid = tokens.g();

                byte[] value = ByteConstants.DefaultKey;

                if (tokens.p())
                {
                    encoder.I(StringHelper.wr(tokens.g()));
                    encoder.Ky(1);
                    value = encoder.beJ();
                }

                oids.Add(StringHelper.wr(oid));
                values.Add(value);
            }
        }

        /// <summary>
        /// This is the inverse of ParseControls: each OID is followed by its value encoded back, or
        /// "-" when the value is empty. Controls are separated by a space.
        /// </summary>
        public string FormatControls(ItemList oids, ItemList values)
        {
            TextBuilder2 text = new TextBuilder2();
            BerBuffer encoder = new BerBuffer(null, ((ByteConstants)this).P);

            encoder.m(8);

            for (int index = 0; index < oids.Count; index++)
            {
                if (index > 0)
                {
                    text.byu(' ');
                }
                encoder.C((byte[])values[index]);
                encoder.Ky(2);

                text.byu(StringHelper.rG((byte[])oids[index]));
                text.byu(' ');

                byte[] decoded = encoder.beM();
                string valueText = decoded.Length > 0 ? StringHelper.rG(decoded) : "-";
                text.byu(valueText);
            }

            string result = text.d();
            return result;
        }

        /// <summary>
        /// Builds the sort control from a spec of keys. A leading "-" reverses a key, and "/"
        /// separates the attribute from a matching rule. For example, "-cn/ruleA sn" gives cn
        /// reversed with ruleA, then sn in normal order. An empty spec leaves sortControl empty, so
        /// searches carry no sort control.
        /// </summary>
        public void ParseControlSpec(string spec)
        {
            sortControl = new BerWriter();
            sortSpec = StringHelper.C(spec);

            if (sortSpec.Length == 0)
            {
                return;
            }

            PathSegment tokens = new PathSegment(StringHelper.C(sortSpec));
            BerWriter keys = new BerWriter();

            while (tokens.p())
            {
                string matchingRule = null;
                string key = tokens.g();
                bool reverse = key.StartsWith("-", System.StringComparison.Ordinal);

                if (reverse)
                {
                    key = StringHelper.ss(key, 1);
                }

                // Only the first "/" splits the key, and everything after it, including further
                // slashes, becomes the matching rule.
                int slash = key.IndexOf("/", System.StringComparison.Ordinal);

                if (slash != -1)
                {
                    matchingRule = StringHelper.ss(key, slash + 1);
                    key = StringHelper.yN(key, 0, slash);
                }

                BerWriter sortKey = new BerWriter();

                // Key and rule names are converted with base.J.v, not with EncodeString, so they
                // do not follow the protocolVersion split.
                sortKey.tU(base.J.v(key));

                if (matchingRule != null)
                {
                    sortKey.A(base.J.v(matchingRule), 128);
                }

                sortKey.B(reverse, 129);
                sortKey.Ut();
                keys.tF(sortKey);
            }

            keys.Ut();

            sortControl.tU(SortControlOid);
            sortControl.tC(false);
            sortControl.tU(keys.Ur());
            sortControl.Ut();
        }

        /// <summary>
        /// Rebuilds pageControl from pageSize and the current pageCookie. With pageSize 0 it stays
        /// an empty writer. SendRequest and OnDataArrived read that empty state, through C(), as
        /// paging being off.
        /// </summary>
        internal void BuildPageControl()
        {
            pageControl = new BerWriter();

            if (pageSize == 0)
            {
                return;
            }

            BerWriter pagedValue = new BerWriter();

            pagedValue.tr(pageSize);
            pagedValue.tU(pageCookie);
            pagedValue.Ut();

            pageControl.tU(PagedResultsOid);
            pageControl.tC(false);
            pageControl.tU(pagedValue.Ur());
            pageControl.Ut();
        }

        /// <summary>
        /// Resets the cookie so a new page size always starts from the first page. The control is
        /// rebuilt at once.
        /// </summary>
        public void SetPageSize(int size)
        {
            pageSize = size;
            pageCookie = ByteConstants.DefaultKey;

            this.BuildPageControl();
        }

        /// <summary>
        /// Gives the bracketed description used when a reply carries none. Unlisted codes give "",
        /// including 10 to 14 and 71, which GetResultCodeName does name. Code 35 appears here but
        /// not in GetResultCodeName.
        /// </summary>
        internal static string GetResultText(int code)
        {
            string text;

            switch (code)
            {
                case 0:
                    text = "[ok]";
                    break;
                case 1:
                    text = "[operations error]";
                    break;
                case 2:
                    text = "[protocol error]";
                    break;
                case 3:
                    text = "[time limit exceeded]";
                    break;
                case 4:
                    text = "[size limit exceeded]";
                    break;
                case 5:
                    text = "[false]";
                    break;
                case 6:
                    text = "[true]";
                    break;
                case 7:
                    text = "[auth method not supported]";
                    break;
                case 8:
                    text = "[strong auth required]";
                    break;
                case 16:
                    text = "[no such attribute]";
                    break;
                case 17:
                    text = "[undefined attribute type]";
                    break;
                case 18:
                    text = "[inappropriate matching]";
                    break;
                case 19:
                    text = "[constraint violation]";
                    break;
                case 20:
                    text = "[attribute or value exists]";
                    break;
                case 21:
                    text = "[invalid attribute syntax]";
                    break;
                case 32:
                    text = "[no such object]";
                    break;
                case 33:
                    text = "[alias problem]";
                    break;
                case 34:
                    text = "[invalid dn syntax]";
                    break;
                case 35:
                    text = "[is leaf]";
                    break;
                case 36:
                    text = "[alias dereferencing problem]";
                    break;
                case 48:
                    text = "[inappropriate authentication]";
                    break;
                case 49:
                    text = "[invalid credentials]";
                    break;
                case 50:
                    text = "[insufficient access rights]";
                    break;
                case 51:
                    text = "[busy]";
                    break;
                case 52:
                    text = "[unavailable]";
                    break;
                case 53:
                    text = "[unwilling to perform]";
                    break;
                case 54:
                    text = "[loop detect]";
                    break;
                case 64:
                    text = "[naming violation]";
                    break;
                case 65:
                    text = "[object class violation]";
                    break;
                case 66:
                    text = "[not allowed on non leaf]";
                    break;
                case 67:
                    text = "[not allowed on rdn]";
                    break;
                case 68:
                    text = "[entry already exists]";
                    break;
                case 69:
                    text = "[object class mods prohibited]";
                    break;
                case 80:
                    text = "[other]";
                    break;
                default:
                    text = "";
                    break;
            }

            return text;
        }

        /// <summary>
        /// Walks the controls by index until fetching one throws, which ends the method. A
        /// paged-results control updates pageCookie and stays out of the response lists while
        /// pageControl is non-empty. Other controls, and the paged control when paging is off, are
        /// added as OID and value. A failure inside one control skips only that control.
        /// </summary>
        internal void ParseResponseControls(BerWriter controls)
        {
            BerWriter control;
            BerWriter value = null;
            byte[] oid, data;

            for (int index = 0; ; index++)
            {
                int position;

                try
                {
                    control = controls.C(index);
                    oid = control.o(0);
                    position = 1;

                    try
                    {
                        value = control.C(position);
                    }
                    catch (ArchiveException)
                    {
                    }

                    // When the element at position 1 gives C() of 1, the value is taken from
                    // position 2 instead.
                    if (value != null && value.C() == 1)
                    {
                        try
                        {
                            value = control.C(++position);
                        }
                        catch (ArchiveException)
                        {
                        }
                    }

                    // A control without a value element is stored with ByteConstants.DefaultKey as
                    // its data.
                    data = value != null ? control.o(position) : ByteConstants.DefaultKey;
                }
                catch (ArchiveException)
                {
                    return;
                }

                try
                {
                    // The paged cookie is the second element of the control's value. It is stored
                    // before the decision to keep the control out of the lists, so the next
                    // BuildPageControl uses it.
                    if (ByteBuffer.ContentEquals(oid, PagedResultsOid))
                    {
                        value.l();

                        pageCookie = value.o(1);

                        if (pageControl.C() != 0)
                        {
                            continue;
                        }
                    }

                    responseControlOids.Add(oid);
                    responseControlValues.Add(data);
                }
                catch (ArchiveException)
                {
                }
            }
        }

        /// <summary>
        /// Clears referrals, then reads URLs by index until o throws, and the outer catch ends the
        /// loop. Only searchResRef (115) reports each URL through NotifySearchDone, and also
        /// through NotifyEntry when notifyReferralEntries is set. Result replies only fill the
        /// list.
        /// </summary>
        private void ParseReferrals(int responseType, BerWriter urls, int id)
        {
            try
            {
                referrals.Clear();

                for (int index = 0; ; index++)
                {
                    string url = DecodeValue(urls.o(index));
                    referrals.Add(new TextValue(url));

                    if (responseType == 115)
                    {
                        NotifySearchDone(id, url);
                        if (notifyReferralEntries)
                        {
                            NotifyEntry(id, url);
                        }
                    }
                }
            }
            catch (ArchiveException) { }
        }

        /// <summary>
        /// When the attribute holds a string, it is encoded with the current protocolVersion rules
        /// and written back as the attribute's raw bytes and context, so this call changes the
        /// AttributeValue. raw picks GetRawBytes, otherwise GetEncodedBytes.
        /// </summary>
        public byte[] GetValueBytes(AttributeValue value, bool raw)
        {
            if (value.GetStringValue() != null)
            {
                byte[] encoded = EncodeString(value.GetStringValue());

                value.SetRawBytes(encoded);
                value.SetContext(this);
            }

            byte[] bytes = raw ? value.GetRawBytes() : value.GetEncodedBytes();

            return bytes;
        }

        /// <summary>
        /// Version 3 and above decode with StringHelper.rO, and earlier versions with rf. This
        /// mirrors EncodeString.
        /// </summary>
        public string DecodeValue(byte[] data)
        {
            string text;

            if (protocolVersion >= 3)
            {
                text = StringHelper.rO(data);
            }
            else
            {
                text = StringHelper.rf(data);
            }

            return text;
        }

        /// <summary>
        /// Used for DNs, filters, attribute names and passwords, so changing protocolVersion
        /// changes how all of them are written.
        /// </summary>
        public byte[] EncodeString(string text)
        {
            byte[] bytes;

            if (protocolVersion >= 3)
            {
                bytes = StringHelper.wC(text);
            }
            else
            {
                bytes = StringHelper.rZ(text);
            }

            return bytes;
        }

        public bool IsFriendlyGuidEnabled()
        {
            bool enabled = this.friendlyGuid;
            return enabled;
        }

        public void SetFriendlyGuid(bool value)
        {
            this.friendlyGuid = value;
        }

        public bool IsFriendlySidEnabled()
        {
            bool enabled = friendlySid;
            return enabled;
        }

        public void SetFriendlySid(bool value)
        {
            friendlySid = value;
        }

        /// <summary>
        /// Appends data to receiveBuffer, then handles the messages it holds one at a time.
        /// Handling happens in three passes per message: a log name, the result or entry fields,
        /// and finally controls and paging. Each message is logged with direction 1. An
        /// ArchiveException stops the batch and goes to cM.
        /// </summary>
        public override void OnDataArrived(byte[] data, bool last)
        {
            receiveBuffer.U(data);

            try
            {
                while (receiveBuffer.H())
                {
                    // When tU() is false, the method returns with the remaining messages still
                    // buffered, and the receiveBuffer.F() call at the end is skipped.
                    if (!this.tU())
                    {
                        return;
                    }

                    BerWriter message = receiveBuffer.A();

                    // The message id is element 0 and the protocol operation is element 1.
                    int id = message.g(0);

                    // With IgnoreUnidentifiedPackets on, a message is dropped when a request is
                    // pending and either its id differs from the pending message id or that
                    // request has already completed. The loop then moves on to any messages still
                    // buffered behind it.
                    if (ignoreUnidentifiedPackets && ekq != null && (ekq.GetNumber() != id || ekq.GetFlag()))
                    {
                        continue;
                    }

                    BerWriter response = message.C(1);

                    int responseType = response.C();

                    TextBuilder log = new TextBuilder();

                    // The types 98, 99, 102, 104, 106, 108 and 110 get no log name here. The
                    // second switch does not list them either, so they are treated as an unknown
                    // response type.
                    switch (responseType)
                    {
                        case 97:
                            AppendOperation("bindResponse", id, log);
                            break;
                        case 103:
                            AppendOperation("modifyResponse", id, log);
                            break;
                        case 105:
                            AppendOperation("addResponse", id, log);
                            break;
                        case 107:
                            AppendOperation("delResponse", id, log);
                            break;
                        case 109:
                            AppendOperation("modifyRDNResponse", id, log);
                            break;
                        case 111:
                            AppendOperation("compareDNResponse", id, log);
                            break;
                        case 101:
                            AppendOperation("searchResDone", id, log);
                            break;
                        case 115:
                            AppendOperation("searchResRef", id, log);
                            break;
                        case 100:
                            AppendOperation("searchResEntry", id, log);
                            break;
                        case 120:
                            AppendOperation("extendedResp", id, log);
                            break;
                        case 98: break;
                        case 99: break;
                        case 102: break;
                        case 104: break;
                        case 106: break;
                        case 108: break;
                        case 110: break;
                    }

                    // Result replies share one layout: code, matched DN, description and optional
                    // referrals. A missing description is replaced by the bracketed text from
                    // GetResultText.
                    switch (responseType)
                    {
                        case 97:
                        case 101:
                        case 103:
                        case 105:
                        case 107:
                        case 109:
                        case 111:
                            {
                                lastResultCode = response.g(0);
                                AppendField(this.GetResultCodeName(lastResultCode), null, log);

                                matchedDn = DecodeValue(response.o(1));
                                AppendField(null, matchedDn, log);

                                resultDescription = DecodeValue(response.o(2));

                                if (resultDescription.Length == 0)
                                {
                                    resultDescription = GetResultText(lastResultCode);
                                }
                                else
                                {
                                    AppendField("desc", resultDescription, log);
                                }

                                // Result 14 keeps the server's SASL data for the next bindRequest
                                // and sets the marker's flag so the waiting SendRequest returns.
                                // No result notification is sent for this step.
                                if (lastResultCode == 14)
                                {
                                    saslToken = response.o(3);
                                    AppendField("saslToken", FormatToken(saslToken), log);

                                    if (ekq != null)
                                    {
                                        ekq.SetFlag(true);
                                    }
                                }
                                else
                                {
                                    // Any exception while reading referrals, including a reply
                                    // that has none, is swallowed so the result is still reported.
                                    try
                                    {
                                        ParseReferrals(101, response.C(3), id);
                                    }
                                    catch (System.Exception)
                                    {
                                    }

                                    // searchResDone is completed by the third switch, which
                                    // handles paging. Every other result type is reported through
                                    // NotifyBindResult, has its referrals reset and ends the wait.
                                    if (responseType != 101)
                                    {
                                        NotifyBindResult(id, matchedDn, lastResultCode, resultDescription);

                                        referrals = new ItemList();

                                        if (ekq != null)
                                        {
                                            ekq.SetFlag(true);
                                        }
                                    }
                                }
                            }
                            break;
                        case 115:
                            ParseReferrals(115, response, id);
                            break;
                        case 100:
                            {
                                matchedDn = DecodeValue(response.o(0));
                                AppendField(null, matchedDn, log);

                                BerWriter attributePack = response.C(1);
                                ParseAttributes(attributePack);

                                // The typed notifications look attributes up by exact name, so any
                                // attribute missing from the entry is passed as "".
                                if (operation == 11)
                                {
                                    NotifyUserFound(GetAttribute("name"), GetAttribute("description"), GetAttribute("distinguishedName"));
                                }
                                else if (operation == 12)
                                {
                                    NotifyGroupFound(GetAttribute("name"), GetAttribute("description"), GetAttribute("lastLogon"), GetAttribute("memberOf"), GetAttribute("distinguishedName"));
                                }
                                else if (operation == 13)
                                {
                                    string logonCountText = GetAttribute("logonCount");
                                    // An empty logonCount becomes 0. Any other text is parsed as
                                    // an int.
                                    int logonCount = logonCountText == "" ? 0 : int.Parse(logonCountText);
                                    NotifyComputerFound(GetAttribute("name"), GetAttribute("operatingSystem"), GetAttribute("lastLogon"), logonCount, GetAttribute("distinguishedName"));
                                }
                                else if (!suppressEntries)
                                {
                                    NotifyEntry(id, matchedDn);
                                }
                            }
                            break;
                        case 120:
                            {
                                lastResultCode = response.g(0);
                                AppendField(this.GetResultCodeName(lastResultCode), null, log);

                                matchedDn = DecodeValue(response.o(1));
                                AppendField(null, matchedDn, log);

                                resultDescription = DecodeValue(response.o(2));

                                if (resultDescription.Length == 0)
                                {
                                    resultDescription = GetResultText(lastResultCode);
                                }
                                else
                                {
                                    AppendField("desc", resultDescription, log);
                                }

                                try
                                {
                                    extendedName = response.o(3);
                                }
                                catch (ArchiveException)
                                {
                                    extendedName = ByteConstants.DefaultKey;
                                }

                                try
                                {
                                    this.extendedValue = response.o(4);
                                }
                                catch (ArchiveException)
                                {
                                    this.extendedValue = ByteConstants.DefaultKey;
                                }

                                // In StartTLS mode the reply must carry no name or the StartTLS
                                // OID. A non-zero code reports the server code through ct. On
                                // success, mV() runs and tlsState moves to 2, which ends the wait
                                // in DisconnectLocked.
                                if (tlsState == 1)
                                {
                                    if (!(extendedName.Length == 0 || ByteBuffer.ContentEquals(extendedName, StartTlsOid)))
                                    {
                                        ct(new ArchiveException(336, "Protocol error."));
                                    }
                                    else if (lastResultCode != 0)
                                    {
                                        string errorText = "Cannot establish secure connection. Server error code [" + lastResultCode + "]";
                                        ct(new ArchiveException(336, errorText));
                                    }
                                    else
                                    {
                                        this.mV();

                                        tlsState = 2;
                                    }

                                    // Name and value are reset so the StartTLS request data is not
                                    // reused by a later extended request.
                                    extendedName = this.extendedValue = ByteConstants.DefaultKey;
                                }
                                else
                                {
                                    // Outside StartTLS, the reply name is converted to text with
                                    // base.J.B, and the raw value is passed through.
                                    NotifyExtendedResult(id, matchedDn, lastResultCode, resultDescription, base.J.B(extendedName), this.extendedValue);
                                }

                                if (ekq != null)
                                {
                                    ekq.SetFlag(true);
                                }
                            }
                            break;
                        // An unknown response type records code 336 with a description, reports it
                        // through ct and passes ekk to cM.
                        default:
                            {
                                lastResultCode = 336;
                                resultDescription = "unknown response type: " + response.C() + ".";
                                AppendField(resultDescription, null, log);
                                ct(new ArchiveException(336, "LDAP protocol error. " + resultDescription));

                                cM(ekk);
                            }
                            break;
                    }

                    // Response controls are read for result replies. Entries, referrals and
                    // extended responses are not scanned, and a missing controls element is
                    // ignored.
                    switch (responseType)
                    {
                        case 97:
                        case 103:
                        case 105:
                        case 107:
                        case 109:
                        case 111:
                            try
                            {
                                ParseResponseControls(message.C(2));
                            }
                            catch (ArchiveException) { }
                            break;
                        case 101:
                            {
                                // The cookie is reset before the controls are read, so a
                                // searchResDone without a paged control ends paging.
                                pageCookie = ByteConstants.DefaultKey;

                                try
                                {
                                    ParseResponseControls(message.C(2));
                                }
                                catch (ArchiveException) { }

                                if (pageCookie.Length > 0)
                                {
                                    AppendField("pageCookie", FormatToken(pageCookie), log);

                                    // The one-element array lets the listener stop paging by
                                    // setting cancel[0] during NotifyPageResult.
                                    bool[] cancel = new bool[] { false };
                                    NotifyPageResult(id, matchedDn, lastResultCode, resultDescription, cancel);

                                    // Follow-up pages are sent with a null marker, so this loop
                                    // does not block, and the replies come back through
                                    // OnDataArrived. If the server returns cookies on the first
                                    // two searchResDone and none on the third, two resends happen,
                                    // and only the third reply calls NotifyResult and sets the
                                    // flag.
                                    if (pageControl.C() != 0 && !cancel[0])
                                    {
                                        this.BuildPageControl();

                                        try
                                        {
                                            // The finally block resets continuingPage even when
                                            // the send throws, so a later search uses the current
                                            // attributes.
                                            continuingPage = true;
                                            SendRequest(3, null);
                                        }
                                        finally
                                        {
                                            continuingPage = false;
                                        }
                                    }
                                    else
                                    {
                                        // When paging is off or was cancelled, the wait ends here
                                        // without a NotifyResult call.
                                        if (ekq != null)
                                        {
                                            ekq.SetFlag(true);
                                        }
                                    }
                                }
                                else
                                {
                                    NotifyResult(id, matchedDn, lastResultCode, resultDescription);

                                    // Rebuilding with the reset cookie returns the page control to
                                    // its first-page form for the next search.
                                    this.BuildPageControl();

                                    referrals = new ItemList();

                                    if (ekq != null)
                                    {
                                        ekq.SetFlag(true);
                                    }
                                }
                            }
                            break;
                        case 102: break;
                        case 104: break;
                        case 106: break;
                        case 108: break;
                        case 110: break;
                    }

                    // The log text collected by the three switches is sent with a hex dump of the
                    // whole message.
                    NotifyMessage(1, log.E(), FormatHexDump(message.fsm));
                }
            }
            catch (ArchiveException ex)
            {
                // An exception stops handling of this batch. Messages already taken out of
                // receiveBuffer are not revisited.
                cM(ex);
            }

            receiveBuffer.F();
        }

        public override void OnNotice(int code, string text)
        {
            if (listener != null)
            {
                listener.ta(code, text);
            }
        }

        /// <summary>
        /// The detail text is not forwarded to the listener.
        /// </summary>
        public override void OnAlert(string host, int port, string text, string detail)
        {
            if (listener != null)
            {
                listener.QO(host, port, text);
            }
        }

        public override void OnInfo(int code, string text)
        {
            if (listener != null)
            {
                listener.ty(code, text);
            }
        }

        public override void OnMessage(int code, string text)
        {
            if (listener != null)
            {
                listener.tG(code, text);
            }
        }

        /// <summary>
        /// Called for every result type except searchResDone, so modify, add, delete, modify-RDN
        /// and compare results arrive here as well as bind results.
        /// </summary>
        public void NotifyBindResult(int id, string dn, int code, string description)
        {
            if (listener != null)
            {
                listener.Ry(id, dn, code, description);
            }
        }

        public void NotifyEntry(int id, string dn)
        {
            if (listener != null)
            {
                listener.tt(id, dn);
            }
        }

        public void NotifySearchDone(int id, string url)
        {
            if (listener != null)
            {
                listener.tJ(id, url);
            }
        }

        public void NotifyResult(int id, string dn, int code, string description)
        {
            if (listener != null)
            {
                listener.RG(id, dn, code, description);
            }
        }

        /// <summary>
        /// The listener can set cancel[0] to stop OnDataArrived from requesting the next page.
        /// </summary>
        public void NotifyPageResult(int id, string dn, int code, string description, bool[] cancel)
        {
            if (listener != null)
            {
                listener.eM(id, dn, code, description, cancel);
            }
        }

        public void NotifyExtendedResult(int id, string dn, int code, string description, string name, byte[] value)
        {
            if (listener != null)
            {
                listener.bR(id, dn, code, description, name, value);
            }
        }

        /// <summary>
        /// direction is 0 for sent messages and 1 for received ones.
        /// </summary>
        public void NotifyMessage(int direction, string description, string dump)
        {
            if (listener != null)
            {
                listener.Qi(direction, description, dump);
            }
        }

        public void NotifyUserFound(string name, string description, string dn)
        {
            if (listener != null)
            {
                listener.QP(name, description, dn);
            }
        }

        public void NotifyGroupFound(string name, string description, string lastLogon, string memberOf, string dn)
        {
            if (listener != null)
            {
                listener.ek(name, description, lastLogon, memberOf, dn);
            }
        }

        public void NotifyComputerFound(string name, string operatingSystem, string lastLogon, int logonCount, string dn)
        {
            if (listener != null)
            {
                listener.eL(name, operatingSystem, lastLogon, logonCount, dn);
            }
        }

        #region Private members
        /// <summary>
        /// The OIDs are held as bytes and compared with ByteBuffer.ContentEquals against the OIDs
        /// of response controls and of the extendedResp name.
        /// </summary>
        private static byte[] PagedResultsOid = StringHelper.wr("1.2.840.113556.1.4.319");
        private static byte[] SortControlOid = StringHelper.wr("1.2.840.113556.1.4.473");
        private static byte[] StartTlsOid = StringHelper.wr("1.3.6.1.4.1.1466.20037");
        #endregion
    }
}
