/*
 * Builds and sends syslog packets in the RFC 3164 or RFC 5424 layout, and parses incoming packets
 * back into facility, severity, timestamp, host and message. UDP goes through the base transport
 * and TCP goes through a ChannelCoordinator. Outgoing RFC 5424 header fields and structured-data
 * elements are staged through ApplySetting, consumed by SendMessage and then cleared, so they must
 * be set again before each send. Receive detects the layout, fills the received fields, hands the
 * result to RaiseMessage for the owning SyslogSenderBase, and clears those fields afterwards.
 * ApplySetting and Receive both write the version field that SendMessage reads. SetUseTcp must be
 * called with true before any SSL setter, and neither can change while IsActive is true.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Archiving {
    /// <summary>
/// Syslog client that sends and receives RFC 3164 and RFC 5424 messages over UDP or TCP.
/// </summary>
internal sealed class SyslogClient : SyslogTransport {
    /// <summary>
    /// Matches the RFC 3164 layout in Receive: a bracketed priority, an optional timestamp, an
    /// optional host token and the rest of the line.
    /// </summary>
    private static EndMatcher headerPattern;

    /// <summary>
    /// Cursor that picks which outgoing element the SDElementId and SDParam settings use. A write
    /// keeps it below elements.Count, but shrinking the list through SDElementCount can leave it
    /// past the end, which is why each element setting checks it again.
    /// </summary>
    private int elementIndex = 0;
    /// <summary>
    /// Outgoing RFC 5424 header fields. Empty values are sent as "-", and ResetOutgoing clears all
    /// of them after each SendMessage.
    /// </summary>
    private string appName;
    private string procId;
    private string msgId;
    /// <summary>
    /// Raw structured-data text. When it is non-empty it is sent as is and elements is ignored;
    /// when it is empty, BuildStructuredData renders elements instead.
    /// </summary>
    private string structData;
    /// <summary>
    /// Same cursor role as elementIndex, but over receivedElements.
    /// </summary>
    private int receivedElementIndex = 0;

    /// <summary>
    /// Filled by Receive from an RFC 5424 packet, with "-" turned into an empty string. They hold
    /// those values only while RaiseMessage runs, because ResetReceived clears them when Receive
    /// finishes.
    /// </summary>
    private string receivedAppName;
    private string receivedProcId;
    private string receivedMsgId;
    private string receivedStructData;

    /// <summary>
    /// Names indexed by facility code and by severity code; RaiseMessage checks the bounds before
    /// indexing.
    /// </summary>
    private static string[] facilityNames;
    private static string[] severityNames;


    /// <summary>
    /// whether to send the host name instead of the local address.
    /// </summary>
    private bool useHostname = true;
    /// <summary>
    /// whether to use the localtime for the timestamp. some systems use utc for determining the timestamp.
    /// </summary>
    private bool useLocalTime = false;

    /// <summary>
    /// blockend byte
    /// </summary>
    private int tcpDelimiter = 0;

    
    /// <summary>
    /// Target of RaiseMessage. It stays null when the constructor's owner is not a
    /// SyslogSenderBase, and then RaiseMessage does nothing.
    /// </summary>
    private SyslogSenderBase listener = null;

    /// <summary>
    /// 0=RFC3164, 1=RFC5424
    /// </summary>
    private int version = 0;
    /// <summary>
    /// Staged outgoing structured-data elements, rendered in list order by BuildStructuredData.
    /// </summary>
    private System.Collections.Generic.List<AttributedTag> elements = new System.Collections.Generic.List<AttributedTag>();
    /// <summary>
    /// Elements parsed from the structured data of the packet currently being received.
    /// </summary>
    private System.Collections.Generic.List<AttributedTag> receivedElements = new System.Collections.Generic.List<AttributedTag>();
    /// <summary>
    /// useTcp and tcpChannel are only assigned together, in SetUseTcp, so tcpChannel is non-null
    /// exactly when useTcp is true. Every TCP branch relies on this.
    /// </summary>
    private bool useTcp = false;
    private ChannelCoordinator tcpChannel = null;

    /// <summary>
    /// Constructor. For internal use only.
    /// </summary>
    /// <param name="owner">parent object</param>
    /// <param name="callback">parent callback object</param>
    public SyslogClient(object owner, object callback) : base(owner, callback) {
        // Only a SyslogSenderBase owner is kept as listener; any other owner leaves received
        // packets without a target.
        if (owner is SyslogSenderBase)
            listener = (SyslogSenderBase)owner;

        Initialize();
    }

    /// <summary>
    /// Function to enable and disable control.
    /// </summary>
    /// <param name="active"></param>
    public override void SetActive(bool active) {
        // In TCP mode the channel is told about the change first, and the base is updated in both
        // modes.
        if (useTcp) {
            this.tcpChannel.ApplyOption(active);
        }
        base.SetActive(active);
    }

    /// <summary>
    /// reset flags and reinit syslog
    /// </summary>
    public override void Reset() {
        // Goes through the same defaults as construction. The TCP choice and its channel are left
        // as they are.
        Initialize();
    }

    private void Initialize() {
        this.useHostname = true;
        this.useLocalTime = false;
        // Version 0 selects the RFC 3164 layout in SendMessage.
        version = 0;
        ResetOutgoing();
        ResetReceived();
        // An EdiException from these base calls is swallowed. A throw skips the later calls in the
        // block, but the field resets above still stand.
        try {
            ddE(0);
            dhS(514);
            dhu(514);
            dhB("255.255.255.255");
        } catch (EdiException) {
        }
    }

    /// <summary>
    /// Returns whether the control is active
    /// </summary>
    /// <returns></returns>
    public override bool IsActive() {
        // In TCP mode the channel's state is reported and the base state is ignored.
        bool active = useTcp ? tcpChannel.IsActive() : base.IsActive();
        return active;
    }

    /// <summary>
    /// Overrides value function
    /// </summary>
    /// <param name="active"></param>
    public override void SetTcpActive(bool active) {
        // Routes to either the channel or the base, never both, unlike SetActive, which always
        // updates the base.
        if (useTcp) {
            tcpChannel.SetActive(active);
        } else {
            base.SetTcpActive(active);
        }
    }

    /// <summary>
    /// Sets the timeout, also on the TCP channel when TCP is used
    /// </summary>
    /// <param name="timeout">timeout value</param>
    internal override void SetTimeout(int timeout) {
        // Both modes set the base timeout; TCP also passes the same value to
        // tcpChannel.SetBufferSize.
        if (useTcp) {
            base.SetTimeout(timeout);
            tcpChannel.SetBufferSize(timeout);
        } else {
            base.SetTimeout(timeout);
        }
    }

    /// <summary>
    /// gets or sets a configuration setting
    /// </summary>
    /// <param name="setting">setting to read or write</param>
    /// <returns>value of the setting when read, otherwise an empty string</returns>
    protected internal override string ApplySetting(ConfigItem setting) {
        // When setting.dlz() is true, a branch returns the current value as text. Otherwise it
        // stores the value taken from the setting and falls through to the empty-string return at
        // the end. Booleans concatenated with "" format as "True" or "False".
        if (setting.dCh("UseHostname")) {
            if (setting.dlz()) {
                return useHostname + "";
            } else {
                this.useHostname = setting.dSi();
            }
        } else if (setting.dCh("UseLocalTime")) {
            if (setting.dlz()) {
                return useLocalTime + "";
            } else {
                this.useLocalTime = setting.dSi();
            }
        } else if (setting.dCh("Version")) {
            if (setting.dlz()) {
                return version + "";
            } else {
                // Any integer is stored. SendMessage treats only 1 as RFC 5424 and every other
                // value as RFC 3164.
                this.version = setting.dSg();
            }
        } else if (setting.dCh("AppName")) {
            if (setting.dlz()) {
                return appName;
            } else {
                this.appName = setting.dSW();
            }
        } else if (setting.dCh("ProcId")) {
            if (setting.dlz()) {
                return procId;
            } else {
                this.procId = setting.dSW();
            }
        } else if (setting.dCh("MsgId")) {
            if (setting.dlz()) {
                return msgId;
            } else {
                this.msgId = setting.dSW();
            }
        } else if (setting.dCh("StructData")) {
            if (setting.dlz()) {
                return structData;
            } else {
                this.structData = setting.dSW();
            }
        } else if (setting.dCh("SDElementCount")) {
            if (setting.dlz()) {
                return elements.Count + "";
            } else {
                // Grows the list with new empty elements or trims it from the end; elementIndex is
                // not adjusted here.
                this.ResizeElements(elements, setting.dSg());
            }
        } else if (setting.dCh("SDElementIndex")) {
            if (setting.dlz()) {
                return elementIndex + "";
            } else {
                // An out-of-range index is reset to 0 before the exception, so this write never
                // leaves the cursor past the end.
                this.elementIndex = setting.dSg();
                if (elementIndex >= elements.Count) {
                    this.elementIndex = 0;
                    throw new EdiException(202, "Invalid Index (SDElementIndex).");
                }
            }
        } else if (setting.dCh("SDElementId")) {
            // Checked again because SDElementCount may have shrunk the list after the index was
            // set. With no elements, every element setting throws 202.
            if (elementIndex >= elements.Count) {
                throw new EdiException(202, "Invalid Index (SDElementIndex).");
            }
            if (setting.dlz()) {
                return elements[elementIndex].GetTagName();
            } else {
                elements[elementIndex].SetTagName(setting.dSW());
            }
        } else if (setting.dCh("SDParamCount")) {
            if (elementIndex >= elements.Count) {
                throw new EdiException(202, "Invalid Index (SDElementIndex).");
            }
            if (setting.dlz()) {
                return elements[elementIndex].GetAttributeCount() + "";
            } else {
                // Writing the parameter count passes the new count to RemoveAttribute on the
                // current element. SDParamName and SDParamValue accept only indices below the
                // resulting count, so the count must be set first.
                elements[elementIndex].RemoveAttribute(setting.dSg());
            }
        } else if (setting.dCh("SDParamName")) {
            if (elementIndex >= elements.Count) {
                throw new EdiException(202, "Invalid Index (SDElementIndex).");
            }
            AttributedTag element = elements[elementIndex];
            // The parameter index comes from the setting itself, not from a stored cursor, and
            // must be below the current element's attribute count.
            int paramIndex = setting.dlp();
            if (paramIndex >= element.GetAttributeCount()) {
                throw new EdiException(202, "Invalid Index (SDParamIndex).");
            }
            if (setting.dlz()) {
                return element.GetAttributeName(paramIndex);
            } else {
                elements[elementIndex].InsertAttributeName(setting.dSW(), paramIndex);
            }
        } else if (setting.dCh("SDParamValue")) {
            if (elementIndex >= elements.Count) {
                throw new EdiException(202, "Invalid Index (SDElementIndex).");
            }
            AttributedTag element = elements[elementIndex];
            int paramIndex = setting.dlp();
            if (paramIndex >= element.GetAttributeCount()) {
                throw new EdiException(202, "Invalid Index (SDParamIndex).");
            }
            if (setting.dlz()) {
                return element.GetAttributeValue(paramIndex);
            } else {
                elements[elementIndex].InsertAttributeValue(setting.dSW(), paramIndex);
            }
        } else if (setting.dCh("ReceivedAppName")) {
            // The Received settings mirror the outgoing ones over the received fields and
            // receivedElements, and they can be written too.
            if (setting.dlz()) {
                return receivedAppName;
            } else {
                this.receivedAppName = setting.dSW();
            }
        } else if (setting.dCh("ReceivedProcId")) {
            if (setting.dlz()) {
                return receivedProcId;
            } else {
                this.receivedProcId = setting.dSW();
            }
        } else if (setting.dCh("ReceivedMsgId")) {
            if (setting.dlz()) {
                return receivedMsgId;
            } else {
                this.receivedMsgId = setting.dSW();
            }
        } else if (setting.dCh("ReceivedStructData")) {
            if (setting.dlz()) {
                return receivedStructData;
            } else {
                this.receivedStructData = setting.dSW();
            }
        } else if (setting.dCh("ReceivedSDElementCount")) {
            if (setting.dlz()) {
                return receivedElements.Count + "";
            } else {
                // Same resize rules as SDElementCount, applied to receivedElements.
                this.ResizeElements(receivedElements, setting.dSg());
            }
        } else if (setting.dCh("ReceivedSDElementIndex")) {
            if (setting.dlz()) {
                return receivedElementIndex + "";
            } else {
                this.receivedElementIndex = setting.dSg();
                if (receivedElementIndex >= receivedElements.Count) {
                    this.receivedElementIndex = 0;
                    throw new EdiException(202, "Invalid Index (SDElementIndex).");
                }
            }
        } else if (setting.dCh("ReceivedSDElementId")) {
            if (receivedElementIndex >= receivedElements.Count) {
                throw new EdiException(202, "Invalid Index (SDElementIndex).");
            }
            if (setting.dlz()) {
                return receivedElements[receivedElementIndex].GetTagName();
            } else {
                receivedElements[receivedElementIndex].SetTagName(setting.dSW());
            }
        } else if (setting.dCh("ReceivedSDParamCount")) {
            if (receivedElementIndex >= receivedElements.Count) {
                throw new EdiException(202, "Invalid Index (SDElementIndex).");
            }
            if (setting.dlz()) {
                return receivedElements[receivedElementIndex].GetAttributeCount() + "";
            } else {
                receivedElements[receivedElementIndex].RemoveAttribute(setting.dSg());
            }
        } else if (setting.dCh("ReceivedSDParamName")) {
            if (receivedElementIndex >= receivedElements.Count) {
                throw new EdiException(202, "Invalid Index (SDElementIndex).");
            }
            AttributedTag element = receivedElements[receivedElementIndex];
            int paramIndex = setting.dlp();
            if (paramIndex >= element.GetAttributeCount()) {
                throw new EdiException(202, "Invalid Index (SDParamIndex).");
            }
            if (setting.dlz()) {
                return element.GetAttributeName(paramIndex);
            } else {
                receivedElements[receivedElementIndex].InsertAttributeName(setting.dSW(), paramIndex);
            }
        } else if (setting.dCh("ReceivedSDParamValue")) {
            if (receivedElementIndex >= receivedElements.Count) {
                throw new EdiException(202, "Invalid Index (SDElementIndex).");
            }
            AttributedTag element = receivedElements[receivedElementIndex];
            int paramIndex = setting.dlp();
            if (paramIndex >= element.GetAttributeCount()) {
                throw new EdiException(202, "Invalid Index (SDParamIndex).");
            }
            if (setting.dlz()) {
                return element.GetAttributeValue(paramIndex);
            } else {
                receivedElements[receivedElementIndex].InsertAttributeValue(setting.dSW(), paramIndex);
            }
        } else if (setting.dCh("TCPMessageDelimiter")) {
            // Passed to SendWithEnding on every TCP send; it has no effect over UDP.
            if (setting.dlz()) {
                return tcpDelimiter + "";
            } else {
                this.tcpDelimiter = setting.dSg();
            }
        } else if (setting.dCh("UseIPv6")) {
            if (setting.dlz()) {
                return base.ApplySetting(setting);
            } else {
                // A UseIPv6 write goes to the TCP channel and also to the base, so both receive
                // it. A read comes from the base only.
                if (useTcp) {
                    this.tcpChannel.ResolveEndpoint(setting);
                }
                return base.ApplySetting(setting);
            }
        } else {
            // Any other setting goes to the channel alone in TCP mode and to the base alone
            // otherwise.
            return useTcp ? tcpChannel.ResolveEndpoint(setting) : base.ApplySetting(setting);
        }
        // Writes end here and return an empty string.
        return "";
    }

    /// <summary>
    /// Compose a syslog packet and send it.
    /// </summary>
    public void SendMessage(int facility, int severity, string message) {
        // & binds tighter than |, so this is ((facility << 3) & 0xF8) | (severity & 0x07).
        // Facility 16 with severity 6 gives 128 | 6 = 134. A facility above 31 loses its high
        // bits, so 32 becomes 0.
        int priority = (facility << 3) & 0xF8 | severity & 0x07;
        DateFormatter now = new DateFormatter();
        string format = "";
        if (version == 1) {
            format = "yyyy-MM-ddTHH:mm:ss.fffZ";
        } else {
            DateFormatter stamp = useLocalTime ? now : now.ddi();
            // When stamp.ddk() is below 10, the pattern "MMM  d" pads a single-digit day with an
            // extra space, keeping the day field two characters wide as in the RFC 3164 layout.
            if (stamp.ddk() < 10) {
                format = "MMM  d HH:mm:ss";
            } else {
                format = "MMM dd HH:mm:ss";
            }
        }
        string timestamp = "";
        // The flag that chose stamp above also picks the rendering call here.
        if (useLocalTime) {
            timestamp = now.n(format);
        } else {
            timestamp = now.M(format);
        }
        string host = "";
        try {
            if (useHostname) {
                host = CollectionUtil.H();
            } else {
                host = fL();
                if (host.Length == 0 || (host.Equals("0.0.0.0"))) {
                    host = CollectionUtil.X();
                }
            }
        } catch (Exception) {
            host = "";
        }
        String packet = "";
        // Empty fields become "-", and an empty structData becomes BuildStructuredData's output.
        // These assignments change the fields themselves, and ResetOutgoing clears them again
        // after the send.
        if (version == 1) {
            if (appName.Length == 0) {
                appName = "-";
            }
            if (procId.Length == 0) {
                procId = "-";
            }
            if (msgId.Length == 0) {
                msgId = "-";
            }
            if (structData.Length == 0) {
                structData = BuildStructuredData();
            }
            // With priority 134, appName "app" and no other fields set, the packet is "<134>1 ",
            // the timestamp, the host, "app - - -", and the message after one more space when the
            // message is non-empty.
            packet = "<" + priority + ">1 " + timestamp + " " + host + " " + appName + " " + procId + " " + msgId + " " + structData;
            if (message.Length > 0) {
                packet += " " + message;
            }

        } else {
            // The RFC 3164 layout carries only priority, timestamp, host and message.
            packet = ("<" + priority + ">" + timestamp + " " + host + " " + message);

        }
        // lockTaken makes Exit run only when Enter actually acquired eeo. eeo is also the lock
        // object handed to the ChannelCoordinator in SetUseTcp.
        bool lockTaken = false;
        try {
            System.Threading.Monitor.Enter(eeo, ref lockTaken);
            // Sending on an inactive control first activates it through SetTcpActive, which routes
            // to the channel in TCP mode.
            if (!IsActive()) {
                SetTcpActive(true);
            }
            if (useTcp) {
                tcpChannel.SendWithEnding(ByteConverter.Fg(packet, ((AuthenticatorBase)this).Y.dSd()), tcpDelimiter);
            } else {
                dhW(ByteConverter.Fg(packet, ((AuthenticatorBase)this).Y.dSd()));
            }
        } finally {
            if (lockTaken) {
                System.Threading.Monitor.Exit(eeo);
            }
        }
        // Outgoing fields and elements are cleared only after a send that did not throw; a failing
        // send leaves them staged.
        ResetOutgoing();
    }




    /// <summary>
    /// Accepts the nil value "-" or any string DateFormatter.q accepts against one of the patterns.
    /// The patterns cover whole seconds, fractions of 2, 3, 6 or 9 digits ending in Z, and a form
    /// with a space and a zzz offset. Only an EdiException counts as rejection.
    /// </summary>
    private bool IsValidTimestamp(string value) {
        if ("-".Equals(value)) {
            return true;
        }
        string[] formats = {
			"yyyy-MM-ddTHH:mm:ssZ",
			"yyyy-MM-ddTHH:mm:ss.ffZ",
			"yyyy-MM-ddTHH:mm:ss.fffZ",
			"yyyy-MM-ddTHH:mm:ss.ffffffZ",
			"yyyy-MM-ddTHH:mm:ss.fffffffffZ",
			"yyyy-MM-ddTHH:mm:ss zzz",
		};
        try {
            DateFormatter.q(value, formats, false);
            return true;
        } catch (EdiException) {
            return false;
        }
    }
    /// <summary>
    /// Called from Initialize and after every send that completes.
    /// </summary>
    private void ResetOutgoing() {
        appName = "";
        procId = "";
        msgId = "";
        structData = "";
        elements.Clear();
        elementIndex = 0;
    }
    private void ResetReceived() {
        receivedAppName = "";
        receivedProcId = "";
        receivedMsgId = "";
        receivedStructData = "";
        receivedElements.Clear();
        receivedElementIndex = 0;
    }
    /// <summary>
    /// Splitting on ']' yields one piece per element plus a trailing empty piece. "[a x=\"1\"][b]"
    /// splits into "[a x=\"1\"", "[b" and "", so two elements are added. The empty piece, like the
    /// lone "[" left by "[]", is skipped by the length test. Elements are appended, so the list
    /// relies on ResetReceived having emptied it after the previous packet.
    /// </summary>
    private void ParseReceivedStructuredData() {
        string[] parts = receivedStructData.Split(']');
        for (int i = 0; i < parts.Length; i++) {
            if (parts[i].Length <= 1) {
                continue;
            }
            AttributedTag element = new AttributedTag();
            element.ParseTag(ByteConverter.ap(parts[i], 1));
            receivedElements.Add(element);
        }
    }
    /// <summary>
    /// No elements gives the nil value "-". Otherwise each element's string form is concatenated
    /// with no separator, since RFC 5424 writes elements back to back.
    /// </summary>
    private string BuildStructuredData() {
        if (elements.Count == 0) {
            return "-";
        }
        string result = "";
        for (int i = 0; i < elements.Count; i++) {
            result += elements[i] + "";
        }
        return result;
    }
    /// <summary>
    /// A count of 3 on a list of 1 appends 2 new empty elements; a count of 1 on a list of 3
    /// removes the last 2. A negative count reaches RemoveRange with a negative index, which throws
    /// ArgumentOutOfRangeException. Capacity is raised before appending so the list grows once.
    /// </summary>
    private void ResizeElements(System.Collections.Generic.List<AttributedTag> list, int count) {
        int current = list.Count;
        if (count >= current) {
            list.Capacity = count;
            for (int i = current; i < count; i++) {
                list.Add(new AttributedTag());
            }
        } else {
            list.RemoveRange(count, current - count);
        }
    }



    /// <summary>
    /// gets called when a packet is received
    /// </summary>
    /// <param name="data"> packet</param>
    /// <param name="remoteAddress">sender address</param>
    /// <param name="length">message size</param>
    public override void Receive(byte[] data, string remoteAddress, int length) {
        // The text is decoded once for both layouts, while the version test below reads the raw
        // bytes.
        string text = ByteConverter.FW(data, ((AuthenticatorBase)this).Y.dSm());
        // An RFC 5424 packet has '1' right after the '>' that closes a 1 to 3 digit priority. So
        // '>' at index 2, 3 or 4 followed by '1' selects version 1, as in "<134>1" with '>' at
        // index 4. The length test keeps index 5 in range. The result overwrites the version field
        // that SendMessage reads.
        if ((data.Length > 5)
            && ((data[2] == '>') && (data[3] == '1') || ((data[3] == '>') && (data[4] == '1')) || ((data[4] == '>') && (data[5] == '1')))) {
            version = 1;
            } else {
                version = 0;
        }
            if (version == 1) {
                // A limit of 7 keeps structured data and message together in parts[6], since both
                // may contain spaces. Fewer than 7 pieces is reported as an unparsed packet.
                string[] parts = text.Split((char)' ', 7);
                if (parts.Length < 7) {
                    RaiseMessage(0, 0, "", "", "", false, data, remoteAddress, length);
                } else {
                    int priority = 0;
                    bool parsed = false;
                    string header = (parts)[0];
                // A header that does not start with '<' and end in ">1" leaves priority 0 and
                // parsed false, but the remaining fields are still read.
                if (header[0] == '<' && header.EndsWith(">1", StringComparison.Ordinal)) {
                    priority = base.w(ByteConverter.ap(header, 1));
                    parsed = true;
                }
                    
                    // Inverse of the packing in SendMessage: 134 gives facility 16 and severity 6.
                    int facility = (priority >> 3) & 0x1F;
                    int severity = priority & 0x07;
                    string timestamp = (parts)[1];
                    string host = ((parts)[2].Equals("-") ? "" : (parts)[2]);
                    receivedAppName = ((parts)[3].Equals("-") ? "" : (parts)[3]);
                    receivedProcId = ((parts)[4].Equals("-") ? "" : (parts)[4]);
                    receivedMsgId = ((parts)[5].Equals("-") ? "" : (parts)[5]);
                    string message = "";
                // Nil structured data: "- hello" yields the message "hello", while "- " alone has
                // nothing after it and is reported unparsed.
                if (parts[6].StartsWith("- ", StringComparison.Ordinal)) {
                    receivedStructData = "";
                    if (parts[6].Length < 3) {
                        parsed = false;
                    } else {
                        message = ByteConverter.ap(parts[6], 2);
                    }
                    
                } else {

                    // Otherwise the structured data must end at the first "] ", or at the end of
                    // the string when no message follows. endIndex is -1 when "] " is absent. A
                    // string that neither contains it nor ends with ']', including a bare "-", is
                    // reported unparsed.
                    int endIndex = parts[6].IndexOf("] ", StringComparison.Ordinal);
                    if (endIndex <= 0) {
                        if (parts[6].EndsWith("]", StringComparison.Ordinal)) {
                            receivedStructData = (parts)[6];
                            ParseReceivedStructuredData();
                        } else {
                            receivedStructData = "";
                            parsed = false;
                        }
                        
                    } else {
                    // endIndex points at the ']' itself, so endIndex + 1 counts through that
                    // bracket and endIndex + 2 is where the message begins. For "[b] hi", endIndex
                    // is 2, giving 3 and 4.
                    receivedStructData = ByteConverter.Nd(parts[6], 0, endIndex + 1);
                    ParseReceivedStructuredData();
                    if (parts[6].Length > 2) {
                        message = ByteConverter.ap(parts[6], endIndex + 2);
                    }
                    }
                    
                }

                    // A packet counts as parsed only when the header, the structured-data split
                    // and the timestamp all pass. Otherwise the event carries zero codes and empty
                    // fields, though the raw data is still passed along.
                    if (parsed && IsValidTimestamp((parts)[1])) {
                        RaiseMessage(facility, severity, timestamp, host, message, true, data, remoteAddress, length);
                    } else {
                        RaiseMessage(0, 0, "", "", "", false, data, remoteAddress, length);
                    }
                }

            } else {
            // RFC 3164 path: a packet the pattern does not match is reported with zero codes and
            // empty fields.
            RegexMatch match = headerPattern.c(text);
            if (match.G()) {
                // The priority capture is 1 to 3 digits, so the value is at most 999 and fits an
                // int. 999 yields facility (999 >> 3) & 0x1F = 28, past the 24 names, so
                // RaiseMessage reports an unknown facility.
                int priorityValue = int.Parse(match.b(1));

                int facility = (priorityValue >> 3) & 0x1F;
                int severity = priorityValue & 0x07;

                string timestamp = match.b(2);
                bool parsed = (!match.e(3)) && (match.e(4)) && (match.e(5));
                string host = match.b(6);
                string message = match.b(7);

                // Optional captures may come back null; they become empty strings before the
                // event.
                if (timestamp == null) {
                    timestamp = "";
                }
                if (host == null) {
                    host = "";
                }
                if (message == null) {
                    message = "";
                }

                RaiseMessage(facility, severity, timestamp, host, message, parsed, data, remoteAddress, length);
            } else {
                RaiseMessage(0, 0, "", "", "", false, data, remoteAddress, length);
            }
            
        }
        // Runs after RaiseMessage on every path, so the received fields and elements are empty
        // again before the next packet.
        ResetReceived();
    }

    /// <summary>
    /// event function :gets called when a new packet is received
    /// </summary>
    /// <param name="facility">facility</param>
    /// <param name="severity">severity</param>
    /// <param name="timestamp">timestamp</param>
    /// <param name="host">host</param>
    /// <param name="message">message</param>
    /// <param name="parsed">packet successfully parsed</param>
    /// <param name="packet">packet content</param>
    /// <param name="remoteAddress">remote address</param>
    /// <param name="length">number of bytes received</param>
    public void RaiseMessage(int facility, int severity, string timestamp, string host, string message, bool parsed, byte[] packet, string remoteAddress, int length) {
        // Without a listener the event is discarded. Codes from Receive are masked to 0 to 31 and
        // 0 to 7, so severity always has a name there, but facilities 24 to 31 fall back to
        // "<unknown facility>". The checks also cover codes from other callers.
        if (listener != null) {
            string facilityName = "<unknown facility>";
            if (facility > -1 && facility < facilityNames.Length) {
                facilityName = facilityNames[facility];
            }
            string severityName = "<unknown severity>";
            if (severity > -1 && severity < severityNames.Length) {
                severityName = severityNames[severity];
            }
            listener.g(facility, facilityName, severity, severityName, timestamp, host, message, parsed, packet, remoteAddress, length);
        }
    }

    /// <summary>
    /// Returns the current setting for using TCP or UDP
    /// </summary>
    /// <returns>true if the provider is using TCP, false if it's using UDP</returns>
    public bool GetUseTcp() {
        bool result = useTcp;
        return result;
    }

    /// <summary>
    /// Sets the provider to use TCP or UDP. Defaults to UDP. Cannot set this value while the control is active (<see cref="IsActive()"/>).
    /// </summary>
    /// <param name="value">true to use TCP, false to use UDP</param>
    public void SetUseTcp(bool value) {
        // TCP mode cannot be switched while active (error 117). Each call with true builds a fresh
        // ChannelCoordinator with this control's listener and lock object eeo, and false drops the
        // channel. SSL settings must therefore be applied after this call.
        if (IsActive()) {
            throw new EdiException(117, "You cannot change the enable TCP when control is Active.");
        }
        useTcp = value;
        if (useTcp) {
            tcpChannel = new ChannelCoordinator(listener, eeo, this);
        } else {
            tcpChannel = null;
        }
    }

    /// <summary>
    /// Returns the current setting for SSL/TLS. To enable this, <see cref="GetUseTcp()"/> must be set to true
    /// </summary>
    /// <returns>true if the provider is using SSL/TLS, false if not.</returns>
    public bool GetUseSsl() {
        // Reads false whenever no TCP channel exists.
        bool result = tcpChannel != null && tcpChannel.IsOpen();
        return result;
    }

    /// <summary>
    /// Sets whether to use SSL/TLS. Defaults to false. Cannot be changed while the control is active (<see cref="IsActive()"/>.
    /// </summary>
    /// <param name="value">true to enable SSL/TLS, false to disable.</param>
    public void SetSslEnabled(bool value) {
        // Each SSL setter checks in the same order: error 117 while active, then error 702 when no
        // TCP channel has been created.
        if (IsActive()) {
            throw new EdiException(117, "You cannot change the SSLEnabled when control is Active.");
        }
        if (tcpChannel == null) {
            throw new EdiException(702, "Please set UseTCP to true before using the feature.");
        }
        tcpChannel.SetEnabled(value);
    }

    /// <summary>
    /// Returns the configured certificate for verifying the server's TLS connection. This is used when TLS is enabled in <see cref="GetUseSsl()"/>.
    /// </summary>
    /// <returns>Client certificate, or null</returns>
    public KeyMaterial GetSslAcceptServerCert() {
        // Without a channel, the SSL getters return null or false instead of throwing.
        KeyMaterial result = (tcpChannel == null ? null : tcpChannel.GetDataSettings());
        return result;
    }

    /// <summary>
    /// Sets the certificate for TLS. <see cref="GetUseSsl()"/> must return true for this to be used.
    /// </summary>
    /// <param name="cert"> Certificate or null. If this is null, the additional validations for server certificates will not be performed.</param>
    public void SetSslAcceptServerCert(KeyMaterial cert) {
        if (IsActive()) {
            throw new EdiException(117, "You cannot change the SSLAcceptServerCert when control is Active.");
        }
        if (tcpChannel == null) {
            throw new EdiException(702, "Please set UseTCP to true before using the feature.");
        }
        tcpChannel.SetDataSettings(cert);
    }

    /// <summary>
    /// Returns whether to verify the client's certificate for TLS. This is used when TLS is enabled in <see cref="GetUseSsl()"/>.
    /// </summary>
    /// <returns> true to enable server-side certificate checks, or false otherwise.</returns>
    public bool GetSslAuthenticateClients() {
        bool result = tcpChannel != null && tcpChannel.IsControlReady();
        return result;
    }

    /// <summary>
    /// Sets whether to verify the client's certificate for TLS. <see cref="GetUseSsl()"/> must return true for this to be used.
    /// </summary>
    /// <param name="value"> whether to verify the client's certificate</param>
    public void SetSslAuthenticateClients(bool value) {
        if (IsActive()) {
            throw new EdiException(117, "You cannot change the SSLAuthenticateClients when control is Active.");
        }
        if (tcpChannel == null) {
            throw new EdiException(702, "Please set UseTCP to true before using the feature.");
        }
        tcpChannel.SetControlFlag(value);
    }

    /// <summary>
    /// Returns the configured certificate for the server's TLS connection. This is used when TLS is enabled in <see cref="GetUseSsl()"/>.
    /// </summary>
    /// <returns>Certificate, or null</returns>
    public KeyMaterial GetSslCert() {
        KeyMaterial result = (tcpChannel == null ? null : tcpChannel.GetControlSettings());
        return result;
    }

    /// <summary>
    /// Sets the certificate for TLS. <see cref="GetUseSsl()"/> must return true for this to be used.
    /// </summary>
    /// <param name="cert">Certificate</param>
    public void SetSslCert(KeyMaterial cert) {
        if (IsActive()) {
            throw new EdiException(117, "You cannot change the SSLCert when control is Active.");
        }
        if (tcpChannel == null) {
            throw new EdiException(702, "Please set UseTCP to true before using the feature.");
        }
        tcpChannel.ApplySettings(cert);
    }

    /// <summary>
    /// Returns the configured certificate chain for the TLS connection. This is used when TLS is enabled in <see cref="GetUseSsl()"/>.
    /// </summary>
    /// <returns>Certificate chain, or null</returns>
    public KeyMaterial GetSslCertChain() {
        KeyMaterial result = (tcpChannel == null ? null : tcpChannel.GetControlLimits());
        return result;
    }

    /// <summary>
    /// Runs once before the type is first used. It builds the shared header pattern and the name
    /// tables: 24 facility names for codes 0 to 23 and 8 severity names for codes 0 to 7.
    /// </summary>
    static SyslogClient() {
        // Capture 1 is the priority and capture 2 the whole timestamp. Capture 3 is the day, which
        // may be space-padded as in "Jan  5", capture 4 is an optional year, and capture 5 is an
        // optional extra colon group after the seconds. Capture 6 is the host up to the next
        // space, and capture 7 is the rest as the message.
        headerPattern = new EndMatcher("<(\\d{1,3})>((?:Jan|Feb|Mar|Apr|May|Jun|Jul|Aug|Sep|Oct|Nov|Dec) ([ \\d]?\\d)( \\d{4})? \\d{2}:\\d{2}:\\d{2}(:\\d{2,3})?)? ([^ ]+)? (.*)", 5);
        facilityNames = new String[] {
			"Kernel",
			"User-level",
			"Mail System",
			"System Daemons",
			"Security/authorization",
			"Internal",
			"Line Printer Subsystem",
			"Network News Subsystem",
			"UUCP Subsystem",
			"Clock Daemon",
			"Security/Authorization",
			"FTP",
			"NTP Subsystem",
			"Log Audit",
			"Log Alert",
			"Clock Daemon",
			"Local Use 0",
			"Local Use 1",
			"Local Use 2",
			"Local Use 3",
			"Local Use 4",
			"Local Use 5",
			"Local Use 6",
			"Local Use 7",
		};
        severityNames = new String[] {
			"Emergency: System Is Unusable",
			"Alert: Action Must Be Taken Immediately",
			"Critical Condition",
			"Error Condition",
			"Warning Condition",
			"Notice: Normal But Significant Condition",
			"Informational Message",
			"Debug-level Messages",
		};
    }
}
}
